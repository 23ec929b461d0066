/*
 * Runs an action inside a designer transaction, so the changes it makes are committed or cancelled
 * as one unit.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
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
                designerHost = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            }
            if (designerHost != null)
            {
                // No transaction is opened while the undo service is replaying changes. Without a
                // designer host, the action runs with no transaction at all.
                if (!(designerHost.GetService(typeof(UndoService)) is UndoService undoService) || !undoService.UndoInProgress)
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
                // Setting the reference to null after Cancel stops the finally block from
                // committing the same transaction.
                if (designerTransaction != null)
                {
                    designerTransaction.Cancel();
                    designerTransaction = null;
                }
                // A checkout cancelled by the user is swallowed after the rollback, while other
                // checkout failures are rethrown.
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
                // Reached on success or after a swallowed cancelled checkout. A transaction
                // cancelled above is already null here.
                if (designerTransaction != null)
                {
                    designerTransaction.Commit();
                }
            }
        }
    }
}
