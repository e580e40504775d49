using System.Globalization;
using Zenmetor.Localization;

/// <summary>
/// Start-up of the string tables and number formatting for labels. In the global namespace, as App
/// calls it without importing Zenmetor.Localization.
/// </summary>
public static class LocalizationUtils
{
	/// <summary>
	/// Loads the string tables of the current locale (English until a locale is set).
	/// </summary>
	public static void Init()
	{
		Strings.Reload();
	}

	/// <summary>
	/// The number with its digits split into groups of three: 1234567 reads "1,234,567".
	/// </summary>
	public static string SplitNumericDigits(long value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}
}
