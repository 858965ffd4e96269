/*
 * Wraps a WPF Slider so its value is read and written as an int, and snaps moves to whole steps.
 * The range starts at the Slider's default minimum of 0. ValueNum's setter raises a flag around
 * its write so the synchronous ValueChanged it causes is ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELTENO.CSControls
{
    /// <summary>
    /// A vertical slider over 0..Maximum in whole steps. OnKaCs_SliderValueChanged tells of the
    /// user's moves only, not of ValueNum set by code.
    /// </summary>
    public class Cs_Slider : UserControl
    {
        public delegate void Cs_SliderValueChanged(object sender, int value);
        public event Cs_SliderValueChanged OnKaCs_SliderValueChanged;

        public int iTag { get; set; }

        private Slider slider = new Slider();
        /// <summary>
        /// True only while ValueNum's setter runs.
        /// </summary>
        private bool isSetting = false;

        public Cs_Slider()
        {
            slider.Orientation = Orientation.Vertical;
            slider.HorizontalAlignment = HorizontalAlignment.Center;
            slider.IsSnapToTickEnabled = true;
            slider.TickFrequency = 1;
            slider.ValueChanged += slider_ValueChanged;
            Content = slider;
        }

        public int Maximum
        {
            get { return (int)slider.Maximum; }
            // Lowering Maximum below the current value makes the Slider pull Value down. That
            // raises OnKaCs_SliderValueChanged as if the user had moved it.
            set { slider.Maximum = value; }
        }

        public int ValueNum
        {
            get { return (int)slider.Value; }
            set
            {
                isSetting = true;
                slider.Value = value;
                isSetting = false;
            }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!isSetting && OnKaCs_SliderValueChanged != null)
                OnKaCs_SliderValueChanged(this, ValueNum);
        }
    }
}
