// Stand-in for the SmartLocalization library, which src/ names on a using line only.

namespace SmartLocalization
{
	public class LanguageManager
	{
	}
}
