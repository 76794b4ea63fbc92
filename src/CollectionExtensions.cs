/*
 * Small helpers for arrays, lists and sequences: running a callback on each item, reading the
 * first or last list item (the type's default on an empty list), and linear search over arrays by
 * equality or predicate.
 */
using System;
using System.Collections.Generic;

public static class CollectionExtensions
{
    /// <summary>
    /// Runs the handler on every item and returns the same sequence so calls can be chained; a lazy
    /// sequence is enumerated here and enumerated again by any later consumer.
    /// </summary>
    public static IEnumerable<T> each<T>(this IEnumerable<T> collection, Action<T> handler)
    {
        foreach (T item in collection)
        {
            handler(item);
        }
        return collection;
    }

    public static void each<T>(this T[] list, Action<T> handler)
    {
        for (int idx = 0; idx < list.Length; idx++)
        {
            handler(list[idx]);
        }
    }
    
    public static void each<T>(this T[] list, Action<int, T> handler)
    {
        for (int idx = 0; idx < list.Length; idx++)
        {
            handler(idx, list[idx]);
        }
    }

    public static void each<T>(this List<T> list, Action<T> handler)
    {
        for (int idx = 0; idx < list.Count; idx++)
        {
            handler(list[idx]);
        }
    }

    public static T FirstItem<T>(this List<T> list)
    {
        if (list.Count > 0)
        {
            return list[0];
        }
        return default(T);
    }

    public static T LastItem<T>(this List<T> list)
    {
        if (list.Count > 0)
        {
            return list[list.Count - 1];
        }
        return default(T);
    }

    public static bool Contains<T>(this T[] array, T element)
    {
        bool result = false;

        // A null array returns false instead of throwing; elements are compared with their own
        // Equals in index order, stopping at the first match.
        if (array != null)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Equals(element))
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first element that passes the test, or default(T) when none does, so for
    /// reference types a miss looks the same as a matched null.
    /// </summary>
    public static T Find<T>(this T[] array, Func<T, bool> test)
    {
        for(int i = 0; i < array.Length; i++)
        {
            if(test(array[i]))
            {
                return array[i];
            }
        }

        return default(T);
    }
}
