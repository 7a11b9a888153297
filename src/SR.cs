/*
 * Wraps resource-string lookup for this library's error messages. Each SR member passes a key from
 * Keys to one shared ResourceManager and formats any argument into the text it finds. The culture
 * is a single static setting shared by all callers.
 */
namespace ShareServer.ServerLibrary
{
	internal class SR
	{
		internal static System.Globalization.CultureInfo Culture
		{
			get { return Keys.Culture; }
			set { Keys.Culture = value; }
		}
		
		internal static string NullOrEmptyParameterMessage
		{
			get { return Keys.GetString(Keys.NullOrEmptyParameterMessage); }
		}

		internal static string AliasNotFound(string aliasName)
		{
			return Keys.GetString(Keys.AliasNotFound, aliasName);
		}

		internal static string ConfigureFileNotFound(string fileName)
		{
			return Keys.GetString(Keys.ConfigureFileNotFound, fileName);
		}

		internal static string DirectoryNotFoundMessage(string directoryName)
		{
			return Keys.GetString(Keys.DirectoryNotFoundMessage, directoryName);
		}

		internal static string DuplicateAliasFound(string aliasName)
		{
			return Keys.GetString(Keys.DuplicateAliasFound, aliasName);
		}

		internal static string FileNotFoundMessage(string fileName)
		{
			return Keys.GetString(Keys.FileNotFoundMessage, fileName);
		}

		internal static string NullPathFound(string fileName)
		{
			return Keys.GetString(Keys.NullPathFound, fileName);
		}
		
		internal class Keys
		{
			internal const string AliasNotFound = "AliasNotFound";
			internal const string ConfigureFileNotFound = "ConfigureFileNotFound";
			internal const string DirectoryNotFoundMessage = "DirectoryNotFoundMessage";
			internal const string DuplicateAliasFound = "DuplicateAliasFound";
			internal const string FileNotFoundMessage = "FileNotFoundMessage";
			internal const string NullOrEmptyParameterMessage = "NullOrEmptyParameterMessage";
			internal const string NullPathFound = "NullPathFound";
			
			/// <summary>
			/// The ResourceManager is built from typeof(SR), so strings are looked up in resources
			/// named after that type.
			/// </summary>
			private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(typeof(SR));
			/// <summary>
			/// Null makes the ResourceManager use the current thread's UI culture.
			/// </summary>
			private static System.Globalization.CultureInfo _culture = null;

			internal static System.Globalization.CultureInfo Culture
			{
				get { return _culture; }
				set { _culture = value; }
			}

			internal static string GetString(string key)
			{
				return resourceManager.GetString(key, _culture);
			}

			internal static string GetString(string key, params object[] args)
			{
				// If the key is missing, GetString returns null and string.Format throws
				// ArgumentNullException. Otherwise the arguments fill the placeholders in the text
				// it finds.
				return string.Format(resourceManager.GetString(key, _culture), args);
			}
		}
	}
}
