/*
 * Copies a WinForms drag event into behavior arguments that add a handled flag and a point
 * location, and that pass Effect changes back to the original event.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal class BehaviorDragEventArgs : DragEventArgs
    {
        private bool _isHandled;
        private readonly DragEventArgs _base;

        public BehaviorDragEventArgs(DragEventArgs e)
            : base(e.Data, e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect)
        {
            _base = e;
        }

        public bool Handled
        {
            get { return _isHandled; }
            set { _isHandled |= value; }
        }

        new public DragDropEffects Effect
        {
            get { return base.Effect; }
            // Writing both copies lets the code that raised the original event see the chosen
            // effect.
            set { _base.Effect = base.Effect = value; }
        }

        public Point Location
        {
            get { return new Point(X, Y); }
        }
    }
}
