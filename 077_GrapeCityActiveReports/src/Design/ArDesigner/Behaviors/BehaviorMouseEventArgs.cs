/*
 * Copies a mouse event's button, clicks, position and wheel delta into behavior arguments with a
 * handled flag that, once true, cannot be cleared.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal class BehaviorMouseEventArgs : MouseEventArgs
    {
        private bool _isHandled;

        public BehaviorMouseEventArgs(MouseEventArgs e)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        { }

        public bool Handled
        {
            get { return _isHandled; }
            set { _isHandled |= value; }
        }
    }
}
