using System;

namespace TELTENO.Model.PreAmp
{
    /// <summary>
    /// Frames one device command, exactly length bytes: 01 20 03, the length, the machine id, the
    /// device id and the command (two bytes each, high byte first), the payload from index 11,
    /// then 00, the checksum slot (left 0: CMDSender fills it) and 40.
    /// </summary>
    public class LCommand
    {
        public int ID_Machine;
        public int Device_ID;
        private int length;
        private int cmd;

        public LCommand(int length, int cmd)
        {
            this.length = length;
            this.cmd = cmd;
        }

        public byte[] getPackage_withoutDataArray()
        {
            return getPackage_withDataArray(new byte[0]);
        }

        public byte[] getPackage_withDataArray(byte[] data)
        {
            byte[] pack = new byte[length];
            pack[0] = 0x01;
            pack[1] = 0x20;
            pack[2] = 0x03;
            pack[3] = (byte)(length >> 8);
            pack[4] = (byte)length;
            pack[5] = (byte)(ID_Machine >> 8);
            pack[6] = (byte)ID_Machine;
            pack[7] = (byte)(Device_ID >> 8);
            pack[8] = (byte)Device_ID;
            pack[9] = (byte)(cmd >> 8);
            pack[10] = (byte)cmd;
            Array.Copy(data, 0, pack, 11, Math.Min(data.Length, length - 14));
            pack[length - 1] = 0x40;
            return pack;
        }
    }
}
