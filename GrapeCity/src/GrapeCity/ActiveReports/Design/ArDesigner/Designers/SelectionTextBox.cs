/*
 * Text box that raises SelectionChanged whenever the caret or selection may have moved. That
 * happens on left-button mouse moves and presses, and on every key press, and each override runs
 * the base handler first.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    internal sealed class SelectionTextBox : TextBox
    {
        public event EventHandler SelectionChanged;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only left-button drags and clicks raise the event; other buttons and plain hovering
            // raise nothing.
            if (e.Button == MouseButtons.Left)
                if (SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
                if (SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Raised for every key, including keys that move nothing, so listeners get redundant
            // notifications.
            if (SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
        }
    }
}
