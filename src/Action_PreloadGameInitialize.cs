/*
 * Queues the game's startup steps and then runs them as a sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Zenmetor.Localization;

public class Action_PreloadGameInitialize : ActionSequence
{
    public override void Start()
    {
        // The first step maps the device locale to the Strings locale, sends a language and
        // country back to the device, and loads the locale mapping.
        Add(new ActionCall(() =>
        {
            string locale = AJavaTools.DeviceInfo.GetDeviceLocale();

            // Only these two codes get a script tag; any other locale keeps its first two
            // characters.
            if (locale == "zhtw")
            {
                Strings.Locale = "zh-Hant";
            }
            else if (locale == "zhcn")
            {
                Strings.Locale = "zh-Hans";
            }
            else
            {
                Strings.Locale = locale.Substring(0, 2);
            }

            string language = Strings.Locale;
            string countryCode = string.Empty;

            // Example: "zhtw" becomes Strings.Locale "zh-Hant", then language "zh" with country
            // "TW"; other locales keep an empty country code.
            switch (language)
            {
                case "zh-Hans":
                    language = "zh";
                    countryCode = "CN";
                    break;

                case "zh-Hant":
                    language = "zh";
                    countryCode = "TW";
                    break;

                default:
                    break;
            }

            AJavaTools.DeviceInfo.SetDeviceLocale(language, countryCode);

            App.LoadLocaleMapping(Strings.Locale);
        }));

        // If reference data supplies actions for this build, each one runs after a one-frame wait,
        // so the steps are spread across frames.
        List<System.Action> actions = Reference.GetActionsForBuild(App.configsPath, "reference");
        if (null != actions)
        {
            for (int i = 0; i < actions.Count; i++)
            {
                Add(new ActionWait1Frame());
                Add(new ActionCall(actions[i]));
            }
        }
        // base.Start runs only after every step has been added, so the locale step always comes
        // before the reference actions.
        base.Start();
    }
}
