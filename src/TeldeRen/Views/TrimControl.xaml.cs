/*
 * Code-behind for a control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TeldeRen.Views
{
    public partial class TrimControl : UserControl
    {
        public TrimControl()
        {
            InitializeComponent();
        }
    }
}
