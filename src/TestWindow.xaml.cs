/*
 * Shows raw byte data for each channel as hex text in text boxes named ch1, ch2 and so on.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELTENO
{
    /// <summary>
    /// TestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TestWindow : Window
    {
        public TestWindow()
        {
            InitializeComponent();
        }
        public void updateTextBlock(byte[] data, int chindex)
        {
            // Turns the zero-based index into the one-based name, so chindex 0 targets ch1.
            chindex++;
            // BeginInvoke queues the update on the UI thread, so callers on other threads may use
            // this method. It returns before the text changes.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
            {
                TextBox textb = this.FindName("ch" + chindex) as TextBox;
                if (null != textb)
                {
                    textb.Text = "";
                    // Bytes {0x1A, 0x05} become "0x1a 0x05 " with a trailing space. A channel with
                    // no matching text box is ignored.
                    foreach (byte a in data)
                    {
                        string str = "0x" + a.ToString("x2") + " ";
                        textb.Text += str;
                    }
                }
            }));
        }
    }
}
