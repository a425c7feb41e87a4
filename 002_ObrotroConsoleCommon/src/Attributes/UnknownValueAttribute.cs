using System;

namespace Obrotro.Console.Common.Attributes
{
    /// <summary>
    /// Marker attribute to signify that the property or field which has this attribute may return a null value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UnknownValueAttribute : Attribute
    {
    }
}
