// Stand-in for MaterialDesignThemes.Wpf.HintAssist (not served here). Only the attached Hint
// property: on a TextBox it draws the hint in grey over the box while the box is empty.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty =
            DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist),
                new PropertyMetadata(null, OnHintChanged));

        public static object GetHint(DependencyObject element)
        {
            return element.GetValue(HintProperty);
        }

        public static void SetHint(DependencyObject element, object value)
        {
            element.SetValue(HintProperty, value);
        }

        private static void OnHintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null)
                return;
            if (textBox.IsLoaded)
                HintAdorner.Attach(textBox);
            else
                textBox.Loaded += (s, args) => HintAdorner.Attach(textBox);
        }

        private class HintAdorner : Adorner
        {
            private readonly TextBox _textBox;

            private HintAdorner(TextBox textBox) : base(textBox)
            {
                _textBox = textBox;
                IsHitTestVisible = false;
                textBox.TextChanged += (s, e) => InvalidateVisual();
            }

            public static void Attach(TextBox textBox)
            {
                var layer = AdornerLayer.GetAdornerLayer(textBox);
                if (layer == null)
                    return;
                var existing = layer.GetAdorners(textBox);
                if (existing != null)
                {
                    foreach (var adorner in existing)
                    {
                        if (adorner is HintAdorner)
                        {
                            adorner.InvalidateVisual();
                            return;
                        }
                    }
                }
                layer.Add(new HintAdorner(textBox));
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var hint = GetHint(_textBox);
                if (hint == null || !string.IsNullOrEmpty(_textBox.Text))
                    return;
                var text = new FormattedText(hint.ToString(), CultureInfo.CurrentUICulture, _textBox.FlowDirection,
                    new Typeface(_textBox.FontFamily, _textBox.FontStyle, _textBox.FontWeight, _textBox.FontStretch),
                    _textBox.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(_textBox).PixelsPerDip);
                drawingContext.DrawText(text, new Point(_textBox.Padding.Left + _textBox.BorderThickness.Left + 2,
                    (_textBox.ActualHeight - text.Height) / 2));
            }
        }
    }
}
