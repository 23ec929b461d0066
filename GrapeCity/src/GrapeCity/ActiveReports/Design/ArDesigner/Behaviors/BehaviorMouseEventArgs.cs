/*
 * Copies a MouseEventArgs' button, click count, position and wheel delta, and adds a Handled flag
 * that cannot be cleared once it is set to true.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal class BehaviorMouseEventArgs : MouseEventArgs
	{
		public BehaviorMouseEventArgs(MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
		}

		public bool Handled
		{
			get
			{
				return this._isHandled;
			}
			set
			{
				this._isHandled |= value;
			}
		}

		private bool _isHandled;
	}
}
