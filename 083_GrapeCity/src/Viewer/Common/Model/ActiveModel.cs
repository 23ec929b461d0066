/*
 * Base for the view models: `PropertyChanged` subscriptions go through overridable add and remove
 * hooks into a protected delegate field. The `SetProperty` helpers store a value only when it
 * differs from the current one, raise the notification, and then run an optional callback with the
 * new value. The property name comes either from a lambda's member expression or from
 * `CallerMemberName`.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace GrapeCity.Viewer.Common.Model;

[EditorBrowsable(EditorBrowsableState.Never)]
public abstract class ActiveModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged
    {
        add => AddPropertyChanged(value);
        remove => RemovePropertyChanged(value);
    }

    protected PropertyChangedEventHandler PropertyChangedHandler;
    /// <summary>
    /// A subclass that overrides these without calling base leaves PropertyChangedHandler empty, so
    /// RaisePropertyChanged then notifies no one.
    /// </summary>
    protected virtual void AddPropertyChanged(PropertyChangedEventHandler value)
        => PropertyChangedHandler += value;
    protected virtual void RemovePropertyChanged(PropertyChangedEventHandler value)
        => PropertyChangedHandler -= value;

    protected void SetProperty<T>(Expression<Func<T>> propertyGetter, ref T holder, T value)
        => SetProperty(propertyGetter, ref holder, value, null);
    protected void SetProperty<T>(Expression<Func<T>> propertyGetter, ref T holder, T value, Action<T> onChangeAction)
    {
        // Equals(object, object) handles nulls on either side; an equal value skips the store, the
        // event and the callback.
        if (Equals(value, holder))
            return;
        holder = value;
        RaisePropertyChanged(propertyGetter);
        // The callback runs only after the handlers have been notified.
        onChangeAction?.Invoke(value);
    }

    protected void SetProperty<T>(ref T holder, T value, Action<T> onChangeAction = null, [CallerMemberName] string propertyName = null)
    {
        // A name is null only when a caller passes null explicitly, and then even the store is
        // skipped.
        if (propertyName == null)
            return;
        if(Equals(value, holder))
            return;
        holder = value;
        RaisePropertyChanged(propertyName);
        onChangeAction?.Invoke(value);
    }

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyGetter)
    {
        // () => Name yields "Name"; a body that is not a member access, such as a method call,
        // fails this cast with InvalidCastException.
        var name = ((MemberExpression)propertyGetter.Body).Member.Name;
        RaisePropertyChanged(name);
    }

    protected static void UpdateCommandStatus(params IDelegateCommand[] cmds)
    {
        Array.ForEach(cmds, cmd => cmd.RaiseCanExecuteChanged());
    }
}
