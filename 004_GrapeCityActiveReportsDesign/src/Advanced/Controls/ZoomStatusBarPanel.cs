/*
 * Shows and changes the report designer's zoom from a status bar. The plus and minus buttons move
 * the zoom by a step, the actual-size button sets it to 100%, and the percent button either
 * toggles a popup of preset values or, on a double click, swaps itself for a text box where a
 * value can be typed. Each of these goes through SetZoomValue, which clamps the value, sends it to
 * the designer as percent text and updates the button caption. The designer's ZoomChanged event
 * also feeds back into SetZoomValue. ReportDesigner must be set before the popup and the zoom sync
 * exist.
 */
using GrapeCity.ActiveReports.Design.Advanced;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal partial class ZoomStatusBarPanel : UserControl
	{
		/// <summary>
		/// Setting a non-null designer builds the popup with seven presets. Picking a preset closes
		/// the popup and shows its text. The setter also subscribes to ZoomChanged, so zoom changes
		/// made elsewhere are mirrored here.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FlatDesigner ReportDesigner
		{
			get
			{
				return this._reportDesigner;
			}
			set
			{
				this._reportDesigner = value;
				if (this._reportDesigner != null)
				{
					this._zoomPopupPanel = new ZoomPopupPanel(this._reportDesigner);
					this._zoomPopupPanel.SetZoomButtons(new List<string> {
						"50%",
						"75%",
						"100%",
						"125%",
						"150%",
						"200%",
						"400%"
					});
					this.percentBtn.PopUpPanel = this._zoomPopupPanel;
					this._zoomPopupPanel.ClickAction += delegate(string a)
					{
						this.percentBtn.HidePopUp();
						this.percentBtn.Text = a;
					};
					this._reportDesigner.ZoomChanged += this.OnZoomChanged;
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				// The same color goes to all three buttons and to the control itself.
				this.plusBtn.ForeColor = (this.percentBtn.ForeColor = value);
				Color foreColor = (this.minusBtn.ForeColor = value);
				base.ForeColor = foreColor;
			}
		}

		internal void ScaleToCurrentDpi()
		{
			this.actualSizeBtn.Height = DpiScaler.ScaleToCurrentDpiY(this.actualSizeBtn.Height);
			this.actualSizeBtn.Image = DpiScaler.ScaleToCurrentDpi(this.actualSizeBtn.Image, this.actualSizeBtn.Image.Size);
			this.percentBtn.Height = DpiScaler.ScaleToCurrentDpiY(this.percentBtn.Height);
			this.minusBtn.Height = DpiScaler.ScaleToCurrentDpiY(this.minusBtn.Height);
			this.plusBtn.Height = DpiScaler.ScaleToCurrentDpiY(this.plusBtn.Height);
		}

		/// <summary>
		/// The first press starts the timer. A second press while the timer is still running marks
		/// a double click, which the Tick handler then resolves.
		/// </summary>
		private void PercentBtn_MouseDown(object sender, MouseEventArgs e)
		{
			if (this.isFirstClick)
			{
				this.isFirstClick = false;
				this.doubleClickTimer.Start();
				return;
			}
			if (this.doubleClickTimer.Enabled)
			{
				this.isDoubleClick = true;
			}
		}

		private void OnZoomChanged(object sender, EventArgs e)
		{
			this.SetZoomValue(this._reportDesigner.Zoom);
		}

		private void InitTooltips()
		{
			this.toolTip.SetToolTip(this.plusBtn, AdvancedResources.ZoomIn);
			this.toolTip.SetToolTip(this.minusBtn, AdvancedResources.ZoomOut);
			this.toolTip.SetToolTip(this.percentBtn, AdvancedResources.CurrentZoom);
		}

		private void plusBtn_Click(object sender, EventArgs e)
		{
			// A pending typed value is applied and the text box closed before stepping.
			if (this.percentTB.Visible)
			{
				this.PercentTB_Leave();
			}
			this.SetZoomValue(this.ReportDesigner.Zoom + this._zoomStep);
		}

		private void minusBtn_Click(object sender, EventArgs e)
		{
			if (this.percentTB.Visible)
			{
				this.PercentTB_Leave();
			}
			this.SetZoomValue(this.ReportDesigner.Zoom - this._zoomStep);
		}

		private void SetZoomValue(float zoom)
		{
			// Clamps the zoom to 0.5–4.0 before formatting. For example, 1.234 becomes 123.4,
			// which rounds to "123%", and 4.3 becomes "400%".
			zoom = ((zoom < 0.5f) ? 0.5f : zoom);
			zoom = ((zoom > 4f) ? 4f : zoom);
			string text = ((int)Math.Round((double)(zoom * 100f))).ToString() + "%";
			if (this.ReportDesigner != null)
			{
				// The designer receives the zoom as percent text, not as a float.
				this.ReportDesigner.ExecuteAction(DesignerAction.ZoomValue, text);
			}
			this.percentBtn.Text = text;
		}

		private void actualSizeBtn_Click(object sender, EventArgs e)
		{
			if (this.percentTB.Visible)
			{
				this.PercentTB_Leave();
			}
			this.SetZoomValue(1f);
		}

		private void percentTB_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Runs once the double-click window ends. A double click opens text editing; otherwise the
		/// single click toggles the popup. Both flags are then reset so the next press starts a new
		/// cycle.
		/// </summary>
		private void doubleClickTimer_Tick(object sender, EventArgs e)
		{
			this.doubleClickTimer.Stop();
			if (this.isDoubleClick)
			{
				this.percentTB_DoubleClick();
			}
			else if (this.percentBtn.Active)
			{
				this.percentBtn.HidePopUp();
			}
			else
			{
				this.percentBtn.OpenPopUp();
			}
			this.isFirstClick = true;
			this.isDoubleClick = false;
		}

		private void percentTB_DoubleClick()
		{
			// The text box shows a plain number without "%", so a zoom of 1.25 shows as "125".
			this.percentTB.Text = (this._reportDesigner.Zoom * 100f).ToString();
			if (this.percentBtn.Active)
			{
				this.percentBtn.HidePopUp();
			}
			this.percentBtn.Visible = false;
			this.percentTB.Visible = true;
			this.percentTB.SelectAll();
			this.percentTB.Focus();
		}

		private void PercentTB_Leave()
		{
			int num;
			// Surrounding '%' and spaces are trimmed, so "150%" becomes 1.5. Text that does not
			// parse leaves the zoom unchanged, but the box still closes.
			if (int.TryParse(this.percentTB.Text.Trim(new char[] { '%', ' ' }), out num))
			{
				this.SetZoomValue((float)num / 100f);
			}
			this.percentBtn.Visible = true;
			this.percentTB.Visible = false;
		}

		private void tb_KeyDown(object sender, KeyEventArgs e)
		{
			// Pressing Enter commits the value, the same as leaving the box.
			if (e.KeyCode == Keys.Return)
			{
				this.PercentTB_Leave();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			// Unhooks from the designer so it no longer calls OnZoomChanged on this panel.
			if (this._reportDesigner != null)
			{
				this._reportDesigner.ZoomChanged -= new EventHandler(this.OnZoomChanged);
			}
			base.Dispose(disposing);
		}

		private void OnPercentTBLeave(object sender, EventArgs e)
		{
			this.PercentTB_Leave();
		}
	}
}
