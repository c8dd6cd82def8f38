// Stand-in for the maker's Ash_Inet library, its online services (update and message checks,
// licence, problem reports, web links). No server is asked: only the settings that links need are
// kept, links to the maker's web site are built from their arguments, a problem report is copied
// into a folder beside the log, and the licence side always refuses.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Microsoft.Win32;

namespace Ash_Inet {
	public static class AshInetManager {
		private const string sWebSite = "https://www.pelmerel.com/";

		private static string ProductVersion, ProductLang, ProductID;

		/// <summary>
		/// There is no connection to prepare.
		/// </summary>
		public static void Init() {
		}

		public static void SetProductName(string sName) {
		}

		public static void SetProductVersion(string sVersion) {
			ProductVersion = sVersion;
		}

		public static void SetProductLang(string sLanguage) {
			ProductLang = sLanguage;
		}

		public static void SetProductID(string sID) {
			ProductID = sID;
		}

		public static void SetBaseFolder(string sFolder) {
		}

		public static void SetRegistryKey(RegistryHive hive, string sKey) {
		}

		public static void SetUserRegistryKey(RegistryHive hive, string sKey) {
		}

		public static void SetRegisterRegistryKey(RegistryHive hive, string sKey) {
		}

		public static void SetSystemRegistryKey(RegistryHive hive, string sKey) {
		}

		public static void InitRegistrationManager(string sSecret, string sKeyVersion, string sKeyID, string sVal1, string sVal2, string sVal3) {
		}

		/// <summary>
		/// The folder for the log, under the user's local application data.
		/// </summary>
		public static string GetLogPath() {
			string sProgram = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), sProgram, "Logs");
		}

		/// <summary>
		/// There is no server to ask for updates or messages, so the checks have nothing to stop.
		/// </summary>
		public static bool StartAllChecks(IntPtr hwndParent) {
			return true;
		}

		/// <summary>
		/// The address of a target's page (such as "tutorials" or "eula") on the maker's web site.
		/// </summary>
		public static string MakeLinkTargetURL(string sTarget, string sProductID, string sVersion, string sEdition, string sLanguage, string sSource) {
			string sUrl = sWebSite + "link/" + Uri.EscapeDataString(sTarget) + "?product=" + Uri.EscapeDataString(sProductID) + "&version=" + Uri.EscapeDataString(sVersion) + "&lang=" + Uri.EscapeDataString(sLanguage);
			if (sEdition.Length > 0) {
				sUrl += "&edition=" + Uri.EscapeDataString(sEdition);
			}
			if (sSource.Length > 0) {
				sUrl += "&source=" + Uri.EscapeDataString(sSource);
			}
			return sUrl;
		}

		public static void OpenWebTargetInBrowser(string sTarget) {
			Process.Start(new ProcessStartInfo(MakeLinkTargetURL(sTarget, ProductID, ProductVersion, "", ProductLang.ToLower(), "")));
		}
	}

	public static class Ash_Inet2 {
		public const RegistryHive HKEY_LOCAL_MACHINE = RegistryHive.LocalMachine;
		public const RegistryHive HKEY_CURRENT_USER = RegistryHive.CurrentUser;

		private const int menuItemSupport = 5;

		public enum AINET_OPTION {
			OPTION_RETRY_FAILED_TASKS_WITHOUT_TIMESTAMP_CHECK = 1,
			OPTION_CREATE_NPKS_EXPLICIT_IN_UPDATE_INFO = 2
		}

		public enum AinetSharewarType {
			SW_NONE,
			SW_VNR,
			SW_VNR_LITE,
			SW_VNR_WEB,
			SW_VNR_WEBLITE
		}

		private static readonly ILog log = LogfileManager.Instance.GetCurrentClassLogger();
		private static readonly List<string> reportFiles = new List<string>();

		public static void ainet_SetOption(int option, int value) {
		}

		/// <summary>
		/// No licence server answers, so this is never the full version (1).
		/// </summary>
		public static int ainet_RegistrationManagerIsFullVersion() {
			return 0;
		}

		public static AinetSharewarType ainet_RegistrationManagerGetSharewareType() {
			return AinetSharewarType.SW_NONE;
		}

		public static void ainet_ProcessMenuItem(IntPtr hwndParent, int item) {
			if (item == menuItemSupport) {
				AshInetManager.OpenWebTargetInBrowser("support");
			}
		}

		public static void ainet_ProblemReportAddFile(string sFile) {
			reportFiles.Add(sFile);
		}

		/// <summary>
		/// With no server to send to, the report's files are copied into a folder beside the log.
		/// </summary>
		public static void ainet_ProblemReportSend(IntPtr hwndParent) {
			string sFolder = Path.Combine(LogfileManager.Instance.LogFolder, "ProblemReport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
			Directory.CreateDirectory(sFolder);
			foreach (string sFile in reportFiles) {
				File.Copy(sFile, Path.Combine(sFolder, Path.GetFileName(sFile)), true);
			}
			reportFiles.Clear();
			log.Info("Problem report saved in " + sFolder);
		}
	}
}
