/*
 * Holds the editable state of three audio channels in static arrays and converts it to and from
 * byte messages exchanged with a device. The iRead methods parse replies from a fixed offset and
 * overwrite one channel's equalizer, crossover or limiter values. The send methods pack the same
 * fields, call CMDSender and then record how many acknowledgements to expect through
 * setComnuteCMDStatusFlag. Both sides share several encodings: frequency indices split into
 * hundreds and remainder bytes, gain indices mirrored against EQ_Gain_NUMAx, zero-based filter
 * types sent one-based, and crossover types offset by three. The static send methods use coreData,
 * so shareData must have run first.
 */
using Lib.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;

using CommLibrary;


namespace TELTENO
{
    // 共享数据实体
    public class XCoreData
    {
        public static bool ReceiveReset = false;

        /// <summary>
        /// Set by the first timer tick, so it becomes true about 50 ms (MilliCycle) after
        /// construction once the dispatcher runs, and it stays true.
        /// </summary>
        public bool isReady = false;
        /// <summary>
        /// The timer is static, so every constructed instance adds one more Tick handler to the
        /// same timer. Each of the three channels gets USER_EQ_Max bands and is then flattened,
        /// which also gives channels 1 and 2 their default limiter timing.
        /// </summary>
        public XCoreData()
        {
            m_ackCommuStatus = new CommLibrary.CommunicateStatus();
            scanIDtimer.Tick += new EventHandler(scanIDtimer_Tick);
            scanIDtimer.Interval = new TimeSpan(0, 0, 0, 0, MilliCycle);
            scanIDtimer.Start();
            for (int i = 0; i < 3; i++)
            {
                m_chEdit[i] = new CHEdit(FinalConst.USER_EQ_Max);
                setUser_EQFlat(i);
            }
        }

        private void scanIDtimer_Tick(object sender, EventArgs e)
        {
            isReady = true;
        }

        /// <summary>
        /// Picks the serial or network client singleton from the static acilentType; any value
        /// other than Device_Com yields the network client.
        /// </summary>
        public static CommLibrary.Cilent gCilent()
        {
            if (acilentType == CommLibrary.Device_AccesType.Device_Com) return CommLibrary.ComCilent.comCilent;
            else return CommLibrary.NetCilent.netCilent;

        }

        //静态写法
        public static XCoreData shareData()
        {
            // The instance is created on the first call and reused afterwards; the static send
            // methods report their status through this instance.
            if (coreData == null)
            {
                coreData = new XCoreData();
            }
            return coreData;
        }

        /// <summary>
        /// The field is public and writable, so assigning it changes which instance the static send
        /// methods use.
        /// </summary>
        public static XCoreData coreData = null;

        //公共属性
        public int APP_ID { get; set; }
        public int Device_ID { get; set; }
        public string CDeviceIP { get; set; }

        //一般属性
        // 声明一组EQ，按声道保存  
        public static CHEdit[] m_chEdit = new CHEdit[3];
        /// <summary>
        /// Sixteen rows of ten name bytes, filled by iReadCurrentScene when a full scene for
        /// channel 0 is read.
        /// </summary>
        public static byte[,] userPresetName = new byte[16, 10];
        /// <summary>
        /// Eight rows of ten bytes, filled from a full channel 1 scene; the R array below is filled
        /// the same way from a channel 2 scene.
        /// </summary>
        public static byte[,] factory_PresetNameL = new byte[8, 10];
        public static byte[,] factory_PresetNameR = new byte[8, 10];

        public static byte[] chanlMeter = new byte[2];
        public static bool isNeedRecall = false;
        public static byte[] LimiterLed = new byte[2];
        public bool isConnected;
        public static CommLibrary.Device_AccesType acilentType = Device_AccesType.Device_Com;
        private const int MilliCycle = 50;
        /// <summary>
        /// Holds the last command (commuteStatus) and the number of acknowledgements it expects
        /// (responseAckCounter).
        /// </summary>
        public CommLibrary.CommunicateStatus m_ackCommuStatus;

        /// <summary>
        /// Written from the byte that follows the name block when a full scene for channel 0 is
        /// read.
        /// </summary>
        public static byte flaggaindelay = 0;

