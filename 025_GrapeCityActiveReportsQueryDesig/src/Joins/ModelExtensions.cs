using System;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    /// <summary>
    /// A helper class for observing model changes.
    /// </summary>
    internal static class ModelExtensions
    {
        /// <summary>
        /// Subscribes to the model's <see cref="ObservableModel.PropertyModified"/> event. 
        /// Invokes <see cref="action"/> with the old and new values after each change of the <see cref="propertyGetter"/> property.
        /// Returns an <see cref="IDisposable"/> that disposes this subscription.
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="model"></param>
        /// <param name="propertyGetter"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> propertyGetter,
            Action<TModel, TValue?, TValue?> action) where TModel : ModelBase
        {
            // The name is taken once at subscription; events are filtered by exact string match
            // against it.
            string propertyName = model.GetPropertyName(propertyGetter);
            var handler = new EventHandler<PropertyModifiedEventArgs>((_, args) =>
            {
                if (args.PropertyName == propertyName)
                {
                    // The values are cast from object, so the event's values must be TValue or
                    // null, otherwise InvalidCastException is thrown inside the event.
                    action(model, (TValue?)args.OldValue, (TValue?)args.NewValue);
                }
            });

            model.PropertyModified += handler;
            // Disposing removes the handler; the handler instance is captured so the same delegate
            // is removed.
            return DisposableCollection.From(() => model.PropertyModified -= handler);
        }
    }
}
