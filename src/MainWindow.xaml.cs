/*
 * The main window registers itself as the static Instance, opens the result page with itself as
 * host, and receives the tester's log lines, which it forwards to the class logger.
 */
using System;
using System.Windows;

namespace win11compat {
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, Win11CompatibilityTester.Win11Tester.ITesterInterface  {
		private static readonly Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();
		public static Window Instance = null;

		public MainWindow() {
			MainWindow.Instance = this;
			InitializeComponent();

            log.Info("Opening PageResult");
            new PageResult(this);
        }

        #region interface ITesterInterface
        public void logLine(string sLine) {
            log.Info(sLine);
        }
        #endregion

        private void OnContentRendered(object sender, EventArgs e)
        {
            // Runs the Ash_Inet checks only after the content is rendered, and closes the window
            // if they fail.
            if (Ash_Inet.AshInetManager.StartAllChecks(new System.Windows.Interop.WindowInteropHelper(this).Handle) == false)
            {
                log.Warning("Ash_Inet.AshInetManager.StartAllChecks() failed - closing the windows!");
                Close();
            }
        }
	}
}
