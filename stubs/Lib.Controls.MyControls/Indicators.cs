// Stand-in for Lib.Controls.MyControls, which no registry serves: the drawn indicators.
// CLed is a round lamp (grey or green), CMeter a vertical level bar (0..100) and SearchLed a row of
// dots that blinks while the device search runs and stops by itself after maxDelaySec.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Lib.Controls
{
    public class CLed : FrameworkElement
    {
        private static readonly Brush GreenBrush = Frozen(new SolidColorBrush(Color.FromRgb(0x00, 0xE0, 0x00)));
        private static readonly Pen RimPen = Frozen(new Pen(Brushes.DimGray, 1.0));

        private LED_Status ledStatus = LED_Status.LED_Normal;

        public LED_Status LedStatus
        {
            get { return ledStatus; }
            set
            {
                ledStatus = value;
                InvalidateVisual();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(14, 14);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - 1;
            if (radius <= 0)
                return;
            Brush fill = (ledStatus == LED_Status.LED_Green) ? GreenBrush : Brushes.Gray;
            dc.DrawEllipse(fill, RimPen, new Point(ActualWidth / 2, ActualHeight / 2), radius, radius);
        }

        internal static T Frozen<T>(T freezable) where T : Freezable
        {
            freezable.Freeze();
            return freezable;
        }
    }

    public class CMeter : FrameworkElement
    {
        private int level;

        /// <summary>
        /// The level, 0..100 (values outside are clamped).
        /// </summary>
        public int posvalue
        {
            get { return level; }
            set
            {
                level = Math.Max(0, Math.Min(100, value));
                InvalidateVisual();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(16, 100);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth;
            double h = ActualHeight;
            if (w <= 0 || h <= 0)
                return;
            dc.DrawRectangle(Brushes.Black, null, new Rect(0, 0, w, h));
            double barHeight = h * level / 100.0;
            Brush fill = (level > 80) ? Brushes.OrangeRed : Brushes.LimeGreen;
            dc.DrawRectangle(fill, null, new Rect(1, h - barHeight, Math.Max(0, w - 2), barHeight));
        }
    }

    public class SearchLed : FrameworkElement
    {
        private const int DotCount = 5;
        private const int TickMs = 200;

        private readonly DispatcherTimer timer;
        private int ticks;
        private bool running;

        /// <summary>
        /// Seconds after which startSearch stops by itself (0 or less: runs until stopSearch).
        /// </summary>
        public int maxDelaySec { get; set; }

        public SearchLed()
        {
            maxDelaySec = 3;
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(TickMs);
            timer.Tick += Timer_Tick;
        }

        public void startSearch()
        {
            ticks = 0;
            running = true;
            timer.Start();
            InvalidateVisual();
        }

        public void stopSearch()
        {
            timer.Stop();
            running = false;
            InvalidateVisual();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            ticks++;
            if (maxDelaySec > 0 && ticks * TickMs >= maxDelaySec * 1000)
            {
                stopSearch();
                return;
            }
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(DotCount * 14, 14);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double step = ActualWidth / DotCount;
            double radius = Math.Min(step, ActualHeight) / 2 - 2;
            if (radius <= 0)
                return;
            for (int i = 0; i < DotCount; i++)
            {
                bool lit = running && (ticks % DotCount) == i;
                Brush fill = lit ? Brushes.LimeGreen : Brushes.LightGray;
                dc.DrawEllipse(fill, null, new Point(step * i + step / 2, ActualHeight / 2), radius, radius);
            }
        }
    }
}
