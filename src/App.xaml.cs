/*
 * Runs the application's startup sequence before the window opens: it points the log folder at
 * Ash_Inet's log path, opens a read-write registry value store under the user's product key,
 * registers the language files, picks the current language and configures Ash_Inet. The static
 * valueStore field is shared by these steps and by openSubValueStore, and it is released in
 * OnExit. Unhandled dispatcher exceptions are logged and sent as a problem report.
 */
namespace win11compat {
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Common.AshApplication {
		private static readonly Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();
		public static App Instance = null;

		public App()
			: base(Features.None) {
			// Hooks the startup sequence into the base class's BeforeStartup event; Instance gives
			// other code access to this application object.
			this.BeforeStartup += new AshStartupEventHandler(App_BeforeStartup);
			Instance = this;
		}

		private bool App_BeforeStartup(object sender, System.Windows.StartupEventArgs e) {
			((Common.AshApplication)Current).LogFolderOverridePath = Ash_Inet.AshInetManager.GetLogPath();
			// The order matters: setCurrentLanguage reads from the value store, and initAshInet
			// passes CurrentLanguage.FullID to SetProductLang, so the store and the language must
			// be set first.
			initValueStore();
			initLangs();
			setCurrentLanguage();
			initAshInet();
			return true;
		}

		private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
			log.Error("Unhandled Exception:");
			Common.Logging.Classes.LogfileManager.Instance.LogException(e.Exception);
			// Attaches each file that ActualLogAndAllCrashes returns to the problem report before
			// the report is sent.
			foreach (string sFile in Common.Logging.Classes.LogfileManager.Instance.ActualLogAndAllCrashes()) {
				Ash_Inet.Ash_Inet2.ainet_ProblemReportAddFile(sFile);
			}
			// Parents the report to the main window's native handle. Setting Handled to true stops
			// WPF from shutting the application down on this exception.
			Ash_Inet.Ash_Inet2.ainet_ProblemReportSend(new System.Windows.Interop.WindowInteropHelper(win11compat.MainWindow.Instance).Handle);
			e.Handled = true;
		}

		private void initAshInet() {
			log.Info("initAshInet()");
			Ash_Inet.AshInetManager.Init();
			Ash_Inet.AshInetManager.SetProductName(Codeman.ApplicationName);
			Ash_Inet.AshInetManager.SetProductVersion(Codeman.VersionShort);
			Ash_Inet.AshInetManager.SetProductLang(Ash_Lang2.AshLangManager.CurrentLanguage.FullID);
			Ash_Inet.AshInetManager.SetProductID(Codeman.ProductNumber);
			Ash_Inet.AshInetManager.SetBaseFolder(System.Windows.Forms.Application.StartupPath);
			// For example, if WindowsRegistryKey is Software\Vendor\Product, both the machine key
			// and the user key become Software\Vendor\Product\ash_inet.
			Ash_Inet.AshInetManager.SetRegistryKey(Ash_Inet.Ash_Inet2.HKEY_LOCAL_MACHINE, string.Format("{0}\\{1}", Codeman.WindowsRegistryKey, "ash_inet"));
			Ash_Inet.AshInetManager.SetUserRegistryKey(Ash_Inet.Ash_Inet2.HKEY_CURRENT_USER, string.Format("{0}\\{1}", Codeman.WindowsRegistryKey, "ash_inet"));
			Ash_Inet.AshInetManager.SetRegisterRegistryKey(Ash_Inet.Ash_Inet2.HKEY_CURRENT_USER, @"Software\Microsoft");
			Ash_Inet.AshInetManager.SetSystemRegistryKey(Ash_Inet.Ash_Inet2.HKEY_CURRENT_USER, string.Format("{0}\\{1}", Codeman.WindowsRegistryKey, "ash_inet"));

			// Runs after Init and the key setup above, passing all six constants from
			// RegistryValues.
			Ash_Inet.AshInetManager.InitRegistrationManager(RegistryValues.Secret, RegistryValues.KeyVersion, RegistryValues.KeyID, RegistryValues.Val1, RegistryValues.Val2, RegistryValues.Val3);

			Ash_Inet.Ash_Inet2.ainet_SetOption((int)Ash_Inet.Ash_Inet2.AINET_OPTION.OPTION_RETRY_FAILED_TASKS_WITHOUT_TIMESTAMP_CHECK, 1/*TRUE*/);
			Ash_Inet.Ash_Inet2.ainet_SetOption((int)Ash_Inet.Ash_Inet2.AINET_OPTION.OPTION_CREATE_NPKS_EXPLICIT_IN_UPDATE_INFO, 1/*TRUE*/);
		}

