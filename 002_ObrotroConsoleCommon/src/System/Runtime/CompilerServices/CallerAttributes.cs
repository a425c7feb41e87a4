using System;


namespace System.Runtime.CompilerServices
{
    // Older framework versions do not have caller attributes
    // These versions allow use of caller attributes when compiling against them

    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public sealed class CallerMemberNameAttribute : Attribute
    {
        /// <summary>
        /// Internal constructors still let the compiler apply these attributes; defining them in
        /// System.Runtime.CompilerServices makes the compiler recognise them by name.
        /// </summary>
        internal CallerMemberNameAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public sealed class CallerFilePathAttribute : Attribute
    {
        internal CallerFilePathAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public sealed class CallerLineNumberAttribute : Attribute
    {
        internal CallerLineNumberAttribute()
        {
        }
    }
}
