/*
 * Specialises the designer with a fresh ThemeManager and wires it to the host's services. The
 * constructor does four things: it registers an image resolver under InternalService, watches
 * command-state changes to detect zoom changes, re-selects the report whenever one is loaded or
 * cleared, and reads the report parts directory from configuration. The report is also selected
 * once after load, through a deferred call. A key override maps Ctrl+T, Ctrl+M and Ctrl+H to top,
 * middle and bottom text alignment when those actions are enabled. Opening properties raises
 * PropertyGridShow before the base handling.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Flattened Designer with no window colors.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [LicenseProvider(typeof(ActiveReportsLicenseProvider))]
    public class FlatDesigner : Designer
    {
        /// <summary>
        /// Occurs when one of the designer's smart tags executes the ShowPropertiesWindow command.
        /// </summary>
        public event Action PropertyGridShow;
        /// <summary>
        /// Occurs when zoom is changed.
        /// </summary>
        public event EventHandler ZoomChanged;

        /// <summary>
        /// Creates a new instance of the FlatDesigner object.
        /// </summary>
        public FlatDesigner() : base((IThemeManager)new ThemeManager())
        {
            // ReplaceOrAddService replaces any service already registered under InternalService
            // for the whole global registry, not just for this instance.
            GlobalServices.Instance.ReplaceOrAddService(typeof(InternalService), new TypeImageResolver());

            var commandStatusService = DesignerHost.GetService(typeof(CommandStateService)) as CommandStateService;
            // Zoom has no dedicated change event here, so every command-state change is used as
            // the point at which to check it.
            commandStatusService.CommandsStateChanged += CommandsStatusService_CommandsStateChanged;
            LayoutChanged += ((sender, args) =>
            {
                if (args.Type == LayoutChangeType.ReportLoad ||
                    args.Type == LayoutChangeType.ReportClear)
                {
                    SelectReport();
                }
            });

            var config = GlobalServices.Instance.EnsureConfigurationManager(null);
            // A missing or empty setting leaves ReportPartsDirectory at its existing value.
            if (config != null && !string.IsNullOrEmpty(config.Settings[ReportPartsDirectoryKey]))
            {
                ReportPartsDirectory = config.Settings[ReportPartsDirectoryKey];
            }
            // Caching the starting zoom means the first command-state change raises ZoomChanged
            // only if the zoom has actually moved.
            _zoom = Zoom;
        }

        /// <inheritdoc />
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // BeginInvoke posts the selection to the message queue, so it runs after loading and
            // the initial layout have finished rather than inside OnLoad.
            BeginInvoke(new MethodInvoker(SelectReport));
        }

        private void CommandsStatusService_CommandsStateChanged(object sender, EventArgs e)
        {
            // For example, a change from 100% to 150% raises ZoomChanged once and caches 150%;
            // later state changes at 150% raise nothing.
            if (_zoom != Zoom)
            {
                ZoomChanged?.Invoke(this, EventArgs.Empty);
                _zoom = Zoom;
            }
        }

        /// <inheritdoc />
        protected override void OnProperties(object sender, EventArgs e)
        {
            // Listeners are notified first, then the base implementation handles the command.
            PropertyGridShow?.Invoke();
            base.OnProperties(sender, e);
        }

        /// <summary>
        /// Exit edit mode.
        /// </summary>
        public void ExitEditMode()
        {
            ((IARDesignerService)this).ExitEditModeImmediately();
        }

        private void SelectReport()
        {
            // apply layout changes
            Application.DoEvents();

            // With no host or no selection service, the method returns without changing anything.
            var service = DesignerHost?.RootComponent.Site.GetService(typeof(ISelectionService)) as ISelectionService;
            if (service == null) return;

            // Only a PageReport root yields a report; any other root type leaves the selection
            // untouched.
            var report = (DesignerHost.RootComponent as PageReport)?.Report;
            if (report != null)
            {
                service.SetSelectedComponents(new object[] {report}, SelectionTypes.Replace);
            }
        }

        /// <inheritdoc />
        protected override bool ProcessCmdKey(ref Message msg, Keys keyCode)
        {
            // keyCode is compared with the exact flag combination, so Ctrl+Shift+T does not match.
            // Returning true marks the key as handled; if the action is disabled, the key falls
            // through to base processing.
            if (keyCode == (Keys.Control | Keys.T) && QueryActionEnabled(DesignerAction.FormatTextAlignTop))
            {
                ExecuteAction(DesignerAction.FormatTextAlignTop);
                return true;
            }

            if (keyCode == (Keys.Control | Keys.M) && QueryActionEnabled(DesignerAction.FormatTextAlignMiddle))
            {
                ExecuteAction(DesignerAction.FormatTextAlignMiddle);
                return true;
            }

            if (keyCode == (Keys.Control | Keys.H) && QueryActionEnabled(DesignerAction.FormatTextAlignBottom))
            {
                ExecuteAction(DesignerAction.FormatTextAlignBottom);
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyCode);
        }
    }
}
