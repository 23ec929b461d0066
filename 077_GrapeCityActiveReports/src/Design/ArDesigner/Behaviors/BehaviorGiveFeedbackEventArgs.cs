/*
 * Wraps a give-feedback event so behaviors can change whether default cursors are used on the
 * original event.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal class BehaviorGiveFeedbackEventArgs : GiveFeedbackEventArgs
    {
        private readonly GiveFeedbackEventArgs _base;

        public BehaviorGiveFeedbackEventArgs(GiveFeedbackEventArgs e)
                : base(e.Effect, e.UseDefaultCursors)
        {
            _base = e;
        }

        public new bool UseDefaultCursors
        {
            get { return _base.UseDefaultCursors; }
            // Reads and writes go to the wrapped event, not to this copy.
            set { _base.UseDefaultCursors = value; }
        }
    }
}
