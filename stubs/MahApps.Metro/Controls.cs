// Stand-in for MahApps.Metro (not served by the NuGet registry here): only the members that src/ uses,
// written from those callers. Windows and dialogs are plain WPF; styles are in Themes/Generic.xaml.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public class MetroProgressBar : ProgressBar
    {
    }

    /// <summary>A panel whose content is shown only while IsOpen is true; closed by default.</summary>
    public class Flyout : ContentControl
    {
        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
        }

        public bool IsOpen
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MetroDialogColorScheme
    {
        Theme
    }

    public class MetroDialogSettings
    {
        public MetroDialogColorScheme ColorScheme { get; set; }
        public bool AnimateShow { get; set; }
        public bool AnimateHide { get; set; }
    }

    public abstract class BaseMetroDialog : ContentControl
    {
        static BaseMetroDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseMetroDialog), new FrameworkPropertyMetadata(typeof(BaseMetroDialog)));
        }

        public MetroDialogSettings DialogSettings { get; set; } = new MetroDialogSettings();
    }

    public class CustomDialog : BaseMetroDialog
    {
    }

    /// <summary>Shows a dialog over the window's content, which must be a Panel, and takes it away again.</summary>
    public static class DialogManager
    {
        public static Task ShowMetroDialogAsync(MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings)
        {
            ((Panel)window.Content).Children.Add(dialog);
            return Task.CompletedTask;
        }

        public static Task HideMetroDialogAsync(MetroWindow window, BaseMetroDialog dialog)
        {
            ((Panel)window.Content).Children.Remove(dialog);
            return Task.CompletedTask;
        }
    }
}
