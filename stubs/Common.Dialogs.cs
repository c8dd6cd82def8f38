// Stand-in for the maker's Common library (dialogs): the About dialog and the language selection
// dialog, both with a header at the top and their content on a background brush.
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Ash_Lang2;
using LangID2.Interop;

namespace Common {
	public class AshDialog : Window {
		private readonly ContentControl header = new ContentControl();
		private readonly Border background = new Border() { Padding = new Thickness(12) };
		protected readonly StackPanel Body = new StackPanel();
		private readonly StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };

		public AshDialog() {
			DockPanel inner = new DockPanel();
			DockPanel.SetDock(buttons, Dock.Bottom);
			inner.Children.Add(buttons);
			inner.Children.Add(Body);
			background.Child = inner;

			DockPanel outer = new DockPanel();
			DockPanel.SetDock(header, Dock.Top);
			outer.Children.Add(header);
			outer.Children.Add(background);
			Content = outer;
			ShowInTaskbar = false;
		}

		public object Header {
			get { return header.Content; }
			set { header.Content = value; }
		}

		public Brush BackgroundBrush {
			get { return background.Background; }
			set { background.Background = value; }
		}

		public void CenterOnParent(Window parent) {
			Owner = parent;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		/// <summary>
		/// A confirming button closes the dialog with the result true, the other one with false.
		/// </summary>
		protected void AddButton(string sText, bool bConfirms) {
			Button button = new Button() { Content = sText, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = bConfirms, IsCancel = !bConfirms };
			if (bConfirms) {
				button.Click += delegate { DialogResult = true; };
			}
			buttons.Children.Add(button);
		}
	}

	public class AboutDialog : AshDialog {
		public enum LinkType {
			EulaLink,
			PrivacyLink,
			InformationLink
		}

		public delegate void LinkClickedEventHandler(LinkType type);

		public event LinkClickedEventHandler OnLinkClicked;

		private readonly TextBlock product = new TextBlock() { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
		private readonly TextBlock copyright = new TextBlock() { Margin = new Thickness(0, 4, 0, 12), TextWrapping = TextWrapping.Wrap };

		public AboutDialog(bool bResizable) {
			ResizeMode = bResizable ? ResizeMode.CanResize : ResizeMode.NoResize;
			Body.Children.Add(product);
			Body.Children.Add(copyright);
			addLink("License agreement", LinkType.EulaLink);
			addLink("Privacy policy", LinkType.PrivacyLink);
			addLink("More information", LinkType.InformationLink);
			AddButton("Close", false);
		}

		public string ProductText {
			get { return product.Text; }
			set { product.Text = value; }
		}

		public string ProductCopyright {
			get { return copyright.Text; }
			set { copyright.Text = value; }
		}

		private void addLink(string sText, LinkType type) {
			Hyperlink link = new Hyperlink(new Run(sText));
			link.Click += delegate {
				if (OnLinkClicked != null) {
					OnLinkClicked(type);
				}
			};
			Body.Children.Add(new TextBlock(link));
		}
	}

	public class LanguageDialog : AshDialog {
		private readonly ListBox languages = new ListBox() { MinHeight = 120 };

		/// <summary>
		/// Offers English and each language that has a file of the set sLanguageFile in the
		/// language folder, under the headline and text given, where they aren't empty.
		/// </summary>
		public LanguageDialog(string sLanguageFile, string sHeadline, string sText) {
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			if (sHeadline.Length > 0) {
				Body.Children.Add(new TextBlock() { Text = sHeadline, FontWeight = FontWeights.Bold });
			}
			if (sText.Length > 0) {
				Body.Children.Add(new TextBlock() { Text = sText, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 8) });
			}
			Body.Children.Add(languages);

			addLanguage("en-us");
			string sFolder = ((AshApplication)Application.Current).LanguagePath;
			if (Directory.Exists(sFolder)) {
				foreach (string sFile in Directory.GetFiles(sFolder, sLanguageFile + ".*.lng")) {
					addLanguage(Path.GetFileNameWithoutExtension(sFile).Substring(sLanguageFile.Length + 1));
				}
			}
			AddButton("OK", true);
			AddButton("Cancel", false);
		}

		private void addLanguage(string sID) {
			ListBoxItem item = new ListBoxItem() { Content = new CultureInfo(sID).NativeName, Tag = sID.ToLowerInvariant() };
			languages.Items.Add(item);
			if ((string)item.Tag == AshLangManager.CurrentLanguage.FullID.ToLowerInvariant()) {
				languages.SelectedItem = item;
			}
		}

		/// <summary>
		/// Shows the dialog modally. Returns true when the user confirmed another language, which
		/// is then the current language.
		/// </summary>
		public bool HandleShowModal() {
			if (ShowDialog() != true || languages.SelectedItem == null) {
				return false;
			}
			string sID = (string)((ListBoxItem)languages.SelectedItem).Tag;
			if (sID == AshLangManager.CurrentLanguage.FullID.ToLowerInvariant()) {
				return false;
			}
			AshLangManager.CurrentLanguage = new LanguageID(sID);
			return true;
		}
	}
}
