// Stand-in for CommLibrary, which no registry serves: the connection kinds and the common base of
// the TCP client (NetCilent) and the serial client (ComCilent), with their three events.
using System;

namespace CommLibrary
{
    public enum Device_AccesType
    {
        Device_Com,
        Device_Net
    }

    /// <summary>
    /// One connection to a device. Its events may be raised from a background thread.
    /// </summary>
    public abstract class Cilent
    {
        public delegate void ReceiveByteHandler(int indexSocket, String addr, byte[] data, int len, EventArgs e);
        public delegate void ConnectionHandler(int indexSocket, String addr, EventArgs e);

        public event ReceiveByteHandler ReceiveByteEvent;
        public event ConnectionHandler onConnectedEvent;
        public event ConnectionHandler onDisconnectEvent;

        /// <summary>
        /// Opens the connection to address and raises onConnectedEvent.
        /// </summary>
        public abstract void connect(string address);

        /// <summary>
        /// Sends the bytes; when not connected they are dropped without an error.
        /// </summary>
        public abstract void sendByte(byte[] data);

        public abstract bool isConnected();

        /// <summary>
        /// Closes the connection; onDisconnectEvent is raised once if it was open.
        /// </summary>
        public abstract void disConnect();

        /// <summary>
        /// Closes the connection without raising any event and drops whatever is pending.
        /// </summary>
        public abstract void clear();

        protected void raiseReceive(int indexSocket, string addr, byte[] data, int len)
        {
            ReceiveByteHandler handler = ReceiveByteEvent;
            if (handler != null)
            {
                handler(indexSocket, addr, data, len, EventArgs.Empty);
            }
        }

        protected void raiseConnected(int indexSocket, string addr)
        {
            ConnectionHandler handler = onConnectedEvent;
            if (handler != null)
            {
                handler(indexSocket, addr, EventArgs.Empty);
            }
        }

        protected void raiseDisconnect(int indexSocket, string addr)
        {
            ConnectionHandler handler = onDisconnectEvent;
            if (handler != null)
            {
                handler(indexSocket, addr, EventArgs.Empty);
            }
        }
    }
}
