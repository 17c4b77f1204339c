/*
 * Only builds the DriverBasicConfiguration control from its XAML through InitializeComponent; it
 * adds no handlers or state.
 */
using System.Windows.Controls;

namespace DriverDistributor.Common.Views.DriverSettings
{
    /// <summary>
    /// Interaktionslogik für DriverBasicConfiguration.xaml
    /// </summary>
    public partial class DriverBasicConfiguration : UserControl
    {
        public DriverBasicConfiguration()
        {
            InitializeComponent();
        }
    }
}
