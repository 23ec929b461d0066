/*
 * Extends Designer so that the page report itself becomes the selected component after a report is
 * loaded or cleared, and once more after the control loads. It watches command-state notifications
 * to raise ZoomChanged only when the zoom value has actually moved. It reads an optional report
 * parts directory from configuration. Clicking Properties raises PropertyGridShow, and Ctrl+T,
 * Ctrl+M and Ctrl+H apply top, middle and bottom text alignment.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Design
{
	using Action = System.Action;

	/// <summary>
	///  Properties for work with pageReportDesignerHost.
	/// </summary>
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	[LicenseProvider(typeof(Viewer.Win.Internal.DesignerLicenseProvider))]
	public class FlatDesigner : Designer
	{
		private const string ReportPartsDirectoryKey = "ReportPartsDirectory";
		/// <summary>
		/// Last zoom value seen, compared on each command-state notification so that ZoomChanged
		/// fires only on a real change, for example 100 to 150.
		/// </summary>
		private float _zoom;

		public Action<DesignerTab> DeignerTabChanged;

		public FlatDesigner() : base(ControlThemeManager.Instance)
		{
			(DesignerHost.GetService(typeof(ICommandsStateNotifier)) as ICommandsStateNotifier).CommandsStateChanged += CommandsStatusService_CommandsStateChanged;
			// A load or clear replaces the root layout, so the selection is reset to the report;
			// all other layout change types are ignored here.
			LayoutChanged += (a,b) => { if(b.Type is LayoutChangeType.ReportLoad || b.Type is LayoutChangeType.ReportClear) { SelectReport(); } };
			IConfigurationManager configManager = GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance);
			// The setting is applied only when a configuration manager exists and the value is
			// non-empty; otherwise ReportPartsDirectory is left as the base set it.
			if(configManager != null && !string.IsNullOrEmpty(configManager.Settings[ReportPartsDirectoryKey]))
				ReportPartsDirectory = configManager.Settings[ReportPartsDirectoryKey];
			// Seeding with the current zoom keeps the first command-state notification from
			// raising ZoomChanged when nothing has changed.
			_zoom = Zoom;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// BeginInvoke queues the selection until the messages already waiting after load have
			// been handled.
			BeginInvoke(new MethodInvoker(() => { SelectReport(); }));
		}

		private void CommandsStatusService_CommandsStateChanged(object sender, EventArgs e)
		{
			if (_zoom != Zoom)
			{
				ZoomChanged?.Invoke(this, EventArgs.Empty);
				_zoom = Zoom;
			}
		}

		/// <summary>
		/// Fires when Properties in context menu is clicked.
		/// </summary>
		public event Action PropertyGridShow;

		/// <summary>
		/// Fires when the zoom level of the designer changes.
		/// </summary>
		public event EventHandler ZoomChanged;

		/// <summary>
		/// Processes properties in context menu.
		/// </summary>
		protected override void OnProperties(object sender, EventArgs e)
		{
			// Subscribers are notified before the base handling runs.
			PropertyGridShow?.Invoke();
			base.OnProperties(sender, e);
		}

		/// <summary>
		/// Exits from design mode.
		/// </summary>
		public void ExitEditMode()
		{
			((IARDesignerService)this).ExitEditModeImmediately();
		}

		private void SelectReport()
		{
			// Pending window messages are handled first, so the selection service is queried after
			// queued UI work has finished.
			Application.DoEvents();
			ISelectionService selection = DesignerHost?.RootComponent.Site.GetService(typeof(ISelectionService)) as ISelectionService;
			if (selection != null)
			{
				PageReport report = DesignerHost?.RootComponent as PageReport;
				Report layout = report?.Report as Report;
				// Selection is replaced only when the root is a PageReport whose Report is a
				// Report layout; in every other case the current selection stays.
				if (layout != null)
				{
					selection.SetSelectedComponents(new object[] { layout }, SelectionTypes.Replace);
				}
			}
		}

		/// <summary>
		/// Specifies custom functionality of key handling
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyCode)
		{
			// Each shortcut is taken only while its action is enabled; returning true marks the
			// key as handled, and any other key, or a disabled action, falls through to the base.
			if (keyCode == (Keys.T | Keys.Control) && QueryActionEnabled(DesignerAction.FormatTextAlignTop))
			{
				ExecuteAction(DesignerAction.FormatTextAlignTop);
				return true;
			}
			if (keyCode == (Keys.M | Keys.Control) && QueryActionEnabled(DesignerAction.FormatTextAlignMiddle))
			{
				ExecuteAction(DesignerAction.FormatTextAlignMiddle);
				return true;
			}
			if (keyCode == (Keys.H | Keys.Control) && QueryActionEnabled(DesignerAction.FormatTextAlignBottom))
			{
				ExecuteAction(DesignerAction.FormatTextAlignBottom);
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyCode);
		}
	}
}
