/*
 * Shows a popup for choosing whether the designer grid is drawn and whether it uses dots or lines.
 * A thin light-gray border is painted around the window. Each time the popup is shown, Sync copies
 * the designer's current grid state into the controls. For page reports that state is read through
 * mn; for other reports it comes from the designer's GridMode and DrawGrid. Clicks push changes
 * back through designer actions and refresh the property grid.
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
    internal partial class GridModeSettingsPopup : PopUpPanel, IPopUp
    {
        /// <summary>
        /// Paints over the whole window through a cached window DC, not the client area. The border
        /// is 1 pixel wide and drawn at Width-1 by Height-1, because DrawRectangle covers one pixel
        /// past the given size. The DC is released in finally, so a drawing error does not leak it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var windowHandle = Handle;
            var regionOfUpdate = IntPtr.Zero;
            const DeviceContextValues flags = DeviceContextValues.Cache | DeviceContextValues.Window | DeviceContextValues.ClipSiblings;
            var hdc = GetDCEx(windowHandle, regionOfUpdate, (int)flags);
            try
            {
                using (var graphics = Graphics.FromHdc(hdc))
                {
                    var size = new Rectangle(0, 0, (base.Width - 1), (base.Height - 1));
                    using var pen = new Pen(Color.FromArgb(224, 224, 224), 1);
                    graphics.DrawRectangle(pen, size);
                }
            }
            finally
            {
                ReleaseWindowDC(windowHandle, hdc);
            }
        }

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);
        public GridModeSettingsPopup(FlatDesigner reportDesigner)
        {
            InitializeComponent();
            _reportDesigner = reportDesigner;
        }

        /// <summary>
        /// The radio buttons are enabled only while the grid is drawn. Example: DrawGrid false with
        /// mode Lines leaves Lines checked but greyed out.
        /// </summary>
        public void Sync()
        {
            if (_reportDesigner.Report is PageReport)
            {
                var gridMode = mn.DdrGridMode(_reportDesigner);
                dotsRadioButton.Checked = (gridMode == GridMode.Dots);
                linesRadioButton.Checked = (gridMode == GridMode.Lines);

                bool grid = mn.DdrDrawGrid(_reportDesigner);
                dotsRadioButton.Enabled = linesRadioButton.Enabled = grid;
                drawCheckBox.Checked = grid;
                return;
            }

            dotsRadioButton.Checked = (_reportDesigner.GridMode == GridMode.Dots);
            linesRadioButton.Checked = (_reportDesigner.GridMode == GridMode.Lines);

            dotsRadioButton.Enabled = linesRadioButton.Enabled = _reportDesigner.DrawGrid;
            drawCheckBox.Checked = _reportDesigner.DrawGrid;
        }

        /// <summary>
        /// Choosing a mode always turns grid drawing on. The new mode is then applied both through
        /// the GridMode property and through ExecuteAction.
        /// </summary>
        private void SetGridLines(GridMode newGridMode)
        {
            if (_reportDesigner == null)
                return;

            _reportDesigner.DrawGrid = true;
            _reportDesigner.GridMode = newGridMode;

            _reportDesigner.ExecuteAction(DesignerAction.GridMode, newGridMode);
            _reportDesigner.PropertyGrid.Refresh();
        }

        /// <summary>
        /// The radio buttons' enabled state is flipped locally instead of being read back from the
        /// designer. It stays correct only if it matched the designer before the click, which Sync
        /// ensures each time the popup is shown.
        /// </summary>
        private void ToggleViewGrid()
        {
            if (_reportDesigner == null)
                return;

            _reportDesigner.ExecuteAction(DesignerAction.ToggleViewGrid, null);
            dotsRadioButton.Enabled = !dotsRadioButton.Enabled;
            linesRadioButton.Enabled = !linesRadioButton.Enabled;

            _reportDesigner.PropertyGrid.Refresh();
        }

        private void noneCheckBox_Click(object sender, EventArgs e)
        {
            ToggleViewGrid();
        }

        private void linesRadioButton_Click(object sender, EventArgs e)
        {
            SetGridLines(GridMode.Lines);
        }

        private void dotsRadioButton_Click(object sender, EventArgs e)
        {
            SetGridLines(GridMode.Dots);
        }

        #region IPopUp Members

        public void Hided()
        {
        }


        public void Shown()
        {
            Sync();
        }

        #endregion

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
