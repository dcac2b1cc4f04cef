/*
 * Manages a local application install from a WPF panel. It checks a typed password against a
 * stored value, unpacks a password-protected zip into the folder above the executable's folder on
 * a worker thread while a second thread reports progress, and then enables a start button. It also
 * makes and runs Windows shortcut files through the Windows Script Host COM API, and manages a
 * data folder under the common application data path: it opens, deletes, fills from a prepared
 * folder, backs up and restores that folder. It also reads delimited text from remote addresses to
 * show or open a web link. Brief flyouts report each outcome and are closed by static three-second
 * dispatcher timers.
 */
namespace Internal
{
    public partial class SetupPanel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// AppName and ProcessName are decoded from the same entry. AppName forms the executable
        /// and shortcut file names, and ProcessName is the name looked up among running processes
        /// before any data folder change.
        /// </summary>
        public static string AppName = LicenseChecker.DecryptString(220);
        /// <summary>
        /// Assigned as the Arguments of every shortcut this class saves; it is null as initialized
        /// here.
        /// </summary>
        public static string ShortcutArguments = null;
        public static string ProcessName = LicenseChecker.DecryptString(220);
        public static string LegacyHandle = null;
        /// <summary>
        /// Shown as text in the other-launch flyout and inserted into the URI its icon image is
        /// loaded from.
        /// </summary>
        public static string IconFileName = LicenseChecker.DecryptString(224);
        public static string SecondaryIconName = LicenseChecker.DecryptString(224);
        public static string AuxiliaryLabel = LicenseChecker.DecryptString(228);
        public static string InstallerLabel = LicenseChecker.DecryptString(232);
        /// <summary>
        /// Formed by plain concatenation with no separator added, so the decoded suffix must carry
        /// its own leading separator to land inside the common application data folder. This is the
        /// folder that is opened, deleted, filled, backed up and restored.
        /// </summary>
        public static string DataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + LicenseChecker.DecryptString(236);
        public static string RemoteBasePath = LicenseChecker.DecryptString(240);
        /// <summary>
        /// One secret serves two uses: it is compared with the password box text and it is set as
        /// the zip password when extracting.
        /// </summary>
        public static string ExpectedPassword = LicenseChecker.DecryptString(244);
        public static string ModeLabel = LicenseChecker.DecryptString(248);
        public static string EmptyValue = "";
        /// <summary>
        /// All six timers are static, so every SetupPanel instance shares them. Each timer closes
        /// one flyout when it ticks and then stops itself, which makes each one a one-shot
        /// auto-close.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer cacheClearTimer = new System.Windows.Threading.DispatcherTimer();
        private static System.Windows.Threading.DispatcherTimer unlockTimer = new System.Windows.Threading.DispatcherTimer();
        private static System.Windows.Threading.DispatcherTimer otherLaunchTimer = new System.Windows.Threading.DispatcherTimer();
        private static System.Windows.Threading.DispatcherTimer activationTimer = new System.Windows.Threading.DispatcherTimer();
        private static System.Windows.Threading.DispatcherTimer editGiftTimer = new System.Windows.Threading.DispatcherTimer();
        private static System.Windows.Threading.DispatcherTimer startGameTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Created by PrepareVideoDialog; OnMenuDialogClick dereferences it, so that preparation
        /// has to run first.
        /// </summary>
        private VideoPlayerDialog videoDialog;
        private MahApps.Metro.Controls.MetroWindow ownerWindow;
        private System.DateTime extractStartTime;
        /// <summary>
        /// totalBytes is the summed uncompressed size of the archive entries and extractedBytes
        /// grows with each written chunk. Their ratio drives the progress bar and the percent text.
        /// </summary>
        private long totalBytes;
        private long extractedBytes;
        /// <summary>
        /// isExtracting keeps the progress thread looping. extractionFailed decides whether
        /// startGameTimer is started after the extraction run.
        /// </summary>
        private bool isExtracting;
        private bool extractionFailed;

        /// <summary>
        /// Wires each timer to its tick handler and gives all six a three-second interval. No timer
        /// runs until a handler calls Start.
        /// </summary>
        public SetupPanel()
        {
            InitializeComponent();
            cacheClearTimer.Tick += OnCacheClearTimerTick;
            unlockTimer.Tick += OnUnlockTimerTick;
            otherLaunchTimer.Tick += OnOtherLaunchTimerTick;
            activationTimer.Tick += OnActivationTimerTick;
            editGiftTimer.Tick += OnEditGiftTimerTick;
            startGameTimer.Tick += OnStartGameTimerTick;
            foreach (var timer in new[] { cacheClearTimer, unlockTimer, otherLaunchTimer, activationTimer, editGiftTimer, startGameTimer })
                timer.Interval = System.TimeSpan.FromSeconds(3);
        }

        /// <summary>
        /// Clicking the help button opens its popup, and a mouse press on the popup (next handler)
        /// closes it.
        /// </summary>
        private void OnButtonHelpClick(object sender, System.Windows.RoutedEventArgs e) => TanChuAnNiuZuoYong.IsOpen = true;

