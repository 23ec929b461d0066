/*
 * Runs an action on the thread that owns a Windows Forms control. It calls the action directly
 * when already on that thread, and otherwise marshals it with Control.Invoke.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class WindowsFormsUIThreadInvoker : IUIThreadInvoker
	{
		readonly Control _control;

		public WindowsFormsUIThreadInvoker(Control control)
		{
			if (control is null)
				throw new ArgumentNullException(nameof(control));
			_control = control;
		}

		public void Invoke(Action action)
		{
			if (action == null)
				throw new ArgumentNullException(nameof(action));

			// Control.Invoke waits for the action to finish, so a caller on another thread blocks
			// until it completes.
			if (_control.InvokeRequired)
			{
				var methodInvoker = new MethodInvoker(action);
				_control.Invoke(methodInvoker);
			}
			else
			{
				action();
			}
		}
	}
}
