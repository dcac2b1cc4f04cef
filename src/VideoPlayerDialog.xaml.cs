/*
 * A MahApps Metro dialog that downloads a text document and uses it to fill its labels, play a
 * video and open or copy links. The address is MainWindow2.TitleTextBlock.Text followed by a
 * suffix from LicenseChecker. The reply is split on a separator, and fixed positions in the result
 * feed each feature. Every handler downloads the document again on its own, and any network or
 * decoding failure leaves the text empty. An empty text splits into a single element, so each
 * handler falls into its short-reply branch. LoadInfo sets mediaEnabled before calling LoadMedia,
 * which stops playback while that flag is false.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Net;
using System.IO;

namespace Internal
{
    /// <summary>
    /// VideoPlayerDialog.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayerDialog : CustomDialog
    {
        public VideoPlayerDialog()
        {
            InitializeComponent();
        }

        public VideoPlayerDialog(MetroWindow owner) : this()
        {
            ownerWindow = owner;
        }

		/// <summary>
		/// Set to true only in LoadInfo; LoadMedia reads it to decide between stopping the video
		/// and loading a new source.
		/// </summary>
		bool mediaEnabled = false;

		/// <summary>
		/// Assigned only by the owner constructor; CloseButton_Click passes it to DialogManager.
		/// </summary>
		private MetroWindow ownerWindow;

		private void ExpandDialog(object sender, RoutedEventArgs e)
		{
			// Walks the dialog's visual tree by child index: the first child is a Grid, whose
			// second child is a three-column Grid. Zeroing the outer columns and the inner margin
			// lets the middle column take the full width, and any other layout makes these casts
			// or the column indexes throw.
			Grid root = (Grid)VisualTreeHelper.GetChild(this, 0);
			var content = (Grid)VisualTreeHelper.GetChild(root, 1);
			var inner = (Grid)VisualTreeHelper.GetChild(content, 0);
			inner.Margin = new Thickness(0, 0, 0, 0);
			content.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
			content.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
		}

		private void LoadInfo(object sender, RoutedEventArgs e)
		{
			// Returns at once when IsLicenseValid(136) reports true, so the fields and media are
			// left untouched in that case.
			if (LicenseChecker.IsLicenseValid(136))
				return;
			mediaEnabled = true;
			LoadMedia();
			string text = string.Empty;
            try
            {
                // GetResponse blocks the calling UI thread until the server answers or fails. The
                // reader's encoding name also comes from LicenseChecker.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MainWindow2.TitleTextBlock.Text + LicenseChecker.DecryptString(4));
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                System.IO.Stream stream = response.GetResponseStream();
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(LicenseChecker.DecryptString(8)));
                text = reader.ReadToEnd();
                reader.Close();
                stream.Close();
            }
            catch (Exception)
            {
            }
			string[] parts = text.Split(new string[] { LicenseChecker.DecryptString(16) }, StringSplitOptions.None);
			// Index 45 is the highest one read below, so at least 46 parts are needed. An empty or
			// failed download gives one part and shows the fallback text with the panel collapsed.
			if (parts.Length <= 45)
			{
				StatusText.Text = LicenseChecker.DecryptString(472);
				LinkRun.Text = LicenseChecker.DecryptString(472);
				UrlText.Text = LicenseChecker.DecryptString(472);
				InfoPanel.Visibility = Visibility.Collapsed;
				return;
			}
			Console.WriteLine(parts[0]);
			StatusText.Text = parts[1];
			DetailText.Text = parts[2];
			LinkRun.Text = parts[3];
			// Parts 4 to 14 and 23 to 44 are not read here; other handlers use parts 25 and 30.
			UrlText.Text = parts[15];
			ErrorText.Text = parts[16];
			HeaderText.Text = parts[17];
			SubtitleText.Text = parts[18];
			NoteText.Text = parts[19];
			FooterText.Text = parts[20];
			CaptionText.Text = parts[21];
			VersionText.Text = parts[22];
			// Stored so OpenUpdateLink_Click can open it later without downloading again.
			WangZhi.Text = parts[45];
			InfoPanel.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// An EventArgs-typed wrapper, so LoadMedia can be attached to events with that signature.
		/// </summary>
		public void ReloadMedia(object sender, EventArgs e)
		{
            LoadMedia();
		}

		/// <summary>
		/// 获取音频
		/// </summary>
		public void LoadMedia()
		{
			// Unlike the other handlers, this check returns when IsLicenseValid(140) reports
			// false.
			if (!LicenseChecker.IsLicenseValid(140))
				return;
			if (!mediaEnabled)
			{
				shipin1.Stop();
				return;
			}
			string text = string.Empty;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MainWindow2.TitleTextBlock.Text + LicenseChecker.DecryptString(4));
				System.Net.HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				System.IO.Stream stream = response.GetResponseStream();
				System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(LicenseChecker.DecryptString(8)));
				text = reader.ReadToEnd();
				reader.Close();
				stream.Close();
			}
			catch (Exception)
			{
			}

			string[] lines = text.Split(new string[] { LicenseChecker.DecryptString(16) }, StringSplitOptions.None);
			// Part 25 holds the video address. A reply with 25 or fewer parts, or an empty entry,
			// clears the source instead of playing. new Uri throws for a value that is not an
			// absolute URI.
			if (lines.Length <= 25 || lines[25].Length == 0)
			{
				shipin1.Source = null;
				return;
			}
			Console.WriteLine(lines[25]);
			shipin1.Source = new Uri(lines[25]);
			shipin1.Play();
		}

		private void MuteButton_Click(object sender, RoutedEventArgs e)
		{
			// The two sound icons are swapped so that only one is visible at a time; the pause and
			// play handlers below swap kaishi and zanting the same way.
			shengyinkai.Visibility = Visibility.Visible;
			shengyinguan.Visibility = Visibility.Collapsed;
			shipin1.IsMuted = true;
		}

		private void UnmuteButton_Click(object sender, RoutedEventArgs e)
		{
			shengyinguan.Visibility = Visibility.Visible;
			shengyinkai.Visibility = Visibility.Collapsed;
			shipin1.IsMuted = false;
		}

		private void PauseButton_Click(object sender, RoutedEventArgs e)
		{
			kaishi.Visibility = Visibility.Visible;
			zanting.Visibility = Visibility.Collapsed;
			shipin1.Pause();
		}

		private void PlayButton_Click(object sender, RoutedEventArgs e)
		{
			zanting.Visibility = Visibility.Visible;
			kaishi.Visibility = Visibility.Collapsed;
			shipin1.Play();
		}

		private void OpenHyperlink_Click(object sender, RoutedEventArgs e)
		{
			// Expects the handler to be attached to a Hyperlink whose NavigateUri is set.
			Hyperlink link = sender as Hyperlink;
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(link.NavigateUri.AbsoluteUri));
		}

		private void OpenUpdateLink_Click(object sender, RoutedEventArgs e)
		{
			// WangZhi only holds a downloaded value once LoadInfo has shown InfoPanel, so a hidden
			// panel means there is nothing to open.
			if (InfoPanel.Visibility != Visibility.Visible)
				return;
			Uri updateUri;
			if (!TryGetWebLink(WangZhi.Text, out updateUri))
				return;
			System.Diagnostics.Process.Start(updateUri.AbsoluteUri);
		}

		private static bool TryGetWebLink(string value, out Uri uri)
		{
			// Accepts only absolute http or https addresses. A relative path fails TryCreate, and
			// a scheme such as ftp fails the scheme test.
			return Uri.TryCreate(value, UriKind.Absolute, out uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		private void OpenMenuLink_Click(object sender, RoutedEventArgs e)
		{
			if (LicenseChecker.IsLicenseValid(144))
				return;
			string text = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MainWindow2.TitleTextBlock.Text + LicenseChecker.DecryptString(4));
                System.Net.HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                System.IO.Stream stream = response.GetResponseStream();
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(LicenseChecker.DecryptString(8)));
                text = reader.ReadToEnd();
                reader.Close();
                stream.Close();
            }
            catch (Exception)
            {
            }
			string[] parts = text.Split(new string[] { LicenseChecker.DecryptString(16) }, StringSplitOptions.None);
			// Part 30 is the menu link, so at least 31 parts are required; otherwise a message is
			// shown.
			if (parts.Length <= 30)
			{
				System.Windows.MessageBox.Show(LicenseChecker.DecryptString(476));
				return;
			}
			Console.WriteLine(parts[30]);
			Uri menuUri;
			if (!TryGetWebLink(parts[30], out menuUri))
				return;
			System.Diagnostics.Process.Start(menuUri.AbsoluteUri);
		}

		private void 复制菜单链接(object sender, RoutedEventArgs e)
		{
			if (LicenseChecker.IsLicenseValid(148))
				return;
			string text = string.Empty;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MainWindow2.TitleTextBlock.Text + LicenseChecker.DecryptString(4));
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				System.IO.Stream stream = response.GetResponseStream();
				System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(LicenseChecker.DecryptString(8)));
				text = reader.ReadToEnd();
				reader.Close();
				stream.Close();
			}
			catch (Exception)
			{
			}
			string[] parts = text.Split(new string[] { LicenseChecker.DecryptString(16) }, StringSplitOptions.None);
            if (parts.Length <= 30)
            {
				System.Windows.MessageBox.Show(LicenseChecker.DecryptString(476));
				return;
			}
			Console.WriteLine(parts[30]);
			// Copies part 30 as received, without the TryGetWebLink check that OpenMenuLink_Click
			// applies.
			Clipboard.SetDataObject(parts[30]);
			System.Windows.MessageBox.Show(LicenseChecker.DecryptString(196));
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			// The hide call is not awaited, so the handler returns before the dialog has finished
			// closing.
			DialogManager.HideMetroDialogAsync(ownerWindow, this);
		}

	}
}
