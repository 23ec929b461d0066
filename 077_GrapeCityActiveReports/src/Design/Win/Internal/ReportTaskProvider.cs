/*
 * Keeps the designer's task list in step with report validation results. The constructor
 * subscribes to report-loaded and saving notifications and registers the provider with the task
 * list service. Each of those events reruns the validator over the root PageReport, rebuilds the
 * task array and asks the task list to refresh this provider's entries. Dispose unregisters and
 * unsubscribes, and takes effect only once.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportTaskProvider : ITaskProvider, IDisposable
	{
		public ReportTaskProvider(IServiceContainer serviceContainer)
		{
			if (serviceContainer == null)
				throw new ArgumentNullException("serviceContainer");

			_taskItems = new ITaskItem[0];

			_notificationService = serviceContainer.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
            _ = _notificationService;


			_notificationService.ReportLoaded += LoadCompleted;
			_notificationService.Saving += Saving;

			IDesignerHost dh = serviceContainer.GetService(typeof(IDesignerHost)) as IDesignerHost;
			// Without a designer host there is no report to validate, so registration with the
			// task list is skipped; the event handlers are already attached and will find no
			// report.
			if (dh == null)
				return;
			_reportDefinition = dh.RootComponent as PageReport;

			_docData = serviceContainer.GetService(typeof(ITextDocument)) as ITextDocument;
			_ = _docData;

            _parentTaskList = serviceContainer.GetService(typeof(ITaskListService)) as ITaskListService;
			if (_parentTaskList == null)
				return;
			// The returned id identifies this provider in later RefreshTasks and
			// UnregisterTaskProvider calls.
			_id = _parentTaskList.RegisterTaskProvider(this);
		}

		public IEnumerator TaskItems
		{
			get
			{
				return _taskItems.GetEnumerator();
			}
		}

		public string[] SubcategoryList
		{
			get
			{
				return _subCategoryList;
			}
		}

		public void Dispose()
		{
			// Repeated calls return here, so unregistering and unsubscribing happen once.
			if (_isDisposed)
				return;

            if (_reportDefinition != null)
            {
                _reportDefinition = null;
            }

            _taskItems = new ITaskItem[0];

			if (_parentTaskList != null)
			{
				_parentTaskList.UnregisterTaskProvider(_id);
				_parentTaskList = null;
			}

			_notificationService.ReportLoaded -= LoadCompleted;
			_notificationService.Saving -= Saving;
			if (_notificationService != null)	_notificationService = null;

			_isDisposed = true;
		}

        void PerformContextualValidation()
        {
            if (_reportDefinition == null)
            {
                return;
            }

            var validator = Validator.Create();
            validator.Validate(_reportDefinition.Report);
            ValidationEntry[] validationEntry = validator.ValidationEntries;

            // The array is replaced rather than appended to, so each run shows only the latest
            // validation results, one task per entry in order.
            _taskItems = new ITaskItem[validationEntry.Length];

            int count = 0;
            foreach (var item in validationEntry)
            {
                TaskItem task = new TaskItem (item.Owner);
                task.CanDelete = false;
                // The report name is a fallback document label; a text document's path, when
                // available, overwrites it below.
                task.Document = _reportDefinition.Report.Name;
                task.IsChecked = false;
                task.IsReadOnly = true;
                task.Category = GrapeCity.ActiveReports.Design.DdrDesigner.TaskList.TaskCategory.BuildCompile;
                task.Text = item.Message;
                task.SubCategoryIndex = GetSubCategoryId(item.Severity);
                
                if (_docData != null)
                    task.Document = _docData.Path;
                _taskItems.SetValue(task, count);
                count++;
            }
        }

        /// <summary>
        /// Maps severity to an index into _subCategoryList, checked in order: Error gives 0
        /// ("Error"), Warning 1 ("Warning"), the enum's default value 2 ("Info"), anything else 3
        /// ("Unknown").
        /// </summary>
        int GetSubCategoryId(Severity severity)
        {
            if (severity == Severity.Error)
                return 0;
            if (severity == Severity.Warning)
                return 1;
            if (severity == default(Severity))
                return 2;

            return 3;
        }

		void LoadCompleted(object sender, EventArgs e)
		{
            PerformContextualValidation();

            _parentTaskList?.RefreshTasks(_id);
		}

		void Saving(object sender, EventArgs e)
		{
            PerformContextualValidation();

            _parentTaskList?.RefreshTasks(_id);
        }

        static readonly string[] _subCategoryList = { "Error", "Warning", "Info", "Unknown" };
		PageReport _reportDefinition;
		bool _isDisposed;
		CoreNotificationService _notificationService;
		ITaskItem[]  _taskItems;
		int _id;
		ITaskListService _parentTaskList;
        ITextDocument _docData;
	}
}
