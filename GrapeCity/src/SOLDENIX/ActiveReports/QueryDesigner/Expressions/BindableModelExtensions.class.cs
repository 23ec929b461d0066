/*
 * Subscribes a callback to one named property of a model, passing it the model with the old and
 * new values, and returns a disposable whose disposal unsubscribes that handler.
 */
using System;
using System.Linq.Expressions;


namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class ModelExtensions
    {
        public static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> property, Action<TModel, TValue, TValue> action) where TModel : IPropertyNotifier
        {
            string propertyName = ObservableHelper.GetPropertyName(model, property);
            EventHandler<PropertyModifiedEventArgs> handler = (sender, args) =>
            {
                // Changes to other properties are ignored, so each subscription reacts only to the
                // property picked by its lambda.
                if (args.PropertyName != propertyName) return;
                action(model, (TValue)args.OldValue, (TValue)args.NewValue);
            };
            model.PropertyModified += handler;
            return Disposables2.From(() => model.PropertyModified -= handler);
        }

    }
}
