/*
 * DataGridView subclass whose height and font come from the ControlInfo that a ControlRendering,
 * built on the service provider, returns for this type. SmartPanelGrid creates a preconfigured
 * borderless instance, and GetDesiredSize reports a fixed height to layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    /// <summary>
    /// Provides features common to all ActiveReports DataGridView controls.
    /// </summary>
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class DataGridEx : DataGridView, ILayoutElement, ILayoutControl, ILayoutIndentable
    {
        /// <summary>
        /// Columns must be added by the caller. Header visual styles are turned off, otherwise the
        /// Control/ControlText header colors set here would not show.
        /// </summary>
        public static DataGridView SmartPanelGrid(IServiceProvider svc)
        {
            DataGridEx grid = new DataGridEx(svc);
            grid.AutoGenerateColumns = false;
            grid.BorderStyle = BorderStyle.None;
            grid.EditMode = DataGridViewEditMode.EditOnEnter;
            grid.AllowUserToOrderColumns = false;
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Control;
            grid.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.ControlText;
            return grid;
        }

        /// <summary>
        /// The ControlRendering is created with no theme manager. Column header height sizes itself
        /// to the header content.
        /// </summary>
        public DataGridEx(IServiceProvider svc)
        {
            ServiceProvider = svc;
            ControlRendering controlRendering = new ControlRendering(svc, null);
            _controlInfo = controlRendering.ControlInfo(typeof(DataGridEx)) as DataGridInfo;
            this.Height = _controlInfo.Height;
            Font = _controlInfo.Font;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        }

        /// <summary>
        /// Keeps the offered width but always returns the configured height, so layout never
        /// stretches the grid vertically.
        /// </summary>
        public Size GetDesiredSize(Size originalSize)
        {
            return new Size(originalSize.Width, this._controlInfo.Height);
        }

        public ControlInfo ControlInfo { get { return _controlInfo; } }
        internal IServiceProvider ServiceProvider { get; }
    }
}
