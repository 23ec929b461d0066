/*
 * Hosts a report designer built with a ThemeManager that adds events for zoom changes and for
 * showing the property grid. The constructor registers a toolbox bitmap service in the global
 * services. It also hooks command-state changes, which are used to detect zoom changes, and reads
 * a report parts directory from configuration. Whenever a page report is loaded or cleared, and
 * once after the control loads, the root report is made the current selection. Ctrl+T, Ctrl+M and
 * Ctrl+H are mapped to top, middle and bottom text alignment.
 */
namespace GrapeCity.ActiveReports.Design
{
    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.ComponentModel.Design;
    using System.Windows.Forms.Design;
    using System.Security.Permissions;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Chart;
    using GrapeCity.ActiveReports.Core.Rdl;
    using GrapeCity.ActiveReports.Core.Rdl.Persistence;
    using GrapeCity.ActiveReports.Design;
    using GrapeCity.ActiveReports.Design.ArDesigner;
    using GrapeCity.ActiveReports.Design.Toolbox;
    using GrapeCity.ActiveReports.Design.Tools;
    using GrapeCity.ActiveReports.Design.Win;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.SectionReportModel.Design;
    using GrapeCity.ActiveReports.Viewer.Common;    
    using GrapeCity.ActiveReports.Viewer.Win.Theming;
    using GrapeCity.ActiveReports.Viewer.Win;
    using Microsoft.Win32;

    /// <summary>
    /// A designer with no caption and border.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    [LicenseProvider(typeof(DesignerLicenseProvider))]
    public class FlatDesigner : Designer
    {
        /// <summary>
        /// Occurs when the properties are shown in the property grid.
        /// </summary>
        public event System.Action PropertyGridShow;
        /// <summary>
        /// Occurs when the proeprty "Zoom" changed.
        /// </summary>
        public event System.EventHandler ZoomChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlatDesigner"/> class.
        /// </summary>
        public FlatDesigner() : base(new ThemeManager())
        {
            // The service goes into the shared GlobalServices instance, so it applies beyond this
            // one designer.
            GlobalServices.Instance.ReplaceOrAddService(typeof(ApplicationService), new ToolboxBitmapService());
            ((this.DesignerHost.GetService(typeof(CommandStateService)) as CommandStateService))!.CommandsStateChanged += CommandsStatusService_CommandsStateChanged;

            // After a report load or clear, the report object is selected again, so the selection
            // points at the new report rather than the old one.
            this.LayoutChanged += (a, b) =>
            {
                if (b.Type == LayoutChangeType.ReportLoad || b.Type == LayoutChangeType.ReportClear)
                {
                    SelectReport();
                }
            };
            // The configured directory is applied only when a configuration manager exists and the
            // setting is non-empty; otherwise ReportPartsDirectory keeps the value it already had.
            var cm = GlobalServices.Instance.EnsureConfigurationManager(null);
            if (cm != null && !string.IsNullOrEmpty(cm.Settings[ReportPartsDirectoryKey]))
            {
                this.ReportPartsDirectory = cm.Settings[ReportPartsDirectoryKey];
            }
            // Caching the starting zoom keeps the first command-state change from raising
            // ZoomChanged unless the zoom really moved.
            _zoom = this.Zoom;
        }

        /// <inheritdoc />
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Queues SelectReport on the message loop so it runs after OnLoad and the base load
            // handling have returned.
            this.BeginInvoke(new MethodInvoker(this.SelectReport));
        }

        /// <summary>
        /// Zoom is polled on every command-state change; e.g. cached 1.0 and current 1.5 raises
        /// ZoomChanged once and stores 1.5, and later changes at 1.5 raise nothing.
        /// </summary>
        private void CommandsStatusService_CommandsStateChanged(object a, System.EventArgs b)
        {
            if (_zoom != Zoom)
            {
                ZoomChanged?.Invoke(this, System.EventArgs.Empty);
                _zoom = Zoom;
            }
        }

        /// <inheritdoc />
        protected override void OnProperties(object sender, EventArgs e)
        {
            // Subscribers are notified before the base class shows the properties.
            PropertyGridShow?.Invoke();
            base.OnProperties(sender, e);
        }

        /// <summary>
        /// Exits the edit mode without saving.
        /// </summary>
        public void ExitEditMode()
        {
            ((IARDesignerService)this).ExitEditModeImmediately();
        }

        private void SelectReport()
        {
            // Pending window messages are processed first, which can run other event handlers
            // before the selection is read.
            Application.DoEvents();
            var srv = this.DesignerHost?.RootComponent.Site.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
            // Only a PageReport root with a non-null Report is selected; other roots, or a missing
            // selection service, leave the selection unchanged.
            if (srv != null && (this.DesignerHost!.RootComponent as PageReport)?.Report is { } r)
            {
                srv.SetSelectedComponents(new object[] { r }, System.ComponentModel.Design.SelectionTypes.Replace);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyCode)
        {
            // Each shortcut is consumed only when its action is enabled; otherwise the key passes
            // on to the base handling.
            if (keyCode == (Keys.Control | Keys.T) && this.QueryActionEnabled(DesignerAction.FormatTextAlignTop))
            {
                this.ExecuteAction(DesignerAction.FormatTextAlignTop);
                return true;
            }

            if (keyCode == (Keys.Control | Keys.M) && this.QueryActionEnabled(DesignerAction.FormatTextAlignMiddle))
            {
                this.ExecuteAction(DesignerAction.FormatTextAlignMiddle);
                return true;
            }

            if (keyCode == (Keys.Control | Keys.H) && this.QueryActionEnabled(DesignerAction.FormatTextAlignBottom))
            {
                this.ExecuteAction(DesignerAction.FormatTextAlignBottom);
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyCode);
        }
    }
}
