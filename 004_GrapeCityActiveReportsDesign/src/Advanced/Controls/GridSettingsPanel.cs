/*
 * Shows a popup for snap-to-grid, snap-to-lines and dimension lines, plus a grid spacing text box
 * that appears only for non-section reports. The popup height shrinks to the common panel when the
 * spacing section is hidden. The toggle states are read from the designer when the popup is built
 * and each time it is shown. The spacing text is committed on Enter, on losing focus and when the
 * popup hides. A value is applied only after it parses as a length and falls within mn's minimum
 * and maximum.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Integration;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal partial class GridSettingsPanel : PopUpPanel, IPopUp
    {
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// Draws the same 1-pixel light-gray border on the window DC. The DC is released in
        /// finally.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var paintRectangle = Color.FromArgb(224, 224, 224);
            var windowHandle = Handle;
            var regionOfUpdate = IntPtr.Zero;
            const DeviceContextValues flags = DeviceContextValues.Cache | DeviceContextValues.Window | DeviceContextValues.ClipSiblings;
            var hdc = GetDCEx(windowHandle, regionOfUpdate, (int)flags);
            try
            {
                using (var graphics = Graphics.FromHdc(hdc))
                {
                    var size = new Rectangle(0, 0, (base.Width - 1), (base.Height - 1));
                    using var pen = new Pen(paintRectangle, 1);
                    graphics.DrawRectangle(pen, size);
                }
            }
            finally
            {
                ReleaseWindowDC(windowHandle, hdc);
            }
        }

        public GridSettingsPanel(Designer reportDesigner)
        {
            InitializeComponent();
            _reportDesigner = reportDesigner;
            UpdateGridSpacingVisibility();
            UpdatePanel();
            // Each time the text box gains focus, its text is reloaded from the designer, so text
            // left behind after a rejected entry is replaced.
            gridSizeTextBox.GotFocus += (sender, e) =>
            {
                gridSizeTextBox.Text = mn.GetGridSpacing(_reportDesigner);
            };


        }

        private void UpdatePanel()
        {
            snapToGridBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleSnapToGrid);
            snapToLinesBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleSnapToLines);
            dimensionLinesBtn.Checked = _reportDesigner.QueryActionChecked(DesignerAction.ToggleDimensionLines);

            if (_reportDesigner.ReportType != DesignerReportType.Section)
                gridSizeTextBox.Text = mn.GetGridSpacing(_reportDesigner);
        }

        private void gridSizeTextBox_Leave(object sender, EventArgs e)
        {
            UpdateGridSpacing();
        }

        public void UpdateGridSpacingVisibility()
        {
            pagePanel.Visible = (_reportDesigner.ReportType != DesignerReportType.Section);
            // Example: with a common panel 80 high and a page panel 30 high, a page report gets a
            // height of 110 and a section report gets 80.
            Height = commonPanel.Height + (pagePanel.Visible ? pagePanel.Height : 0);
        }

        /// <summary>
        /// Does nothing for section reports. Text that does not parse, or that parses to a length
        /// outside mn.MinGridSpacing to mn.MaxGridSpacing, shows a message and leaves the designer
        /// unchanged. Only a value that passes both checks is passed on, as the original text.
        /// </summary>
        public void UpdateGridSpacing()
        {
            if (_reportDesigner.ReportType == DesignerReportType.Section) return;
            var gridSpacing = new PageReportModel.Length(gridSizeTextBox.Text);
            if (!gridSpacing.IsValid)
            {
                MessageBox.Show(this, AdvancedResources.InvalidLengthArgument, AdvancedResources.GridSettings);
                return;
            }
            if (gridSpacing < mn.MinGridSpacing || gridSpacing > mn.MaxGridSpacing)
            {
                var message = string.Format(AdvancedResources.OutOfRange, mn.MinGridSpacing, mn.MaxGridSpacing);
                MessageBox.Show(this, message, AdvancedResources.GridSettings);
                return;
            }
            mn.SetGridSpacing(_reportDesigner, gridSizeTextBox.Text);
            _reportDesigner.PropertyGrid.Refresh();
        }

        private void gridSizeTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                UpdateGridSpacing();
                // Suppressing the key press keeps the Enter key from reaching the text box after
                // the value has been committed.
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        #region IPopUp Members

        /// <summary>
        /// Commits the spacing when the popup closes, so a value that was typed but never confirmed
        /// is still applied or reported.
        /// </summary>
        public void Hided()
        {
            UpdateGridSpacing();
        }


        public void Shown()
        {
            UpdatePanel();
        }

        #endregion

        /// <summary>
        /// Each toggle acts on MouseUp and executes the designer action without checking its
        /// result. The Checked state is refreshed from the designer on the next Shown.
        /// </summary>
        private void snapToGridBtn_MouseUp(object sender, MouseEventArgs e)
        {
            _reportDesigner.ExecuteAction(DesignerAction.ToggleSnapToGrid, null);
            _reportDesigner.PropertyGrid.Refresh();
        }

        private void snapToLinesBtn_MouseUp(object sender, MouseEventArgs e)
        {
            _reportDesigner.ExecuteAction(DesignerAction.ToggleSnapToLines, null);
            _reportDesigner.PropertyGrid.Refresh();
        }
        
        private void dimensionLinesBtn_MouseUp(object sender, MouseEventArgs e)
        {
            _reportDesigner.ExecuteAction(DesignerAction.ToggleDimensionLines, null);
            _reportDesigner.PropertyGrid.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
