// Stand-in for CommLibrary, which no registry serves: finds devices. One UDP broadcast "SCAN" to
// port 5001; each device answers with its 6-byte MAC. Answers are collected for 3 seconds on a
// background thread; serial ports are listed too when isSupportUSB is set.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CommLibrary
{
    public class RouterInfo
    {
        public string RouterAddr;
        public string RouterMac;
        public Device_AccesType RouterStyle;
    }

    public class DeviceScaner
    {
        private const int ScanPort = 5001;
        private const int ScanMilliseconds = 3000;
        private static readonly byte[] Probe = Encoding.ASCII.GetBytes("SCAN");

        public delegate void ScanChangedHandler(object sender, RouterInfo info, EventArgs e);

        public event EventHandler onUDPBeinScanEvent;
        public event EventHandler onUDPStopScanEvent;
        public event ScanChangedHandler onScanChangedEvent;

        public bool isSupportUSB;
        public bool isLoadedFailure;
        public List<RouterInfo> scanedIpList = new List<RouterInfo>();

        private readonly UdpClient udp;
        private readonly object scanLock = new object();
        // The caller's thread (the window's): each entry is added and told of there, one at a
        // time, so a listener that reads scanedIpList.Count later still sees its own entry last.
        private SynchronizationContext callerContext;

        public DeviceScaner()
        {
            try
            {
                udp = new UdpClient(0);
                udp.EnableBroadcast = true;
            }
            catch (SocketException ex)
            {
                Debug.WriteLine("DeviceScaner: no UDP socket: " + ex.Message);
                isLoadedFailure = true;
            }
        }

        /// <summary>
        /// Starts one scan on a background thread and returns at once.
        /// </summary>
        public void startScan()
        {
            callerContext = SynchronizationContext.Current;
            Thread worker = new Thread(scan);
            worker.IsBackground = true;
            worker.Start();
        }

        private void scan()
        {
            lock (scanLock)
            {
                scanedIpList.Clear();
                raise(onUDPBeinScanEvent);
                DateTime end = DateTime.Now.AddMilliseconds(ScanMilliseconds);
                if (udp != null)
                {
                    try
                    {
                        // Answers left over from an earlier scan are dropped.
                        while (udp.Available > 0)
                        {
                            IPEndPoint stale = new IPEndPoint(IPAddress.Any, 0);
                            udp.Receive(ref stale);
                        }
                        udp.Send(Probe, Probe.Length, new IPEndPoint(IPAddress.Broadcast, ScanPort));
                    }
                    catch (SocketException ex)
                    {
                        Debug.WriteLine("DeviceScaner: probe not sent: " + ex.Message);
                    }
                }
                if (isSupportUSB)
                {
                    foreach (string portName in SerialPort.GetPortNames())
                    {
                        add(portName, "", Device_AccesType.Device_Com);
                    }
                }
                while (udp != null)
                {
                    int left = (int)(end - DateTime.Now).TotalMilliseconds;
                    if (left <= 0 || !udp.Client.Poll(left * 1000, SelectMode.SelectRead))
                    {
                        break;
                    }
                    try
                    {
                        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        byte[] reply = udp.Receive(ref from);
                        if (reply.Length == 6)
                        {
                            add(from.Address.ToString(), BitConverter.ToString(reply), Device_AccesType.Device_Net);
                        }
                    }
                    catch (SocketException ex)
                    {
                        Debug.WriteLine("DeviceScaner: receive failed: " + ex.Message);
                    }
                }
                raise(onUDPStopScanEvent);
            }
        }

        // Adds a device once per scan, then tells the listeners about it, on the caller's thread.
        private void add(string addr, string mac, Device_AccesType style)
        {
            foreach (RouterInfo known in scanedIpList)
            {
                if (known.RouterAddr == addr)
                {
                    return;
                }
            }
            RouterInfo info = new RouterInfo();
            info.RouterAddr = addr;
            info.RouterMac = mac;
            info.RouterStyle = style;
            SendOrPostCallback addAndTell = delegate
            {
                scanedIpList.Add(info);
                ScanChangedHandler handler = onScanChangedEvent;
                if (handler != null)
                {
                    handler(this, info, EventArgs.Empty);
                }
            };
            if (callerContext != null)
            {
                callerContext.Send(addAndTell, null);
            }
            else
            {
                addAndTell(null);
            }
        }

        private void raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
