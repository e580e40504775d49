using System;
using System.Collections.Generic;

/// <summary>
/// Language helpers: raising events that may have no subscribers, merging optional fields,
/// reading enums from text and small collection shortcuts.
/// </summary>
public static class LangUtils
{
    /// <summary>
    /// Raises the event if anyone listens to it.
    /// </summary>
    public static void InvokeEvent(this Action handler)
    {
        if (handler != null)
        {
            handler();
        }
    }

    public static void InvokeEvent<T>(this Action<T> handler, T arg)
    {
        if (handler != null)
        {
            handler(arg);
        }
    }

    public static void InvokeEvent<T1, T2>(this Action<T1, T2> handler, T1 arg1, T2 arg2)
    {
        if (handler != null)
        {
            handler(arg1, arg2);
        }
    }

    public static void InvokeEvent<T1, T2, T3>(this Action<T1, T2, T3> handler, T1 arg1, T2 arg2, T3 arg3)
    {
        if (handler != null)
        {
            handler(arg1, arg2, arg3);
        }
    }

    public static void InvokeEvent<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> handler, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        if (handler != null)
        {
            handler(arg1, arg2, arg3, arg4);
        }
    }

    /// <summary>
    /// Takes the other value when it is set; a null other keeps the current one.
    /// </summary>
    public static void Override<T>(ref T value, T other) where T : class
    {
        if (other != null)
        {
            value = other;
        }
    }

    /// <summary>
    /// Parses an enum member by name, ignoring case ("cross" gives CROSS).
    /// </summary>
    public static T StringToEnum<T>(string value)
    {
        return (T)Enum.Parse(typeof(T), value.Trim(), true);
    }

    /// <summary>
    /// The text between the first opening bracket and the closing bracket after it:
    /// ("Spawn [boss_01]", "[", "]") gives "boss_01". Empty when the brackets are not there.
    /// </summary>
    public static string ExtractSubtringInBrackets(string text, string open, string close)
    {
        int start = text.IndexOf(open, StringComparison.Ordinal);
        if (start < 0)
        {
            return string.Empty;
        }
        start += open.Length;
        int end = text.IndexOf(close, start, StringComparison.Ordinal);
        if (end < 0)
        {
            return string.Empty;
        }
        return text.Substring(start, end - start);
    }

    /// <summary>
    /// Appends all elements of the array to the list.
    /// </summary>
    public static void AddArray<T>(List<T> list, T[] array)
    {
        list.AddRange(array);
    }

    /// <summary>
    /// Appends all elements of the collection to the list.
    /// </summary>
    public static void AddCollection<T>(this List<T> list, IEnumerable<T> collection)
    {
        list.AddRange(collection);
    }

    /// <summary>
    /// Packs the dictionary into one line, "key=value" pairs joined by ','; keys and values
    /// must hold neither ',' nor '=' (nor ';', which joins packed dictionaries).
    /// </summary>
    public static string PackDictionaryToString<T>(this Dictionary<string, T> dictionary)
    {
        List<string> pairs = new List<string>(dictionary.Count);
        foreach (KeyValuePair<string, T> pair in dictionary)
        {
            pairs.Add(pair.Key + "=" + pair.Value);
        }
        return string.Join(",", pairs.ToArray());
    }

    /// <summary>
    /// Unpacks a line made by PackDictionaryToString, turning each value back by the parser.
    /// </summary>
    public static Dictionary<string, T> UnPackDictionaryFromString<T>(this string packed, Func<string, T> parse)
    {
        Dictionary<string, T> dictionary = new Dictionary<string, T>();
        if (string.IsNullOrEmpty(packed))
        {
            return dictionary;
        }
        foreach (string pair in packed.Split(','))
        {
            int separator = pair.IndexOf('=');
            dictionary[pair.Substring(0, separator)] = parse(pair.Substring(separator + 1));
        }
        return dictionary;
    }
}
