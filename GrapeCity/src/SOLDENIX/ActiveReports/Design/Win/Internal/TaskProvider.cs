/*
 * Keeps a task list in step with validation of the page report. Each time the report is loaded or
 * about to be saved, it validates the report, turns every validation entry into a read-only
 * TaskItem, and asks the parent task list to refresh this provider's tasks. The constructor
 * subscribes to the notification service and registers with the parent task list, receiving the id
 * that later refreshes and unregistration use; Dispose reverses both. The task array is replaced
 * on each validation, so TaskItems enumerates the latest result.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;
	using GrapeCity.ActiveReports.PageReportModel;
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;

	internal sealed class TaskProvider : TaskProviderBase, IDisposable
	{
		private bool _isDisposed;
		private CoreNotificationService _notificationService;
		private PageReport _reportDefinition;
		private DocumentData _docData;
		private TaskItemBase[] _taskItems;
		/// <summary>
		/// Id returned by RegisterTaskProvider; it stays 0 when no parent task list was found.
		/// </summary>
		private int _id;
		private ITaskListProviderKey _parentTaskList;

		public TaskProvider(IServiceContainer serviceContainer)
		{
			if (serviceContainer == null)
			{
				throw new ArgumentNullException("serviceContainer");
			}

			this._taskItems = new TaskItemBase[0];
			this._notificationService = serviceContainer.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			System.Diagnostics.Debug.Assert(_notificationService != null);
			// Handlers are attached before the host lookup, so they stay attached even when no
			// host or task list is found; validation then does nothing because _reportDefinition
			// is null.
			this._notificationService.ReportLoaded += new EventHandler(this.LoadCompleted);
			this._notificationService.Saving += new EventHandler(this.Saving);
			IDesignerHost host = serviceContainer.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return;
			}

			this._reportDefinition = host.RootComponent as PageReport;
			this._docData = serviceContainer.GetService(typeof(DocumentData)) as DocumentData;
			System.Diagnostics.Debug.Assert(_docData != null);
			this._parentTaskList = serviceContainer.GetService(typeof(ITaskListProviderKey)) as ITaskListProviderKey;
			if (this._parentTaskList == null)
			{
				return;
			}

			this._id = this._parentTaskList.RegisterTaskProvider(this);
		}

		public IEnumerator TaskItems => this._taskItems.GetEnumerator();

		/// <summary>
		/// Indexes into this list match GetSubCategoryId, so a task's SubCategoryIndex names its
		/// severity.
		/// </summary>
		public string[] SubcategoryList => s_subCategoryList;

		public void Dispose()
		{
			// A second call returns at once, so Dispose can be called more than once.
			if (this._isDisposed)
			{
				return;
			}

			if (this._reportDefinition != null)
			{
				this._reportDefinition = null;
			}

			this._taskItems = new TaskItemBase[0];
			this._parentTaskList?.UnregisterTaskProvider(this._id);
			if (this._parentTaskList != null)
			{
				this._parentTaskList = null;
			}

			this._notificationService.ReportLoaded -= new EventHandler(this.LoadCompleted);
			this._notificationService.Saving -= new EventHandler(this.Saving);
			if (this._notificationService != null)
			{
				this._notificationService = null;
			}

			this._isDisposed = true;
		}

		/// <summary>
		/// Order matters: Error is index 0, Warning 1, Info 2 and Unknown 3.
		/// </summary>
		private static readonly string[] s_subCategoryList = new string[] { "Error", "Warning", "Info", "Unknown" };

		private void PerformContextualValidation()
		{
			if (this._reportDefinition == null)
			{
				return;
			}

			Validator validator = Validator.Create();
			validator.Validate(this._reportDefinition.Report);
			ValidationEntry[] validationEntries = validator.ValidationEntries;
			// One task per entry, in validator order; a report with no entries yields an empty
			// array.
			this._taskItems = new TaskItemBase[validationEntries.Length];
			int num = 0;
			foreach (ValidationEntry validationEntry in validationEntries)
			{
				TaskItem taskItem = new TaskItem(validationEntry.Owner);
				taskItem.CanDelete = false;
				// The report name is only a fallback; it is replaced by the document path whenever
				// DocumentData is available.
				taskItem.Document = this._reportDefinition.Report.Name;
				taskItem.IsChecked = false;
				taskItem.IsReadOnly = true;
				taskItem.Category = TaskCategory.BuildCompile;
				taskItem.Text = validationEntry.Message;
				taskItem.SubCategoryIndex = this.GetSubCategoryId(validationEntry.Severity);
				if (this._docData != null)
				{
					taskItem.Document = this._docData.Path;
				}

				this._taskItems.SetValue(taskItem, num);
				num++;
			}
		}

		private int GetSubCategoryId(Severity severity)
		{
			if (severity == Severity.Error)
			{
				return 0;
			}

			if (severity == Severity.Warning)
			{
				return 1;
			}

			if (severity == Severity.Info)
			{
				return 2;
			}

			// Any severity other than Error, Warning or Info maps to 3, the Unknown subcategory.
			return 3;
		}

		private void LoadCompleted(object sender, EventArgs e)
		{
			// Loading and saving run the same steps: revalidate, then refresh this provider's
			// tasks in the parent list when one is registered.
			this.PerformContextualValidation();
			this._parentTaskList?.RefreshTasks(this._id);
		}

		private void Saving(object sender, EventArgs e)
		{
			this.PerformContextualValidation();
			this._parentTaskList?.RefreshTasks(this._id);
		}
	}
}
