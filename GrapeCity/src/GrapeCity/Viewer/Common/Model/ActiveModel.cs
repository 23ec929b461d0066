/*
 * Base for view-model classes that report property changes through INotifyPropertyChanged.
 * Subscriptions pass through overridable add/remove hooks into one protected delegate field. Each
 * SetProperty overload compares the new value with the backing field, stores it, raises
 * PropertyChanged and then runs an optional callback with the new value. The property name comes
 * from a member-access lambda or from the caller's member name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace GrapeCity.Viewer.Common.Model
{
    public abstract class ActiveModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Subscriptions go through virtual hooks that derived classes may override; the default
        /// hooks combine handlers into PropertyChangedHandler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add => AddPropertyChanged(value);
            remove => RemovePropertyChanged(value);
        }
        protected virtual void AddPropertyChanged(PropertyChangedEventHandler value)
        {
            PropertyChangedHandler += value;
        }
        protected virtual void RemovePropertyChanged(PropertyChangedEventHandler value)
        {
            PropertyChangedHandler -= value;
        }
        protected PropertyChangedEventHandler PropertyChangedHandler;
        protected void SetProperty<T>(Expression<Func<T>> propertyGetter, ref T holder, T value)
        {
            SetProperty(propertyGetter, ref holder, value, null);
        }

        protected void SetProperty<T>(Expression<Func<T>> propertyGetter, ref T holder, T value, Action<T> onChangeAction)
        {
            // object.Equals treats two nulls as equal, so an unchanged value raises no event and
            // runs no callback.
            if (object.Equals(value, holder)) return;
            holder = value;
            RaisePropertyChanged(propertyGetter);
            // The callback runs after listeners have been notified.
            onChangeAction?.Invoke(value);
        }
        protected void SetProperty<T>(ref T holder, T value, Action<T> onChangeAction = null, [CallerMemberName] string propertyName = null)
        {
            // The name is null only when a caller passes null explicitly, and then the field is
            // left unchanged.
            if (propertyName == null) return;
            if (object.Equals(value, holder)) return;
            holder = value;
            RaisePropertyChanged(propertyName);
            onChangeAction?.Invoke(value);
        }
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyGetter)
        {
            // The lambda body must be a plain member access, so () => Title gives "Title"; any
            // other shape throws InvalidCastException.
            var name = ((MemberExpression)propertyGetter.Body).Member.Name;
            RaisePropertyChanged(name);
        }

        protected static void UpdateCommandStatus(params IDelegateCommand[] cmds)
        {
            // Calling this with no arguments gives an empty array, so nothing happens.
            Array.ForEach(cmds, cmd => cmd.RaiseCanExecuteChanged());
        }
    }
}
