/*
 * The four-way move cursor is shown over a designer's control glyph only when the glyph can be
 * moved and belongs to the active layer. Otherwise the base behavior's cursor is used, and the
 * check is repeated on every read.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class MoveCursorBehavior : DefaultControlBehavior
	{
		private readonly ReportItemDesigner _designer;
		public MoveCursorBehavior(ReportItemDesigner designer_)
		{
			_designer = designer_;
		}

		public override Cursor Cursor
		{
			get
			{
				return (CanMoveGlyph(_designer.ControlGlyph)
					&& GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsActiveLayerItem(_designer.ControlGlyph))
					? Cursors.SizeAll : base.Cursor;
			}
		}
	}
}
