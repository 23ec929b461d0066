using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Supply the Idle event synchronized with idle timing in the entire UI application
	/// The "entire UI application" represents UI resources such as WPF and WindowsForms that are used in UI applications.
	/// We use idle time to control context menu visibility or commands that change the state of text formatting such as for text controls.
	/// </summary>
	internal sealed class CommandStateTracker : ICommandStateNotifier, IDisposable
	{
		private IDesignerHost _host;
		private bool _commandsStateDirty = false;
		private static event EventHandler OnWpfIdle;

		private EventHandler _CommandsStateChanged;
		private readonly DisposableList _hostDisposables = new DisposableList();

		/// <summary>
		/// Hooks the WPF filter event once per process, and only when WindowsBase is loaded;
		/// otherwise only Application.Idle drives refresh.
		/// </summary>
		static CommandStateTracker()
		{
			if (ThreadFilterMessage != null)
			{
				// The emitted handler matches the event's delegate signature, so no compile-time
				// reference to WindowsBase is needed.
				RegisterHandler(typeof(CommandStateTracker), ThreadFilterMessage, typeof(CommandStateTracker).GetMethod(nameof(OnThreadFilterMessage)));
			}
		}

		public CommandStateTracker(IDesignerHost host)
		{
			ChangeHost(host);
			Application.Idle += OnApplicationIdle;
			GridSettings2.PropertyChanged += OnGlobalPropertyChanged;
			OnWpfIdle += OnApplicationIdle;
		}

		private void OnGlobalPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			InvalidateCommandsState();
		}

		#region Core part to provide Idle

		/// <summary>
		/// ComponentDispatcher.ThreadFilterMessage
		/// </summary>
		private static EventInfo ThreadFilterMessage
		{
			get
			{
				try
				{
					// wpf App existence check
					if (!Process.GetCurrentProcess().Modules.Cast<ProcessModule>().Any(a => a.ModuleName.StartsWith("WindowsBase", StringComparison.InvariantCultureIgnoreCase)))
					{
						return null;
					}

					var asm = Assembly.LoadWithPartialName("WindowsBase");
					if (asm == null)
					{
						return null;
					}
					var componentDispatcher = asm.GetType("System.Windows.Interop.ComponentDispatcher", throwOnError: false, ignoreCase: true);
					if (componentDispatcher == null)
					{
						return null;
					}
					// The property name matches the ComponentDispatcher event name, so nameof
					// resolves to that event.
					return componentDispatcher.GetEvent(nameof(ThreadFilterMessage));
				}
				catch (Exception)
				{
					// Any reflection failure means no WPF idle source; the tracker still works
					// through Application.Idle.
					return null;
				}
			}
		}

		/// <summary>
		/// Must stay public and parameterless: the emitted method calls it directly and ignores the
		/// event's arguments.
		/// </summary>
		public static void OnThreadFilterMessage()
		{
			OnWpfIdle?.Invoke(null, EventArgs.Empty);
		}

		private static void RegisterHandler(Type type, EventInfo ev, MethodInfo method)
		{
			try
			{
				// Parameter types are copied from the event delegate so CreateDelegate accepts the
				// method; the body drops them and returns.
				var handler = new DynamicMethod("OnWpfIdleDynamic", null, GetDelegateParameterTypes(ev.EventHandlerType), type);
				var il = handler.GetILGenerator();
				il.Emit(OpCodes.Call, method);
				il.Emit(OpCodes.Ret);
				var newHandler = handler.CreateDelegate(ev.EventHandlerType);
				// Adds a static handler, so the target argument passed to the add method is not
				// used.
				ev.GetAddMethod().Invoke(ev, new object[] { newHandler });
			}
			catch (Exception)
			{
				//for other versions of the WindowsBase library
			}
		}

		private static Type[] GetDelegateParameterTypes(Type type)
		{
			if (type.BaseType != typeof(MulticastDelegate))
			{
				throw new ApplicationException("Not a delegate.");
			}
			var mi = type.GetMethod("Invoke");
			if (mi == null)
			{
				throw new ApplicationException("Not a delegate.");
			}
			System.Reflection.ParameterInfo[] pis = mi.GetParameters();
			var types = new Type[pis.Length];
			for (int i = 0; i < pis.Length; i++)
			{
				types[i] = pis[i].ParameterType;
			}
			return types;
		}

		#endregion

		public void ChangeHost(IDesignerHost host)
		{
			// Detaches handlers from the previous host before switching; passing null just
			// detaches.
			_hostDisposables.Dispose();
			_host = host;

			if (_host == null)
			{
				return;
			}

			// Monitors commands state for host services.
			var ccs = _host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			var selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			if (ccs != null)
			{
				ComponentEventHandler addRemoveHandler = (a, b) => InvalidateCommandsState();
				ComponentChangedEventHandler changedHandler = (a, b) => InvalidateCommandsState();

				ccs.ComponentAdded += addRemoveHandler;
				ccs.ComponentChanged += changedHandler;
				ccs.ComponentRemoved += addRemoveHandler;

				_hostDisposables.Add(() =>
				{
					ccs.ComponentAdded -= addRemoveHandler;
					ccs.ComponentChanged -= changedHandler;
					ccs.ComponentRemoved -= addRemoveHandler;
				});
			}

			if (selectionService != null)
			{
				EventHandler selectionChangedHandler = (a, b) => InvalidateCommandsState();

				selectionService.SelectionChanged += selectionChangedHandler;

				_hostDisposables.Add(() =>
				{
					selectionService.SelectionChanged -= selectionChangedHandler;
				});
			}
		}

		/// <summary>
		/// Invalidate commands state.
		/// </summary>
		/// <remarks>
		/// This function can be called from non-UI threads.
		/// If you will invalidate within a paint handler or another state validating handler,
		/// you can cause infinitive recursion between the invalidation and validation.
		///
		/// Thus, the method provides a separation of the state invalidation from calling stack of components events.
		/// It uses asynchronous idle timing of durable UI component instead of postponing the state invalidation
		/// and this leads to stable RAD behavior.
		///
		/// The folliwing code represents reasons to use the asynchronous invalidation:
		///
		///   this.artifactsControl.RenderControl.Paint += (s, e) => InvalidateCommandsState();
		///   SomeBinding.DataSourceChanged += (s, e) => InvalidateCommandsState();
		/// </remarks>
		public void InvalidateCommandsState()
		{
			// Only sets a flag; the event is raised later from idle, never on the caller's stack.
			_commandsStateDirty = true;
		}

		public event EventHandler CommandsStateChanged
		{
			add { _CommandsStateChanged += value; }
			remove { _CommandsStateChanged -= value; }
		}

		/// <summary>
		/// Must mirror the constructor's subscriptions; OnWpfIdle is static and would keep this
		/// instance alive otherwise.
		/// </summary>
		public void Dispose()
		{
			ChangeHost(null);
			GridSettings2.PropertyChanged -= OnGlobalPropertyChanged;
			Application.Idle -= OnApplicationIdle;
			OnWpfIdle -= OnApplicationIdle;
		}

		internal void OnApplicationIdle(object sender, EventArgs e)
		{
			if (_commandsStateDirty)
			{
				// Copied to a local so a concurrent unsubscribe cannot null it between the check
				// and the call.
				var handler = _CommandsStateChanged;
				if (handler != null)
				{
					try
					{
						handler(this, new EventArgs());
					}
					catch (Exception) { }
					// With no subscribers the flag stays set, so the first handler added later
					// still gets one notification.
					_commandsStateDirty = false; // Reset dirty state only if the event was processed.
				}
			}
		}
	}
}
