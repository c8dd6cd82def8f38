// Stand-in for the maker's Common library (application base class): raises BeforeStartup before
// the StartupUri window opens, and names the language folder and the log folder.
using System;
using System.IO;
using System.Windows;

namespace Common {
	public class AshApplication : Application {
		public enum Features {
			None
		}

		public delegate bool AshStartupEventHandler(object sender, StartupEventArgs e);

		public event AshStartupEventHandler BeforeStartup;

		public AshApplication(Features features) {
		}

		/// <summary>
		/// The Languages folder beside the program.
		/// </summary>
		public string LanguagePath {
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages"); }
		}

		public string LogFolderOverridePath {
			get { return Logging.Classes.LogfileManager.Instance.LogFolder; }
			set { Logging.Classes.LogfileManager.Instance.LogFolder = value; }
		}

		/// <summary>
		/// A BeforeStartup handler that returns false shuts the program down before any window opens.
		/// </summary>
		protected override void OnStartup(StartupEventArgs e) {
			if (BeforeStartup != null && !BeforeStartup(this, e)) {
				StartupUri = null;
				Shutdown();
			}
			base.OnStartup(e);
		}
	}
}
