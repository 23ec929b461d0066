/*
 * Hands out designer transactions and allows at most one open transaction per component, returning
 * null for a second request until the first closes. Each ManagedTransaction forwards commit and
 * cancel to an inner DesignerTransaction and then calls back into the service. The service raises
 * TransactionClosing and then TransactionClosed with the description, component and commit flag,
 * and afterwards frees the component for new transactions. Event subscriptions are swapped without
 * locks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class DesignerTransactionService
    {
        #region Nested Types

        private partial class ManagedTransaction : DesignerTransaction
        {
            /// <summary>
            /// Set when disposal finishes; after that, cancel requests neither touch the inner
            /// transaction nor raise events again.
            /// </summary>
            private bool isDisposed;

            private readonly DesignerTransactionService transactionService;

            private readonly DesignerTransaction transaction;

            private readonly IComponent _component;

            protected override void OnCommit()
            {
                // The inner commit runs before the service is notified, so Closing and Closed
                // handlers run after the inner transaction has committed; the true flag marks a
                // commit.
                this.transaction.Commit();
                this.transactionService.OnCloseTransaction(new TransactionClosedEventArgs(Description, _component, true));
            }

            protected override void OnCancel()
            {
                if (this.isDisposed)
                {
                    return;
                }

                this.transaction.Cancel();
                this.transactionService.OnCloseTransaction(new TransactionClosedEventArgs(Description, _component, false));
            }

            protected override void Dispose(bool disposing)
            {
                if (this.isDisposed)
                {
                    return;
                }

                // Cancel runs before the inner transaction is disposed, so an open transaction is
                // rolled back and reported with false. isDisposed is still false at this point, so
                // OnCancel is not skipped.
                if (disposing && this.transaction != null)
                {
                    this.Cancel();
                    ((IDisposable)this.transaction).Dispose();
                }

                this.isDisposed = true;

                base.Dispose(disposing);
            }
        }

        #endregion

        #region Fields

        private readonly IDesignerHost _host;

        /// <summary>
        /// Components with an open transaction. CreateTransaction refuses any component in this
        /// list, and OnCloseTransaction removes it again.
        /// </summary>
        private readonly List<IComponent> _componentsUnderTransactions;

        /// <summary>
        /// Backing delegates for the two events; each subscribe or unsubscribe replaces the whole
        /// delegate.
        /// </summary>
        private TransactionClosedHandler transactionClosed;

        private TransactionClosedHandler transactionClosing;

        #endregion

        #region Events

        public event TransactionClosedHandler TransactionClosed
        {
            add
            {
                var current = this.transactionClosed;

                TransactionClosedHandler objA;

                // Combines the handler with a snapshot and stores the result only if the field
                // still holds that snapshot. If another thread changed the field in between,
                // CompareExchange returns that newer delegate, objA differs from current, and the
                // loop retries with it.
                do
                {
                    objA = current;

                var num = (TransactionClosedHandler) Delegate.Combine(objA, value);

                    current = Interlocked.CompareExchange<TransactionClosedHandler>(ref this.transactionClosed, num, objA);
                }
                while (objA != current);
            }
            remove
            {
                var current = this.transactionClosed;

                TransactionClosedHandler objA;

                do
                {
                    objA = current;

                var num = (TransactionClosedHandler) Delegate.Remove(objA, value);

                    current = Interlocked.CompareExchange<TransactionClosedHandler>(ref this.transactionClosed, num, objA);
                }
                while (objA != current);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loop as TransactionClosed, on the closing delegate; this
        /// event is raised first.
        /// </summary>
        public event TransactionClosedHandler TransactionClosing
        {
            add
            {
                var current = this.transactionClosing;

                TransactionClosedHandler objA;

                do
                {
                    objA = current;

                var num = (TransactionClosedHandler) Delegate.Combine(objA, value);

                    current = Interlocked.CompareExchange<TransactionClosedHandler>(ref this.transactionClosing, num, objA);
                }
                while (objA != current);
            }
            remove
            {
                var current = this.transactionClosing;

                TransactionClosedHandler objA;

                do
                {
                    objA = current;

                var num = (TransactionClosedHandler) Delegate.Remove(objA, value);

                    current = Interlocked.CompareExchange<TransactionClosedHandler>(ref this.transactionClosing, num, objA);
                }
                while (objA != current);
            }
        }

        #endregion

        #region Constructor

        public DesignerTransactionService(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            // _host stays null if the provider offers no IDesignerHost; no error is raised for
            // that.
            _host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            _componentsUnderTransactions = new List<IComponent>();
        }

        #endregion

        #region Methods

        public DesignerTransaction CreateTransaction(string description)
        {
            return CreateTransaction(description, null);
        }

        public DesignerTransaction CreateTransaction(string description, IComponent component)
        {
            // Null is never added to the list, so transactions without a component are always
            // created. A component that is already listed gets null instead of a transaction, so
            // callers must check the result.
            if (_componentsUnderTransactions.Contains(component))
            {
                return null;
            }

            if (component != null)
            {
                _componentsUnderTransactions.Add(component);
            }

            return new ManagedTransaction(this, description, component);
        }

        public DesignerTransaction CreateTransaction()
        {
            return CreateTransaction(null);
        }

        private void OnCloseTransaction(TransactionClosedEventArgs tce)
        {
            // Each delegate is read into a local before the null check, so a concurrent
            // unsubscribe cannot clear it between check and call. The component is released only
            // after both events, so a handler that asks for a new transaction on the same
            // component gets null.
            TransactionClosedHandler aqiClosing = transactionClosing;

            aqiClosing?.Invoke(this, tce);

            TransactionClosedHandler aqiClosed = transactionClosed;

            aqiClosed?.Invoke(this, tce);

            if (_componentsUnderTransactions.Contains(tce.Component))
            {
                _componentsUnderTransactions.Remove(tce.Component);
            }
        }

        #endregion
    }
}
