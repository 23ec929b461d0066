/*
 * Gives derived classes INotifyPropertyChanged support in which setters call SetProperty to store
 * a value. PropertyChanged is raised only when the value really changes. The property name is
 * taken from a lambda such as () => Name. Event subscription goes through virtual add and remove
 * methods, so subclasses can intercept it.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal abstract class ObservableBase : INotifyPropertyChanged
    {
        protected PropertyChangedEventHandler PropertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged { add { AddPropertyChanged(value); } remove { RemovePropertyChanged(value); } }
        protected virtual void AddPropertyChanged(PropertyChangedEventHandler value)
        {
            PropertyChangedHandler += value;
        }
        protected virtual void RemovePropertyChanged(PropertyChangedEventHandler value)
        {
            PropertyChangedHandler -= value;
        }
        protected void SetProperty<T>(Expression<Func<T>> propertyGetter, ref T holder, T value)
        {
            SetProperty(propertyGetter, ref holder, value, null);
        }

        protected void SetProperty<T>(Expression<Func<T>> propertyGetter, ref T holder, T value, Action<T> onChangeAction)
        {
            // The static Equals handles nulls, so writing null over null raises nothing; the
            // optional callback runs after the event.
            if (Equals(value, holder))
                return;

            holder = value;
            RaisePropertyChanged(propertyGetter);

            onChangeAction?.Invoke(value);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a handler removed between the check and the call
            // from causing a null invocation.
            var handler = PropertyChangedHandler;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyGetter)
        {
            var name = ((MemberExpression)propertyGetter.Body).Member.Name;
            RaisePropertyChanged(name);
        }
    }
}
