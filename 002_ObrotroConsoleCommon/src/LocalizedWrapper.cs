using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// This class is used to wrap instances of a class whose toString method cannot be accessed.
    /// </summary>
    public class LocalizedWrapper<T>
    {
        [Localizable(true)]
        public string LocalizedString { get; private set; }
        

        /// <summary>
        /// Both the value and its text are required, so the wrapper never shows null and Equals can
        /// call Value without a null check.
        /// </summary>
        public LocalizedWrapper(T value, [Localizable(true)] string localizedValue)
        {
            if (null == value) throw new ArgumentNullException("value");
            if (null == localizedValue) throw new ArgumentNullException("localizedValue");
            Value = value;
            LocalizedString = localizedValue;
        }

        public override string ToString()
        {
            return LocalizedString;
        }

        public T Value {get; private set;}

        public override bool Equals(object obj)
        {
            var other = obj as LocalizedWrapper<T>;
            if (null != other)
            {
                // Equality needs the same text and the same value. The hash uses only the value,
                // which is consistent, because equal wrappers always have equal values.
                return string.Equals(LocalizedString, other.LocalizedString) && Value.Equals(other.Value);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        
    }

    /// <summary>
    /// this class helps with lookups against a type T, that you are able to present in a localized fashion.
    /// 
    /// If no localized name is available, the default localized value is used when one was specified.
    /// 
    /// A more typical usage is to sublcass this class with a type T, and create a dictionary in the constructor
    /// adding (along with a resourced presentation value for T)T / Localize(T) key value pairs for all possible values of T
    /// 
    /// </summary>
    /// <typeparam name="T">The type of the values being presented</typeparam>
    public class LocalizedWrappers<T>
    {
        /// <summary>
        /// Keys are typed as object, so value-type keys are boxed, and lookups rely on the Equals
        /// and GetHashCode of T.
        /// </summary>
        private readonly IDictionary<object, LocalizedWrapper<T>> _localizeDictionary;

        /// <summary>
        /// Create an instance of LocalizedWrappers with the specified defaultLocalizedValue being used in
        /// the case that no wrapper is provided for a specified value
        /// </summary>
        /// <param name="defaultLocalizedValue">The localized string used for values without a wrapper</param>
        protected LocalizedWrappers([Localizable(true)] string defaultLocalizedValue)
        {
            DefaultLocalizedValue = defaultLocalizedValue;
            _localizeDictionary = new Dictionary<object, LocalizedWrapper<T>>();
        }

        /// <summary>
        /// Create an instance of LocalizedWrappers without a default localized value, so no wrapper is returned
        /// when a wrapper is not defined for a value.
        /// </summary>
        protected LocalizedWrappers() : this((string)null) { }

        /// <summary>
        /// Adds a localized wrapper in the wrappers instance; a value may only be added once.
        /// </summary>
        /// <param name="value">The value to wrap</param>
        /// <param name="localizedValue">The localized presentation string for the value</param>
        protected void Add(T value, [Localizable(true)] string localizedValue)
        {
            // Adding a duplicate throws instead of replacing, so each value keeps its first
            // localized text.
            if (_localizeDictionary.ContainsKey(value))
                throw new InvalidOperationException("value already defined in the wrapper");
            _localizeDictionary[value] = new LocalizedWrapper<T>(value, localizedValue);
        }

        /// <summary>
        /// Obtains a wrapper for the provided value
        /// </summary>
        /// <param name="value">The value to look up</param>
        /// <returns>The wrapper for the value, a wrapper with the default localized value, or null</returns>
        public LocalizedWrapper<T> GetLocalizedWrapper(T value)
        {
            LocalizedWrapper<T> returnValue;
            _localizeDictionary.TryGetValue(value, out returnValue);
            // An unknown value gets a new wrapper holding the default text, created on each call
            // and not stored in the dictionary.
            if ((null == returnValue) && (null != DefaultLocalizedValue))
            {
                return new LocalizedWrapper<T>(value, DefaultLocalizedValue);
            }
            return returnValue;
        }

        /// <summary>
        /// Obtains a wrapper for the provided localized presentation string, or null if no wrapper matches it.
        /// </summary>
        /// <param name="localizedName">The localized presentation string to look up</param>
        /// <returns>The matching wrapper, or null</returns>
        public LocalizedWrapper<T> GetLocalizedWrapperForLocalizedName([Localizable(true)] string localizedName)
        {
            // The search runs linearly over all wrappers, ignores case in the current culture, and
            // returns the first match in the dictionary's enumeration order when texts repeat.
            return _localizeDictionary.Values.FirstOrDefault(
                localizedWrapper =>
                string.Equals(localizedName, localizedWrapper.LocalizedString,
                              StringComparison.CurrentCultureIgnoreCase));
        }
        
        /// <summary>
        /// Obains an localized presentation string for a value of type T. Returns DefaultLocalizedValue if the value can not be found and DefaultLocalizedValue != null,
        /// if DefaultLocalizedValue == null, null is returned
        /// 
        /// </summary>
        /// <param name="value">The value to localize</param>
        /// <returns>The localized presentation string, or null</returns>
        public string Localize(T value)
        {
            var returnVal = GetLocalizedWrapper(value);
            return (null != returnVal) ? returnVal.LocalizedString : null;
        }

        /// <summary>
        /// Returns the number of localized wrapper objects contained within this instance.
        /// </summary>
        /// <returns>The number of wrappers</returns>
        public int LocalizedWrapperCount()
        {
            return _localizeDictionary.Values.Count;
        }

        /// <summary>
        /// The default localized presentation string to use in the case that the value provided in GetLocalizedWrapper is not found
        /// </summary>
        [Localizable(true)]
// ReSharper disable MemberCanBePrivate.Global
        public string DefaultLocalizedValue {get; private set;}
// ReSharper restore MemberCanBePrivate.Global
    }
}
