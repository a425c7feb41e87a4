using System.Windows;

namespace Scout
{
    /// <summary>
    /// The main window; its title is the one the updater waits for after an update.
    /// </summary>
    public partial class ScoutMainWindow : Window
    {
        public ScoutMainWindow()
        {
            InitializeComponent();
        }
    }
}
