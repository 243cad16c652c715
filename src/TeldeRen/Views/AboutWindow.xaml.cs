/*
 * About dialog that shows the assembly version and a build time derived from it, and opens
 * hyperlinks externally.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace TeldeRen.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link is opened through the shell, the event is marked handled, and the link's
            // path is also put on the clipboard as Unicode text.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
            Clipboard.SetData(DataFormats.UnicodeText, e.Uri.AbsolutePath);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void AboutWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            LblVer.Content = version.ToString();
            // For example, Build 10 and Revision 1800 give ten days plus 3600 seconds, which is
            // ten days and one hour after the base date.
            var buildDateTime = new DateTime(2000, 1, 1).Add(new TimeSpan(TimeSpan.TicksPerDay * version.Build + // days since 1 January 2000
                TimeSpan.TicksPerSecond * 2 * version.Revision)); // seconds since midnight, (multiply by 2 to get original)
            LblTime.Content = buildDateTime.ToString("dd.MM.yyyy HH:mm");
        }
    }
}
