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

        public bool isReady = false;
        public XCoreData()
        {
            m_ackCommuStatus = new CommLibrary.CommunicateStatus();
            scanIDtimer.Tick += new EventHandler(scanIDtimer_Tick);
            scanIDtimer.Interval = new TimeSpan(0, 0, 0, 0, MilliCycle);
            scanIDtimer.Start();
            for (int i = 0; i < 3; i++)
            {
                m_chEdit[i] = new CHEdit(10);
                setUser_EQFlat(i);
            }
        }

        private void scanIDtimer_Tick(object sender, EventArgs e)
        {
            isReady = true;
        }

        public static CommLibrary.Cilent gCilent()
        {
            if (acilentType == CommLibrary.Device_AccesType.Device_Com) return CommLibrary.ComCilent.comCilent;
            else return CommLibrary.NetCilent.netCilent;

        }

        //静态写法
        public static XCoreData shareData()
        {
            if (coreData == null)
            {
                coreData = new XCoreData();
            }
            return coreData;
        }

        public static XCoreData coreData = null;

        //公共属性
        public int APP_ID { get; set; }
        public int Device_ID { get; set; }
        public string CDeviceIP { get; set; }

        //一般属性
        // 声明一组EQ，按声道保存  
        public static CHEdit[] m_chEdit = new CHEdit[3];
        public static byte[,] userPresetName = new byte[16, 10];
        public static byte[,] factory_PresetNameL = new byte[8, 10];
        public static byte[,] factory_PresetNameR = new byte[8, 10];

        public static byte[] chanlMeter = new byte[2];
        public static bool isNeedRecall = false;
        public static byte[] LimiterLed = new byte[2];
        public bool isConnected;
        public static CommLibrary.Device_AccesType acilentType = Device_AccesType.Device_Com;
        private const int MilliCycle = 50;
        public CommLibrary.CommunicateStatus m_ackCommuStatus;

        public static byte flaggaindelay = 0;

        public static byte factoryIsEnable = 1;

        public static byte[] aryFactoryPreset = new byte[140];

        //密码定义
        public static byte[] lockPass = new byte[6];

        private static DispatcherTimer scanIDtimer = new DispatcherTimer();

        //默认的值   0.05
        public const double DefaultQfactor = 0.05;


        public void clearUserChedit()
        {
            setUser_EQFlat(0);
        }

        public bool isWholeEQBypass(int chindex)
        {
            return m_chEdit[chindex].eqAllBypas == 0x01;
        }


        public void setUser_AllByPass(byte bva, int index)
        {
            m_chEdit[index].eqAllBypas = bva;
        }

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

        public bool isLinecheckCouterSame()
        {
            return onLineCheckCounter == m_ackCommuStatus.responseAckCounter;
        }

        public void setComnuteCMDStatusFlag(StatusDelay sdey)
        {
            onLineCheckCounter = 0;
            switch (sdey)
            {
                case StatusDelay.SDelay_Short:
                    setCommuteCMDStatus(82);
                    break;
                case StatusDelay.SDelay_Mid:
                    setCommuteCMDStatus(17);
                    break;
                case StatusDelay.SDelay_Long:
                    setCommuteCMDStatus(16);
                    break;
                default:
                    break;
            }
        }

        public void setCommuteCMDStatus(int cmdAk)
        {
            m_ackCommuStatus.commuteStatus = cmdAk;
            int di;
            switch (cmdAk)
            {
                case 0x05:
                case 0x07:
                case 0x08:
                case 0x09:
                case 0x0C:
                case 0x0D:
                case 0x0F:
                case 0x42:
                case 0x46:
                case 0x4a:
                case 0x4D:
                case 0x52:
                case 0x54:
                case 0x58:
                case 0x59:
                case 0x62:
                case 0x65:
                case 0x6b:
                    di = 0x04;
                    break;
                case 0x10:
                case 0x5C:
                case 0x5D:
                    di = 0x06;
                    break;
                case 0x11:
                    di = 0x05;
                    break;
                default:
                    return;
            }
       
            this.m_ackCommuStatus.responseAckCounter = di;


        }

        //set up data when EQ of operation

        public void setUser_EQFlat(int chindex)
        {
            //获取图形EQ的数目  
            int graphicNum = 10;

            // 将每段EQ恢复为平直
            for (byte i = 0; i != graphicNum; i++)
            {
                m_chEdit[chindex].ma_eqEdit[i].eq_byPass = 0x00;
                m_chEdit[chindex].ma_eqEdit[i].eq_Filterindex = 0;
                m_chEdit[chindex].ma_eqEdit[i].eq_freqindex = FinalConst.inital_freq_ary[i];
                m_chEdit[chindex].ma_eqEdit[i].eq_gainindex = 36;
                m_chEdit[chindex].ma_eqEdit[i].eq_qfactorindex = 0x23;
            }

            m_chEdit[chindex].chanelGain = 0x78;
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
            EQParam param1 = new EQParam();
            int num1 = m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex;
            int indexforGain = 36;
            int qfactorindex = m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex;
            int num5 = m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex;
            byte bypassindex = (m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass);
            param1.Freq = FFTConstaint.FreqTable[num1];
            param1.Gain = FFTConstaint.EqGain[indexforGain];
            if (!(eindex < (FFTConstaint.CEQ_MAX - 2)))
            {

                param1.QValue = DefaultQfactor;
            }
            else
            {
                param1.QValue = StrValueTables.QVFactorTable[qfactorindex];
            }


            if ((eindex >= 0) && (eindex < (FFTConstaint.CEQ_MAX - 2)))
            {
                param1.TypeFilter = num5 + 1;
            }
            else
            {
                param1.TypeFilter = 0;
            }
            param1.ByPass = bypassindex;
            return param1;
        }


        //获取每个段参数  
        public EQParam paramOfEQ(int eindex, int chindex)
        {
            EQParam param1 = new EQParam();
            int num1 = m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex;
            int indexforGain = Convert.ToInt32(m_chEdit[chindex].ma_eqEdit[eindex].eq_gainindex);
            int qfactorindex = Convert.ToInt32(m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex);
            int num5 = m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex;
            byte bypassindex = (m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass);
            param1.Freq = FFTConstaint.FreqTable[num1];
            param1.Gain = FFTConstaint.EqGain[indexforGain];
            if (!(eindex < (FFTConstaint.CEQ_MAX - 2)))
            {

                param1.QValue = DefaultQfactor;
            }
            else
            {
                param1.QValue = StrValueTables.QVFactorTable[qfactorindex];
            }


            if ((eindex >= 0) && (eindex < (FFTConstaint.CEQ_MAX - 2)))
            {
                param1.TypeFilter = num5 + 1;
            }
            else
            {
                FFTConstaint.XoverType xtype = (FFTConstaint.XoverType)num5;
                num5 = FFTConstaint.getFilterWithType(xtype);
                Debug.WriteLine("param eq HLPF filter orignal filter is {0}  after conver to filter is  {1}", xtype, num5);
                param1.TypeFilter = num5;
            }
            param1.ByPass = bypassindex;
            return param1;
        }

        public void iReadHLPF(List<byte> data)
        {
            int index = 0xb;
            int deviceId = data[index++];
            int hlpfIndex = data[index++];
            if (deviceId >= m_chEdit.Length || m_chEdit[deviceId] == null)
                return;
            hlpfIndex = (hlpfIndex == 0) ? 9 : 8;

            byte fileterType = data[index++];
            if (fileterType >= 4)
                fileterType -= 3;
            m_chEdit[deviceId].ma_eqEdit[hlpfIndex].eq_Filterindex = fileterType;
            m_chEdit[deviceId].ma_eqEdit[hlpfIndex].eq_freqindex = data[index++] * 100 + data[index++];
            m_chEdit[deviceId].ma_eqEdit[hlpfIndex].eq_byPass = data[index++];
        }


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

            m_chEdit[deviceId].ma_eqEdit[eqno].eq_Filterindex = (byte)(fileterType - 1);
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_freqindex = tempFreq;
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_qfactorindex = qIndex;
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_gainindex = (byte)(72 - temp_gain);
            m_chEdit[deviceId].ma_eqEdit[eqno].eq_byPass = bypass;
        }





        /// <summary>
        /// memory into bank singnal
        /// </summary>
        /// <returns></returns>
        public byte[] getUserPresetsData()
        {
            return getChanelSenceData(0).ToArray();
        }

        public byte[] getFactoryPresetsData()
        {
            List<byte> tem = getChanelSenceData(1);
            tem.AddRange(getChanelSenceData(2));

            return tem.ToArray();
        }




        public List<byte> getChanelSenceData(int chindex)
        {
            List<byte> ret = new List<byte>();
            if (chindex > 2) return ret;


            ret.Add((byte)(chindex));
            CHEdit c = m_chEdit[chindex];

            if (c != null)
            {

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
                    ret.Add((byte)(c.ma_eqEdit[i].eq_Filterindex + 1));
                    temFreq = c.ma_eqEdit[i].eq_freqindex;
                    ret.Add((byte)(temFreq / 100));
                    ret.Add((byte)(temFreq % 100));
                    ret.Add(c.ma_eqEdit[i].eq_qfactorindex);

                    ret.Add((byte)(72 - c.ma_eqEdit[i].eq_gainindex));
                    ret.Add(c.ma_eqEdit[i].eq_byPass);

                }

                byte tem = 0;
               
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
                ret.Add((byte)(release / 100));
                ret.Add((byte)(release % 100));

                ret.Add(c.dynEdit.dyn_threshold);
                ret.Add((byte)(c.dynEdit.dyn_ratio + 1));
                ret.Add(c.dynEdit.dyn_bypas);
            }
            return ret;
        }

        public static void sendCMD_EQ(int chindex, int eindex)
        {
            byte[] ret = new byte[8];

            ret[0] = (byte)chindex;

            ret[1] = (byte)eindex;

            ret[2] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex + 1);

            ret[3] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex / 100);
            ret[4] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex % 100);

            ret[5] = (byte)(m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex);

            ret[6] = (byte)(72 - m_chEdit[chindex].ma_eqEdit[eindex].eq_gainindex);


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

            if (coreData.isConnected)
            {
                CMDSender.sendCMD_HLPF(chindex, ret);
                coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Short);
            }
        }

        //发送预设文件  
        public static void sendLoadFilePreset_toDeivce(int chindex)
        {
            byte[] memory = new byte[70];

            if (chindex == 1)
            {
                Array.Copy(aryFactoryPreset, memory, aryFactoryPreset.Length / 2); //len
                CMDSender.sendCMD_LoadFilePreset_ToDevice(memory);
            }
            else if (chindex == 2)
            {
                Array.Copy(aryFactoryPreset, aryFactoryPreset.Length / 2, memory, 0, 70); //len
                CMDSender.sendCMD_LoadFilePreset_ToDevice(memory);
            }
            coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Long);
        }

        //dynamyic 
        public static void sendCMD_Limit(int chindex)
        {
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


        public void iReadCurrentScene(byte[] pdata, int startX, bool isToEnd = true)
        {
            CHEdit ce = null;
            int tag = 0;

            int index = startX;

            int devicId = pdata[index++];
            if (devicId >= m_chEdit.Length)
                return;
            ce = m_chEdit[devicId];

            //read sence

            if (ce != null)
            {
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
                    ce.ma_eqEdit[i].eq_gainindex = (byte)(72 - pdata[index++]);
                    ce.ma_eqEdit[i].eq_byPass = pdata[index++];

                }

                byte temfilter = 0;
                //hlpt
                for (int i = 9; i > 7; i--)
                {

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
                ce.dynEdit.dyn_ratio = (byte)(pdata[index++] - 0x01);
                ce.dynEdit.dyn_bypas = pdata[index++];

                Debug.WriteLine("dyn by pas  case count is  {0}  flag is :{1} ", index, tag);
                if (isToEnd == false)
                    return;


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

                if (devicId == 0)
                    flaggaindelay = pdata[index++];
                else
                    factoryIsEnable = pdata[index++];







                for (int i = 0; i < 6; i++)
                {
                    lockPass[i] = pdata[index++];
                }

                Debug.WriteLine("count after last is : {0}", index);
            }
        }




    }


}
