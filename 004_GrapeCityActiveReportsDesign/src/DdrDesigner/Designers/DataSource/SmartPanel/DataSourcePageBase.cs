/*
 * Serves as the shared base for data source smart panel pages. It holds the edited data source,
 * looks up a schema provider, a user message provider and a schema update service from the service
 * provider, and finds the owning report only when it is first read. While the schema update
 * service reports an update, the page is disabled. Start and stop notifications are moved to the
 * UI thread with BeginInvoke when a window handle exists. Otherwise they are stored in a flag that
 * a HandleCreated handler applies once the handle appears. Dispose detaches these handlers once,
 * so later updates no longer reach the page.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Forms;
using drawing = System.Drawing;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using CoreResources = GrapeCity.ActiveReports.Design.Resources;
using AR=GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// DataSource smart panel design uses this class as the base class.
	/// </summary>
	internal class DataSourcePageBase : AR.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPage
	{
		/// <summary>
		/// The data source being edited; set once in the constructor, which rejects null, so it is
		/// never null.
		/// </summary>
		private readonly AR.PageReportModel.DataSource _dataSource;
		/// <summary>
		/// Cached root report; filled on the first read of Report and cleared on dispose.
		/// </summary>
		private PageReportModel.Report _report;
		private PropertyDescriptor _propertyDescriptor;
		private readonly SchemaProvider _dataSourceSchemaProvider;
		private readonly AR.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider _userMessageProvider;
		private readonly DataSourceSchemaUpdateService _dataSourceSchemaUpdateService;
		private bool _isDisposed;
		/// <summary>
		/// Kept in a field so the same delegate instance can be removed from HandleCreated when the
		/// events are detached.
		/// </summary>
		private EventHandler _handleCreatedAction;
		/// <summary>
		/// Enabled state recorded while no handle exists; it starts true, so a page created outside
		/// an update comes up enabled.
		/// </summary>
		private bool _enabled = true;

		public DataSourcePageBase(IServiceProvider serviceProvider,
			PageReportModel.DataSource dataSource,
			string panelName)
			: base(serviceProvider, panelName)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException("dataSource");
			}
			// Each service is looked up with an as-cast, so any of them may be null when the host
			// does not provide it, and users of DataSchemaProvider and UserMessageProvier must
			// allow for that.
			_dataSourceSchemaProvider = serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
			_userMessageProvider = ServiceProvider.GetService(typeof(AR.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider)) as AR.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider;
			_dataSourceSchemaUpdateService = ServiceProvider.GetService(typeof(DataSourceSchemaUpdateService)) as DataSourceSchemaUpdateService;
			_dataSource = dataSource;
			// Applies the recorded state when the handle is created; for example, an update that
			// started before the page was shown leaves _enabled false, so the page appears
			// disabled.
			this._handleCreatedAction = (a, b) =>
			{
				base.Enabled = this._enabled;
			};
			this.HandleCreated+= _handleCreatedAction;
			this.AttachSchemaUpdateEvents();
		}

		private void AttachSchemaUpdateEvents()
		{
			// Without the service no notifications arrive, and the page keeps whatever enabled
			// state it has.
			if (_dataSourceSchemaUpdateService == null)
				return;

			_dataSourceSchemaUpdateService.UpdateStarted += this.UpdateStartedHandler;
			_dataSourceSchemaUpdateService.UpdateStopped += this.UpdateStoppedHandler;
		}

		private void DetachSchemaUpdateEvents()
		{
			this.HandleCreated -= this._handleCreatedAction;
			if (_dataSourceSchemaUpdateService == null)
				return;

			_dataSourceSchemaUpdateService.UpdateStarted -= this.UpdateStartedHandler;
			_dataSourceSchemaUpdateService.UpdateStopped -= this.UpdateStoppedHandler;
		}

		private void UpdateStoppedHandler(object sender, DataSourceDataSetPair args)
		{
			// BeginInvoke queues the virtual hook on the UI thread but needs a window handle, so
			// before a handle exists only the flag is set.
			if (!this.Disposing&& this.IsHandleCreated)
			{
				this.BeginInvoke((MethodInvoker)(() =>SchemaUpdateStopped()));
				return;
			}
			this._enabled = true;
		}

		protected virtual void SchemaUpdateStarted()
		{
			base.Enabled = false;
		}

		private void UpdateStartedHandler(object sender, DataSourceDataSetPair args)
		{
			if (!this.Disposing&& this.IsHandleCreated)
			{
				this.BeginInvoke((MethodInvoker)(() =>SchemaUpdateStarted()));
				return;
			}
			this._enabled = false;
		}

		protected virtual void SchemaUpdateStopped()
		{
			base.Enabled = true;
		}

		protected override void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls unsubscribe only once, while base.Dispose
			// still runs every time.
			if (!_isDisposed)
			{
				this.DetachSchemaUpdateEvents();
				_report = null;
				_propertyDescriptor = null;
				_isDisposed = true;
			}
			base.Dispose(disposing);
		}

		public PageReportModel.DataSource DataSource
		{
			get { return _dataSource; }
		}

		/// <summary>
		/// Copies the name, four connection properties, Transaction and DataSourceReference; the
		/// nested initializer fills the ConnectionProperties object the new instance already holds
		/// instead of assigning another one.
		/// </summary>
		public PageReportModel.DataSource GetDataSourceClone() { 
			return new PageReportModel.DataSource { Name = this.DataSource.Name, ConnectionProperties= {
				ConnectString = this.DataSource.ConnectionProperties.ConnectString,
				DataProvider = this.DataSource.ConnectionProperties.DataProvider,
				IntegratedSecurity = this.DataSource.ConnectionProperties.IntegratedSecurity,
				Prompt = this.DataSource.ConnectionProperties.Prompt},
				Transaction = this.DataSource.Transaction,
				DataSourceReference = this.DataSource.DataSourceReference
			};
		}

		public PageReportModel.Report Report
		{
			get
			{
				// A null result is not kept, so if GetReport returns null the lookup runs again on
				// the next read.
				if (_report == null)
				{
					_report = GetReport();
				}
				return _report;
			}
		}

		public PropertyDescriptor DataSourcesDescriptor
		{
			get
			{
				if (_propertyDescriptor == null)
				{
					// Resolved from the Report type rather than an instance, so it does not depend
					// on Report being available.
					_propertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.Report))["DataSources"];
					Debug.Assert(_propertyDescriptor != null, "Reports Data Sources descriptor is null");
				}
				return _propertyDescriptor;
			}
		}

		public SchemaProvider DataSchemaProvider
		{
			get { return _dataSourceSchemaProvider; }
		}

		public AR.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider UserMessageProvier
		{
			get { return _userMessageProvider; }
		}

		/// <summary>
		/// Returns null when there is no designer host or when its root component is not a
		/// PageReport.
		/// </summary>
		private PageReportModel.Report GetReport()
		{
			var service = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (service == null)
				return null;

			var report = service.RootComponent as PageReport;
			if (report == null)
				return null;

			return report.Report;
		}
	}
}
