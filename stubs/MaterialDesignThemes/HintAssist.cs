// Stand-in for MaterialDesignThemes.Wpf.HintAssist (not served here): only the attached Hint
// property the library's XAML sets; nothing draws it.
using System.Windows;

namespace MaterialDesignThemes.Wpf
{
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty =
            DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist), new PropertyMetadata(null));

        public static object GetHint(DependencyObject element)
        {
            return element.GetValue(HintProperty);
        }

        public static void SetHint(DependencyObject element, object value)
        {
            element.SetValue(HintProperty, value);
        }
    }
}
