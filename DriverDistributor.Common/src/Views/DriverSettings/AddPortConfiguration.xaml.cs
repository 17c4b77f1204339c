/*
 * Code-behind of a WPF user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace DriverDistributor.Common.Views.DriverSettings
{
    public partial class AddPortConfiguration : UserControl
    {
        public AddPortConfiguration()
        {
            InitializeComponent();
        }
    }
}
