// Stand-in for the maker's LangID2.Interop library: a language identifier such as "en-us".
using System.Globalization;

namespace LangID2.Interop {
	public class LanguageID {
		public LanguageID(string sFullID) {
			FullID = sFullID;
		}

		public string FullID { get; private set; }

		/// <summary>
		/// The system's UI language, e.g. "de-de"; empty where the system names none.
		/// </summary>
		public static LanguageID SystemLanguageID {
			get { return new LanguageID(CultureInfo.InstalledUICulture.Name.ToLowerInvariant()); }
		}
	}
}
