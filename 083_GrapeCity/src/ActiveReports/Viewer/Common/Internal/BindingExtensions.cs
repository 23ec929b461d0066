using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Extension methods to bind model and UI
	/// </summary>
	/// <remarks>This class is not intended for use by user code.</remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class BindingExtensions
	{
		/// <summary>
		/// Binds a model-view pair
		/// </summary>
		/// <typeparam name="T">Model type</typeparam>
		/// <typeparam name="TR">Type of property in the model</typeparam>
		/// <typeparam name="TCtl">Control (view) type</typeparam>
		/// <param name="model">Model instance</param>
		/// <param name="propertyGetter">Model property</param>
		/// <param name="field">Control</param>
		/// <param name="fieldSetter">Assignment expression (from property to field)</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		/// <remarks>
		/// Usage: model.Bind(m => m.Title, target, (o, v) => o.Text = v);
		///
		/// A model might be bound to multiple targets. An IDisposable object can be
		/// used to disconnect (destroy) a binding.
		/// </remarks>
		public static IDisposable Bind<T, TR, TCtl>(this T model, Expression<Func<T, TR>> propertyGetter, TCtl field, Action<TCtl, TR> fieldSetter)
			where T : INotifyPropertyChanged
		{
			// Forwards to BindImpl, so both argument orders get the same null check, UI-thread
			// posting and dispose guard. Only the extension receiver differs.
			return BindImpl(model, propertyGetter, field, fieldSetter);
		}

		/// <summary>
		/// Binds a model-view pair
		/// </summary>
		/// <typeparam name="T">Model type</typeparam>
		/// <typeparam name="TR">Type of property in the model</typeparam>
		/// <typeparam name="TCtl">Control (view) type</typeparam>
		/// <param name="field">Control</param>
		/// <param name="model">Model instance</param>
		/// <param name="propertyGetter">Model property</param>
		/// <param name="fieldSetter">Assignment expression (from property to field)</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		/// <remarks>
		/// Usage: target.Bind(model, m => m.Title, (o, v) => o.Text = v);
		///
		/// A model might be bound to multiple targets. An IDisposable object can be
		/// used to disconnect (destroy) a binding.
		/// </remarks>
		public static IDisposable Bind<T, TR, TCtl>(this TCtl field, T model, Expression<Func<T, TR>> propertyGetter, Action<TCtl, TR> fieldSetter)
			where T : INotifyPropertyChanged
		{
			// Same as the model-first overload. This one lets the control be the extension
			// receiver.
			return BindImpl(model, propertyGetter, field, fieldSetter);
		}

		/// <summary>
		/// Bind a control with a model's property
		/// </summary>
		/// <typeparam name="TControl">Control (view) type</typeparam>
		/// <typeparam name="TModel">Model type</typeparam>
		/// <typeparam name="TProperty">Type of property in the model</typeparam>
		/// <param name="model">Model instance</param>
		/// <param name="ctrl">Control</param>
		/// <param name="propertyGetter">Model property</param>
		/// <param name="propertySetter">Assignment expression. (from control to model)</param>
		/// <param name="adapter">Adapter object</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		public static IDisposable TwoWayBind<TControl, TModel, TProperty>(this TModel model, TControl ctrl, Expression<Func<TModel, TProperty>> propertyGetter,
			Action<TModel, TProperty> propertySetter, ControlAdapter<TProperty> adapter)
			where TModel : INotifyPropertyChanged
		{
			// Only swaps the receiver. All the work is done in the control-first overload.
			return TwoWayBind(ctrl, model, propertyGetter, propertySetter, adapter);
		}

		/// <summary>
		/// Bind a control with a model's property
		/// </summary>
		/// <typeparam name="TControl">Control (view) type</typeparam>
		/// <typeparam name="TModel">Model type</typeparam>
		/// <typeparam name="TProperty">Type of property in the model</typeparam>
		/// <param name="ctrl">Control</param>
		/// <param name="model">Model instance</param>
		/// <param name="propertyGetter">Model property</param>
		/// <param name="propertySetter">Assignment expression. (from control to model)</param>
		/// <param name="adapter">Adapter object</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		public static IDisposable TwoWayBind<TControl, TModel, TProperty>(this TControl ctrl, TModel model, Expression<Func<TModel, TProperty>> propertyGetter,
			Action<TModel, TProperty> propertySetter, ControlAdapter<TProperty> adapter)
			where TModel : INotifyPropertyChanged
		{
			// Compiled once per binding, so each change notification reuses the delegate instead
			// of compiling the expression again.
			var propGet = propertyGetter.Compile();
			// Model-to-control direction. Nothing here posts to the UI context, so the adapter is
			// called on whichever thread runs the Listen callback.
			var subscription = model.Listen(propertyGetter, () =>
			{
				adapter.SetValue(propGet(model));
			});
			// Pushes the current value once, so the control is correct before any change
			// notification arrives.
			adapter.SetValue(propGet(model));
			// Control-to-model direction. The adapter decides what counts as a content change.
			EventHandler<ContentChangedEventArgs<TProperty>> contentChangedHandler = (sender, args) =>
			{
				propertySetter(model, args.Value);
			};
			// Attached after the initial SetValue, so a ContentChanged raised synchronously by
			// that call does not write back into the model.
			adapter.ContentChanged += contentChangedHandler;
			// The binding owns the adapter and disposes it. Do not reuse the adapter afterwards.
			// The handler is detached first, so adapter disposal cannot push a value into the
			// model.
			return new DisposeAction(() =>
			{
				adapter.ContentChanged -= contentChangedHandler;
				adapter.Dispose();
				subscription.Dispose();
			});
		}

		/// <summary>
		/// Binds a ToolStripItem to a command.
		/// </summary>
		/// <param name="button">A ToolStripItem</param>
		/// <param name="command">A DelegateCommand object</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		public static IDisposable Bind(this ToolStripItem button, IDelegateCommand command)
		{
			// Passes a null parameter to both Execute and CanExecute.
			return button.Bind<object>(command, null);
		}

		/// <summary>
		/// Binds a ToolStripItem to a command.
		/// </summary>
		/// <typeparam name="T">The object type of the argument provided to the command</typeparam>
		/// <param name="button">A ToolStripItem</param>
		/// <param name="command">A DelegateCommand object</param>
		/// <param name="value">The argument provided to the command</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		public static IDisposable Bind<T>(this ToolStripItem button, IDelegateCommand command, T value)
		{
			// The value is captured once, so every click and CanExecute check gets the same
			// instance.
			return button.Bind(command, () => value);
		}

		/// <summary>
		/// Binds a ToolStripItem to a command.
		/// </summary>
		/// <typeparam name="T">Command Parameter Type.</typeparam>
		/// <param name="button">A ToolStripItem</param>
		/// <param name="command">A DelegateCommand object</param>
		/// <param name="getter">A delegate used to obtain the command parameter</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		public static IDisposable Bind<T>(this ToolStripItem button, IDelegateCommand command, Func<T> getter)
		{
			// The getter runs on every click and every CanExecute check, so the parameter may
			// differ between calls. A null getter passes default(T).
			EventHandler clickHandler = (sender, args) => { command.Execute(getter != null ? getter() : default(T)); };
			EventHandler canExecHandler = (sender, args) => { button.Enabled = command.CanExecute(getter != null ? getter() : default(T)); };

			button.Click += clickHandler;
			// The handler sets Enabled directly, so CanExecuteChanged should be raised on the
			// thread that owns the item.
			command.CanExecuteChanged += canExecHandler;
			// Sets the initial Enabled state now instead of waiting for the first
			// CanExecuteChanged.
			canExecHandler(null, EventArgs.Empty);

			// Detaches both handlers but leaves Enabled at its last value.
			return new DisposeAction(() =>
			{
				button.Click -= clickHandler;
				command.CanExecuteChanged -= canExecHandler;
			});
		}

		/// <summary>
		/// Binds a Button to a command.
		/// </summary>
		/// <typeparam name="T">Command Parameter Type.</typeparam>
		/// <param name="button">A Button</param>
		/// <param name="command">A DelegateCommand object</param>
		/// <param name="getter">A delegate used to obtain the command parameter</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		public static IDisposable Bind<T>(this Button button, IDelegateCommand command, Func<T> getter)
		{
			// Same pattern as the ToolStripItem overload: the getter is read per call, and
			// default(T) is passed when it is null.
			EventHandler clickHandler = (sender, args) => { command.Execute(getter != null ? getter() : default(T)); };
			EventHandler canExecHandler = (sender, args) => { button.Enabled = command.CanExecute(getter != null ? getter() : default(T)); };

			button.Click += clickHandler;
			command.CanExecuteChanged += canExecHandler;
			canExecHandler(null, EventArgs.Empty);

			return new DisposeAction(() =>
			{
				button.Click -= clickHandler;
				command.CanExecuteChanged -= canExecHandler;
			});
		}

		/// <summary>
		/// Binds a LinkLabel to a command.
		/// </summary>
		/// <typeparam name="T">Command Parameter Type.</typeparam>
		/// <param name="button">A LinkLabel</param>
		/// <param name="command">A DelegateCommand object</param>
		/// <param name="getter">A delegate used to obtain the command parameter</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		public static IDisposable Bind<T>(this LinkLabel button, IDelegateCommand command, Func<T> getter)
		{
			// Same pattern as the ToolStripItem overload, applied to a LinkLabel's Click.
			EventHandler clickHandler = (sender, args) => { command.Execute(getter != null ? getter() : default(T)); };
			EventHandler canExecHandler = (sender, args) => { button.Enabled = command.CanExecute(getter != null ? getter() : default(T)); };

			button.Click += clickHandler;
			command.CanExecuteChanged += canExecHandler;
			canExecHandler(null, EventArgs.Empty);

			return new DisposeAction(() =>
			{
				button.Click -= clickHandler;
				command.CanExecuteChanged -= canExecHandler;
			});
		}

		/// <summary>
		/// Binds a Control to a command.
		/// </summary>
		/// <param name="ctrl">A Control object</param>
		/// <param name="command">A Command object</param>
		/// <returns>An IDisposable object that can be used to destroy the binding</returns>
		public static IDisposable Bind(this Control ctrl, ICommand command)
		{
			// Non-generic variant. The command always receives null as its parameter.
			EventHandler clickHandler = (sender, args) => { command.Execute(null); };
			EventHandler executeHandler = (sender, args) => { ctrl.Enabled = command.CanExecute(null); };

			ctrl.Click += clickHandler;
			command.CanExecuteChanged += executeHandler;

			// Equivalent to running executeHandler once, so the control starts in the right state.
			ctrl.Enabled = command.CanExecute(null);

			return new DisposeAction(() =>
			{
				ctrl.Click -= clickHandler;
				command.CanExecuteChanged -= executeHandler;
			});
		}

		/// <summary>
		/// Shared one-way binding. propertyGetter must not be null. fieldSetter runs once
		/// synchronously on the calling thread, and again on every change.
		/// </summary>
		private static IDisposable BindImpl<T, TR, TCtl>(T model, Expression<Func<T, TR>> propertyGetter, TCtl field, Action<TCtl, TR> fieldSetter)
			where T : INotifyPropertyChanged
		{
			if (propertyGetter == null)
				throw new ArgumentNullException("propertyGetter");

			var propGet = propertyGetter.Compile();
			// Both the context and the thread are captured on the thread that creates the binding.
			// Later changes raised on any other thread are posted back to this context.
			var uiContext = UiContextCapture.Capture();
			var uiThread = System.Threading.Thread.CurrentThread;
			// Posting applies only when a context was captured and the field is a Control or
			// ToolStripItem. Otherwise the setter runs on the notifying thread.
			var ctrlOrItem = uiContext != null && (field is Control || field is ToolStripItem);

			// Set to 1 by Dispose. A post queued before disposal can still run after it, so posted
			// callbacks check this flag.
			int disposed = 0;

			void bind()
			{
				fieldSetter(field, propGet(model));
			}

			void bindInUiThread()
			{
				// On the binding thread the setter runs synchronously, so the field is updated
				// before the notification returns.
				if (ReferenceEquals(Thread.CurrentThread, uiThread))
				{
					bind();
				}
				else
				{
					uiContext.Post(_ =>
					{
						// VolatileRead ensures a Dispose made on another thread is seen here.
						if (Thread.VolatileRead(ref disposed) == 0)
						{
							bind();
						}
					}, null);
				}
			}

			// Chosen once when the binding is created; the field's type is not checked again.
			Action action = ctrlOrItem ? bindInUiThread : bind;

			// Subscribing before the first bind means a change made in between is still delivered.
			// bind() reads the current value in any case.
			var disposable = model.Listen(propertyGetter, action);
			bind(); // bind Control text field for the 1st time

			return new DisposeAction(() =>
			{
				// The flag is set before unsubscribing, so callbacks already posted but not yet
				// run are skipped.
				Thread.VolatileWrite(ref disposed, 1);
				disposable.Dispose();
			});
		}

		/// <summary>
		/// Wraps a cleanup delegate as IDisposable. Dispose has no guard, so each call runs the
		/// action again.
		/// </summary>
		internal sealed class DisposeAction : IDisposable
		{
			private readonly Action _action;

			public DisposeAction(Action action)
			{
				if (action == null)
					throw new ArgumentNullException("action");
				_action = action;
			}

			public void Dispose()
			{
				_action();
			}
		}
	}
}
