/*
 * Only builds the DriverAdvancedConfiguration control from its XAML through InitializeComponent;
 * it adds no handlers or state.
 */
using System.Windows.Controls;

namespace DriverDistributor.Common.Views.DriverSettings
{
    /// <summary>
    /// Interaktionslogik für DriverAdvancedConfiguration.xaml
    /// </summary>
    public partial class DriverAdvancedConfiguration : UserControl
    {
        public DriverAdvancedConfiguration()
        {
            InitializeComponent();
        }
    }
}
