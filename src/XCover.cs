/*
 * Turns an LED state into a rectangle fill, and builds opaque brushes from RGB bytes for WPF
 * shapes.
 */
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELTENO
{
    public class XCover
    {

        public enum LED_Status
        {
            led_default = 0,
            led_green,
            led_red
        };

        /// <summary>
        /// Alpha is fixed at 255, so the brush is fully opaque.
        /// </summary>
        static public SolidColorBrush brushFromRGB(byte r, byte g, byte b)
        {
            Color c = Color.FromArgb(255, r, g, b);

            return new SolidColorBrush(c);

        }

        /// <summary>
        /// A null rectangle is ignored. The default state gives gray, green creates a new pure
        /// green brush on each call, red uses Brushes.Red, and any other value leaves the fill
        /// unchanged.
        /// </summary>
        static public void setLedStatus(XCover.LED_Status ledst, Rectangle led)
        {
            if (led == null)
                return;
            switch (ledst)
            {
                case XCover.LED_Status.led_default:
                    led.Fill = Brushes.Gray;
                    break;
                case XCover.LED_Status.led_green:
                    {
                        Color c = Color.FromArgb(0xFF, 0x00, 0xFF, 0x00);

                        Brush b = new SolidColorBrush(c);
                        led.Fill = b;

                    }
                    break;
                case XCover.LED_Status.led_red:
                    led.Fill = Brushes.Red;
                    break;
                default:
                    break;
            }
        }
    }
}
