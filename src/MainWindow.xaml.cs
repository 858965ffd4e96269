/*
 * Runs the main window of a device controller. It scans for devices, lists them as clickable
 * modules, connects to the chosen one through the shared network or serial client, and edits
 * channel 0's gain, delay, EQ bands, pass filters, mute and phase. User edits are written into
 * XCoreData.m_chEdit first. When connected they are sent with CMDSender, often only while
 * coreData.isReady is true; when offline the window redraws from that data. Received bytes are
 * framed by recByte and decoded by convertData, which updates core data and queues UI work on the
 * dispatcher, or forwards changes on other channels as factory messages. A separate verify path
 * opens one client per scanned device to read its name for its module.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Timers;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Globalization;
using System.Diagnostics;

using MahApps.Metro.Controls;
using WPFLocalization;
using CommLibrary;
using Lib.Controls;
using TELTENO.CSControls;
using Timer = System.Timers.Timer;




namespace TELTENO
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Device info of the connected device, filled from CMD_RdDevInfo and CMD_WrDevInfo
        /// replies; only the name, worked hours and burned count are set here.
        /// </summary>
        CDeviceInfo devinfo = new CDeviceInfo();
        private static byte[] m_deviceName = new byte[FinalConst.LEN_DeviceName];
        /// <summary>
        /// Receive buffer for the main connection, shared by the network and serial clients.
        /// recByte appends to it and clears it; onDevModel_Click also clears it so a partial frame
        /// from the previous device cannot merge with the next one.
        /// </summary>
        private static List<byte> m_recCmd = new List<byte>();
        /// <summary>
        /// Index into devScan.scanedIpList and the iTag of the selected module; -1 means nothing
        /// chosen yet. stopConnect sets it to 0, and setCurrentIPDeviceName treats negative values
        /// as 0.
        /// </summary>
        public int currentIPIndex = -1;

        /// <summary>
        /// Set to true while refreshPage pushes core data into controls and reset in its finally
        /// block; in this file it is only read for logging in the combobox handler.
        /// </summary>
        bool isRecalling = false;
        /// <summary>
        /// Gates ListenAckTimerCheck_elapsed: the timer may keep ticking, but its handler does
        /// nothing unless this is true. beginCheckWithAck sets it; disconnects, stopConnect and
        /// stopCheckAck clear it.
        /// </summary>
        public bool onListenBeginCheck = false;
        private const int CaptureRadius = 6;
        /// <summary>
        /// Dialogs reused for saving and loading .csuser preset files; each use resets
        /// InitialDirectory to the application base directory.
        /// </summary>
        private static Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();          //save user preset file
        private static Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
        /// <summary>
        /// Modules shown in devLisPanel, in the order they were added; getModuleWithTag searches it
        /// by iTag.
        /// </summary>
        private static List<CDeviceModule> devList = new List<CDeviceModule>();

        /// <summary>
        /// Scan indexes that already have a module. AddNewModuleFromRouterList checks it to avoid
        /// duplicates; refreshBtn_Click and stopConnect clear it.
        /// </summary>
        private List<int> devTagList = new List<int>();

        /// <summary>
        /// Draws the EQ curve onto the userFFT control, so it is created in the constructor after
        /// InitializeComponent.
        /// </summary>
        private CDrawerFFT myfft;

        /// <summary>
        /// Device scanner; positions in its scanedIpList are the module iTags, currentIPIndex and
        /// the verify socket indexes.
        /// </summary>
        CommLibrary.DeviceScaner devScan;

        /// <summary>
        /// Per-socket receive buffers for the verify clients, indexed like verifyClient; an entry
        /// is created only when setVerifyClientConnect first builds the client for that index.
        /// </summary>
        private List<byte>[] m_recCmd2 = new List<byte>[256];
        /// <summary>
        /// Holds the name read by the latest verify reply.
        /// </summary>
        private CDeviceInfo verifyDevinfo = new CDeviceInfo();

        /// <summary>
        /// One-second repeating timer that sets isCanClick, limiting how often module clicks
        /// connect or disconnect.
        /// </summary>
        private Timer clickTimer;
        /// <summary>
        /// Keep-alive timer: every ElapsTime it sends an ack and counts ticks without a decoded
        /// packet.
        /// </summary>
        private Timer ListenAckTimer;
        /// <summary>
        /// Period in milliseconds of both ack timers; three listen ticks without a packet add up to
        /// about 9 s.
        /// </summary>
        private const int ElapsTime = 3000;
        /// <summary>
        /// Written by the timer thread and read and cleared on the UI thread in onDevModel_Click.
        /// </summary>
        private bool isCanClick = false;
        private Timer AckTimer;
        private const int MaxVeifySockets = 254;
        /// <summary>
        /// One network verify client per scan index, created lazily in setVerifyClientConnect.
        /// </summary>
        private CommLibrary.NetCilent[] verifyClient = new CommLibrary.NetCilent[256];
        /// <summary>
        /// One serial verify client shared by every serial device; starting a new verify
        /// disconnects it first.
        /// </summary>
        private CommLibrary.ComCilent verifyComClient;
        /// <summary>
        /// Access type of the device whose verify connection was started last; onVerifyConnected2
        /// uses it to choose which client to query, so with overlapping verifies the most recent
        /// type decides.
        /// </summary>
        private CommLibrary.Device_AccesType verifyDevice_AccesType;
        private int clickCount = 0;

        #region 初始化调用
        //---------------------初始化调用-------------------
        public MainWindow()
        {
            Title = "BRALAVEL  V1.0.9";
            // Timers, the environment check and the communication setup run before
            // InitializeComponent. enviromentBeginCheck can end the process before any content is
            // built, and initClient creates ListenAckTimer, which beginCheckWithAck needs.
            initialAckTimer();
            initialCanClickTimer();
            enviromentBeginCheck();
            // Creates the shared core data, hooks the scanner events and wires both shared clients
            // to the receive and connection handlers.
            initialSocket_and_Data();
            InitializeComponent();
            Debug.WriteLine("begin created mainwindow.......................................");
            // The two pass-filter type combos (indexes 8 and 9) get their item list in code,
            // starting at the first entry.
            cbxeqType8.ItemsSource = FinalConst.strHL_FILTER;
            cbxeqType8.setSelectindex(0);
            cbxeqType9.ItemsSource = FinalConst.strHL_FILTER;
            cbxeqType9.setSelectindex(0);
            // Both sliders share one handler, which tells them apart by iTag: 0 is gain, 1 is
            // delay.
            gainSlider.OnKaCs_SliderValueChanged += new Cs_Slider.Cs_SliderValueChanged(GainSlider_OnKaCs_SliderValueChanged);
            delaySlider.OnKaCs_SliderValueChanged += new Cs_Slider.Cs_SliderValueChanged(GainSlider_OnKaCs_SliderValueChanged);
			
			// myfft needs userFFT, so it is created after InitializeComponent; mouse moves on the
			// curve arrive in onfftDrawMouseMove with band indexes.
			myfft = new CDrawerFFT(FFTConstaint.CEQ_MAX, userFFT);
            userFFT.onFFTMouseDownEvent += OnfftDrawMouseDown;
            userFFT.onFFTMouseMoveEvent += onfftDrawMouseMove;
            userFFT.onFFTMouseUpEvent += OnfftDrawMouseUp;

            // Both zh-CN and zh-TW cultures use the zh-CN resources. setLanguage in Window_Loaded
            // later replaces this with the stored language or en-US, unless the stored name fails
            // to parse.
            if (Thread.CurrentThread.CurrentCulture.Name == "zh-CN" || Thread.CurrentThread.CurrentCulture.Name == "zh-TW") LocalizationManager.UICulture = new CultureInfo("zh-CN");//Type CurrentCultrue
        }

        /// <summary>
        /// Stores the slider value for channel 0, then either sends it or updates the view. When
        /// connected, a value is sent only while coreData.isReady is true, and isReady is then
        /// cleared; nothing in this file sets it back to true, so later moves are stored but not
        /// sent until it is set again. When offline, gain and delay are shown locally.
        /// </summary>
        private void GainSlider_OnKaCs_SliderValueChanged(object sender, int value)
        {
            Cs_Slider slider = sender as Cs_Slider;
            switch (slider.iTag)
            {
                case 0:
                    byte gchindex = 0;
                    // The int value is cast to a byte; values above 255 wrap.
                    byte gain = (byte)value;
                    XCoreData.m_chEdit[gchindex].chanelGain = gain;
                    Debug.WriteLine("slider .....channel gain is slider change with gain:  {0}", gain);
                    if (XCoreData.coreData.isConnected)
                    {
                        if (XCoreData.coreData.isReady)
                        {
                            // Gain goes out one higher than stored, and the CMD_Gain decode
                            // subtracts 1 again. For example, slider 120 is stored as 120 and sent
                            // as 121; a reply of 121 is stored as 120.
                            CMDSender.sendCMD_Gain(gchindex, (byte)(XCoreData.m_chEdit[gchindex].chanelGain + 1));
                            XCoreData.coreData.isReady = false;
                        }
                    }
                    else
                    {
                        Debug.WriteLine("slider ....channel gain is : {0}", value);
                        // Offline, updateGain formats the label and returns the dB value that
                        // scales the drawn curve.
                        userFFT.masterGainI = updateGain(value, true);
                        userFFT.Redraw();
                    }
                    break;
                case 1:
                    int dchindex = 0;
                    XCoreData.m_chEdit[dchindex].channelDelay = (byte)value;
                    if (XCoreData.coreData.isConnected)
                    {
                        if (XCoreData.coreData.isReady)
                        {
                            // The delay command takes no channel; only channel 0's value is sent.
                            CMDSender.sendCMD_Delay(XCoreData.m_chEdit[dchindex].channelDelay);
                            XCoreData.coreData.isReady = false;
                        }
                    }
                    else
                    {
                        // upSlider true writes the clamped value back to the slider, so
                        // out-of-range values snap to the bounds.
                        updateDelay(value, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Because the timer ticks on its own schedule and not from the click, the next click can
        /// be allowed sooner than one second. For example, a click made 0.9 s after a tick is
        /// allowed again 0.1 s later.
        /// </summary>
        public void initialCanClickTimer()
        {
            clickTimer = new Timer(1000);
            clickTimer.AutoReset = true;
            clickTimer.Enabled = true;
            clickTimer.Elapsed += clickTimer_elapsed;
            clickTimer.Start();
        }

        public void drawEq()
        {
            myfft.drawCH0EQ();
        }

        private void clickTimer_elapsed(object sender, ElapsedEventArgs e)
        {
            isCanClick = true;

        }





        /// <summary>
        /// Created stopped and then started and stopped together with ListenAckTimer; its Elapsed
        /// handler has an empty body.
        /// </summary>
        public void initialAckTimer()
        {
            AckTimer = new Timer(ElapsTime);
            AckTimer.AutoReset = true;
            AckTimer.Enabled = true;
            AckTimer.Elapsed += AckTimerCheck_elapsed;
            AckTimer.Stop();
        }

        private void AckTimerCheck_elapsed(object sender, ElapsedEventArgs e)
        {
        }
        //-------------------------------------------
        // Cilenet listen init
        public void initialListenTimer()
        {
            ListenAckTimer = new Timer(ElapsTime);
            ListenAckTimer.AutoReset = true;
            ListenAckTimer.Enabled = true;
            ListenAckTimer.Elapsed += ListenAckTimerCheck_elapsed;
            ListenAckTimer.Stop();
        }

        /// <summary>
        /// Runs on a timer thread every 3 s while checking is on. It sends an ack if connected and
        /// increments onLineCheckCounter, which convertData resets to 0 on every decoded frame. For
        /// example, if the last frame arrives just before a tick, the next three ticks count 1, 2,
        /// 3 and the third one drops the connection.
        /// </summary>
        private void ListenAckTimerCheck_elapsed(object sender, ElapsedEventArgs e)
        {

            // coreData may still be missing this early, and the flag lets a stopped check ignore
            // ticks that are already queued.
            if (!onListenBeginCheck || XCoreData.coreData == null) return;

            if (XCoreData.coreData.isConnected)
            {
                CMDSender.sendCMD_Ack();
            }

            XCoreData.coreData.onLineCheckCounter++;
            if (XCoreData.coreData.onLineCheckCounter >= 3)
            {
                // The counter is reset before queueing, so further ticks start from 0 again while
                // stopConnect is pending.
                XCoreData.coreData.onLineCheckCounter = 0;
                // stopConnect touches controls, so it must run on the dispatcher and not on the
                // timer thread.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
                {
                    stopConnect();
                    // Tells the factory side the status value 1; the connect and disconnect
                    // callbacks send 0.
                    CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_NoteConnectStatus, 1);
                    Debug.WriteLine("listen ack timer check...to off line.....................................");
                }));
            }

        }
        //-------------------------------------------

        public void initClient()
        {
            // Creates the shared network client for socket index 0 and the shared serial client.
            // Both feed the same handlers, so bytes from either go into the one m_recCmd buffer.
            NetCilent.shareCilent(0);
            ComCilent.shareCilent();
            NetCilent.netCilent.ReceiveByteEvent += onCommuteReceiveByte2;
            NetCilent.netCilent.onConnectedEvent += onCommuteConnected2;
            NetCilent.netCilent.onDisconnectEvent += onCommuteDisconnected2;
            ComCilent.comCilent.ReceiveByteEvent += onCommuteReceiveByte2;
            ComCilent.comCilent.onConnectedEvent += onCommuteConnected2;
            ComCilent.comCilent.onDisconnectEvent += onCommuteDisconnected2;

            // ListenAckTimer exists only after this call; beginCheckWithAck must not run earlier.
            initialListenTimer();
        }
        /// <summary>
        /// isConnected is cleared at once on the calling thread so senders stop right away; the
        /// control updates are queued. The listen timer is not stopped here, but clearing
        /// onListenBeginCheck makes its ticks do nothing.
        /// </summary>
        private void onCommuteDisconnected2(int indexSocket, String addr, EventArgs e)
        {
            XCoreData.coreData.isConnected = false;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
            {
                conLed.LedStatus = LED_Status.LED_Normal;
                onListenBeginCheck = false;
                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_NoteConnectStatus, 0);
            }));
        }
        /// <summary>
        /// On the UI thread it marks the link connected and starts the handshake: power meter
        /// request, device info request, recall of channel 0, then ack checking. isNeedRecall stays
        /// true until a CMD_Recall reply, so a channel-0 power meter reply before then triggers
        /// another recall.
        /// </summary>
        private void onCommuteConnected2(int indexSocket, String conIP, EventArgs e)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
            {
                conLed.LedStatus = LED_Status.LED_Green;
                updateConStatus(true);
                XCoreData.coreData.isConnected = true;
                isRecalling = true;
                XCoreData.isNeedRecall = true;
                CMDSender.sendCMD_PowerMeter(1);
                // Cleared here and set again by beginCheckWithAck below, after the initial
                // requests are sent.
                onListenBeginCheck = false;

                CMDSender.sendCMD_readDevices();
                // begin get recall with chindex 0
                CMDSender.sendCMD_Recall(0);
                beginCheckWithAck();
                // send cmd to factory check share data connected to factory from client cilent.
                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_NoteConnectStatus, 0);
            }));
        }

        /// <summary>
        /// Feeds the chunk one byte at a time into the framing state machine; frames may span
        /// several callbacks.
        /// </summary>
        private void onCommuteReceiveByte2(int indexSocket, String addr, byte[] m_rData, int dlen, EventArgs e)
        {
            for (int i = 0; i < dlen; i++)
            {
                recByte(m_rData[i]);
            }
        }
        /// <summary>
        /// Starts the listen timer but does not reset onLineCheckCounter; convertData resets it
        /// when frames arrive.
        /// </summary>
        public void beginCheckWithAck()
        {
            ListenAckTimer.Start();
            onListenBeginCheck = true;
            AckTimer.Start();

        }
        public void stopCheckAck()
        {
            ListenAckTimer.Stop();
            onListenBeginCheck = false;
            AckTimer.Stop();
        }
        /// <summary>
        /// Resets the UI and connection state after a lost link or a new search. It clears the
        /// module list, so devices must be scanned again. It does not disconnect any client; it
        /// only stops the ack check and clears isConnected. It touches controls, so it must run on
        /// the UI thread.
        /// </summary>
        public void stopConnect()
        {
            onListenBeginCheck = false;
            conLed.LedStatus = LED_Status.LED_Normal;
            devLisPanel.Children.Clear();
            devList.Clear();
            devTagList.Clear();
            devCountLabel.Text = "0";
            stopCheckAck();
            XCoreData.coreData.isConnected = false;
            cdevIP.Content = "";
            // Set to 0, not -1, so setCurrentIPDeviceName and setConnectStatus would then target
            // the first scan entry.
            currentIPIndex = 0;
            Meter.posvalue = 0;

        }
        public void onCommuteConnected(int sockindex, String conIP, EventArgs e)
        {

            Debug.WriteLine("has connected to the ip " + conIP);
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                conLed.LedStatus = LED_Status.LED_Green;
                updateConStatus(true);
                XCoreData.coreData.isConnected = true;
                isRecalling = true;
                XCoreData.isNeedRecall = true;
                onListenBeginCheck = false;

                CMDSender.sendCMD_readDevices();
                // send cmd to factory check share data connected to factory from client cilent.
                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_NoteConnectStatus, 0);
            });
        }

        public void onCommuteDisconnected(int sockindex, EventArgs e)
        {
            XCoreData.coreData.isConnected = false;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                conLed.LedStatus = LED_Status.LED_Normal;
                onListenBeginCheck = false;
                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_NoteConnectStatus, 0);
            });
            Debug.WriteLine("client disconnnected ...........00000000000000000000000  ");
        }

        #endregion

        protected void OnfftDrawMouseUp(Point epx, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Any press on the curve redraws channel 0's EQ.
        /// </summary>
        private void userFFT_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            drawEq();
        }

        protected void OnfftDrawMouseDown(Point epx, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// Applies a drag on the curve to band pkindex of channel 0. freqindex -101 marks a Q drag
        /// and qindex -100 marks a frequency/gain drag. Bands below 8 are EQ bands; 8 and 9 are
        /// pass filters. The method returns at once while channel 0's whole EQ is bypassed.
        /// </summary>
        public void onfftDrawMouseMove(int freqindex, int gaindex, int qindex, int pkindex, MouseEventArgs e)
        {
            if (XCoreData.coreData.isWholeEQBypass(0)) return;
            if (pkindex >= 0 && XCoreData.coreData != null)
            {
                Debug.WriteLine("gain index is : {0}", gaindex);
                // If both sentinels or neither are present, no field is written, but the send or
                // redraw below still runs.
                if ((freqindex == -101) && (qindex != -100))
                {
                    //q value change                
                    XCoreData.m_chEdit[0].ma_eqEdit[pkindex].eq_qfactorindex = (byte)qindex;

                }
                else if ((freqindex != -101) && (qindex == -100))
                {
                    // Frequency is stored as an int; gain is cast to a byte.
                    XCoreData.m_chEdit[0].ma_eqEdit[pkindex].eq_freqindex = freqindex;
                    XCoreData.m_chEdit[0].ma_eqEdit[pkindex].eq_gainindex = (byte)gaindex;
                }
                if (XCoreData.coreData.isConnected)
                {
                    int chIndex = 0;
                    if (pkindex < 8)
                    {
                        // Drag events come faster than sends are allowed; isReady drops them until
                        // it is set true again, and the stored value is sent with the next allowed
                        // move.
                        if (XCoreData.coreData.isReady)
                        {
                            XCoreData.sendCMD_EQ(chIndex, pkindex);
                            XCoreData.coreData.isReady = false;
                            Debug.WriteLine("sendcmd eq now.................pkindex...........{0}.", pkindex);
                        }

                    }
                    else
                    {

                        // Pass filter index 8 is sent as type 1 and index 9 as type 0.
                        byte hlpType = (byte)((pkindex == 8) ? 1 : 0);

                        if (XCoreData.coreData.isReady)
                        {
                            XCoreData.sendCMD_HLPF(chIndex, hlpType);
                            XCoreData.coreData.isReady = false;
                            Debug.WriteLine("sendcmd HLPF now..................pkindex...........{0}.", pkindex);
                        }

                    }
                }
                else
                {
                    // Offline, only this band's curve and its controls are refreshed from core
                    // data.
                    myfft.drawOneEQ(0, pkindex);
                    updateEQ_GUI_fromCoreData(pkindex);
                }

            }
        }


        private void initialSocket_and_Data()
        {
            XCoreData.shareData();

            // The scanner is created once; USB devices are included in scans.
            if (devScan == null)
            {
                devScan = new CommLibrary.DeviceScaner();
                devScan.isSupportUSB = true;
                Debug.WriteLine("nvscan is null");
            }

            devScan.onUDPBeinScanEvent += onScanBegin;
            devScan.onUDPStopScanEvent += onScanStop;
            devScan.onScanChangedEvent += onScanChanged;
            // init socket servie. define function.

            initClient();
        }


        public void AddNewModuleFromRouterList(int index, string mname)
        {
            // Adds a module only for scan indexes not seen before; onScanChanged adds to
            // devTagList without this check.
            if (devTagList.IndexOf(index) < 0)
            {
                devTagList.Add(index);
                AddNewModule(devScan.scanedIpList[index], index, mname);
                if (devScan.scanedIpList[index].RouterAddr == "192.168.1.105")
                {
                }
            }
        }
        // add new module item
        public void AddNewModule(RouterInfo rpif, int index, string modName = null)
        {
            // Builds one module per scanned device. Its iTag is the scan index, which later
            // becomes currentIPIndex and the verify socket index.
            CDeviceModule module = new CDeviceModule();
            module.Margin = new Thickness(0, 5, 0, 5);
            devLisPanel.Children.Add(module);
            module.iTag = index;
            // reset index tag
            devList.Add(module);


            // modName is null when called from onScanChanged; the verify reply fills in the name
            // later through setCurrentIPDeviceName.
            module.DeviceName = modName;
            module.DevAddr = rpif.RouterAddr;
            module.DevMac = rpif.RouterMac;
            module.RouterStyle = rpif.RouterStyle;

            var s = String.Format("add new module index is  {0} ip is {1}", module.iTag, rpif.RouterAddr);
            Debug.WriteLine(s);
            // Left clicks go to onDevModel_Click; right presses attach a rename menu.
            module.onclickEvent += onDevModel_Click;
            module.MaxWidth = 150;
            module.MouseRightButtonDown += module_MouseRightButonDown;
            // update device count
            devCountLabel.Text = devList.Count.ToString();

            // Keeps the newest module in view.
            devListSroll.ScrollToBottom();
        }
        /// <summary>
        /// Builds a new one-item context menu and attaches it on every right press, replacing the
        /// previous one.
        /// </summary>
        private void module_MouseRightButonDown(object sender, MouseButtonEventArgs e)
        {
            CDeviceModule cdm = sender as CDeviceModule;

            ContextMenu strip = new ContextMenu();
            MenuItem tool = new MenuItem();
            tool.Header = "Change Name";
            tool.Click += new RoutedEventHandler(changeDeviceNameItem_Click);
            strip.Items.Add(tool);
            cdm.ContextMenu = strip;
        }
        /// <summary>
        /// The new name is not tied to the clicked module: sendstrDevname sends it to the connected
        /// device and drops it when offline. The device's CMD_WrDevInfo reply then relabels the
        /// module at currentIPIndex.
        /// </summary>
        private void changeDeviceNameItem_Click(object sender, RoutedEventArgs e)
        {
            CNewDeveName ccn = new CNewDeveName();
            if (ccn.ShowDialog() == true)
            {
                string inputname = ccn.getInputName();
                sendstrDevname(inputname);
            }
        }
        #region delegate
        /// <summary>
        /// Called once per found device; all work is queued on the UI thread. The index is taken as
        /// scanedIpList.Count - 1 when the queued delegate runs, so it is the last entry at that
        /// moment. It adds a module and starts a verify connection to read the device's name.
        /// </summary>
        private void onScanChanged(object sender, RouterInfo rpinfo, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
            int index = devScan.scanedIpList.Count;
            devTagList.Add(index - 1);
            
                AddNewModule(rpinfo, index - 1);
                setVerifyClientConnect(index - 1);
                Debug.WriteLine("udp scan receive.......{0}", rpinfo.RouterAddr);
            });
        }

        public delegate void updateDo();
        /// <summary>
        /// Queues fdo on the UI thread at Normal priority and returns without waiting; use it for
        /// control updates from socket or timer threads.
        /// </summary>
        public void dtInvoke(updateDo fdo)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
            {
            fdo.Invoke();     
            }));
        }
        public void checkID()
        {
            int index = 0;
            while (index < (currentIPIndex + 1))
            {
                index++;
            }
        }

        /// <summary>
        /// Re-enables both the window and its root grid; refreshBtn_Click disables the window and
        /// onScanBegin disables the grid.
        /// </summary>
        public void stopScanUpdate()
        {
            ShowEnable();
        }
        public void startScanUpdate()
        {
            rootGrid.IsEnabled = false;
        }
        /// <summary>
        /// isSearching is cleared right away so refreshBtn_Click may run again; the control updates
        /// are queued.
        /// </summary>
        private void onScanStop(object sender, EventArgs e)
        {
            isSearching = false;
            dtInvoke(new updateDo(stopScanUpdate));
            dtInvoke(new updateDo(() => { setSearchIndicator(false); refreshBtn.IsEnabled = true; }));
        }

        private void onScanBegin(object sender, EventArgs e)
        {
            dtInvoke(new updateDo(startScanUpdate));
        }

        /// <summary>
        /// Stops the program with exit code 0 when the framework check fails or throws. It runs
        /// before InitializeComponent, so the message box has no window content behind it.
        /// </summary>
        public void enviromentBeginCheck()
        {
            try
            {
                if (!UtilCover.Get45or451FromRegistry())
                {
                    MessageBox.Show("Please install .Net Framework4.5 or above first.");
                    Environment.Exit(0);
                }
            }
            catch (TypeInitializationException tex)
            {
                MessageBox.Show("Please install .Net Framework4.5 or above first.\t" + tex.ToString());
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please install .Net Framework4.5 or above first.\t" + ex.ToString());
                Environment.Exit(0);
            }
        }
        #endregion
        #region send receive some process
        private void checkRepeatTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Framing state machine for the main connection. The first three bytes must be 0x01, 32
        /// and 3. A mismatch empties the buffer and also drops the mismatched byte, so it is not
        /// tried again as a new first byte. Bytes 3–4 give the whole frame length, big-endian,
        /// header included. Once the count equals that length, the last byte must be 0x40 before
        /// convertData runs. For example, a header 01 20 03 00 0C gives a length of 12, and byte 11
        /// must be 0x40.
        /// </summary>
        private void recByte(byte ch)
        {
            if (m_recCmd.Count() == 0)
            {
                if (ch != 0x01)
                {
                    m_recCmd.Clear();
                    return;
                }
            }
            else if (m_recCmd.Count() == 1)
            {
                if (ch != 32)
                {
                    m_recCmd.Clear();
                    return;
                }
            }
            else if (m_recCmd.Count() == 2)
            {
                if (ch != 3)
                {
                    m_recCmd.Clear();
                    return;
                }
            }


            m_recCmd.Add(ch);
            // The length bytes are read once at least six bytes are held, so the length is known
            // before the frame completes.
            if (m_recCmd.Count() > 5)
            {
                // check totoal lens
                int CMD_LENS = m_recCmd[3] * 256 + m_recCmd[4];
                // Shorter than 12 cannot hold the tag (bytes 5–6) and command (bytes 9–10) that
                // convertData reads.
                if (CMD_LENS < 12)
                {
                    m_recCmd.Clear();
                }
                else if (m_recCmd.Count() == CMD_LENS)
                {
                    if (m_recCmd[CMD_LENS - 1] == 0x40)
                    {
                        {
                            try
                            {
                                // Only out-of-range exceptions are caught, so a complete frame
                                // whose command reads past its end is dropped; any other exception
                                // leaves this method.
                                convertData(m_recCmd);
                            }
                            catch (ArgumentOutOfRangeException ex)
                            {
                                Debug.WriteLine("drop malformed package: " + ex.Message);
                            }
                            catch (IndexOutOfRangeException ex)
                            {
                                Debug.WriteLine("drop malformed package: " + ex.Message);
                            }
                            m_recCmd.Clear();
                        }
                    }
                    else
                        m_recCmd.Clear();
                }
                else if (m_recCmd.Count() > CMD_LENS)
                {
                    m_recCmd.Clear();
                }
            }
        }

        /// <summary>
        /// Linear search by iTag. It returns null for an empty list or when nothing matches; the
        /// final check is needed because otherwise the loop leaves the last module in the variable.
        /// </summary>
        public CDeviceModule getModuleWithTag(int index)
        {
            CDeviceModule module = null;
            for (int i = 0; i < devList.Count; i++)
            {
                module = devList[i];
                if (module.iTag == index)
                    break;
            }
            return module != null && module.iTag == index ? module : null;
        }
        /// <summary>
        /// Names the module at currentIPIndex and hides its warning; nothing changes if no module
        /// has that tag. verfiConvertData sets currentIPIndex to the verify socket index before
        /// calling this, so a verify reply also changes the selected index.
        /// </summary>
        public void setCurrentIPDeviceName(String strName)
        {
            // if not selected any module . set the zero
            if (currentIPIndex < 0) currentIPIndex = 0;
            Debug.WriteLine("set currentip devicename with ipindex is {0}", currentIPIndex);

            CDeviceModule module = getModuleWithTag(currentIPIndex);
            if (module != null)
            {
                module.DeviceName = strName;
                module.setwarnningVisb(false);
            }
            Debug.WriteLine("module will set strname   " + strName + " moude value : {0} ", module == null);
        }
        // convert data for view show
        private void convertData(List<byte> Package)
        {
            // Every decoded frame resets the offline counter and marks the link connected, even
            // when its tag is not ID_MACHINE. Tag (bytes 5–6) and command (bytes 9–10) are
            // big-endian. For example, bytes 9 and 10 of 0x01 and 0x02 give command 258. Payload
            // fields start at byte 11.
            XCoreData.coreData.onLineCheckCounter = 0;
            int tagIndex = (Package[5] << 8) + Package[6];
            int cmdtype = (Package[9] << 8) + Package[10];

            {
                Debug.WriteLine("CMD:" + cmdtype);
                XCoreData.coreData.isConnected = true;
                XCoreData.coreData.m_ackCommuStatus.resetComuniStatus();
                // Only frames for ID_MACHINE are dispatched; other tags only count as keep-alive.
                if (tagIndex == FinalConst.ID_MACHINE)
                {
                    switch (cmdtype)
                    {
                        case FinalConst.CMD_ResetSetting:
                            // The success dialog appears only when ResetDefault_Click asked for
                            // the reset; the flag is then cleared so later reset replies are
                            // silent.
                            if (XCoreData.ReceiveReset == true)
                            {
                                dtInvoke(new updateDo(() => { MessageBox.Show(WPFLocalization.LocalizationManager.ResourceManager.GetString("succhaReset"), WPFLocalization.LocalizationManager.ResourceManager.GetString("Warning1")); }));
                                XCoreData.ReceiveReset = false;
                            }
                            break;
                        case FinalConst.CMD_ChangePassword:
                            // Copies six password bytes from offsets 11–16 into lockPass;
                            // factorBtn_Click later passes them to the password dialog.
                            int passIndex = 11;
                            for (int i = 0; i < 6; i++)
                            {
                                XCoreData.lockPass[i] = Package[passIndex];
                                passIndex++;
                            }
                            dtInvoke(new updateDo(() => { MessageBox.Show(WPFLocalization.LocalizationManager.ResourceManager.GetString("succhaPass"), WPFLocalization.LocalizationManager.ResourceManager.GetString("Warning1")); }));

                            break;

                        // Write-info reply: the name starts at byte 11. In the read-info reply
                        // below it starts at byte 14, after the hours and count.
                        case FinalConst.CMD_WrDevInfo:
                            string devName = "";
                            IPProces.printAryByte("write readDevinfo", Package.ToArray());
                            byte[] devbyteaddr = new byte[FinalConst.LEN_DeviceName];
                            int valueIndex = 11;
                            System.Array.Clear(devbyteaddr, 0, FinalConst.LEN_DeviceName);
                            for (int i = 0; i < FinalConst.LEN_DeviceName; i++)
                                devbyteaddr[i] = Package[valueIndex++];

                            devName = UtilCover.bytesToString(devbyteaddr, FinalConst.LEN_DeviceName);
                            Debug.WriteLine("receive device name is  {0}", devName);

                            devinfo.devProv.strDevName = UtilCover.bytesToString(devbyteaddr, FinalConst.LEN_DeviceName);
                            Debug.WriteLine("read Device info now.............");
                            Debug.WriteLine(devinfo.getDevInfo());
                            // Label and module updates are queued because this runs on the receive
                            // thread.
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                            {
                                cdevName.Content = devName;
                                setCurrentIPDeviceName(devName);
                            });
                            break;
                        case FinalConst.CMD_RdDevInfo:
                            // Worked hours are big-endian in bytes 11–12 (for example 0x01, 0x2C
                            // gives 300), and the burned count is byte 13.
                            int workHours = (Package[11] << 8) + Package[12];
                            devinfo.workedHours = workHours;
                            devinfo.burnedCount = Package[13];
                            byte[] devbytename = new byte[FinalConst.LEN_DeviceName];
                            int nameIndex = 14;
                            System.Array.Clear(devbytename, 0, FinalConst.LEN_DeviceName);
                            for (int i = 0; i < FinalConst.LEN_DeviceName; i++)
                            {
                                devbytename[i] = Package[nameIndex];
                                nameIndex++;
                                IPProces.printAryByte("devicename byte: ", devbytename);
                            }
                            string devName2 = UtilCover.bytesToString(devbytename, FinalConst.LEN_DeviceName);
                            Debug.WriteLine("\nreceive device name is  " + devName2);
                            devinfo.devProv.strDevName = devName2;
                            Debug.WriteLine("\nread Device info now.............");
                            Debug.WriteLine(devinfo.getDevInfo());

                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                            {
                                cdevName.Content = devName2;
                                setCurrentIPDeviceName(devName2);
                                // Requests the power meter again; while isNeedRecall is true, its
                                // channel-0 reply triggers a recall of channel 0.
                                CMDSender.sendCMD_PowerMeter(1);
                                Debug.WriteLine("after readDeviceinfo ,begin sendcmd recall 0 channel now...");
                            });
                            break;
                        case FinalConst.CMD_Gain:
                            // Byte 11 is the channel and byte 12 the gain plus one. Channel 0
                            // updates the view; other channels are forwarded to the factory side
                            // with their index. For example, byte 12 = 121 stores 120, shown as 0
                            // dB. A 0 byte becomes 255 through the byte cast.
                            int gainchindex = Package[11];
                            XCoreData.m_chEdit[gainchindex].chanelGain = (byte)(Package[12] - 1);
                            Debug.WriteLine("recevie and proces gain now..gain is : {0} chindex is {1}", Package[12], gainchindex);
                            if (gainchindex == 0)
                            {
                                updateUserGain_fromData(true);
                            }
                            else
                            {
                                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_ChanelGain, gainchindex);
                            }
                            break;
                        case FinalConst.CMD_UserMeter:
                            break;
                        
                        case FinalConst.CMD_PowerMeter:
                            // A channel-0 power meter reply while isNeedRecall is set restarts ack
                            // checking and requests recall 0. This repeats on every such reply
                            // until CMD_Recall clears the flag.
                            byte rchindex = Package[11];
                            if (rchindex == 0 && XCoreData.isNeedRecall == true)
                            {
                                beginCheckWithAck();
                                if (XCoreData.coreData.isConnected)
                                {
                                    CMDSender.sendCMD_Recall(0);
                                    XCoreData.coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Long);
                                }
                            }
                            break;
                        case FinalConst.CMD_Meter:
                            // The value is captured before queueing, so the queued update does not
                            // read the buffer after recByte clears it.
                            var metervalue = Package[11];
                            dtInvoke(new updateDo(() =>
                            {
                                Debug.WriteLine("CMD_Meter:" + metervalue);
                                updateMeter(metervalue);
                            }));
                            break;
                        // set all limiter value (limiter led status)
                        case FinalConst.CMD_LimiterLed:
                            // Stores both limiter LED bytes and tells the factory side; the main
                            // view does not show them.
                            XCoreData.LimiterLed[0] = Package[11];
                            XCoreData.LimiterLed[1] = Package[12];
                            CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.CMD_LimiterLed, 0);
                            Debug.WriteLine("CMD_LimiterLed command receive now....");
                            break;
                        case FinalConst.CMD_UserDelay:
                            // Byte 11 is ignored: the delay in byte 12 always goes to channel 0
                            // and moves the slider.
                            XCoreData.m_chEdit[0].channelDelay = Package[12];
                            updateUserDelay_fromData(true);
                            break;
                        // command from device , not user!! set up the channel value from 4 channel.
                        case FinalConst.CMD_FacotryDelay:
                            int delaychindex = Package[11];
                            XCoreData.m_chEdit[delaychindex].channelDelay = Package[12];
                            CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_ChanelDelay, delaychindex);
                            break;
                        case FinalConst.CMD_EQ:  //EQ
                            // iReadUser_EQ parses the frame into core data first. Byte 11 is the
                            // channel and byte 12 the band. Channel 0 redraws that band; other
                            // channels are forwarded as FMSG_EQ data in the order band, channel.
                            XCoreData.coreData.iReadUser_EQ(Package);
                            int eindex = Package[11];
                            int bextype = Package[12];
                            if (eindex == 0)
                            {
                                updateEQ_fromData(bextype);
                            }
                            else
                            {
                                byte[] operta = new byte[2];
                                operta[0] = (byte)bextype;
                                operta[1] = (byte)eindex;
                                CMDSender.sendMsgWithData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, operta, FinalConst.FMSG_EQ, 0);
                            }
                            break;
                        case FinalConst.CMD_EQ_Flat:
                            {
                                // Byte 11 is the channel: 0 refreshes all band controls, gain and
                                // curve; other channels are forwarded to the factory side as
                                // FMSG_FactoryReset with their index.
                                int flatcount = Package[11];
                                if (flatcount == 0)
                                    updateEQFlat_fromDevice();
                                else
                                {
                                    CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_FactoryReset, flatcount);
                                }
                            }
                            break;
                        case FinalConst.CMD_HLP:
                            {
                                // Parsed into core data first. Byte 12 = 0 becomes type 1, which
                                // updateHLPF shows on control 9; any other value becomes type 0,
                                // shown on control 8. Other channels forward index 9 or 8 and the
                                // channel as FMSG_EQ data.
                                XCoreData.coreData.iReadHLPF(Package);
                                int chindex = Package[11];
                                byte hlpfType = 0x01;
                                if (Package[12] == 0)
                                    hlpfType = 1;
                                else
                                    hlpfType = 0;
                                if (chindex == 0)
                                {
                                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                                    {
                                        updateHLPF(chindex, hlpfType);
                                        myfft.drawEQ();
                                    });
                                }
                                else
                                {
                                    int hlpt = (hlpfType == 1) ? 9 : 8;   // 9 is hpf ,8 is lpf
                                    byte[] operta = new byte[2];
                                    operta[0] = (byte)hlpt;
                                    operta[1] = (byte)chindex;
                                    CMDSender.sendMsgWithData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, operta, FinalConst.FMSG_EQ, 0);
                                }
                            }
                            break;
                        case FinalConst.CMD_Limiter:
                            // Parsed into core data and forwarded with the channel from byte 11;
                            // the main view has no limiter controls.
                            int lindex = Package[11];
                            XCoreData.coreData.iReadLimiter(Package);
                            CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_Compressor, lindex);
                            break;
                        case FinalConst.CMD_Invert:
                            int chtag = Package[11];
                            // The phase byte is stored for the channel in byte 11; only channel 0
                            // refreshes the phase button.
                            XCoreData.m_chEdit[chtag].chanelPhase = Package[12];

                            if (chtag == 0)
                                dtInvoke(new updateDo(() => { updatePhase(); }));

                            else
                                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_ChanelPhase, chtag);
                            break;
                        case FinalConst.CMD_HLP_ALL_Bypass:
                            break;
                        case FinalConst.CMD_EQ_ALL_Bypass:
                            int chindtag = Package[11];
                            // Stored for any channel, but only channel 0 refreshes the bypass
                            // button and the eqGrid enable state; other channels are not
                            // forwarded.
                            XCoreData.m_chEdit[chindtag].eqAllBypas = Package[12];
                            if (chindtag == 0)
                            {
                                updateAllEQ_byPass_FromData();
                            }

                            break;
                        case FinalConst.CMD_Mute:
                            int chindtag2 = Package[11];
                            byte mute = Package[12];
                            XCoreData.m_chEdit[chindtag2].chanelMute = mute;

                            if (chindtag2 == 0)
                            {
                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                                {
                                    updateMute();
                                });
                            }
                            else
                            {
                                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_ChanelMute, chindtag2);
                            }
                            break;
                        case FinalConst.CMD_Recall:
                            // Any recall reply stops the power-meter-driven re-requests.
                            XCoreData.isNeedRecall = false;
                            byte chanelindex = Package[11];
                            IPProces.printAryByte("", Package.ToArray());
                            Debug.WriteLine("receive  ...............read cmd recall...............with chindex {0}.", chanelindex);
                            // While the factory window has never been opened, replies for channels
                            // above 0 are dropped without parsing.
                            if (FinalConst.isshowfactory == false && chanelindex > 0) break;
                            XCoreData.coreData.iReadCurrentScene(Package.ToArray(), 11, true);
                            // Channel 0 refreshes the page. A channel-1 reply requests channel 2,
                            // and the channel-2 reply tells the factory side the recall finished;
                            // nothing in this file requests channel 1.
                            if (chanelindex == 0)
                            {
                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                                {
                                    Debug.WriteLine("reflesh cmd recall...after page........");
                                    refreshPage();
                                });
                            }
                            else if (chanelindex == 1)
                            {
                                if (XCoreData.coreData.isConnected)
                                {
                                    CMDSender.sendCMD_Recall(2);
                                    XCoreData.coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Long);
                                }
                            }
                            else if (chanelindex == 2)
                            {
                                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_RecallFinish, 0);
                            }
                            break;
                        case FinalConst.CMD_LoadFile_ToDevice:
                            Debug.WriteLine(Package.Count);
                            Debug.WriteLine("recevie cmd loadfile to Device return.................");
                            // Parsed with the last argument false here, while recall replies pass
                            // true. Channel 0 refreshes the page, channel 1 sends channel 2's
                            // preset, and any other channel reports that the load finished. Unlike
                            // recall, there is no factory-window check.
                            XCoreData.coreData.iReadCurrentScene(Package.ToArray(), 11, false);
                            byte chindeex = Package[11];
                            if (chindeex == 0)
                            {
                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                                {
                                    refreshPage();
                                });
                            }
                            else if (chindeex == 1)
                            {
                                Debug.WriteLine("chindex load file to Device.....{0}  receive......", chindeex);
                                XCoreData.sendLoadFilePreset_toDeivce(2);
                            }
                            else
                            {
                                CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_LoadFinish, 0);
                            }

                            break;
                        // These replies have no handling of their own; they only reset the offline
                        // counter and mark the link connected.
                        case FinalConst.CMD_Save_Preset:
                            break;
                        case FinalConst.CMD_Load_Preset_OnDevList:
                            break;
                        case FinalConst.CMD_Get_ACK:
                            break;
                        case FinalConst.CMD_Delete_Preset:
                            break;
                        case FinalConst.CMD_IAP:
                            break;

                    }
                }


            }

        }
        #endregion
        #region user method actions
        /// <summary>
        /// When flaggaindelay is 1 the delay controls are shown and invert spans two columns;
        /// otherwise the delay controls collapse and invert spans one.
        /// </summary>
        void updateDelayVisibility()
        {
            // update deely gui when recv cmd 
            var visibility = XCoreData.flaggaindelay == 1 ? Visibility.Visible : Visibility.Collapsed;
            delay.Visibility = visibility;
            delayname.Visibility = visibility;
            edDelay.Visibility = visibility;
            Grid.SetColumnSpan(invert, XCoreData.flaggaindelay == 1 ? 2 : 1);
        }

        /// <summary>
        /// Must run on the UI thread. The EQ, delay, gain and bypass updates are queued on the
        /// dispatcher, so they run after this method returns, when isRecalling is already false.
        /// Mute, delay visibility and the curve are updated at once. Gain is queued without its own
        /// Redraw because drawEQ follows.
        /// </summary>
        public void refreshPage()
        {
            try
            {
                isRecalling = true;
                updateAllEQ_GUI_fromCoreData();
                updateUserDelay_fromData(true);
                updateUserGain_fromData(false);
                updateAllEQ_byPass_FromData();
                updateMute();

                updateDelayVisibility();

                myfft.drawEQ();
            }
            finally
            {
                // set recalling status   
                isRecalling = false;
            }
        }

        private void updateMeter(int value)
        {
            Meter.posvalue = value;
        }
        private void verDlg_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow verdlg = new AboutWindow();
            verdlg.ShowDialog();
        }

        /// <summary>
        /// The band index is the last character of the checkbox name (ckbypas3 gives band 3), so
        /// names must end in one digit. Unlike drags, this send is not gated by isReady.
        /// </summary>
        private void checkBypas_Click(object sender, RoutedEventArgs e)
        {
            int chindex = 0;
            var cb = sender as CheckBox;
            string strval = cb.Name.Substring(cb.Name.Length - 1, 1);
            int itag = int.Parse(strval);
            if (cb.IsChecked.HasValue)
            {
                byte cbypas = (byte)(cb.IsChecked.Value == true ? 1 : 0);
                XCoreData.m_chEdit[chindex].ma_eqEdit[itag].eq_byPass = cbypas;
                if (XCoreData.coreData.isConnected)
                {
                    XCoreData.sendCMD_EQ(chindex, itag);
                }
                else
                {
                    myfft.drawEQ();
                }
                Debug.WriteLine("checkbox value now is :{0} cbx name :{1}", cb.IsChecked, strval);
            }
        }

        #region comobox select change
        /// <summary>
        /// The band is the last character of the combo name; 0–7 send an EQ command, 8 sends
        /// pass-filter type 1 and 9 sends type 0. Offline, the whole curve is redrawn. The filter
        /// index is stored before any send, so the command carries the new selection.
        /// </summary>
        private void eqcombox_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            TComboBox combox = sender as TComboBox;
            int chindex = 0;
            string strval = combox.Name.Substring(combox.Name.Length - 1, 1);
            int itag = int.Parse(strval);   //3 - 7 is custom type hilow pass is 8 and 9

            int selindex = combox.SelectedIndex;
            XCoreData.m_chEdit[chindex].ma_eqEdit[itag].eq_Filterindex = (byte)selindex;

            Debug.WriteLine("combobox select index is : {0}    isRecalling value : {1}", selindex, isRecalling);
            if (XCoreData.coreData.isConnected)
            {
                if (itag < 8)
                    XCoreData.sendCMD_EQ(chindex, itag);
                else
                {
                    byte nhtyep = (byte)((itag == 8) ? 1 : 0);
                    XCoreData.sendCMD_HLPF(chindex, nhtyep);
                }
            }
            else
            {
                myfft.drawEQ();
            }
        }

        public void comboxChangeUpdate(UpdateFlag updateFlag)
        {
        }
        #endregion



        /// <summary>
        /// itg is the band. The spinner type chooses which field to store: Q and gain as bytes,
        /// frequency as an int. Bands 8 and 9 send a pass-filter command for channel 0 (8 as type
        /// 1, 9 as type 0). These sends are not gated by isReady.
        /// </summary>
        public void onSpinChangeHandle(object sender, int fvalue, EQFragType etpe, int itg, EventArgs e)
        {

            Debug.WriteLine("current fvalue is :  {0}\t eqfratype :{1}\t iTag is {2}\t", fvalue, etpe, itg);
            int eindex = itg;
            int chindex = 0;
            switch (etpe)
            {
                case EQFragType.EQ_QV:
                    XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex = (byte)fvalue;
                    break;
                case EQFragType.EQ_Gain:
                    XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_gainindex = (byte)fvalue;
                    break;
                case EQFragType.EQ_Freq:
                    XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex = fvalue;
                    break;
            }
            if (XCoreData.coreData.isConnected)
            {
                if (eindex < 8)
                    XCoreData.sendCMD_EQ(chindex, eindex);
                else
                {
                    byte nhttype = (byte)((eindex == 8) ? 1 : 0);
                    XCoreData.sendCMD_HLPF(0, nhttype);
                }
            }
            else
            {
                myfft.drawEQ();
            }
        }

        private void exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Uses the language saved by Window_Closing. A saved name that is not a valid culture is
        /// ignored and the current culture stays. When no value is saved, en-US is used.
        /// </summary>
        private void setLanguage()
        {
            string regLanguage = RegistData.RegistDataTool.GetRegistData("language");
            if (regLanguage != null)
            {
                try
                {
                    WPFLocalization.LocalizationManager.UICulture = new CultureInfo(regLanguage);
                }
                catch { }
            }
            else
            {
                LocalizationManager.UICulture = new CultureInfo("en-US");
            }
        }
        /// <summary>
        /// Wires handlers by exact runtime type (GetType() ==), so subclasses of these controls are
        /// skipped. The two pass-filter spinners and combos are wired by name afterwards. Then the
        /// local address is shown and the page is filled from core data.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            setLanguage();
            TraverseChildrenControls traverse = new TraverseChildrenControls();

            foreach (var item in traverse.GetChildren(eqGrid, 1))
            {
                if (item.GetType() == typeof(SpinnerControl))
                {
                    SpinnerControl sc = (SpinnerControl)item;
                    sc.onSpinValueClickChangeEvent += onSpinChangeHandle;
                }
                if (item.GetType() == typeof(CheckBox))
                {
                    CheckBox ck = (CheckBox)item;
                    ck.Click += checkBypas_Click;
                }
                if (item.GetType() == typeof(TComboBox))
                {
                    TComboBox ck = (TComboBox)item;
                    ck.SelectionChanging += eqcombox_SelectionChanging;
                }
            }

            spinFreq_8.onSpinValueClickChangeEvent += onSpinChangeHandle;
            spinFreq_9.onSpinValueClickChangeEvent += onSpinChangeHandle;
            cbxeqType8.SelectionChanging += eqcombox_SelectionChanging;
            cbxeqType9.SelectionChanging += eqcombox_SelectionChanging;

            cLocalIP.Content = IPProces.getIPAddress();
            refreshPage();
            Title = "BRALAVEL " + FinalConst.VER;
        }

        /// <summary>
        /// Clamps to 0..MAX_Delay and formats the label in the unit chosen by the radios: ms shows
        /// the raw value, while metres and feet multiply by the factors below and round to two
        /// places. For example, 100 shows as 100mS, 21.08mt or 69.16ft. upSlider moves the slider
        /// to the clamped value.
        /// </summary>
        public void updateDelay(int mdelay, bool upSlider)
        {

            string delaystr = "";
            DELAY_UNIT unit = dunit();

            int nvalue = FinalConst.LimitValueByBounds(mdelay, 0, FinalConst.MAX_Delay);

            float rat = 0;
            switch (unit)
            {
                case DELAY_UNIT.DUnit_Ms:
                    delaystr = String.Format("{0}mS", nvalue);
                    break;
                case DELAY_UNIT.DUnit_Meter:
                    rat = 0.2108f;
                    delaystr = String.Format("{0}mt", Math.Round(rat * nvalue, 2));
                    break;
                case DELAY_UNIT.DUnit_Foot:
                    rat = 0.6915927f;
                    delaystr = String.Format("{0}ft", Math.Round(rat * nvalue, 2));
                    break;
            }
            edDelay.Text = delaystr;
            if (upSlider)
                delaySlider.ValueNum = nvalue;
        }

        /// <summary>
        /// Returns the unit of the first checked msRadio_0..2, taken from the last character of its
        /// name and cast to DELAY_UNIT. With none checked it returns 0, which is the ms case in
        /// updateDelay.
        /// </summary>
        public DELAY_UNIT dunit()
        {
            int index = 0;
            for (int i = 0; i < 3; i++)
            {
                var ro = (RadioButton)FindName(String.Format("msRadio_{0}", i));
                if (ro.IsChecked == true)
                {
                    index = tailIndexofName(ro);
                    break;
                }
            }
            return ((DELAY_UNIT)index);
        }

        /// <summary>
        /// Queued, so the delay is read from core data when the delegate runs, not when this is
        /// called.
        /// </summary>
        public void updateUserDelay_fromData(bool bupdate)
        {
            int chindex = 0;
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                byte nvalue = XCoreData.m_chEdit[chindex].channelDelay;
                updateDelay(nvalue, bupdate);
            });
        }
        public void updateEQFlat_fromDevice()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                updateAllEQ_GUI_fromCoreData();
                updateUserGain_fromData(false);
                myfft.drawEQ();
            });
        }
        /// <summary>
        /// The slider and label are always updated; bupdate only decides whether the curve is
        /// redrawn at once.
        /// </summary>
        public void updateUserGain_fromData(bool bupdate)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                int chindex = 0;
                byte nvalue = XCoreData.m_chEdit[chindex].chanelGain;
                userFFT.masterGainI = updateGain(nvalue, true);

                if (bupdate == true)
                    userFFT.Redraw();
            });
        }

        /// <summary>
        /// Converts the stored step to dB as step × 0.5 − 60: 0 gives −60 dB, 120 gives 0 dB, 130
        /// gives 5 dB. It writes the label, moves the slider if asked, and returns the dB value for
        /// masterGainI.
        /// </summary>
        public double updateGain(int mgain, bool upSlider)
        {
            double currentGain = mgain * 0.5 - 60;
            string gainstr = String.Format("{0}dB", currentGain);
            if (upSlider)
                gainSlider.ValueNum = mgain;
            edGain.Text = gainstr;
            return currentGain;
        }

        public void flatAllEQ_flatGUI()
        {
        }
        public void flatAllEQ_flatDraw()
        {
        }
        public void flatAllEQ_flatData()
        {
        }
        public void flatAllEQ()
        {
            flatAllEQ_flatGUI();
            flatAllEQ_flatDraw();
        }
        /// <summary>
        /// A selected button stores 0 and an unselected one stores 1 through setUser_AllByPass.
        /// When connected, the stored value is sent and the device's CMD_EQ_ALL_Bypass reply
        /// updates the view; offline the view is updated directly.
        /// </summary>
        private void bypasAllBtn_Click(object sender, RoutedEventArgs e)
        {
            CSwitcher btn = sender as CSwitcher;
            int chindex = 0;
            if (btn.IsSelected)
                XCoreData.coreData.setUser_AllByPass(0, chindex);
            else
                XCoreData.coreData.setUser_AllByPass(1, chindex);

            if (XCoreData.coreData.isConnected)
            {
                CMDSender.sendCMD_EQ_AllByPas(0, XCoreData.m_chEdit[chindex].eqAllBypas);
            }
            else
            {
                updateEQAllBypass();
            }

        }
        /// <summary>
        /// A nonzero bypass value selects the button and disables the whole EQ grid, so band
        /// controls cannot be edited while bypassed.
        /// </summary>
        public void updateEQAllBypass()
        {
            int chindex = 0;
            if (XCoreData.m_chEdit[chindex].eqAllBypas == 0)
            {
                bypasAllBtn.IsSelected = false;
            }
            else
            {
                bypasAllBtn.IsSelected = true;
            }
            eqGrid.IsEnabled = (XCoreData.m_chEdit[chindex].eqAllBypas == 0);
        }
        public void updateAllEQ_byPass_FromData()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                updateEQAllBypass();
                Debug.WriteLine("eq all by pass proces over................");
            });
        }

        /// <summary>
        /// Core data is flattened first. When connected, the view waits for the device's
        /// CMD_EQ_Flat reply for channel 0; offline it is refreshed directly.
        /// </summary>
        private void flatBtn_Click(object sender, RoutedEventArgs e)
        {
            XCoreData.coreData.setUser_EQFlat(0);
            if (XCoreData.coreData.isConnected)
            {
                CMDSender.sendCMD_EQFlat(0);
            }
            else
            {
                updateAllEQ_GUI_fromCoreData();
                myfft.drawEQ();
            }
        }

        /// <summary>
        /// Finds band eindex's controls by name pattern (ckbypas{n}, cbxeqType{n}, spinQ_{n},
        /// spinGain_{n}, spinFreq_{n}) and skips any that do not exist, so pass filters 8 and 9
        /// update only frequency and type. A name bound to a control of another type makes the cast
        /// throw.
        /// </summary>
        public void updateEQ_GUI_fromCoreData(int eindex)
        {
            int chindex = 0;
            string ename = String.Format("ckbypas{0}", eindex);
            CheckBox ckbypas = (CheckBox)FindName(ename);
            if (ckbypas != null)
                ckbypas.IsChecked = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass > 0 ? true : false;

            ename = String.Format("cbxeqType{0}", eindex);
            TComboBox cbxeqType = (TComboBox)FindName(ename);
            if (cbxeqType != null)
            {
                int sindex = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex;
                cbxeqType.setSelectindex(sindex);
            }

            ename = String.Format("spinQ_{0}", eindex);
            SpinnerControl spinQ = (SpinnerControl)FindName(ename);
            if (spinQ != null)
            {
                spinQ.Value = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex;
            }

            ename = String.Format("spinGain_{0}", eindex);
            SpinnerControl spinGain = (SpinnerControl)FindName(ename);
            if (spinGain != null)
                spinGain.Value = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_gainindex;
            ename = String.Format("spinFreq_{0}", eindex);
            SpinnerControl spinFreq = (SpinnerControl)FindName(ename);
            if (spinFreq != null)
            {
                spinFreq.Value = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex;
            }
        }

        /// <summary>
        /// Refreshes both pass filters: type 0 maps to control 8 and type 1 to control 9.
        /// </summary>
        public void updateWhole_HLPFPass()
        {
            for (int i = 0; i < 2; i++)
            {
                updateHLPF(0, i);
            }
        }

        /// <summary>
        /// Any type other than 0 selects control 9. Only the frequency spinner and the type combo
        /// exist for these indexes.
        /// </summary>
        public void updateHLPF(int chindex, int hplpType)
        {
            int spinvalue = 0;
            int cbxval = 0;
            int hlptag = (hplpType == 0) ? 8 : 9;          // eq.tag 8 is lpf  9 is hpf.

            spinvalue = XCoreData.m_chEdit[chindex].ma_eqEdit[hlptag].eq_freqindex;
            cbxval = XCoreData.m_chEdit[chindex].ma_eqEdit[hlptag].eq_Filterindex;
            string ename = "", combox = "";
            ename = String.Format("spinFreq_{0}", hlptag);
            combox = String.Format("cbxeqType{0}", hlptag);
            SpinnerControl lspin = (SpinnerControl)FindName(ename);
            if (lspin != null)
            {
                lspin.Value = spinvalue;
            }
            TComboBox cxb = (TComboBox)FindName(combox);
            if (cxb != null)
            {
                cxb.setSelectindex(cbxval);
            }
        }

        /// <summary>
        /// Queued on the dispatcher; it refreshes bands 0 through USER_EQ_Max − 1 from core data.
        /// </summary>
        public void updateAllEQ_GUI_fromCoreData()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                for (int i = 0; i < FinalConst.USER_EQ_Max; i++)
                    updateEQ_GUI_fromCoreData(i);
            });
        }


        /// <summary>
        /// Copies the encoded name into a zeroed buffer of LEN_DeviceName bytes, so shorter names
        /// are zero-padded. Array.Copy throws if stringToBytes returns more than that many bytes.
        /// Offline, the name is not stored anywhere.
        /// </summary>
        public void sendstrDevname(String strDevName)
        {
            byte[] nameBytes = UtilCover.stringToBytes(strDevName, FinalConst.LEN_DeviceName);
            byte[] send = new byte[FinalConst.LEN_DeviceName];
            System.Array.Clear(send, 0, FinalConst.LEN_DeviceName);
            System.Array.Copy(nameBytes, send, nameBytes.Length);

            if (XCoreData.coreData.isConnected)
                CMDSender.sendCMD_ChangeDeviceName(send);

        }

        /// <summary>
        /// Queued with InvokeAsync; it refreshes one band's controls and redraws only that band of
        /// channel 0.
        /// </summary>
        public void updateEQ_fromData(int eindex)
        {
            this.Dispatcher.InvokeAsync(new System.Action(() =>
            {
                updateEQ_GUI_fromCoreData(eindex);
                myfft.drawOneEQ(0, eindex);
            }));
        }

        /// <summary>
        /// Returns -1 for null and otherwise parses the last character of the name, so only indexes
        /// 0–9 work; a name ending in a non-digit throws FormatException.
        /// </summary>
        public int tailIndexofName(Control scontrol)
        {
            if (scontrol == null) return -1;
            string strval = scontrol.Name.Substring(scontrol.Name.Length - 1, 1);
            return int.Parse(strval);
        }

        /// <summary>
        /// Changing the unit only reformats the label from the slider's current value; the slider
        /// is not moved.
        /// </summary>
        private void msRadio_Click(object sender, RoutedEventArgs e)
        {
            var msRadio = sender as RadioButton;
            int nval = delaySlider.ValueNum;
            updateDelay(nval, false);
        }

        private void colBtn_Click(object sender, RoutedEventArgs e)
        {
            CSwitcher sloverbtn = sender as CSwitcher;
            if (sloverbtn.IsSelected)
            {
                sloverbtn.IsSelected = false;
                Debug.WriteLine("btn is unsselect now....");
            }
            else
            {
                sloverbtn.IsSelected = true;
                Debug.WriteLine("btn is sselect now....");
            }

        }
        /// <summary>
        /// Language_Click calls this again so the text is fetched in the newly chosen culture.
        /// </summary>
        public void updateConStatus(bool status)
        {
            if (status)
            {
                ipItem.Content = WPFLocalization.LocalizationManager.ResourceManager.GetString("Connected");
            }
            else
            {
                ipItem.Content = WPFLocalization.LocalizationManager.ResourceManager.GetString("Disconnected");
            }
        }
        //-------------------Process verify socket-------------------
        private void onVerifyDisconnected(int sockindex, EventArgs e)
        {
        }
        private void onVerifyReceiveByte(int sockindex, byte[] m_rData, int dlen, EventArgs e)
        {
            for (int i = 0; i < dlen; i++)
            {
                verifyReadByte(sockindex, m_rData[i]);
            }
        }
        /// <summary>
        /// Same framing rules as recByte, but with a separate buffer per verify socket.
        /// m_recCmd2[sockindex] must already exist, so bytes may only arrive for indexes set up by
        /// setVerifyClientConnect. No exceptions are caught here; verfiConvertData checks the name
        /// length itself.
        /// </summary>
        private void verifyReadByte(int sockindex, byte ch)
        {
            if (m_recCmd2[sockindex].Count() == 0)
            {
                if (ch != 0x01)
                {
                    m_recCmd2[sockindex].Clear();
                    return;
                }
            }
            else if (m_recCmd2[sockindex].Count() == 1)
            {
                if (ch != 32)
                {
                    m_recCmd2[sockindex].Clear();
                    return;
                }
            }
            else if (m_recCmd2[sockindex].Count() == 2)
            {
                if (ch != 3)
                {
                    m_recCmd2[sockindex].Clear();
                    return;
                }
            }


            m_recCmd2[sockindex].Add(ch);
            if (m_recCmd2[sockindex].Count() > 5)
            {
                // check totoal lens
                int CMD_LENS = m_recCmd2[sockindex][3] * 256 + m_recCmd2[sockindex][4];
                if (CMD_LENS < 12)
                {
                    m_recCmd2[sockindex].Clear();
                }
                else if (m_recCmd2[sockindex].Count() == CMD_LENS)
                {
                    if (m_recCmd2[sockindex][CMD_LENS - 1] == 0x40)
                    {
                        {
                            verfiConvertData(sockindex, m_recCmd2[sockindex]);

                            m_recCmd2[sockindex].Clear();
                        }
                    }
                    else
                        m_recCmd2[sockindex].Clear();
                }
                else if (m_recCmd2[sockindex].Count() > CMD_LENS)
                {
                    m_recCmd2[sockindex].Clear();
                }
            }
        }
        // convert data for view show
        private void verfiConvertData(int sockindex, List<byte> Package)
        {
            // Only CMD_RdDevInfo for ID_MACHINE is handled, and no keep-alive state is touched.
            // When the frame is too short to hold the name at offset 14, the zeroed buffer is
            // converted as is. On the UI thread it re-enables the window, selects this index,
            // names its module and closes both verify clients, including the serial one even when
            // the reply came over the network.
            int tagIndex = (Package[5] << 8) + Package[6];
            int cmdtype = (Package[9] << 8) + Package[10];
            {


                if (tagIndex == FinalConst.ID_MACHINE)
                {
                    switch (cmdtype)
                    {
                        case FinalConst.CMD_RdDevInfo:

                            Debug.WriteLine("FinalConst.CMD_RdDevInfo:");
                            string devName = "";
                            byte[] devbyteaddr = new byte[FinalConst.LEN_DeviceName];
                            int valueIndex = 14;
                            if (Package.Count >= valueIndex + FinalConst.LEN_DeviceName)
                            {
                                System.Array.Clear(devbyteaddr, 0, FinalConst.LEN_DeviceName);
                                for (int i = 0; i < FinalConst.LEN_DeviceName; i++)
                                    devbyteaddr[i] = Package[valueIndex++];
                            }
                            IPProces.printAryByte("\nverify devicename byte: ", devbyteaddr);

                            devName = UtilCover.bytesToString(devbyteaddr, FinalConst.LEN_DeviceName);

                            verifyDevinfo.devProv.strDevName = devName;
                            Debug.WriteLine(verifyDevinfo.getDevInfo());
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                            {
								ShowEnable();
                                currentIPIndex = sockindex;
                                setCurrentIPDeviceName(devName);
                                verifyClient[sockindex].disConnect();
                                verifyComClient.disConnect();
                            });

                            break;

                    }
                }
            }

        }

        /// <summary>
        /// Undoes both IsEnabled = false in refreshBtn_Click and the root grid disable from a scan
        /// start.
        /// </summary>
        private void ShowEnable()
        {
            IsEnabled = true;
            rootGrid.IsEnabled = true;
        }

        /// <summary>
        /// Disconnects only the shared NetCilent.netCilent when it is connected; the per-device
        /// verifyClient entries are not touched here.
        /// </summary>
        public void closeAllVerifySockets()
        {
            if (NetCilent.netCilent != null)
            {
                if (NetCilent.netCilent.isConnected())
                {
                    NetCilent.netCilent.disConnect();
                }
            }
        }

        /// <summary>
        /// Creates the verify client and buffer for this index on first use, or disconnects the
        /// existing one; the single serial verify client is handled the same way. It then connects
        /// to the scanned device. Network devices are tried only when on the same subnet as the
        /// local address, using port 5000. Serial devices are opened with RouterAddr and conPort
        /// 57600.
        /// </summary>
        public void setVerifyClientConnect(int index)
        {
            if (verifyClient[index] == null)
            {
                m_recCmd2[index] = new List<byte>();
                verifyClient[index] = new CommLibrary.NetCilent(index);
                verifyClient[index].ReceiveByteEvent += onVerifyReceiveByte2;
                verifyClient[index].onConnectedEvent += onVerifyConnected2;
                verifyClient[index].onDisconnectEvent += onVerifyDisconnected2;
            }
            else
            {

                if (verifyClient[index].isConnected())
                {
                    verifyClient[index].disConnect();
                }
            }

            if (verifyComClient == null)
            {
                verifyComClient = new ComCilent();
                verifyComClient.ReceiveByteEvent += onVerifyReceiveByte2;
                verifyComClient.onConnectedEvent += onVerifyConnected2;
                verifyComClient.onDisconnectEvent += onVerifyDisconnected2;
            }
            else
            {
                if (verifyComClient.isConnected())
                {
                    verifyComClient.disConnect();
                }
            }
            // index must fall inside scanedIpList; otherwise the clients are reset but no
            // connection is tried.
            if (index >= 0 && index < devScan.scanedIpList.Count)
            {
                string ipaddress = devScan.scanedIpList[index].RouterAddr;
                try
                {
                    if (devScan.scanedIpList[index].RouterStyle != Device_AccesType.Device_Com)
                    {
                        string localip = IPProces.getIPAddress();
                        if (ipaddress.Length > 1 && IPProces.isInSameSubnet(ipaddress, localip))
                        {
                            try
                            {
                                verifyClient[index].disConnect();
                            }
                            catch
                            { }
                            Debug.WriteLine("verifyClient:" + ipaddress);
                            // Recorded before connect so onVerifyConnected2 queries the right kind
                            // of client.
                            verifyDevice_AccesType = devScan.scanedIpList[index].RouterStyle;
                            verifyClient[index].connectPort = 5000;
                            verifyClient[index].connect(ipaddress);
                        }
                    }
                    else
                    {
                        try
                        {
                            verifyComClient.disConnect();
                        }
                        catch
                        { }
                        Debug.WriteLine("verifyComClient:" + ipaddress);
                        verifyDevice_AccesType = devScan.scanedIpList[index].RouterStyle;
                        verifyComClient.conPort = 57600;
                        verifyComClient.connect(ipaddress);
                    }
                }
                catch (SocketException)
                {
                    if (verifyClient[index] != null)
                        verifyClient[index].disConnect();
                    if (verifyComClient != null)
                        verifyComClient.disConnect();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("\n");
                    Debug.WriteLine(ex.ToString());
                    Debug.WriteLine("\n verfiscoket  connect failure with index tag {0}", index);
                }
            }
        }
        private void onVerifyDisconnected2(int indexSocket, String addr, EventArgs e)
        {
        }
        /// <summary>
        /// Sends the device-info request on whichever client matches the last recorded access type.
        /// On the network path the socket's buffer is emptied first so leftover bytes cannot merge
        /// with the reply.
        /// </summary>
        private void onVerifyConnected2(int indexSocket, String conIP, EventArgs e)
        {
            if (verifyDevice_AccesType == Device_AccesType.Device_Com)
            {
                if (verifyComClient != null && verifyComClient.isConnected())
                {
                    CMDSender.sendCMD_readDevices(verifyComClient);
                }
            }
            else
            {
                m_recCmd2[indexSocket].Clear();
                if (verifyClient[indexSocket] != null && verifyClient[indexSocket].isConnected())
                {
                    CMDSender.sendCMD_readDevices(verifyClient[indexSocket]);
                }
            }

        }

        private void onVerifyReceiveByte2(int indexSocket, String addr, byte[] m_rData, int dlen, EventArgs e)
        {
            for (int i = 0; i < dlen; i++)
            {
                verifyReadByte(indexSocket, m_rData[i]);
            }
        }


        #endregion
        /// <summary>
        /// With stats true and an index selected, it stops ack checking and connects the shared
        /// client. Serial devices connect by address; network devices must be on the local subnet,
        /// and their IP is stored and shown first. Ack checking starts again in the connected
        /// callback. With stats false it zeroes the meter, disconnects, shows disconnected and
        /// stops ack checking. With stats true and currentIPIndex below 0, nothing happens.
        /// </summary>
        public void setConnectStatus(bool stats)
        {
            if ((currentIPIndex >= 0) & stats)
            {
                try
                {
                    string ipaddress = devScan.scanedIpList[currentIPIndex].RouterAddr;

                    Debug.WriteLine("will connected ip is :{0} ......." + ipaddress);
                    stopCheckAck();
                    if (devScan.scanedIpList[currentIPIndex].RouterStyle == Device_AccesType.Device_Com)
                        ComCilent.comCilent.connect(ipaddress);
                    else
                    {
                        string localip = IPProces.getIPAddress();
                        if (ipaddress.Length > 1 && IPProces.isInSameSubnet(ipaddress, localip))
                        {
                            cdevIP.Content = XCoreData.coreData.CDeviceIP = ipaddress;
                            if (NetCilent.netCilent != null)
                                NetCilent.netCilent.connect(ipaddress);
                            Debug.WriteLine("begin connect with client now................................................");
                        }
                        else
                        {
                            MessageBox.Show("Detected multipile network cards!");
                        }
                    }


                }
                catch (SocketException e)
                {
                    Debug.WriteLine("soc {0}", e.ErrorCode);
                    stopCheckAck();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    MessageBox.Show("Connected to device failure.999999999999999999999999");
                    stopCheckAck();
                }
            }
            else if (!stats)
            {
                Meter.posvalue = 0;
                try
                {
                    XCoreData.gCilent().disConnect();
                    XCoreData.gCilent().disConnect();
                }
                catch
                { }
                updateConStatus(false);
                // stop timer now
                stopCheckAck();
            }
        }

        /// <summary>
        /// Saves the current UI culture for setLanguage, then closes the shared network client and
        /// releases XCoreData's client.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            RegistData.RegistDataTool.WTRegedit("language", LocalizationManager.UICulture.Name);
            closeAllVerifySockets();

            ReleaseSocketTCP_Connect();
        }
        /// <summary>
        /// Disconnect and clear are wrapped together; a failure in either is only logged, so
        /// closing still goes on.
        /// </summary>
        public void ReleaseSocketTCP_Connect()
        {
            try
            {
                XCoreData.gCilent().disConnect();
                XCoreData.gCilent().clear();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("disconnnect error  {0}", ex.ToString());
            }
        }

        /// <summary>
        /// factoryIsEnable is set to 1 before the password check. lockPass bytes are turned into
        /// text with Encoding.Default and given to the dialog. On success the factory window opens
        /// modally with this window as parent, and isshowfactory stays true, which lets recall
        /// replies for channels above 0 be parsed from then on.
        /// </summary>
        private void factorBtn_Click(object sender, RoutedEventArgs e)
        {
            {
                XCoreData.factoryIsEnable = 1;
                var strpass = System.Text.Encoding.Default.GetString(XCoreData.lockPass);
                Lib.Controls.InputPasDialog password = new InputPasDialog(strpass);
                if (password.ShowDialog() == true)
                {
                    FacotryWindow fwindow = new FacotryWindow();
                    fwindow.parentwindow = this;
                    FinalConst.isshowfactory = true;
                    fwindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The button is toggled here and the new state is stored as 1 or 0 for channel 0. When
        /// connected the device's CMD_Mute reply refreshes the button; offline updateMute does it
        /// at once.
        /// </summary>
        private void userMuteBtn_Click(object sender, RoutedEventArgs e)
        {
            CSwitcher btn = sender as CSwitcher;
            btn.IsSelected = !btn.IsSelected;
            byte flag = (byte)(btn.IsSelected ? 1 : 0);
            byte chindex = 0;
            XCoreData.m_chEdit[chindex].chanelMute = flag;
            if(XCoreData.coreData.isConnected == true)
                CMDSender.sendCMD_Mute(chindex, flag);
            else
            {
                updateMute();
            }

        }

        public void updateMute()
        {
            int chindex = 0;
            byte muteflag = XCoreData.m_chEdit[chindex].chanelMute;
            bool valflag = muteflag > 0 ? true : false;
            userMuteBtn.IsSelected = valflag;
        }

        /// <summary>
        /// Writes the whole user preset block from core data as a binary .csuser file and reports
        /// the result in a message box.
        /// </summary>
        private void userPresetSaveBtn_Click(object sender, RoutedEventArgs e)
        {
            saveDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            saveDlg.Filter = "FactoryPresets File|*.csuser";
            saveDlg.OverwritePrompt = true;
            if (saveDlg.ShowDialog() == true)
            {
                string strpath = saveDlg.FileName;
                byte[] presetsData = XCoreData.coreData.getUserPresetsData();
                if (CommLibrary.IOBinaryOperation.writeBinaryToFile(strpath, presetsData) == true)
                {
                    MessageBox.Show("Successful saved to file!");
                }
                else
                {
                    MessageBox.Show("Fail to save to file!");
                }
            }
        }
        /// <summary>
        /// The receive buffer is cleared even when the click is rejected. Disabled modules
        /// (isNormal false) are ignored, and clicks are throttled by isCanClick. An unselected
        /// module becomes selected and connects; a selected one disconnects. Every other module is
        /// deselected. currentIPIndex and acilentType are set before setConnectStatus because it
        /// reads currentIPIndex.
        /// </summary>
        private void onDevModel_Click(object sender, RoutedEventArgs e)
        {
            m_recCmd.Clear();
            CDeviceModule cdm = sender as CDeviceModule;
            if (!cdm.isNormal) return;
            if (isCanClick)
            {
                currentIPIndex = cdm.iTag;
                XCoreData.acilentType = cdm.RouterStyle;
                Debug.WriteLine("router style is : {0}", cdm.RouterStyle);
                conLed.LedStatus = LED_Status.LED_Normal;
                if (!cdm.isSelected)
                {
                    cdm.isSelected = true;
                    Debug.WriteLine("device isselected false,so changed to true");
                    setConnectStatus(true);
                }
                else
                {
                    Meter.posvalue = 0;
                    XCoreData.coreData.isConnected = false;
                    cdm.isSelected = false;
                    setConnectStatus(false);
                }
                foreach (CDeviceModule devm in devList)
                {
                    if (devm.iTag != cdm.iTag)
                    {
                        devm.isSelected = false;
                    }
                }
                isCanClick = false;
            }
            else
            {
                MessageBox.Show("Don't repeat mouse clicks within 1 seconds!");
            }
        }
        /// <summary>
        /// Only files of exactly LEN_SCENE_User bytes are accepted. The data is parsed into core
        /// data from offset 0. When connected it is also sent to the device, whose
        /// CMD_LoadFile_ToDevice reply refreshes the page; offline the page is refreshed directly.
        /// </summary>
        private void userLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            openDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            openDlg.Filter = "FactoryPresets File|*.csuser";
            openDlg.CheckFileExists = true;
            if (openDlg.ShowDialog() == true)
            {
                string strpath = openDlg.FileName;
                int flens = (int)IOBinaryOperation.fileLength(strpath);
                if (flens == FinalConst.LEN_SCENE_User)
                {
                    byte[] userData = CommLibrary.IOBinaryOperation.readBinaryFile(strpath, flens);
                    XCoreData.coreData.iReadCurrentScene(userData, 0, false);// Analysis user presets
                   
                    string strser = BitConverter.ToString(userData);
                    Debug.WriteLine("load factory presets: " + strser);
                    if (XCoreData.coreData.isConnected)
                    {
                        CMDSender.sendCMD_LoadFilePreset_ToDevice(userData);
                        XCoreData.coreData.setComnuteCMDStatusFlag(StatusDelay.SDelay_Long);
                        MessageBox.Show("Successful load presets");
                    }
                    else
                    {
                        refreshPage();
                        MessageBox.Show("Successful load presets");
                    }
                }
                else
                {
                    MessageBox.Show("Dismatch the presets,maybe the file has been damaged!");
                }
            }
        }
        #region  check search module view
        /// <summary>
        /// Created lazily by addSchLed. setSearchIndicator uses it directly, so addSchLed must run
        /// first; refreshBtn_Click does this before showing it.
        /// </summary>
        private SearchLed schIndicator;
        public void addSchLed()
        {
            if (schIndicator == null)
            {
                schIndicator = new SearchLed();
                Grid.SetRow(schIndicator, 1);

                searchgrid.Children.Add(schIndicator);
            }
            schIndicator.maxDelaySec = 3;
            schIndicator.Margin = new Thickness(2, 200, 2, 2);
        }
        #endregion

        /// <summary>
        /// isSearching blocks a second search until onScanStop clears it. The method disconnects,
        /// resets the offline counter, tells the factory side status 1, clears devTagList and the
        /// modules, shows the indicator and disables the window; onScanStop re-enables it. The scan
        /// starts only when the scanner loaded correctly.
        /// </summary>
        private void refreshBtn_Click(object sender, RoutedEventArgs e)
        {
            if (isSearching) return;
            isSearching = true;
            setConnectStatus(false);
            XCoreData.coreData.onLineCheckCounter = 0;
            refreshBtn.IsEnabled = false;
            CMDSender.sendMsgWithoutData(FinalConst.FactoryUpdateClass, FinalConst.Facotry_MSG_Transfer, FinalConst.FMSG_NoteConnectStatus, 1);

            if (devTagList == null) devTagList = new List<int>();
            else
            {
                devTagList.Clear();
            }
            stopConnect();
            addSchLed();
            IsEnabled = false;
            setSearchIndicator(true);
            if (devScan.isLoadedFailure == false)
            {
                devScan.startScan();
            }
            else
            {
                // load udp device failure. test mod.
            }
        }
        /// <summary>
        /// Shows and starts or hides and stops the indicator, and moves its top margin between 200
        /// and 0.
        /// </summary>
        public void setSearchIndicator(bool sts)
        {
            if (sts)
            {
                schIndicator.Visibility = Visibility.Visible;
                schIndicator.startSearch();
                Debug.WriteLine("start search led now...");
                schIndicator.Margin = new Thickness(2, 200, 2, 2);
            }
            else
            {
                schIndicator.Visibility = Visibility.Hidden;
                schIndicator.stopSearch();
                Debug.WriteLine("stop search led now...");
                schIndicator.Margin = new Thickness(2, 0, 2, 2);
            }
        }

        /// <summary>
        /// Toggles the indicator by hand using its own flag, independent of isSearching.
        /// </summary>
        private void testPack_Click(object sender, RoutedEventArgs e)
        {
            testIndicatorOn = !testIndicatorOn;
            setSearchIndicator(testIndicatorOn);
        }

        /// <summary>
        /// Set on the UI thread in refreshBtn_Click and cleared on the scanner's thread in
        /// onScanStop.
        /// </summary>
        bool isSearching = false;
        bool testIndicatorOn = false;
        /// <summary>
        /// The stored phase is the opposite of IsSelected as read here: a selected button stores 0,
        /// an unselected one 1. updatePhase, called directly offline or on the device's CMD_Invert
        /// reply, then sets the button from the stored value.
        /// </summary>
        private void Phase_Click(object sender, RoutedEventArgs e)
        {
            CSwitcher btn = sender as CSwitcher;
            byte flag = (byte)(btn.IsSelected ? 0 : 1);
            byte chindex = 0;
            XCoreData.m_chEdit[chindex].chanelPhase = flag;
            if (XCoreData.coreData.isConnected)
            {
                CMDSender.sendCMD_InvertPhase(chindex,flag);
            }
            else
                updatePhase();
        }

        /// <summary>
        /// Any nonzero phase is shown as 180° and selects the button; 0 shows 0°.
        /// </summary>
        public void updatePhase()
        {
            byte phase = XCoreData.m_chEdit[0].chanelPhase;
            string showPhase = (phase > 0) ? "180°" : "0°";

            Phase.IsSelected = phase>0 ;
            Phase.Content = showPhase;
        }

        /// <summary>
        /// The sender's Tag must hold a culture name; the status text is refreshed because it is
        /// set in code and does not follow the culture change.
        /// </summary>
        private void Language_Click(object sender, RoutedEventArgs e)
        {
            string lang = ((FrameworkElement)sender).Tag.ToString();
            LocalizationManager.UICulture = new CultureInfo(lang);
            updateConStatus(XCoreData.coreData.isConnected);
        }

        /// <summary>
        /// Ends the whole process when the window closes, including timers and client threads that
        /// are still running.
        /// </summary>
        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// After confirmation, a connected device gets a flat EQ for channel 0 and a reset command,
        /// and ReceiveReset is set so the reset reply shows the success dialog. Offline, only
        /// channel 0's EQ is flattened locally and redrawn.
        /// </summary>
        private void ResetDefault_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(WPFLocalization.LocalizationManager.ResourceManager.GetString("MSGResetDefaultSetting"), "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                if (XCoreData.coreData.isConnected)
                {
                    CMDSender.sendCMD_EQFlat(0);
                    CMDSender.sendCMD_resetDefault();
                    XCoreData.ReceiveReset = true;
                }
                else
                {
                    XCoreData.coreData.setUser_EQFlat(0);
                    updateAllEQ_GUI_fromCoreData();
                    myfft.drawEQ();
                }
            }
        }
    }

}
