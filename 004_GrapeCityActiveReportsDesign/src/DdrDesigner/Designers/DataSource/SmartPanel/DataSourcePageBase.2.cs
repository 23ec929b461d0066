/*
 * Base page for the data source smart panels. It holds the edited DataSource, fetches the schema
 * provider, the user message provider and the schema update service, and resolves the root report
 * from the designer host. The page is disabled while a schema update runs. When a handle exists
 * the change is queued with BeginInvoke; otherwise it is stored in _enabled and applied when the
 * handle is created. Dispose detaches these handlers only once.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using IDesignerHost = System.ComponentModel.Design.IDesignerHost;
using IUserMessageProvider = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider;
using PropertyDescriptor = System.ComponentModel.PropertyDescriptor;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal class DataSourcePageBase : DesignerActionPage
	{
		public DataSourcePageBase(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, string pageName) : base(serviceProvider, pageName)
		{
			// Set before the argument check. If a schema update event arrives before the handle
			// exists, this value is overwritten, and the HandleCreated delegate applies it later.
			_enabled = true;
			if (dataSource == null)
			{
				throw new ArgumentNullException(nameof(dataSource));
			}

			_dataSourceSchemaProvider = serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
			_dataSourceSchemaUpdateService = ServiceProvider.GetService(typeof(IDataSourceSchemaUpdateService)) as IDataSourceSchemaUpdateService;
			_dataSource = dataSource;
			// Kept in a field so that DetachSchemaUpdateEvents can remove the same delegate
			// instance.
			_handleCreatedAction = delegate
			{
				base.Enabled = _enabled;
			};
			HandleCreated += _handleCreatedAction;

			AttachSchemaUpdateEvents();
		}

		private void AttachSchemaUpdateEvents()
		{
			if (_dataSourceSchemaUpdateService == null)
			{
				return;
			}
			_dataSourceSchemaUpdateService.UpdateStarted += UpdateStartedHandler;
			_dataSourceSchemaUpdateService.UpdateStopped += UpdateStoppedHandler;
		}

		private void DetachSchemaUpdateEvents()
		{
			HandleCreated -= _handleCreatedAction;
			if (_dataSourceSchemaUpdateService == null)
			{
				return;
			}
			_dataSourceSchemaUpdateService.UpdateStarted -= UpdateStartedHandler;
			_dataSourceSchemaUpdateService.UpdateStopped -= UpdateStoppedHandler;
		}

		private void UpdateStoppedHandler(object sender, SchemaUpdateEventArgs e)
		{
			// BeginInvoke needs a created handle, so without one the state is only stored for the
			// HandleCreated delegate to apply.
			if (Disposing ||
				!IsHandleCreated)
			{
				_enabled = true;
				return;
			}

			// The call is queued rather than made directly, so SchemaUpdateStopped runs on the
			// thread that owns the handle. Derived pages can override it.
			BeginInvoke(
				new MethodInvoker(() => SchemaUpdateStopped())
				);
		}

		protected virtual void SchemaUpdateStarted()
		{
			base.Enabled = false;
		}

		private void UpdateStartedHandler(object sender, SchemaUpdateEventArgs e)
		{
			if (Disposing ||
			    !IsHandleCreated)
			{
				_enabled = false;
				return;
			}

			BeginInvoke(
				new MethodInvoker(() => SchemaUpdateStarted())
				);
		}

		protected virtual void SchemaUpdateStopped()
		{
			base.Enabled = true;
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <see langword="true" /> to release both managed and unmanaged resources;
		/// <see langword="false" /> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// The flag makes a second Dispose call skip the detach step. The cached report and
			// descriptor are dropped at the same time.
			if (!_isDisposed)
			{
				DetachSchemaUpdateEvents();
				_report = null;
				_propertyDescriptor = null;
				_isDisposed = true;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Data source
		/// </summary>
		public PageReportModel.DataSource DataSource
		{
			get
			{
				return _dataSource;
			}
		}

		/// <summary>
		/// Gets a data source clone for editing here.
		/// </summary>
		public PageReportModel.DataSource GetDataSourceClone()
		{
			// Copies the name, connect string, provider, transaction, integrated security, prompt
			// and reference into a new DataSource. Members not listed keep the new object's
			// defaults.
			var dataSourceClone = new PageReportModel.DataSource();
			dataSourceClone.Name = this.DataSource.Name;
			dataSourceClone.ConnectionProperties.ConnectString = this.DataSource.ConnectionProperties.ConnectString;
			dataSourceClone.ConnectionProperties.DataProvider = this.DataSource.ConnectionProperties.DataProvider;
			dataSourceClone.Transaction = this.DataSource.Transaction;
			dataSourceClone.ConnectionProperties.IntegratedSecurity = this.DataSource.ConnectionProperties.IntegratedSecurity;
			dataSourceClone.ConnectionProperties.Prompt = this.DataSource.ConnectionProperties.Prompt;
			dataSourceClone.DataSourceReference = this.DataSource.DataSourceReference;
			return dataSourceClone;
		}

		/// <summary>
		/// Current root report
		/// </summary>
		public Report Report
		{
			get
			{
				// A null result is not cached, so the host lookup runs again on every access until
				// a PageReport root is found.
				if (_report == null)
				{
					_report = GetReport();
				}

				return _report;
			}
		}

		/// <summary>
		/// Data sources descriptor
		/// </summary>
		public PropertyDescriptor DataSourcesDescriptor
		{
			get
			{
				if (_propertyDescriptor == null)
				{
					// Looked up from the Report type rather than an instance, and cached until
					// Dispose.
					_propertyDescriptor = TypeDescriptor.GetProperties((typeof(Report)))["DataSources"];
				}

				return _propertyDescriptor;
			}
		}

		/// <summary>
		/// Schema provider
		/// </summary>
		public SchemaProvider DataSchemaProvider => _dataSourceSchemaProvider;

		/// <summary>
		/// Gets user message provider
		/// </summary>
		public IUserMessageProvider UserMessageProvier => _userMessageProvider;

		private Report GetReport()
		{
			var host = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return null;
			}

			// Only a PageReport root yields a report; any other root component gives null.
			if (host.RootComponent is not PageReport pageReport)
			{
				return null;
			}

			return pageReport.Report;
		}

		private bool _enabled;
		private bool _isDisposed;
		private SchemaProvider _dataSourceSchemaProvider;
		private IUserMessageProvider _userMessageProvider;
		private IDataSourceSchemaUpdateService _dataSourceSchemaUpdateService;
		private PageReportModel.DataSource _dataSource;
		private EventHandler _handleCreatedAction;
		private Report _report;
		private PropertyDescriptor _propertyDescriptor;
	}
}
