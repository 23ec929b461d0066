/*
 * Runs actions on the thread that owns a WinForms control. The factory wraps a control, and Invoke
 * marshals to that thread when the caller is elsewhere.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	class UIThreadInvokerFactory : IUIThreadInvokerFactory
	{
		public IUIThreadInvoker Create(Control control)
		{
			return new WindowsFormsUIThreadInvoker(control);
		}
	}

	class WindowsFormsUIThreadInvoker : IUIThreadInvoker
	{
		private readonly Control _control;

		public WindowsFormsUIThreadInvoker(Control control)
		{
			_control = control ?? throw new ArgumentNullException(nameof(control));
		}

		public void Invoke(Action action)
		{
			if (action == null)
			{
				throw new ArgumentNullException(nameof(action));
			}

			if (_control.InvokeRequired)
			{
				// Control.Invoke blocks until the UI thread has run the action.
				_control.Invoke((MethodInvoker)action.Invoke);
			}
			else
			{
				action.Invoke();
			}
		}
	}
}
