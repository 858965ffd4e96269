/*
 * Collects the program-wide constants in one static class: protocol command codes, device and
 * packet sizes, message numbers, UI widths, two shared brushes, default frequency indices,
 * high/low filter names and one integer clamp. Apart from the static brush and array instances,
 * which are created once and shared by every caller, nothing here is computed at run time.
 */
using System;
using System.Windows.Media;

namespace TELTENO
{
    public class FinalConst
    {
        /// <summary>
        /// VER and STitle are compile-time constants, so any assembly that uses them keeps the
        /// value it was built against.
        /// </summary>
        public const string VER = "V1.0.9";
        public const string STitle = "CS PRO ";

        public const int EQ_Gain_NUMAx = 72;
        public const int DefaultDelay = 75;

        //命令
        public const int CMD_Gain = 66;
        public const int CMD_UserDelay = 74;
        /// <summary>
        /// CMD_FacotryDelay and CMD_factoryDelay below both equal 15, so either name yields the
        /// same code.
        /// </summary>
        public const int CMD_FacotryDelay = 15;
        public const int CMD_EQ = 70;
        public const int CMD_HLP = 7;
        public const int CMD_Limiter = 5;
        public const int CMD_Invert = 77;
        public const int CMD_LimiterLed = 4;
        public const int CMD_EQ_Flat = 84;
        public const int CMD_HLP_ALL_Bypass = 8;
        public const int CMD_EQ_ALL_Bypass = 9;
        public const int CMD_Mute = 101;
        public const int CMD_Recall = 92;
        public const int CMD_LoadFile_ToDevice = 93;
        public const int CMD_UserMeter = 14;
        public const int CMD_Meter = 13;
        public const int CMD_PowerMeter = 12;
        public const int CMD_factoryDelay = 15;
        public const int CMD_Save_Preset = 16;
        public const int CMD_Load_Preset_OnDevList = 17;
        public const int CMD_Get_ACK = 82;
        public const int CMD_Delete_Preset = 98;
        public const int CMD_Change_Serial_Number = 107;
        public const int CMD_WrDevInfo = 88;
        public const int CMD_RdDevInfo = 89;
        public const int CMD_ChangePassword = 110;
        public const int CMD_ResetSetting = 115;
        public const int CMD_IAP = 238;

        public const int ID_MACHINE = 22;
        public const int ID_LOCAL = 4096;
        public const byte Group_Default = 0;
        public const int MIN_LEN_PACK = 14;
        public const int DefaultChanel = 0;
        public const int Len_preset_Num = 10;
        public const int LEN_DeviceName = 16;
        public const int USER_EQ_Max = 10;
        public const int MAX_Delay = 170;
        public const int Inital_Gain_index = 36;
        public const int Inital_QV_index = 35;
        public const int Initial_UserGainIndex = 120;
        public const int LEN_SCENE_User = 70;
        public const int LEN_SCENE_Factory = 140;

        public const string FactoryUpdateClass = "FacotryWindow";
        public const int Facotry_MSG_Transfer = 1033;

        public const int FMSG_RecallFinish = 153;
        public const int FMSG_LoadFinish = 256;
        public const int FMSG_ChanelMute = 257;
        public const int FMSG_EQ = 258;
        public const int FMSG_HLPF = 259;
        public const int FMSG_Compressor = 260;
        public const int FMSG_ChanelGain = 261;
        public const int FMSG_ChanelDelay = 262;
        public const int FMSG_ChanelPhase = 263;
        public const int FMSG_ChanelMeter = 264;
        public const int FMSG_FactoryReset = 265;
        public const int FMSG_PowerChanelMeter = 266;
        public const int FMSG_NoteConnectStatus = 272;

        public const double CWidth_Module = 150d;
        public const int RATIO_Max = 9;

        /// <summary>
        /// This is the only mutable flag here. Because it is static, one assignment changes it for
        /// the whole process.
        /// </summary>
        public static bool isshowfactory = false;

        /// <summary>
        /// Both brushes are single shared instances, so changing a property on one shows in every
        /// element that uses it.
        /// </summary>
        public static SolidColorBrush Red_Brush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        public static SolidColorBrush Normal_Brush = new SolidColorBrush(Color.FromArgb(255, 212, 208, 200));

        /// <summary>
        /// Holds ten values. Because it is a static array, any caller can overwrite its elements.
        /// </summary>
        public static int[] inital_freq_ary = new int[] { 19, 71, 101, 140, 170, 230, 240, 270, 2, 300 };

        /// <summary>
        /// Has 21 entries. Index 0 is Bypass, then slopes run from 6 to 48 in steps of 6, each with
        /// BW and BES, plus LR at 12, 24, 36 and 48. For example, index 5 is LR12.
        /// </summary>
        public static string[] strHL_FILTER = new string[] { "Bypass", "BW6", "BES6", "BW12", "BES12", "LR12", "BW18", "BES18", "BW24", "BES24", "LR24", "BW30", "BES30", "BW36", "BES36", "LR36", "BW42", "BES42", "BW48", "BES48", "LR48" };

        /// <summary>
        /// Clamps mvalue into min..max: (200, 0, 170) gives 170 and (-5, 0, 170) gives 0. If min
        /// exceeds max, the result is always min.
        /// </summary>
        public static int LimitValueByBounds(int mvalue, int min, int max)
        {
            return Math.Max(min, Math.Min(max, mvalue));
        }
    }
}
