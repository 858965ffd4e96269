// Stand-in for CommLibrary, which no registry serves: the serial client over
// System.IO.Ports.SerialPort (8 data bits, no parity, one stop bit, conPort baud).
using System;
using System.IO;
using System.IO.Ports;

namespace CommLibrary
{
    public class ComCilent : Cilent
    {
        public static ComCilent comCilent;

        public int conPort = 57600;

        private readonly object sync = new object();
        private SerialPort port;

        /// <summary>
        /// Creates the shared client comCilent (once).
        /// </summary>
        public static void shareCilent()
        {
            if (comCilent == null)
            {
                comCilent = new ComCilent();
            }
        }

        /// <summary>
        /// Opens the port named portName (e.g. COM3) at conPort baud; throws when it cannot.
        /// </summary>
        public override void connect(string portName)
        {
            disConnect();
            SerialPort serial = new SerialPort(portName, conPort, Parity.None, 8, StopBits.One);
            serial.DataReceived += (sender, e) => readAvailable(serial);
            serial.Open();
            lock (sync)
            {
                port = serial;
            }
            raiseConnected(indexOf(portName), portName);
        }

        public override void sendByte(byte[] data)
        {
            SerialPort serial;
            lock (sync)
            {
                serial = port;
            }
            if (serial == null)
            {
                return;
            }
            try
            {
                serial.Write(data, 0, data.Length);
            }
            catch (IOException)
            {
                close(serial, true);
            }
            catch (InvalidOperationException)
            {
                close(serial, true);
            }
        }

        public override bool isConnected()
        {
            lock (sync)
            {
                return port != null;
            }
        }

        public override void disConnect()
        {
            close(port, true);
        }

        public override void clear()
        {
            close(port, false);
        }

        private void readAvailable(SerialPort serial)
        {
            byte[] chunk;
            int count;
            try
            {
                count = serial.BytesToRead;
                if (count <= 0)
                {
                    return;
                }
                chunk = new byte[count];
                count = serial.Read(chunk, 0, count);
            }
            catch (IOException)
            {
                close(serial, true);
                return;
            }
            catch (InvalidOperationException)
            {
                // The port was closed meanwhile.
                return;
            }
            raiseReceive(indexOf(serial.PortName), serial.PortName, chunk, count);
        }

        // DeviceScaner lists the serial ports first, so a port's search-list index is its position here; 0 if absent.
        private static int indexOf(string portName)
        {
            return Math.Max(0, Array.IndexOf(SerialPort.GetPortNames(), portName));
        }

        // Closes serial if it is still the current port; only the first caller notifies; null does nothing.
        private void close(SerialPort serial, bool notify)
        {
            lock (sync)
            {
                if (serial == null || port != serial)
                {
                    return;
                }
                port = null;
            }
            try
            {
                // Closing also drops whatever is still buffered.
                serial.Close();
            }
            catch (IOException)
            {
                // The device is already gone; the port is released anyway.
            }
            catch (InvalidOperationException)
            {
            }
            if (notify)
            {
                raiseDisconnect(indexOf(serial.PortName), serial.PortName);
            }
        }
    }
}
