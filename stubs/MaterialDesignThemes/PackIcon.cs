// Stand-in for MaterialDesignThemes.Wpf.PackIcon and PackIconKind (not served here). Only the Kind
// property and the kinds the library's XAML uses; each kind is drawn as a Unicode symbol in the
// control's Foreground, scaled to its size.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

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
            DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
                new FrameworkPropertyMetadata(default(PackIconKind), FrameworkPropertyMetadataOptions.AffectsRender));

        static PackIcon()
        {
            WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        }

        public PackIconKind Kind
        {
            get { return (PackIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        private static string Symbol(PackIconKind kind)
        {
            switch (kind)
            {
                case PackIconKind.Alert: return "\u26A0";
                case PackIconKind.CloseCircle: return "\u2716";
                case PackIconKind.CloseCircleOutline: return "\u2297";
                case PackIconKind.Download: return "\u2913";
                case PackIconKind.HelpCircle: return "?";
                case PackIconKind.ImageBroken: return "\u2592";
                case PackIconKind.Information: return "\u2139";
                default: return "\u2315"; // Search
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = System.Math.Min(ActualWidth, ActualHeight);
            if (size <= 0)
                return;
            var text = new FormattedText(Symbol(Kind), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), size,
                Foreground ?? Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            drawingContext.DrawText(text, new Point((ActualWidth - text.Width) / 2, (ActualHeight - text.Height) / 2));
        }
    }
}
