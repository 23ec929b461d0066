/*
 * Serves as the base for models that report old and new values. One PropertyModifiedEventArgs is
 * built per change and sent first to PropertyModified listeners. The same object then goes to
 * PropertyChanged listeners, since it is also a PropertyChangedEventArgs.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal class ObservableModel : IPropertyNotifier, INotifyPropertyChanged
    {
        public event EventHandler<PropertyModifiedEventArgs> PropertyModified;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            var args = new PropertyModifiedEventArgs(propertyName, oldValue, newValue);
            PropertyModified?.Invoke(this, args);
            PropertyChanged?.Invoke(this, args);
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyGetter, T oldValue, T newValue)
        {
            // The body must be a member access; for example () => Title gives "Title".
            var name = ((MemberExpression)propertyGetter.Body).Member.Name;
            RaisePropertyChanged(name, oldValue, newValue);
        }
    }
}
