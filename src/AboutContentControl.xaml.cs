using System.Windows;
using System.Windows.Controls;

namespace win11compat {
	/// <summary>
	/// Interaction logic for AboutContentControl.xaml
	/// </summary>
	public partial class AboutContentControl : UserControl {
		/// <summary>
		/// The XAML declares no content, so this control shows nothing.
		/// </summary>
		public AboutContentControl() {
			InitializeComponent();
		}
	}
}
