/*
 * Wraps a WinForms DragEventArgs so behaviors get a Handled flag and a Location point. Any Effect
 * a behavior sets is written both here and to the wrapped event, so the original caller sees it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal class BehaviorDragEventArgs : DragEventArgs
	{
		public BehaviorDragEventArgs(DragEventArgs e) : base(e.Data, e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect)
		{
			this._base = e;
		}

		public bool Handled
		{
			get
			{
				return this._isHandled;
			}
			set
			{
				// Handled is sticky: the OR means that once any behavior sets it to true, a later
				// false cannot clear it.
				this._isHandled |= value;
			}
		}

		public new DragDropEffects Effect
		{
			get
			{
				return base.Effect;
			}
			set
			{
				this._base.Effect = (base.Effect = value);
			}
		}

		public Point Location
		{
			get
			{
				return new Point(base.X, base.Y);
			}
		}

		private bool _isHandled;

		private readonly DragEventArgs _base;
	}
}
