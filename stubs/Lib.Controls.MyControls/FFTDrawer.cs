// Stand-in for Lib.Controls.MyControls, which no registry serves: FFTDrawer, a plain stand-in
// renderer (not the original's look). It draws, on a log-frequency grid (20 Hz..20 kHz,
// -30..+20 dB), up to two response curves, LineI and LineII, each summed in dB from the bands
// handed in by setBandParam (a line with no band is not drawn) and offset by its master gain.
// Bands 0-7: 1 peak, 2 low shelf, 3 high shelf (analog RBJ cookbook magnitudes), else or bypassed
// flat. Band 8 high-pass, band 9 low-pass by crossover code family * 100 + slope (Butterworth;
// LR = Butterworth of half the order squared; Bessel drawn as Butterworth; 0 flat).
// Dragging a draggable point of the active line raises onFFTMouseMoveEvent with the FreqTable and
// EqGain indices under the mouse (qindex -100); the wheel over one raises it with freqindex -101
// and the next QVFactorTable index.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lib.Controls
{
    public class FFTDrawer : FrameworkElement
    {
        public delegate void FFTMouseButtonHandler(Point pt, MouseButtonEventArgs e);

        public delegate void FFTMouseMoveHandler(int freqindex, int gaindex, int qindex, int pkindex, MouseEventArgs e);

        public event FFTMouseButtonHandler onFFTMouseDownEvent;
        public event FFTMouseMoveHandler onFFTMouseMoveEvent;
        public event FFTMouseButtonHandler onFFTMouseUpEvent;

        private const double FreqMin = 20.0;
        private const double Decades = 3.0;          // 20 Hz .. 20 kHz
        private const double DbMin = -30.0;
        private const double DbMax = 20.0;
        private const double PadLeft = 8.0;
        private const double PadRight = 8.0;
        private const double PadTop = 8.0;
        private const double PadBottom = 8.0;
        private const double PointRadius = 5.0;
        private const double HitRadius = 8.0;

        private static readonly Brush BackBrush = CLed.Frozen(new SolidColorBrush(Color.FromRgb(0x20, 0x20, 0x20)));
        private static readonly Pen MinorPen = CLed.Frozen(new Pen(new SolidColorBrush(Color.FromRgb(0x38, 0x38, 0x38)), 1.0));
        private static readonly Pen MajorPen = CLed.Frozen(new Pen(new SolidColorBrush(Color.FromRgb(0x60, 0x60, 0x60)), 1.0));
        private static readonly Brush[] LineBrushes = new Brush[] { Brushes.Gold, Brushes.DeepSkyBlue };

        private readonly EQParam[,] bands = new EQParam[2, FFTConstaint.CEQ_MAX];
        private readonly bool[,] draggable = new bool[2, FFTConstaint.CEQ_MAX];
        private FFT_LineType currentLine = FFT_LineType.LineI;
        private int dragBand = -1;
        private int lastFreqIndex = -1;
        private int lastGainIndex = -1;

        /// <summary>
        /// dB added to the whole of LineI.
        /// </summary>
        public double masterGainI { get; set; }

        /// <summary>
        /// dB added to the whole of LineII.
        /// </summary>
        public double masterGainII { get; set; }

        /// <summary>
        /// The line whose points can be dragged (drawn on top, thicker).
        /// </summary>
        public FFT_LineType activeLine
        {
            get { return currentLine; }
            set
            {
                currentLine = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Gives one band of a line (drawn at the next Redraw). canDrag marks its point draggable.
        /// </summary>
        public void setBandParam(FFT_LineType line, int band, EQParam param, bool canDrag)
        {
            int l = (int)line;
            if (l < 0 || l > 1 || band < 0 || band >= FFTConstaint.CEQ_MAX)
                return;
            bands[l, band] = param;
            draggable[l, band] = canDrag;
        }

        public void Redraw()
        {
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(200, 120);
        }

        // ---------------------------------------------------------------- geometry

        private Rect PlotRect()
        {
            return new Rect(PadLeft, PadTop,
                Math.Max(0.0, ActualWidth - PadLeft - PadRight),
                Math.Max(0.0, ActualHeight - PadTop - PadBottom));
        }

        private static double XOf(Rect r, double freq)
        {
            double t = Math.Log10(Math.Max(freq, 1e-6) / FreqMin) / Decades;
            return r.Left + r.Width * Math.Max(0.0, Math.Min(1.0, t));
        }

        private static double YOf(Rect r, double db)
        {
            double t = (DbMax - db) / (DbMax - DbMin);
            if (double.IsNaN(t))
                t = 1.0;
            return r.Top + r.Height * Math.Max(0.0, Math.Min(1.0, t));
        }

        private double MasterGain(int line)
        {
            return (line == 0) ? masterGainI : masterGainII;
        }

        private Point PointOf(Rect r, int line, int band)
        {
            EQParam p = bands[line, band];
            return new Point(XOf(r, p.Freq), YOf(r, p.Gain + MasterGain(line)));
        }

        // ---------------------------------------------------------------- response

        private double LineDb(int line, double freq)
        {
            double db = MasterGain(line);
            for (int b = 0; b < FFTConstaint.CEQ_MAX; b++)
            {
                if (bands[line, b] != null)
                    db += BandDb(b, bands[line, b], freq);
            }
            return db;
        }

        private static double BandDb(int band, EQParam p, double freq)
        {
            if (p.Freq <= 0.0)
                return 0.0;
            double w = freq / p.Freq;
            if (band < FFTConstaint.CEQ_MAX - 2)
            {
                if (p.ByPass != 0)
                    return 0.0;
                double q = Math.Max(p.QValue, 0.01);
                switch (p.TypeFilter)
                {
                    case 1:
                        return PeakDb(w, p.Gain, q);
                    case 2:
                        return ShelfDb(w, p.Gain, q, false);
                    case 3:
                        return ShelfDb(w, p.Gain, q, true);
                    default:
                        return 0.0;
                }
            }
            return CrossoverDb(p.TypeFilter, w, band == FFTConstaint.CEQ_MAX - 2);
        }

        private static double PeakDb(double w, double gain, double q)
        {
            double a = Math.Pow(10.0, gain / 40.0);
            double x = 1.0 - w * w;
            double num = x * x + Math.Pow(w * a / q, 2);
            double den = x * x + Math.Pow(w / (a * q), 2);
            return 10.0 * Math.Log10(num / den);
        }

        private static double ShelfDb(double w, double gain, double q, bool high)
        {
            double a = Math.Pow(10.0, gain / 40.0);
            double b = w * Math.Sqrt(a) / q;
            double low = (a - w * w) * (a - w * w) + b * b;            // |A - w^2 + j b|^2
            double highPart = (1.0 - a * w * w) * (1.0 - a * w * w) + b * b;  // |1 - A w^2 + j b|^2
            double ratio = high ? highPart / low : low / highPart;
            return 20.0 * Math.Log10(a) + 10.0 * Math.Log10(ratio);
        }

        private static double CrossoverDb(int code, double w, bool highPass)
        {
            if (code <= 0)
                return 0.0;
            int family = code / 100;
            int order = (code % 100) / 6;
            if (family == 3)
                return 2.0 * ButterworthDb(w, order / 2, highPass);
            return ButterworthDb(w, order, highPass);
        }

        private static double ButterworthDb(double w, int order, bool highPass)
        {
            if (order <= 0)
                return 0.0;
            double r = Math.Pow(w, 2 * order);
            double db = highPass ? -10.0 * Math.Log10(1.0 + 1.0 / r) : -10.0 * Math.Log10(1.0 + r);
            return Math.Max(-200.0, db);
        }

        // ---------------------------------------------------------------- drawing

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(BackBrush, null, new Rect(0, 0, ActualWidth, ActualHeight));
            Rect r = PlotRect();
            if (r.Width < 10 || r.Height < 10)
                return;
            DrawGrid(dc, r);
            int active = (int)currentLine;
            DrawLine(dc, r, 1 - active);
            DrawLine(dc, r, active);
        }

        private void DrawGrid(DrawingContext dc, Rect r)
        {
            for (double decade = 10.0; decade <= 10000.0; decade *= 10.0)
            {
                for (int m = 1; m <= 9; m++)
                {
                    double f = m * decade;
                    if (f < FreqMin || f > FreqMin * Math.Pow(10.0, Decades))
                        continue;
                    bool major = (m == 1 || m == 2 || m == 5);
                    double x = XOf(r, f);
                    dc.DrawLine(major ? MajorPen : MinorPen, new Point(x, r.Top), new Point(x, r.Bottom));
                }
            }
            for (double db = DbMin; db <= DbMax; db += 10.0)
            {
                double y = YOf(r, db);
                dc.DrawLine(MajorPen, new Point(r.Left, y), new Point(r.Right, y));
            }
        }

        private void DrawLine(DrawingContext dc, Rect r, int line)
        {
            bool given = false;
            for (int b = 0; b < FFTConstaint.CEQ_MAX; b++)
                given |= bands[line, b] != null;
            if (!given)
                return;

            bool active = (line == (int)currentLine);
            Pen pen = new Pen(LineBrushes[line], active ? 2.0 : 1.0);
            pen.Freeze();

            int steps = Math.Max(2, (int)r.Width);
            StreamGeometry curve = new StreamGeometry();
            using (StreamGeometryContext ctx = curve.Open())
            {
                for (int i = 0; i <= steps; i++)
                {
                    double t = (double)i / steps;
                    double f = FreqMin * Math.Pow(10.0, Decades * t);
                    Point p = new Point(r.Left + r.Width * t, YOf(r, LineDb(line, f)));
                    if (i == 0)
                        ctx.BeginFigure(p, false, false);
                    else
                        ctx.LineTo(p, true, false);
                }
            }
            curve.Freeze();
            dc.DrawGeometry(null, pen, curve);

            for (int b = 0; b < FFTConstaint.CEQ_MAX; b++)
            {
                if (bands[line, b] == null)
                    continue;
                Point c = PointOf(r, line, b);
                Brush fill = draggable[line, b] ? LineBrushes[line] : null;
                dc.DrawEllipse(fill, pen, c, PointRadius, PointRadius);
            }
        }

        // ---------------------------------------------------------------- mouse

        // The draggable band of the active line whose point is nearest pos (within HitRadius), or -1.
        private int HitBand(Point pos)
        {
            Rect r = PlotRect();
            int line = (int)currentLine;
            int best = -1;
            double bestDistance = HitRadius;
            for (int b = 0; b < FFTConstaint.CEQ_MAX; b++)
            {
                if (bands[line, b] == null || !draggable[line, b])
                    continue;
                double distance = (PointOf(r, line, b) - pos).Length;
                if (distance <= bestDistance)
                {
                    bestDistance = distance;
                    best = b;
                }
            }
            return best;
        }

        private static int NearestIndex(double[] table, double v, bool logScale)
        {
            int best = 0;
            double bestDistance = double.MaxValue;
            for (int i = 0; i < table.Length; i++)
            {
                double distance = logScale
                    ? Math.Abs(Math.Log(table[i]) - Math.Log(Math.Max(v, 1e-9)))
                    : Math.Abs(table[i] - v);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                }
            }
            return best;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Point pos = e.GetPosition(this);
            FFTMouseButtonHandler handler = onFFTMouseDownEvent;
            if (handler != null)
                handler(pos, e);
            if (e.ChangedButton != MouseButton.Left)
                return;
            int band = HitBand(pos);
            if (band < 0)
                return;
            dragBand = band;
            lastFreqIndex = -1;
            lastGainIndex = -1;
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragBand < 0 || e.LeftButton != MouseButtonState.Pressed)
                return;
            Rect r = PlotRect();
            if (r.Width <= 0 || r.Height <= 0)
                return;
            Point pos = e.GetPosition(this);
            double freq = FreqMin * Math.Pow(10.0, Decades * (pos.X - r.Left) / r.Width);
            double gain = DbMax - (pos.Y - r.Top) / r.Height * (DbMax - DbMin) - MasterGain((int)currentLine);
            int freqIndex = NearestIndex(FFTConstaint.FreqTable, freq, true);
            int gainIndex = NearestIndex(FFTConstaint.EqGain, gain, false);
            if (freqIndex == lastFreqIndex && gainIndex == lastGainIndex)
                return;
            lastFreqIndex = freqIndex;
            lastGainIndex = gainIndex;
            FFTMouseMoveHandler handler = onFFTMouseMoveEvent;
            if (handler != null)
                handler(freqIndex, gainIndex, -100, dragBand, e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            FFTMouseButtonHandler handler = onFFTMouseUpEvent;
            if (handler != null)
                handler(e.GetPosition(this), e);
            if (e.ChangedButton == MouseButton.Left && dragBand >= 0)
            {
                dragBand = -1;
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            dragBand = -1;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            int band = HitBand(e.GetPosition(this));
            if (band < 0)
                return;
            EQParam p = bands[(int)currentLine, band];
            double[] qTable = StrValueTables.QVFactorTable;
            int qIndex = NearestIndex(qTable, p.QValue, true) + ((e.Delta > 0) ? 1 : -1);
            qIndex = Math.Max(0, Math.Min(qTable.Length - 1, qIndex));
            int gainIndex = NearestIndex(FFTConstaint.EqGain, p.Gain, false);
            FFTMouseMoveHandler handler = onFFTMouseMoveEvent;
            if (handler != null)
                handler(-101, gainIndex, qIndex, band, e);
            e.Handled = true;
        }
    }
}
