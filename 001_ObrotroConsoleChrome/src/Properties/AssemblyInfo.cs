using System.Windows;

// The chromes' default styles live in this assembly's Themes/Generic.xaml; there are no
// per-theme dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
