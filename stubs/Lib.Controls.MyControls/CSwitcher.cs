// Stand-in for Lib.Controls.MyControls, which no registry serves: CSwitcher, a button whose
// IsSelected is shown by its look (green and bold when selected). A click does not toggle it:
// the windows set IsSelected themselves from the model.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lib.Controls
{
    public class CSwitcher : Button
    {
        private static readonly Brush SelectedBrush = CLed.Frozen(new SolidColorBrush(Color.FromRgb(0x3C, 0xA0, 0x3C)));

        private bool isSelected;

        /// <summary>
        /// A number for the window's own use (set in XAML).
        /// </summary>
        public int iTag { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                if (isSelected)
                {
                    Background = SelectedBrush;
                    Foreground = Brushes.White;
                    FontWeight = FontWeights.Bold;
                }
                else
                {
                    ClearValue(BackgroundProperty);
                    ClearValue(ForegroundProperty);
                    ClearValue(FontWeightProperty);
                }
            }
        }
    }
}
