/*
 * Maps PageUp and PageDown to the two actions given at construction and passes every other key on
 * to the base handler unhandled.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
    internal sealed class ShortcutBehavior : BehaviorBase
    {
        private readonly Action _pageDownAction;
        private readonly Action _pageUpAction;

        public ShortcutBehavior(Action pageDownAction, Action pageUpAction)
        {
            _pageDownAction = pageDownAction;
            _pageUpAction = pageUpAction;
        }

        public override void ProcessCmdKey(BehaviorKeyboardEventArgs e)
        {
            if (e.Handled)
                return;
            // Handled is set before the switch so both page keys end up handled; the default
            // branch clears it again before base.ProcessCmdKey runs.
            e.Handled = true;
            switch (e.Keys)
            {
                case Keys.PageUp:
                    _pageUpAction();
                    return;
                case Keys.PageDown:
                    _pageDownAction();
                    return;
                default:
                    e.Handled = false;
                    break;
            }
            base.ProcessCmdKey(e);
        }
    }
}
