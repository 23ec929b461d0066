/*
 * Wraps the designer host's transactions so that each commit or cancel raises TransactionClosing
 * and then TransactionClosed, carrying the description, the component and whether it committed. A
 * component can be tied to at most one open wrapped transaction. CreateTransaction refuses a
 * component that is already listed, and the close path removes it from the list. The host is
 * resolved once in the constructor, and each WrappedTransaction reaches it through the outer
 * instance to open the underlying host transaction.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;

#endregion

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Manages transactions for the designer and provides event notifications for when they close.
	/// </summary>
	internal sealed class DesignerTransactionService
	{
		#region Private fields
		
		private readonly IDesignerHost _host;
		/// <summary>
		/// Components that currently have an open wrapped transaction. An entry is added on create
		/// and removed when that transaction commits or cancels.
		/// </summary>
		private readonly List<IComponent> _componentsUnderTransactions;
		#endregion

		#region Constructors

		public DesignerTransactionService(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");

			// Looked up once; every transaction this service creates is opened on this host.
			_host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			_componentsUnderTransactions = new List<IComponent>();
		}

		public DesignerTransaction CreateTransaction(string description)
		{
			return CreateTransaction(description, null);
		}

		public DesignerTransaction CreateTransaction(string description, IComponent component)
		{
            // Returns null instead of a transaction when the component already has one open, so
            // callers must check for null. A null component never matches because nulls are never
            // added, so transactions without a component are never refused.
            if (_componentsUnderTransactions.Contains(component))
                return null;
            if (component != null)
                _componentsUnderTransactions.Add(component);
			return new WrappedTransaction(this, description, component);
		}

        public DesignerTransaction CreateTransaction()
        {
            return CreateTransaction(null, null);
        }
		#endregion

		#region Events

		/// <summary>
		/// Both events are raised from OnCloseTransaction with the same args object, Closing first.
		/// </summary>
		public event CoreTransactionClosedEventHandler TransactionClosing;
		public event CoreTransactionClosedEventHandler TransactionClosed;

		#endregion

		#region Private methods

		/// <summary>
		/// The component is released only after both events run. Inside either handler the
		/// component still counts as busy, so a CreateTransaction for it from there returns null.
		/// </summary>
		private void OnCloseTransaction(TransactionCloseEventArgs args)
		{
			CoreTransactionClosedEventHandler transactionClosingHandler = this.TransactionClosing;
			if (transactionClosingHandler != null)
				transactionClosingHandler(this, args);
			CoreTransactionClosedEventHandler transactionClosedHandler = this.TransactionClosed;
			if (transactionClosedHandler != null)
				transactionClosedHandler(this, args);
			if (_componentsUnderTransactions.Contains(args.Component))
				_componentsUnderTransactions.Remove(args.Component);
		}
		#endregion

		#region Transaction class
		/// <summary>
		/// Forwards commit and cancel to a host transaction opened with the same description, then
		/// reports the close through the outer service.
		/// </summary>
		private class WrappedTransaction : DesignerTransaction
		{
			private bool isDisposed;
			private readonly DesignerTransactionService transactionService;
			private readonly DesignerTransaction transaction;
		    private readonly IComponent _component;
		    public WrappedTransaction(DesignerTransactionService transactionService, string description, IComponent component)
		    {
		        this.transactionService = transactionService;
		        _component = component;
                this.transaction = this.transactionService._host.CreateTransaction(description);
            }

		    protected override void OnCommit()
		    {
		        // The host transaction is committed before the notification, so handlers run after
		        // the host commit.
		        this.transaction.Commit();
		        this.transactionService.OnCloseTransaction(new TransactionCloseEventArgs(this.Description, this._component, true));
		    }

		    protected override void OnCancel()
			{
				// Cancel after disposal is ignored; Dispose cancels an open transaction first, so
				// its close notification is raised once and the component is released.
				if (isDisposed)
					return;
				this.transaction.Cancel();
                this.transactionService.OnCloseTransaction(new TransactionCloseEventArgs(this.Description, this._component, false));
			}

			protected override void Dispose(bool disposing)
			{
				if (isDisposed)
					return;
				if (disposing)
					if (this.transaction != null)
					{
						// Cancel runs before isDisposed is set, so an open transaction still
						// reaches OnCancel and raises its close notification. Once the flag is
						// set, any later OnCancel call returns early.
						Cancel();
						((IDisposable)this.transaction).Dispose();
					}
				isDisposed = true;
				base.Dispose(disposing);
			}
		}
		#endregion
	}

	/// <summary>
	/// Provides data for the TransactionClosing and TransactionClosed events.
	/// </summary>
	internal sealed class TransactionCloseEventArgs : DesignerTransactionCloseEventArgs
	{
		private readonly string transactionDescription;
		private readonly IComponent _component;

		/// <summary>
		/// The base args always report lastTransaction as false, whatever the host's nesting.
		/// </summary>
		public TransactionCloseEventArgs(string transactionDescription, IComponent component, bool commit) : base(commit, false)
		{
			this.transactionDescription = transactionDescription;
			_component = component;
		}

		public string TransactionDesctiption
		{
			get { return this.transactionDescription; }
		}

		public IComponent Component
		{
			get { return _component; }
		}
	}

	/// <summary>
	/// Provides the description of a transaction.
	/// </summary>
    internal sealed class TransactionDescriptionArgs : EventArgs
	{
		private readonly string transactionDescription;

		public TransactionDescriptionArgs(string transactionDescription)
		{
			this.transactionDescription = transactionDescription;
		}

		public string TransactionDesctiption
		{
			get { return this.transactionDescription; }
		}
	}
}
