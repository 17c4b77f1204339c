// Stand-in for the MaterialDesignThemes.Wpf control library (not served here): maps its XAML
// namespace to the stand-in classes below.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
