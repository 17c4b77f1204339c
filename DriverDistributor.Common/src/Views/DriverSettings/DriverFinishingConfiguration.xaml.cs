/*
 * Only builds the DriverFinishingConfiguration control from its XAML through InitializeComponent;
 * it adds no handlers or state.
 */
using System.Windows.Controls;

namespace DriverDistributor.Common.Views.DriverSettings
{
    /// <summary>
    /// Interaktionslogik für DriverFinishingConfiguration.xaml
    /// </summary>
    public partial class DriverFinishingConfiguration : UserControl
    {
        public DriverFinishingConfiguration()
        {
            InitializeComponent();
        }
    }
}
