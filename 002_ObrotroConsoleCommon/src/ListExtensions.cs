/*
 * Copies collections one element at a time. Each non-null element is replaced by its own Clone
 * result, cast back to the element type, and null elements become default in the copy. The
 * overloads cover observable collections, lists, hash sets and dictionaries. For dictionaries,
 * keys are copied as they are and only values are cloned. How deep each copy goes depends entirely
 * on each element's Clone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Console.Common
{
    public static class ListExtensions
    {
        public static ObservableCollection<T> DeepClone<T>(this ObservableCollection<T> collection) where T : System.ICloneable
        {
            return new ObservableCollection<T>(collection.Select(x => x == null ? default(T) : (T)x.Clone()));
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This method is intended for cloning of Lists")]
        public static List<T> DeepClone<T>(this IList<T> collection) where T : System.ICloneable
        {
            var result = new List<T>(collection.Count);
            foreach (T t in collection)
            {
                result.Add(t == null ? default(T) : (T)t.Clone());
            }
            return result;

        }

        public static HashSet<T> DeepClone<T>(this HashSet<T> collection) where T : System.ICloneable
        {
            // Reusing the source comparer keeps the copy's equality rules. If two clones compare
            // equal, the copy keeps only one of them and ends up smaller than the source.
            var result = collection.Comparer == null ? new HashSet<T>() : new HashSet<T>(collection.Comparer);
            foreach (T t in collection)
            {
                result.Add(t == null ? default(T) : (T)t.Clone());
            }
            return result;
        }

        public static Dictionary<TKey, TValue> DeepClone<TKey, TValue>(this IDictionary<TKey, TValue> collection) where TValue : System.ICloneable
        {
            // The new dictionary uses the default key comparer. Add throws if two source keys are
            // equal under that comparer.
            var result = new Dictionary<TKey, TValue>(collection.Count);
            foreach (KeyValuePair<TKey, TValue> entry in collection)
            {
                result.Add(entry.Key, entry.Value == null ? default(TValue) : (TValue)entry.Value.Clone());
            }
            return result;
        }
    }
}
