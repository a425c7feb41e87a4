using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Extension helpers for lists, sequences and dictionaries.
    /// </summary>
    public static class ListUtilities
    {
        /// <summary>
        /// Removes items from a <see cref="IList{T}"/> that satisfy the
        /// given condition.
        /// WARNING: This method  iterates over all of the items in a list
        /// (O(n)) and is recommended
        /// to only be used for lists of less than 20 items.
        /// 
        /// </summary>
        /// <typeparam name="T">The type of items in the list</typeparam>
        /// <param name="items">The list to iterate over.  Must not be null.</param>
        /// <param name="shouldRemove">
        /// A specifier of whether to remove a specific item from the list.
        /// </param>
        public static void RemoveItems<T>(this IList<T> items, Predicate<T> shouldRemove)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            if (shouldRemove == null)
                throw new ArgumentNullException("shouldRemove");

            // The loop runs backwards so RemoveAt only shifts items that have already been
            // visited; a forward loop would skip the item after each removal.
            for (int index = items.Count - 1; index >= 0; index--)
            {
                if (shouldRemove(items[index]))
                {
                    items.RemoveAt(index);
                }
            }
        }

        public static void RemoveItems<T>(this IList<T> items, IEnumerable<T> itemsToRemove)
        {
            if (itemsToRemove == null)
                throw new ArgumentNullException("itemsToRemove");

            // Membership is decided by the comparer passed here, not by T's own Equals. The set
            // also makes each lookup constant-time instead of a scan of itemsToRemove.
            HashSet<T> removeHash = new HashSet<T>(itemsToRemove, new ObjectReferenceEqualityComparer<T>());

            RemoveItems(items, removeHash.Contains);
        }


        /// <summary>
        /// Adds all items to this list.
        /// </summary>
        /// <typeparam name="T">the types of items in the list</typeparam>
        /// <param name="list">a list.  Must not be null.</param>
        /// <param name="items">an IEnumerable of items to add..  May be null.</param>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            // A null source is a no-op rather than an error.
            if (items == null)
                return;

            foreach (T item in items)
            {
                list.Add(item);
            }
        }


        /// <summary>
        /// Clears this list and then adds all of the items from the other 
        /// items into this list.
        /// </summary>
        /// <typeparam name="T">The type of elements in this list</typeparam>
        /// <param name="list">an IList.  Must not be null</param>
        /// <param name="items">an IEnumerable.  May be null</param>
        public static void ClearAndAddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            // The list is cleared before it is read from. If items is a lazy query over this same
            // list, it will see an empty list and the result stays empty. A null items leaves the
            // list empty.
            list.Clear();

            AddRange(list, items);
        }


        /// <summary>
        /// Invokes the action appled to the enumerable
        /// </summary>
        /// <typeparam name="T">List type</typeparam>
        /// <param name="list">The list.</param>
        /// <param name="action">The action.</param>
        public static void ForEach<T>(this IEnumerable<T> list, Action<T> action)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            if (action == null)
                throw new ArgumentNullException("action");

            // A List<T> calls its own ForEach instance method, because instance methods take
            // precedence over this extension.
            foreach (T item in list)
            {
                action(item);
            }
        }


        /// <summary>
        /// Converts the list to a string.  This is done by converting each object
        /// to a string by calling ToString(), then concatenating with a ',' character separating
        /// each item.
        /// <para>
        /// if removeDuplicates is set, then all duplicates are removed from the list, prior to 
        /// converting the objects to a string, however the sortItems flag will determine if the
        /// remaining items are sorted.  If you want to guarantee uniqueness and also sort the list, then
        /// you must call both (or ToList() a range that you sorted prior to calling this method
        /// </para>
        /// </summary>
        /// <typeparam name="T">List value for the ToStringMethod</typeparam>
        /// <param name="items">the list of objects</param>
        /// <param name="removeDuplicates">weather or not remove any items that toString method is the same</param>
        /// <returns>a string that represents the list.  empty string for an empty or null collectoin</returns>
        public static string ValuesAsString<T>(this IEnumerable<T> items, bool removeDuplicates)
        {
            // removeDuplicates also drives sortItems, so asking for unique values always sorts
            // them as well. The comparison is always case-insensitive.
            return items.ValuesAsString(removeDuplicates, removeDuplicates, true);
        }

        /// <summary>
        /// Converts each items ToString() method and writes each one seperated by a comma
        /// to a string, returning the value.
        /// </summary>
        /// <param name="items">the list of objects</param>
        /// <param name="removeDuplicates">removes any items that toString method is the same</param>
        /// <param name="sortItems">sorts all items by ToString() Value</param>
        /// <param name="caseInsensitive">If true, and sortItems is also true, sorts items without taking character case into account.</param>
        /// <returns>a string that represents the list.  empty string for an empty or null collectoin</returns>
        public static string ValuesAsString<T>(this IEnumerable<T> items, bool removeDuplicates, bool sortItems, bool caseInsensitive)
        {
            // Null and empty input both return the same resource text rather than building an
            // empty string.
            if (items == null)
                return CommonResources.EmptyField;

            // The source is materialised once so that a lazy sequence is enumerated only once.
            List<T> itemList = items.ToList();

            if (!itemList.Any())
                return CommonResources.EmptyField;

            IEnumerable<string> valueList;

            if (removeDuplicates)
            {
                // Need to convert the items into a list of strings
                List<string> uniqueValues = new List<string>();

                // Use a hash set to guarantee the items in the list are unique
                HashSet<string> values = new HashSet<string>(
                    caseInsensitive ?
                    StringComparer.CurrentCultureIgnoreCase :
                    StringComparer.Ordinal);

                // Where is evaluated lazily one item at a time, so each string is checked against
                // the values added by earlier iterations; this is what drops later duplicates.
                // With case-insensitive comparison the first spelling seen is kept: for "b", "A",
                // "a" the result holds "b" and "A". A null item throws when ToString is called.
                foreach (string valueAsString in itemList.Select(value => value.ToString())
                    .Where(valueAsString => !values.Contains(valueAsString)))
                {
                    uniqueValues.Add(valueAsString);

                    values.Add(valueAsString);
                }

                valueList = uniqueValues;
            }
            else
            {
                valueList = itemList.Select(x => x.ToString());
            }

            if (sortItems)
            {
                // OrderBy is stable, so strings the comparer treats as equal keep their input
                // order.
                valueList = valueList.OrderBy(
                    x => x,
                    caseInsensitive ?
                    StringComparer.CurrentCultureIgnoreCase as IComparer<string> :
                    StringComparer.Ordinal as IComparer<string>
                    );
            }

            StringBuilder resourceString = new StringBuilder();

            // The separator goes only between items: three items give two separators, with none
            // leading or trailing.
            bool firstItem = true;

            foreach (string value in valueList)
            {
                if (!firstItem)
                {
                    resourceString.Append(CommonResources.ListSeparator);
                }

                resourceString.Append(value);

                firstItem = false;
            }

            return resourceString.ToString();
        }


        /// <summary>
        /// Converts each items ToString() method and writes each one seperated by a comma
        /// to a string, returning the value.
        /// Does not remove any duplicates.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string ValuesAsString<T>(this IEnumerable<T> items)
        {
            // This overload neither removes duplicates nor sorts, so items come out in input
            // order.
            return items.ValuesAsString(false);
        }

        /// <summary>
        /// Searches for an entry in the input that fits the given condition and returns
        /// an index to that item.  Returns -1 if no item matches that condition
        /// </summary>
        /// <param name="items">
        /// the list of entries
        /// </param>
        /// <param name="condition">
        /// the condition to test to see if there is an item that matches it.
        /// </param>
        /// <returns>
        /// an index to the item meeting the condition or -1 if no items meet that
        /// condition
        /// </returns>
        public static int FindIndex<T>(this IEnumerable<T> items, Predicate<T> condition)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            if (condition == null)
                throw new ArgumentNullException("condition");

            // The index is the position in enumeration order, which for a non-list sequence may
            // not be stable across calls.
            int i = 0;

            foreach (T item in items)
            {
                if (condition(item))
                {
                    return i;
                }
                i++;
            }   // foreach

            // Item not found, return -1
            return -1;
        }


        /// <summary>
        /// Synchronizes an existing list with a new list.  
        /// Items that were in the list before, but are not present in the new list
        /// are removed.  Items that were present in the new list that were not present
        /// in the old list are added at the appropriate position.  Requires that each
        /// list be sorted.
        /// 
        /// After calling this method the input list should contain the copied or updated
        /// elements, in the order from the new list.
        /// </summary>
        /// <param name="existingItems">the existing list of items</param>
        /// <param name="newItems">the new list of items</param>
        /// <param name="updateItem">a method to update an item of an existing list with an item from the new list</param>
        /// <param name="sortCompare">a method to compare elements, used for determining if they are the same and ordering of items</param>
        public static void SynchronizeLists<T>(
            this IList<T> existingItems,
            IEnumerable<T> newItems,
            Action<T, T> updateItem,
            Func<T, T, int> sortCompare
            )
        {
            // Create a duplicate instance
            List<T> duplicateItems = newItems.ToList();

            // sort the existing items
            existingItems.SortList(sortCompare);

            // sort the new items
            duplicateItems.Sort((item1, item2) => sortCompare(item1, item2));

            // Update the existing list to contain the items in the new list
            var i = 0;
            // Invariant: the first i entries of existingItems equal the first i entries of
            // duplicateItems. Example: existing [1,3,4] and new [2,3,5]. Remove 1, insert 2,
            // update 3, remove 4, then append 5, giving [2,3,5]. Note that existingItems has
            // already been re-sorted in place at this point. A null newItems throws at ToList.
            while (i < existingItems.Count())
            {
                // The new list is exhausted, so every remaining existing item is removed.
                if (i >= duplicateItems.Count())
                {
                    // if member in the old list is now longer than the new list (i.e. we've come to the end of the new list
                    // but there are still items in the old list) then just remove the old item.
                    existingItems.RemoveAt(i);
                    continue;
                }

                var existingItem = existingItems[i];
                var duplicateItem = duplicateItems[i];

                // The comparison is evaluated again in the else branch, so sortCompare must return
                // the same result for the same pair each time.
                if (sortCompare(existingItem, duplicateItem) < 0)
                {
                    // if the old one is less than the next new one, the old one no longer exists, so remove it and continue
                    existingItems.RemoveAt(i);
                }
                else if (sortCompare(existingItem, duplicateItem) > 0)
                {
                    // if the old one is greater than the next new one, the new one needs to be added, and the old one re-evaluated
                    existingItems.Insert(i, duplicateItem);
                    // The inserted item now sits at i. Stepping past it makes the displaced
                    // existing item get compared with the next new item.
                    i++;
                }
                else
                {
                    // update the existing one and move on
                    updateItem(existingItem, duplicateItem);
                    // The existing instance is kept and updated in place, so references to it held
                    // elsewhere stay valid.
                    i++;
                }
            }

            // add the new items to the end of the existing list
            for (var j = existingItems.Count(); j < duplicateItems.Count(); j++)
            {
                existingItems.Add(duplicateItems[j]);
            }
        }

        /// <summary>
        /// Returns true if the contents of this list are sorted ascending by the given comparison
        /// operator
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="sortCompare"></param>
        /// <returns></returns>
        public static bool IsSortedAscending<T>(this IList<T> collection, Func<T, T, int> sortCompare)
        {
            // Empty and single-item lists count as sorted, because Count()-1 is at most 0. Equal
            // neighbours also count as sorted.
            for (var i = 0; i < collection.Count() - 1; i++)
            {
                if (sortCompare(collection[i], collection[i + 1]) > 0)
                {
                    // if the item is greater than the next item, we're not sorted.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sorts the input list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="sortCompare"></param>
        public static void SortList<T>(this IList<T> collection, Func<T, T, int> sortCompare)
        {
            // since if it is already sorted, we want to avoid re-notifying if the collection is observable,
            // check to see if it is already sorted before sorting
            if (collection.IsSortedAscending(sortCompare))
                return;

            // There is a framework level built-in method for List<>
            var list = collection as List<T>;
            // List<T>.Sort and Array.Sort are not stable, so items that compare equal may change
            // relative order.
            if (list != null)
            {
                list.Sort((x, y) => sortCompare(x, y));
            }
            else
            {
                var array = collection as T[];

                if (array != null)
                {
                    Array.Sort(array, (x, y) => sortCompare(x, y));
                }
                else
                {
                    // The fallback sorts a copy and writes it back one index at a time. This needs
                    // a writable indexer. On an observable collection each assignment can raise
                    // its own change notification.
                    var sortedList = collection.ToList();
                    sortedList.Sort((x, y) => sortCompare(x, y));

                    // need to iterate and replace in the case
                    // that this is not a read/write collection, i.e. a List<> or an array
                    // Replace the values with elements of this list.
                    // (this is slow, but that's okay -- it only happens in cases where the collection
                    // is not observable or if the list is observable, sortedList will be equal to collection)
                    for (var i = 0; i < collection.Count; i++)
                        collection[i] = sortedList[i];
                }
            }
        }

        /// <summary>
        /// Items whose selected values are equal collapse into one entry under the default
        /// comparer.
        /// </summary>
        public static HashSet<TOut> ToHashSet<TOut, TIn>(
            this IEnumerable<TIn> input,
            Func<TIn, TOut> elementSelector)
        {
            var outputHash = new HashSet<TOut>();

            foreach (var item in input)
            {
                outputHash.Add(elementSelector(item));
            }

            return outputHash;
        }

        public static HashSet<TOut> ToHashSet<TOut, TIn>(
            this IEnumerable<TIn> input,
            IEqualityComparer<TOut> comparer,
            Func<TIn, TOut> elementSelector)
        {
            var outputHash = new HashSet<TOut>(comparer);

            foreach (var item in input)
            {
                outputHash.Add(elementSelector(item));
            }

            return outputHash;
        }

        /// <summary>
        ///   Returns a sequence of the values used to select grouping in the <see cref = "IEnumerable{T}" />
        ///   In the case that mulitple items share the same grouping, only one item will be returned.
        /// </summary>
        public static IEnumerable<T> SelectUnique<T>(this IEnumerable<T> list, Func<T, object> uniqueProperty)
        {
            // GroupBy yields groups in order of first appearance, so the result keeps the first
            // item for each key in input order. It is evaluated lazily.
            return from @group in list.GroupBy(uniqueProperty) select @group.First();
        }

        /// <summary>
        ///   Returns a sequence of the unique values in the list.
        /// </summary>
        public static IEnumerable<T> SelectUnique<T>(this IEnumerable<T> list)
        {
            return from @group in list.GroupBy(x => x) select @group.First();
        }

        /// <summary>
        /// Determines whether the contents of the list are the same as the contents of the comparelist.  This
        /// will require a linear seach O(n)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="compareList"></param>
        /// <returns>
        /// True if the contents of the list are equal, including that the number of elements in the list are the 
        /// same and the order of the elements are the same (objects are Equals()); false otherwise
        /// </returns>
        public static bool ContentsAreEqual<T>(this IList<T> list, IList<T> compareList)
        {
            // same references point to the same list
            if (ReferenceEquals(list, compareList))
            {
                // This also covers two null references. If only one list is null, the Count access
                // below throws.
                return true;
            }

            // otherwise, check if the contents are the same by linear search
            if (list.Count != compareList.Count)
            {
                return false;
            }

            // linear search for an item that does not match, sequentially.
            for (int i = 0; i < list.Count(); i++)
            {
                // Elements of list must not be null, because Equals is called on them.
                if (!list[i].Equals(compareList[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Breaks a sequence into tranches of a given maximum going
        /// down the sequence (noting that the last tranche may have less items
        /// than the maximum).  
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="input">the input tranches (may be lazily loaded, for example, results from a SQL 
        /// query).</param>
        /// <param name="chunkSize">The maximum number of items to return in a chunk element.</param>
        /// <returns>
        /// A sequence of tranches in which each element is a sequence of elements of the given
        /// max chunk size.  The last tranche may have less tranches than the chunk size.
        /// </returns>
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> input, int chunkSize)
        {
            var list = new List<T>();

            var count = 0;

            // Iterate over the data, returning a chunk at a time.
            // Because this data is lazily loaded, we return each chunk as soon as it has been built up.
            using (var enumerator = input.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;

                    list.Add(item);

                    count++;

                    // Example: 7 items with chunkSize 3 give chunks of 3, 3 and 1. A chunkSize of
                    // 0 or less is never matched, so all input comes back as one chunk. Empty
                    // input yields no chunks.
                    if (count == chunkSize)
                    {
                        count = 0;
                        yield return list;
                        // A fresh list is started after each yield so that a chunk already handed
                        // out is never modified.
                        list = new List<T>();
                    }
                }

                // return the last bit of data if there is any.
                if (list.Count > 0)
                {
                    yield return list;
                }
            }
        }



        /// <summary>
        /// Monitors the connection and disconnection actions of the collection.
        /// </summary>
        public static void MonitorConnect<T>(this IEnumerable<T> collection,
                                             Func<T, object> connectAction,
                                             Action<T, object> disconnectAction)
        {
            // Only the CollectionChanged subscription keeps this handler alive. Monitoring
            // therefore lasts as long as the collection and cannot be stopped from here.
            var eventhandler = new CollectionAction<T>(collection, connectAction, disconnectAction);

            eventhandler.Connect();
        }



        /// <summary>
        /// Class to monitor the whole of a collection 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        private class CollectionAction<T>
        {
            private readonly IEnumerable<T> _collection;
            private readonly Func<T, object> _connectAction;
            private readonly Action<T, object> _disconnectAction;
            /// <summary>
            /// Maps each connected item to the token returned by connectAction, which is later
            /// handed back to disconnectAction. Items equal under Equals share one entry, and a
            /// null item cannot be a key.
            /// </summary>
            private readonly Dictionary<T, object> _entered = new Dictionary<T, object>();

            /// <summary>
            /// Contructor
            /// </summary>
            /// <param name="collection"></param>
            /// <param name="connectionAction"></param>
            /// <param name="disconnectAction"></param>
            /// <remarks> No reference is made to the class's connect and disconnect events </remarks>
            internal CollectionAction(IEnumerable<T> collection, Func<T, object> connectionAction,
                                      Action<T, object> disconnectAction)
            {
                _collection = collection;
                _connectAction = connectionAction;
                _disconnectAction = disconnectAction;
            }



            /// <summary>
            /// Connects the object to all items in the collection, and also attaches to the  add/remove events 
            /// </summary>
            public void Connect()
            {
                var theCollection = _collection as INotifyCollectionChanged;

                // A collection that does not raise change notifications only has its current items
                // connected, once.
                if (theCollection != null)
                    theCollection.CollectionChanged += OnCollectionChanged;

                else
                    System.Diagnostics.Debug.WriteLine("Collection does not support INotifyCollectionChanged, can not monitor add/removes");

                Connect(_collection);
            }



            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        // Reset carries no old items, so everything tracked is disconnected and
                        // the current contents are connected again. The keys are copied first
                        // because Disconnect removes from _entered, and changing a dictionary
                        // while enumerating it throws.
                        Disconnect(new List<T>(_entered.Keys));
                        Connect(_collection);
                        break;

                    case NotifyCollectionChangedAction.Move:
                        // A move changes only positions, not membership, so nothing is connected
                        // or disconnected.
                        break;

                    default:
                        // Old items are disconnected before new ones are connected, so an item
                        // that replaces itself ends up connected again.
                        if (e.OldItems != null)
                            Disconnect(e.OldItems.Cast<T>());

                        if (e.NewItems != null)
                            Connect(e.NewItems.Cast<T>());

                        break;
                }
            }



            private void Connect(IEnumerable<T> items)
            {
                // With no connectAction nothing is tracked, so later disconnects see null tokens.
                if (_connectAction == null)
                    return;

                foreach (T item in items)
                {
                    // Items that are already tracked are skipped, so each item is connected at
                    // most once.
                    if (_entered.ContainsKey(item))
                    {
                        continue;
                    }

                    _entered[item] = _connectAction(item);
                }
            }



            private void Disconnect(IEnumerable<T> items)
            {
                object value;

                foreach (T item in items)
                {
                    // An untracked item gets a null token, and disconnectAction is still called
                    // for it.
                    _entered.TryGetValue(item, out value);

                    if (_disconnectAction != null)
                        _disconnectAction(item, value);

                    _entered.Remove(item);
                }
            }
        }


        /// <summary>
        /// Returns true if the test function succeeds for all elements in the IEnumerable.  Iterates
        /// across all items in the collection until either the function returns false or the
        /// end of the collection is found (x is returned true).
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="predicate"></param>
        /// <returns>
        /// True if the test function succeeds for all elements in the IEnumerable, false otherwise .
        /// </returns>
        public static bool AnyAndAll<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            // Empty input returns false, unlike Enumerable.All, and the loop stops at the first
            // element that fails.
            var anyMatches = false;

            foreach (var element in collection)
            {
                anyMatches = predicate(element);

                if (!anyMatches)
                {
                    break;
                }
            }

            return anyMatches;
        }

        /// <summary>
        /// Returns the item with the minimum value of the converter function.  Throws an
        /// InvalidOperationException if the sequence is empty
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
            where TKey : IComparable
        {
            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }

                var minObj = enumerator.Current;
                TKey min = selector(minObj);

                while (enumerator.MoveNext())
                {
                    TSource value = enumerator.Current;
                    TKey key = selector(value);

                    // Strict less-than keeps the first of tied minima: for keys 3, 1, 1 the first
                    // item with key 1 is returned.
                    if (key.CompareTo(min) < 0)
                    {
                        minObj = value;
                        min = key;
                    }
                }

                return minObj;
            }
        }


        /// <summary>
        /// Returns the item with the maximum value of the converter function.  Throws an
        /// InvalidOperationException if the sequence is empty.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
            where TKey : IComparable
        {
            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }

                var maxObj = enumerator.Current;
                TKey max = selector(maxObj);

                while (enumerator.MoveNext())
                {
                    TSource value = enumerator.Current;
                    TKey key = selector(value);

                    // Strict greater-than keeps the first of tied maxima.
                    if (key.CompareTo(max) > 0)
                    {
                        maxObj = value;
                        max = key;
                    }
                }

                return maxObj;
            }
        }

        /// <summary>
        /// Adds all the items of one dictionary to another.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="target"></param>
        /// <param name="source"></param>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            foreach (var kvp in source)
            {
                // For a Dictionary, a duplicate key throws part way through, and the pairs added
                // before it remain.
                target.Add(kvp);
            }
        }

        /// <summary>
        ///   Generates an IEnumerable&lt;T&gt; by removing all nulls, and converting nullable into
        ///   values.  For example
        ///   <code>
        ///  new List&lt;int?&gt; { 0, 1, null, 2, 3, null, 4, 5 }.Values()
        ///   </code>
        ///   will return
        ///
        ///   <code>
        ///  new List&lt;int&gt; { 0, 1, 2, 3, 4, 5 }
        ///  </code>
        ///  There is a built in method .Cast&lt;T&gt;(), but that will throw an exception on casting a null value
        ///  which this method will not.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IEnumerable<T> Values<T>(this IEnumerable<T?> source) where T : struct
        {
            // The query is deferred, so nulls are filtered each time the result is enumerated.
            return
                from
                    x in source
                where
                    x.HasValue
                select
                    x.GetValueOrDefault();
        }


    }
}
