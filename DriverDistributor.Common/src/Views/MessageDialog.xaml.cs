/*
 * Only builds the MessageDialog control from its XAML through InitializeComponent; it adds no
 * handlers or state.
 */
using System.Windows;
using System.Windows.Controls;

namespace DriverDistributor.Common.Views
{
    /// <summary>
    /// Interaktionslogik für MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : UserControl
    {
        public MessageDialog()
        {
            InitializeComponent();
        }
    }
}
