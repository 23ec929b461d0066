/*
 * Shows a ToolTip's text for a disabled button under the pointer, whether the button sits in the
 * panel itself or one level down inside a UserControl. Mouse enter restarts a 200 ms wait. Later
 * mouse moves find the button, hide the earlier tip and show the new one just below the button for
 * 2 seconds. Mouse leave hides the tip unless the pointer is still over that button, and keeps
 * that result in _hover for the next enter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Controls
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TooltipPanel : Panel
	{
		/// <summary>
		/// With no ToolTip, no handlers are attached, so the panel acts as a plain Panel and
		/// _toolTip is never read.
		/// </summary>
		public TooltipPanel(ToolTip toolTip = null)
		{
			if (toolTip != null)
			{
				this._toolTip = toolTip;
				base.MouseMove += this.ContainerPanel_MouseMove;
				base.MouseLeave += this.ContainerPanel_MouseLeave;
				base.MouseEnter += this.TooltipPanel_MouseEnter;
			}
		}

		private void TooltipPanel_MouseEnter(object sender, EventArgs e)
		{
			if (this._currentToolTipControl != null)
			{
				if (!this._hover)
				{
					this._toolTip.Hide(this._currentToolTipControl);
					this._currentToolTipControl = null;
				}
			}
			this.last = DateTime.Now;
		}

		private void ContainerPanel_MouseLeave(object sender, EventArgs e)
		{
			if (this._currentToolTipControl != null)
			{
				this._hover = this._currentToolTipControl.ClientRectangle.Contains(this._currentToolTipControl.PointToClient(Control.MousePosition));
				if (!this._hover)
				{
					this._toolTip.Hide(this._currentToolTipControl);
					this._currentToolTipControl = null;
				}
			}
		}

		private void ContainerPanel_MouseMove(object sender, MouseEventArgs e)
		{
			// last is set only on mouse enter, so moves in the first 200 ms after entering are
			// ignored: entering at 0 ms, a move at 150 ms does nothing and a move at 250 ms is
			// handled.
			if ((DateTime.Now - this.last).TotalMilliseconds >= 200)
			{
				Point location = e.Location;
				Control childAtPoint = ((Control)sender).GetChildAtPoint(location);
				if (childAtPoint != null)
				{
					location = childAtPoint.PointToClient(((Control)sender).PointToScreen(e.Location));
					Button button = childAtPoint as Button;
					if (button == null && childAtPoint is UserControl)
					{
						button = childAtPoint.GetChildAtPoint(location) as Button;
					}
					if (button != null)
					{
						if (!button.Enabled && this._currentToolTipControl != button)
						{
							if (this._currentToolTipControl != null)
							{
								this._toolTip.Hide(this._currentToolTipControl);
							}
							string toolTip = this._toolTip.GetToolTip(button);
							if (string.IsNullOrEmpty(toolTip) && this._hover)
							{
								return;
							}
							this._toolTip.Show(toolTip, button, location.X + 20, button.Height, 2000);
							this._currentToolTipControl = button;
							return;
						}
					}
					else if (this._currentToolTipControl != null)
					{
						this._toolTip.Hide(this._currentToolTipControl);
						this._currentToolTipControl = null;
					}
				}
			}
		}

		private ToolTip _toolTip;

		private Control _currentToolTipControl;

		private bool _hover;

		private DateTime last;
	}
}
