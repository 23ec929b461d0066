using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    /// <summary>
    /// A <see cref="ModelBase"/> implementation that allows for listening for a model's changes.
    /// </summary>
    internal class ObservableModel : ModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when any of the model's properties change.
        /// </summary>
        public new event EventHandler<PropertyModifiedEventArgs>? PropertyModified;

        /// <summary>
        /// Raised when any of the model's properties change.
        /// </summary>
        public new event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyModified"/> event and <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected void RaisePropertyModified(string propertyName, object? oldValue, object? newValue)
        {
            // A single args instance serves both events, so PropertyChanged subscribers can
            // downcast it to read the old and new values.
            var args = new PropertyModifiedEventArgs(propertyName, oldValue, newValue);
            // PropertyModified handlers always run before PropertyChanged handlers.
            PropertyModified?.Invoke(this, args);
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Raises <see cref="PropertyModified"/> event and <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyGetter"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected void RaisePropertyModifiedFor<T>(Expression<Func<T>> propertyGetter, T? oldValue, T? newValue)
        {
            // Expects a plain member access expression; any other shape throws
            // InvalidCastException.
            string? propertyName = ((MemberExpression)propertyGetter.Body).Member.Name;
            RaisePropertyModified(propertyName, oldValue, newValue);
        }
    }
}
