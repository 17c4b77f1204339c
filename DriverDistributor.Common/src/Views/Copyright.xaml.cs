namespace DriverDistributor.Common.Views
{
    using DriverDistributor.Localization;
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for Copyright.xaml
    /// </summary>
    public partial class Copyright
    {
        public Copyright()
        {
            this.InitializeComponent();
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Label text followed by the entry assembly version, used as the about screen's
            // binding source.
            var version = Resource.VERSION + " " + Assembly.GetEntryAssembly().GetName().Version;
            // ShowDialog blocks until the about screen is closed.
            new AboutScreen { DataContext = version }.ShowDialog();
        }
    }
}
