using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	/// <summary>
	/// Ends a control's in-place text edit when the surface is clicked outside its editor (the editor is a child
	/// control, so a press that reaches the surface is outside it), as a right click does; the press then goes on to
	/// the behaviours after this one, so the click selects as usual.
	/// </summary>
	internal sealed class TextEditBehavior : BehaviorBase
	{
		private readonly ReportDesigner.ReportDesigner _designer;

		public TextEditBehavior(ReportDesigner.ReportDesigner designer, BehaviorsGroup group) : base(group)
		{
			_designer = designer ?? throw new ArgumentNullException(nameof(designer));
		}

		public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			if (!e.Handled && e.Button == MouseButtons.Left && _designer.HasEditModeControl)
				_designer.ExitEditMode();
		}
	}
}
