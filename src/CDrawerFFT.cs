using System.Windows;
using Lib.Controls;

namespace TELTENO
{
    /// <summary>
    /// Hands the channels' EQ bands from XCoreData to a curve drawer: channel 0 is the main
    /// window's LineI, channels 1 and 2 are the factory window's LineI and LineII.
    /// </summary>
    public class CDrawerFFT
    {
        private int eqCount;
        private FFTDrawer drawer;

        public CDrawerFFT(int eqCount, FFTDrawer drawer)
        {
            this.eqCount = eqCount;
            this.drawer = drawer;
        }

        /// <summary>
        /// Draws the channels of the drawer's window: 1 and 2 in the factory window, else channel 0.
        /// </summary>
        public void drawEQ()
        {
            if (!(Window.GetWindow(drawer) is FacotryWindow))
            {
                drawCH0EQ();
                return;
            }
            setChanel(1);
            setChanel(2);
            drawer.Redraw();
        }

        public void drawCH0EQ()
        {
            setChanel(0);
            drawer.Redraw();
        }

        public void drawOneEQ(int chindex, int eindex)
        {
            setBand(chindex, eindex);
            drawer.Redraw();
        }

        private void setChanel(int chindex)
        {
            for (int i = 0; i < eqCount; i++)
                setBand(chindex, i);
        }

        /// <summary>
        /// A channel whose whole EQ is bypassed is drawn flat.
        /// </summary>
        private void setBand(int chindex, int eindex)
        {
            XCoreData data = XCoreData.coreData;
            EQParam param = data.isWholeEQBypass(chindex) ? data.paramOfFlatEQ(eindex, chindex) : data.paramOfEQ(eindex, chindex);
            FFT_LineType line = (chindex == 2) ? FFT_LineType.LineII : FFT_LineType.LineI;
            drawer.setBandParam(line, eindex, param, data.isEQCanDrag(eindex, chindex));
        }
    }
}
