/*
 * Checks how channel settings are turned into bytes and read back. A test fills a channel with
 * SetChannel, saves the flattened list from Settings, encodes the channel, resets the model with
 * Device.NewCoreData, decodes and compares the lists. Packet wraps a payload the way a frame does,
 * so the single-setting readers find it at index 11. Other tests pin how bands become drawing
 * parameters and what each wait kind sets.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CommLibrary;
using Lib.Controls;
using Xunit;

namespace TELTENO.Tests
{
    public class SceneTests
    {
        /// <summary>
        /// Gives every setting of a channel a value of its own; xover is band 9's filter type.
        /// </summary>
        static void SetChannel(int ch, byte xover)
        {
            CHEdit c = XCoreData.m_chEdit[ch];
            c.chanelGain = (byte)(100 + ch);
            c.chanelRightDelay = 5;
            c.channelDelay = (byte)(60 + ch);
            c.chanelPhase = 1;
            c.chanelMute = 1;
            c.eqAllBypas = 1;
            c.HLP_allByPas = 1;
            // Bands 0 to 7 get values that vary with band and channel; the frequency of band i is
            // 30 i + 7 + ch, for example 97 for band 3 of channel 0.
            for (int i = 0; i < 8; i++)
            {
                EQEdit b = c.ma_eqEdit[i];
                b.eq_Filterindex = (byte)(i % 3);
                b.eq_freqindex = 30 * i + 7 + ch;
                b.eq_qfactorindex = (byte)(10 + i);
                b.eq_gainindex = (byte)(30 + i);
                b.eq_byPass = (byte)(i % 2);
            }
            c.ma_eqEdit[8].eq_Filterindex = 5;
            c.ma_eqEdit[8].eq_freqindex = 12;
            c.ma_eqEdit[8].eq_byPass = 1;
            c.ma_eqEdit[9].eq_Filterindex = xover;
            c.ma_eqEdit[9].eq_freqindex = 290;
            c.dynEdit.dyn_attack = 7;
            c.dynEdit.dyn_release = 4321;
            c.dynEdit.dyn_threshold = 90;
            c.dynEdit.dyn_ratio = 9;
            c.dynEdit.dyn_bypas = 1;
        }

        /// <summary>
        /// Lists every setting SetChannel writes in a fixed order: seven channel values, five per
        /// band for all bands in ma_eqEdit, then five limiter values.
        /// </summary>
        static List<int> Settings(int ch)
        {
            CHEdit c = XCoreData.m_chEdit[ch];
            List<int> all = new List<int> { c.chanelGain, c.chanelRightDelay, c.channelDelay, c.chanelPhase, c.chanelMute, c.eqAllBypas, c.HLP_allByPas };
            foreach (EQEdit b in c.ma_eqEdit)
                all.AddRange(new int[] { b.eq_Filterindex, b.eq_freqindex, b.eq_qfactorindex, b.eq_gainindex, b.eq_byPass });
            all.AddRange(new int[] { c.dynEdit.dyn_attack, c.dynEdit.dyn_release, c.dynEdit.dyn_threshold, c.dynEdit.dyn_ratio, c.dynEdit.dyn_bypas });
            return all;
        }

        static List<byte> Packet(params byte[] payload)
        {
            // Eleven zero bytes stand where a frame's header, ids and command are, and the three
            // after the payload where its trailer is.
            List<byte> p = new List<byte>(new byte[11]);
            p.AddRange(payload);
            p.AddRange(new byte[3]);
            return p;
        }

        [Fact]
        public void UserPresetFileGivesBackTheChannel()
        {
            XCoreData core = Device.NewCoreData();
            SetChannel(0, 20);
            List<int> saved = Settings(0);
            // Pins a few bytes of the 70-byte user preset, so an encoding change fails here even
            // when the round trip below still matches.
            byte[] data = core.getUserPresetsData();
            Assert.Equal(70, data.Length);
            Assert.Equal(101, data[1]);
            Assert.Equal(72 - 30, data[12]);
            Assert.Equal(23, data[56]);
            Assert.Equal(8, data[60]);
            Assert.Equal(10, data[68]);
            // The data goes through a temporary file, so IOBinaryOperation's write, length and
            // read helpers are part of the round trip.
            string path = Path.GetTempFileName();
            Assert.True(IOBinaryOperation.writeBinaryToFile(path, data));

            core = Device.NewCoreData();
            Assert.Equal(70, IOBinaryOperation.fileLength(path));
            core.iReadCurrentScene(IOBinaryOperation.readBinaryFile(path, 70), 0, false);
            File.Delete(path);
            Assert.Equal(saved, Settings(0));
        }

        [Fact]
        public void FactoryPresetFileGivesBackBothChannels()
        {
            XCoreData core = Device.NewCoreData();
            SetChannel(1, 1);
            SetChannel(2, 0);
            List<int> one = Settings(1), two = Settings(2);
            byte[] data = core.getFactoryPresetsData();
            Assert.Equal(140, data.Length);
            Assert.Equal(0, data[70 + 56]);

            core = Device.NewCoreData();
            // Neither call names a channel, so each half's channel comes from its bytes: offset 0
            // restores channel 1 and offset 70 channel 2.
            core.iReadCurrentScene(data, 0, false);
            core.iReadCurrentScene(data, data.Length / 2, false);
            Assert.Equal(one, Settings(1));
            Assert.Equal(two, Settings(2));
        }

        [Fact]
        public void FullRecallReplyFillsPresetNamesFlagAndPassword()
        {
            XCoreData core = Device.NewCoreData();
            byte[] names = Enumerable.Range(0, 160).Select(i => (byte)('a' + i % 26)).ToArray();
            foreach (int ch in new int[] { 0, 1 })
            {
                SetChannel(ch, 2);
                List<int> sent = Settings(ch);
                // The reply holds 11 header bytes, the channel's scene data, 160 name bytes, one
                // flag byte, a six-character password and 3 trailer bytes; iReadCurrentScene gets
                // offset 11 and true to read all of it.
                List<byte> reply = new List<byte>(new byte[11]);
                reply.AddRange(core.getChanelSenceData(ch));
                reply.AddRange(names);
                // The flag byte is 1 for channel 0 and 0 for channel 1, so the values checked
                // after the loop depend on which reply each field was taken from.
                reply.Add((byte)(ch == 0 ? 1 : 0));
                reply.AddRange(Encoding.ASCII.GetBytes("65432" + ch));
                reply.AddRange(new byte[3]);
                // Only the model and m_chEdit are replaced here; the names, flags and lockPass are
                // static fields NewCoreData does not reset, so later checks see what the replies
                // wrote.
                core = Device.NewCoreData();
                core.iReadCurrentScene(reply.ToArray(), 11, true);
                Assert.Equal(sent, Settings(ch));
                Assert.Equal("65432" + ch, Encoding.ASCII.GetString(XCoreData.lockPass));
            }
            // User preset names are 16 rows of 10 bytes filled in name order; the factory name
            // table at [7, 9] gets name byte 79.
            for (int i = 0; i < 16; i++)
                for (int j = 0; j < 10; j++)
                    Assert.Equal(names[i * 10 + j], XCoreData.userPresetName[i, j]);
            Assert.Equal(names[79], XCoreData.factory_PresetNameL[7, 9]);
            Assert.Equal(1, XCoreData.flaggaindelay);
            Assert.Equal(0, XCoreData.factoryIsEnable);
        }

        [Fact]
        public void SingleSettingRepliesAreReadFromIndex11()
        {
            XCoreData core = Device.NewCoreData();
            // Channel 1, band 4: filter byte 3 is read as 2, frequency bytes 2 and 50 as 250, Q 40
            // unchanged, gain byte 12 as 60, bypass 1.
            core.iReadUser_EQ(Packet(1, 4, 3, 2, 50, 40, 12, 1));
            EQEdit band = XCoreData.m_chEdit[1].ma_eqEdit[4];
            Assert.Equal(new int[] { 2, 250, 40, 60, 1 }, new int[] { band.eq_Filterindex, band.eq_freqindex, band.eq_qfactorindex, band.eq_gainindex, band.eq_byPass });

            // The second byte picks the band: 0 writes band 9 and 1 band 8; frequency bytes 1, 5
            // are read as 105.
            core.iReadHLPF(Packet(2, 0, 7, 1, 5, 1));
            EQEdit lowPass = XCoreData.m_chEdit[2].ma_eqEdit[9];
            Assert.Equal(new int[] { 4, 105, 1 }, new int[] { lowPass.eq_Filterindex, lowPass.eq_freqindex, lowPass.eq_byPass });
            core.iReadHLPF(Packet(2, 1, 0, 0, 9, 0));
            EQEdit highPass = XCoreData.m_chEdit[2].ma_eqEdit[8];
            Assert.Equal(new int[] { 0, 9 }, new int[] { highPass.eq_Filterindex, highPass.eq_freqindex });

            core.iReadLimiter(Packet(1, 20, 15, 0, 70, 4, 1));
            DYNEdit dyn = XCoreData.m_chEdit[1].dynEdit;
            Assert.Equal(new int[] { 20, 1500, 70, 4, 1 }, new int[] { dyn.dyn_attack, dyn.dyn_release, dyn.dyn_threshold, dyn.dyn_ratio, dyn.dyn_bypas });

            // A reply for a channel the program does not have changes nothing.
            List<int>[] before = { Settings(0), Settings(1), Settings(2) };
            // Channel byte 3 lies past m_chEdit's indices 0 to 2; the same reply is tried on each
            // reader, iReadCurrentScene included.
            core.iReadUser_EQ(Packet(3, 4, 3, 2, 50, 40, 12, 1));
            core.iReadHLPF(Packet(3, 0, 7, 1, 5, 1));
            core.iReadLimiter(Packet(3, 20, 15, 0, 70, 4, 1));
            core.iReadCurrentScene(Packet(3, 1, 2).ToArray(), 11, false);
            Assert.Equal(before, new List<int>[] { Settings(0), Settings(1), Settings(2) });
        }

        [Fact]
        public void BandsAreDrawnFromTheirTablesAndCodes()
        {
            XCoreData core = Device.NewCoreData();
            EQEdit band = XCoreData.m_chEdit[0].ma_eqEdit[2];
            band.eq_Filterindex = 1;
            band.eq_freqindex = 100;
            band.eq_gainindex = 40;
            band.eq_qfactorindex = 20;
            // Arguments are band then channel; each value is looked up in its table by the band's
            // index, and filter index 1 gives type 2.
            EQParam p = core.paramOfEQ(2, 0);
            Assert.Equal(new double[] { FFTConstaint.FreqTable[100], FFTConstaint.EqGain[40], StrValueTables.QVFactorTable[20], 2 }, new double[] { p.Freq, p.Gain, p.QValue, p.TypeFilter });
            // The flat version of the same band uses gain entry 36 whatever the band's gain index.
            Assert.Equal(FFTConstaint.EqGain[36], core.paramOfFlatEQ(2, 0).Gain);

            // Band 8 with filter index 8 takes its type from XoverType.BW24 and the fixed
            // DefaultQfactor instead of a Q table entry; its flat version has type 0.
            XCoreData.m_chEdit[0].ma_eqEdit[8].eq_Filterindex = 8;
            p = core.paramOfEQ(8, 0);
            Assert.Equal(FFTConstaint.getFilterWithType(FFTConstaint.XoverType.BW24), p.TypeFilter);
            Assert.Equal(XCoreData.DefaultQfactor, p.QValue);
            Assert.Equal(0, core.paramOfFlatEQ(8, 0).TypeFilter);

            // Band 2 can be dragged until it is bypassed; band 8 can be dragged, while band 9,
            // left as NewCoreData made it, cannot.
            Assert.True(core.isEQCanDrag(2, 0));
            band.eq_byPass = 1;
            Assert.False(core.isEQCanDrag(2, 0));
            Assert.True(core.isEQCanDrag(8, 0));
            Assert.False(core.isEQCanDrag(9, 0));
        }

        [Fact]
        public void EachWaitKindExpectsItsAnswer()
        {
            XCoreData core = Device.NewCoreData();
            // Each wait kind sets a status code and an answer counter: Short gives 82 and 4, Mid
            // 17 and 5, Long 16 and 6.
            core.setComnuteCMDStatusFlag(StatusDelay.SDelay_Short);
            Assert.Equal(new int[] { 82, 4 }, new int[] { core.m_ackCommuStatus.commuteStatus, core.m_ackCommuStatus.responseAckCounter });
            core.setComnuteCMDStatusFlag(StatusDelay.SDelay_Mid);
            Assert.Equal(new int[] { 17, 5 }, new int[] { core.m_ackCommuStatus.commuteStatus, core.m_ackCommuStatus.responseAckCounter });
            core.setComnuteCMDStatusFlag(StatusDelay.SDelay_Long);
            Assert.Equal(new int[] { 16, 6 }, new int[] { core.m_ackCommuStatus.commuteStatus, core.m_ackCommuStatus.responseAckCounter });
            core.setCommuteCMDStatus(200);
            Assert.Equal(6, core.m_ackCommuStatus.responseAckCounter);
        }
    }
}
