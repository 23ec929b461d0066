/*
 * Runs an action inside a designer transaction so its changes are grouped together. The action
 * runs without a transaction when no designer host is found, or when the UndoService reports
 * UndoInProgress. On success the transaction is committed. Any exception cancels it and is
 * rethrown, except CheckoutException.Canceled, which is swallowed after the cancel.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DesignerTransactionRunner
	{
		public static void Invoke(IServiceProvider serviceProvider, Action action)
		{
			IDesignerHost designerHost = null;
			DesignerTransaction designerTransaction = null;
			if (serviceProvider != null)
			{
				designerHost = (serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
			}
			if (designerHost != null)
			{
				UndoService undoService = designerHost.GetService(typeof(UndoService)) as UndoService;
				// No new transaction is opened while UndoInProgress is set, so changes replayed by
				// undo are not recorded again.
				if (undoService == null || !undoService.UndoInProgress)
				{
					designerTransaction = designerHost.CreateTransaction();
				}
			}
			try
			{
				action();
			}
			catch (CheckoutException ex)
			{
				if (designerTransaction != null)
				{
					designerTransaction.Cancel();
					// Clearing the reference keeps the finally block from committing a transaction
					// that was cancelled.
					designerTransaction = null;
				}
				// A cancelled checkout ends the action quietly; any other checkout failure
				// propagates.
				if (ex != CheckoutException.Canceled)
				{
					throw;
				}
			}
			catch (Exception)
			{
				if (designerTransaction != null)
				{
					designerTransaction.Cancel();
					designerTransaction = null;
				}
				throw;
			}
			finally
			{
				if (designerTransaction != null)
				{
					designerTransaction.Commit();
				}
			}
		}
	}
}
