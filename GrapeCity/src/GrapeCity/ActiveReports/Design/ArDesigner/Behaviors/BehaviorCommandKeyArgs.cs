/*
 * Carries the key code of a command key to behaviors, along with the one-way Handled flag
 * inherited from BehaviorEventArgs.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal class BehaviorCommandKeyArgs : BehaviorEventArgs
	{
		public BehaviorCommandKeyArgs(Keys keyCode)
		{
			this._keyCode = keyCode;
		}

		public Keys KeyCode
		{
			get
			{
				return this._keyCode;
			}
		}

		private readonly Keys _keyCode;
	}
}
