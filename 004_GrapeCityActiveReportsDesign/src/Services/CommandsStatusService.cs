/*
 * Raises CommandsStateChanged on idle after something marks command state dirty, so many changes
 * become one notification. Component additions, changes and removals on the designer host,
 * selection changes and Globals property changes only set a flag. Application.Idle then delivers
 * the notification, and so does a WPF thread message hook when WindowsBase is already loaded. The
 * WPF hook is wired once per type to a static event, which each instance joins in its constructor
 * and leaves in Dispose.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Services
{
    using CommandStateService = GrapeCity.ActiveReports.Design.Win.Internal.ICommandStateNotifier;
	internal sealed class CommandsStatusService : CommandStateService, IDisposable
	{
		/// <summary>
		/// If the WPF event can't be found, only Application.Idle drives notifications.
		/// </summary>
		static CommandsStatusService()
		{
			if (ThreadFilterMessage != null)
				RegisterHandler(typeof(CommandsStatusService), ThreadFilterMessage, typeof(CommandsStatusService).GetMethod("OnThreadFilterMessage"));
		}

		/// <summary>
		/// Returns null on any failure. Because of the module scan, WindowsBase is reflected on
		/// only when the process has already loaded it.
		/// </summary>
		private static EventInfo ThreadFilterMessage
		{
			get
			{
				try
				{
					if (!(Process.GetCurrentProcess().Modules.Cast<ProcessModule>().Any(m => m.ModuleName.StartsWith("WindowsBase", StringComparison.InvariantCultureIgnoreCase))))
					{
						return null;
					}

					var asm = Assembly.LoadWithPartialName("WindowsBase");

					if (asm == null)
						return null;

					var type = asm.GetType("System.Windows.Interop.ComponentDispatcher", throwOnError: false, ignoreCase: true);

					if (type == null)
						return null;

					return type.GetEvent("ThreadFilterMessage");
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		private static event EventHandler? OnWpfIdle;

		/// <summary>
		/// Public so that the static constructor's GetMethod lookup finds it. It takes no
		/// parameters because the emitted stub passes no arguments.
		/// </summary>
		public static void OnThreadFilterMessage()
		{
			OnWpfIdle?.Invoke(null, EventArgs.Empty);
		}

		private static void RegisterHandler(Type baseType, EventInfo eventInfo, MethodInfo handler)
		{
			try
			{
				// The stub's signature matches the event's delegate type so that it can be
				// attached, but its IL ignores those arguments and only calls the handler. Any
				// failure leaves the hook unattached.
				var dm = new DynamicMethod("OnWpfIdleDynamic", null, GetDelegateParameterTypes(eventInfo.EventHandlerType), baseType);
				var gen = dm.GetILGenerator();
				gen.Emit(OpCodes.Call, handler);
				gen.Emit(OpCodes.Ret);
				var d = dm.CreateDelegate(eventInfo.EventHandlerType);
				eventInfo.GetAddMethod().Invoke(eventInfo, new object[] {d});
			}
			catch (Exception)
			{
				// ignored
			}
		}

		/// <summary>
		/// Reads the parameter types off the delegate's Invoke method.
		/// </summary>
		private static Type[] GetDelegateParameterTypes(Type type)
		{
			if (type.BaseType != typeof(MulticastDelegate))
				throw new ApplicationException("Not a delegate.");

			var invoke = type.GetMethod("Invoke");
			if (invoke == null)
				throw new ApplicationException("Not a delegate.");

			var parameters = invoke.GetParameters();
			var typeParameters = new Type[parameters.Length];

			for (int i = 0; i < parameters.Length; i++)
				typeParameters[i] = parameters[i].ParameterType;

			return typeParameters;
		}

		#region Private Fields
		private IDesignerHost _host;
		private readonly Win.Internal.DisposableList _hostDisposables = new Win.Internal.DisposableList();
		/// <summary>
		/// Set by every invalidation and cleared only once subscribers have been notified.
		/// </summary>
		private bool _commandsStateDirty;
		#endregion

		#region Constructor
		public CommandsStatusService(IDesignerHost host)
		{
			ChangeHost(host);

			Application.Idle += OnApplicationIdle;
			Globals.PropertyChanged += OnGlobalPropertyChanged;
			OnWpfIdle += OnApplicationIdle;
		}
		#endregion

		private void OnGlobalPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			InvalidateCommandsState();
		}

		public void ChangeHost(IDesignerHost host)
		{
			// Detaches the previous host's handlers before storing the new one. A null host leaves
			// the service with no host subscriptions.
			_hostDisposables.Dispose();
			_host = host;


			if (_host == null)
				return;

			var ccs = _host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			var selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;

			if (ccs != null)
			{
				ComponentEventHandler addRemoveHandler = (sender, args) => InvalidateCommandsState();
				ComponentChangedEventHandler changedHandler = (sender, args) => InvalidateCommandsState();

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
				EventHandler selectionChangedHandler = (sender, args) => InvalidateCommandsState();
				selectionService.SelectionChanged += selectionChangedHandler;
				_hostDisposables.Add(() => selectionService.SelectionChanged -= selectionChangedHandler);
			}
		}

		public void InvalidateCommandsState()
		{
			_commandsStateDirty = true;
		}

		public event EventHandler? CommandsStateChanged;

		public void Dispose()
		{
			ChangeHost(null);
			Globals.PropertyChanged -= OnGlobalPropertyChanged;
			Application.Idle -= OnApplicationIdle;
			OnWpfIdle -= OnApplicationIdle;
		}

		/// <summary>
		/// With no subscriber the flag stays set, so the first idle after someone subscribes still
		/// fires. Subscriber exceptions are swallowed and the flag is cleared anyway, so a failing
		/// handler is not retried on every idle.
		/// </summary>
		internal void OnApplicationIdle(object? sender, EventArgs e)
		{
			if (_commandsStateDirty)
			{
				if (CommandsStateChanged != null)
				{
					try
					{
						CommandsStateChanged(this, new EventArgs());
					}
					catch (Exception)
					{
						// ignored
					}

					_commandsStateDirty = false;
				}
			}
		}

	}
}
