using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    // Captures the mouse while a group tab of the panel bar is pressed!
    internal sealed class GroupCapture : Control
    {
        readonly GroupListbar listBar;
        Group group;
        RectangleF tab;
        /// <summary>
        /// Keeps the list bar to map points into its client area and to report the click.
        /// CreateControl builds the handle now rather than on the first Show.
        /// </summary>
        public GroupCapture(GrapeCity.ActiveReports.Design.Toolbox.GroupListbar theListBar)
            : base()
        {
            listBar = theListBar;
            // Allow a transparent background!
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            this.CreateControl();
        }
        /// <summary>
        /// Capture is taken before anything else so that moves and the release land here even
        /// outside the tab. A disabled group still captures the mouse but never shows as pressed
        /// and never fires a click. The bounds are read once, so a change to them while pressed is
        /// not seen.
        /// </summary>
        public void Show(Group aTab)
        {
            // Capture the mouse!
            Capture = true;
            // Set the current selected tab!
            group = aTab;
            // Show the pressed state
            if (group.Enabled)
            {
                group.Pressed = true;
            }
            // Cache the tab bounds for quicker hit detection!
            tab = group.Bounds;
        }
        // OnMouseMove and OnMouseUp process the point (e.X, e.Y).
        // The hit detection is performed relative to the client coordinates of the list bar,
        // so the point is converted through screen coordinates into those client coordinates
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Get the position!
            Point p = new Point(e.X, e.Y);
            // Convert the position to list bar client position!
            p = this.PointToScreen(p);
            p = this.listBar.PointToClient(p);

            // The pressed look follows the pointer: dragging out of the tab unpresses it and
            // coming back re-presses it, without firing anything.
            if (group != null && group.Enabled)
            {
                if (tab.Contains(p))
                {
                    if (!group.Pressed)
                    {
                        group.Pressed = true;
                    }
                }
                else
                {
                    if (group.Pressed == true)
                    {
                        group.Pressed = false;
                    }
                }
            }
        }
        /// <summary>
        /// Relies on Show having set group first. The click fires only if the release lands on the
        /// same enabled group that was pressed, so releasing elsewhere cancels. Pressed is cleared
        /// before GroupClicked runs.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Get the position!
            Point p = new Point(e.X, e.Y);
            // Convert the position to list bar client position!
            p = this.listBar.PointToClient(this.PointToScreen(p));
            // Turn off the pressed state!
            group.Pressed = false;

            // See if we hit the group!
            object hitGroup = listBar.HitTest(p.X, p.Y);
            // If we are still on the button then do the click action!
            if (hitGroup != null && hitGroup == (object)group && ((Group)hitGroup).Enabled)
            {
                listBar.GroupClicked((Group)hitGroup);
            }

            // Release the capture!
            Capture = false;
            this.Hide();
        }
        /// <summary>
        /// Escape ends the capture without firing a click.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData != Keys.Escape)
                return;

            Capture = false;
            this.Hide();
        }
    }
    // Captures the mouse while a tool is pressed!
    internal sealed class ToolCapture : Control
    {
        readonly GroupListbar listBar;
        Tool m_theTool;
        RectangleF m_rcTool;
        public ToolCapture(GroupListbar theListBar) 
            : base()
        {
            listBar = theListBar;
            // Allow a transparent background!
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            this.CreateControl();
        }
        /// <summary>
        /// The cached bounds are HitTestBounds, the same area the list bar's own hit test is
        /// compared against on release.
        /// </summary>
        public void Show(Tool aTool)
        {
            // Capture the mouse!
            Capture = true;
            // Set the current selected tool!
            m_theTool = aTool;
            if (m_theTool.Enabled)
            { 
                m_theTool.Pressed = true;
            }
            // Cache the tool bounds for quicker hit detection!
            m_rcTool = m_theTool.HitTestBounds;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Get the position!
            Point p = new Point(e.X, e.Y);
            // Convert the position to list bar client position!
            p = this.PointToScreen(p);
            p = this.listBar.PointToClient(p);

            if (m_theTool != null)
            {
                if (m_rcTool.Contains(p))
                {
                    if (!m_theTool.Pressed)
                    {
                        m_theTool.Pressed = true;
                    }
                }
                else
                {
                    if (m_theTool.Pressed == true)
                    {
                        m_theTool.Pressed = false;
                    }
                }
            }
        }
        /// <summary>
        /// Both the release and Escape clear IsMouseDown, so the list bar leaves its pressed mode
        /// whichever way the capture ends.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Get the position!
            Point p = new Point(e.X, e.Y);
            // Convert the position to list bar client position!
            p = this.listBar.PointToClient(this.PointToScreen(p));
            // Turn off the pressed state!
            m_theTool.Pressed = false;

            // Toggle buttons flip their checked state.
            if (m_theTool is GrapeCity.ActiveReports.Design.Toolbox.Button && m_theTool.Enabled && listBar.HitTest(p.X, p.Y) == (object)m_theTool)
            {
                ((Toolbox.Button)m_theTool).Checked = !((Toolbox.Button)m_theTool).Checked;
            }
            // Reset mouse down flag
            listBar.IsMouseDown = false;
            // See if we hit a tool!
            object hitTool = listBar.HitTest(p.X, p.Y);
            // If we are still on the button then do the click action!
            if (hitTool != null && hitTool == (object)m_theTool)
            {
                // A LinkButton with a Url opens it instead of raising a tool click. One without a
                // Url behaves like any other tool. e.Clicks is passed on so handlers can tell a
                // double click.
                if (hitTool is Toolbox.LinkButton)
                {
                    Toolbox.LinkButton tool = (Toolbox.LinkButton)hitTool;
                    if (!String.IsNullOrEmpty(tool.Url))
                    {
                        // UseShellExecute must be true for a URL to open through its default
                        // handler, because .NET 8 defaults it to false.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo() { Verb = "Open", FileName = tool.Url, UseShellExecute = true });
                    }
                    else
                    {
                        listBar.RaiseToolClick((Tool)hitTool, e.Clicks);
                    }
                }
                else
                {
                    listBar.RaiseToolClick((Tool)hitTool, e.Clicks);
                }
            }

            // Release the capture!
            Capture = false;
            this.Hide();
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData != Keys.Escape)
                return;

            // Reset mouse down flag
            listBar.IsMouseDown = false;
            // Release the capture!
            Capture = false;
            this.Hide();
        }
    }
}
