/*
 * Models one channel's DSP settings as plain index values: CHEdit owns a fixed number of EQEdit
 * bands and one DYNEdit compressor block, alongside its own gain, phase, mute, delay and bypass
 * bytes. CHEdit.clearData cascades into every band and the compressor, and showInfo calls each
 * part's debug writer in the same way, so a channel can be reset or dumped in one call. No field
 * has range checks, so callers are responsible for the values they store.
 */
using System;

namespace TELTENO
{
    /// <summary>
    /// Stores compressor settings as raw values. Release is an int, while the other four fields are
    /// bytes.
    /// </summary>
    public class DYNEdit
    {
        public byte dyn_threshold;
        public byte dyn_ratio;
        public byte dyn_attack;
        public int dyn_release;
        public byte dyn_bypas;

        /// <summary>
        /// Calls clearData, so a new block starts with all five values at zero.
        /// </summary>
        public DYNEdit()
        {
            clearData();
        }

        public void clearData()
        {
            dyn_threshold = 0;
            dyn_ratio = 0;
            dyn_attack = 0;
            dyn_release = 0;
            dyn_bypas = 0;
        }
        /// <summary>
        /// Writes all five values on one tab-separated debug line and changes nothing.
        /// </summary>
        public void showDynEdit()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            String iStr = String.Format("dyn threshold index {0} \t", dyn_threshold);
            sb.Append(iStr);
            iStr = String.Format("dyn ratio index is :{0}\t", dyn_ratio);
            sb.Append(iStr);

            iStr = String.Format("dyn attack index is :{0}\t", dyn_attack);
            sb.Append(iStr);

            iStr = String.Format("dyn release index is :{0}\t", dyn_release);
            sb.Append(iStr);

            iStr = String.Format("dyn bypass index is :{0}\t", dyn_bypas);
            sb.Append(iStr);

            System.Diagnostics.Debug.WriteLine(sb.ToString());
        }
    }

    /// <summary>
    /// Holds one EQ band's settings as raw indices: filter type, FreqTable index, EqGain index, Q
    /// table index and bypass. All fields start at zero.
    /// </summary>
    public class EQEdit
    {
        public byte eq_byPass;
        public byte eq_Filterindex;
        public int eq_freqindex;
        public byte eq_gainindex;
        public byte eq_qfactorindex;

        public void clearData()
        {
            eq_byPass = 0;
            eq_Filterindex = 0;
            eq_freqindex = 0;
            eq_gainindex = 0;
            eq_qfactorindex = 0;
        }
        /// <summary>
        /// Writes one tab-separated line to debug output only.
        /// </summary>
        public void showEQEdit()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(String.Format("eq filter index {0} \t", eq_Filterindex));
            sb.Append(String.Format("eq freq index is :{0}\t", eq_freqindex));
            sb.Append(String.Format("eq gain index is :{0}\t", eq_gainindex));
            sb.Append(String.Format("eq q index is :{0}\t", eq_qfactorindex));
            sb.Append(String.Format("eq bypass index is :{0}\t", eq_byPass));

            System.Diagnostics.Debug.WriteLine(sb.ToString());
        }
    }

    /// <summary>
    /// 通道 类包括通道增益 延时 相位 Mute 全部Bypass 均衡，以及压缩器
    /// </summary>
    public class CHEdit
    {
        /// <summary>
        /// The constructor's eqNum fixes this array's length. clearData resets the existing bands
        /// instead of replacing them, so references to them held elsewhere stay valid.
        /// </summary>
        public EQEdit[] ma_eqEdit;     //均衡
        public DYNEdit dynEdit;           //动态均衡

        public byte chanelGain;         //通道增益
        public byte chanelPhase;        //通道相位
        public byte chanelMute;         //通道Mute

        /// <summary>
        /// The right and left delays are separate bytes. clearData resets both, and
        /// showGain_delay_phase_Mute prints both.
        /// </summary>
        public byte chanelRightDelay;        //通道右延时 
        public byte channelDelay;        //通道左延时

        public byte eqAllBypas;         //通道EQ Bypass

        public byte HLP_allByPas;        //高低通Bypass

        /// <summary>
        /// An eqNum of zero gives a channel with no bands. A negative eqNum makes the array
        /// allocation throw OverflowException.
        /// </summary>
        public CHEdit(int eqNum)
        {
            ma_eqEdit = new EQEdit[eqNum];
            for (int i = 0; i < eqNum; i++)
            {
                ma_eqEdit[i] = new EQEdit();
            }
            dynEdit = new DYNEdit();

            channelDelay = 0;
            HLP_allByPas = 0;
            chanelGain = 0;
            chanelRightDelay = 0;
            chanelPhase = 0;
            chanelMute = 0;
            eqAllBypas = 0;
        }


        /// <summary>
        /// Zeroes every channel byte, then each band, then the compressor, and keeps the band count
        /// unchanged.
        /// </summary>
        public void clearData()
        {
            chanelGain = 0;
            chanelPhase = 0;
            chanelMute = 0;
            eqAllBypas = 0;

            channelDelay = 0;
            HLP_allByPas = 0;
            chanelRightDelay = 0;
          
            for (int i = 0; i < ma_eqEdit.Length; i++)
            {
                ma_eqEdit[i].clearData();
            }
            dynEdit.clearData();
        }

        /// <summary>
        /// Prints gain, both delays, phase, mute and EQ bypass. HLP_allByPas is not included.
        /// </summary>
        public void showGain_delay_phase_Mute()
        {
            string iStr;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            iStr = String.Format("channel gain index {0} \t", chanelGain);
            sb.Append(iStr);
            iStr = String.Format("chanel Delay right  is :{0} ", chanelRightDelay);
            sb.Append(iStr);

            iStr = String.Format("chanel Delay left is :{0} ", channelDelay);
            sb.Append(iStr);

            iStr = String.Format("chanel phase index is :{0}\t", chanelPhase);
            sb.Append(iStr);

            iStr = String.Format("chanel mute index is :{0}\t", chanelMute);
            sb.Append(iStr);

            iStr = String.Format("all eqbypass  is :{0}\t", eqAllBypas);
            sb.Append(iStr);

            System.Diagnostics.Debug.WriteLine(sb.ToString());
        }

   
        /// <summary>
        /// Writes one line per band, then the compressor line, then the channel line. For an eqNum
        /// of 10 that is 12 debug lines.
        /// </summary>
        public void showInfo()
        {

            for (int i = 0; i < ma_eqEdit.Length; i++)
                ma_eqEdit[i].showEQEdit();
            dynEdit.showDynEdit();
            showGain_delay_phase_Mute();
            

        }

    }
}
