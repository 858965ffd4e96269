// Stand-in for CommLibrary, which no registry serves: the TCP client. connect waits at most a
// couple of seconds, then a background thread reads and raises ReceiveByteEvent for each chunk.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace CommLibrary
{
    public class NetCilent : Cilent
    {
        private const int ConnectTimeoutMs = 2000;

        public static NetCilent netCilent;

        public int connectPort = 5000;

        private readonly int index;
        private readonly object sync = new object();
        private TcpClient tcp;
        private string address = "";

        public NetCilent(int index)
        {
            this.index = index;
        }

        /// <summary>
        /// Creates the shared client netCilent (once).
        /// </summary>
        public static void shareCilent(int index)
        {
            if (netCilent == null)
            {
                netCilent = new NetCilent(index);
            }
        }

        /// <summary>
        /// Connects to ip:connectPort. Throws SocketException when the device refuses or does not
        /// answer within the timeout.
        /// </summary>
        public override void connect(string ip)
        {
            disConnect();
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult pending = client.BeginConnect(ip, connectPort, null, null);
                if (!pending.AsyncWaitHandle.WaitOne(ConnectTimeoutMs))
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
                client.EndConnect(pending);
            }
            catch
            {
                client.Close();
                throw;
            }

            lock (sync)
            {
                tcp = client;
                address = ip;
            }
            Thread reader = new Thread(() => readLoop(client, ip));
            reader.IsBackground = true;
            try
            {
                raiseConnected(index, ip);
            }
            finally
            {
                reader.Start();
            }
        }

        public override void sendByte(byte[] data)
        {
            TcpClient client;
            lock (sync)
            {
                client = tcp;
            }
            if (client == null)
            {
                return;
            }
            try
            {
                client.GetStream().Write(data, 0, data.Length);
            }
            catch (IOException)
            {
                close(client, true);
            }
            catch (InvalidOperationException)
            {
                close(client, true);
            }
        }

        public override bool isConnected()
        {
            lock (sync)
            {
                return tcp != null;
            }
        }

        public override void disConnect()
        {
            close(tcp, true);
        }

        public override void clear()
        {
            close(tcp, false);
        }

        private void readLoop(TcpClient client, string ip)
        {
            byte[] buffer = new byte[4096];
            while (true)
            {
                int count;
                try
                {
                    count = client.GetStream().Read(buffer, 0, buffer.Length);
                }
                catch (IOException)
                {
                    count = 0;
                }
                catch (InvalidOperationException)
                {
                    count = 0;
                }
                if (count <= 0)
                {
                    break;
                }
                byte[] chunk = new byte[count];
                Array.Copy(buffer, chunk, count);
                raiseReceive(index, ip, chunk, count);
            }
            close(client, true);
        }

        // Closes client if it is still the current connection; only the first caller notifies; null does nothing.
        private void close(TcpClient client, bool notify)
        {
            string ip;
            lock (sync)
            {
                if (client == null || tcp != client)
                {
                    return;
                }
                tcp = null;
                ip = address;
            }
            client.Close();
            if (notify)
            {
                raiseDisconnect(index, ip);
            }
        }
    }
}
