using System;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class PropertyExpressionExtensions
    {
        /// <summary>
        /// Converts a Property Getter to a Setter. The Getter is expected to contain one property, which may be
        /// nested one level deep.
        /// Getter -> obj => obj.E;                     -> Setter = (obj, prop) => obj.E = prop
        /// Getter -> obj => obj.E.A;                   -> Setter = (obj, prop) => obj.E.A  = prop
        /// </summary>
        public static Action<TObj, TProp> ConvertToSetter<TObj, TProp>
            (this Expression<Func<TObj, TProp>> getter)
        {
            // The cast throws InvalidCastException when the getter body is not a member access,
            // e.g. a method call or a boxing conversion.
            var bodyExpression = (MemberExpression)getter.Body;
            var propertyName = bodyExpression.Member.Name;

            var objParameter = Expression.Parameter(typeof(TObj), "obj");
            var propParameter = Expression.Parameter(typeof(TProp), "prop");
            // Only one nesting level is rebuilt: for obj => obj.E.A the setter reads obj.E and
            // assigns A on it, so obj.E must be non-null when the setter runs; deeper chains are
            // not handled.
            Expression baseExpression = bodyExpression.Expression is MemberExpression memberExpression
                ? Expression.Property(objParameter, memberExpression.Member.Name)
                : objParameter;

            var setterExpression = Expression.Lambda<Action<TObj, TProp>>(
                Expression.Assign(Expression.Property(baseExpression, propertyName), propParameter),
                objParameter, propParameter
            );

            // Compiling is costly, which is why callers build the setter once per registered
            // property rather than per value.
            return setterExpression.Compile();
        }

        /// <summary>
        /// Gets the name of the property targeted by the selector.
        /// </summary>
        /// <typeparam name="TObject">Selector object type</typeparam>
        /// <typeparam name="TProperty">Selector property type</typeparam>
        public static string? GetPropertyName<TObject, TProperty>(this Expression<Func<TObject, TProperty>> getter) =>
            ((MemberExpression)getter.Body).Member.Name;
    }
}