        /// <summary>
        /// Written from the same position when a full scene for channel 1 or 2 is read.
        /// </summary>
        public static byte factoryIsEnable = 1;

        /// <summary>
        /// Holds both factory scenes back to back; sendLoadFilePreset_toDeivce sends the first half
        /// for channel 1 and the second half for channel 2.
        /// </summary>
        public static byte[] aryFactoryPreset = new byte[FinalConst.LEN_SCENE_Factory];

        //密码定义
        public static byte[] lockPass = new byte[6];

        /// <summary>
        /// Started by the constructor and private to this class, and no code here stops it, so it
        /// keeps ticking every 50 ms.
        /// </summary>
        private static DispatcherTimer scanIDtimer = new DispatcherTimer();

        //默认的值   0.05
        public const double DefaultQfactor = 0.05;


        /// <summary>
        /// Only channel 0 is reset; channels 1 and 2 keep their values.
        /// </summary>
        public void clearUserChedit()
        {
            setUser_EQFlat(0);
        }

        /// <summary>
        /// True only when the flag is exactly 0x01; any other non-zero value counts as not
        /// bypassed.
        /// </summary>
        public bool isWholeEQBypass(int chindex)
        {
            return m_chEdit[chindex].eqAllBypas == 0x01;
        }


        public void setUser_AllByPass(byte bva, int index)
        {
            m_chEdit[index].eqAllBypas = bva;
        }

        /// <summary>
        /// Bands 8 and 9 are the crossover filters. They can be dragged whenever a filter type is
        /// chosen (index above 0), even while bypassed. Every other band can be dragged only when
        /// eq_byPass is 0.
        /// </summary>
        public bool isEQCanDrag(int eindex, int chindex)
        {
            bool ret = m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass == 0x00;
            if (eindex == 8 || eindex == 9)
                ret = (m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex > 0);
            return ret;
        }

        /// <summary>
        /// 添加设备回复数据的的处理
        /// </summary>
        public int onLineCheckCounter = 0;

        /// <summary>
        /// Reports whether onLineCheckCounter has reached the acknowledgement count set by
        /// setCommuteCMDStatus, for example 4 after a short-delay command.
        /// </summary>
        public bool isLinecheckCouterSame()
        {
            return onLineCheckCounter == m_ackCommuStatus.responseAckCounter;
        }

