using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using CommLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELTENO.Tests
{
    /// <summary>
    /// The program's shared data, made without XCoreData's constructor (WPF does not load under
    /// Mono), and NetCilent.netCilent connected, as MainWindow connects it, to a local listener
    /// that stands where the device would.
    /// </summary>
    static class Device
    {
        static NetworkStream stream;

        public static XCoreData NewCoreData()
        {
            XCoreData core = (XCoreData)FormatterServices.GetUninitializedObject(typeof(XCoreData));
            core.m_ackCommuStatus = new CommunicateStatus();
            for (int i = 0; i < 3; i++)
                XCoreData.m_chEdit[i] = new CHEdit(10);
            XCoreData.coreData = core;
            return core;
        }

        public static void Connect()
        {
            XCoreData.acilentType = Device_AccesType.Device_Net;
            if (stream != null)
                return;
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            NetCilent.shareCilent(0);
            NetCilent.netCilent.connectPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            NetCilent.netCilent.connect("127.0.0.1");
            stream = listener.AcceptTcpClient().GetStream();
            stream.ReadTimeout = 5000;
        }

        /// <summary>
        /// The next frame the device gets, read by the length it gives.
        /// </summary>
        public static byte[] NextFrame()
        {
            byte[] head = Read(5);
            byte[] frame = new byte[head[3] * 256 + head[4]];
            head.CopyTo(frame, 0);
            Array.Copy(Read(frame.Length - 5), 0, frame, 5, frame.Length - 5);
            return frame;
        }

        static byte[] Read(int count)
        {
            byte[] data = new byte[count];
            for (int got = 0; got < count; )
            {
                int n = stream.Read(data, got, count - got);
                if (n == 0)
                    throw new EndOfStreamException();
                got += n;
            }
            return data;
        }

        /// <summary>
        /// The payload of a frame that has the program's header, ids, command and trailer.
        /// </summary>
        public static byte[] PayloadOf(byte[] frame, int cmd)
        {
            byte[] payload = new byte[frame.Length - 14];
            Array.Copy(frame, 11, payload, 0, payload.Length);
            Assert.Equal(Frame(cmd, 0x1000, payload), frame);
            return payload;
        }

        /// <summary>
        /// A frame as the device expects it: 01 20 03, length, machine id 0x16, device id and
        /// command (two bytes each, high first), payload, 00, checksum (XOR of all other bytes), 40.
        /// </summary>
        public static byte[] Frame(int cmd, int deviceId, params byte[] payload)
        {
            int len = 14 + payload.Length;
            byte[] f = new byte[len];
            byte[] head = { 0x01, 0x20, 0x03, (byte)(len >> 8), (byte)len, 0x00, 0x16, (byte)(deviceId >> 8), (byte)deviceId, (byte)(cmd >> 8), (byte)cmd };
            head.CopyTo(f, 0);
            payload.CopyTo(f, 11);
            f[len - 1] = 0x40;
            for (int i = 0; i < len; i++)
                if (i != len - 2)
                    f[len - 2] ^= f[i];
            return f;
        }
    }
}
