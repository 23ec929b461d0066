/*
 * Extension methods that wire WinForms controls to view-model properties and commands, each
 * returning an IDisposable that undoes the wiring. One-way Bind compiles the property expression,
 * pushes the current value into a control and pushes it again from the Listen callback. TwoWayBind
 * adds the reverse path through a ControlAdapter's ContentChanged event. Command binds route Click
 * to Execute and CanExecuteChanged to the control's Enabled state. Callers must keep and dispose
 * the returned object to detach the handlers.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  using GrapeCity.Viewer.Common;
  using GrapeCity.Viewer.Common.Model;
  using System;
  using System.Linq.Expressions;
  using System.Windows.Forms;
  using System.ComponentModel;

  public static class BindingExtensions
  {
    /// <summary>
    /// Both Bind overloads differ only in which argument is the extension receiver, and both go
    /// through BindImpl.
    /// </summary>
    public static IDisposable Bind<T, TR, TCtl>(this T model, Expression<Func<T, TR>> propertyGetter, TCtl field, Action<TCtl, TR> fieldSetter) where T : INotifyPropertyChanged
    {
      return BindImpl(model, propertyGetter, field, fieldSetter);
    }

    public static IDisposable Bind<T, TR, TCtl>(this TCtl field, T model, Expression<Func<T, TR>> propertyGetter, Action<TCtl, TR> fieldSetter) where T : INotifyPropertyChanged
    {
      return BindImpl(model, propertyGetter, field, fieldSetter);
    }

    public static IDisposable TwoWayBind<TControl, TModel, TProperty>(this TModel model, TControl ctrl, Expression<Func<TModel, TProperty>> propertyGetter, Action<TModel, TProperty> propertySetter, ControlAdapter<TProperty> adapter)
      where TModel : INotifyPropertyChanged
    {
      return TwoWayBind(ctrl, model, propertyGetter, propertySetter, adapter);
    }

    /// <summary>
    /// Model to control: the Listen callback calls adapter.SetValue with the current property
    /// value. Control to model: ContentChanged calls propertySetter with the event's value. The
    /// returned disposable owns the adapter and disposes it together with the listener.
    /// </summary>
    public static IDisposable TwoWayBind<TControl, TModel, TProperty>(this TControl ctrl, TModel model, Expression<Func<TModel, TProperty>> propertyGetter, Action<TModel, TProperty> propertySetter, ControlAdapter<TProperty> adapter)
      where TModel : INotifyPropertyChanged
    {
      var propGet = propertyGetter.Compile();

      var bindDisposable = model.Listen(propertyGetter, () => adapter.SetValue(propGet(model)));
      // The initial value is pushed before the ContentChanged handler is attached, so this first
      // push cannot reach propertySetter through that handler.
      adapter.SetValue(propGet(model));

      EventHandler<ContentChangedEventArgs<TProperty>> contentChangedHandler = (sender, args) => propertySetter(model, args.Value);
      adapter.ContentChanged += contentChangedHandler;

      return new ActionDisposable(() =>
      {
        adapter.ContentChanged -= contentChangedHandler;
        adapter.Dispose();
        bindDisposable.Dispose();
      });
    }

    /// <summary>
    /// With this overload, Execute and CanExecute receive null as their parameter.
    /// </summary>
    public static IDisposable Bind(this ToolStripItem button, IDelegateCommand command) => button.Bind<object>(command, null);

    /// <summary>
    /// The value is captured once in the closure, so every click and every enable check sees the
    /// same value.
    /// </summary>
    public static IDisposable Bind<T>(this ToolStripItem button, IDelegateCommand command, T value) => button.Bind(command, () => value);

    public static IDisposable Bind<T>(this ToolStripItem button, IDelegateCommand command, Func<T> getter)
    {
      // The getter is called again on each click and each CanExecuteChanged, so the parameter
      // reflects current state; a null getter yields default(T).
      EventHandler clickHandler = (sender, args) => command.Execute(getter != null ? getter() : default(T));
      EventHandler canExecHandler = (sender, args) => button.Enabled = command.CanExecute(getter != null ? getter() : default(T));

      button.Click += clickHandler;
      command.CanExecuteChanged += canExecHandler;
      // Running the handler once makes Enabled match CanExecute at once, before the first
      // CanExecuteChanged arrives.
      canExecHandler(null, EventArgs.Empty);

      return new ActionDisposable(() =>
      {
        button.Click -= clickHandler;
        command.CanExecuteChanged -= canExecHandler;
      });
    }

    public static IDisposable Bind<T>(this Button button, IDelegateCommand command, Func<T> getter)
    {
      EventHandler clickHandler = (sender, args) => command.Execute(getter != null ? getter() : default(T));
      EventHandler canExecHandler = (sender, args) => button.Enabled = command.CanExecute(getter != null ? getter() : default(T));

      button.Click += clickHandler;
      command.CanExecuteChanged += canExecHandler;
      canExecHandler(null, EventArgs.Empty);

      return new ActionDisposable(() =>
      {
        button.Click -= clickHandler;
        command.CanExecuteChanged -= canExecHandler;
      });
    }

    public static IDisposable Bind<T>(this LinkLabel button, IDelegateCommand command, Func<T> getter)
    {
      EventHandler clickHandler = (sender, args) => command.Execute(getter != null ? getter() : default(T));
      EventHandler canExecHandler = (sender, args) => button.Enabled = command.CanExecute(getter != null ? getter() : default(T));

      button.Click += clickHandler;
      command.CanExecuteChanged += canExecHandler;
      canExecHandler(null, EventArgs.Empty);

      return new ActionDisposable(() =>
      {
        button.Click -= clickHandler;
        command.CanExecuteChanged -= canExecHandler;
      });
    }

    /// <summary>
    /// Execute and CanExecute always get null here, and Enabled is set directly for the first sync.
    /// </summary>
    public static IDisposable Bind(this Control ctrl, IDelegateCommand command)
    {
      EventHandler clickHandler = (sender, args) => command.Execute(null);
      EventHandler executeHandler = (sender, args) => ctrl.Enabled = command.CanExecute(null);

      ctrl.Click += clickHandler;
      command.CanExecuteChanged += executeHandler;
      ctrl.Enabled = command.CanExecute(null);

      return new ActionDisposable(() =>
      {
        ctrl.Click -= clickHandler;
        command.CanExecuteChanged -= executeHandler;
      });
    }

    /// <summary>
    /// The constructor rejects a null action, so Dispose can invoke it without a check.
    /// </summary>
    internal sealed class ActionDisposable : IDisposable
    {
      private readonly Action _action;

      public ActionDisposable(Action action)
      {
        if (action == null) throw new ArgumentNullException(nameof(action));
        _action = action;
      }

      public void Dispose() => _action();
    }

    private static IDisposable BindImpl<T, TR, TCtl>(T model, Expression<Func<T, TR>> propertyGetter, TCtl field, Action<TCtl, TR> fieldSetter) where T : INotifyPropertyChanged
    {
      if (propertyGetter == null) throw new ArgumentNullException(nameof(propertyGetter));

      // The expression is compiled once, and the delegate is reused for the initial push and for
      // every change notification.
      var propGet = propertyGetter.Compile();
      var bindDisposable = model.Listen(propertyGetter, // subscribe for changes
        new Action(() =>
        {
          fieldSetter(field, propGet(model));
        }));
      fieldSetter(field, propGet(model));

      // Disposing undoes only the subscription; the field keeps the last value it was given.
      return new ActionDisposable(bindDisposable.Dispose);
    }
  }
}
