/*
 * Shows the assigned ToolTip's text for disabled buttons under the pointer, whether they are
 * direct children or buttons inside a child UserControl. The mouse handlers are attached only when
 * a ToolTip is passed to the constructor; without one the panel behaves as a plain Panel.
 * _currentToolTipControl tracks the button whose tip is showing. _hover records whether the
 * pointer was over that button when it left the panel. last stamps the latest entry so that early
 * moves are ignored.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Controls
{
    /// <summary>
    /// Hosts controls that must have tooltips associated with it.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TooltipPanel : System.Windows.Forms.Panel
    {
        private ToolTip _toolTip;
        private Control _currentToolTipControl;
        private bool _hover;
        DateTime last;

        public TooltipPanel(ToolTip toolTip = null)
        {
            if (toolTip != null)
            {
                _toolTip = toolTip;
                MouseMove += ContainerPanel_MouseMove;
                MouseLeave += ContainerPanel_MouseLeave;
                MouseEnter += TooltipPanel_MouseEnter;
            }
        }

        private void TooltipPanel_MouseEnter(object sender, EventArgs e)
        {
            if (_currentToolTipControl != null)
            {
                // A showing tip survives re-entry only if the last leave happened over its button.
                if (!_hover)
                {
                    _toolTip.Hide(_currentToolTipControl);
                    _currentToolTipControl = null;
                }
            }
            last = DateTime.Now;
        }

        private void ContainerPanel_MouseLeave(object sender, EventArgs e)
        {
            if (_currentToolTipControl != null)
            {
                // Leaving the panel onto the shown button (the pointer is still inside the
                // button's client rectangle) keeps the tip. Any other exit hides it.
                _hover = _currentToolTipControl.ClientRectangle.Contains(_currentToolTipControl.PointToClient(Cursor.Position));
                if (!_hover)
                {
                    _toolTip.Hide(_currentToolTipControl);
                    _currentToolTipControl = null;
                }
            }
        }

        private void ContainerPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves within 200 ms of entering the panel are skipped.
            if ((DateTime.Now - last).TotalMilliseconds < 200)
                return;
            var p = e.Location;
            var c = (sender as Control).GetChildAtPoint(p);

            if (c == null)
                return;

            // Converts the pointer into the child's coordinates so that a button nested in a child
            // UserControl can be hit-tested.
            p = c.PointToClient((sender as Control).PointToScreen(e.Location));
            var disableButton = (c as Button) ?? ((c as UserControl)?.GetChildAtPoint(p) as Button);

            if (disableButton != null)
            {
                // Enabled buttons get no tip from this panel. A tip already showing for the same
                // button is not shown again.
                if (disableButton.Enabled == false && _currentToolTipControl != disableButton)
                {
                    if (_currentToolTipControl != null)
                        _toolTip.Hide(_currentToolTipControl);

                    var tooltip = _toolTip.GetToolTip(disableButton);
                    // An empty tip is skipped only while _hover is set; otherwise an empty string
                    // is shown.
                    if (String.IsNullOrEmpty(tooltip) && _hover)
                        return;
                    // The tip is placed 20 pixels right of the pointer's x in the child's
                    // coordinates and at the button's bottom edge, and lasts 2000 ms.
                    _toolTip.Show(tooltip, disableButton, p.X + 20, disableButton.Height, 2000);
                    _currentToolTipControl = disableButton;
                }
            }
            else
            {
                // Any control other than a button hides the current tip. Over an enabled button
                // nothing changes.
                if (_currentToolTipControl != null)
                {
                    _toolTip.Hide(_currentToolTipControl);
                    _currentToolTipControl = null;
                }
            }
        }
    }
}
