// Stand-in for the SmartLocalization library, which src/ names on a using line only.

namespace SmartLocalization
{
	/// <summary>
	/// The texts of the current language by key. No language file is loaded here, so a key has no text.
	/// </summary>
	public class LanguageManager
	{
		static readonly LanguageManager _Instance = new LanguageManager();

		public static LanguageManager Instance { get { return _Instance; } }

		/// <summary>
		/// The text for the key, or null when the language has none.
		/// </summary>
		public string GetTextValue(string key)
		{
			return null;
		}
	}
}
