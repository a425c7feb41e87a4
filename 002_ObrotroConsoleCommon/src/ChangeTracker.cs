/*
 * Compares original and updated values one field at a time and returns the new value only when it
 * differs. Changed records that at least one difference was seen; it starts false and is never
 * cleared, so one tracker covers a whole update pass. The AndSet variants also pass the new value
 * to a setter before marking the change.
 */
using System;

namespace Obrotro.Console.Common
{
    public class ChangeTracker
    {
        public ChangeTracker()
        {
            Changed = false;
        }

        public bool Changed
        {
            get;
            private set;
        }

        public T? NewValueIfDifferent<T>(T originalProperty, T updateProperty) where T : struct 
        {
            // Value types are compared with Equals, and a null result means unchanged.
            if (originalProperty.Equals(updateProperty))
            {
                return null;
            }

            Changed = true;
            return updateProperty;
        }

        public T? NewValueIfDifferentAndSet<T>(T originalProperty, T updateProperty, Action<T> setOutput) where T : struct 
        {
            if (originalProperty.Equals(updateProperty))
            {
                return null;
            }

            setOutput(updateProperty);
            Changed = true;
            return updateProperty;
        }

        public string NewValueIfDifferent(string originalProperty, string updateProperty)
        {
            // The comparison is ordinal and case-sensitive, so "a" against "A" counts as a change.
            // A change to null also returns null, even though Changed becomes true.
            if (string.Equals(originalProperty, updateProperty, StringComparison.Ordinal))
            {
                return null;
            }

            Changed = true;
            return updateProperty;
        }

        public string NewValueIfDifferentAndSet(string originalProperty, string updateProperty, Action<string> setOutput)
        {
            if (string.Equals(originalProperty, updateProperty, StringComparison.Ordinal))
            {
                return null;
            }

            // The setter runs before Changed is set, so if it throws, Changed keeps its earlier
            // value.
            setOutput(updateProperty);
            Changed = true;
            return updateProperty;
        }
    }
}
