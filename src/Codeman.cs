using System.Windows;
using System.Windows.Threading;

namespace win11compat
{
    /// <summary>
    /// Static class that contains compilation-related informations about this assembly.
    /// </summary>
    internal static class Codeman
    {
        public static string ProductNumber = "1804";

        public static string ObjectName = "win11compat";

        public static string ModuleName = "win11compat";

        public static string VersionShort = "1.0.2";

        public static string VersionLong = "1.0.2.16 (1804)";

        /// <summary>
        /// Static initializers run in textual order, so VersionShort and VersionLong must stay
        /// above the three fields copied from them, or those fields would be null. The copies are
        /// taken once, so assigning VersionShort later does not change them.
        /// </summary>
        public static string UpdateVersionShort = VersionShort;

        public static string DisplayVersionShort = VersionShort;

        public static string DisplayVersionLong = VersionLong;

        public static string WindowsRegistryKey = @"Software\Pelmerel\Pelmerel Windows 11 Compatibility Check";

        /// <summary>
        /// Same path as WindowsRegistryKey without the leading Software segment.
        /// </summary>
        public static string WindowsRegistryKeyNoSoftware = @"Pelmerel\Pelmerel Windows 11 Compatibility Check";

        public static string ApplicationName = "Pelmerel Windows 11 Compatibility Check";

        public static string ApplicationNameNoSpace = "PelmerelWindows11CompatibilityCheck";

        public static string ApplicationCompany = "Pelmerel";

        public static string ApplicationCopyright = "Copyright (C) 2008-2021 Pelmerel Technology GmbH Co. KG";
    }
}
