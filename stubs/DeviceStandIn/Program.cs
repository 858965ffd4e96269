// DeviceStandIn: a plain stand-in for the three-channel audio processor, so the program's connected
// jobs can run without hardware. It keeps the three 70-byte channel scenes (layout of
// XCoreData.getChanelSenceData), the device name and the password, answers each frame as
// MainWindow.convertData expects, and answers the device search ("SCAN" on UDP 5001) with its MAC.
// While a connection has the power meter on, it sends that connection a level meter frame (13)
// about twice a second: a full-scale test signal through channel 0's gain, 0 while muted.
// It prints one line per frame it receives.
//
// Start: mono stubs/DeviceStandIn/bin/Debug/net48/DeviceStandIn.exe [tcp port, default 5000]

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    class Program
    {
        const int SceneLength = 70;
        const int UdpPort = 5001;

        // Scene offsets, as XCoreData.getChanelSenceData writes them.
        const int OffGain = 1;
        const int OffDelay = 3;
        const int OffPhase = 4;
        const int OffMute = 5;
        const int OffEqBypass = 6;
        const int OffHlBypass = 7;
        const int OffEqBands = 8;     // bands 0-7, 6 bytes each: type+1, f/100, f%100, q, 72-gain, bypass
        const int OffBand9 = 56;      // low-pass: code, f/100, f%100, bypass
        const int OffBand8 = 60;      // high-pass: code, f/100, f%100, bypass
        const int OffDynamic = 64;    // attack, release/100, release%100, threshold, ratio+1, bypass

        // FinalConst.inital_freq_ary
        static readonly int[] initialFreq = new int[] { 19, 71, 101, 140, 170, 230, 240, 270, 2, 300 };
        static readonly byte[] mac = new byte[] { 0x02, 0x00, 0x00, 0x00, 0x00, 0x01 };

        static readonly object stateLock = new object();
        static readonly byte[][] scenes = new byte[3][];
        static readonly byte[] devName = new byte[16];
        static readonly byte[] presetNames = new byte[160];
        static readonly byte[] password = Encoding.ASCII.GetBytes("000000");
        const byte Flag = 1;
        const int WorkedHours = 0;
        const byte BurnedCount = 0;

        static int Main(string[] args)
        {
            int port = 5000;
            if (args.Length > 0 && (!int.TryParse(args[0], out port) || port < 1 || port > 65535))
            {
                Console.WriteLine("usage: DeviceStandIn.exe [tcp port]");
                return 2;
            }

            byte[] name = Encoding.ASCII.GetBytes("DeviceStandIn");
            Array.Copy(name, devName, name.Length);
            ResetScenes();

            Thread udp = new Thread(UdpLoop);
            udp.IsBackground = true;
            udp.Start();

            TcpListener listener = new TcpListener(IPAddress.Any, port);
            try
            {
                listener.Start();
            }
            catch (SocketException ex)
            {
                Console.WriteLine("cannot listen on TCP {0}: {1}", port, ex.Message);
                return 1;
            }
            Console.WriteLine("DeviceStandIn listening on TCP {0}, UDP {1}", port, UdpPort);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread t = new Thread(() => Serve(client));
                t.IsBackground = true;
                t.Start();
            }
        }

        static void ResetScenes()
        {
            lock (stateLock)
            {
                for (int ch = 0; ch < 3; ch++)
                {
                    scenes[ch] = new byte[SceneLength];
                    scenes[ch][0] = (byte)ch;
                    scenes[ch][OffDynamic + 4] = 1;   // ratio 0, stored as ratio + 1
                    Flatten(ch);
                }
            }
        }

        // What XCoreData.setUser_EQFlat sets, encoded as getChanelSenceData encodes it.
        static void Flatten(int ch)
        {
            byte[] s = scenes[ch];
            s[OffGain] = 0x78 + 1;
            for (int i = 0; i < 8; i++)
            {
                int o = OffEqBands + i * 6;
                s[o] = 1;
                s[o + 1] = (byte)(initialFreq[i] / 100);
                s[o + 2] = (byte)(initialFreq[i] % 100);
                s[o + 3] = 35;
                s[o + 4] = 72 - 36;
                s[o + 5] = 0;
            }
            SetCrossover(s, OffBand9, 0, initialFreq[9] / 100, initialFreq[9] % 100, 0);
            SetCrossover(s, OffBand8, 0, initialFreq[8] / 100, initialFreq[8] % 100, 0);
            if (ch == 1 || ch == 2)
            {
                s[OffDynamic] = 10;
                s[OffDynamic + 1] = 50 / 100;
                s[OffDynamic + 2] = 50 % 100;
            }
        }

        static void SetCrossover(byte[] s, int o, int code, int fHigh, int fLow, int bypass)
        {
            s[o] = (byte)code;
            s[o + 1] = (byte)fHigh;
            s[o + 2] = (byte)fLow;
            s[o + 3] = (byte)bypass;
        }

        static void UdpLoop()
        {
            UdpClient udp;
            try
            {
                udp = new UdpClient(UdpPort);
            }
            catch (SocketException ex)
            {
                Console.WriteLine("cannot listen on UDP {0}: {1}", UdpPort, ex.Message);
                return;
            }
            while (true)
            {
                try
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = udp.Receive(ref from);
                    if (Encoding.ASCII.GetString(data) == "SCAN")
                    {
                        Console.WriteLine("UDP SCAN from {0}", from);
                        udp.Send(mac, mac.Length, from);
                    }
                    else
                    {
                        Console.WriteLine("UDP from {0} ignored: {1}", from, Hex(data, 0, data.Length));
                    }
                }
                catch (SocketException ex)
                {
                    Console.WriteLine("UDP error: {0}", ex.Message);
                }
            }
        }

        static void Serve(TcpClient client)
        {
            string peer = client.Client.RemoteEndPoint.ToString();
            Console.WriteLine("{0} connected", peer);
            List<byte> frame = new List<byte>();
            byte[] buf = new byte[4096];
            // Keeps the meter thread's frames and the replies whole; guards meterOn and open too.
            object writeLock = new object();
            bool meterOn = false;
            bool open = true;
            try
            {
                NetworkStream stream = client.GetStream();
                Thread meter = new Thread(() => MeterLoop(stream, writeLock, () => open, () => meterOn));
                meter.IsBackground = true;
                meter.Start();
                int n;
                while ((n = stream.Read(buf, 0, buf.Length)) > 0)
                {
                    for (int i = 0; i < n; i++)
                    {
                        if (AddByte(frame, buf[i]))
                        {
                            byte[] reply = Handle(frame.ToArray());
                            frame.Clear();
                            if (reply == null)
                                continue;
                            lock (writeLock)
                            {
                                stream.Write(reply, 0, reply.Length);
                                if (reply[10] == 12 && reply.Length > 14)
                                    meterOn = reply[11] == 1;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}: {1}", peer, ex.Message);
            }
            lock (writeLock)
            {
                open = false;
            }
            client.Close();
            Console.WriteLine("{0} disconnected", peer);
        }

        static void MeterLoop(NetworkStream stream, object writeLock, Func<bool> open, Func<bool> meterOn)
        {
            try
            {
                while (true)
                {
                    Thread.Sleep(500);
                    byte[] meter = MakeFrame(13, new byte[] { MeterLevel() });
                    lock (writeLock)
                    {
                        if (!open())
                            return;
                        if (meterOn())
                            stream.Write(meter, 0, meter.Length);
                    }
                }
            }
            catch (Exception)
            {
                // The connection is gone; Serve reports it.
            }
        }

        // The test signal at full scale through channel 0's gain (0-120), as 0-100; 0 while muted.
        static byte MeterLevel()
        {
            lock (stateLock)
            {
                byte[] s = scenes[0];
                return (byte)(s[OffMute] != 0 ? 0 : (s[OffGain] - 1) * 100 / 120);
            }
        }

        // 1 when the test signal through the channel's gain (0.5 dB steps from -60 dB) is above its
        // limiter threshold (0.5 dB steps from -50 dB), else 0.
        static byte OverThreshold(byte[] s)
        {
            return (byte)((s[OffGain] - 1) * 0.5 - 60 > s[OffDynamic + 3] * 0.5 - 50 ? 1 : 0);
        }

        // Reassembles frames like MainWindow.recByte: header 01 20 03, length, trailer 40 (a 01 that
        // breaks a header starts a new one). Returns true when frame holds one whole frame.
        static bool AddByte(List<byte> frame, byte ch)
        {
            if ((frame.Count == 0 && ch != 0x01) || (frame.Count == 1 && ch != 0x20) || (frame.Count == 2 && ch != 0x03))
            {
                frame.Clear();
                if (ch == 0x01)
                    frame.Add(ch);
                return false;
            }
            frame.Add(ch);
            if (frame.Count <= 5)
                return false;
            int len = frame[3] * 256 + frame[4];
            if (len < 14 || frame.Count > len)
            {
                frame.Clear();
                return false;
            }
            if (frame.Count < len)
                return false;
            if (frame[len - 1] != 0x40)
            {
                Console.WriteLine("frame dropped, no trailer 40: {0}", Hex(frame.ToArray(), 0, len));
                frame.Clear();
                return false;
            }
            return true;
        }

        static byte Checksum(byte[] f)
        {
            byte x = 0;
            for (int i = 0; i < f.Length; i++)
            {
                if (i != f.Length - 2)
                    x ^= f[i];
            }
            return x;
        }

        static byte[] MakeFrame(int cmd, byte[] payload)
        {
            int len = 14 + payload.Length;
            byte[] f = new byte[len];
            f[0] = 0x01;
            f[1] = 0x20;
            f[2] = 0x03;
            f[3] = (byte)(len >> 8);
            f[4] = (byte)len;
            f[5] = 0x00;
            f[6] = 0x16;
            f[7] = 0x10;
            f[8] = 0x00;
            f[9] = (byte)(cmd >> 8);
            f[10] = (byte)cmd;
            Array.Copy(payload, 0, f, 11, payload.Length);
            f[len - 3] = 0x00;
            f[len - 1] = 0x40;
            f[len - 2] = Checksum(f);
            return f;
        }

        // Minimum payload length of each known command.
        static int MinPayload(int cmd)
        {
            switch (cmd)
            {
                case 89: case 115: case 82: case 12: case 16: case 17: case 98: case 4:
                    return 0;
                case 92: case 84:
                    return 1;
                case 66: case 74: case 15: case 101: case 77: case 9: case 8:
                    return 2;
                case 7: case 110:
                    return 6;
                case 5:
                    return 7;
                case 70:
                    return 8;
                case 88:
                    return 16;
                case 93:
                    return SceneLength;
                default:
                    return -1;
            }
        }

        // Returns the reply frame, or null when there is nothing to answer.
        static byte[] Handle(byte[] f)
        {
            int cmd = (f[9] << 8) + f[10];
            byte[] p = new byte[f.Length - 14];
            Array.Copy(f, 11, p, 0, p.Length);
            Console.WriteLine("cmd {0} (0x{0:X2}) payload [{1}]", cmd, Hex(p, 0, p.Length));

            if (f[f.Length - 2] != Checksum(f))
            {
                Console.WriteLine("  bad checksum {0:X2}, expected {1:X2}: dropped", f[f.Length - 2], Checksum(f));
                return null;
            }
            int min = MinPayload(cmd);
            if (min < 0)
            {
                Console.WriteLine("  unknown command: ignored");
                return null;
            }
            if (p.Length < min)
            {
                Console.WriteLine("  payload shorter than {0} bytes: ignored", min);
                return null;
            }
            // Commands addressed to a channel: byte 0 of the payload (of the scene for 93).
            bool perChannel = cmd == 92 || cmd == 93 || cmd == 84 || cmd == 66 || cmd == 15 || cmd == 101
                || cmd == 77 || cmd == 9 || cmd == 8 || cmd == 70 || cmd == 7 || cmd == 5;
            if (perChannel && p[0] > 2)
            {
                Console.WriteLine("  no channel {0}: ignored", p[0]);
                return null;
            }

            lock (stateLock)
            {
                byte[] s = perChannel ? scenes[p[0]] : null;
                switch (cmd)
                {
                    case 89:
                        {
                            List<byte> r = new List<byte>();
                            r.Add((byte)(WorkedHours >> 8));
                            r.Add((byte)WorkedHours);
                            r.Add(BurnedCount);
                            r.AddRange(devName);
                            return MakeFrame(cmd, r.ToArray());
                        }
                    case 88:
                        Array.Copy(p, devName, 16);
                        return MakeFrame(cmd, devName);
                    case 92:
                        {
                            List<byte> r = new List<byte>(s);
                            r.AddRange(presetNames);
                            r.Add(Flag);
                            r.AddRange(password);
                            return MakeFrame(cmd, r.ToArray());
                        }
                    case 93:
                        Array.Copy(p, s, SceneLength);
                        break;
                    case 66:
                        s[OffGain] = p[1];
                        break;
                    case 74:
                        scenes[0][OffDelay] = p[1];
                        break;
                    case 15:
                        s[OffDelay] = p[1];
                        break;
                    case 101:
                        s[OffMute] = p[1];
                        break;
                    case 77:
                        s[OffPhase] = p[1];
                        break;
                    case 9:
                        s[OffEqBypass] = p[1];
                        break;
                    case 8:
                        s[OffHlBypass] = p[1];
                        break;
                    case 70:
                        if (p[1] > 7)
                        {
                            Console.WriteLine("  EQ band {0} is not 0-7: ignored", p[1]);
                            return null;
                        }
                        Array.Copy(p, 2, s, OffEqBands + p[1] * 6, 6);
                        break;
                    case 7:
                        if (p[1] > 1)
                        {
                            Console.WriteLine("  crossover type {0} is not 0 or 1: ignored", p[1]);
                            return null;
                        }
                        SetCrossover(s, p[1] == 1 ? OffBand8 : OffBand9, p[2], p[3], p[4], p[5]);
                        break;
                    case 5:
                        s[OffDynamic] = p[1];
                        s[OffDynamic + 1] = p[2];
                        s[OffDynamic + 2] = p[3];
                        s[OffDynamic + 3] = p[4];
                        s[OffDynamic + 4] = (byte)(p[5] + 1);
                        s[OffDynamic + 5] = p[6];
                        break;
                    case 84:
                        Flatten(p[0]);
                        break;
                    case 110:
                        Array.Copy(p, password, 6);
                        break;
                    case 115:
                        ResetScenes();
                        break;
                    case 4:
                        return MakeFrame(cmd, new byte[] { OverThreshold(scenes[1]), OverThreshold(scenes[2]) });
                }
            }
            // The remaining commands echo their payload.
            return MakeFrame(cmd, p);
        }

        static string Hex(byte[] b, int start, int count)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = start; i < start + count; i++)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(b[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
