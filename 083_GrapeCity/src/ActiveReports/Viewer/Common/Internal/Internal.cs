using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal static class CollectionExtensions
    {
        /// <summary>
        /// A null items sequence adds nothing and does not throw.
        /// </summary>
        public static void AddRange<TItem>(
            this ICollection<TItem> collection,
            IEnumerable<TItem> items)
        {
            if (items == null)
                return;
            foreach (TItem obj in items)
                collection.Add(obj);
        }
    }

    /// <summary>
    /// Builds getter and setter delegates from lambdas such as 'x =&gt; x.Name' by looking the
    /// property up by name on TObj.
    /// </summary>
    internal static class PropertyAccessExtensions
    {
        /// <summary>
        /// Converts a simple property getter lambda expression like 'x => x.Name' to a delegate.
        /// If the property has a getter method, the delegate invokes it via reflection;
        /// otherwise the expression is compiled.
        /// </summary>
        /// <param name="getter">The lambda expression getter to convert.</param>
        public static Func<TObj, TProp> ConvertToGetter<TObj, TProp>(this Expression<Func<TObj, TProp>> getter)
        {
            // Not a member expression? Skip further processing then
            if (!(getter.Body is MemberExpression member))
                throw new ArgumentOutOfRangeException(nameof(getter),
                    "Only simple property getters are supported like 'x => x.Name'");

            // Get the member.
            var propName = member.Member.Name;

            // From the delegated computed property, get the PropertyInfo instance describing it.
            var property = typeof(TObj).GetProperty(propName);

            // Get the simple property getter method
            MethodInfo? getMethod = property?.GetMethod;

            // Nope?
            if (getMethod is null)
            {
                // Result is to be the runtime-compiled lambda
                return getter.Compile();
            }

            // Yep? Return a lambda that calls the property getter
            Func<TObj, TProp> getFastFuncFromReflection = obj => (TProp)getMethod.Invoke(obj, null);
            return getFastFuncFromReflection;
        }

        /// <summary>
        /// Converts the most simple property getter lambda function expression to a 'setter' lambda action.
        /// If the source property is a collection, the items of new value are added to the
        /// collection rather then replacing the whole collection.
        /// </summary>
        /// <typeparam name="TObj">Object that has the property.</typeparam>
        /// <typeparam name="TProp">Type of the property.</typeparam>
        /// <param name="getter">Simple getter lambda like 'x => x.MyProp'.</param>
        public static Action<TObj, TProp> ConvertToSetter<TObj, TProp>(this Expression<Func<TObj, TProp>> getter)
        {
            // Not a member expression? Skip further processing then
            if (!(getter.Body is MemberExpression member))
                throw new ArgumentOutOfRangeException(nameof(getter),
                    "Only simple property getters are supported like 'x => x.Name'");

            // Get the member.
            var propName = member.Member.Name;

            // From the delegated computed property, get the PropertyInfo instance describing it.
            var property = typeof(TObj).GetProperty(propName);

            if (property is null)
            {
                throw new InvalidOperationException($"The '{propName}' must be a property of '{typeof(TObj).FullName}'");
            }

            // If property has a custom setter, use it directly to set the value
            if (property.SetMethod is not null && !property.SetMethod.IsPrivate)
            {
                // Only non-private setters are used; otherwise the value is merged into the
                // existing instance below.
                return (obj, value) => property.SetMethod.Invoke(obj, new object[] { value });
            }

            // Otherwise try to make use of getter.
            var getterFn = getter.ConvertToGetter();
            return (obj, propValue) =>
            {
                // A null value is ignored rather than clearing the property.
                if (propValue is null)
                {
                    return;
                }

                var targetPropValue = getterFn(obj);
                // List targets are appended to, never cleared first, so assigning [a, b] to a list
                // holding [x] gives [x, a, b].
                if (targetPropValue is System.Collections.IList list)
                {
                    foreach (var item in (System.Collections.IEnumerable)propValue)
                    {
                        list.Add(item);
                    }
                }
                else if (targetPropValue is not null)
                {
                    // Non-list targets are updated in place by copying public properties with the
                    // same name from the new value.
                    CopyPropertiesTo(propValue, targetPropValue);
                }
                else
                {
                    throw new InvalidOperationException($"The property '{propName}' of '{typeof(TObj).FullName}' must have a public setter or be a collection or have public properties to copy to.");
                }
            };
        }

        /// <summary>
        /// A simple helper to copy a set of matching properties from one object to another.
        /// </summary>
        /// <param name="fromObject">Object tocopy properties from.</param>
        /// <param name="toObject">Object to copy properties to.</param>
        public static void CopyPropertiesTo(this object fromObject, object toObject)
        {
            // Only properties readable on the source and writable on the target are copied; values
            // are assigned by reference.
            var toProps = toObject.GetType().GetProperties();
            foreach (var toProp in toProps)
            {
                var fromProp = fromObject.GetType().GetProperty(toProp.Name);
                if (fromProp == null || !fromProp.CanRead || !toProp.CanWrite)
                {
                    continue;
                }

                toProp.SetValue(toObject, fromProp.GetValue(fromObject, null), null);
            }
        }
    }
}
