/*
 * About window owned by the main window. It removes its title-bar icon once its native window
 * source exists. When its text is clicked, it asks the shell to open the bundled third-party
 * license PDF. If starting that process throws, it closes itself and shows an error dialog
 * instead.
 */
namespace DriverDistributor.Common.Views
{
    using DriverDistributor.Common.Models;
    using DriverDistributor.Common.Services;
    using DriverDistributor.Common.Utils;
    using DriverDistributor.Localization;
    using MaterialDesignThemes.Wpf;
    using Serilog;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AboutScreen.xaml
    /// </summary>
    public partial class AboutScreen
    {
        public AboutScreen()
        {
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }

        private void AboutWindow_SourceInitialized(object sender, EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private async void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Resolved against the folder of this assembly, giving <assembly
            // folder>\Resources\Third-Party License.pdf.
            var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "Third-Party License.pdf");

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    // Opened by the shell directly, so a missing file fails the start.
                    FileName = filePath,
                    UseShellExecute = true,
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Log.Information(ex, $"Error: The file '{filePath}' was not found.");

                // Any exception from Process.Start lands here, not only a missing file, and the
                // window is closed before the error dialog is awaited.
                this.Close();
                await DialogUtility.Show(Resource.ERROR, Resource.OSS_MISSING, MessageDialogIconEnum.ERROR);
            }
        }
    }
}
