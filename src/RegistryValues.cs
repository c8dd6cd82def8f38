/*
 * Holds the six values that startup passes to InitRegistrationManager, plus langID, the name of
 * the registry value read for the saved language.
 */
namespace win11compat {
	public static class RegistryValues {
		public static readonly string Secret = "REGISTRATION_SECRET_PLACEHOLDER";
		public static readonly string KeyVersion = "A";
		public static readonly string KeyID = "WCCK";
		public static readonly string Val1 = "{485221D1-084D-4B06-AB5F-BD53EE728BAB}";
		public static readonly string Val2 = "{F68B3381-9A0A-4E29-9294-641B7960E6BB}";
		public static readonly string Val3 = "{5C4D97E5-DBE0-49D5-B3FE-83E4D6EC665C}";

		public static readonly string Registry_LanguageId = "langID";
	}
}
