/*
 * Fills the window's title and subtitle from the TitleServer and SubtitleServer app settings, and
 * publishes both text blocks through static fields for other code.
 */
using System.Configuration;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace Internal
{
    public partial class MainWindow2 : MetroWindow
    {
        // The server's base addresses, read by SetupPanel and VideoPlayerDialog.
        public static TextBlock TitleTextBlock;
        public static TextBlock SubtitleTextBlock;

        public MainWindow2()
        {
            InitializeComponent();
            // This runs after InitializeComponent because TitleText and SubtitleText only exist
            // once the XAML has loaded; a second window would replace the statics.
            TitleTextBlock = TitleText;
            SubtitleTextBlock = SubtitleText;
            TitleText.Text = ConfigurationManager.AppSettings["TitleServer"];
            SubtitleText.Text = ConfigurationManager.AppSettings["SubtitleServer"];
            Name = LicenseChecker.DecryptString(152);
        }
    }
}
