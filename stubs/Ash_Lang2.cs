// Stand-in for the maker's Ash_Lang2 library: translations in language files named
// "<set>.<language id>.lng" (e.g. Win11CompatCS.de-de.lng), one "key=text" a line, UTF-8.
// Lang._ gives a key's text in the current language, else the default that the code passes.
using System.Collections.Generic;
using System.IO;
using LangID2.Interop;

namespace Ash_Lang2 {
	public static class AshLangManager {
		private static readonly List<string> fileSets = new List<string>();
		private static LanguageID currentLanguage = new LanguageID("en-us");

		internal static Dictionary<string, string> Texts = new Dictionary<string, string>();

		/// <summary>
		/// Registers the file set sFileName in the folder that sFolderUri names.
		/// </summary>
		public static void AddEx(string sFolderUri, string sFileName) {
			fileSets.Add(Path.Combine(new System.Uri(sFolderUri).LocalPath, sFileName));
			load();
		}

		public static LanguageID CurrentLanguage {
			get { return currentLanguage; }
			set {
				currentLanguage = value;
				load();
			}
		}

		private static void load() {
			Dictionary<string, string> texts = new Dictionary<string, string>();
			foreach (string sFileSet in fileSets) {
				string sFile = sFileSet + "." + currentLanguage.FullID.ToLowerInvariant() + ".lng";
				if (!File.Exists(sFile)) {
					continue;
				}
				foreach (string sLine in File.ReadAllLines(sFile)) {
					int separator = sLine.IndexOf('=');
					if (separator > 0) {
						texts[sLine.Substring(0, separator).Trim()] = sLine.Substring(separator + 1).Trim();
					}
				}
			}
			Texts = texts;
		}
	}
}

namespace Ash_Lang2.Interop {
	public static class Lang {
		public static string _(string sKey, string sDefault) {
			string sText;
			return AshLangManager.Texts.TryGetValue(sKey, out sText) ? sText : sDefault;
		}
	}
}
