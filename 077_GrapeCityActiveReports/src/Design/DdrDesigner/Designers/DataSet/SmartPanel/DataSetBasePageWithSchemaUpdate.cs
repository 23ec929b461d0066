/*
 * Lets data-set pages react while the data source schema is being refreshed. If an IUpdateNotifier
 * service exists, the constructor subscribes to its started and stopped events. Dispose
 * unsubscribes them, so the notifier stops calling a disposed page. Each event is marshalled to
 * the UI thread with BeginInvoke, where it runs a virtual hook that subclasses override; the base
 * hooks do nothing.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	internal class DataSetBasePageWithSchemaUpdate : DataSetBasePage
	{
		private readonly IUpdateNotifier _dataSourceSchemaUpdateService;

		protected DataSetBasePageWithSchemaUpdate(IServiceProvider serviceProvider, IDataSet dataSet, string pageName)
			: base(serviceProvider, dataSet, pageName)
		{
			// The service is optional. Without it no events are attached and the hooks never run.
			_dataSourceSchemaUpdateService = serviceProvider.GetService(typeof(IUpdateNotifier)) as IUpdateNotifier;
			if (_dataSourceSchemaUpdateService == null)
				return;
			AttachSchemaUpdateEvents();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				DetachSchemaUpdateEvents();
			base.Dispose(disposing);
		}

		protected virtual void OnUpdateStarted()
		{
			// nothing
		}

		protected virtual void OnUpdateStopped()
		{
			// nothing
		}

		private void AttachSchemaUpdateEvents()
		{
			if (_dataSourceSchemaUpdateService == null)
				return;
			_dataSourceSchemaUpdateService.UpdateStarted += UpdateStarted;
			_dataSourceSchemaUpdateService.UpdateStopped += UpdateStopped;
		}

		private void UpdateStopped(object sender, DataSetUpdateEventArgs e)
		{
			// BeginInvoke needs a window handle, so a notification that arrives before the handle
			// exists or during disposal is dropped rather than queued.
			if (!Disposing)
			{
				if (IsHandleCreated)
					BeginInvoke(new MethodInvoker(() => OnUpdateStopped()));
			}
		}

		private void UpdateStarted(object sender, DataSetUpdateEventArgs e)
		{
			if (!Disposing)
			{
				if (IsHandleCreated)
					BeginInvoke(new MethodInvoker(() => OnUpdateStarted()));
			}
		}

		private void DetachSchemaUpdateEvents()
		{
			if (_dataSourceSchemaUpdateService == null)
				return;
			_dataSourceSchemaUpdateService.UpdateStarted -= UpdateStarted;
			_dataSourceSchemaUpdateService.UpdateStopped -= UpdateStopped;
		}
	}
}
