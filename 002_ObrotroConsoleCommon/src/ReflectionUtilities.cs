using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Turns lambda expressions such as () =&gt; x.Name into member names, so names stay in step
    /// with the code when members are renamed.
    /// </summary>
    public static class ReflectionUtilities
    {
        /// <summary>
        /// Gets the name of the property from an expression
        /// </summary>
        /// <typeparam name="T">The type of the property</typeparam>
        /// <param name="property">the lambda expression used to determine the property name</param>
        /// <returns>the name of the propertyName</returns>
        /// <exception cref="NotSupportedException">throws a NotSupportedException if the expression provided is not a property.</exception>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We use a generic type parameter to avoid automatic boxing of value types")]
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            if (property == null) throw new ArgumentNullException("property");

            // Only a direct member access is accepted here; any other body throws
            // NotSupportedException.
            MemberExpression memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new NotSupportedException(
                    "GetPropertyName: Property not found");
            }

            return memberExpression.Member.Name;

        }

        /// <summary>
        /// Gets the name of the property from an expression
        /// </summary>
        /// <typeparam name="T">The type of the class being examined</typeparam>
        /// <param name="property">the lambda expression used to determine the property name</param>
        /// <returns>the name of the propertyName</returns>
        /// <exception cref="NotSupportedException">throws a NotSupportedException if the expression provided is not a valid property.</exception>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We use a generic type parameter to avoid automatic boxing of value types")]
        public static string GetPropertyName<T>(Expression<Func<T, object>> property)
        {
            if (property == null) throw new ArgumentNullException("property");

            MemberExpression memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
            {
                // A value-type member converted to object is wrapped in a Convert node, so the
                // member is looked for inside that unary operand.
                UnaryExpression body = property.Body as UnaryExpression;
                if (body == null)
                    throw new NotSupportedException("GetPropertyName: Property not found");
                memberExpression = body.Operand as MemberExpression;
            }

            // Another unary form, such as a negation of something other than a member, still ends
            // up with no member and throws.
            if (memberExpression == null)
            {
                throw new NotSupportedException(
                    "GetPropertyName: Property not found");
            }
            // Fields are accepted as well as properties, because only MemberExpression is checked.
            return memberExpression.Member.Name;
        }

        /// <summary>
        /// Gets the name of the property from an expression
        /// </summary>
        /// <typeparam name="TModel">The type of the class being examined</typeparam>
        /// <typeparam name="TProperty">The type of the property being examined</typeparam>
        /// <param name="property">the lambda expression used to determine the property name</param>
        /// <returns>the name of the propertyName</returns>
        /// <exception cref="NotSupportedException">throws a NotSupportedException if the expression provided is not a valid property.</exception>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We use a generic type parameter to avoid automatic boxing of value types")]
        public static string GetPropertyName<TModel, TProperty>(Expression<Func<TModel, TProperty>> property)
        {
            if (property == null) throw new ArgumentNullException("property");

            MemberExpression memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
            {
                UnaryExpression body = property.Body as UnaryExpression;
                if (body == null)
                    throw new NotSupportedException("GetPropertyName: Property not found");
                memberExpression = body.Operand as MemberExpression;
            }

            if (memberExpression == null)
            {
                throw new NotSupportedException("GetPropertyName: Property not found");
            }
            return memberExpression.Member.Name;
        }

        /// <summary>
        /// Gets the type of a property
        /// </summary>
        /// <typeparam name="T">The type of the object to examine</typeparam>
        /// <param name="property">the lambda expression used to determine the property</param>
        /// <returns>the type of the property</returns>
        /// <exception cref="NotSupportedException">throws a NotSupportedException if the expression provided is not a valid property.</exception>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We use a generic type parameter to avoid automatic boxing of value types")]
        public static Type GetPropertyType<T>(Expression<Func<T, object>> property)
        {
            if (property == null) throw new ArgumentNullException("property");

            // The same Convert unwrapping as in GetPropertyName lets value-type properties work.
            MemberExpression memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
            {
                UnaryExpression body = property.Body as UnaryExpression;
                if (body == null)
                    throw new NotSupportedException("GetPropertyName: Property not found");
                memberExpression = body.Operand as MemberExpression;
            }

            if (memberExpression == null)
            {
                throw new NotSupportedException("GetPropertyName: Property not found");
            }

            // A field access passes the checks but returns null here, since only PropertyInfo has
            // a type to report.
            var propertyInfo = memberExpression.Member as PropertyInfo;
            return null != propertyInfo ? propertyInfo.PropertyType : null;
        }

        /// <summary>
        /// Gets the hierarchical property name (i.e. "Parent.Child") from an expression
        /// </summary>
        /// <typeparam name="T">The outermost type for the class being examined.</typeparam>       
        /// <param name="property">the lambda expression used to determine the property name</param>
        /// <returns>the name of the property</returns>
        /// <exception cref="NotSupportedException">throws a NotSupportedException if the expression provided is not a valid property.</exception>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We use a generic type parameter to avoid automatic boxing of value types")]
        public static string GetQualifiedPropertyName<T>(Expression<Func<T>> property)
        {
            if (property == null) throw new ArgumentNullException("property");

            MemberExpression memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new NotSupportedException("GetPropertyName: Property not found");
            }

            // Walks from the innermost member outward and puts each parent name in front. For
            // example, () => a.Parent.Child gives "a.Parent.Child" when a is a captured local,
            // because its closure field is also a member access.
            string propertyName = string.Empty;
            bool first = true;
            while (memberExpression != null)
            {
                propertyName = first ? memberExpression.Member.Name + propertyName : memberExpression.Member.Name + "." + propertyName;
                first = false;
                // The walk stops at the first node that is not a member access, such as a
                // parameter, a constant or a method call.
                memberExpression = memberExpression.Expression as MemberExpression;
            }
            return propertyName;
        }

    }
}
