using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Property values stored by name, the name defaulting to the calling property. A value never
    /// set reads as default(T); setting a different value raises PropertyChanged with the name.
    /// </summary>
    public class PropertyBag
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public T GetAuto<T>([CallerMemberName] string name = null)
        {
            lock (_values)
            {
                object value;
                return _values.TryGetValue(name, out value) ? (T)value : default(T);
            }
        }

        public void SetAuto<T>(T value, [CallerMemberName] string name = null)
        {
            lock (_values)
            {
                if (EqualityComparer<T>.Default.Equals(GetAuto<T>(name), value))
                {
                    return;
                }
                _values[name] = value;
            }

            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Copies every value of the source into this bag, raising no change notices.
        /// </summary>
        public void Duplicate(PropertyBag source)
        {
            lock (source._values)
            {
                foreach (var pair in source._values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }
    }
}
