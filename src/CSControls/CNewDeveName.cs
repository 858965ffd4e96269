/*
 * Builds the whole layout in code, with the name box above a right-aligned row holding OK and
 * Cancel, sized to its content and centred on the screen. The caller opens it with ShowDialog and
 * then reads the typed text through getInputName.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELTENO.CSControls
{
    /// <summary>
    /// The Change Name dialog: one text box, OK and Cancel. ShowDialog() is true on OK.
    /// </summary>
    public class CNewDeveName : Window
    {
        private TextBox nameBox = new TextBox();

        public CNewDeveName()
        {
            Title = "Change Name";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;

            Button ok = new Button();
            ok.Content = "OK";
            ok.IsDefault = true;
            ok.Width = 70;
            ok.Margin = new Thickness(0, 0, 5, 0);
            // Setting DialogResult closes a window opened by ShowDialog. Cancel needs no handler,
            // because IsCancel closes the window with false, and so does Escape.
            ok.Click += delegate { DialogResult = true; };
            Button cancel = new Button();
            cancel.Content = "Cancel";
            cancel.IsCancel = true;
            cancel.Width = 70;
            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            nameBox.Margin = new Thickness(0, 0, 0, 10);
            StackPanel root = new StackPanel();
            root.Margin = new Thickness(10);
            root.MinWidth = 220;
            root.Children.Add(nameBox);
            root.Children.Add(buttons);
            Content = root;
            // Focus waits for Loaded, so typing goes straight into the box.
            Loaded += delegate { nameBox.Focus(); };
        }

        /// <summary>
        /// Gives the box's text however the dialog was closed, so only the result of ShowDialog
        /// tells OK from Cancel.
        /// </summary>
        public string getInputName()
        {
            return nameBox.Text;
        }
    }
}
