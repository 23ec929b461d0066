/*
 * Wraps the base report designer with extra notifications and keyboard shortcuts. The constructor
 * registers a toolbox provider, listens for command-state changes, selects the report whenever one
 * is loaded or cleared, and reads an optional report parts folder from configuration. ZoomChanged
 * is raised from the command-state handler, which compares the current Zoom with a cached value.
 * Ctrl+T, Ctrl+M and Ctrl+H run top, middle and bottom text alignment when those actions are
 * enabled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Design
{
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	[LicenseProvider(typeof(DesignerLicense))]
        public class FlatDesigner : Designer
	{
		#region somewhere around zoom
		/// <summary>
		/// Last zoom value that was reported. It is seeded in the constructor, so the first
		/// command-state change raises ZoomChanged only if the zoom really moved.
		/// </summary>
		private float _zoom;
		#endregion somewhere around zoom

		/// <summary>
		/// fired then PropertyGrid must be shown
		/// </summary>
		public event Action PropertyGridShow;

        private const string ReportPartsDirectoryKey = "ReportPartsDirectory";

		public Action<DesignerTab> DeignerTabChanged;

		/// <summary>
		/// Raises when the zoom value is changed.
		/// </summary>
		public event EventHandler ZoomChanged;

		public FlatDesigner()
			: base(new ThemeManager())
		{
			GlobalServices.Instance.ReplaceOrAddService(typeof(ReportItemToolboxProvider2), new ReportItemToolboxProvider());
			(DesignerHost.GetService(typeof(ICommandStateNotifier)) as ICommandStateNotifier).CommandsStateChanged += new EventHandler(CommandsStatusService_CommandsStateChanged);

			LayoutChanged += (a, b) =>
			{
				if (b.Type == LayoutChangeType.ReportLoad || b.Type == LayoutChangeType.ReportClear)
				{
					SelectReport();
				}
			};
            var configurationManager = GlobalServices.Instance.EnsureConfigurationManager(null);
            // The setting is applied only when a configuration manager exists and the value is
            // non-empty. Otherwise ReportPartsDirectory keeps whatever it already had.
            if (configurationManager != null && !string.IsNullOrEmpty(configurationManager.Settings[ReportPartsDirectoryKey]))
                ReportPartsDirectory = configurationManager.Settings[ReportPartsDirectoryKey];

			_zoom = Zoom;
		}

        protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Queued with BeginInvoke, so the selection runs on the UI thread after the current
			// load message has been handled.
			BeginInvoke(new MethodInvoker(SelectReport));
		}

		private void CommandsStatusService_CommandsStateChanged(object sender, EventArgs e)
		{
			// Example: the cache holds 100 and the zoom becomes 150. The event fires once and 150
			// is cached. Later command-state changes at 150 raise nothing.
			if (_zoom != Zoom)
			{
				ZoomChanged?.Invoke(this, EventArgs.Empty);
				_zoom = Zoom;
			}
		}

		protected override void OnProperties(object sender, EventArgs e)
		{
			// Subscribers are notified before the base handler runs.
			PropertyGridShow?.Invoke();
			base.OnProperties(sender, e);
		}

		public void ExitEditMode()
		{
			((ArDesigner.IARDesignerService)this).ExitEditModeImmediately();
		}

		private void SelectReport()
		{
			// Pending window messages are pumped before the selection service is queried.
			Application.DoEvents();
			// Returns without changing anything when there is no host or the root site supplies no
			// selection service.
			if (!(DesignerHost?.RootComponent.Site.GetService(typeof(ISelectionService)) is ISelectionService selectionService))
				return;
			// The selection is replaced only when the root component is a PageReport with a
			// non-null Report. Otherwise the existing selection stays.
			var report = (DesignerHost.RootComponent as PageReport)?.Report;
			if (report != null)
				selectionService.SetSelectedComponents(new[] { report }, SelectionTypes.Replace);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyCode)
		{
			// Each shortcut is consumed only when its action is enabled. Otherwise the key falls
			// through to the base handler as usual.
			if (keyCode == (Keys.T | Keys.Control) && QueryActionEnabled(DesignerAction.FormatTextAlignTop))
			{
				ExecuteAction(DesignerAction.FormatTextAlignTop);
				return true;
			}

			if(keyCode == (Keys.M | Keys.Control) && QueryActionEnabled(DesignerAction.FormatTextAlignMiddle))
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
