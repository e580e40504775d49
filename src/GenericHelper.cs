using System.Collections.Generic;

/// <summary>
/// Generic collection helpers.
/// </summary>
public static class GenericHelper
{
    /// <summary>
    /// Makes sure the dictionary has a list for the key, adding an empty one when it has none.
    /// </summary>
    public static void ExpandDictionary<TKey, TValue>(TKey key, Dictionary<TKey, List<TValue>> dictionary)
    {
        if (!dictionary.ContainsKey(key))
        {
            dictionary[key] = new List<TValue>();
        }
    }
}
