/*
 * Wraps SuspendLayout and ResumeLayout in an IDisposable, so a using block resumes layout even
 * when its body throws or returns early. A null control turns both steps into no-ops, and
 * performLayout is passed to ResumeLayout.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed class SuspendLayoutTransaction : IDisposable
	{
		private readonly Control _controlToSuspend;
		private readonly bool _performLayout;

		public static IDisposable Create(Control controlToSuspend)
		{
			return new SuspendLayoutTransaction(controlToSuspend);
		}

		public SuspendLayoutTransaction(Control controlToSuspend)
			:
			this(controlToSuspend, false)
		{
		}

		public SuspendLayoutTransaction(Control controlToSuspend, bool performLayout)
		{
			_controlToSuspend = controlToSuspend;
			if (_controlToSuspend != null)
			{
				_controlToSuspend.SuspendLayout();
			}
			_performLayout = performLayout;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (_controlToSuspend != null)
			{
				_controlToSuspend.ResumeLayout(_performLayout);
			}
		}

		#endregion
	}
}
