// Stand-in for Lib.Controls.MyControls, which no registry serves: the value tables (frequency,
// EQ gain, Q), the crossover types and their drawing codes, the EQ band parameters and the small
// enums that the windows and XCoreData use. Every table is computed, none is typed in.
using System;
using System.Globalization;

namespace Lib.Controls
{
    public static class FFTConstaint
    {
        /// <summary>
        /// Bands per channel: 0-7 EQ, 8 high-pass, 9 low-pass.
        /// </summary>
        public const int CEQ_MAX = 10;

        /// <summary>
        /// 301 frequencies, 20 Hz to 20 kHz at 100 steps a decade: 20 * 10^(i/100).
        /// </summary>
        public static readonly double[] FreqTable = BuildTable(301, i => 20.0 * Math.Pow(10.0, i / 100.0));

        /// <summary>
        /// 73 gains, -18 dB to +18 dB in 0.5 dB steps; index 36 is 0 dB.
        /// </summary>
        public static readonly double[] EqGain = BuildTable(73, i => (i - 36) * 0.5);

        /// <summary>
        /// One value per FinalConst.strHL_FILTER entry, in the same order.
        /// </summary>
        public enum XoverType
        {
            Bypass,
            BW6, BES6,
            BW12, BES12, LR12,
            BW18, BES18,
            BW24, BES24, LR24,
            BW30, BES30,
            BW36, BES36, LR36,
            BW42, BES42,
            BW48, BES48, LR48
        }

        /// <summary>
        /// The code FFTDrawer draws a crossover by: family * 100 + slope in dB/octave, with
        /// family BW = 1, BES = 2, LR = 3 (BW24 gives 124, LR48 gives 348); 0 for Bypass or a
        /// value outside the enum. Read from the value's name.
        /// </summary>
        public static int getFilterWithType(XoverType xtype)
        {
            string name = xtype.ToString();
            int family;
            string slopeText;
            if (name.StartsWith("BW", StringComparison.Ordinal))
            {
                family = 1;
                slopeText = name.Substring(2);
            }
            else if (name.StartsWith("BES", StringComparison.Ordinal))
            {
                family = 2;
                slopeText = name.Substring(3);
            }
            else if (name.StartsWith("LR", StringComparison.Ordinal))
            {
                family = 3;
                slopeText = name.Substring(2);
            }
            else
            {
                return 0;
            }

            int slope;
            if (!int.TryParse(slopeText, NumberStyles.None, CultureInfo.InvariantCulture, out slope))
                return 0;
            return family * 100 + slope;
        }

        internal static double[] BuildTable(int count, Func<int, double> valueAt)
        {
            double[] table = new double[count];
            for (int i = 0; i < count; i++)
                table[i] = valueAt(i);
            return table;
        }
    }

    public static class StrValueTables
    {
        /// <summary>
        /// 71 Q values, geometric from 0.1 to 10 (ratio 10^(1/35)); index 35, the initial index,
        /// is Q = 1.0.
        /// </summary>
        public static readonly double[] QVFactorTable = FFTConstaint.BuildTable(71, i => Math.Pow(10.0, (i - 35) / 35.0));
    }

    /// <summary>
    /// One band as FFTDrawer draws it. TypeFilter: bands 0-7 1 peak, 2 low shelf, 3 high shelf;
    /// bands 8 and 9 the crossover code of FFTConstaint.getFilterWithType.
    /// </summary>
    public class EQParam
    {
        public double Freq;
        public double Gain;
        public double QValue;
        public int TypeFilter;
        public byte ByPass;
    }

    public enum LED_Status
    {
        LED_Normal,
        LED_Green
    }

    public enum FFT_LineType
    {
        LineI,
        LineII
    }
}

namespace TELTENO
{
    /// <summary>
    /// The kind of an EQ spinner. In namespace TELTENO because FacotryWindow names it without a
    /// using of Lib.Controls.
    /// </summary>
    public enum EQFragType
    {
        EQ_Freq,
        EQ_Gain,
        EQ_QV
    }
}
