/*
 * A designer behavior that shows the default cursor and refuses any drag over its glyph by setting
 * the drop effect to none.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class TransparentBehavior : Behavior
	{
		public TransparentBehavior() { }

		/// <summary>
		/// Overrides Behavior.Cursor
		/// </summary>
		public override Cursor Cursor => Cursors.Default;

		public override void OnDragOver( Glyph glyph, DragEventArgs e )
		{
			// A null event argument is ignored.
			if( e != null )
				e.Effect = DragDropEffects.None;
		}
	}
}
