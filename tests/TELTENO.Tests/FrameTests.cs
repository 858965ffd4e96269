/*
 * Checks the exact bytes each send puts on the wire: every test resets the shared model, connects
 * NetCilent to the loopback listener once, triggers sends and reads each frame back with
 * Device.NextFrame in sending order. XCoreData's band, crossover and limiter commands take their
 * payload from the channel model and only send while it is marked connected.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace TELTENO.Tests
{
    public class FrameTests
    {
        /// <summary>
        /// Pairs an action with the frame it must send, built for device id 0x1000.
        /// </summary>
        static Tuple<Action, byte[]> Sent(Action send, int cmd, params byte[] payload)
        {
            return Tuple.Create(send, Device.Frame(cmd, 0x1000, payload));
        }

        [Fact]
        public void EveryDeviceCommandIsSentInItsFrame()
        {
            Device.NewCoreData();
            Device.Connect();
            byte[] name = new byte[16];
            name[0] = (byte)'A';
            byte[] preset = new byte[70];
            for (int i = 0; i < preset.Length; i++)
                preset[i] = (byte)(i * 3);
            // Power meter is the one command expected with device id 0, so its frame is built
            // directly; delay is expected to carry its value twice (75 gives 75, 75).
            List<Tuple<Action, byte[]>> commands = new List<Tuple<Action, byte[]>>
            {
                Sent(() => CMDSender.sendCMD_resetDefault(), FinalConst.CMD_ResetSetting),
                Sent(() => CMDSender.sendCMD_changepassword(new byte[] { 0x31, 0x32, 0x33, 0x34, 0x35, 0x36 }), FinalConst.CMD_ChangePassword, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36),
                Sent(() => CMDSender.sendCMD_readDevices(), FinalConst.CMD_RdDevInfo),
                Sent(() => CMDSender.sendCMD_readDevices(CommLibrary.NetCilent.netCilent), FinalConst.CMD_RdDevInfo),
                Sent(() => CMDSender.sendCMD_Limiter(1), FinalConst.CMD_LimiterLed, 1),
                Tuple.Create<Action, byte[]>(() => CMDSender.sendCMD_PowerMeter(1), Device.Frame(FinalConst.CMD_PowerMeter, 0, 1)),
                Sent(() => CMDSender.sendCMD_Recall(2), FinalConst.CMD_Recall, 2),
                Sent(() => CMDSender.sendCMD_Ack(), FinalConst.CMD_Get_ACK),
                Sent(() => CMDSender.sendCMD_Mute(1, 1), FinalConst.CMD_Mute, 1, 1),
                Sent(() => CMDSender.sendCMD_EQ_AllByPas(0, 1), FinalConst.CMD_EQ_ALL_Bypass, 0, 1),
                Sent(() => CMDSender.sendCMD_Gain(2, 121), FinalConst.CMD_Gain, 2, 121),
                Sent(() => CMDSender.sendCMD_Delay(75), FinalConst.CMD_UserDelay, 75, 75),
                Sent(() => CMDSender.sendCMD_fDelay(1, 33), FinalConst.CMD_FacotryDelay, 1, 33),
                Sent(() => CMDSender.sendCMD_EQFlat(2), FinalConst.CMD_EQ_Flat, 2),
                Sent(() => CMDSender.sendCMD_InvertPhase(0, 1), FinalConst.CMD_Invert, 0, 1),
                Sent(() => CMDSender.sendCMD_ChangeDeviceName(name), FinalConst.CMD_WrDevInfo, name),
                Sent(() => CMDSender.sendCMD_LoadFilePreset_ToDevice(preset), FinalConst.CMD_LoadFile_ToDevice, preset),
                Sent(() => CMDSender.sendCMD_DeletePreset(1, 3), FinalConst.CMD_Delete_Preset, 1, 3),
            };
            // Frames are read right after each call, so a missing frame leaves NextFrame waiting
            // out the five-second read timeout and an extra one shifts every later comparison.
            foreach (Tuple<Action, byte[]> command in commands)
            {
                command.Item1();
                Assert.Equal(command.Item2, Device.NextFrame());
            }
        }

        [Fact]
        public void BandLimiterAndPresetSettingsGoOutInWireOrder()
        {
            XCoreData core = Device.NewCoreData();
            Device.Connect();
            EQEdit band = XCoreData.m_chEdit[1].ma_eqEdit[3];
            band.eq_Filterindex = 1;
            band.eq_freqindex = 234;
            band.eq_qfactorindex = 40;
            band.eq_gainindex = 50;
            band.eq_byPass = 1;
            XCoreData.m_chEdit[2].ma_eqEdit[8].eq_Filterindex = 5;
            XCoreData.m_chEdit[2].ma_eqEdit[8].eq_freqindex = 105;
            XCoreData.m_chEdit[2].ma_eqEdit[9].eq_freqindex = 300;
            DYNEdit dyn = XCoreData.m_chEdit[2].dynEdit;
            dyn.dyn_attack = 10;
            dyn.dyn_release = 1234;
            dyn.dyn_threshold = 80;
            dyn.dyn_ratio = 3;
            dyn.dyn_bypas = 1;

            // Offline, the band commands change the model only.
            XCoreData.sendCMD_EQ(1, 3);
            XCoreData.sendCMD_HLPF(2, 1);
            // The ACK is a marker: had either offline call sent a frame, NextFrame would return
            // that frame instead of this one.
            CMDSender.sendCMD_Ack();
            Assert.Equal(Device.Frame(FinalConst.CMD_Get_ACK, 0x1000), Device.NextFrame());

            core.isConnected = true;
            XCoreData.sendCMD_EQ(1, 3);
            // Channel 1, band 3: filter index 1 goes out as 2, frequency 234 as hundreds and rest
            // (2, 34), Q 40 unchanged, gain index 50 as 22, bypass 1.
            Assert.Equal(new byte[] { 1, 3, 2, 2, 34, 40, 22, 1 }, Device.PayloadOf(Device.NextFrame(), FinalConst.CMD_EQ));
            XCoreData.sendCMD_HLPF(2, 1);
            // Selector 1 sends band 8: frequency 105 goes out as 1, 5 and filter index 5 as 8.
            Assert.Equal(new byte[] { 2, 1, 8, 1, 5, 0 }, Device.PayloadOf(Device.NextFrame(), FinalConst.CMD_HLP));
            XCoreData.sendCMD_HLPF(2, 0);
            // Selector 0 sends band 9: frequency 300 goes out as 3, 0.
            Assert.Equal(new byte[] { 2, 0, 0, 3, 0, 0 }, Device.PayloadOf(Device.NextFrame(), FinalConst.CMD_HLP));
            XCoreData.sendCMD_Limit(2);
            // Release 1234 is split like the frequencies into 12, 34; attack, threshold, ratio and
            // bypass go out unchanged.
            Assert.Equal(new byte[] { 2, 10, 12, 34, 80, 3, 1 }, Device.PayloadOf(Device.NextFrame(), FinalConst.CMD_Limiter));

            // A factory preset goes to the device one channel's half at a time.
            XCoreData.aryFactoryPreset = core.getFactoryPresetsData();
            // The argument picks the channel whose data is sent; each payload must equal
            // getChanelSenceData for that channel.
            XCoreData.sendLoadFilePreset_toDeivce(2);
            Assert.Equal(core.getChanelSenceData(2).ToArray(), Device.PayloadOf(Device.NextFrame(), FinalConst.CMD_LoadFile_ToDevice));
            XCoreData.sendLoadFilePreset_toDeivce(1);
            Assert.Equal(core.getChanelSenceData(1).ToArray(), Device.PayloadOf(Device.NextFrame(), FinalConst.CMD_LoadFile_ToDevice));
        }
    }
}
