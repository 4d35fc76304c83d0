/*
 * Dictionary helpers: AddOrUpdate sets a value whether or not the key is there, KeyToIndex gives a
 * key's position in the dictionary's key order (-1 when absent).
 */
using System.Collections.Generic;

public static class DictionaryExtensions
{
    public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key, TValue value)
    {
        self[key] = value;
    }

    public static int KeyToIndex<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key)
    {
        int index = 0;
        foreach (var k in self.Keys)
        {
            if (EqualityComparer<TKey>.Default.Equals(k, key))
            {
                return index;
            }
            index++;
        }
        return -1;
    }
}
