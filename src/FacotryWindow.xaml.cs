/*
 * Runs a two-channel factory settings window (channel index 1 is left, 2 is right) that edits EQ
 * bands, the band 8 and 9 pass filters, limiter dynamics, gain, delay, phase and mute, all held in
 * the shared XCoreData.m_chEdit array. A user edit follows one path: the handler writes the new
 * value into core data, then sends a device command when connected, or redraws the controls and
 * curves from core data when not. Device replies arrive as window messages through a static
 * MessageReceiver, and WindowMsg_recevierWndProc copies the affected core data back into the
 * controls. refreshPage rebuilds the whole page from core data. The constructor attaches that
 * message handler and MetroWindow_Closed detaches it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace TELTENO {
	/// <summary>
	/// Interaction logic for FacotryWindow.xaml
	/// </summary>
	public partial class FacotryWindow : MahApps.Metro.Controls.MetroWindow {
	   /// <summary>
	   /// Draws the response curves onto the factoryFFT control. drawEQ redraws all bands;
	   /// drawOneEQ takes a channel and then a band index.
	   /// </summary>
	   private CDrawerFFT fmyfft;
	   /// <summary>
	   /// Backing field for parentwindow. Window_Closing calls drawEq on it, so whoever opens this
	   /// window must set it before the window closes.
	   /// </summary>
	   private MainWindow _mainwindow;
	   public MainWindow parentwindow { get { return _mainwindow; } set { _mainwindow = value; } }
	   /// <summary>
	   /// InitializeComponent must run first because every named control below is null until it
	   /// does. The band 8 and 9 filter combos get their items and index 0 before
	   /// initalEventAndProperty attaches eqcombox_SelectionChanged, so this first selection writes
	   /// nothing to core data and sends nothing.
	   /// </summary>
	   public FacotryWindow ( ) {

		    InitializeComponent ( );

		   // Bands 8 and 9 are the two crossover filter slots. Band 8 maps to HLPF type 1, marked
		   // as high pass in eqcombox_SelectionChanged, and band 9 maps to type 0. Both combos
		   // list FinalConst.strHL_FILTER.
		   this.cbxeqType8.ItemsSource = FinalConst.strHL_FILTER;
		   this.cbxeqType8.setSelectindex ( 0 );
		   this.cbxeqType9.ItemsSource = FinalConst.strHL_FILTER;
		   this.cbxeqType9.setSelectindex ( 0 );

		   this.rcbxeqType8.ItemsSource = FinalConst.strHL_FILTER;
		   this.rcbxeqType8.setSelectindex ( 0 );
		   this.rcbxeqType9.ItemsSource = FinalConst.strHL_FILTER;
		   this.rcbxeqType9.setSelectindex ( 0 );
		   // Built with the control's band count, CEQ_MAX, which UpdateWhole_EQ also uses as its
		   // per-channel band range.
		   fmyfft = new CDrawerFFT ( Lib.Controls.FFTConstaint.CEQ_MAX, factoryFFT );

		   initalEventAndProperty ( );

		   cxhProperty ( );

		   chxOtherDelay ( );

		   // The receiver is static, so this handler stays attached until MetroWindow_Closed
		   // removes it.
		   WindowMsg_recevier.WndProc += new EventHandler<CommLibrary.MessageEventArgs> ( WindowMsg_recevierWndProc );



	   }

	   private void WindowMsg_recevierWndProc ( object sender, CommLibrary.MessageEventArgs e ) {
		   // Facotry_MSG_Transfer carries a COPYDATASTRUCT. preWph selects the action and preWpl carries
		   // the channel index, which the mute, limiter, phase, gain and delay cases use.
		   if (e.Message == FinalConst.Facotry_MSG_Transfer) {

			   // Copies the COPYDATASTRUCT out of unmanaged memory at lParam. The pointer is only
			   // meaningful while this message is being handled.
			   CommLibrary.COPYDATASTRUCT cds = (CommLibrary.COPYDATASTRUCT)Marshal.PtrToStructure ( e.lParam, typeof ( CommLibrary.COPYDATASTRUCT ) );
			   int index = cds.preWpl;
			   System.Diagnostics.Debug.WriteLine ( cds.preWph );
			   switch (cds.preWph) {

				   // A preset load from file has completed. The page is rebuilt from core data and
				   // the user is told. When connected, a limiter command with argument 1 follows.
				   case FinalConst.FMSG_LoadFinish: {
						   this.refreshPage ( );
						   System.Diagnostics.Debug.WriteLine ( "loading finish now........................." );
						   MessageBox.Show ( "Successful load finish from local preset file!" );
						   if (XCoreData.coreData.isConnected) {
							   CMDSender.sendCMD_Limiter ( 1 );
						   }
					   }
					   break;
				   case FinalConst.FMSG_EQ:{

						   // For EQ messages the payload overrides preWpl. Byte 0 is the band and
						   // byte 1 the channel, so a payload of {3, 2} updates band 3 of the
						   // right channel.
						   byte[] btarray = cds.getBitAry ();
						   int eindex = btarray[0];
						   index = btarray[1];
						   System.Diagnostics.Debug.WriteLine ( "EQ receive eqindex {0} chindex {1} " , eindex ,index);
						   updateEQ_GUI_fromCoreData ( eindex, index );
						   // Arguments go channel first, then band, the reverse of
						   // updateEQ_GUI_fromCoreData's order on the line above.
						   fmyfft.drawOneEQ ( index, eindex );
					   }
					   break;
				   case FinalConst.FMSG_HLPF:{

						   byte[] btarray = cds.getBitAry ();
						   int eindex = btarray[0];
						   index = btarray[1];
						   System.Diagnostics.Debug.WriteLine ( "EQ receive eqindex {0} chindex {1} " , eindex ,index);
						   updateEQ_GUI_fromCoreData ( eindex, index);
						   // Unlike FMSG_EQ, this case redraws every curve rather than only the
						   // changed band.
						   fmyfft.drawEQ ();

					   }
					   break;
				   // Same refresh as FMSG_LoadFinish, without the message box. Window_Loaded asks
				   // for a recall when connected, and a recall that completes rebuilds the page
				   // through this case.
				   case FinalConst.FMSG_RecallFinish: {
						   this.refreshPage ( );
						   System.Diagnostics.Debug.WriteLine ( "recal 2 and update finish  now........................." );
						   if (XCoreData.coreData.isConnected) {
							   CMDSender.sendCMD_Limiter ( 1 );
						   }
					   }
					   break;
				   case FinalConst.FMSG_ChanelMute: {
						   this.updateMute ( index );
					   }
					   break;
				   case FinalConst.FMSG_Compressor: {
						   this.updateCompressor ( index );
					   }
					   break;
				   case FinalConst.FMSG_ChanelPhase: {
						   this.updatePhase ( index );
					   }
					   break;
				   // After the spinner and its dB text change, the master gain offsets of the
				   // curve control are recomputed and the curves redrawn.
				   case FinalConst.FMSG_ChanelGain: {
						   this.updateChannelGain ( index, true );
						   this.updateMasterGain ( );

					   }
					   break;
				   case FinalConst.FMSG_ChanelDelay: {
						   this.updateChannelDelay ( index, true );

					   }
					   break;

				   // Meter values are read from XCoreData.chanlMeter and are not carried in the
				   // message.
				   case FinalConst.FMSG_ChanelMeter: {
						   this.updateMeters ( );
					   }
					   break;
				   case FinalConst.FMSG_NoteConnectStatus: {
						   System.Diagnostics.Debug.WriteLine ( "recevie mainwindow message note " );
						   // Uses coreData.isConnected, whereas setLedStauts asks the client
						   // object through gCilent().
						   this.conLed.LedStatus = XCoreData.coreData.isConnected ? Lib.Controls.LED_Status.LED_Green : Lib.Controls.LED_Status.LED_Normal;
					   }
					   break;
				   case FinalConst.FMSG_FactoryReset: {
						   System.Diagnostics.Debug.WriteLine ( "factory eq reset return now......" );
						   this.refreshPage ( );
					   }
					   break;

				   // Each limiter LED turns green only when that channel's dynamics are not
				   // bypassed (dyn_bypas == 0) and its LimiterLed entry is positive. LimiterLed[0]
				   // belongs to channel 1 and LimiterLed[1] to channel 2. Otherwise the LED is
				   // Normal.
				   case FinalConst.CMD_LimiterLed: {
						   this.left_led.LedStatus = XCoreData.m_chEdit[1].dynEdit.dyn_bypas == 0 ? XCoreData.LimiterLed[0] > 0 ? Lib.Controls.LED_Status.LED_Green : Lib.Controls.LED_Status.LED_Normal : Lib.Controls.LED_Status.LED_Normal;
						   this.right_led.LedStatus = XCoreData.m_chEdit[2].dynEdit.dyn_bypas == 0 ? XCoreData.LimiterLed[1] > 0 ? Lib.Controls.LED_Status.LED_Green : Lib.Controls.LED_Status.LED_Normal : Lib.Controls.LED_Status.LED_Normal;
					   }
					   break;
			   }
		   }


	   }

	   /// <summary>
	   /// Walks the grid's children through TraverseChildrenControls.GetChildren(sgrid, 1) and
	   /// attaches a handler chosen by exact runtime type. SpinnerControl gets the EQ spin handler,
	   /// CheckBox the bypass handler and TComboBox the filter handler. Because GetType() is
	   /// compared for equality, subclasses of these types get no handler.
	   /// </summary>
	   private void retrieve_setEQProperty ( Grid sgrid ) {
		   Lib.Controls.TraverseChildrenControls mytraver = new Lib.Controls.TraverseChildrenControls ( );

		   foreach (object chx in mytraver.GetChildren ( sgrid, 1 )) {
			   if (chx.GetType ( ) == typeof ( Lib.Controls.SpinnerControl )) {

				   Lib.Controls.SpinnerControl spin = (Lib.Controls.SpinnerControl)chx;
				   spin.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onEQSpinChangeHandle );



			   }

			   if (chx.GetType ( ) == typeof ( CheckBox )) {
				   CheckBox cbx = (CheckBox)chx;
				   cbx.Click += new RoutedEventHandler ( this.checkBypas_Click );

			   }

			   if (chx.GetType ( ) == typeof ( Lib.Controls.TComboBox )) {
				   Lib.Controls.TComboBox cb = (Lib.Controls.TComboBox)chx;
				   cb.SelectionChanging += new Lib.Controls.SelectionChangingEventHandler ( this.eqcombox_SelectionChanged );
			   }

		   }
	   }

	   /// <summary>
	   /// Wires both channels' EQ grids and their band 8 and 9 frequency spinners and filter
	   /// combos, then routes the curve control's mouse events. Calling it twice would attach every
	   /// handler twice.
	   /// </summary>
	   private void initalEventAndProperty ( ) {
		   retrieve_setEQProperty ( leftEQGrid );

		   this.spinFreq_8.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onEQSpinChangeHandle );
		   this.spinFreq_9.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onEQSpinChangeHandle );
		   this.cbxeqType8.SelectionChanging += new Lib.Controls.SelectionChangingEventHandler ( this.eqcombox_SelectionChanged );
		   this.cbxeqType9.SelectionChanging += new Lib.Controls.SelectionChangingEventHandler ( this.eqcombox_SelectionChanged );

		   retrieve_setEQProperty ( rightEQGrid );

		   this.rspinFreq_8.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onEQSpinChangeHandle );
		   this.rspinFreq_9.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onEQSpinChangeHandle );
		   this.rcbxeqType8.SelectionChanging += new Lib.Controls.SelectionChangingEventHandler ( this.eqcombox_SelectionChanged );
		   this.rcbxeqType9.SelectionChanging += new Lib.Controls.SelectionChangingEventHandler ( this.eqcombox_SelectionChanged );

		   this.factoryFFT.onFFTMouseDownEvent += OnfactoryMouseDown;
		   this.factoryFFT.onFFTMouseMoveEvent += onfactoryMouseMove;
		   this.factoryFFT.onFFTMouseUpEvent += OnfactoryMouseUp;

	   }



	   /// <summary>
	   /// The channel comes from the combo's Tag: "left" gives 1, and any other value, null
	   /// included, gives 2. The band comes from the last character of the control's name, so
	   /// "rcbxeqType9" is band 9. Every wired combo name must therefore end in exactly one digit,
	   /// or int.Parse throws.
	   /// </summary>
	   private void eqcombox_SelectionChanged ( object sender, Lib.Controls.SelectionChangingEventArgs e ) {
		   Lib.Controls.TComboBox cbx = sender as Lib.Controls.TComboBox;
		   String chindextag = cbx.Tag as String;
		   int chindex = 1;
		   if (String.Compare ( chindextag, "left" ) == 0) {
			   chindex = 1;
		   } else {
			   chindex = 2;
		   }


		   String btnindex = cbx.Name.Substring ( cbx.Name.Length - 1, 1 );


		   int eindex = int.Parse ( btnindex );
		   int indxsele = cbx.SelectedIndex;
		   // Core data is updated before any send or redraw, because both read the band from
		   // XCoreData.
		   XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex = (byte)indxsele;
		   System.Diagnostics.Debug.WriteLine ( "combobox select index is : {0}   e qindex is : {1}  chindex is : {2}" , indxsele , eindex , chindex );

		   // The outer test asks the client object and the inner test asks coreData. A send
		   // happens only when both report connected. When the client is connected but coreData is
		   // not, the curves are not redrawn either.
		   if (XCoreData.gCilent ( ).isConnected ( )) {
			   // Bands 0 to 7 are sent as ordinary EQ commands. Bands 8 and 9 go out as one HLPF
			   // command per channel, with the type byte picking the filter.
			   if (eindex < 8) {

				   if (XCoreData.coreData.isConnected) XCoreData.sendCMD_EQ ( chindex, eindex );
				  

			   } else {
				   byte btype = (byte)(eindex == 8 ? 1 : 0); //8--high pass
				   if (XCoreData.coreData.isConnected) XCoreData.sendCMD_HLPF ( chindex, btype );
				   

			   }
		   } else {
			   fmyfft.drawEQ ( );
		   }
	   }

	   /// <summary>
	   /// Uses the same Tag and name rules as the filter combo, so "rckbypas3" is band 3 of channel
	   /// 2. A null IsChecked (indeterminate state) changes nothing.
	   /// </summary>
	   private void checkBypas_Click ( object sender, RoutedEventArgs e ) {
		   CheckBox cdx = sender as CheckBox;
		   int chindex = 1;
		   String chindextag = cdx.Tag as string;
		   if (String.Compare ( chindextag, "left" ) == 0) {
			   chindex = 1;

		   } else {
			   chindex = 2;
		   }
		   String btnindex = cdx.Name.Substring ( cdx.Name.Length - 1, 1 );

		   int eindex = int.Parse ( btnindex );
		   if (cdx.IsChecked.HasValue) {
			   byte cvalue = (byte)(cdx.IsChecked.Value ? 1 : 0);

			   XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass = cvalue;

			   if (XCoreData.coreData.isConnected) {
				   XCoreData.sendCMD_EQ ( chindex, eindex );
			   } else {
				   fmyfft.drawEQ ( );
			   }

			   System.Diagnostics.Debug.WriteLine ( "checkbox value now is :{0} cbx name :{1}" , cdx.IsChecked , btnindex );
		   }
	   }

	   /// <summary>
	   /// Here the band index comes from the spinner's itg argument, not from its name. The channel
	   /// comes from its Tag, as in the other EQ handlers. An etype other than frequency, gain or Q
	   /// leaves core data untouched but still triggers a send or redraw.
	   /// </summary>
	   private void onEQSpinChangeHandle ( object sender, int cvalue, EQFragType etype, int itg, EventArgs e ) {
		   Lib.Controls.SpinnerControl spc = sender as Lib.Controls.SpinnerControl;
		   String spname = (String)spc.Tag;
		   int chindex = 1;
		   if (String.Compare ( spname, "left" ) == 0) {
			   chindex = 1;
		   } else {
			   chindex = 2;
		   }
		   int eindex = itg;

		   switch (etype) {
			   case EQFragType.EQ_Freq: {
					   XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex = cvalue;
				   }
				   break;
			   case EQFragType.EQ_Gain: {
					   // Gain and Q indices are stored as bytes, so values above 255 wrap. The
					   // frequency index is kept as a full int.
					   XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_gainindex = (byte)cvalue;
				   }
				   break;
			   case EQFragType.EQ_QV: {
					   XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex = (byte)cvalue;
				   }
				   break;
		   }
		   System.Diagnostics.Debug.WriteLine ( "spin change name is : " + spname + "   {0}  tag  " , itg );
		   if (XCoreData.coreData.isConnected) {
			   if (eindex < 8) {
				   XCoreData.sendCMD_EQ ( chindex, eindex );

			   } else {
				   byte btype = (byte)(eindex == 8 ? 1 : 0);
				   XCoreData.sendCMD_HLPF ( chindex, btype );


			   }
		   } else {
			   fmyfft.drawEQ ( );
		   }



	   }

	   /// <summary>
	   /// Shows the stored frequency and filter type of one crossover slot. hplpType 1 selects band
	   /// 8 and hplpType 0 selects band 9, with an "r" prefix on the control names for channel 2.
	   /// For any other hplpType the names stay empty.
	   /// </summary>
	   public void updateHLXover ( int chindex, int hplpType ) {
		   if (chindex < 1 || chindex > 2)
			   return;

		   string spintag = "";
		   string cbxTag = "";
		   if (hplpType == 1) {

			   spintag = "spinFreq_8";
			   if (chindex == 2)
				   spintag = "rspinFreq_8";
			   cbxTag = "cbxeqType8";
			   if (chindex == 2)
				   cbxTag = "rcbxeqType8";
		   } else if (hplpType == 0) {
			   spintag = "spinFreq_9";
			   if (chindex == 2)
				   spintag = "rspinFreq_9";
			   cbxTag = "cbxeqType9";
			   if (chindex == 2)
				   cbxTag = "rcbxeqType9";

		   }
		   // Controls are looked up by name at run time, so renaming one in XAML silently stops
		   // this update. The null checks skip any name that is not found.
		   Lib.Controls.SpinnerControl freqspin = (Lib.Controls.SpinnerControl)this.FindName ( spintag );
		   int eindex = 8;
		   if (hplpType == 1) {
			   eindex = 8;
		   } else if (hplpType == 0) {
			   eindex = 9;
		   }

		   if (freqspin != null) {
			   freqspin.Value = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex;
		   }


		   Lib.Controls.TComboBox cbfilter = (Lib.Controls.TComboBox)this.FindName ( cbxTag );
		   if (cbfilter != null) {
			   int index = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex;
			   cbfilter.setSelectindex ( index );
		   }
	   }

	   /// <summary>
	   /// Copies every band of both channels from core data into the controls. It does not redraw
	   /// the curves; refreshPage does that afterwards.
	   /// </summary>
	   public void UpdateWhole_EQ ( ) {
		   for (int chindex = 1; chindex < 3; chindex++) {
			   for (int i = 0; i < Lib.Controls.FFTConstaint.CEQ_MAX; i++)
				   updateEQ_GUI_fromCoreData ( i, chindex );
		   }

	   }

	   /// <summary>
	   /// Attaches the dynamics spinners. The unprefixed or _0 spinners belong to channel 1 and the
	   /// r-prefixed or _1 ones to channel 2, matching the itg + 1 channel rule in
	   /// dynSpinValueClickChange.
	   /// </summary>
	   public void cxhProperty ( ) {
		   this.spinThresold.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( dynSpinValueClickChange );
		   this.rspinThresold.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( dynSpinValueClickChange );
		   this.spin_Ratio_0.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( dynSpinValueClickChange );
		   this.spin_Ratio_1.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( dynSpinValueClickChange );
		   this.spinAttack_0.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( dynSpinValueClickChange );
		   this.spinAttack_1.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( dynSpinValueClickChange );
		   this.spinRelease_0.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( dynSpinValueClickChange );
		   this.spinRelease_1.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( dynSpinValueClickChange );

	   }
	   /// <summary>
	   /// The channel is itg + 1, so itg 0 is channel 1. The Tag string picks the field, and an
	   /// unknown tag changes nothing but still triggers a send or redisplay. Release is stored as
	   /// an int, while threshold, ratio and attack are truncated to bytes.
	   /// </summary>
	   private void dynSpinValueClickChange ( object sender, int cvalue, EQFragType etype, int itg, EventArgs e ) {
		   Lib.Controls.SpinnerControl spcobj = sender as Lib.Controls.SpinnerControl;
		   int chindex = itg + 1;
		   System.Diagnostics.Debug.WriteLine ( "chindex is : {0}  new value is : {1}  tag is  {2}" , chindex , cvalue , spcobj.Tag );
		   switch (spcobj.Tag as string) {

			   case "thresold":
				   XCoreData.m_chEdit[chindex].dynEdit.dyn_threshold = (byte)cvalue;
				   System.Diagnostics.Debug.WriteLine ( "threshold....click..........." );
				   break;

			   case "ratio":
				   XCoreData.m_chEdit[chindex].dynEdit.dyn_ratio = (byte)cvalue;
				   System.Diagnostics.Debug.WriteLine ( "ratio new value is :  {0}" , cvalue );
				   break;
			   case "attack":

				   XCoreData.m_chEdit[chindex].dynEdit.dyn_attack = (byte)cvalue;
				   System.Diagnostics.Debug.WriteLine ( "atack....click..........." );
				   break;
			   case "release":
				   XCoreData.m_chEdit[chindex].dynEdit.dyn_release = cvalue;
				   System.Diagnostics.Debug.WriteLine ( "release....click..........." );
				   break;

		   }
		   // When not connected, only this channel's dynamics controls and texts are refreshed.
		   // The curve is not redrawn.
		   if (XCoreData.coreData.isConnected) {

			   XCoreData.sendCMD_Limit ( chindex );
		   } else {
			   updateCompressor ( chindex );
		   }

	   }

	   //update sinlge one EQ
	   public void updateEQ_GUI_fromCoreData ( int eindex, int chindex ) {
		   if (chindex < 1 || chindex > 2)
			   return;
		   //update bypas

		   string name = String.Format ( "ckbypas{0}" , eindex );
		   if (chindex == 2)
			   name = String.Format ( "rckbypas{0}" , eindex );
		   CheckBox bypasscbx = (CheckBox)this.FindName ( name );
		   if (bypasscbx != null)
			   bypasscbx.IsChecked = (XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_byPass > 0);
		   //update filter
		   name = String.Format ( "cbxeqType{0}" , eindex );
		   if (chindex == 2)
			   name = String.Format ( "rcbxeqType{0}" , eindex );
		   Lib.Controls.TComboBox cbfilter = (Lib.Controls.TComboBox)this.FindName ( name );
		   if (cbfilter != null) {
			   int index = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_Filterindex;
			   cbfilter.setSelectindex ( index );
		   }
		   //update qvalue
		   name = String.Format ( "spinQ_{0}" , eindex );
		   if (chindex == 2)
			   name = String.Format ( "rspinQ_{0}" , eindex );

		   Lib.Controls.SpinnerControl qvalueSpinc = (Lib.Controls.SpinnerControl)this.FindName ( name );
		   if (qvalueSpinc != null) {
			   qvalueSpinc.Value = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_qfactorindex;
		   }
		   //update gainvalue
		   name = String.Format ( "spinGain_{0}" , eindex );
		   if (chindex == 2)
			   name = String.Format ( "rspinGain_{0}" , eindex );

		   Lib.Controls.SpinnerControl gainspin = (Lib.Controls.SpinnerControl)this.FindName ( name );
		   if (gainspin != null)
			   gainspin.Value = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_gainindex;
		   //update freqindex
		   name = String.Format ( "spinFreq_{0}" , eindex );
		   if (chindex == 2)
			   name = String.Format ( "rspinFreq_{0}" , eindex );

		   Lib.Controls.SpinnerControl frespin = (Lib.Controls.SpinnerControl)this.FindName ( name );
		   if (frespin != null)
			   frespin.Value = XCoreData.m_chEdit[chindex].ma_eqEdit[eindex].eq_freqindex;

		   return;
	   }

	   #region ,EQ  fft drawmouse events





	   protected void OnfactoryMouseUp ( Point epx, System.Windows.Input.MouseButtonEventArgs e ) {



	   }

	   protected void OnfactoryMouseDown ( Point epx, System.Windows.Input.MouseButtonEventArgs e ) {



	   }

	   /// <summary>
	   /// The channel is the active curve's enum value plus one, so the curve picked with
	   /// LPFCureveBtn or HPFCureveBtn decides which channel a drag edits. A negative pkindex means
	   /// no band is being dragged, and a bypassed whole EQ ignores the drag.
	   /// </summary>
	   public void onfactoryMouseMove ( int freqindex, int gaindex, int qindex, int pkindex,
		   System.Windows.Input.MouseEventArgs e ) {
		   int chindex = (int)(factoryFFT.activeLine) + 1;
		   if (XCoreData.coreData.isWholeEQBypass ( chindex ))
			   return;


		   if (pkindex >= 0 && XCoreData.coreData != null) {
			   System.Diagnostics.Debug.WriteLine ( "pkindex is :  {0}  chindex {1}" , pkindex , chindex );
			   // A freqindex of -101 together with a qindex other than -100 updates only Q. Every
			   // other combination updates frequency and gain.
			   if (freqindex == -101 && qindex != -100) {
				   XCoreData.m_chEdit[chindex].ma_eqEdit[pkindex].eq_qfactorindex = (byte)qindex;

			   } else {
				   XCoreData.m_chEdit[chindex].ma_eqEdit[pkindex].eq_freqindex = freqindex;
				   XCoreData.m_chEdit[chindex].ma_eqEdit[pkindex].eq_gainindex = (byte)gaindex;
			   }

			   // When connected, a command goes out only while isReady is true, and isReady is
			   // then cleared. Moves made before something sets isReady again still change core
			   // data but send nothing.
			   if (XCoreData.coreData.isConnected) {
				   if (pkindex < 8) {
					   if (XCoreData.coreData.isReady) {
						   XCoreData.sendCMD_EQ ( chindex, pkindex );
						   XCoreData.coreData.isReady = false;
					   }

				   } else {
					   if (XCoreData.coreData.isReady) {
						   byte btype = (byte)(pkindex == 8 ? 1 : 0);
						   XCoreData.sendCMD_HLPF ( chindex, btype );
						   XCoreData.coreData.isReady = false;
					   }
				   }
			   } else {
				   // Offline, only the dragged band's curve is redrawn, and its spinners and combo
				   // are updated to match.
				   fmyfft.drawOneEQ ( chindex, pkindex );
				   updateEQ_GUI_fromCoreData ( pkindex, chindex );
			   }
		   }


	   }

	   #endregion

	   /// <summary>
	   /// When connected, a recall with argument 1 is requested, and the page refreshes when
	   /// FMSG_RecallFinish comes back. When offline, the page is rebuilt at once from core data.
	   /// </summary>
	   private void Window_Loaded ( object sender, RoutedEventArgs e ) {
		   if (XCoreData.coreData.isConnected) {
			   CMDSender.sendCMD_Recall ( 1 );
		   } else {
			   this.refreshPage ( );
		   }


	   }
	   public void setLedStauts ( ) {

		   bool csts = XCoreData.gCilent ( ).isConnected ( );
		   System.Diagnostics.Debug.WriteLine ( "led status receive...........{0}" , csts );
		   if (csts) {
			   this.conLed.LedStatus = Lib.Controls.LED_Status.LED_Green;
		   } else {
			   this.conLed.LedStatus = Lib.Controls.LED_Status.LED_Normal;
		   }

	   }
	   /// <summary>
	   /// Order matters: controls are filled from core data first, then the EQ curves are drawn,
	   /// and updateMasterGain finally applies both channels' gain offsets and calls Redraw.
	   /// </summary>
	   public void refreshPage ( ) {
		   this.setLedStauts ( );

		   this.UpdateWhole_EQ ( );
		   this.updateWhole_other ( );

		   this.fmyfft.drawEQ ( );
		   this.updateMasterGain ( );
	   }

	   /// <summary>
	   /// Refreshes mute, gain, delay, phase and dynamics for channels 1 and 2, and passes true so
	   /// the spinners' values are set along with their texts.
	   /// </summary>
	   public void updateWhole_other ( ) {

		   int chindex = 1;


		   for (chindex = 1; chindex < 3; chindex++) {
			   this.updateMute ( chindex );
			   this.updateChannelGain ( chindex, true );
			   this.updateChannelDelay ( chindex, true );
			   this.updatePhase ( chindex );
			   this.updateCompressor ( chindex );


		   }



	   }

	   private void updateLeft_RightMeter ( int meter1, int meter2 ) {
		   this.leftMeter.posvalue = meter1;
		   this.rightMeter.posvalue = meter2;



	   }

	   /// <summary>
	   /// chanlMeter[0] feeds the left meter and chanlMeter[1] the right.
	   /// </summary>
	   private void updateMeters ( ) {
		   System.Diagnostics.Debug.WriteLine ( "meter recieve  {0},  {1}" , XCoreData.chanlMeter[0] , XCoreData.chanlMeter[1] );

		   this.updateLeft_RightMeter ( XCoreData.chanlMeter[0], XCoreData.chanlMeter[1] );
	   }

	   /// <summary>
	   /// LPFCureveBtn and HPFCureveBtn act as a pair: selecting one deselects the other. LineI and
	   /// LineII decide which channel onfactoryMouseMove edits.
	   /// </summary>
	   private void LPFCureveBtn_Click ( object sender, RoutedEventArgs e ) {
		   Lib.Controls.CSwitcher obj = (Lib.Controls.CSwitcher)sender;
		   obj.IsSelected = true;
		   this.HPFCureveBtn.IsSelected = false;
		   this.factoryFFT.activeLine = Lib.Controls.FFT_LineType.LineI;
	   }

	   private void HPFCureveBtn_Click ( object sender, RoutedEventArgs e ) {

		   Lib.Controls.CSwitcher obj = (Lib.Controls.CSwitcher)sender;
		   obj.IsSelected = true;
		   this.LPFCureveBtn.IsSelected = false;
		   this.factoryFFT.activeLine = Lib.Controls.FFT_LineType.LineII;

	   }

	   /// <summary>
	   /// The new phase is 0 when the switcher reports selected and 1 otherwise. This switcher
	   /// always acts on channel 2, and HPFPhase on channel 1.
	   /// </summary>
	   private void LPFPhase_Click ( object sender, RoutedEventArgs e ) {
		   Lib.Controls.CSwitcher obj = (Lib.Controls.CSwitcher)sender;
		   byte value = (byte)(obj.IsSelected ? 0 : 1);
		   byte chindex = 2;
		   XCoreData.m_chEdit[chindex].chanelPhase = value;
		   if (XCoreData.coreData.isConnected) {
			   CMDSender.sendCMD_InvertPhase ( chindex, value );
		   } else {
			   this.updatePhase ( chindex );
		   }
	   }
	   /// <summary>
	   /// A stored value above 0 shows as selected with the text "180°", and 0 shows "0°". Channels
	   /// outside 1 to 2 are ignored.
	   /// </summary>
	   public void updatePhase ( int chindex ) {
		   if (chindex >= 1 && chindex <= 2) {
			   byte value = XCoreData.m_chEdit[chindex].chanelPhase;
			   string vTxt = value > 0 ? "180°" : "0°";
			   if (chindex == 1) {

				   this.HPFPhase.IsSelected = (value > 0 ? true : false);
				   this.HPFPhase.Content = vTxt;
			   } else if (chindex == 2) {

				   this.LPFPhase.IsSelected = (value > 0 ? true : false);
				   this.LPFPhase.Content = vTxt;
			   }
		   }
	   }


	   private void HPFPhase_Click ( object sender, RoutedEventArgs e ) {
		   Lib.Controls.CSwitcher obj = (Lib.Controls.CSwitcher)sender;
		   byte value = (byte)(obj.IsSelected ? 0 : 1);
		   byte chindex = 1;
		   XCoreData.m_chEdit[chindex].chanelPhase = value;
		   if (XCoreData.coreData.isConnected) {
			   CMDSender.sendCMD_InvertPhase ( chindex, value );
		   } else {
			   this.updatePhase ( chindex );
		   }
	   }

	   /// <summary>
	   /// Stores a bypass of 1 when the switcher was not selected and 0 when it was, for channel 1.
	   /// It then sends the whole limiter block or refreshes the dynamics controls.
	   /// </summary>
	   private void hpfDyn_bypasBtn_Click ( object sender, RoutedEventArgs e ) {

		   Lib.Controls.CSwitcher obj = (Lib.Controls.CSwitcher)sender;

		   byte value = (byte)(obj.IsSelected ? 0 : 1);
		   int chindex = 1;
		   XCoreData.m_chEdit[chindex].dynEdit.dyn_bypas = value;
		   if (XCoreData.coreData.isConnected) {
			   XCoreData.sendCMD_Limit ( chindex );
		   } else {
			   this.updateCompressor ( chindex );
		   }

	   }

	   private void lpfDyn_bypasBtn_Click ( object sender, RoutedEventArgs e ) {

		   Lib.Controls.CSwitcher obj = (Lib.Controls.CSwitcher)sender;

		   int chindex = 2;
		   byte value = (byte)(obj.IsSelected ? 0 : 1);
		   XCoreData.m_chEdit[chindex].dynEdit.dyn_bypas = value;
		   if (XCoreData.coreData.isConnected) {
			   XCoreData.sendCMD_Limit ( chindex );
		   } else {
			   this.updateCompressor ( chindex );
		   }
	   }

	   /// <summary>
	   /// While bypassed, the channel 1 dynamics spinners are disabled and the LED is forced to
	   /// Normal. Leaving bypass keeps the LED as it is until the next limiter LED message.
	   /// </summary>
	   public void updateLeft_regionDYN_byass ( bool sts ) {
		   this.spinThresold.IsEnabled = !sts;
		   this.spinAttack_0.IsEnabled = !sts;
		   this.spinRelease_0.IsEnabled = !sts;
		   this.spin_Ratio_0.IsEnabled = !sts;


		   if (sts)
			   this.left_led.LedStatus = Lib.Controls.LED_Status.LED_Normal;

	   }

	   public void updateRight_regionDYN_byass ( bool sts ) {

		   this.rspinThresold.IsEnabled = !sts;
		   this.spinAttack_1.IsEnabled = !sts;
		   this.spinRelease_1.IsEnabled = !sts;
		   this.spin_Ratio_1.IsEnabled = !sts;
		   if (sts)
			   this.right_led.LedStatus = Lib.Controls.LED_Status.LED_Normal;
	   }

	   /// <summary>
	   /// Mute follows the same inverted-selection rule as phase: selected gives 0 and not selected
	   /// gives 1.
	   /// </summary>
	   private void leftMuteBtn_Click ( object sender, RoutedEventArgs e ) {

		   Lib.Controls.CSwitcher obj = (Lib.Controls.CSwitcher)sender;
		   byte value = (byte)(obj.IsSelected ? 0 : 1);
		   byte chindex = 1;
		   XCoreData.m_chEdit[chindex].chanelMute = value;
		   if (XCoreData.coreData.isConnected) {
			   CMDSender.sendCMD_Mute ( chindex, value );
		   } else {
			   this.updateMute ( chindex );
		   }

	   }

	   private void RightMuteBtn_Click ( object sender, RoutedEventArgs e ) {
		   Lib.Controls.CSwitcher obj = (Lib.Controls.CSwitcher)sender;
		   byte value = (byte)(obj.IsSelected ? 0 : 1);
		   byte chindex = 2;
		   XCoreData.m_chEdit[chindex].chanelMute = value;
		   if (XCoreData.coreData.isConnected) {
			   CMDSender.sendCMD_Mute ( chindex, value );
		   } else {
			   this.updateMute ( chindex );
		   }
	   }

	   public void updateMute ( int chindex ) {
		   if (chindex >= 1 && chindex <= 2) {
			   byte value = XCoreData.m_chEdit[chindex].chanelMute;
			   if (chindex == 1) {
				   this.leftMuteBtn.IsSelected = value > 0;
			   } else if (chindex == 2) {
				   this.RightMuteBtn.IsSelected = value > 0;
			   }
		   }
	   }

	   protected void updateGain ( int mgain ) {
		   double mgainvalue = mgain * 0.5 - 60;
		   string gainstr = String.Format ( "{0}dB" , mgainvalue );
	   }

	   /// <summary>
	   /// Each gain step is 0.5 dB from -60 dB, so 120 shows "0dB", 0 shows "-60dB" and 255 shows
	   /// "67.5dB". Pass false when the spinner itself caused the change, so that only its text is
	   /// rewritten.
	   /// </summary>
	   public void updateChannelGain ( int chindex,bool iUpdateSpin ) {

		   byte gain = XCoreData.m_chEdit[chindex].chanelGain;
		   System.Diagnostics.Debug.WriteLine ( "xxxxxxxxxxxxxxxx   channgel gain is : {0}  chindex is : {1}" , gain , chindex );
		   double gainvalue = gain * 0.5 - 60;  //0.5 db step
		   string gainstr = String.Format ( "{0}dB" , gainvalue );
		   if (chindex == 1) {
			   this.chGainSpin.valueTxt = gainstr;
			   if (iUpdateSpin) this.chGainSpin.Value = gain;
		   } else if (chindex == 2) {
			   this.rchGainSpin.valueTxt = gainstr;
			   if (iUpdateSpin) this.rchGainSpin.Value = gain;
			   System.Diagnostics.Debug.WriteLine ( "after invoke updateChannelGain :gain {0} spinvalue: {1}" , gain , rchGainSpin.Value );
		   }


	   }

	   /// <summary>
	   /// Converts both channels' gains with the same 0.5 dB per step rule and hands them to the
	   /// curve control before redrawing it.
	   /// </summary>
	   private void updateMasterGain ( ) {
		   int chindex_I = 1;
		   int chindex_II = 2;
		   byte gain = XCoreData.m_chEdit[chindex_I].chanelGain;
		   double gainvalue = gain * 0.5 - 60;    //0.5 db
		   this.factoryFFT.masterGainI = gainvalue;
		   gain = XCoreData.m_chEdit[chindex_II].chanelGain;
		   gainvalue = gain * 0.5 - 60;    //0.5 db  step value
		   this.factoryFFT.masterGainII = gainvalue;
		   this.factoryFFT.Redraw ( );
	   }

	   private void chxOtherDelay ( ) {
		   this.chGainSpin.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onOtherSpinChangeHandle );
		   this.chDelaySpin.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onOtherSpinChangeHandle );
		   this.rchGainSpin.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onOtherSpinChangeHandle );
		   this.rchDelaySpin.onSpinValueClickChangeEvent += new Lib.Controls.SpinnerControl.spinValueClickChange ( this.onOtherSpinChangeHandle );


	   }

	   /// <summary>
	   /// The channel is itg + 1, and the spinner value is truncated to a byte before storing. For
	   /// gain, core data keeps cvalue while the device is sent cvalue + 1 as a byte. A spinner at
	   /// 120 stores 120 and sends 121, and 255 would send 0.
	   /// </summary>
	   private void onOtherSpinChangeHandle ( object sender, int cvalue, EQFragType etype, int itg, EventArgs e ) {
		   Lib.Controls.SpinnerControl scp = sender as Lib.Controls.SpinnerControl;
		   byte chindex = (byte)(itg + 1);
		   byte spvalue = (byte)cvalue;

		   switch (scp.Tag as string) {

			   case "chGain": {
					   XCoreData.m_chEdit[chindex].chanelGain = spvalue;

					   if (XCoreData.coreData.isConnected) {
						   CMDSender.sendCMD_Gain ( chindex, (byte)(cvalue + 1) );

					   } else {

						   this.updateChannelGain ( chindex ,false);
						   this.updateMasterGain ( );

					   }


				   }
				   break;

			   // The delay step value is stored and sent unchanged. updateChannelDelay converts it
			   // to milliseconds only for display.
			   case "chDelay": {
					   XCoreData.m_chEdit[chindex].channelDelay = spvalue;
					   System.Diagnostics.Debug.WriteLine ( "spin delay value is :  {0}..............." , spvalue );
					   if (XCoreData.coreData.isConnected) {
						   CMDSender.sendCMD_fDelay ( chindex, spvalue );
					   } else {
						   this.updateChannelDelay ( chindex ,false);
					   }


				   }
				   break;
		   }
	   }

	   /// <summary>
	   /// Each delay step is 0.0208 mS, so a value of 48 shows "0.9984mS". Channels other than 1
	   /// and 2 change no control.
	   /// </summary>
	   public void updateChannelDelay ( int chindex, bool iUpdateSpin ) {

		   byte delayvalue = XCoreData.m_chEdit[chindex].channelDelay;
		   string str = String.Format ( "{0}mS" , delayvalue * 0.0208 );
		   if (chindex == 1) {

			   this.chDelaySpin.valueTxt = str;
			   if (iUpdateSpin) this.chDelaySpin.Value = delayvalue;
		   } else if (chindex == 2) {

			   this.rchDelaySpin.valueTxt = str;
			   if (iUpdateSpin) this.rchDelaySpin.Value = delayvalue;

		   }
	   }

	   public void updateWhole_Compressor ( ) {
		   for (int chindex = 1; chindex < 3; chindex++) {
			   this.updateCompressor ( chindex );
		   }

	   }
	   /// <summary>
	   /// The threshold shows as -50 dB plus 0.5 dB per step, so 40 gives "-30dB". The ratio shows
	   /// as 1:(value + 1), so 3 gives "1:4", except that 9 shows "Limiter". Attack and release
	   /// show their raw values in mS. Only channels 1 and 2 have controls here.
	   /// </summary>
	   public void updateCompressor ( int chindex ) {
		   if (chindex < 1 || chindex > 3)
			   return;
		   byte thresholdvalue = XCoreData.m_chEdit[chindex].dynEdit.dyn_threshold;
		   string threstxt = String.Format ( "{0}dB" , -50.0 + (thresholdvalue * 0.5 ));
		   byte ratiovalue = XCoreData.m_chEdit[chindex].dynEdit.dyn_ratio;
		   string ratiotxt = String.Format ( "1:{0}" , ratiovalue + 1 );
		   if (ratiovalue == 9)
			   ratiotxt = "Limiter";
		   byte atkvalue = XCoreData.m_chEdit[chindex].dynEdit.dyn_attack;
		   string atktxt = String.Format ( "{0}mS" , atkvalue );
		   int relvalue = XCoreData.m_chEdit[chindex].dynEdit.dyn_release;
		   string reltxt = String.Format ( "{0}mS" , relvalue );
		   byte bypasvalue = XCoreData.m_chEdit[chindex].dynEdit.dyn_bypas;

		   if (chindex == 1) {
			   //update thresold
			   spinThresold.Value = thresholdvalue;
			   spinThresold.valueTxt = threstxt;
			   System.Diagnostics.Debug.WriteLine ( "chindex is 1  update dyn ,value {0} {1}" , thresholdvalue , threstxt );
			   //update release
			   spinRelease_0.Value = relvalue;
			   spinRelease_0.valueTxt = reltxt;
			   //update attack
			   spinAttack_0.Value = atkvalue;
			   spinAttack_0.valueTxt = atktxt;
			   //update ratio
			   spin_Ratio_0.Value = ratiovalue;
			   spin_Ratio_0.valueTxt = ratiotxt;
			   //update bypas
			   hpfDyn_bypasBtn.IsSelected = bypasvalue > 0;
			   updateLeft_regionDYN_byass ( bypasvalue > 0 );
		   } else if (chindex == 2) {
			   //update thresold
			   rspinThresold.Value = thresholdvalue;
			   rspinThresold.valueTxt = threstxt;
			   //update release
			   spinRelease_1.Value = relvalue;
			   spinRelease_1.valueTxt = reltxt;
			   //update attack
			   spinAttack_1.Value = atkvalue;
			   spinAttack_1.valueTxt = atktxt;
			   //update ratio
			   spin_Ratio_1.Value = ratiovalue;
			   spin_Ratio_1.valueTxt = ratiotxt;
			   //update bypas
			   lpfDyn_bypasBtn.IsSelected = bypasvalue > 0;
			   updateRight_regionDYN_byass ( bypasvalue > 0 );
		   }
	   }

	   /// <summary>
	   /// Both dialogs are static and shared by every window instance. Each click resets their
	   /// initial directory and filter before showing them.
	   /// </summary>
	   static Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog ( );
	   static Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog ( );
	   private void saveFactoryBtn_Click ( object sender, RoutedEventArgs e ) {
		   saveDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
		   saveDlg.Filter = "FactoryPresets File|*.csft";
		   saveDlg.OverwritePrompt = true;
		   if (saveDlg.ShowDialog ( ) == true) {
			   String savepath = saveDlg.FileName;
			   string errorinfo = "";

			   // The bytes come from getFactoryPresetsData. The user sees a message whether the
			   // write succeeds or fails.
			   if (CommLibrary.IOBinaryOperation.writeBinaryToFile ( savepath, XCoreData.coreData.getFactoryPresetsData ( ) )) {
				   errorinfo = "Successful to write presets to file!";

			   } else {
				   errorinfo = "Fail to write presets to file!";
			   }
			   System.Windows.MessageBox.Show ( errorinfo );

		   }
	   }

	   private void loadFactoryBtn_Click ( object sender, RoutedEventArgs e ) {
		   openDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
		   openDlg.Filter = "FactoryPresets File|*.csft";
		   openDlg.CheckFileExists = true;
		   if (openDlg.ShowDialog ( ) == true) {
			   String loadpath = openDlg.FileName;
			   int filelen = (int)CommLibrary.IOBinaryOperation.fileLength ( loadpath );
			   // A file is accepted only when its length equals LEN_SCENE_Factory exactly. Its
			   // bytes are stored in XCoreData.aryFactoryPreset and read as two scenes, one
			   // starting at offset 0 and one at half the array's length.
			   if (filelen == FinalConst.LEN_SCENE_Factory) {
				   XCoreData.aryFactoryPreset = CommLibrary.IOBinaryOperation.readBinaryFile ( loadpath, filelen );
				   XCoreData.coreData.iReadCurrentScene ( XCoreData.aryFactoryPreset, 0, false );
				   XCoreData.coreData.iReadCurrentScene ( XCoreData.aryFactoryPreset, XCoreData.aryFactoryPreset.Length / 2, false );
				   this.LoadLocation.Text = loadpath;
				   this.LoadLocation.ToolTip = loadpath;
				   // When connected, there is a 75 ms pause on the UI thread before the preset is
				   // pushed to the device. When offline, the push call is still made and the page
				   // is then rebuilt directly.
				   if (XCoreData.coreData.isConnected) {
					   System.Threading.Thread.Sleep ( 75 );
					   XCoreData.sendLoadFilePreset_toDeivce ( 1 );

				   } else {
					   XCoreData.sendLoadFilePreset_toDeivce ( 1 );
					   this.refreshPage ( );
				   }
			   } else {

				   System.Windows.MessageBox.Show ( "Dismatch the factory presets,maybe the file has been damaged!" );
			   }




		   }
	   }

	   /// <summary>
	   /// Clears the shared isshowfactory flag and asks the parent window to redraw its EQ.
	   /// parentwindow must not be null at this point.
	   /// </summary>
	   private void Window_Closing ( object sender, System.ComponentModel.CancelEventArgs e ) {
		   FinalConst.isshowfactory = false;
		   this.parentwindow.drawEq ( );

	   }
	   /// <summary>
	   /// This receiver is static and shared by every instance. Each constructed window adds
	   /// another handler to it in its constructor and removes it when closed.
	   /// </summary>
	   static CommLibrary.MessageReceiver WindowMsg_recevier = new CommLibrary.MessageReceiver ( FinalConst.FactoryUpdateClass , "FactoryUpdateWindow" );

	   /// <summary>
	   /// The channel is the switcher's iTag + 1. The EQ is flattened in core data first, then
	   /// either the flatten command is sent or the page is rebuilt offline.
	   /// </summary>
	   private void resetLPFBtn_Click ( object sender, RoutedEventArgs e ) {
		   Lib.Controls.CSwitcher cs = sender as Lib.Controls.CSwitcher;
		   int tindex = cs.iTag + 1;
		   XCoreData.coreData.setUser_EQFlat ( tindex );
		   System.Diagnostics.Debug.WriteLine ( "reset cx is  {0}" , tindex );
		   if (XCoreData.coreData.isConnected) {
			   CMDSender.sendCMD_EQFlat ( tindex );
		   } else {
			   refreshPage ( );
		   }
	   }

	   private void MetroWindow_Closed ( object sender, System.EventArgs e ) {
		   // Removal works with a new delegate because delegates compare equal by target and
		   // method. Without this, the static receiver would keep calling this closed window.
		   WindowMsg_recevier.WndProc -= new EventHandler<CommLibrary.MessageEventArgs> ( WindowMsg_recevierWndProc );
	   }

	   /// <summary>
	   /// The dialog opens modally, centred on this window. The password command sends
	   /// XCoreData.lockPass only when the dialog returns true.
	   /// </summary>
	   private void passwordsetting_Click ( object sender, RoutedEventArgs e ) {
		   var cpwindow = new ChangePasswordWindow ( ) { Owner = this ,
				WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner };



		   if (cpwindow.ShowDialog ( ) == true) {
			   CMDSender.sendCMD_changepassword ( XCoreData.lockPass );

		   }
	   }
   }

}
