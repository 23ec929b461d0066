/*
 * Supplies the default cursor and, on drag-over, sets the drag effect to None, so nothing can be
 * dropped through a glyph using this behavior.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TransparentBehavior : Behavior
	{
		public override Cursor Cursor => Cursors.Default;

		public TransparentBehavior()
		{
		}

		public override void OnDragOver(Glyph glyph, DragEventArgs e)
		{
			if (e != null)
			{
				e.Effect = DragDropEffects.None;
			}
		}
	}
}
