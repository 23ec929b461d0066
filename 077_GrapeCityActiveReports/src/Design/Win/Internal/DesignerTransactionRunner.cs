/*
 * DesignerTransactionRunner runs an action inside a designer transaction that is committed on
 * success and cancelled on failure. No transaction is opened while UndoService reports an undo in
 * progress, and then the action runs bare.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal static class DesignerTransactionRunner
{
	public static void Invoke(IServiceProvider serviceProvider, Action execAction)
	{
		IDesignerHost designerHost = null;
		DesignerTransaction designerTransaction = null;
		if (serviceProvider != null)
		{
			designerHost = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
		}
		if (designerHost != null)
		{
			UndoService undoService = designerHost.GetService(typeof(UndoService)) as UndoService;
			if (undoService == null || !undoService.UndoInProgress)
			{
				designerTransaction = designerHost.CreateTransaction();
			}
		}
		try
		{
			execAction();
		}
		catch (CheckoutException ex)
		{
			if (designerTransaction != null)
			{
				designerTransaction.Cancel();
				designerTransaction = null;
			}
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
			// Runs only when no catch cleared the transaction, so a cancelled transaction is never
			// committed.
			designerTransaction?.Commit();
		}
	}
}
