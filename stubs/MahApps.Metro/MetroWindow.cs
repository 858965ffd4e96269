// Stand-in for MahApps.Metro, which no registry serves here: only the MetroWindow that the
// program's windows derive from, and the XAML namespace they name it by.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A plain window: the styling of the original is not reproduced.
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
