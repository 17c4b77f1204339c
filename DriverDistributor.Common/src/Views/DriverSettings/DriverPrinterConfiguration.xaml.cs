/*
 * Code-behind of a WPF user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace DriverDistributor.Common.Views.DriverSettings
{
    public partial class DriverPrinterConfiguration : UserControl
    {
        public DriverPrinterConfiguration()
        {
            InitializeComponent();
        }
    }
}
