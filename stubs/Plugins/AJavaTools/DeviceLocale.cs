// Stands in for the phone's locale setting: the GAME_LOCALE environment variable ("en" when unset),
// given as the phone gives it (language and country run together in lower case, e.g. "en", "zhtw"),
// until the game sets its own.
using System;

namespace Zenmetor.AJavaTools
{
    internal static class DeviceLocale
    {
        internal const string LocaleVariable = "GAME_LOCALE";

        static string _set;

        internal static string Get()
        {
            if (_set != null)
                return _set;
            string locale = Environment.GetEnvironmentVariable(LocaleVariable);
            return Normalize(string.IsNullOrEmpty(locale) ? "en" : locale);
        }

        internal static void Set(string language, string country)
        {
            _set = Normalize((language ?? string.Empty) + (country ?? string.Empty));
        }

        static string Normalize(string locale)
        {
            return locale.Replace("-", string.Empty).Replace("_", string.Empty).ToLowerInvariant();
        }
    }
}
