using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Returns defaultValue when key is absent; a present key mapped to default(TValue) is
        /// still returned as stored.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue defaultValue)
        {
            TValue result;

            // If not present, result will be set to the default value
            if (!source.TryGetValue(key, out result))
            {
                result = defaultValue;
            }

            return result;
        }
    }
}
