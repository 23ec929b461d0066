/*
 * Pop-up with snap-to-grid, snap-to-lines and dimension-line toggles, plus a grid spacing text box
 * for every report type except section reports. The constructor stores the designer, shows or
 * hides the spacing part and sizes the panel to fit, then loads the toggle states; Shown reloads
 * them. Each toggle runs its designer action and refreshes the property grid. Spacing text is
 * parsed as a Length and checked against DesignerUtils' minimum and maximum. It is then written
 * back on Enter, when the box loses focus and when the pop-up hides, with a message box for
 * invalid or out-of-range input. OnPaint draws the same light gray outline as the other pop-ups.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
	internal class GridSettingsPanel : PopUpPanel, IPopUp
	{
		private Designer _reportDesigner;

		private IContainer components;

		private Label gridSizeLabel;

		private TextBox gridSizeTextBox;

		private CheckBox snapToGridBtn;

		private CheckBox snapToLinesBtn;

		private Panel pagePanel;

		private Panel commonPanel;

		private CheckBox dimensionLinesBtn;

		[DllImport("User32.dll")]
		internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);

		[DllImport("User32.dll")]
		internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Color color = Color.FromArgb(224, 224, 224);
			IntPtr handle = ((Control)this).Handle;
			IntPtr hRgn = IntPtr.Zero;
			DeviceContextValues flags = DeviceContextValues.Cache | DeviceContextValues.ClipSiblings | DeviceContextValues.Window;
			IntPtr hdc = GetDCEx(handle, hRgn, (int)flags);
			using (Graphics graphics = Graphics.FromHdc(hdc))
			{
				// One pixel is taken off each size because DrawRectangle's outline extends one
				// pixel beyond the width and height.
				Rectangle rect = new Rectangle(0, 0, ((Control)this).Width - 1, ((Control)this).Height - 1);
				using Pen pen = new Pen(color);
				graphics.DrawRectangle(pen, rect);
			}
			// The window device context from GetDCEx is handed back once drawing is finished.
			ReleaseDC(handle, hdc);
		}

		public GridSettingsPanel(Designer reportDesigner)
		{
			InitializeComponent();
			_reportDesigner = reportDesigner;
			// Both calls read ReportType from the designer, so they must come after
			// _reportDesigner is stored and after InitializeComponent has created the panels.
			UpdateGridSpacingVisibility();
			// After the initial load, the GotFocus handler below reloads the spacing text from the
			// designer each time the box gets focus, replacing anything typed but not yet applied.
			UpdatePanel();
			((Control)gridSizeTextBox).GotFocus += delegate
			{
				((Control)gridSizeTextBox).Text = DesignerUtils.GetGridSpacing(_reportDesigner);
			};
		}

		private void UpdatePanel()
		{
			snapToGridBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleSnapToGrid);
			snapToLinesBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleSnapToLines);
			dimensionLinesBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleDimensionLines);
			// For section reports the spacing box is hidden, so its text is left untouched.
			if (_reportDesigner.ReportType != DesignerReportType.Section)
			{
				((Control)(object)gridSizeTextBox).Text = DesignerUtils.GetGridSpacing(_reportDesigner);
			}
		}

		private void gridSizeTextBox_Leave(object sender, EventArgs e)
		{
			UpdateGridSpacing();
		}

		public void UpdateGridSpacingVisibility()
		{
			// The panel height follows the visible parts. If commonPanel is 60 pixels and
			// pagePanel is 30, the panel is 90 high for page reports and 60 for section reports.
			pagePanel.Visible = _reportDesigner.ReportType != DesignerReportType.Section;
			((Control)this).Height = ((Control)commonPanel).Height + ((pagePanel.Visible ? ((Control)pagePanel).Height : 0));
		}

		public void UpdateGridSpacing()
		{
			// Section reports have no spacing box shown, so there is nothing to apply.
			if (_reportDesigner.ReportType == DesignerReportType.Section)
			{
				return;
			}
			Length length = new Length(gridSizeTextBox.Text);
			// Text that does not parse as a length only shows a message; the designer keeps its
			// old spacing.
			if (!length.IsValid)
			{
				MessageBox.Show(this, AdvancedResources.InvalidLengthArgument, AdvancedResources.GridSettings);
				return;
			}
			Length minGridSpacing = DesignerUtils.MinGridSpacing;
			// Both bounds are inclusive, so a value equal to the minimum or maximum is accepted.
			if (length < minGridSpacing || length > DesignerUtils.MaxGridSpacing)
			{
				string text = string.Format(AdvancedResources.OutOfRange, DesignerUtils.MinGridSpacing, DesignerUtils.MaxGridSpacing);
				MessageBox.Show(this, text, AdvancedResources.GridSettings);
			}
			else
			{
				// The raw text is passed on, not the parsed Length, and is used only after both
				// checks have passed.
				DesignerUtils.SetGridSpacing(_reportDesigner, gridSizeTextBox.Text);
				((Control)_reportDesigner.PropertyGrid).Refresh();
			}
		}

		private void gridSizeTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				UpdateGridSpacing();
				// Marking the key handled and suppressed stops Enter from being passed on to the
				// text box after the spacing has been applied.
				e.Handled = (e.SuppressKeyPress = true);
			}
		}

		public void Hided()
		{
			// Closing the pop-up applies any pending spacing text, so invalid text brings up the
			// message box even as the pop-up hides.
			UpdateGridSpacing();
		}

		public void Shown()
		{
			UpdatePanel();
		}

		/// <summary>
		/// The check box flips its own Checked state while this handler toggles the designer
		/// separately. The two agree only if they matched before the click, and Shown brings them
		/// back in line.
		/// </summary>
		private void snapToGridBtn_MouseUp(object sender, MouseEventArgs e)
		{
			_reportDesigner.ExecuteAction(DesignerAction.ToggleSnapToGrid);
			((Control)_reportDesigner.PropertyGrid).Refresh();
		}

		private void snapToLinesBtn_MouseUp(object sender, MouseEventArgs e)
		{
			_reportDesigner.ExecuteAction(DesignerAction.ToggleSnapToLines);
			((Control)_reportDesigner.PropertyGrid).Refresh();
		}

		private void dimensionLinesBtn_MouseUp(object sender, MouseEventArgs e)
		{
			_reportDesigner.ExecuteAction(DesignerAction.ToggleDimensionLines);
			((Control)_reportDesigner.PropertyGrid).Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(GridSettingsPanel));
			gridSizeLabel = new Label();
			gridSizeTextBox = new TextBox();
			snapToGridBtn = new CheckBox();
			snapToLinesBtn = new CheckBox();
			pagePanel = new System.Windows.Forms.Panel();
			commonPanel = new System.Windows.Forms.Panel();
			dimensionLinesBtn = new CheckBox();
			((Control)pagePanel).SuspendLayout();
			((Control)commonPanel).SuspendLayout();
			((Control)this).SuspendLayout();
			componentResourceManager.ApplyResources(gridSizeLabel, "gridSizeLabel");
			((Control)gridSizeLabel).Name = "gridSizeLabel";
			((TextBoxBase)gridSizeTextBox).BorderStyle = BorderStyle.FixedSingle;
			componentResourceManager.ApplyResources(gridSizeTextBox, "gridSizeTextBox");
			((Control)gridSizeTextBox).Name = "gridSizeTextBox";
			((Control)gridSizeTextBox).KeyDown += gridSizeTextBox_KeyDown;
			((Control)gridSizeTextBox).Leave += gridSizeTextBox_Leave;
			componentResourceManager.ApplyResources(snapToGridBtn, "snapToGridBtn");
			((Control)snapToGridBtn).Name = "snapToGridBtn";
			((ButtonBase)snapToGridBtn).UseVisualStyleBackColor = true;
			((Control)snapToGridBtn).MouseUp += snapToGridBtn_MouseUp;
			componentResourceManager.ApplyResources(snapToLinesBtn, "snapToLinesBtn");
			((Control)snapToLinesBtn).Name = "snapToLinesBtn";
			((ButtonBase)snapToLinesBtn).UseVisualStyleBackColor = true;
			((Control)snapToLinesBtn).MouseUp += snapToLinesBtn_MouseUp;
			((Control)pagePanel).BackColor = Color.FromArgb(241, 241, 241);
			((Control)pagePanel).Controls.Add((Control)(object)gridSizeTextBox);
			((Control)pagePanel).Controls.Add((Control)(object)gridSizeLabel);
			componentResourceManager.ApplyResources(pagePanel, "pagePanel");
			((Control)pagePanel).Name = "pagePanel";
			((Control)commonPanel).Controls.Add((Control)(object)dimensionLinesBtn);
			((Control)commonPanel).Controls.Add((Control)(object)snapToLinesBtn);
			((Control)commonPanel).Controls.Add((Control)(object)snapToGridBtn);
			componentResourceManager.ApplyResources(commonPanel, "commonPanel");
			((Control)commonPanel).Name = "commonPanel";
			componentResourceManager.ApplyResources(dimensionLinesBtn, "dimensionLinesBtn");
			((Control)dimensionLinesBtn).Name = "dimensionLinesBtn";
			((ButtonBase)dimensionLinesBtn).UseVisualStyleBackColor = true;
			((Control)dimensionLinesBtn).MouseUp += dimensionLinesBtn_MouseUp;
			componentResourceManager.ApplyResources(this, "$this");
			((ContainerControl)this).AutoScaleMode = AutoScaleMode.Dpi;
			((Control)this).BackColor = Color.FromArgb(241, 241, 241);
			((PopUpPanel)this).BorderStyle = BorderStyle.FixedSingle;
			((Control)this).Controls.Add((Control)(object)pagePanel);
			((Control)this).Controls.Add((Control)(object)commonPanel);
			((Control)this).Name = "GridSettingsPanel";
			((Control)pagePanel).ResumeLayout(false);
			((Control)pagePanel).PerformLayout();
			((Control)commonPanel).ResumeLayout(false);
			((Control)commonPanel).PerformLayout();
			((Control)this).ResumeLayout(false);
		}
	}
}