        /// <summary>
        /// Restarts the counter at 0 and uses one representative command per delay class: Short
        /// uses CMD_Get_ACK (4 replies), Mid uses CMD_Load_Preset_OnDevList (5), Long uses
        /// CMD_Save_Preset (6). Any other value only resets the counter.
        /// </summary>
        public void setComnuteCMDStatusFlag(StatusDelay sdey)
        {
            onLineCheckCounter = 0;
            switch (sdey)
            {
                case StatusDelay.SDelay_Short:
                    setCommuteCMDStatus(FinalConst.CMD_Get_ACK);
                    break;
                case StatusDelay.SDelay_Mid:
                    setCommuteCMDStatus(FinalConst.CMD_Load_Preset_OnDevList);
                    break;
                case StatusDelay.SDelay_Long:
                    setCommuteCMDStatus(FinalConst.CMD_Save_Preset);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The command is always stored. Commands outside the three groups return before
        /// responseAckCounter is set, so the previous expected count stays in place.
        /// </summary>
        public void setCommuteCMDStatus(int cmdAk)
        {
            m_ackCommuStatus.commuteStatus = cmdAk;
            int ackCounter;
            switch (cmdAk)
            {
                case FinalConst.CMD_Limiter:
                case FinalConst.CMD_HLP:
                case FinalConst.CMD_HLP_ALL_Bypass:
                case FinalConst.CMD_EQ_ALL_Bypass:
                case FinalConst.CMD_PowerMeter:
                case FinalConst.CMD_Meter:
                case FinalConst.CMD_FacotryDelay:
                case FinalConst.CMD_Gain:
                case FinalConst.CMD_EQ:
                case FinalConst.CMD_UserDelay:
                case FinalConst.CMD_Invert:
                case FinalConst.CMD_Get_ACK:
                case FinalConst.CMD_EQ_Flat:
                case FinalConst.CMD_WrDevInfo:
                case FinalConst.CMD_RdDevInfo:
                case FinalConst.CMD_Delete_Preset:
                case FinalConst.CMD_Mute:
                case FinalConst.CMD_Change_Serial_Number:
                    ackCounter = 0x04;
                    break;
                case FinalConst.CMD_Save_Preset:
                case FinalConst.CMD_Recall:
                case FinalConst.CMD_LoadFile_ToDevice:
                    ackCounter = 0x06;
                    break;
                case FinalConst.CMD_Load_Preset_OnDevList:
                    ackCounter = 0x05;
                    break;
                default:
                    return;
            }
       
            this.m_ackCommuStatus.responseAckCounter = ackCounter;


        }

        //set up data when EQ of operation

        public void setUser_EQFlat(int chindex)
        {
            //获取图形EQ的数目  
            int graphicNum = FinalConst.USER_EQ_Max;

            // 将每段EQ恢复为平直
            for (byte i = 0; i != graphicNum; i++)
            {
                // Each band returns to its default: enabled, filter type 0, the frequency from
                // inital_freq_ary at the band's position, and the initial gain and Q indices.
                m_chEdit[chindex].ma_eqEdit[i].eq_byPass = 0x00;
                m_chEdit[chindex].ma_eqEdit[i].eq_Filterindex = 0;
                m_chEdit[chindex].ma_eqEdit[i].eq_freqindex = FinalConst.inital_freq_ary[i];
                m_chEdit[chindex].ma_eqEdit[i].eq_gainindex = FinalConst.Inital_Gain_index;
                m_chEdit[chindex].ma_eqEdit[i].eq_qfactorindex = FinalConst.Inital_QV_index;
            }

            // Only channels 1 and 2 also get attack 0x0A and release 0x32; the limiter values of
            // channel 0 are left unchanged.
            m_chEdit[chindex].chanelGain = FinalConst.Initial_UserGainIndex;
            if (chindex == 0x01)
            {
                m_chEdit[1].dynEdit.dyn_attack = 0x0A;
                m_chEdit[1].dynEdit.dyn_release = 0x32;

            }
            else if (chindex == 0x02)
            {
                m_chEdit[2].dynEdit.dyn_attack = 0x0A;
                m_chEdit[2].dynEdit.dyn_release = 0x32;
            }
        }

        //获取每个段参数  
        public EQParam paramOfFlatEQ(int eindex, int chindex)
        {
            // Works like paramOfEQ, except that the gain is always the initial index and the top
            // two bands get filter type 0 instead of a converted crossover type.
            EQParam param = new EQParam();
            int freqindex = m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex;
            int indexforGain = FinalConst.Inital_Gain_index;
            int qfactorindex = m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex;
            int filterindex = m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex;
            byte bypassindex = (m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass);
            param.Freq = FFTConstaint.FreqTable[freqindex];
            param.Gain = FFTConstaint.EqGain[indexforGain];
            // The last two bands (index CEQ_MAX-2 and above) have no Q of their own, so they use
            // DefaultQfactor.
            if (!(eindex < (FFTConstaint.CEQ_MAX - 2)))
            {

                param.QValue = DefaultQfactor;
            }
            else
            {
                param.QValue = StrValueTables.QVFactorTable[qfactorindex];
            }


            if ((eindex >= 0) && (eindex < (FFTConstaint.CEQ_MAX - 2)))
            {
                param.TypeFilter = filterindex + 1;
            }
            else
            {
                param.TypeFilter = 0;
            }
            param.ByPass = bypassindex;
            return param;
        }


        //获取每个段参数  
        public EQParam paramOfEQ(int eindex, int chindex)
        {
            // Builds one band's parameters by looking up its stored indices in FreqTable, EqGain
            // and QVFactorTable.
            EQParam param = new EQParam();
            int freqindex = m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex;
            int indexforGain = m_chEdit[chindex].ma_eqEdit[eindex].eq_gainindex;
            int qfactorindex = m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex;
            int filterindex = m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex;
            byte bypassindex = (m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass);
            param.Freq = FFTConstaint.FreqTable[freqindex];
            param.Gain = FFTConstaint.EqGain[indexforGain];
            if (!(eindex < (FFTConstaint.CEQ_MAX - 2)))
            {

                param.QValue = DefaultQfactor;
            }
            else
            {
                param.QValue = StrValueTables.QVFactorTable[qfactorindex];
            }


            // Ordinary bands store a zero-based type that the parameter needs one-based. The
            // crossover bands store an XoverType value that getFilterWithType translates.
            if ((eindex >= 0) && (eindex < (FFTConstaint.CEQ_MAX - 2)))
            {
                param.TypeFilter = filterindex + 1;
            }
            else
            {
                FFTConstaint.XoverType xtype = (FFTConstaint.XoverType)filterindex;
                filterindex = FFTConstaint.getFilterWithType(xtype);
                Debug.WriteLine("param eq HLPF filter orignal filter is {0}  after conver to filter is  {1}", xtype, filterindex);
                param.TypeFilter = filterindex;
            }
            param.ByPass = bypassindex;
            return param;
        }

        /// <summary>
        /// Reads six bytes from offset 11: channel, crossover selector, filter type, frequency high
        /// and low bytes, and bypass. Replies for a channel outside m_chEdit are ignored.
        /// </summary>
        public void iReadHLPF(List<byte> data)
        {
            int index = 0xb;
            int deviceId = data[index++];
            int hlpfIndex = data[index++];
            if (deviceId >= m_chEdit.Length || m_chEdit[deviceId] == null)
                return;
            // Selector 0 maps to band 9 and any other value to band 8. This matches sendCMD_HLPF,
            // where type 1 selects band 8.
            hlpfIndex = (hlpfIndex == 0) ? 9 : 8;

            byte fileterType = data[index++];
            // Types of 4 and above are shifted down by three to undo the +3 applied when sending;
            // for example, 4 is stored as 1, while 0 stays 0.
            if (fileterType >= 4)
                fileterType -= 3;
            m_chEdit[deviceId].ma_eqEdit[hlpfIndex].eq_Filterindex = fileterType;
            // The frequency index arrives as hundreds and remainder: bytes 12 and 34 give 1234.
            m_chEdit[deviceId].ma_eqEdit[hlpfIndex].eq_freqindex = data[index++] * 100 + data[index++];
            m_chEdit[deviceId].ma_eqEdit[hlpfIndex].eq_byPass = data[index++];
        }


        /// <summary>
        /// Parses one band from offset 11: channel, band number, type, frequency high and low
        /// bytes, Q index, gain and bypass. Band numbers of 10 and above, and unknown channels, are
        /// dropped.
        /// </summary>
        public void iReadUser_EQ(List<byte> data)
        {
            int index = 0xb;
            int deviceId = data[index++];
            int eqno = data[index++];
            byte fileterType = data[index++];
            int tempFreq = data[index++] * 100 + data[index++];
            byte qIndex = data[index++];
            byte temp_gain = data[index++];
            byte bypass = data[index++];

            if (deviceId >= m_chEdit.Length || m_chEdit[deviceId] == null || eqno >= 10)
                return;

            // Converts the one-based wire type back to zero-based.
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_Filterindex = (byte)(fileterType - 1);
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_freqindex = tempFreq;
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_qfactorindex = qIndex;
            // Mirrors the gain: a wire value g is stored as EQ_Gain_NUMAx - g, the inverse of the
            // sending side.
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_gainindex = (byte)(FinalConst.EQ_Gain_NUMAx - temp_gain);
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_byPass = bypass;
        }





        /// <summary>
        /// memory into bank singnal
        /// </summary>
        /// <returns></returns>
        public byte[] getUserPresetsData()
        {
            // The user preset block is the scene of channel 0 alone.
            return getChanelSenceData(0).ToArray();
        }

        public byte[] getFactoryPresetsData()
        {
            // Concatenates the scenes of channels 1 and 2, each starting with its channel byte,
            // which gives 140 bytes when both channels exist.
            List<byte> tem = getChanelSenceData(1);
            tem.AddRange(getChanelSenceData(2));

            return tem.ToArray();
        }




        /// <summary>
        /// Serialises one channel in the layout that iReadCurrentScene parses: 8 header bytes, 8
        /// bands of 6 bytes, 2 crossover filters of 4 bytes (band 9 first), then 6 limiter bytes,
        /// 70 bytes in all. Indices above 2 give an empty list, and a missing channel gives only
        /// the channel byte.
        /// </summary>
        public List<byte> getChanelSenceData(int chindex)
        {
            List<byte> ret = new List<byte>();
            if (chindex > 2) return ret;


            ret.Add((byte)(chindex));
            CHEdit c = m_chEdit[chindex];

            if (c != null)
            {

                // Gain is sent one higher than stored; iReadCurrentScene subtracts one again.
                ret.Add((byte)(c.chanelGain + 1));
                ret.Add(c.chanelRightDelay); //chanelRightDelay
                ret.Add(c.channelDelay);
                ret.Add(c.chanelPhase);
                ret.Add(c.chanelMute);
                ret.Add(c.eqAllBypas);
                ret.Add(c.HLP_allByPas);
                int temFreq = 0;
                for (int i = 0; i < 8; i++)
                {
                    // Each band takes six bytes: one-based type, frequency split into hundreds and
                    // remainder (1234 becomes 12 and 34), Q index, mirrored gain and bypass.
                    ret.Add((byte)(c.ma_eqEdit[i].eq_Filterindex + 1));
                    temFreq = c.ma_eqEdit[i].eq_freqindex;
                    ret.Add((byte)(temFreq / 100));
                    ret.Add((byte)(temFreq % 100));
                    ret.Add(c.ma_eqEdit[i].eq_qfactorindex);

                    ret.Add((byte)(FinalConst.EQ_Gain_NUMAx - c.ma_eqEdit[i].eq_gainindex));
                    ret.Add(c.ma_eqEdit[i].eq_byPass);

                }

                byte tem = 0;
               
                // Crossover entries run from band 9 down to band 8 and leave out Q and gain. A
                // chosen type t is sent as t + 3, and no type is sent as 0.
                for (int i = 9; i > 7; i--)
                {
                    tem = c.ma_eqEdit[i].eq_Filterindex;
                    if (tem > 0)
                        tem += 0x03;
                    ret.Add(tem);
                    temFreq = c.ma_eqEdit[i].eq_freqindex;
                    ret.Add((byte)(temFreq / 100));
                    ret.Add((byte)(temFreq % 100));

                    ret.Add(c.ma_eqEdit[i].eq_byPass);
                }

                int release = 0;

                ret.Add(c.dynEdit.dyn_attack);
                release = c.dynEdit.dyn_release;
                // Release is split like the frequencies, and the ratio is sent one higher than
                // stored.
                ret.Add((byte)(release / 100));
                ret.Add((byte)(release % 100));

                ret.Add(c.dynEdit.dyn_threshold);
                ret.Add((byte)(c.dynEdit.dyn_ratio + 1));
                ret.Add(c.dynEdit.dyn_bypas);
            }
            return ret;
        }

        /// <summary>
        /// Packs one band into the eight-byte EQ message with the same encodings as the scene
        /// layout. While coreData.isConnected is false, nothing is sent and no acknowledgement is
        /// expected.
        /// </summary>
        public static void sendCMD_EQ(int chindex, int eindex)
        {
            byte[] ret = new byte[8];

            ret[0] = (byte)chindex;

            ret[1] = (byte)eindex;

            ret[2] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex + 1);

            ret[3] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex / 100);
            ret[4] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex % 100);

