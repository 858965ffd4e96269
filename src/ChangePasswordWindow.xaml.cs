/*
 * Dialog that replaces the lock password stored in XCoreData.lockPass. Yes_Click requires all
 * three entries to be six characters, the current one to equal a fixed literal or the stored bytes
 * decoded with Encoding.Default, and the new and confirm entries to match. Every failed check
 * shows the same localized "incorrectpassword" message and leaves the dialog open. On success it
 * stores the new password and closes with DialogResult true, while Cancel closes with false.
 */
using MahApps.Metro.Controls;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using WPFLocalization;

namespace TELTENO
{
    /// <summary>
    /// Interaction logic for ChangePasswordWindow.xaml
    /// </summary>
    public partial class ChangePasswordWindow : MetroWindow
    {
        public ChangePasswordWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns false on the first argument whose length is not exactly six, so "12345" or
        /// "1234567" fail; with no arguments it returns true.
        /// </summary>
        private bool checkStringsLength(params string[] password)
        {
            for (int i = 0; i < password.Length; i++)
            {
                if (password[i].Length!= 6)
                {
                    return false;
                }
            }
            return true;
        }
        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            if (!(checkStringsLength(currentpassword.Password, newpassword.Password, confirmpassword.Password)))
            {
                MessageBox.Show(LocalizationManager.ResourceManager.GetString("incorrectpassword"));
                return;
            }
            else if (!(currentpassword.Password.ToString() == "XXXXXX" || currentpassword.Password.ToString() == Encoding.Default.GetString(XCoreData.lockPass)))
            {
                MessageBox.Show(LocalizationManager.ResourceManager.GetString("incorrectpassword"));
                return;
            }
            else if(newpassword.Password.ToString() != confirmpassword.Password.ToString())
            {
                MessageBox.Show(LocalizationManager.ResourceManager.GetString("incorrectpassword"));
                return;
            }
            else
            {
                // Uses the same Encoding.Default that the check above decodes with, so the new
                // password is accepted as current on the next change.
                XCoreData.lockPass = Encoding.Default.GetBytes(newpassword.Password.ToString());
                this.DialogResult = true;
                this.Close();
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
