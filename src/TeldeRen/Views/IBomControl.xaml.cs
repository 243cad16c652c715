/*
 * Code-behind whose Generate and Default buttons call the matching commands on the DataContext,
 * which must be an IBomViewModel when clicked or the call fails.
 */
using System.Windows;
using System.Windows.Controls;
using TeldeRen.ViewModel;

namespace TeldeRen.Views
{
    public partial class IBomControl : UserControl
    {
        public IBomControl()
        {
            InitializeComponent();
        }

        private void Generate_OnClick(object sender, RoutedEventArgs e)
        {
            ((IBomViewModel)DataContext).Command_GenerateIBom();
        }

        private void Default_OnClick(object sender, RoutedEventArgs e)
        {
            ((IBomViewModel)DataContext).Command_BomDefault();
        }
    }
}
