// Stand-in for CommLibrary, which no registry serves: the local IPv4 address, the same-subnet test
// used before connecting, and a debug dump of bytes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CommLibrary
{
    public static class IPProces
    {
        /// <summary>
        /// Writes one debug line: label, then the bytes in hex.
        /// </summary>
        public static void printAryByte(string label, byte[] data)
        {
            Debug.WriteLine(label + BitConverter.ToString(data).Replace('-', ' '));
        }

        /// <summary>
        /// This computer's first non-loopback IPv4 address, or "" when it has none.
        /// </summary>
        public static string getIPAddress()
        {
            foreach (UnicastIPAddressInformation info in localAddresses())
            {
                if (!IPAddress.IsLoopback(info.Address))
                {
                    return info.Address.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// True when a and b are in the subnet of the local interface that holds b (mask
        /// 255.255.255.0 when no interface holds b).
        /// </summary>
        public static bool isInSameSubnet(string a, string b)
        {
            IPAddress first;
            IPAddress second;
            if (!IPAddress.TryParse(a, out first) || !IPAddress.TryParse(b, out second)
                || first.AddressFamily != AddressFamily.InterNetwork
                || second.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }
            byte[] mask = { 255, 255, 255, 0 };
            foreach (UnicastIPAddressInformation info in localAddresses())
            {
                if (info.Address.Equals(second) && info.IPv4Mask != null)
                {
                    mask = info.IPv4Mask.GetAddressBytes();
                    break;
                }
            }
            byte[] x = first.GetAddressBytes();
            byte[] y = second.GetAddressBytes();
            for (int i = 0; i < 4; i++)
            {
                if ((x[i] & mask[i]) != (y[i] & mask[i]))
                {
                    return false;
                }
            }
            return true;
        }

        // The IPv4 addresses of the interfaces that are up, in the system's order.
        private static List<UnicastIPAddressInformation> localAddresses()
        {
            List<UnicastIPAddressInformation> list = new List<UnicastIPAddressInformation>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation info in nic.GetIPProperties().UnicastAddresses)
                {
                    if (info.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        list.Add(info);
                    }
                }
            }
            return list;
        }
    }
}
