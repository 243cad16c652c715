/*
 * Hosts the panel's tabs. When it loads, it binds each sub-control to the matching child view
 * model of the injected PanelViewModel. It also shows a version label built from the assembly
 * version and description, and opens a modal about dialog on request.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TeldeRen.ViewModel;

namespace TeldeRen.Views
{
    public partial class PanelControl : UserControl
    {
        private readonly PanelViewModel viewModel;

        public PanelControl(PanelViewModel viewModel)
        {
            InitializeComponent();
            this.viewModel = viewModel;
        }

        private void PanelControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Binding happens on load, not in the constructor, so the named child controls exist
            // and each tab gets its own child view model.
            DataContext = viewModel;
            Trim.DataContext = viewModel.TrimViewModel;
            Balance.DataContext = viewModel.BalanceViewModel;
            Qr.DataContext = viewModel.QrViewModel;
            IBom.DataContext = viewModel.IBomViewModel;            
            var v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            viewModel.IBomViewModel.UpdateTitle();
            v = v.Substring(0, v.IndexOf('.', v.IndexOf('.') + 1));
            var desc = ((System.Reflection.AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(
                System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyDescriptionAttribute), false))?.Description;
            // The assembly description, when present, is appended after a space.
            if (desc !=null)
            {
                v = v + " " + desc;
            }
            VersionLabel.Content = "version " + v;
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            var aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        private void PanelControl_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
