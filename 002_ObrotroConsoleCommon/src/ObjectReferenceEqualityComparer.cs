/*
 * Compares values by reference identity and hashes them by object identity, ignoring any Equals or
 * GetHashCode overrides.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obrotro.Console.Common
{
    public class ObjectReferenceEqualityComparer<T> : EqualityComparer<T>
    {
        public override bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public override int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
