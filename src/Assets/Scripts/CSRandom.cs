using System.Collections.Generic;
using System.Linq;

public static class CSRandom
{
    // One of its two ends, never what lies between.
    public static int Range(int min, int max)
    {
        return UnityEngine.Random.Range(0, 2) == 0 ? min : max;
    }

    // count distinct numbers in [0, max).
    public static List<int> GetRandomNumbers(int count, int max)
    {
        List<int> numbers = Enumerable.Range(0, max).ToList();
        List<int> result = new List<int>();
        while (result.Count < count && numbers.Count > 0)
        {
            int i = UnityEngine.Random.Range(0, numbers.Count);
            result.Add(numbers[i]);
            numbers.RemoveAt(i);
        }
        return result;
    }

    // A number in [min, max] that is none of exclude.
    public static int RandomNumber(int min, int max, params int[] exclude)
    {
        List<int> numbers = Enumerable.Range(min, max - min + 1).Where(n => !exclude.Contains(n)).ToList();
        if (numbers.Count == 0) return min;
        return numbers[UnityEngine.Random.Range(0, numbers.Count)];
    }
}
