using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommLibrary;

namespace TELTENO.CSControls
{
    /// <summary>
    /// One device of the search list: its name and address, a warning mark shown until the
    /// device answered the name request, and a look that shows whether it is selected.
    /// </summary>
    public class CDeviceModule : Button
    {
        public event RoutedEventHandler onclickEvent;

        public int iTag;
        public string DevMac;
        public Device_AccesType RouterStyle;

        private TextBlock warnText = new TextBlock();
        private TextBlock nameText = new TextBlock();
        private TextBlock addrText = new TextBlock();
        private bool selected = false;

        public CDeviceModule()
        {
            warnText.Text = "!";
            warnText.Foreground = Brushes.Red;
            warnText.FontWeight = FontWeights.Bold;
            warnText.Margin = new Thickness(0, 0, 6, 0);
            StackPanel texts = new StackPanel();
            texts.Children.Add(nameText);
            texts.Children.Add(addrText);
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            panel.Children.Add(warnText);
            panel.Children.Add(texts);
            Content = panel;
            HorizontalContentAlignment = HorizontalAlignment.Left;
            Click += delegate(object sender, RoutedEventArgs e)
            {
                if (onclickEvent != null)
                    onclickEvent(this, e);
            };
        }

        public string DeviceName
        {
            get { return nameText.Text; }
            set { nameText.Text = value; }
        }

        public string DevAddr
        {
            get { return addrText.Text; }
            set { addrText.Text = value; }
        }

        public bool isSelected
        {
            get { return selected; }
            set
            {
                selected = value;
                if (value)
                    Background = Brushes.LightGreen;
                else
                    ClearValue(BackgroundProperty);
            }
        }

        /// <summary>
        /// True once the warning mark is hidden, that is once the device answered.
        /// </summary>
        public bool isNormal
        {
            get { return warnText.Visibility != Visibility.Visible; }
        }

        public void setwarnningVisb(bool visible)
        {
            warnText.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
