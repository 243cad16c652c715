/*
 * Code-behind whose three buttons each call one copper-balance command on the DataContext, cast to
 * BalanceViewModel. At click time the DataContext must be that type: another type throws
 * InvalidCastException and null throws NullReferenceException.
 */
using System.Windows;
using System.Windows.Controls;
using TeldeRen.ViewModel;

namespace TeldeRen.Views
{
    public partial class BalanceControl : UserControl
    {
        public BalanceControl()
        {
            InitializeComponent();
        }

        private void Balance_OnClick(object sender, RoutedEventArgs e)
        {
            ((BalanceViewModel)DataContext).Command_CopperBalance();
        }

        private void BoardBalance_OnClick(object sender, RoutedEventArgs e)
        {
            ((BalanceViewModel)DataContext).Command_CopperBoardBalance();
        }

        private void RemoveBalance_OnClick(object sender, RoutedEventArgs e)
        {
            ((BalanceViewModel)DataContext).Command_CopperRemoveBalance();
        }
    }
}
