/*
 * Wraps Ash_Inet registration and web calls. It reports whether the product is a full or trial
 * version, tests whether the shareware type is one of the four VNR kinds, and opens the feedback
 * and help pages.
 */
using System;
using Ash_Inet;
using System.Diagnostics;
using Ash_Lang2;
using Peru;

namespace win11compat {
	public static class AshInetHelper {

		public enum VersionFeatures {
			Unknown = 0,
			TRIAL = 1,
			FULL = 2
		}

		public static VersionFeatures GetVersionFeatures() {
			// Unknown is returned only when the registration query throws. A result of 1 means
			// FULL, and any other value means TRIAL.
			VersionFeatures vf = VersionFeatures.Unknown;
			try {
				if (Ash_Inet2.ainet_RegistrationManagerIsFullVersion() == 1/*TRUE*/) {
					vf = VersionFeatures.FULL;
				}
				else {
					vf = VersionFeatures.TRIAL;
				}
			}
			catch (Exception) {
				vf = VersionFeatures.Unknown;
			}

			return vf;
		}

		public static bool IsVNR() {
			Ash_Inet2.AinetSharewarType art = Ash_Inet2.ainet_RegistrationManagerGetSharewareType();
			switch (art) {
				case Ash_Inet2.AinetSharewarType.SW_VNR: return true;
				case Ash_Inet2.AinetSharewarType.SW_VNR_LITE: return true;
				case Ash_Inet2.AinetSharewarType.SW_VNR_WEB: return true;
				case Ash_Inet2.AinetSharewarType.SW_VNR_WEBLITE: return true;
			}
			return false;
		}

		public static void ExecuteAshInetFeedbackFunction() {
			Ash_Inet.AshInetManager.OpenWebTargetInBrowser("feedback");
		}

		public static string CreateHelpUri(string sHelpTopic) {
			// The tutorials link is built from the product number, the short version and the
			// lowercased language ID.
			return Ash_Inet.AshInetManager.MakeLinkTargetURL("tutorials", Codeman.ProductNumber, Codeman.VersionShort, "", AshLangManager.CurrentLanguage.FullID.ToLower(), "");
		}

		public static void OpenHelp(string sHelpTopic) {
			Peru.Uri uri_help = new Peru.Uri(CreateHelpUri(sHelpTopic));
			// Rebuilds the help URI with sHelpTopic as its final component and copies every other
			// part unchanged, then hands the string to Process.Start.
			Peru.Uri uri_help_topic = new Peru.Uri(uri_help.Scheme, uri_help.Path, uri_help.Host, uri_help.Port, uri_help.UserInfo, uri_help.Query, sHelpTopic);

			ProcessStartInfo psi = new ProcessStartInfo();
			psi.FileName = uri_help_topic.ToString();
			uri_help.Dispose();
			uri_help_topic.Dispose();
			Process.Start(psi);
		}
	}
}
