/*
 * Feeds report validation results into the designer's task list. The constructor takes the
 * notification service, root PageReport, document data and task list service from the container,
 * then registers itself and keeps the returned id. Each ReportLoaded or Saving event reruns the
 * validator over the report, rebuilds the TaskItem array that TaskItems enumerates, and asks the
 * task list to refresh under that id. Dispose unregisters that id, unhooks both events and empties
 * the items; a second call returns at once.
 */
using System;
using System.Collections.Generic;

using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PageReportTaskProvider : TaskProviderBase, IDisposable
	{
		private bool _isDisposed;
		/// <summary>
		/// The order matters because GetSubCategoryId returns indexes into this list, from 0 for
		/// Error to 3 for Unknown.
		/// </summary>
		private static readonly string[] _subCategoryList = new string[] { "Error", "Warning", "Info", "Unknown" };
		//services
		private ITaskListProviderService _parentTaskList;
		private CoreNotificationService _notificationService;
		private PageReport _reportDefinition;
		private ReportDocData _docData;
		private TaskListItem[] _taskItems;
		/// <summary>
		/// Id returned by RegisterTaskProvider and used for refresh and unregister calls; it stays
		/// 0 when no task list service is found.
		/// </summary>
		int _id;

		public PageReportTaskProvider(IServiceContainer serviceContainer)
		{
			if (serviceContainer == null)
				throw new ArgumentNullException("serviceContainer");

			_taskItems = new  TaskListItem[] { };

			_notificationService = serviceContainer.GetService(typeof(CoreNotificationService)) as CoreNotificationService;

			// The events are hooked before the host check, so a provider without a designer host
			// still receives them. Validation then returns early because the report is null.
			_notificationService.ReportLoaded += LoadCompleted;
			_notificationService.Saving += Saving;

			IDesignerHost host = serviceContainer.GetService(typeof(IDesignerHost)) as IDesignerHost;

			if (host == null)
				return;

			_reportDefinition = host.RootComponent as PageReport;

			_docData = serviceContainer.GetService(typeof(ReportDocData)) as ReportDocData;

			_parentTaskList = serviceContainer.GetService(typeof(ITaskListProviderService)) as ITaskListProviderService;

			if(_parentTaskList==null)
				return;

			_id = _parentTaskList.RegisterTaskProvider(this);
		}

		public IEnumerator TaskItems
		{
			get { return _taskItems.GetEnumerator(); }
		}

		public string[] SubcategoryList
		{
			get { return _subCategoryList; }
		}

		public void Dispose()
		{
			if (_isDisposed)
				return;

			if (_reportDefinition != null)
				_reportDefinition = null;

			// An empty array rather than null keeps TaskItems enumerable after disposal.
			_taskItems = new TaskListItem[] { };

			if (_parentTaskList != null)
				_parentTaskList.UnregisterTaskProvider(_id);

			if (_parentTaskList != null)
				_parentTaskList = null;
			
			_notificationService.ReportLoaded -= LoadCompleted;
			_notificationService.Saving -= Saving;

			if (_notificationService != null)
				_notificationService = null;

			_isDisposed = true;
		}

		private void PerformContextualValidation()
		{
			if (_reportDefinition == null)
				return;

			var validator = Validator.Create();
			validator.Validate(_reportDefinition.Report);
			var validationEntries = validator.ValidationEntries;

			// The array is replaced rather than updated, so items from the previous run are
			// dropped, and an empty result clears the list.
			_taskItems = new TaskListItem[validationEntries.Length];
			int i = 0;

			foreach (ValidationEntry entry in validationEntries)
			{
				var taskItem = new TaskItem(entry.Owner);
				taskItem.CanDelete = false;
				// The report name is only a fallback label; when document data is available, its
				// path overwrites it a few lines below.
				taskItem.Document = _reportDefinition.Report.Name;
				taskItem.IsChecked = false;
				taskItem.IsReadOnly = true;
				taskItem.Category = TaskCategory.BuildCompile;
				taskItem.Text = entry.Message;
				taskItem.SubCategoryIndex = GetSubCategoryId(entry.Severity);

				if (_docData != null)
					taskItem.Document = _docData.Path;

				_taskItems.SetValue(taskItem, i);
				i++;
			}
		}

		private int GetSubCategoryId(Severity severity)
		{
			if (severity == Severity.Error)
				return 0;
			if (severity == Severity.Warning)
				return 1;
			if (severity == Severity.Info)
				return 2;
			// Any other severity maps to index 3, Unknown.
			return 3;
		}

		private void LoadCompleted(object sender, EventArgs e)
		{
			PerformContextualValidation();
			// A refresh is requested only when a task list service was found at construction.
			_parentTaskList?.RefreshTasks(_id);
		}

		private void Saving(object sender, EventArgs e)
		{
			PerformContextualValidation();
			_parentTaskList?.RefreshTasks(_id);
		}
	}
}
