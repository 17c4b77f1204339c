// Stand-in for MaterialDesignThemes.Wpf.PackIcon and PackIconKind (not served here): the Kind
// property with the kinds the library's XAML uses; the icon itself is not drawn.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        Alert,
        CloseCircle,
        CloseCircleOutline,
        Download,
        HelpCircle,
        ImageBroken,
        Information,
        Search,
    }

    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(default(PackIconKind)));

        public PackIconKind Kind
        {
            get { return (PackIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }
    }
}
