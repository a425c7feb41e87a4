namespace Obrotro.Console.Chrome
{
    /// <summary>
    /// The choices the chromes' dependency properties take. The first member of each is the
    /// property's default; the others are the values Themes/Generic.xaml draws.
    /// </summary>
    public enum SortState { Unsorted, Ascending, Descending }

    public enum SplitButtonType { Default, Split }

    public enum VisualStyle { Light, Dark }

    public enum ColorScheme { Blue }

    public enum ComboBoxStyle { Light, Dark }

    public enum SelectionStyle { Graduated, Solid }

    public enum ButtonType { Button, Accept }

    public enum LogoColor { Grey, White }
}
