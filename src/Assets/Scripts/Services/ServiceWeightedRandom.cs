/*
 * Draws keys from a dictionary by integer weight. From wraps the dictionary itself without copying
 * it, so later changes to it show in later draws. TakeOne leaves out the skipped key and any
 * weight of zero or less, then walks the rest, subtracting weights until the pick falls inside
 * one.
 */
using System.Collections.Generic;
using System.Linq;

public static class ServiceWeightedRandom
{
    public static WeightedRandomizer<T> From<T>(this Dictionary<T, int> weights)
    {
        return new WeightedRandomizer<T>(weights);
    }
}

public class WeightedRandomizer<T>
{
    private readonly Dictionary<T, int> weights;

    public WeightedRandomizer(Dictionary<T, int> weights)
    {
        this.weights = weights;
    }

    // A key drawn by its weight, never skip.
    public T TakeOne(T skip)
    {
        var items = weights.Where(w => !EqualityComparer<T>.Default.Equals(w.Key, skip) && w.Value > 0).ToList();
        int total = items.Sum(w => w.Value);
        // Nothing drawable is left, so the skipped key itself is returned.
        if (total <= 0) return skip;
        // Example: weights a 1 and b 3 give a total of 4; a pick of 0 yields a, and 1 to 3 yield
        // b.
        int pick = UnityEngine.Random.Range(0, total);
        foreach (var item in items)
        {
            if (pick < item.Value) return item.Key;
            pick -= item.Value;
        }
        // pick is always below total, so the loop returns first; this line only gives the method a
        // return on every path.
        return items[items.Count - 1].Key;
    }
}
