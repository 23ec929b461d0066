/*
 * Base event data for behaviors, with a Handled flag that can only turn on; Empty is one shared
 * instance.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal class BehaviorEventArgs : EventArgs
	{
		public bool Handled
		{
			get
			{
				return this._isHandled;
			}
			set
			{
				// The OR keeps Handled true once it is set, so a later false has no effect.
				this._isHandled |= value;
			}
		}

		public static BehaviorEventArgs Empty
		{
			get
			{
				return BehaviorEventArgs._empty;
			}
		}

		private static readonly BehaviorEventArgs _empty = new BehaviorEventArgs();

		private bool _isHandled;
	}
}
