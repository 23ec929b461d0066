/*
 * Wraps a GiveFeedbackEventArgs so that UseDefaultCursors reads and writes the wrapped original
 * directly, and a behavior's cursor choice reaches the caller's event.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal class BehaviorGiveFeedbackEventArgs : GiveFeedbackEventArgs
	{
		public BehaviorGiveFeedbackEventArgs(GiveFeedbackEventArgs e) : base(e.Effect, e.UseDefaultCursors)
		{
			this._base = e;
		}

		public new bool UseDefaultCursors
		{
			get
			{
				return this._base.UseDefaultCursors;
			}
			set
			{
				this._base.UseDefaultCursors = value;
			}
		}

		private readonly GiveFeedbackEventArgs _base;
	}
}
