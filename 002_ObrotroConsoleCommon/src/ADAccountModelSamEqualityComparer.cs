/*
 * Compares ADAccountModel instances by SamName alone, using case-insensitive ordinal rules,
 * through one shared instance. Null models and models with a null SamName hash to 0.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    public class ADAccountModelSamEqualityComparer : EqualityComparer<ADAccountModel>
    {
        private static readonly ADAccountModelSamEqualityComparer SamComparer = new ADAccountModelSamEqualityComparer();

        public override int GetHashCode(ADAccountModel obj)
        {
            // Zero keeps hashing consistent with Equals, where two null SamNames compare equal.
            if (obj == null || obj.SamName == null) { return 0; }
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.SamName);
        }

        public override bool Equals(ADAccountModel x, ADAccountModel y)
        {
            if (x == null) { return y == null; } // both null - true, one null - false, both not null - go on
            if (y == null) { return false; }
            // Two non-null models whose SamNames are both null are equal here.
            return StringComparer.OrdinalIgnoreCase.Equals(x.SamName, y.SamName);
        }

        public static ADAccountModelSamEqualityComparer Instance { get { return ADAccountModelSamEqualityComparer.SamComparer; } }
    }
}
