using System.Windows.Controls;

namespace DriverDistributor.Common.Views.DriverSettings
{
    public partial class KNMConfiguration : UserControl
    {
        public KNMConfiguration()
        {
            InitializeComponent();
        }
    }
}
