/*
 * Blocks interaction with disabled or inherited section surfaces. On a disabled surface a mouse
 * press captures the behaviors group and sets _captured. Every later move is then marked handled
 * here until the release, which frees the capture. A drag entering a disabled surface is refused
 * with no drop effect. Drag-over on an inherited surface is marked handled so other behaviors do
 * not act on it.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
    using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

    internal sealed class InheritedControlBehavior : SectionBehaviorBase
    {
        private bool _captured;

        public InheritedControlBehavior(SectionSurface surface)
            : base(surface)
        {
        }

        public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
        {
            if (SurfaceItem.IsDisabled)
            {
                // capture mouse, so no other components kick on anything
                Group.Capture(this, true);
                _captured = true;
                e.Handled = true;
            }
        }

        public override void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs e)
        {
            // Moves are handled while captured, and also on a disabled surface without a press.
            if (_captured || SurfaceItem.IsDisabled)
            {
                // we did capture
                e.Handled = true;
            }
        }

        public override void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs e)
        {
            if (_captured)
            {
                Group.Release(this);
                _captured = false;
                e.Handled = true;
            }
        }

        public override void OnDragEnter(BehaviorDragEventArgs e)
        {
            if (SurfaceItem.IsDisabled)
            {
                // A None effect tells the source that nothing may be dropped here.
                e.Effect = DragDropEffects.None;
                e.Handled = true;
            }
        }

        public override void OnDragOver(BehaviorDragEventArgs drgevent)
        {
            // This checks inherited, not disabled, and sets no effect, only marks the event
            // handled.
            if (SurfaceItem.IsInherited)
            {
                drgevent.Handled = true;
            }
        }
    }
}