		private void initLangs() {
			log.Info("initLangs()");
			// Each call registers one named language set from the same language folder. The
			// folder's native path is converted to a URI string first.
			Ash_Lang2.AshLangManager.AddEx(Peru.Pathes.NativePathToUri(base.LanguagePath).ToString(), "peru");
			Ash_Lang2.AshLangManager.AddEx(Peru.Pathes.NativePathToUri(base.LanguagePath).ToString(), "ashinet3");
			Ash_Lang2.AshLangManager.AddEx(Peru.Pathes.NativePathToUri(base.LanguagePath).ToString(), "CommonCS");
			Ash_Lang2.AshLangManager.AddEx(Peru.Pathes.NativePathToUri(base.LanguagePath).ToString(), "Win11CompatCS");
		}

		private void setCurrentLanguage() {
			log.Info("setCurrentLanguage()");
			// A saved langID value takes priority over the system language's FullID, which is used
			// as the default. An empty result falls back to en-us.
			string sLangID = App.valueStore.LoadString(RegistryValues.Registry_LanguageId, LangID2.Interop.LanguageID.SystemLanguageID.FullID);
			if (sLangID.Length == 0) {
				sLangID = "en-us";
			}

			Ash_Lang2.AshLangManager.CurrentLanguage = new LangID2.Interop.LanguageID(sLangID);
		}

		private static void initValueStore() {
			log.Info("initValueStore()");
			// Backslashes become slashes so that the key forms a URI path. For example,
			// Software\Vendor\Product gives registry:HKEY_CURRENT_USER/Software/Vendor/Product.
			string sUri_CurrentUser_Software = "registry:HKEY_CURRENT_USER/" + Codeman.WindowsRegistryKey.Replace(@"\", "/");
			Peru.Uri uri_CurrentUser_Software = new Peru.Uri(sUri_CurrentUser_Software);
			valueStore = Peru.ValueStore.CreateValueStore(uri_CurrentUser_Software, Peru.ValueStore.Access.ReadWrite);
			// A failure is only logged; openSubValueStore then returns null.
			if (valueStore == null) {
				log.Error("valuestore is null. Uri: " + sUri_CurrentUser_Software);
			}
			uri_CurrentUser_Software.Dispose();

		}


		public static Peru.ValueStore ValueStore {
			get { return valueStore; }
		}

		/// <summary>
		/// Returns null when the root store is missing, so callers must check the result.
		/// </summary>
		public static Peru.ValueStore openSubValueStore(string sName, Peru.ValueStore.Access access = Peru.ValueStore.Access.ReadWrite) {
			if (valueStore == null) {
				return null;
			}
			return valueStore.OpenSubStore(sName, access);
		}

		static Peru.ValueStore valueStore = null;

		protected override void OnExit(System.Windows.ExitEventArgs e) {
			log.Info("OnExit()");

			// clean up over here ......
			if (valueStore != null) {
				// Nulling the field after disposal makes later openSubValueStore calls return null
				// rather than touch a disposed store.
				valueStore.Dispose();
				valueStore = null;
			}

			Peru.Utils.CleanupGlobalInstances();
			base.OnExit(e);
		}
	}
}
