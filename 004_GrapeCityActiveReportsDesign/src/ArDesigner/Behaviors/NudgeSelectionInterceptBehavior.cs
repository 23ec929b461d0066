/*
 * Raises a MouseDown event whenever a glyph is pressed, passing this behavior as the sender and
 * the original mouse arguments.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class NudgeSelectionInterceptBehavior : BehaviorBase
	{
		#region Constructors

		public NudgeSelectionInterceptBehavior(BehaviorsGroup group) : base(group)
		{ }

		#endregion

		#region Overriden methods

		public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
		{
			base.OnMouseDown(glyph, e);
			// The event is raised only after the base handling has run, and only if something has
			// subscribed.
			if (MouseDown != null)
				MouseDown(this, e);
		}
		#endregion

		#region Implementation
		public event EventHandler MouseDown;
		#endregion
	}
}
