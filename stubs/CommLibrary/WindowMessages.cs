// Stand-in for CommLibrary, which no registry serves: window messages between MainWindow and
// FacotryWindow through user32.dll (Windows only): the data block, FindWindow/SendMessage, and a
// hidden top-level window that reports every message it gets.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CommLibrary
{
    /// <summary>
    /// The block a message's lParam points to: two command words and dLength bytes at hData.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public int preWph;
        public int preWpl;
        public int dLength;
        public IntPtr hData;

        public byte[] getBitAry()
        {
            if (hData == IntPtr.Zero || dLength <= 0)
            {
                return new byte[0];
            }
            byte[] data = new byte[dLength];
            Marshal.Copy(hData, data, 0, dLength);
            return data;
        }
    }

    public static class MessageHelper
    {
        [DllImport("user32.dll", EntryPoint = "FindWindowW", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string cls, string name);

        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
    }

    public class MessageEventArgs : EventArgs
    {
        public uint Message;
        public IntPtr lParam;
    }

    /// <summary>
    /// A hidden top-level window of class className, made on the creating thread, that raises
    /// WndProc for every message it receives.
    /// </summary>
    public class MessageReceiver
    {
        private delegate IntPtr WndProcHandler(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public WndProcHandler lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
        }

        [DllImport("user32.dll", EntryPoint = "RegisterClassW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ushort RegisterClass(ref WNDCLASS wndClass);

        [DllImport("user32.dll", EntryPoint = "CreateWindowExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll", EntryPoint = "DefWindowProcW")]
        private static extern IntPtr DefWindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string moduleName);

        public event EventHandler<MessageEventArgs> WndProc;

        // Kept so the garbage collector never frees the callback the window class points to.
        private readonly WndProcHandler callback;
        private readonly IntPtr hWnd;

        public MessageReceiver(string className, string windowName)
        {
            callback = onMessage;
            IntPtr instance = GetModuleHandle(null);
            WNDCLASS wndClass = new WNDCLASS();
            wndClass.lpfnWndProc = callback;
            wndClass.hInstance = instance;
            wndClass.lpszClassName = className;
            if (RegisterClass(ref wndClass) == 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            // No WS_VISIBLE and no parent: hidden, but top-level so FindWindow finds it.
            hWnd = CreateWindowEx(0, className, windowName, 0, 0, 0, 0, 0,
                IntPtr.Zero, IntPtr.Zero, instance, IntPtr.Zero);
            if (hWnd == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        private IntPtr onMessage(IntPtr window, uint msg, IntPtr wParam, IntPtr lParam)
        {
            EventHandler<MessageEventArgs> handler = WndProc;
            if (handler != null)
            {
                MessageEventArgs args = new MessageEventArgs();
                args.Message = msg;
                args.lParam = lParam;
                handler(this, args);
            }
            return DefWindowProc(window, msg, wParam, lParam);
        }
    }
}
