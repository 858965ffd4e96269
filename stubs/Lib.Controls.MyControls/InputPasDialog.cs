// Stand-in for Lib.Controls.MyControls, which no registry serves: InputPasDialog, a small window
// that asks for a password. ShowDialog() returns true only when the typed text equals, exactly,
// the password it was made with; a wrong entry is refused and may be typed again, Cancel gives false.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lib.Controls
{
    public class InputPasDialog : Window
    {
        private readonly string expected;
        private readonly PasswordBox passwordBox;
        private readonly TextBlock message;

        public InputPasDialog(string password)
        {
            expected = password;
            Title = "Password";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;

            passwordBox = new PasswordBox();
            passwordBox.Width = 200;
            passwordBox.Margin = new Thickness(0, 4, 0, 4);
            message = new TextBlock();
            message.Foreground = Brushes.Red;

            Button okButton = new Button();
            okButton.Content = "OK";
            okButton.Width = 70;
            okButton.IsDefault = true;
            okButton.Click += OkButton_Click;
            Button cancelButton = new Button();
            cancelButton.Content = "Cancel";
            cancelButton.Width = 70;
            cancelButton.Margin = new Thickness(6, 0, 0, 0);
            cancelButton.IsCancel = true;

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.Margin = new Thickness(0, 6, 0, 0);
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(12);
            panel.Children.Add(new TextBlock() { Text = "Password:" });
            panel.Children.Add(passwordBox);
            panel.Children.Add(message);
            panel.Children.Add(buttons);
            Content = panel;

            Loaded += delegate(object sender, RoutedEventArgs e) { passwordBox.Focus(); };
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.Equals(passwordBox.Password, expected, StringComparison.Ordinal))
            {
                DialogResult = true;
                return;
            }
            message.Text = "Incorrect password.";
            passwordBox.Clear();
            passwordBox.Focus();
        }
    }
}
