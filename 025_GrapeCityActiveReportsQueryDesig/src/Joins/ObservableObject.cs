using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    /// <summary>
    /// An abstract class that can be extended for Observable models.
    /// </summary>
    internal abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, exposed so derived classes can change how
        /// subscriptions are stored through the add and remove hooks.
        /// </summary>
        protected PropertyChangedEventHandler? PropertyChangedHandler;

        /// <summary>
        /// Custom accessors route every subscription through the virtual hooks instead of a
        /// compiler-generated field.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged
        {
            add
            {
                OnAddPropertyChanged(value);
            }
            remove
            {
                OnRemovePropertyChanged(value);
            }
        }

        /// <summary>
        /// Override to intercept subscriptions; an override that does not call the base leaves
        /// PropertyChangedHandler unchanged.
        /// </summary>
        protected virtual void OnAddPropertyChanged(PropertyChangedEventHandler? value)
        {
            PropertyChangedHandler += value;
        }

        protected virtual void OnRemovePropertyChanged(PropertyChangedEventHandler? value)
        {
            PropertyChangedHandler -= value;
        }

        /// <summary>
        /// Sets the specified value as the property's value, if the value has been changed.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyGetter"></param>
        /// <param name="holder"></param>
        /// <param name="value"></param>
        protected void SetProperty<T>(Expression<Func<T>> propertyGetter, ref T holder, T value)
        {
            SetPropertyWithAction(propertyGetter, ref holder, value, null);
        }

        /// <summary>
        /// Sets the specified value as the property's value, if it differs from the property's current value holder and invokes <paramref name="onChangeAction"/> with the <paramref name="value"/> if
        /// it is supplied.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyGetter"></param>
        /// <param name="holder"></param>
        /// <param name="value"></param>
        /// <param name="onChangeAction"></param>
        protected void SetPropertyWithAction<T>(Expression<Func<T>> propertyGetter, ref T holder, T value, Action<T>? onChangeAction)
        {
            // Uses object.Equals, so value types are boxed and compared by Equals, and two nulls
            // count as equal. An unchanged value raises no event and does not run the action.
            if (Equals(value, holder))
            {
                return;
            }
            // The holder is assigned before notification, so handlers reading the property see the
            // new value.
            holder = value;
            RaisePropertyChangedFor(propertyGetter);
            // Runs after the PropertyChanged handlers have completed.
            onChangeAction?.Invoke(value);
        }

        /// <summary>
        /// Invokes <see cref="PropertyChanged"/> event for property <paramref name="propertyName"/>.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Handlers are invoked synchronously on the calling thread.
            PropertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Invokes <see cref="PropertyChanged"/> event for the property by the property's getter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyGetter">An expression of the type () => obj.Property</param>
        protected void RaisePropertyChangedFor<T>(Expression<Func<T>> propertyGetter)
        {
            // ReSharper disable once PossibleNullReferenceException
            string? propertyName = ((MemberExpression)propertyGetter.Body).Member.Name;
            // The getter body must be a plain member access such as () => Name; any other
            // expression shape throws InvalidCastException in the cast above.
            RaisePropertyChanged(propertyName);
        }
    }
}
