/*
 * Bulk-insert helpers for ICollection<T> and IDictionary that enumerate the source once and add
 * item by item.
 */
namespace System.Collections.Generic;

public static class CollectionExtensions
{
    /// <summary>
    /// Clears first, so the collection ends up holding only the new items. If enumerating the
    /// source throws, the old items are already gone.
    /// </summary>
    public static void AddNewRange<T>(this ICollection<T> collection, IEnumerable<T> itemsToAdd)
    {
        collection.Clear();
        foreach (var item in itemsToAdd)
        {
            collection.Add(item);
        }
    }

    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> itemsToAdd)
    {
        foreach (var item in itemsToAdd)
        {
            collection.Add(item);
        }
    }

    /// <summary>
    /// Uses the indexer, so a duplicate key overwrites instead of throwing and the last pair for a
    /// key wins.
    /// </summary>
    public static void AddRange<TKey, TObject>(this IDictionary<TKey, TObject> dictionary, IEnumerable<KeyValuePair<TKey, TObject>> itemsToAdd)
    {
        foreach (var item in itemsToAdd)
        {
            dictionary[item.Key] = item.Value;
        }
    }
}