        private void OnButtonHelpMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) => TanChuAnNiuZuoYong.IsOpen = false;

        private void OnOpenMainWindowClick(object sender, System.Windows.RoutedEventArgs e)
        {
            new MainWindow2().Show();
        }

        private void OnNoticeClick(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show(LicenseChecker.DecryptString(44), LicenseChecker.DecryptString(48), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Refuses while the start flyout is open. Otherwise it creates the data folder if it is
        /// missing and opens it through Process.Start on a thread-pool task, off the UI thread.
        /// </summary>
        private void OnOpenDataFolderClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (TanChuKaiShiYouXi.IsOpen)
            {
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(52));
                return;
            }

            System.Threading.Tasks.Task.Run(() =>
            {
                var dir = DataFolder ?? "";
                // Creating the folder first gives Process.Start an existing folder to open.
                if (!System.IO.Directory.Exists(dir)) System.IO.Directory.CreateDirectory(dir);
                System.Diagnostics.Process.Start(dir);
            });
        }

        /// <summary>
        /// Refuses while a process named ProcessName runs. Otherwise it asks for confirmation and
        /// deletes the data folder on a background task.
        /// </summary>
        private void OnClearCacheClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // GetProcessesByName matches the process name without the .exe extension. An empty
            // array means the application is not running.
            var processes = System.Diagnostics.Process.GetProcessesByName(ProcessName ?? "");
            if (processes.Length != 0)
            {
                tTanChuQingChuCunDang.Text = LicenseChecker.DecryptString(56);
                TanChuQingChuCunDang.IsOpen = true;
                cacheClearTimer.Start();
                return;
            }

            var res = System.Windows.MessageBox.Show(LicenseChecker.DecryptString(60), LicenseChecker.DecryptString(64), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Asterisk);
            if (res != System.Windows.MessageBoxResult.OK)
                return;

            System.Threading.Tasks.Task.Run(() =>
            {
                var dir = DataFolder ?? "";
                // The recursive delete removes every file and subfolder. The Exists check skips
                // the call when the folder is already gone.
                if (System.IO.Directory.Exists(dir)) System.IO.Directory.Delete(dir, true);
            });
            // The task is not awaited, so the success text appears as soon as the delete is
            // queued, possibly before it finishes.
            tTanChuQingChuCunDang.Text = LicenseChecker.DecryptString(68);
            TanChuQingChuCunDang.IsOpen = true;
            cacheClearTimer.Start();
        }

        private void OnCacheClearFlyoutMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) => TanChuQingChuCunDang.IsOpen = false;

        /// <summary>
        /// A single tick closes the flyout and stops the timer, so each Start gives one
        /// three-second display.
        /// </summary>
        public void OnCacheClearTimerTick(object sender, System.EventArgs e)
        {
            TanChuQingChuCunDang.IsOpen = false;
            cacheClearTimer.Stop();
        }

        /// <summary>
        /// When DataFolder equals a decoded value, the CundDang element is collapsed to zero width
        /// and height; otherwise it is left as laid out.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataFolder != LicenseChecker.DecryptString(72))
                return;

            CundDang.Width = 0d;
            CundDang.Height = 0d;
        }

        /// <summary>
        /// Follows the same order of guards as clearing the cache, plus one more. It refuses when
        /// DataFolder equals the value OnLoaded tests, and it refuses while the application runs.
        /// After confirmation it copies a decoded source folder into DataFolder.
        /// </summary>
        private void OnUnlockCacheClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataFolder == LicenseChecker.DecryptString(72))
            {
                tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(76);
                TanChuShiYongJieSuoCunDang.IsOpen = true;
                unlockTimer.Start();
                return;
            }

            var processes = System.Diagnostics.Process.GetProcessesByName(ProcessName ?? "");
            if (processes.Length != 0)
            {
                tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(56);
                TanChuShiYongJieSuoCunDang.IsOpen = true;
                unlockTimer.Start();
                return;
            }

            var res = System.Windows.MessageBox.Show(LicenseChecker.DecryptString(80), LicenseChecker.DecryptString(64), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Asterisk);
            if (res != System.Windows.MessageBoxResult.OK)
                return;

            System.Threading.Tasks.Task.Run(() =>
            {
                // CopyDirectory overwrites files of the same name in DataFolder and keeps files
                // that exist only there.
                CopyDirectory(LicenseChecker.DecryptString(484), DataFolder ?? "");
                System.Console.ReadLine();
            });
            tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(84);
            TanChuShiYongJieSuoCunDang.IsOpen = true;
            unlockTimer.Start();
        }

        private void OnUnlockFlyoutMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) => TanChuShiYongJieSuoCunDang.IsOpen = false;

        public void OnUnlockTimerTick(object sender, System.EventArgs e)
        {
            TanChuShiYongJieSuoCunDang.IsOpen = false;
            unlockTimer.Stop();
        }

        /// <summary>
        /// Backs up the data folder only when it exists, is non-empty and the application is not
        /// running. Each refusal reuses the unlock flyout and timer.
        /// </summary>
        private void OnBackupFolderClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!System.IO.Directory.Exists(DataFolder ?? ""))
            {
                tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(88);
                TanChuShiYongJieSuoCunDang.IsOpen = true;
                unlockTimer.Start();
                return;
            }

            var dataDirectory = new System.IO.DirectoryInfo(DataFolder ?? "");
            // Files and subfolders are counted together. For example, 0 files and 0 subfolders
            // gives the same message as a missing folder.
            if (dataDirectory.GetFiles().Length + dataDirectory.GetDirectories().Length == 0)
            {
                tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(88);
                TanChuShiYongJieSuoCunDang.IsOpen = true;
                unlockTimer.Start();
                return;
            }

            var processes = System.Diagnostics.Process.GetProcessesByName(ProcessName ?? "");
            if (processes.Length != 0)
            {
                tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(56);
                TanChuShiYongJieSuoCunDang.IsOpen = true;
                unlockTimer.Start();
                return;
            }

            System.Threading.Tasks.Task.Run(() =>
            {
                CopyDirectory(DataFolder ?? "", LicenseChecker.DecryptString(100));
                System.Console.ReadLine();
            });
            // Writes the data folder path into a decoded file, replacing its contents. This runs
            // on the UI thread while the copy proceeds on the task.
            System.IO.File.WriteAllText(LicenseChecker.DecryptString(92), DataFolder ?? "");
            tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(96);
            TanChuShiYongJieSuoCunDang.IsOpen = true;
            unlockTimer.Start();
        }

        /// <summary>
        /// Reverses the backup by copying the decoded backup folder into DataFolder. It does so
        /// only when that folder holds something and the application is not running.
        /// </summary>
        private void OnRestoreFolderClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var backupDirectory = new System.IO.DirectoryInfo(LicenseChecker.DecryptString(100));
            // The || short-circuits, so GetFiles is never called on a backup folder that does not
            // exist.
            if (!backupDirectory.Exists || backupDirectory.GetFiles().Length + backupDirectory.GetDirectories().Length == 0)
            {
                tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(104);
                TanChuShiYongJieSuoCunDang.IsOpen = true;
                unlockTimer.Start();
                return;
            }

            var processes = System.Diagnostics.Process.GetProcessesByName(ProcessName ?? "");
            if (processes.Length != 0)
            {
                tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(56);
                TanChuShiYongJieSuoCunDang.IsOpen = true;
                unlockTimer.Start();
                return;
            }

            System.Threading.Tasks.Task.Run(() =>
            {
                CopyDirectory(LicenseChecker.DecryptString(100), DataFolder ?? "");
                System.Console.ReadLine();
            });
            tTanChuShiYongJieSuoCunDang.Text = LicenseChecker.DecryptString(108);
            TanChuShiYongJieSuoCunDang.IsOpen = true;
            unlockTimer.Start();
        }

        /// <summary>
        /// Opens, through the shell, the same folder that backup writes into and restore reads
        /// from.
        /// </summary>
        private void OnOpenBackupFolderClick(object sender, System.Windows.RoutedEventArgs e) =>
            System.Diagnostics.Process.Start(LicenseChecker.DecryptString(100));

        /// <summary>
        /// Requires an executable formed from a decoded prefix, AppName and a decoded suffix. A
        /// second click while the flyout is open only closes it.
        /// </summary>
        private void OnOtherLaunchClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!System.IO.File.Exists(LicenseChecker.DecryptString(112) + AppName + LicenseChecker.DecryptString(40)))
            {
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(124));
                return;
            }

            if (TanChuQiTaQiDong.IsOpen)
            {
                TanChuQiTaQiDong.IsOpen = false;
                return;
            }

            // Loads the icon from a URI built around IconFileName and reuses the same image source
            // for IconBrush.
            ICOTU1.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(LicenseChecker.DecryptString(116) + IconFileName + LicenseChecker.DecryptString(120), System.UriKind.RelativeOrAbsolute));
            IconBrush.ImageSource = ICOTU1.Source;
            ICOZI.Text = IconFileName ?? "";
            TanChuQiTaQiDong.IsOpen = true;
            // Stopping before starting restarts the interval, so a reopened flyout always gets its
            // full three seconds.
            otherLaunchTimer.Stop();
            otherLaunchTimer.Start();
        }

        /// <summary>
        /// Writes a shortcut file into the app folder that points at the AppName executable, with
        /// that folder as working directory. It confirms the file exists, then opens it via
        /// StartShortcut on a task. Any COM or IO exception is shown in a message box.
        /// </summary>
        private void OnLaunchClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string strShortcutPath = GetAppFolder() + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(128);
                // CreateShortcut only builds the shortcut object in memory; nothing is written to
                // disk until Save is called.
                var shell = new IWshRuntimeLibrary.WshShellClass();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strShortcutPath);
                shortcut.TargetPath = GetAppFolder() + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(40);
                shortcut.WorkingDirectory = GetAppFolder();
                // In Windows Script Host, WindowStyle 1 opens the target in a normal window.
                shortcut.WindowStyle = 1;
                shortcut.Description = LicenseChecker.DecryptString(132);
                shortcut.Arguments = ShortcutArguments;
                shortcut.Save();

                // Confirms that Save produced the file before anything tries to open it.
                if (!System.IO.File.Exists(GetAppFolder() + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(128)))
                {
                    System.Windows.MessageBox.Show(LicenseChecker.DecryptString(136));
                    return;
                }

                System.Threading.Tasks.Task.Run(StartShortcut);
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Saves the same kind of shortcut to the desktop. The existence check uses the
        /// decoded-prefix path, while the shortcut target uses the GetAppFolder path.
        /// </summary>
        private void OnCreateShortcutClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!System.IO.File.Exists(LicenseChecker.DecryptString(112) + AppName + LicenseChecker.DecryptString(40)))
            {
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(148));
                return;
            }

            try
            {
                string strDesktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(128);
                var shell = new IWshRuntimeLibrary.WshShellClass();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strDesktopPath);
                shortcut.TargetPath = GetAppFolder() + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(40);
                shortcut.WorkingDirectory = GetAppFolder();
                shortcut.WindowStyle = 1;
                shortcut.Description = LicenseChecker.DecryptString(132);
                shortcut.Arguments = ShortcutArguments;
                shortcut.Save();
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(140) + AppName + LicenseChecker.DecryptString(144));
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Finds the MetroWindow ancestor via a decoded argument and builds the video dialog
        /// against it. Both fields must be set before OnMenuDialogClick runs.
        /// </summary>
        private void PrepareVideoDialog(object sender, System.Windows.RoutedEventArgs e)
        {
            ownerWindow = VisualTreeExtensions.FindAncestor<MahApps.Metro.Controls.MetroWindow>(this, LicenseChecker.DecryptString(152));
            videoDialog = new VideoPlayerDialog(ownerWindow);
        }

        /// <summary>
        /// The dialog's own color scheme is set, and a separate settings object with show and hide
        /// animations is passed in. The returned task is not awaited, so the handler returns at
        /// once.
        /// </summary>
        private void OnMenuDialogClick(object sender, System.Windows.RoutedEventArgs e)
        {
            videoDialog.DialogSettings.ColorScheme = MahApps.Metro.Controls.Dialogs.MetroDialogColorScheme.Theme;
            MahApps.Metro.Controls.Dialogs.DialogManager.ShowMetroDialogAsync(
                ownerWindow,
                videoDialog,
                new MahApps.Metro.Controls.Dialogs.MetroDialogSettings { AnimateShow = true, AnimateHide = true });
        }

        private void OnOtherLaunchFlyoutMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) => TanChuQiTaQiDong.IsOpen = false;

        public void OnOtherLaunchTimerTick(object sender, System.EventArgs e)
        {
            TanChuQiTaQiDong.IsOpen = false;
            otherLaunchTimer.Stop();
        }

        /// <summary>
        /// Gates on the password first. If the executable already exists, it only closes the flyout
        /// and enables starting. If the archive is missing, it shows a message. Otherwise it starts
        /// ExtractArchive on a dedicated thread.
        /// </summary>
        private void OnActivateClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string pwd = MiMaKuang.Password;
            // A null ExpectedPassword compares as the empty string.
            if (pwd != (ExpectedPassword ?? ""))
            {
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(168), LicenseChecker.DecryptString(172));
                return;
            }

            if (System.IO.File.Exists(GetAppFolder() + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(40)))
            {
                TanChuKaiShiYouXi.IsOpen = false;
                StartButton.IsEnabled = true;
                return;
            }

            if (!System.IO.File.Exists(GetAppFolder() + LicenseChecker.DecryptString(156)))
            {
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(160), LicenseChecker.DecryptString(164), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            // The counters are reset because extraction adds to them with +=, so figures from an
            // earlier run would otherwise accumulate. The activate control stays disabled until
            // the start-game tick re-enables it.
            ActivateNowText.IsEnabled = false;
            UnlockPanel.Visibility = System.Windows.Visibility.Visible;
            extractStartTime = System.DateTime.Now;
            totalBytes = 0L;
            extractedBytes = 0L;
            isExtracting = true;
            extractionFailed = false;
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // extraction ends.
            new System.Threading.Thread(ExtractArchive).Start();
        }

        /// <summary>
        /// Pressing Return runs the same checks as OnActivateClick but starts ExtractArchiveUpdate.
        /// All other keys are ignored.
        /// </summary>
        private void OnPasswordKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Return)
                return;

            string pwd = MiMaKuang.Password;
            if (pwd != (ExpectedPassword ?? ""))
            {
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(168), LicenseChecker.DecryptString(172));
                return;
            }

            if (System.IO.File.Exists(GetAppFolder() + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(40)))
            {
                TanChuKaiShiYouXi.IsOpen = false;
                StartButton.IsEnabled = true;
                return;
            }

            if (!System.IO.File.Exists(GetAppFolder() + LicenseChecker.DecryptString(156)))
            {
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(160), LicenseChecker.DecryptString(164), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            ActivateNowText.IsEnabled = false;
            UnlockPanel.Visibility = System.Windows.Visibility.Visible;
            extractStartTime = System.DateTime.Now;
            totalBytes = 0L;
            extractedBytes = 0L;
            isExtracting = true;
            extractionFailed = false;
            new System.Threading.Thread(ExtractArchiveUpdate).Start();
        }

        /// <summary>
        /// Converts milliseconds to whole hours, minutes and seconds, each padded to at least two
        /// digits and joined by a decoded separator. For example, 3,725,000 ms becomes 3725 s;
        /// minutes are then 62.08 and seconds 5; hours become 1.03 and minutes 2.08. Truncation
        /// gives 01, 02 and 05. PadLeft never trims, so 100 or more hours print three digits.
        /// </summary>
        public static string FormatDuration(double milliseconds)
        {
            double hours = 0d;
            double minutes = 0d;
            double seconds = milliseconds / 1000d;
            if (seconds >= 60d)
            {
                minutes = seconds / 60d;
                seconds %= 60d;
            }
            if (minutes >= 60d)
            {
                hours = minutes / 60d;
                minutes %= 60d;
            }

            return ((long)hours).ToString().PadLeft(2, '0')
                + LicenseChecker.DecryptString(176)
                + ((long)minutes).ToString().PadLeft(2, '0')
                + LicenseChecker.DecryptString(176)
                + ((long)seconds).ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// Reads a non-public field of the entry by reflection, then a non-public field of that
        /// object, and returns the file-name part of its string form. If either field is missing,
        /// GetValue on a null FieldInfo throws, and the catch returns null.
        /// </summary>
        private string GetEntrySourceName(Ionic.Zip.ZipEntry entry)
        {
            try
            {
                System.Reflection.FieldInfo sourceField = entry.GetType()
                    .GetField(LicenseChecker.DecryptString(180), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                object source = sourceField.GetValue(entry);

                System.Reflection.FieldInfo nameField = source.GetType()
                    .GetField(LicenseChecker.DecryptString(184), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // string.Concat turns a null field value into an empty string, so callers must
                // treat both null and empty as no name, as the extraction catch blocks do.
                return System.IO.Path.GetFileName(string.Concat(nameField.GetValue(source)));
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Called from the progress thread. Dispatcher.Invoke blocks it until the UI has shown the
        /// raw byte count on the bar, whose maximum is totalBytes, and the rounded percent. For
        /// example, 2,500 of 10,000 bytes gives 0.25, shown as 25 plus a decoded suffix. A
        /// totalBytes of zero makes the ratio NaN.
        /// </summary>
        private void ReportProgress()
        {
            double percent = (double)extractedBytes / totalBytes;
            this.Dispatcher.Invoke(() =>
            {
                success_PB.Value = extractedBytes;
                jy_time_TB.Text = (System.Math.Round(percent, 2) * 100d) + LicenseChecker.DecryptString(492);
            });
        }

        /// <summary>
        /// Runs three seconds after a successful extraction. If the executable now exists, it
        /// closes the flyout and enables starting; otherwise it reopens the flyout and reports a
        /// problem. Both paths re-enable the activate control, hide the progress panel and stop the
        /// timer.
        /// </summary>
        public void OnStartGameTimerTick(object sender, System.EventArgs e)
        {
            if (System.IO.File.Exists(GetAppFolder() + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(40)))
            {
                TanChuKaiShiYouXi.IsOpen = false;
                StartButton.IsEnabled = true;
                ActivateNowText.IsEnabled = true;
                UnlockPanel.Visibility = System.Windows.Visibility.Hidden;
                startGameTimer.Stop();
                return;
            }

            TanChuKaiShiYouXi.IsOpen = true;
            System.Windows.MessageBox.Show(LicenseChecker.DecryptString(188), LicenseChecker.DecryptString(164), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            ActivateNowText.IsEnabled = true;
            UnlockPanel.Visibility = System.Windows.Visibility.Hidden;
            startGameTimer.Stop();
        }

        /// <summary>
        /// A second click while the flyout is open closes it and stops its timer. Otherwise it
        /// fetches text from an address built from MainWindow2.TitleTextBlock.Text and a decoded
        /// suffix, reading it with a named encoding.
        /// </summary>
        private void OnHowToBuyClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (TanChuRuHeGouMaiJiHuoMa.IsOpen)
            {
                TanChuRuHeGouMaiJiHuoMa.IsOpen = false;
                activationTimer.Stop();
                return;
            }

            string webData = string.Empty;
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(MainWindow2.TitleTextBlock.Text + LicenseChecker.DecryptString(4));
                // The request runs synchronously on the UI thread, which waits until a response
                // arrives or the request times out. Any failure is swallowed, leaving webData
                // empty.
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                System.IO.Stream stream = response.GetResponseStream();
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(LicenseChecker.DecryptString(8)));
                webData = reader.ReadToEnd();
                reader.Close();
                stream.Close();
            }
            catch (System.Exception)
            {
            }

            // Index 45 needs at least 46 fields. Empty webData splits into one field, so a failed
            // download takes the fallback branch and hides WangZhanmm3.
            var parts = webData.Split(new string[] { LicenseChecker.DecryptString(16) }, System.StringSplitOptions.None);
            if (parts.Length <= 45)
            {
                WangZhiMing.Text = LicenseChecker.DecryptString(12);
                WangZhanmm3.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                System.Console.WriteLine(parts[10]);
                WangZhiMing.Text = parts[45];
                WangZhanmm3.Visibility = System.Windows.Visibility.Visible;
            }

            TanChuRuHeGouMaiJiHuoMa.IsOpen = true;
            activationTimer.Start();
        }

        private void OnActivationFlyoutMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TanChuRuHeGouMaiJiHuoMa.IsOpen = false;
            activationTimer.Stop();
        }

        public void OnActivationTimerTick(object sender, System.EventArgs e)
        {
            TanChuRuHeGouMaiJiHuoMa.IsOpen = false;
            activationTimer.Stop();
        }

        /// <summary>
        /// Opens the shown text only when it is not the fallback text and TryGetWebLink accepts it
        /// as an absolute http or https address.
        /// </summary>
        private void OnOpenWebsiteClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string link;
            if (WangZhiMing.Text != LicenseChecker.DecryptString(12) && TryGetWebLink(WangZhiMing.Text, out link))
            {
                System.Diagnostics.Process.Start(link);
                return;
            }

            System.Windows.MessageBox.Show(LicenseChecker.DecryptString(192));
        }

        private void OnCopyWebsiteClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (WangZhiMing.Text != LicenseChecker.DecryptString(12))
            {
                // Copying checks only for the fallback text and does not validate the address
                // format.
                System.Windows.Clipboard.SetDataObject(WangZhiMing.Text);
                System.Windows.MessageBox.Show(LicenseChecker.DecryptString(196));
                return;
            }

            System.Windows.MessageBox.Show(LicenseChecker.DecryptString(192));
        }

        /// <summary>
        /// Fetches text from MainWindow2.SubtitleTextBlock.Text, RemoteBasePath and a decoded
        /// suffix, and acts on field 3. If that field equals a decoded value, it shows one message.
        /// If it is a valid web link, it opens it. In any other case, including a failed download,
        /// it shows the not-available message.
        /// </summary>
        private void OnEditGiftClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string webData = string.Empty;
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(MainWindow2.SubtitleTextBlock.Text + RemoteBasePath + LicenseChecker.DecryptString(200));
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                System.IO.Stream stream = response.GetResponseStream();
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(LicenseChecker.DecryptString(8)));
                webData = reader.ReadToEnd();
                reader.Close();
                stream.Close();
            }
            catch (System.Exception)
            {
            }

            var parts = webData.Split(new string[] { LicenseChecker.DecryptString(16) }, System.StringSplitOptions.None);
            // Three or fewer fields means index 3 does not exist.
            if (parts.Length <= 3)
            {
                tTanChuXiuGaiQiDengZengPin.Text = LicenseChecker.DecryptString(204);
                TanChuXiuGaiQiDengZengPin.IsOpen = true;
                editGiftTimer.Start();
                return;
            }

            System.Console.WriteLine(parts[3]);
            if (parts[3] == LicenseChecker.DecryptString(208))
            {
                tTanChuXiuGaiQiDengZengPin.Text = LicenseChecker.DecryptString(212);
                TanChuXiuGaiQiDengZengPin.IsOpen = true;
                editGiftTimer.Start();
            }
            else
            {
                string link;
                if (TryGetWebLink(parts[3], out link))
                {
                    System.Diagnostics.Process.Start(link);
                }
                else
                {
                    tTanChuXiuGaiQiDengZengPin.Text = LicenseChecker.DecryptString(204);
                    TanChuXiuGaiQiDengZengPin.IsOpen = true;
                    editGiftTimer.Start();
                }
            }
        }

        /// <summary>
        /// Treats null as empty and trims before parsing. Relative text fails the absolute parse,
        /// and any scheme other than http or https is rejected. On success it returns AbsoluteUri,
        /// the normalized form of the parsed address.
        /// </summary>
        private static bool TryGetWebLink(string value, out string link)
        {
            link = null;
            System.Uri uri;
            if (!System.Uri.TryCreate((value ?? "").Trim(), System.UriKind.Absolute, out uri))
                return false;
            if (uri.Scheme != System.Uri.UriSchemeHttp && uri.Scheme != System.Uri.UriSchemeHttps)
                return false;
            link = uri.AbsoluteUri;
            return true;
        }

        private void OnEditGiftFlyoutMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) =>
            TanChuXiuGaiQiDengZengPin.IsOpen = false;

        public void OnEditGiftTimerTick(object sender, System.EventArgs e)
        {
            TanChuXiuGaiQiDengZengPin.IsOpen = false;
            editGiftTimer.Stop();
        }

        /// <summary>
        /// Copies a tree recursively, overwriting files of the same name and keeping files that
        /// exist only in the target. The source is listed before the target is created, so a
        /// missing source throws before anything is made. Paths are joined with the decoded
        /// separator.
        /// </summary>
        public static void CopyDirectory(string source, string target)
        {
            var files = System.IO.Directory.GetFiles(source);
            var directories = System.IO.Directory.GetDirectories(source);
            if (!System.IO.Directory.Exists(target))
            {
                System.IO.Directory.CreateDirectory(target);
            }

            for (int i = 0; i < files.Length; i++)
            {
                var file = files[i];
                System.IO.File.Copy(file, target + LicenseChecker.DecryptString(36) + new System.IO.FileInfo(file).Name, true);
            }

            for (int i = 0; i < directories.Length; i++)
            {
                var directory = directories[i];
                CopyDirectory(directory, target + LicenseChecker.DecryptString(36) + new System.IO.DirectoryInfo(directory).Name);
            }
        }

        /// <summary>
        /// Cuts at the last separator twice. When BaseDirectory ends with the separator, the first
        /// cut drops only that trailing separator and the second drops the last folder name,
        /// yielding the parent of the executable's folder. A string with no separator gives
        /// LastIndexOf -1, and Substring then throws.
        /// </summary>
        public string GetAppFolder()
        {
            var baseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            var folder = baseDirectory.Substring(0, baseDirectory.LastIndexOf(LicenseChecker.DecryptString(36)));
            folder = folder.Substring(0, folder.LastIndexOf(LicenseChecker.DecryptString(36)));
            return folder;
        }

        /// <summary>
        /// Opens the shortcut file that OnLaunchClick just saved, so its target starts with the
        /// saved working directory.
        /// </summary>
        private void StartShortcut()
        {
            System.Diagnostics.Process.Start(GetAppFolder() + LicenseChecker.DecryptString(36) + AppName + LicenseChecker.DecryptString(128));
        }

        /// <summary>
        /// Opens the archive with the system default encoding for entry names and sets the shared
        /// password. It sums sizes, starts the progress thread, and writes each file entry under
        /// the app folder. Flags and timer are set afterwards, then the UI text is reset.
        /// </summary>
        private void ExtractArchive()
        {
            try
            {
                using (var zip = new Ionic.Zip.ZipFile(GetAppFolder() + LicenseChecker.DecryptString(156), System.Text.Encoding.Default))
                {
                    zip.Password = ExpectedPassword ?? "";
                    foreach (Ionic.Zip.ZipEntry entry in zip)
                    {
                        // The total is computed before any writing, so the bar maximum stays fixed
                        // for the whole run.
                        totalBytes += entry.UncompressedSize;
                    }

                    new System.Threading.Thread(ReportProgressLoop).Start();
                    this.Dispatcher.Invoke(ResetProgressMaximum);

                    foreach (Ionic.Zip.ZipEntry entry in System.Linq.Enumerable.Where(zip, item => !item.IsDirectory))
                    {
                        // Entry names may contain subfolders, which is why the parent directory of
                        // the target is created first.
                        string target = GetAppFolder() + LicenseChecker.DecryptString(36) + entry.FileName;
                        int written = 0;
                        try
                        {
                            using (System.IO.Stream reader = entry.OpenReader())
                            {
                                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                                if (System.IO.File.Exists(target))
                                {
                                    // Any existing file is deleted and recreated rather than
                                    // overwritten in place.
                                    System.IO.File.Delete(target);
                                }
                                using (System.IO.FileStream output = System.IO.File.Create(target))
                                {
                                    // Copies in 4,096-byte chunks and counts each chunk, so
                                    // progress advances within large files.
                                    byte[] buffer = new byte[4096];
                                    int read = reader.Read(buffer, 0, buffer.Length);
                                    while (read > 0)
                                    {
                                        output.Write(buffer, 0, read);
                                        extractedBytes += read;
                                        written += read;
                                        read = reader.Read(buffer, 0, buffer.Length);
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Makes progress count the failed entry as complete. For example, a
                            // 10,000-byte entry that fails after 4,096 bytes adds 4,096 in the
                            // loop, then 10,000 here, minus 4,096, for a net of 10,000.
                            extractedBytes += entry.UncompressedSize;
                            extractedBytes -= written;
                            string name = GetEntrySourceName(entry);
                            if (string.IsNullOrEmpty(name))
                            {
                                // Without a readable source name, the exception reaches the outer
                                // catch and ends the whole extraction.
                                throw ex;
                            }
                            // Dispatcher.Invoke rethrows on the calling thread, so a message
                            // containing the decoded text ends the extraction. Any other failure
                            // skips this entry and continues with the next.
                            this.Dispatcher.Invoke(() =>
                            {
                                if (ex.Message.Contains(LicenseChecker.DecryptString(488)))
                                {
                                    throw ex;
                                }
                            });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Marks the run as failed, which keeps startGameTimer from starting, and shows the
                // message from the worker thread.
                isExtracting = false;
                extractionFailed = true;
                System.Windows.MessageBox.Show(ex.Message);
            }

            // Clearing the flag in every path is what ends ReportProgressLoop.
            isExtracting = false;
            if (!extractionFailed)
            {
                // Restarting gives the executable check a full three seconds after extraction
                // ends.
                startGameTimer.Stop();
                startGameTimer.Start();
            }
            this.Dispatcher.Invoke(ResetProgressText);
        }

        /// <summary>
        /// Reports twice per 100 ms pause until isExtracting clears. Any exception, such as one
        /// from a closed dispatcher, silently ends the loop.
        /// </summary>
        private void ReportProgressLoop()
        {
            try
            {
                while (isExtracting)
                {
                    ReportProgress();
                    System.Threading.Thread.Sleep(100);
                    ReportProgress();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread; zeroes the bar and sets its maximum to the byte total just
        /// summed.
        /// </summary>
        private void ResetProgressMaximum()
        {
            success_PB.Value = 0d;
            success_PB.Maximum = totalBytes;
        }

        /// <summary>
        /// Runs on the UI thread after every extraction run, successful or not, zeroing the bar and
        /// showing a decoded idle text.
        /// </summary>
        private void ResetProgressText()
        {
            success_PB.Value = 0d;
            jy_time_TB.Text = LicenseChecker.DecryptString(252);
        }

        /// <summary>
        /// Performs the same steps as ExtractArchive, using its own progress loop and reset
        /// methods, which behave identically.
        /// </summary>
        private void ExtractArchiveUpdate()
        {
            try
            {
                using (var zip = new Ionic.Zip.ZipFile(GetAppFolder() + LicenseChecker.DecryptString(156), System.Text.Encoding.Default))
                {
                    zip.Password = ExpectedPassword ?? "";
                    foreach (Ionic.Zip.ZipEntry entry in zip)
                    {
                        totalBytes += entry.UncompressedSize;
                    }

                    new System.Threading.Thread(ReportUpdateProgressLoop).Start();
                    this.Dispatcher.Invoke(ResetUpdateProgressMaximum);

                    foreach (Ionic.Zip.ZipEntry entry in System.Linq.Enumerable.Where(zip, item => !item.IsDirectory))
                    {
                        string target = GetAppFolder() + LicenseChecker.DecryptString(36) + entry.FileName;
                        int written = 0;
                        try
                        {
                            using (System.IO.Stream reader = entry.OpenReader())
                            {
                                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                                if (System.IO.File.Exists(target))
                                {
                                    System.IO.File.Delete(target);
                                }
                                using (System.IO.FileStream output = System.IO.File.Create(target))
                                {
                                    byte[] buffer = new byte[4096];
                                    int read = reader.Read(buffer, 0, buffer.Length);
                                    while (read > 0)
                                    {
                                        output.Write(buffer, 0, read);
                                        extractedBytes += read;
                                        written += read;
                                        read = reader.Read(buffer, 0, buffer.Length);
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            extractedBytes += entry.UncompressedSize;
                            extractedBytes -= written;
                            string name = GetEntrySourceName(entry);
                            if (string.IsNullOrEmpty(name))
                            {
                                throw ex;
                            }
                            this.Dispatcher.Invoke(() =>
                            {
                                if (ex.Message.Contains(LicenseChecker.DecryptString(488)))
                                {
                                    throw ex;
                                }
                            });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                isExtracting = false;
                extractionFailed = true;
                System.Windows.MessageBox.Show(ex.Message);
            }

            isExtracting = false;
            if (!extractionFailed)
            {
                startGameTimer.Stop();
                startGameTimer.Start();
            }
            this.Dispatcher.Invoke(ResetUpdateProgressText);
        }

        /// <summary>
        /// Behaves like ReportProgressLoop and also stops once isExtracting clears.
        /// </summary>
        private void ReportUpdateProgressLoop()
        {
            try
            {
                while (isExtracting)
                {
                    ReportProgress();
                    System.Threading.Thread.Sleep(100);
                    ReportProgress();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Zeroes the bar and sets its maximum for the run started by the Return key.
        /// </summary>
        private void ResetUpdateProgressMaximum()
        {
            success_PB.Value = 0d;
            success_PB.Maximum = totalBytes;
        }

        /// <summary>
        /// Clears the bar and text after a run started by the Return key.
        /// </summary>
        private void ResetUpdateProgressText()
        {
            success_PB.Value = 0d;
            jy_time_TB.Text = LicenseChecker.DecryptString(252);
        }
    }
}
