using System;
using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Keeps one instance of each distinct string (compared ordinally), so equal values share one
    /// object.
    /// </summary>
    public class StringPool
    {
        private readonly Dictionary<string, string> _pool = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// Returns the pooled instance equal to value, pooling value itself when it is new.
        /// </summary>
        public string Lookup(string value)
        {
            lock (_pool)
            {
                string pooled;
                if (!_pool.TryGetValue(value, out pooled))
                {
                    _pool.Add(value, value);
                    pooled = value;
                }
                return pooled;
            }
        }
    }
}
