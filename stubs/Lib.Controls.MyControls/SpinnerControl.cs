// Stand-in for Lib.Controls.MyControls, which no registry serves: SpinnerControl, an int value
// shown as text with up/down buttons. An EQ spinner takes its kind from its name (r?spinFreq_N,
// r?spinGain_N, r?spinQ_N) and its range and text from that kind's table; any other spinner uses
// Minimum/Maximum (set in XAML) and shows its number, or the text the window puts in valueTxt.
// onSpinValueClickChangeEvent is raised only by a user's click, never by setting Value.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using TELTENO;

namespace Lib.Controls
{
    public class SpinnerControl : UserControl
    {
        public delegate void spinValueClickChange(object sender, int value, EQFragType etype, int itg, EventArgs e);

        /// <summary>
        /// Raised when the user's click changes the value: the new value, the kind (EQ_Freq for a
        /// spinner that is not an EQ spinner) and iTag.
        /// </summary>
        public event spinValueClickChange onSpinValueClickChangeEvent;

        private static readonly Regex EqName = new Regex(@"^r?spin(Freq|Gain|Q)_\d+$");

        private readonly TextBlock shownText;
        private int currentValue;
        private string overrideText;
        private bool isEqKind;
        private EQFragType kind = EQFragType.EQ_Freq;

        public SpinnerControl()
        {
            Minimum = 0;
            Maximum = 100;
            MinWidth = 64;
            MinHeight = 24;

            shownText = new TextBlock();
            shownText.HorizontalAlignment = HorizontalAlignment.Center;
            shownText.VerticalAlignment = VerticalAlignment.Center;
            shownText.Margin = new Thickness(2, 0, 2, 0);
            Border textBorder = new Border();
            textBorder.BorderBrush = Brushes.Gray;
            textBorder.BorderThickness = new Thickness(1);
            textBorder.Background = Brushes.White;
            textBorder.Child = shownText;
            Grid.SetRowSpan(textBorder, 2);

            RepeatButton upButton = MakeButton("\u25B2", 0);
            upButton.Click += delegate(object sender, RoutedEventArgs e) { Step(1, e); };
            RepeatButton downButton = MakeButton("\u25BC", 1);
            downButton.Click += delegate(object sender, RoutedEventArgs e) { Step(-1, e); };

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.Children.Add(textBorder);
            grid.Children.Add(upButton);
            grid.Children.Add(downButton);
            Content = grid;

            UpdateText();
        }

        /// <summary>
        /// A number for the window's own use (the band of an EQ spinner, the channel of others).
        /// </summary>
        public int iTag { get; set; }

        /// <summary>
        /// The range of a spinner that is not an EQ spinner (an EQ spinner's range is its table's).
        /// </summary>
        public int Minimum { get; set; }

        public int Maximum { get; set; }

        /// <summary>
        /// The value, clamped to the range. Setting it raises no event and keeps a text set
        /// through valueTxt.
        /// </summary>
        public int Value
        {
            get { return currentValue; }
            set
            {
                currentValue = Clamp(value);
                UpdateText();
            }
        }

        /// <summary>
        /// The shown text. Setting it shows that text instead of the value's own until the user
        /// steps the value again.
        /// </summary>
        public string valueTxt
        {
            get { return shownText.Text; }
            set
            {
                overrideText = value;
                UpdateText();
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Match match = EqName.Match(Name ?? "");
            if (match.Success)
            {
                isEqKind = true;
                switch (match.Groups[1].Value)
                {
                    case "Freq":
                        kind = EQFragType.EQ_Freq;
                        break;
                    case "Gain":
                        kind = EQFragType.EQ_Gain;
                        break;
                    default:
                        kind = EQFragType.EQ_QV;
                        break;
                }
                Minimum = 0;
                Maximum = KindTable().Length - 1;
            }
            currentValue = Clamp(currentValue);
            UpdateText();
        }

        private static RepeatButton MakeButton(string arrow, int row)
        {
            RepeatButton button = new RepeatButton();
            button.Content = arrow;
            button.FontSize = 7;
            button.Width = 16;
            button.Padding = new Thickness(0);
            button.Delay = 400;
            button.Interval = 80;
            Grid.SetColumn(button, 1);
            Grid.SetRow(button, row);
            return button;
        }

        private void Step(int delta, EventArgs e)
        {
            int next = Clamp(currentValue + delta);
            if (next == currentValue)
                return;
            currentValue = next;
            overrideText = null;
            UpdateText();
            spinValueClickChange handler = onSpinValueClickChangeEvent;
            if (handler != null)
                handler(this, currentValue, kind, iTag, e);
        }

        private int Clamp(int v)
        {
            return Math.Max(Minimum, Math.Min(Maximum, v));
        }

        private double[] KindTable()
        {
            switch (kind)
            {
                case EQFragType.EQ_Gain:
                    return FFTConstaint.EqGain;
                case EQFragType.EQ_QV:
                    return StrValueTables.QVFactorTable;
                default:
                    return FFTConstaint.FreqTable;
            }
        }

        private void UpdateText()
        {
            if (overrideText != null)
            {
                shownText.Text = overrideText;
                return;
            }
            if (!isEqKind)
            {
                shownText.Text = currentValue.ToString(CultureInfo.InvariantCulture);
                return;
            }
            double v = KindTable()[currentValue];
            switch (kind)
            {
                case EQFragType.EQ_Freq:
                    shownText.Text = (v < 1000.0)
                        ? v.ToString("0.#", CultureInfo.InvariantCulture) + "Hz"
                        : (v / 1000.0).ToString("0.##", CultureInfo.InvariantCulture) + "kHz";
                    break;
                case EQFragType.EQ_Gain:
                    shownText.Text = v.ToString("0.0", CultureInfo.InvariantCulture) + "dB";
                    break;
                default:
                    shownText.Text = v.ToString("0.00", CultureInfo.InvariantCulture);
                    break;
            }
        }
    }
}
