/*
 * Builds fixed-format command packets for a connected device and also forwards byte data to
 * another window through Win32 messages. Each sendCMD_ method sets a total length and asks
 * LCommand for a package stamped with FinalConst.ID_MACHINE and a device ID. It then XORs every
 * byte except the one at length minus two and stores the result in that slot. Most methods log the
 * bytes through IPProces.printAryByte and pass them to the shared client from XCoreData.gCilent(),
 * sending nothing if it returns null; one overload of sendCMD_readDevices takes its own client
 * instead. The two sendMsg methods need a window whose class name matches strClass and do nothing
 * when none is found.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CommLibrary;
using TELTENO.Model.PreAmp;


namespace TELTENO
{
    /// <summary>
    /// Static helpers with no fields, so calls can come in any order and each one builds its packet
    /// from scratch.
    /// </summary>
    class CMDSender
    {

        /************command Reset factory************/

        public static void sendCMD_resetDefault()
        {
            // Commands without a payload use the bare minimum package length, so the checksum slot
            // sits at MIN_LEN_PACK minus two.
            int dataLengh = FinalConst.MIN_LEN_PACK;
            // ID_Machine and Device_ID are set before the package is requested, so both values are
            // already in the bytes the checksum covers.
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_ResetSetting);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            // The loop below reads tdata up to index dataLengh - 1, so the package returned must
            // be at least dataLengh bytes long.
            byte[] tdata = cmd.getPackage_withoutDataArray();
            // Checksum: start from byte 0 and XOR in every later byte up to dataLengh - 1 except
            // the checksum slot at dataLengh - 2. Skipping that slot keeps whatever the package
            // builder left there out of the result. For three bytes 0x55, 0x0F and 0xF0 the
            // running value goes 0x55, 0x5A, 0xAA.
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            // The checksum is written only after every other byte is final; changing any byte
            // after this point would leave the stored value out of step with the packet.
            tdata[dataLengh - 2] = verify;
            // Logging happens before the client check, so the bytes show up in the log even when
            // nothing is sent.
            IPProces.printAryByte("send command resetDefault byte:-- ", tdata);
            // With no client the packet is built and logged but dropped, and the caller gets no
            // indication of it.
            if (( XCoreData.gCilent ()) != null)
            {
                 XCoreData.gCilent().sendByte(tdata);
            }
           
        }

        /***********change password*************/
        public static void sendCMD_changepassword(byte[] data)
        {
            // The length grows with the payload: MIN_LEN_PACK plus data.Length, so an empty array
            // gives the same length as a payload-less command. A null array throws at data.Length
            // before anything is built or sent.
            int dataLengh = FinalConst.MIN_LEN_PACK + data.Length;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_ChangePassword);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;

            IPProces.printAryByte("send command changepassword byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }

        }
        /********Read Device*******/

        public static void sendCMD_readDevices(Cilent sender)
        {
            // This overload sends to the client passed in, not to the one from
            // XCoreData.gCilent(); otherwise it builds the same packet as the parameterless
            // sendCMD_readDevices.
            int dataLengh = FinalConst.MIN_LEN_PACK;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_RdDevInfo);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] tdata = cmd.getPackage_withoutDataArray();
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("send cmd Read device byte:-- ", tdata);
            // A null sender drops the packet after it has been logged.
            if (sender != null)
            {
                sender.sendByte(tdata);
            }
        }


        /************Limiter*************/
        public static void sendCMD_Limiter(byte limitStatus)
        {
            // Fifteen is hard-coded for this one-byte payload rather than derived from
            // MIN_LEN_PACK plus data.Length, so a change to the package framing needs this number
            // updated by hand.
            int dataLengh = 15;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_LimiterLed);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            // The payload is the single status byte, passed through unchanged.
            byte[] data = new byte[1];
            data[0] = limitStatus;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            // With dataLengh 15 the loop XORs indices 1 to 12 and 14 into byte 0, and index 13
            // receives the result.
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }

        }
        /**************Read device for recall current settings************/
        public static void sendCMD_readDevices()
        {
            // Same packet as the sendCMD_readDevices overload that takes a client; only the
            // destination and the log text differ.
            int dataLengh = FinalConst.MIN_LEN_PACK;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_RdDevInfo);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] tdata = cmd.getPackage_withoutDataArray();
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }
        /*************Power Meter*****************/
        public static void sendCMD_PowerMeter(byte mstatus)
        {
            // One-byte payload with the same hard-coded length of 15 as sendCMD_Limiter.
            int dataLengh = 15;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_PowerMeter);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            // Unlike the other commands here, the device ID is set to zero instead of
            // FinalConst.ID_LOCAL, so this packet carries a different Device_ID byte.
            cmd.Device_ID = 0x00;
            byte[] data = new byte[1];
            data[0] = mstatus;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("send cmd power command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }

        }

        //************Recall**********//
        public static void sendCMD_Recall(byte chindex)
        {
            int dataLengh = 15;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Recall);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            // The channel index is the whole payload.
            byte[] data = new byte[1];
            data[0] = chindex;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;

            IPProces.printAryByte("send command recall byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        /***********Ack**********/
        public static void sendCMD_Ack()
        {
            // Payload-less, with the same layout as the reset-default and read-device packets;
            // only the command code differs.
            int dataLengh = FinalConst.MIN_LEN_PACK;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Get_ACK);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] tdata = cmd.getPackage_withoutDataArray();
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;

            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }

        }

        /********Mute**********/
        public static void sendCMD_Mute(byte chindex, byte mute)
        {
            // Sixteen leaves room for a two-byte payload. With this length the checksum slot is
            // index 14, and indices 0 to 13 and 15 are XORed.
            int dataLengh = 16;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Mute);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            // Byte order matters: data[0] is the channel and data[1] the setting, so swapping the
            // arguments targets a different channel.
            byte[] data = new byte[2];
            data[0] = chindex;
            data[1] = mute;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        /***********EQ byPass***********/
        public static void sendCMD_EQ_AllByPas(byte chindex, byte allByPas)
        {
            // Same two-byte layout as sendCMD_Mute, channel then bypass flag, under the
            // CMD_EQ_ALL_Bypass code.
            int dataLengh = 16;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_EQ_ALL_Bypass);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] data = new byte[2];
            data[0] = chindex;
            data[1] = allByPas;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;

            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }


        /***********HPF/LPF byPass***********/
        public static void sendCMD_EQ_HPFLPF_ByPass(byte chindex, byte allByPas)
        {
            // Identical to sendCMD_EQ_AllByPas except for the CMD_HLP_ALL_Bypass command code, so
            // both take the same argument layout.
            int dataLengh = 16;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_HLP_ALL_Bypass);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] data = new byte[2];
            data[0] = chindex;
            data[1] = allByPas;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;

            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        /************Gain************/
        public static void sendCMD_Gain(byte chindex, byte mgain)
        {
            // Channel first, then gain. The gain goes out as a raw byte with no range check here,
            // so any value from 0 to 255 is sent as given.
            int dataLengh = 16;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Gain);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] data = new byte[2];
            data[0] = chindex;
            data[1] = mgain;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;

            IPProces.printAryByte("send gain cmd byte:-- ", tdata);

            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }


        /***********All Delay************/
        public static void sendCMD_Delay(byte mdelay)
        {
            // Two-byte payload, sent under CMD_UserDelay.
            int dataLengh = 16;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_UserDelay);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            // Both payload bytes carry the same mdelay value, and no channel byte is sent, unlike
            // the other two-byte commands.
            byte[] data = new byte[2];
            data[0] = mdelay;
            data[1] = mdelay;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;

            // Not logged, unlike most senders here, so this packet never appears in the
            // printAryByte output.
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        /**************fDelay*************/
        public static void sendCMD_fDelay(byte chnum, byte delay)
        {
            // Two-byte payload: channel number first, then delay.
            int dataLengh = 16;
            // sendCMD_FactoryDelay uses the same code and the same two-byte layout, so both
            // build identical packets for the same arguments.
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_FacotryDelay);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] data = new byte[2];
            data[0] = chnum;
            data[1] = delay;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;

            // Sent without a printAryByte log line; sendCMD_FactoryDelay sends the same bytes and
            // does log them.
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
            
        }


        /***************EQ************/
        public static void sendCMD_EQ(byte[] eqData)
        {
            // The EQ block is passed through as the caller built it. Its length alone sets
            // dataLengh, so the caller controls the whole payload layout.
            int dataLengh = FinalConst.MIN_LEN_PACK + eqData.Length;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_EQ);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] tdata = cmd.getPackage_withDataArray(eqData);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("send command EQ byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        /******************HLPF**********************/

        public static void sendCMD_HLPF(int chindex, byte[] hlpfData)
        {
            // Length comes from hlpfData, which is copied into the package as the caller built it.
            int dataLengh = FinalConst.MIN_LEN_PACK + hlpfData.Length;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_HLP);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] tdata = cmd.getPackage_withDataArray(hlpfData);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("send command HLPF byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }



        /***************EQ Flat***************/

        public static void sendCMD_EQFlat(int chindex)
        {
            // One-byte payload with the fixed length of 15.
            int dataLengh = 15;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_EQ_Flat);

            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] data = new byte[1];
            // The int channel is narrowed to a byte without a check; in the default unchecked
            // context 257 becomes 0x01 and -1 becomes 0xFF.
            data[0] = (byte)chindex;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("sendcmd EQ flag command  byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }

        }

        /**************Invert phase***************/
        public static void sendCMD_InvertPhase(byte chindex, byte phase)
        {
            // Two-byte payload: channel first, then the phase value.
            int dataLengh = 16;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Invert);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] data = new byte[2];
            data[0] = chindex;
            data[1] = phase;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        /***************Change device Name***************/

        public static void sendCMD_ChangeDeviceName(byte[] newName)
        {
            // The new name is sent as raw bytes, so any text encoding or padding must be done by
            // the caller, and the packet length follows the array length.
            int dataLengh = FinalConst.MIN_LEN_PACK + newName.Length;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_WrDevInfo);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] tdata = cmd.getPackage_withDataArray(newName);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("send change dev command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        /******************save preset with name*****************/

        public static void sendCMD_SavePresetWithName(byte[] factoryData)
        {
            // The whole preset data from the caller becomes the payload, unchanged.
            int dataLengh = FinalConst.MIN_LEN_PACK + factoryData.Length;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Save_Preset);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] tdata = cmd.getPackage_withDataArray(factoryData);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        //CMD Limit Data
        public static void sendCMD_LimitData(byte[] LimitData)
        {
            // Uses CMD_Limiter with a caller-built payload, while sendCMD_Limiter sends a one-byte
            // status under CMD_LimiterLed.
            int dataLengh = FinalConst.MIN_LEN_PACK + LimitData.Length;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Limiter);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] tdata = cmd.getPackage_withDataArray(LimitData);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("send cmd limiter with byte:-- ", tdata);

            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        /// <summary>
        /// Sends a whole preset file as one packet whose length is MIN_LEN_PACK plus the file
        /// length; nothing here splits it into smaller packets.
        /// </summary>
        public static void sendCMD_LoadFilePreset_ToDevice(byte[] presetFile)
        {
            int dataLengh = FinalConst.MIN_LEN_PACK + presetFile.Length;

            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_LoadFile_ToDevice);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;
            byte[] tdata = cmd.getPackage_withDataArray(presetFile);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            // The log prints the full packet, including every byte of the file.
            IPProces.printAryByte("send load file to device:-- ", tdata);

            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }


        //CMD Delay
        public static void sendCMD_FactoryDelay(byte chindex, byte delayt)
        {
            // Same command code and byte layout as sendCMD_fDelay, but this one logs the packet
            // before sending.
            int dataLengh = 16;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_FacotryDelay);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] data = new byte[2];
            data[0] = chindex;
            data[1] = delayt;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("command cmd byte:-- ", tdata);

            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }



        /********************Delete Preset*******************/

        public static void sendCMD_DeletePreset(byte presetType, byte presetindex)
        {
            // Two-byte payload: preset type first, then preset index.
            int dataLengh = 16;
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Delete_Preset);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] data = new byte[2];
            data[0] = presetType;
            data[1] = presetindex;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }


        public static void sendCMD_LoadPreset_FromDev_List(byte presetType, byte presetindex)
        {
            int dataLengh = 16;
            // Same argument layout as sendCMD_DeletePreset under a different command code, so
            // calling the wrong one changes the action with no compile-time error.
            LCommand cmd = new LCommand(dataLengh, FinalConst.CMD_Load_Preset_OnDevList);
            cmd.ID_Machine = FinalConst.ID_MACHINE;
            cmd.Device_ID = FinalConst.ID_LOCAL;

            byte[] data = new byte[2];
            data[0] = presetType;
            data[1] = presetindex;
            byte[] tdata = cmd.getPackage_withDataArray(data);
            byte verify = tdata[0];
            for (int i = 1; i < dataLengh; i++)
            {
                if (i != dataLengh - 2)
                    verify ^= tdata[i];
            }
            tdata[dataLengh - 2] = verify;
            IPProces.printAryByte("command cmd byte:-- ", tdata);
            if ((XCoreData.gCilent()) != null)
            {
                XCoreData.gCilent().sendByte(tdata);
            }
        }

        //send window messages

        public static void sendMsgWithData(string strClass, int MSG, byte[] tdata, int hCMD, int lCMD = 0x00)
        {
            // A null array is rejected before any window lookup or allocation. An empty array is
            // not rejected and goes out with dLength zero.
            if (tdata == null)
            {
                Debug.WriteLine("data is null array ,so return");
                return;
            }
            // Only the window class name is matched; the title is passed as null, so any title is
            // accepted. If several windows share the class, the one used is whichever FindWindow
            // returns.
            IntPtr wHandle = MessageHelper.FindWindow(strClass, null);
            if (wHandle == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return;
            }

            COPYDATASTRUCT cds;
            cds = new COPYDATASTRUCT();
            // dLength tells the receiver how many bytes hData points to, and preWph and preWpl
            // carry the two command codes alongside the data.
            cds.dLength = tdata.Length;
            cds.preWph = hCMD;
            cds.preWpl = lCMD;

            // The bytes are copied into unmanaged memory because the receiving window reads them
            // through a raw pointer, not from the managed array.
            IntPtr ptrPara = Marshal.AllocHGlobal(tdata.Length);
            cds.hData = ptrPara;
            Marshal.Copy(tdata, 0, cds.hData, tdata.Length);
            MessageHelper.SendMessage(wHandle, MSG, IntPtr.Zero, ref cds);

            // The buffer is freed as soon as SendMessage returns, so the receiver must finish
            // reading hData during the call; this relies on the send waiting for the receiver.
            Marshal.FreeHGlobal(ptrPara);

        }


        /// <summary>
        /// Sends only the two command codes. No buffer is allocated, so there is nothing to free
        /// afterwards.
        /// </summary>
        public static void sendMsgWithoutData(string strClass, int MSG,  int hCMD, int lCMD)
        {
            IntPtr wHandle = MessageHelper.FindWindow(strClass, null);
            if (wHandle == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return;
            }

            COPYDATASTRUCT cds;
            cds = new COPYDATASTRUCT();
            cds.preWph = hCMD;
            cds.preWpl = lCMD;
            // hData is zero to show that no data follows, and dLength is not assigned here.
            cds.hData =  IntPtr.Zero;
            MessageHelper.SendMessage(wHandle, MSG, IntPtr.Zero, ref cds);
       

        }
    }
}
