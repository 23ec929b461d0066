/*
 * Supplies a behavior that always shows the default cursor and refuses any drop. While something
 * is dragged over its glyph, the drag effect is set to none.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    public class TransparentBehavior : Behavior
    {
        #region Constructors and Destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public TransparentBehavior()
        {
        }

        #endregion

        #region Public properties

        public override Cursor Cursor
        {
            get { return Cursors.Default; }
        }

        #endregion

        #region Public methods

        public override void OnDragOver(Glyph glyph, DragEventArgs e)
        {
            // A null event argument is ignored rather than dereferenced.
            if (e != null)
            {
                e.Effect = DragDropEffects.None;
            }
        }

        #endregion
    }
}
