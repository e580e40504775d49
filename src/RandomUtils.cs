using System.Collections.Generic;

/// <summary>
/// Random picks on the engine's random generator (so a seeded run repeats): chances, weighted
/// draws, elements of lists and draws without repeats from a bag.
/// </summary>
public static class RandomUtils
{
    /// <summary>
    /// True with the probability given (0 never, 1 always).
    /// </summary>
    public static bool RaffleOff(float probability)
    {
        return UnityEngine.Random.value < probability;
    }

    /// <summary>
    /// Draws an index by the probabilities of the list; -1 when the draw falls past them all
    /// (their sum is under 1).
    /// </summary>
    public static int RaffleOff(IList<float> probabilities)
    {
        float draw = UnityEngine.Random.value;
        float sum = 0f;
        for (int i = 0; i < probabilities.Count; i++)
        {
            sum += probabilities[i];
            if (draw < sum)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// True with the chance in percent, raised by the recovery percent built up by earlier
    /// failed rolls.
    /// </summary>
    public static bool RaffleOffPercent(float percent, float recovery)
    {
        return UnityEngine.Random.value * 100f < percent + recovery;
    }

    /// <summary>
    /// The weights divided by their sum, so they add up to 1 (1,1,2 gives 0.25,0.25,0.5).
    /// All-zero weights stay zero.
    /// </summary>
    public static List<float> Normalize(List<float> weights)
    {
        float sum = 0f;
        foreach (float weight in weights)
        {
            sum += weight;
        }
        List<float> result = new List<float>(weights.Count);
        foreach (float weight in weights)
        {
            result.Add(sum > 0f ? weight / sum : 0f);
        }
        return result;
    }

    /// <summary>
    /// A random element of the list.
    /// </summary>
    public static T GetElement<T>(IList<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Draws a random element out of the bag; an empty bag is first filled again from the
    /// source, so every element comes once before any comes again.
    /// </summary>
    public static T GetUniqueElement<T>(List<T> bag, IList<T> source)
    {
        if (bag.Count == 0)
        {
            bag.AddRange(source);
        }
        int index = UnityEngine.Random.Range(0, bag.Count);
        T element = bag[index];
        bag.RemoveAt(index);
        return element;
    }

    /// <summary>
    /// Takes the first element out of the bag, so elements come in the source's order; an empty
    /// bag is filled again from the source when refill is set, else nothing (default) comes.
    /// </summary>
    public static T GetUniqueOrderedElement<T>(List<T> bag, IList<T> source, bool refill)
    {
        if (bag.Count == 0 && refill)
        {
            bag.AddRange(source);
        }
        if (bag.Count == 0)
        {
            return default(T);
        }
        T element = bag[0];
        bag.RemoveAt(0);
        return element;
    }

    /// <summary>
    /// Splits the amount into that many heaps of random sizes, each at least 1 (fewer heaps when
    /// the amount is smaller), adding up to the amount.
    /// </summary>
    public static List<int> Divide(int amount, int parts)
    {
        List<int> heaps = new List<int>();
        parts = System.Math.Min(parts, amount);
        if (parts <= 0)
        {
            return heaps;
        }
        List<int> cuts = new List<int>();
        while (cuts.Count < parts - 1)
        {
            int cut = UnityEngine.Random.Range(1, amount);
            if (!cuts.Contains(cut))
            {
                cuts.Add(cut);
            }
        }
        cuts.Sort();
        int previous = 0;
        foreach (int cut in cuts)
        {
            heaps.Add(cut - previous);
            previous = cut;
        }
        heaps.Add(amount - previous);
        return heaps;
    }
}
