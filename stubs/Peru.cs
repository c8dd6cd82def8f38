// Stand-in for the maker's Peru library: URIs split into their parts, the value store in the
// registry key that a "registry:HKEY_CURRENT_USER/..." URI names, and path helpers.
using System;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Peru {
	public class Uri : IDisposable {
		// The parts of a URI as RFC 3986, appendix B, splits them, with the authority split into
		// user info, host and port.
		private static readonly Regex parts = new Regex(@"^(?:([^:/?#]+):)?(?://(?:([^@/?#]*)@)?([^:/?#]*)(?::(\d+))?)?([^?#]*)(?:\?([^#]*))?(?:#(.*))?$");

		public Uri(string sUri) {
			Match m = parts.Match(sUri);
			Scheme = m.Groups[1].Value;
			UserInfo = m.Groups[2].Value;
			// A URI without "//" has no host at all, which null tells from an empty host.
			Host = m.Groups[3].Success ? m.Groups[3].Value : null;
			Port = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : -1;
			Path = m.Groups[5].Value;
			Query = m.Groups[6].Value;
			Fragment = m.Groups[7].Value;
		}

		public Uri(string sScheme, string sPath, string sHost, int port, string sUserInfo, string sQuery, string sFragment) {
			Scheme = sScheme;
			Path = sPath;
			Host = sHost;
			Port = port;
			UserInfo = sUserInfo;
			Query = sQuery;
			Fragment = sFragment;
		}

		public string Scheme { get; private set; }
		public string Path { get; private set; }
		public string Host { get; private set; }
		public int Port { get; private set; }
		public string UserInfo { get; private set; }
		public string Query { get; private set; }
		public string Fragment { get; private set; }

		public override string ToString() {
			string s = Scheme + ":";
			if (Host != null) {
				s += "//" + (string.IsNullOrEmpty(UserInfo) ? "" : UserInfo + "@") + Host + (Port >= 0 ? ":" + Port : "");
			}
			s += Path;
			if (!string.IsNullOrEmpty(Query)) {
				s += "?" + Query;
			}
			if (!string.IsNullOrEmpty(Fragment)) {
				s += "#" + Fragment;
			}
			return s;
		}

		/// <summary>
		/// A URI holds no resources here; Dispose is kept for the callers.
		/// </summary>
		public void Dispose() {
		}
	}

	public static class Pathes {
		/// <summary>
		/// Gives the file URI of a path, e.g. "C:\Program Files\App" gives "file:///C:/Program Files/App".
		/// </summary>
		public static Uri NativePathToUri(string sPath) {
			return new Uri("file", "/" + System.IO.Path.GetFullPath(sPath).Replace('\\', '/').TrimStart('/'), "", -1, "", "", "");
		}
	}

	public static class Utils {
		/// <summary>
		/// This stand-in keeps no global instances, so there is nothing to clean up.
		/// </summary>
		public static void CleanupGlobalInstances() {
		}
	}

	public class ValueStore : IDisposable {
		public enum Access {
			Read,
			ReadWrite
		}

		private const string sCurrentUser = "HKEY_CURRENT_USER/";
		private readonly RegistryKey key;

		private ValueStore(RegistryKey key) {
			this.key = key;
		}

		/// <summary>
		/// Opens the key that a "registry:HKEY_CURRENT_USER/..." URI names, created when the access
		/// is ReadWrite; null when the URI names no such key or it can't be opened.
		/// </summary>
		public static ValueStore CreateValueStore(Uri uri, Access access) {
			if (uri.Scheme != "registry" || !uri.Path.StartsWith(sCurrentUser)) {
				return null;
			}
			return open(Registry.CurrentUser, uri.Path.Substring(sCurrentUser.Length).Replace('/', '\\'), access);
		}

		private static ValueStore open(RegistryKey parent, string sName, Access access) {
			try {
				RegistryKey key = access == Access.ReadWrite ? parent.CreateSubKey(sName) : parent.OpenSubKey(sName);
				return key == null ? null : new ValueStore(key);
			}
			catch (Exception ex) when (ex is UnauthorizedAccessException || ex is SecurityException || ex is IOException) {
				return null;
			}
		}

		public string LoadString(string sName, string sDefault) {
			return key.GetValue(sName, sDefault) as string ?? sDefault;
		}

		public void StoreString(string sName, string sValue) {
			key.SetValue(sName, sValue);
		}

		public ValueStore OpenSubStore(string sName, Access access) {
			return open(key, sName, access);
		}

		public void Dispose() {
			key.Dispose();
		}
	}
}
