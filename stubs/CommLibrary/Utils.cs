// Stand-in for CommLibrary, which no registry serves: the small helpers the program calls: the
// command acknowledge state, ASCII and registry helpers, and whole-file binary read and write.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace CommLibrary
{
    public class CommunicateStatus
    {
        public int commuteStatus;
        public int responseAckCounter;

        public void resetComuniStatus()
        {
            commuteStatus = 0;
            responseAckCounter = 0;
        }
    }

    public static class UtilCover
    {
        private const int Release45 = 378389;

        /// <summary>
        /// True when .NET Framework 4.5 or later is installed.
        /// </summary>
        public static bool Get45or451FromRegistry()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                object release = key == null ? null : key.GetValue("Release");
                return release is int && (int)release >= Release45;
            }
        }

        /// <summary>
        /// ASCII text of the first len bytes, ending at the first zero byte.
        /// </summary>
        public static string bytesToString(byte[] data, int len)
        {
            int count = Math.Min(len, data.Length);
            int end = Array.IndexOf(data, (byte)0, 0, count);
            return Encoding.ASCII.GetString(data, 0, end < 0 ? count : end);
        }

        /// <summary>
        /// ASCII bytes of text, at most len of them.
        /// </summary>
        public static byte[] stringToBytes(string text, int len)
        {
            byte[] all = Encoding.ASCII.GetBytes(text);
            if (all.Length <= len)
            {
                return all;
            }
            byte[] cut = new byte[len];
            Array.Copy(all, cut, len);
            return cut;
        }
    }

    public static class IOBinaryOperation
    {
        /// <summary>
        /// Writes data as the whole file; false when it cannot.
        /// </summary>
        public static bool writeBinaryToFile(string path, byte[] data)
        {
            try
            {
                File.WriteAllBytes(path, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The file's length in bytes, 0 when it does not exist.
        /// </summary>
        public static long fileLength(string path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// The first len bytes of the file (fewer when it is shorter).
        /// </summary>
        public static byte[] readBinaryFile(string path, int len)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                byte[] data = new byte[len];
                int total = 0;
                int count;
                while (total < len && (count = stream.Read(data, total, len - total)) > 0)
                {
                    total += count;
                }
                if (total < len)
                {
                    Array.Resize(ref data, total);
                }
                return data;
            }
        }
    }
}
