// Stand-in for Altium Designer's WPF control library (assembly Altium.Controls.Wpf, named by the XAML):
// the host's themed controls as plain subclasses of the WPF controls.
namespace Altium.Controls.Wpf
{
    public class Window : System.Windows.Window { }

    public class Label : System.Windows.Controls.Label { }

    public class ComboButton : System.Windows.Controls.ComboBox { }

    public class TextBox : System.Windows.Controls.TextBox { }

    public class Button : System.Windows.Controls.Button { }

    public class PanelProperties : System.Windows.Controls.ContentControl { }
}
