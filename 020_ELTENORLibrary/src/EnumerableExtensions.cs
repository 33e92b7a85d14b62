/*
 * Extension helpers over sequences, arrays and hash sets: null-checked iteration, first-match
 * lookup, set and dictionary building, and counting keys then formatting those counts as text.
 * TypeCounts tallies occurrences into a dictionary, which the dictionary overload of
 * TypeCountString sorts and joins; the sequence overload just chains the two. Most helpers check
 * arguments and throw ArgumentNullException, while Filter, RunAction and ContainsAny's test
 * argument treat null as a no-op, default or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Library;

public static class EnumerableExtensions
{
    /// <summary>
    /// Written as an iterator, so these null checks run only when enumeration begins, not at call
    /// time, and each item is projected lazily.
    /// </summary>
    public static IEnumerable<T> SelectObject<T>(this IEnumerable collection, Func<object, T> action)
    {
        if (collection == null)
            throw new ArgumentNullException(nameof(collection));

        if (action == null)
            throw new ArgumentNullException(nameof(action));

        foreach (var item in collection)
            yield return action(item);
    }


    public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
    {
        if (collection == null)
            throw new ArgumentNullException(nameof(collection));

        if (action == null)
            throw new ArgumentNullException(nameof(action));

        foreach (var item in collection)
            action(item);
    }


    public static void ForEachObject(this IEnumerable collection, Action<object> action)
    {
        if (collection == null)
            throw new ArgumentNullException(nameof(collection));

        if (action == null)
            throw new ArgumentNullException(nameof(action));

        foreach (var item in collection)
            action(item);
    }

    /// <summary>
    /// Returns the first match, or default(T) when nothing matches, so a null or zero result cannot
    /// tell "not found" from a matching default item.
    /// </summary>
    public static T FindItem<T>(this IEnumerable<T> collection, Func<T, bool> tester)
    {
        if (collection == null)
            throw new ArgumentNullException(nameof(collection));

        if (tester == null) throw new ArgumentNullException(nameof(tester));

        foreach (var item in collection)
            if (tester(item))
                return item;

        return default;
    }

    /// <summary>
    /// A null element throws from the dictionary key lookup. Example: a, b, a gives a counted twice
    /// and b once.
    /// </summary>
    public static Dictionary<T, int> TypeCounts<T>(this IEnumerable<T> types)
    {
        if (types == null)
            throw new ArgumentNullException(nameof(types));

        var typeCounts = new Dictionary<T, int>();

        foreach (var type in types)
            if (typeCounts.ContainsKey(type))
                typeCounts[type]++;
            else
                typeCounts.Add(type, 1);

        return typeCounts;
    }

    public static string TypeCountString<T>(this Dictionary<T, int> typeCounts,
        IComparer<T> sortComparer,
        Func<T, int, string> typeFormat = null, string joiner = ", ",
        string noneString = "",
        bool capitaliseFirst = true)
    {
        var typesSorted = typeCounts.Keys.ToList();

        // With no keys the result is noneString, passed through CapitaliseFirst unless
        // capitaliseFirst is false; a null noneString stays null.
        if (typesSorted.Count < 1)
        {
            if (!capitaliseFirst)
                return noneString;

            return noneString?.CapitaliseFirst();
        }

        // Without a comparer the keys keep the dictionary's own enumeration order.
        if (sortComparer != null)
            typesSorted.Sort(sortComparer);

        var result = new System.Text.StringBuilder();

        foreach (T type in typesSorted)
        {
            if (result.Length > 0)
                result.Append(joiner);
            // Each entry is the count, a space, then either the key's ToString or typeFormat's
            // text, which also receives the count. Example: cat 2 and dog 1 sorted ordinally with
            // the default joiner give "2 cat, 1 dog" before capitalisation.
            int count = typeCounts[type];
            result.Append($"{count} ");
            result.Append(typeFormat == null ? type.ToString() : typeFormat(type, count));
        }

        if (!capitaliseFirst)
            return result.ToString();

        return result.ToString().CapitaliseFirst();
    }

    public static string TypeCountString<T>(this IEnumerable<T> types,
        IComparer<T> sortComparer,
        Func<T, int, string> typeFormat = null, string joiner = ", ",
        string noneString = "",
        bool capitaliseFirst = true)
    {
        var typeCounts = types.TypeCounts();
        return typeCounts.TypeCountString(sortComparer, typeFormat, joiner, noneString, capitaliseFirst);
    }

    public static Queue<T> ToQueue<T>(this IEnumerable<T> source)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));
        return new Queue<T>(source);
    }

    public static HashSet<T> ToHash<T>(this IEnumerable<T> source)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        var results = new HashSet<T>();

        // Repeated items collapse through HashSet.Add using the default equality comparer.
        using (var enumerator = source.GetEnumerator())
        {
            while (enumerator.MoveNext())
                results.Add(enumerator.Current);
        }

        return results;
    }

    public static HashSet<T> ToHashOrNull<T>(this IEnumerable<T> source)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        // Any is called first, so a non-empty source is enumerated twice; an empty source yields
        // null instead of an empty set.
        return !source.Any() ? null : source.ToHash();
    }


    public static bool ContainsAny<T>(this HashSet<T> hash, IEnumerable<T> test)
    {
        if (hash == null)
            throw new ArgumentNullException(nameof(hash));

        // A null test sequence or an empty set answers false without enumerating anything.
        if (test == null || hash.Count == 0)
            return false;

        foreach (var item in test)
        {
            if (hash.Contains(item))
                return true;
        }

        return false;
    }

    public static Dictionary<TKey, TSource> ToDictionaryDistinct<TSource, TKey>(this IEnumerable<TSource> source,
        Func<TSource, TKey> toKey)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        if (toKey == null)
            throw new ArgumentNullException(nameof(toKey));

        var results = new Dictionary<TKey, TSource>();

        // Repeated keys go through TryInsert rather than Dictionary.Add; which element is kept for
        // a repeated key depends on TryInsert.
        foreach (var item in source)
            results.TryInsert(toKey(item), item);

        return results;
    }

    public static Dictionary<TKey, TElement> ToDictionaryDistinct<TSource, TKey, TElement>(
        this IEnumerable<TSource> source,
        Func<TSource, TKey> toKey, Func<TSource, TElement> toElement)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        if (toKey == null)
            throw new ArgumentNullException(nameof(toKey));

        if (toElement == null)
            throw new ArgumentNullException(nameof(toElement));

        var results = new Dictionary<TKey, TElement>();

        foreach (var item in source)
            results.TryInsert(toKey(item), toElement(item));

        return results;
    }

    public static T Filter<T>(this T src, Func<T, bool> predicate)
    {
        // Both null and the type's default count as empty: Filter(0, x => true) returns 0 without
        // calling the predicate, and a null predicate also gives default.
        if (src != null && !Equals(src, default) && predicate != null)
        {
            if (predicate(src))
                return src;
        }
        return default;
    }

    public static void RunAction<T>(this T src, Action<T> action)
        where T : class
    {
        // A null action does nothing; src is passed on even when it is null.
        action?.Invoke(src);
    }

    public static void SetAllValues<T>(this T[] array, T value)
    {
        if (array == null)
            throw new ArgumentNullException(nameof(array));
        for (int i = 0; i < array.Length; i++)
            array[i] = value;
    }

    public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> property)
    {
        // Items are compared through a GenericPropertyComparer built from the key selector;
        // Distinct keeps the first item of each equal group.
        var propertyComparer = new GenericPropertyComparer<T, TKey>(property);
        return items.Distinct(propertyComparer);
    }

    public static TResult MinOrDefault<TSource, TResult>(this IEnumerable<TSource> source,
        Func<TSource, TResult> selector, TResult defaultIfEmpty)
    {
        // The Any check avoids Min's empty-sequence behaviour, an exception for non-nullable value
        // results; a null source still throws from Any, and a non-empty source is enumerated
        // twice.
        if (!source.Any())
            return defaultIfEmpty;

        return source.Min(selector);
    }

    public static TResult MaxOrDefault<TSource, TResult>(this IEnumerable<TSource> source,
        Func<TSource, TResult> selector, TResult defaultIfEmpty)
    {
        // Same guard as MinOrDefault, returning defaultIfEmpty instead of calling Max on an empty
        // sequence.
        if (!source.Any())
            return defaultIfEmpty;

        return source.Max(selector);
    }
}
