/*
 * Compares ADAccountModel instances by Sid alone, using case-insensitive ordinal rules, through
 * one shared instance. Null models and models with a null Sid hash to 0.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    public class ADAccountModelSidEqualityComparer : EqualityComparer<ADAccountModel>
    {
        private static readonly ADAccountModelSidEqualityComparer SidComparer = new ADAccountModelSidEqualityComparer();

        public override int GetHashCode(ADAccountModel obj)
        {
            // Zero keeps hashing consistent with Equals, where two null Sids compare equal.
            if (obj == null || obj.Sid == null) { return 0; }
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Sid);
        }

        public override bool Equals(ADAccountModel x, ADAccountModel y)
        {
            if (x == null) { return y == null; } // both null - true, one null - false, both not null - go on
            if (y == null) { return false; }
            // Two non-null models whose Sids are both null are equal here.
            return StringComparer.OrdinalIgnoreCase.Equals(x.Sid, y.Sid);
        }

        public static ADAccountModelSidEqualityComparer Instance { get { return ADAccountModelSidEqualityComparer.SidComparer; } }
    }
}
