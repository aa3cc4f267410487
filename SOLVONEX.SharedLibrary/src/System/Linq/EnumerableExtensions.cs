/*
 * Runs an action on each element in order, eagerly. A null sequence or action is rejected with
 * ArgumentNullException before enumeration starts.
 */
namespace System.Linq;

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
    {
        if (enumeration == null) throw new ArgumentNullException("enumeration");
        if (action == null) throw new ArgumentNullException("action");
        foreach (T item in enumeration) action(item);
    }
}