            ret[5] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex);

            ret[6] = (byte)(FinalConst.EQ_Gain_NUMAx - m_chEdit[chindex].ma_eqEdit[eindex].eq_gainindex);


            ret[7] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass);

            if (coreData.isConnected)
            {
                CMDSender.sendCMD_EQ(ret);
                coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Short);
            }
        }

        /// <summary>
        /// 无参数时默认是0  主声道  hlpet
        /// </summary>
        /// <param name="chindex"></param>
        /// <param name="hlpfType">hlpet IN 1  ,ouptl  ouptR 是0</param>
        public static void sendCMD_HLPF(int chindex, byte hlpfType)
        {
            // Builds the six-byte crossover message. Type 1 selects band 8 and any other value
            // selects band 9; a chosen filter type is sent plus three, and the last byte is always
            // 0.
            byte[] ret = new byte[6];

            ret[0] = (byte)chindex;

            ret[1] = hlpfType;


            int index = 0x08;
            byte filterindex = 0;
            if (hlpfType == 0x01)
                index = 0x08;
            else
                index = 0x09;

            filterindex = m_chEdit[chindex].ma_eqEdit[index].eq_Filterindex;
            ret[2] = (filterindex > 0) ? (byte)(filterindex + 0x03) : filterindex;

            ret[3] = (byte)(m_chEdit[chindex].ma_eqEdit[index].eq_freqindex / 100);
            ret[4] = (byte)(m_chEdit[chindex].ma_eqEdit[index].eq_freqindex % 100);

            ret[5] = 0x00;

            // As in sendCMD_EQ, both sending and the short acknowledgement wait depend on the
            // connection flag.
            if (coreData.isConnected)
            {
                CMDSender.sendCMD_HLPF(chindex, ret);
                coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Short);
            }
        }

        //发送预设文件  
        public static void sendLoadFilePreset_toDeivce(int chindex)
        {
            // The buffer holds one user scene. Channel 1 copies the first half of aryFactoryPreset
            // and channel 2 copies LEN_SCENE_User bytes from its midpoint, which requires each
            // half to fit that size.
            byte[] memory = new byte[FinalConst.LEN_SCENE_User];

            if (chindex == 1)
            {
                Array.Copy(aryFactoryPreset, memory, aryFactoryPreset.Length / 2); //len
                CMDSender.sendCMD_LoadFilePreset_ToDevice(memory);
            }
            else if (chindex == 2)
            {
                Array.Copy(aryFactoryPreset, aryFactoryPreset.Length / 2, memory, 0, FinalConst.LEN_SCENE_User); //len
                CMDSender.sendCMD_LoadFilePreset_ToDevice(memory);
            }
            // This runs for every chindex, so values other than 1 or 2 send nothing but still set
            // the long (6-reply) expectation.
            coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Long);
        }

        //dynamyic 
        public static void sendCMD_Limit(int chindex)
        {
            // Seven bytes: channel, attack, release as hundreds and remainder, threshold, ratio
            // and bypass. Unlike the scene layout, the ratio is sent as stored, and no isConnected
            // check is made.
            byte[] messg = new byte[7];

            messg[0] = (byte)chindex;
            messg[1] = m_chEdit[chindex].dynEdit.dyn_attack;


            int relase = m_chEdit[chindex].dynEdit.dyn_release;
            messg[2] = (byte)(relase / 100);
            messg[3] = (byte)(relase % 100);

            messg[4] = m_chEdit[chindex].dynEdit.dyn_threshold;
            messg[5] = m_chEdit[chindex].dynEdit.dyn_ratio;
            messg[6] = m_chEdit[chindex].dynEdit.dyn_bypas;
            CMDSender.sendCMD_LimitData(messg);
            coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Short);
        }

        /// <summary>
        /// Mirrors sendCMD_Limit from offset 11: release is rebuilt as high*100+low, and ratio is
        /// taken unchanged.
        /// </summary>
        public void iReadLimiter(List<byte> data)
        {

            int index = 0x0b;
            int deviceId = data[index++];
            if (deviceId >= m_chEdit.Length || m_chEdit[deviceId] == null)
                return;
            m_chEdit[deviceId].dynEdit.dyn_attack = data[index++];
            m_chEdit[deviceId].dynEdit.dyn_release = data[index++] * 100 + data[index++];
            m_chEdit[deviceId].dynEdit.dyn_threshold = data[index++];
            m_chEdit[deviceId].dynEdit.dyn_ratio = data[index++];
            m_chEdit[deviceId].dynEdit.dyn_bypas = data[index++];
        }


        /// <summary>
        /// Reads a scene laid out as getChanelSenceData writes it, starting with the channel byte
        /// at startX. With isToEnd false it stops after those 70 bytes. Otherwise it continues
        /// through the name block, one flag byte and six lock bytes, 237 bytes in total.
        /// </summary>
        public void iReadCurrentScene(byte[] pdata, int startX, bool isToEnd = true)
        {
            CHEdit ce = null;
            int tag = 0;

            int index = startX;

            int devicId = pdata[index++];
            // Only an upper bound is checked, since a byte cannot be negative.
            if (devicId >= m_chEdit.Length)
                return;
            ce = m_chEdit[devicId];

            //read sence

            if (ce != null)
            {
                // Gain is stored one lower than the byte. Because the result is cast back to byte,
                // a wire 0 becomes 255.
                ce.chanelGain = (byte)(pdata[index++] - 0x01);
                ce.chanelRightDelay = pdata[index++];
                ce.channelDelay = pdata[index++];
                ce.chanelPhase = pdata[index++];
                ce.chanelMute = pdata[index++];
                ce.eqAllBypas = pdata[index++];
                ce.HLP_allByPas = pdata[index++];

                for (int i = 0; i < 8; i++)
                {
                    ce.ma_eqEdit[i].eq_Filterindex = (byte)(pdata[index++] - 1);
                    ce.ma_eqEdit[i].eq_freqindex = pdata[index++] * 100 + pdata[index++];
                    ce.ma_eqEdit[i].eq_qfactorindex = pdata[index++];
                    ce.ma_eqEdit[i].eq_gainindex = (byte)(FinalConst.EQ_Gain_NUMAx - pdata[index++]);
                    ce.ma_eqEdit[i].eq_byPass = pdata[index++];

                }

                byte temfilter = 0;
                //hlpt
                for (int i = 9; i > 7; i--)
                {

                    // Crossover types of 4 and above lose the +3 offset, so 4, 5 and 6 become 1, 2
                    // and 3.
                    temfilter = pdata[index++];
                    if (temfilter >= 4)
                        temfilter -= 3;
                    ce.ma_eqEdit[i].eq_Filterindex = temfilter;
                    ce.ma_eqEdit[i].eq_freqindex = pdata[index++] * 100 + pdata[index++];
                    ce.ma_eqEdit[i].eq_byPass = pdata[index++];
                }

                // dynamic
                ce.dynEdit.dyn_attack = pdata[index++];
                ce.dynEdit.dyn_release = pdata[index++] * 100 + pdata[index++];
                ce.dynEdit.dyn_threshold = pdata[index++];
                // Ratio loses the one that getChanelSenceData added.
                ce.dynEdit.dyn_ratio = (byte)(pdata[index++] - 0x01);
                ce.dynEdit.dyn_bypas = pdata[index++];

                Debug.WriteLine("dyn by pas  case count is  {0}  flag is :{1} ", index, tag);
                if (isToEnd == false)
                    return;


                // The name block always spans 16 rows of 10 bytes. Channel 0 fills all 16 user
                // names, while channels 1 and 2 fill 8 factory names and skip the remaining 80
                // bytes.
                int channelCounter = 0;
                byte[,] tem = null;
                if (devicId == 0x00)
                {
                    channelCounter = 16;
                    tem = userPresetName;
                }
                else if (devicId == 0x01)
                {
                    tem = factory_PresetNameL;
                    channelCounter = 8;
                }
                else
                {
                    tem = factory_PresetNameR;
                    channelCounter = 8;
                }

                if (tem != null)
                {
                    for (int i = 0; i < channelCounter; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            tem[i, j] = pdata[index++];
                        }
                    }

                    // Skipping the unused rows keeps the bytes after the names at the same offset
                    // for every channel.
                    for (int i = 0; i < (16 - channelCounter); i++)
                    {
                        for (int j = 0; j < 10; j++)
                            index += 1;
                    }
                }
                else
                {
                    Debug.WriteLine("pa is null..............");

                }

                // The byte after the names goes to flaggaindelay for channel 0 and to
                // factoryIsEnable for the other channels.
                if (devicId == 0)
                    flaggaindelay = pdata[index++];
                else
                    factoryIsEnable = pdata[index++];







                // The last six bytes replace the stored lock code.
                for (int i = 0; i < 6; i++)
                {
                    lockPass[i] = pdata[index++];
                }

                Debug.WriteLine("count after last is : {0}", index);
            }
        }




    }


}
