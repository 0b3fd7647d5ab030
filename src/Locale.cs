using UnityEngine;

/// <summary>
/// The language texts are shown in; the names match HttpLanguage.name.
/// </summary>
public static class Locale
{
	public enum Lang { RU, EN }

	public static Lang currentLanguage;

	/// <summary>
	/// Reads the language the settings saved, 1-based as UISettings.ApplyLang writes it (1 = RU).
	/// </summary>
	public static void Init()
	{
		currentLanguage = (Lang)(PlayerPrefs.GetInt("lang", 1) - 1);
	}
}
