/*
 * Paints the design-time body of a formatted text item. Unless only the selection is being
 * repainted, it fills the clip area with the parent's brush, draws the designer's cached text
 * image into that area and renders the borders, and then the base glyph paints on top.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	public sealed partial class FormattedTextDesigner
	{
		private sealed class FormattedTextControlGlyph : ControlBodyGlyph
		{
			private readonly FormattedTextDesigner _designer;

			public FormattedTextControlGlyph(FormattedTextDesigner designer)
				: base(designer.BehaviorService, designer, new MoveCursorBehavior(designer))
			{
				_designer = designer;
			}

			public override void Paint(PaintEventArgs e)
			{
				if (!PaintSelectionOnly(e))
				{
					e.Graphics.FillRectangle(GetParentBrush(_designer), e.ClipRectangle);
					DrawImage(e);
				}
				base.Paint(e);
			}

			private void DrawImage(PaintEventArgs e)
			{
				// Saving and restoring the state keeps the clip narrowing local, so the border
				// drawing below and base.Paint run without it.
				var state = e.Graphics.Save();
				try
				{
					e.Graphics.SetClip(e.ClipRectangle, CombineMode.Intersect);

					if (_designer.FormattedTextImage != null)
						e.Graphics.DrawImage(_designer.FormattedTextImage, e.ClipRectangle);
				}
				finally
				{
					e.Graphics.Restore(state);
				}

				ReportDesignHelpers.RenderBorders(e.Graphics, _designer);
			}
		}
	}
}
