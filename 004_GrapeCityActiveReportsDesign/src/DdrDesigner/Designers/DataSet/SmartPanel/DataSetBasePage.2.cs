using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	/// <summary>
	/// Base dataset smart panel page.
	/// </summary>
	internal partial class DataSetBasePage : DesignerActionPage
	{
		/// <summary>
		/// Creates DataSetBasePage.
		/// </summary>
		/// <param name="serviceProvider">IServiceProvider.</param>
		/// <param name="dataSet">Report data set.</param>
		/// <param name="entityName"> Smart panel entity name</param>
		protected DataSetBasePage(IServiceProvider serviceProvider, IDataSet dataSet, string entityName = null) : base(serviceProvider, entityName)
		{
			// A null data set fails here, before any designer lookup or layout setup runs.
			_dataSet = dataSet ?? throw new ArgumentNullException(nameof(dataSet));
			// Construction fails outright when no dataset designer can be obtained, so Designer is
			// never null on a built page.
			_designer = DataSetWizard.EnsureDataSetDesigner(serviceProvider, dataSet) ?? throw new InvalidOperationException("Can't get IDesigner for data set smart panel");

			// May be null when the service provider does not offer this service; derived pages
			// must check UserMessageProvider before use.
			_userMessageProvider = serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

			// The layout manager stacks the page's child controls vertically; adding it to
			// ComponentsToDispose ties its lifetime to the page.
			var layout = new StackLayoutManager(this, serviceProvider)
			{
				Direction = StackLayoutDirection.Vertical
			};

			ComponentsToDispose.Add(layout);
		}

		/// <summary>
		/// Gets reference to the fields list page.
		/// </summary>
		protected DatasetFieldsListPage FieldsPage => GetPage<DatasetFieldsListPage>();

		/// <summary>
		/// Gets reference to the data set parameters page.
		/// </summary>
		protected DataSetParametersPage ParametersPage => GetPage<DataSetParametersPage>();

		/// <summary>
		/// Finds a sibling page by its type.
		/// </summary>
		/// <typeparam name="T">Page type.</typeparam>
		private T GetPage<T>() where T : DataSetBasePage => Step.Group.Steps.Cast<WizardStep>().Select(a => a.Page).FirstOrDefault(a => a is T) as T;

		/// <summary>
		/// Gets designer.
		/// </summary>
		protected DataSetDesigner Designer => _designer;

		/// <summary>
		/// Gets data set.
		/// </summary>
		protected IDataSet DataSet => _dataSet;

		/// <summary>
		/// Gets user message provider.
		/// </summary>
		protected IUserMessageProvider UserMessageProvider => _userMessageProvider;
	}

	/// <summary>
	/// Base dataset smart panel page that reloads data on update to data source schema.
	/// </summary>
	internal partial class DataSetBasePageWithSchemaUpdate : DataSetBasePage
	{
		/// <summary>
		/// Creates a DataSetBasePageWithSchemaUpdate instance.
		/// </summary>
		/// <param name="serviceProvider">IServiceProvider.</param>
		/// <param name="dataSet">Report dataset.</param>
		/// <param name="entityName"> Smart panel entity name</param>
		protected DataSetBasePageWithSchemaUpdate(IServiceProvider serviceProvider, IDataSet dataSet, string entityName = null) : base(serviceProvider, dataSet, entityName)
		{
			_dataSourceSchemaUpdateService = serviceProvider.GetService(typeof(IDataSourceSchemaUpdateService)) as IDataSourceSchemaUpdateService;

			// Without the service the page simply never receives OnUpdateStarted or
			// OnUpdateStopped notifications.
			if (_dataSourceSchemaUpdateService == null)
			{
				return;
			}

			AttachSchemaUpdateEvents();
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Handlers are removed only on explicit disposal so the service does not keep a
			// reference to a disposed page and call into it.
			if (disposing)
			{
				DetachSchemaUpdateEvents();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Occurs when data source schema update started.
		/// </summary>
		protected virtual void OnUpdateStarted() { }

		/// <summary>
		/// Occurs when data source schema update stopped.
		/// </summary>
		protected virtual void OnUpdateStopped() { }

		/// <summary>
		/// Attaches event handlers to IDataSourceSchemaUpdateService events.
		/// </summary>
		private void AttachSchemaUpdateEvents()
		{
			if (_dataSourceSchemaUpdateService == null)
			{
				return;
			}

			_dataSourceSchemaUpdateService.UpdateStarted += UpdateStarted;
			_dataSourceSchemaUpdateService.UpdateStopped += UpdateStopped;
		}

		private void UpdateStopped(object sender, SchemaUpdateEventArgs e)
		{
			// BeginInvoke throws when no window handle exists, so events arriving before the
			// handle is created or during disposal are dropped rather than queued.
			if (Disposing || !IsHandleCreated)
			{
				return;
			}

			// The service may raise this event on another thread; BeginInvoke moves the override
			// call onto the UI thread without blocking the sender.
			BeginInvoke(new MethodInvoker(() => OnUpdateStopped()));
		}

		private void UpdateStarted(object sender, SchemaUpdateEventArgs e)
		{
			if (Disposing || !IsHandleCreated)
			{
				return;
			}

			BeginInvoke(new MethodInvoker(() => OnUpdateStarted()));
		}

		/// <summary>
		/// Detaches event handlers from IDataSourceSchemaUpdateService events.
		/// </summary>
		private void DetachSchemaUpdateEvents()
		{
			if (_dataSourceSchemaUpdateService == null)
			{
				return;
			}

			_dataSourceSchemaUpdateService.UpdateStarted -= UpdateStarted;
			_dataSourceSchemaUpdateService.UpdateStopped -= UpdateStopped;
		}
	}
}
