using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
	/// <summary>
	/// Provides support for undoing or redoing actions. It's a backend service and it doesn't have a UI of it's own.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class UndoService : IDisposable
	{
		/// <summary>
		/// Enables or disables the service. 
		/// </summary>
		private bool enabled;
		private int _undoInProgress;

		/// <summary>
		/// This event is raised when an undo operation Begins
		/// </summary>
		private EventHandler? undoingHandler;

		/// <summary>
		/// This event is raised when an undo operation is complete
		/// </summary>
		private EventHandler? undoneHandler;

		/// <summary>
		/// This event is raised when the undo list changes
		/// </summary>
		private EventHandler? undoChangedHandler;

		private bool isDisposed = false;
		private IServiceProvider _serviceProvider;
		private IDesignerHost host;
		private CoreTransactionService _coreTransactionService;
		private CoreNotificationService notificationService;

		/// <summary>
		/// The magic value that defines the root component.
		/// </summary>
		private const string rootComponentName = ".report";

		/// <summary>
		/// The magic value that defines the body component.
		/// </summary>
		private const string bodyName = ".report.body";

		/// <summary>
		/// The magic value that defines the Header component.
		/// </summary>
		private const string headerName = ".report.header";

		/// <summary>
		/// The magic value that defines the footer component.
		/// </summary>
		private const string footerName = ".report.footer";

		/// <summary>
		/// The undo unit responsible for recording any actions that generate undo units.
		/// </summary>
		private TransactedActions currentTransactedActions;

		/// <summary>
		/// Stores the UndoTransaction instances.
		/// </summary>
		private readonly Stack transactedActionsStack;

		/// <summary>
		/// The list of undo units and the current position in it.
		/// Units from the current position onward can be undone; units before it can be redone.
		/// Index [0] is the most recent action.  Every time a new action is logged, all items in the redo part are discarded.
		/// </summary>
		private UndoStack undoStack;

		/// <summary>
		/// Creates an UndoService.
		/// </summary>
		public UndoService()
		{
			transactedActionsStack = new Stack();
		}

		/// <summary>
		/// The initialization function for the service.  Designers can call this to set the current service provider and host.
		/// The service queries the host for <see cref="IDesignerHost"/> and <see cref="CoreNotificationService"/>, and if it successfully gets either one(or both)
		/// the Service will install itself into the event handlers to generate undo entries.
		/// </summary>
		/// <param name="serviceProvider">The service provider which the service will attach itself to.</param>
		public void Initialize(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}

			this._serviceProvider = serviceProvider;
			this.enabled = true;
			// The undo list exists only after Initialize, so members that read it need Initialize
			// to have run first. Each of the three services is optional, and only those found are
			// hooked.
			this.undoStack = new UndoStack(this);

			this.host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host != null)
			{
				host.TransactionOpening += new EventHandler(this.TransactionOpeningHandler);
				host.TransactionClosed += new DesignerTransactionCloseEventHandler(this.TransactionClosedHandler);
			}
			this.notificationService = serviceProvider.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			if (notificationService != null)
			{
				notificationService.ComponentChanging += new ComponentChangingEventHandler(ComponentChangingHandler);
				notificationService.ComponentChanged += new ComponentChangedEventHandler(ComponentChangedHandler);

				notificationService.ComponentAdded += new ComponentEventHandler(ComponentAddedHandler);
				notificationService.ComponentRemoved += new ComponentEventHandler(ComponentRemovedHandler);
			}

			_coreTransactionService = serviceProvider.GetService(typeof(CoreTransactionService)) as CoreTransactionService;
			if (_coreTransactionService != null)
			{
				_coreTransactionService.TransactionClosed += new ObjectEventHandler(CoreTransactionClosedHandler);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the service is enabled, or disabled.  Changes to this property automatically
		/// enable or disable the service.
		/// </summary>
		public bool Enabled
		{
			get => enabled;
			set => enabled = value;
		}

		/// <summary>
		/// Determines if current undo operation is happening
		/// </summary>
		public bool UndoInProgress => _undoInProgress > 0;

		/// <summary>
		/// Determines if the undo Unit can be added
		/// </summary>
		public bool CanAddUndoUnit => !UndoInProgress && Enabled;

		/// <summary>
		/// Adds the undo unit at the head of the undo list.
		/// </summary>
		/// <param name="unit">The unit to add.</param>
		public void AddUndoUnit(UndoUnit unit)
		{
			if (unit == null)
			{
				throw new ArgumentNullException("unit");
			}

			// If we're not enabled, we totally ignore this request.
			if (!Enabled)
			{
				return;
			}

			//  Units are not added while an undo operation is happening.
			if (UndoInProgress)
			{
				return;
			}

			undoStack.Add(unit);
		}

		/// <summary>
		/// Discards the passed undo unit from the undo stack.
		/// </summary>
		/// <param name="unit">The unit to discard.</param>
		public void DiscardUndoUnit(UndoUnit unit)
		{
			if (unit == null)
			{
				throw new ArgumentNullException("unit");
			}

			//  While an undo operation is happening, discarding is allowed unless the
			//  unit is the one which is sitting at the current position of the stack.
			if (UndoInProgress && unit == undoStack.Current)
			{
				// During an undo, the current unit is the one being run; Undo and Redo only move
				// the position around it.
				return;
			}

			undoStack.Discard(unit);
		}

		/// <summary>
		/// Determines if this service has transacted actions.
		/// </summary>
		internal bool HasTransactedActions => currentTransactedActions != null;

		/// <summary>
		/// Determines if the service can perform a redo operation.
		/// </summary>
		internal bool CanRedo => Enabled && !UndoInProgress && HasRedoList;

		/// <summary>
		/// Determines if the service can perform an undo operation.
		/// </summary>
		internal bool CanUndo => Enabled && !UndoInProgress && HasUndoList;

		/// <summary>
		/// Determines if the service has any units in the undo list.
		/// </summary>
		internal bool HasUndoList => undoStack.Position < undoStack.Count;

		/// <summary>
		/// Determines if the service has any units in the redo list.
		/// </summary>
		internal bool HasRedoList => undoStack.Position > 0;

		/// <summary>
		/// Get a string array with all the undo action names
		/// </summary>
		internal string[] GetUndoListNames()
		{
			if (!HasUndoList)
			{
				return new string[0];
			}

			var result = new string[undoStack.Count - undoStack.Position];
			for (int i = 0; i < result.Length; i++)
			{
				// Undo names run from the current position to the oldest unit. With 5 units at
				// Position 2, this gives indexes 2, 3 and 4.
				result[i] = undoStack[undoStack.Position + i].DisplayName;
			}

			return result;
		}

		/// <summary>
		/// Get a string array with all the redo action names
		/// </summary>
		internal string[] GetRedoListNames()
		{
			if (!HasRedoList)
			{
				return new string[0];
			}

			var result = new string[undoStack.Position];
			for (int i = undoStack.Position - 1; i >= 0; i--)
			{
				// Redo names start with the next unit to redo. At Position 2, the result is index
				// 1, then index 0.
				result[undoStack.Position - i - 1] = undoStack[i].DisplayName;
			}

			return result;
		}

		/// <summary>
		/// Performs an undo operation if possible.
		/// </summary>
		internal void Undo()
		{
			if (!CanUndo)
			{
				return;
			}

			// The unit at Position is undone, then Position moves past it. With 5 units and
			// Position 0, index 0 is undone and Position becomes 1.
			undoStack.Current.Undo();
			// Change current position down
			undoStack.Position++;
		}

		/// <summary>
		/// Performs a series of undo operations
		/// </summary>
		/// <param name="toPosition">How many steps to go back in the undo stack. This parameter must not be 0 or negative</param>
		internal void Undo(int toPosition)
		{
			// The count is a number of steps, and 0 or negative runs none. Steps past the end do
			// nothing because Undo checks CanUndo.
			for (int i = 0; i < toPosition; ++i)
			{
				Undo();
			}
		}

		/// <summary>
		/// Performs a series of redo operations.
		/// </summary>
		/// <param name="toPosition">How many steps to go back in the redo stack. This parameter must not be 0 or negative</param>
		internal void Redo(int toPosition)
		{
			for (int i = 0; i < toPosition; ++i)
			{
				Redo();
			}
		}

		/// <summary>
		/// Performs a redo operation if possible.
		/// </summary>
		internal void Redo()
		{
			if (!CanRedo)
			{
				return;
			}

			// Unlike Undo, the position moves first here, because the unit to redo sits just
			// before the current position. With Position 2, the unit at index 1 is redone and
			// becomes current.
			undoStack.Position--;
			// Redo calls the same Undo method as undo. Each unit's UndoCore must therefore reverse
			// whatever state the unit last produced, working as a toggle.
			undoStack.Current.Undo();
		}

		/// <summary>
		/// Invokes the 'Undoing' event handler.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> for the event.</param>
		private void OnUndoing(EventArgs e)
		{
			// This is a depth counter rather than a flag, so nested undo runs (a cancel that
			// undoes stacked units) raise Undoing only when the depth goes from 0 to 1.
			_undoInProgress++;
			if (_undoInProgress != 1)
			{
				return;
			}

			undoingHandler?.Invoke(this, e);
		}

		/// <summary>
		/// Invokes the 'Undone' event handler.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> for the event.</param>
		private void OnUndone(EventArgs e)
		{
			// Undone fires only when the depth returns to 0, so listeners see one Undoing/Undone
			// pair per outermost operation.
			_undoInProgress--;
			if (_undoInProgress != 0)
			{
				return;
			}

			undoneHandler?.Invoke(this, e);
		}

		/// <summary>
		/// Invokes the 'UndoListChanged' event handler.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> for the event.</param>
		private void OnUndoListChanged(EventArgs e)
		{
			undoChangedHandler?.Invoke(this, e);
		}

		/// <summary>
		/// Adds or removes an event handler for the 'Undoing' event.
		/// This event is raised when an undo operation Begins
		/// </summary>
		public event EventHandler Undoing
		{
			add
			{
				EventHandler? prevHandler;
				EventHandler? currentHandler = this.undoingHandler;
				do
				{
					prevHandler = currentHandler;
					EventHandler newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
					// The compare-exchange loop retries until the field is unchanged between read
					// and write, so concurrent subscribers are not lost. The same holds for every
					// accessor below.
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.undoingHandler, newHandler, prevHandler);
				}
				while (!ReferenceEquals(currentHandler, prevHandler));
			}

			remove
			{
				EventHandler? prevHandler;
				EventHandler? currentHandler = this.undoingHandler;
				do
				{
					prevHandler = currentHandler;
					EventHandler newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.undoingHandler, newHandler, prevHandler);
				}
				while (!ReferenceEquals(currentHandler, prevHandler));
			}
		}

		/// <summary>
		/// Adds or removes an event handler for the 'Undone' event.
		/// This event is raised when an undo operation is complete
		/// </summary>
		public event EventHandler Undone
		{
			add
			{
				EventHandler? prevHandler;
				EventHandler? currentHandler = this.undoneHandler;
				do
				{
					prevHandler = currentHandler;
					EventHandler newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.undoneHandler, newHandler, prevHandler);
				}
				while (!ReferenceEquals(currentHandler, prevHandler));
			}

			remove
			{
				EventHandler? prevHandler;
				EventHandler? currentHandler = this.undoneHandler;
				do
				{
					prevHandler = currentHandler;
					EventHandler newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.undoneHandler, newHandler, prevHandler);
				}
				while (!ReferenceEquals(currentHandler, prevHandler));
			}
		}

		/// <summary>
		/// Adds or removes an event handler for the 'UndoListChanged' event.
		/// This event is raised when the undo list changes
		/// </summary>
		public event EventHandler UndoListChanged
		{
			add
			{
				EventHandler? prevHandler;
				EventHandler? currentHandler = this.undoChangedHandler;
				do
				{
					prevHandler = currentHandler;
					EventHandler newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.undoChangedHandler, newHandler, prevHandler);
				}
				while (!ReferenceEquals(currentHandler, prevHandler));
			}

			remove
			{
				EventHandler? prevHandler;
				EventHandler? currentHandler = this.undoChangedHandler;
				do
				{
					prevHandler = currentHandler;
					EventHandler newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.undoChangedHandler, newHandler, prevHandler);
				}
				while (!ReferenceEquals(currentHandler, prevHandler));
			}
		}

		/// <summary>
		/// This class captures and logs undo units
		/// </summary>
		public abstract class UndoUnit
		{
			private readonly bool _isEmpty;
			private readonly string _name;
			private readonly UndoService _undoService;

			protected UndoUnit(UndoService undoService, string name)
			{
				if (undoService == null)
				{
					new ArgumentNullException("undoService");
				}

				_undoService = undoService;
				_name = name;
				_isEmpty = true;
			}

			// Whether the undo unit is empty or not (e.g. does it have actions)
			public virtual bool IsEmpty => _isEmpty;

			// The name of the undo unit
			public string Name => _name;

			/// <summary>
			/// Display name of the undo unit.
			/// </summary>
			public abstract string DisplayName
			{
				get;
			}

			protected UndoService UndoService => _undoService;

			public virtual void Close() { }

			/// <summary>
			/// This is called when a component has been added to the container.
			/// </summary>
			/// <param name="e">Event arguments indicating which component and container were involved.</param>
			public virtual void ComponentAdded(ComponentEventArgs e) { }

			/// <summary>
			/// This is called when a component is being added to the container.
			/// </summary>
			/// <param name="e">Event arguments indicating which component and container were involved.</param>
			public virtual void ComponentAdding(ComponentEventArgs e) { }

			/// <summary>
			/// This is called when a component has been changed.
			/// </summary>
			/// <param name="e">Event arguments indicating which component and container were involved.</param>
			public virtual void ComponentChanged(ComponentChangedEventArgs e) { }

			/// <summary>
			/// This is called when a component is being changed.
			/// </summary>
			/// <param name="e">Event arguments indicating which component and container were involved.</param>
			public virtual void ComponentChanging(ComponentChangingEventArgs e) { }

			/// <summary>
			/// This is called when a component has been removed from the container.
			/// </summary>
			/// <param name="e">Event arguments indicating which component and container were involved.</param>
			public virtual void ComponentRemoved(ComponentEventArgs e) { }

			/// <summary>
			/// This is called when a component is about to be removed from the container.
			/// </summary>
			/// <param name="e">Event arguments indicating which component and container were involved.</param>
			public virtual void ComponentRemoving(ComponentEventArgs e) { }

			/// <summary>
			/// This is called when a component is renamed.
			/// </summary>
			/// <param name="e">Event arguments indicating which component and names were involved.</param>
			public virtual void ComponentRename(ComponentRenameEventArgs e) { }

			protected object GetService(Type serviceType)
			{
				return _undoService._serviceProvider.GetService(serviceType);
			}

			protected abstract void UndoCore();

			public override string ToString()
			{
				return Name;
			}

			public void Undo()
			{
				// OnUndone sits in finally so the depth counter stays balanced even when UndoCore
				// throws. Otherwise UndoInProgress would stay true and every later change would go
				// unrecorded.
				_undoService.OnUndoing(EventArgs.Empty);
				try
				{
					UndoCore();
				}
				finally
				{
					_undoService.OnUndone(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// This class collects the changes made during a transaction
		/// </summary>
		private sealed class TransactedActions
		{
			private readonly UndoService _undoService;

			/// <summary>
			/// Size of the undo stack when this action started.
			/// </summary>
			private readonly int _undoStackSize;

			/// <summary>
			/// Gets the host transaction description.
			/// </summary>
			public string TransactionDescription { get; private set; }

			/// <summary>
			/// Gets the collection of changes performed during the undo unit.
			/// </summary>
			internal readonly List<IUndoableChange> _changes = new List<IUndoableChange>();

			/// <summary>
			/// Creates a new instance of the TransactedActions class.
			/// </summary>
			/// <param name="undoService">The undo service.</param>
			/// <param name="hostTransactionDescription">The host transaction description.</param>
			public TransactedActions(UndoService undoService, string hostTransactionDescription)
			{
				_undoService = undoService;
				TransactionDescription = hostTransactionDescription;
				// Counts the undoable units that exist when the transaction opens. Cancel undoes
				// and discards anything beyond this count: 3 units at open and 5 at cancel means
				// two units are undone and removed.
				_undoStackSize = undoService.undoStack.Count - undoService.undoStack.Position;
			}

			/// <summary>
			/// Adds the passed undo unit to this collection.
			/// </summary>
			/// <param name="change">The change to add.</param>
			public void Add(IUndoableChange change)
			{
				if (change == null)
				{
					throw new ArgumentNullException("change");
				}

				_changes.Add(change);
			}

			public void Add(ReportComponent item, PropertyDescriptor propertyDescriptor, object oldValue, object newValue, TransactionEvent transaction)
			{
				// A change to a component inside one already recorded as a complete component is
				// dropped, since that record covers it.
				if (item == null || ItemIsInTransactionScope(item))
					return;
				switch (transaction)
				{
					case TransactionEvent.MultiLevelUpdate:
						// A whole-component update replaces every earlier change recorded for the
						// same component, leaving one entry for it at the end of the list.
						ReplaceAllEntries(new MultiLevelUpdateChange(_undoService, item as ReportItem));
						break;
					case TransactionEvent.PropertyChange:
						_changes.Add(new PropertyChangeRecord(_undoService, item, propertyDescriptor, oldValue, newValue));
						break;
					case TransactionEvent.Add:
					case TransactionEvent.Delete:
						if (transaction == TransactionEvent.Add)
							RemoveContainedItems(item);
						_changes.Add(new ComponentAddRemoveChange(_undoService, item as ReportItem, transaction == TransactionEvent.Add ? true : false));
						break;
				}
			}

			/// <summary>
			/// Called by the undo service when the transaction this service tracks
			/// is closing.
			/// </summary>
			public void Commit()
			{
				// The stack holds only enclosing transactions, since the current one is never
				// pushed, so a non-empty stack means this one is nested. Its top is the direct
				// parent, because CompleteTransactionUndoUnit pops only after Commit returns.
				if (_undoService.transactedActionsStack.Count > 0)
				{
					//  If we're in a set of nested transactions, we postpone addition to
					//  the UndoStack until we're the outermost transaction and hand our
					//  changes over to the enclosing transaction.
					var newTransaction = (TransactedActions)_undoService.transactedActionsStack.Peek();
					foreach (var change in _changes)
					{
						// Handed-over changes bypass the scope filtering of the other Add
						// overload, so they are kept exactly as recorded.
						newTransaction.Add(change);
					}
				}
				else
				{
					foreach (var change in _changes)
					{
						// OnChangeComplete runs only for the outermost transaction, once for every
						// change gathered by it and by its nested transactions.
						change.OnChangeComplete();
					}

					if (_changes.Count > 0)
					{
						// TransactionOpeningHandler turns Enabled off for every open transaction,
						// so AddUndoUnit would drop the unit unless it is forced on here. The
						// previous value is restored afterwards.
						var wasEnabled = _undoService.Enabled;

						//  Re-enable the service, which will be disabled if this transaction
						//  was initiated as a result of a non-recordable action.
						_undoService.Enabled = true;

						try
						{
							var unit = new TransactionUndoUnit(_undoService, TransactionDescription, _changes);
							_undoService.AddUndoUnit(unit);
						}
						finally
						{
							_undoService.Enabled = wasEnabled;
						}
					}
				}
			}

			/// <summary>
			/// Called by the undo service when the transaction this service tracks
			/// is canceled.
			/// </summary>
			public void Cancel()
			{
				// Raising the undo depth first makes UndoInProgress true. The component events
				// fired during rollback are then not recorded, and AddUndoUnit ignores new units.
				_undoService.OnUndoing(EventArgs.Empty);

				var selectionService = _undoService.DesignerHost.GetService(typeof(ISelectionService)) as DesignSelectionService;
				try
				{
					//  Under certain circumstances (e.g. if the user hits Esc in the middle of
					//  an ongoing transaction), the undo service will be asked to cancel the
					//  transaction.  Any undo units added to the stack since this transaction
					//  was opened are undone and discarded, so that no redundant undo units
					//  remain for the components changed in the course of the transaction.
					while (_undoService.undoStack.Count - _undoService.undoStack.Position > _undoStackSize)
					{
						UndoUnit unit = _undoService.undoStack.Current;
						unit.Undo();
						// The undone unit is then removed, which moves the loop toward the count
						// taken when the transaction opened.
						_undoService.undoStack.Discard(unit);
					}

					//  Undo changes in the opposite (i.e. last-first) order from which they
					//  were gathered, since each change is dependent on the previous change.
					for (int i = _changes.Count - 1; i >= 0; i--)
					{
						IUndoableChange change = _changes[i];

						change.OnChangeRollback();
						change.Dispose();
					}
				}
				finally
				{
					// The depth counter and the selection flag are both reset in finally, so a
					// failing rollback does not leave either of them set.
					_undoService.OnUndone(EventArgs.Empty);
					if (selectionService != null)
						selectionService._suppressUpdate = false;
				}

				// Cleared after rollback so that nothing is left to apply afterwards.
				_changes.Clear();
			}

			/// <summary>
			/// Checks a container to see if the specified container contains the specified item.
			/// </summary>
			/// <param name="container">The container to search</param>
			/// <param name="item">The item to find in the container</param>
			/// <returns>True if the container contains the item</returns>
			private static bool IsInContainer(IReportComponentContainer container, ReportComponent item)
			{
				if (container == null || item == null)
					return false;
				// The walk starts at the item's parent, so an item never counts as its own
				// container. Each container on the chain is cast to IReportComponent to reach its
				// parent.
				for (IReportComponentContainer iItem = item.Parent; iItem != null; iItem = ((IReportComponent)iItem).Parent)
				{
					if (iItem == container)
						return true;
				}
				return false;
			}

			/// <summary>
			/// Checks to see if the specific item is contained by the specific component.
			/// </summary>
			/// <param name="item">Item to check.</param>
			/// <param name="component">Container to check.</param>
			/// <returns>True if the item is contained in the component; otherwise false.</returns>
			private bool IsItemContained(ReportComponent item, IComponent component)
			{
				if (component == null || item == null)
					return false;

				if (IsInContainer(component as IReportComponentContainer, item))
					return true;

				// When the parent chain does not show containment, the designers' own parent
				// relation is checked. If either component lacks a ReportComponentDesigner, the
				// result is false.
				if (!(_undoService.host.GetDesigner(component) is ReportComponentDesigner compDesigner) ||
					!(_undoService.host.GetDesigner(item) is ReportComponentDesigner itemDesigner))
					return false;

				return ReportHelper.IsParentOf(compDesigner, itemDesigner);
			}

			/// <summary>
			/// Checks to see if the component being added is already
			/// inside a component being added by another undo unit
			/// or is already inside a component being added.
			/// </summary>
			/// <param name="item">Component being added.</param>
			/// <returns>True if the item should not be added because
			/// another undo unit is already adding it.</returns>
			private bool ItemIsInTransactionScope(ReportComponent item)
			{
				if (item == null)
					return false;

				return _changes.OfType<IComponentChange>().Any((change) =>
				{
					return change.CompleteComponent && IsItemContained(item, change.Component);
				});
			}

			private void RemoveContainedItems(ReportComponent item)
			{
				for (var cntChange = 0; cntChange < _changes.Count; ++cntChange)
				{
					IComponentChange currentChange = _changes[cntChange] as IComponentChange;
					if (currentChange != null &&
						IsItemContained(currentChange.Component as ReportComponent, item))
					{
						// The post-decrement keeps the index on the element that slid into the
						// removed slot, so no entry is skipped.
						_changes.RemoveAt(cntChange--);
					}
				}
			}

			private void ReplaceAllEntries(IComponentChange change)
			{
				for (var cntChange = 0; cntChange < _changes.Count; ++cntChange)
				{
					IComponentChange currentChange = _changes[cntChange] as IComponentChange;
					if (currentChange != null && currentChange.Component == change.Component)
					{
						_changes.RemoveAt(cntChange--);
					}
				}
				_changes.Add((IUndoableChange)change);
			}
		}

		/// <summary>
		/// An UndoStack object is composed of a list of UndoUnits and a position indicator.  The list onward from the current position are items which can be undone,
		/// and the list up to the current position are items which can be redone.  (If no undo has been performed, the position is 0 and there are no
		/// units in the redo list.)
		/// </summary>
		private sealed class UndoStack : IEnumerable
		{
			private readonly UndoService undoService;
			private readonly ArrayList list;
			private int position;

			public UndoStack(UndoService undoService)
			{
				if (undoService == null)
				{
					throw new ArgumentNullException("undoService");
				}

				this.undoService = undoService;
				this.list = new ArrayList();
				this.position = 0;
			}

			public IEnumerator GetEnumerator()
			{
				return this.list.GetEnumerator();
			}

			public UndoUnit this[int index] => list[index] as UndoUnit;

			public bool Contains(UndoUnit unit)
			{
				return list.Contains(unit);
			}

			public int Position
			{
				get => position;
				set
				{
					// Position ranges from 0 to Count inclusive, and Count means every unit has
					// been undone.
					if (value < 0 || value > list.Count)
					{
						throw new ArgumentOutOfRangeException("value", @"Invalid stack position.");
					}

					this.position = value;
				}
			}

			public int Count => list.Count;

			/// <summary>
			/// Retrieves the current UndoUnit in the stack.
			/// </summary>
			/// <value>The UndoUnit in the undo stack.</value>
			public UndoUnit Current
			{
				get
				{
					// Current is null when the position is at the end, meaning nothing is left to
					// undo.
					if (position < 0 || position >= list.Count)
					{
						return null;
					}

					return list[position] as UndoUnit;
				}
			}

			/// <summary>
			/// Adds an UndoUnit onto the head of the undo stack.
			/// </summary>
			public void Add(UndoUnit unit)
			{
				// Units named "Code" are never stored, and no change event is raised for them.
				if (unit.Name == @"Code")
				{
					return;
				}

				//  If the position is pointing at the middle of the undo stack, it means
				//  some actions have been undone.  Clear those items out before adding a new
				//  undo unit.
				ClearStack(0);

				// Index 0 always holds the newest unit. For example, ClearStack(0) drops the redo
				// part (5 units at Position 2 lose indexes 1 and 0), then the new unit goes in at
				// 0 and the list holds 4.
				list.Insert(0, unit);

				this.undoService.OnUndoListChanged(EventArgs.Empty);
			}

			/// <summary>
			/// Discards the given undo unit from the undo stack, and updates the position, if needed, to accomodate the removal.
			/// </summary>
			/// <param name="unit">The unit to remove from the undo stack.</param>
			public void Discard(UndoUnit unit)
			{
				// The unit must be in the list. Otherwise IndexOf gives -1 and RemoveAt throws,
				// after Close has already run.
				int index = list.IndexOf(unit);
				unit.Close();
				list.RemoveAt(index);

				//  Undo operation and Adding new undo both can remove an undo item.
				//  If index is smaller than position, then the item to be removed is
				//  on the redo list (not undo list). We need to adjust the position.
				//  Position can't be negative.
				if (position > index)
				{
					// The position drops by one whenever the removed index is below it, and
					// it never goes below 0. With Position 2, removing index 1 gives Position 1,
					// so the same unit stays current; removing index 3 leaves Position 2.
					position = Math.Max(0, position - 1);
				}

				this.undoService.OnUndoListChanged(EventArgs.Empty);
			}

			/// <summary>
			/// Clears all UndoUnits off of this Undo object.
			/// </summary>
			public void ClearAll()
			{
				foreach (UndoUnit undoUnit in list)
				{
					undoUnit.Close();
				}

				list.Clear();
				position = 0;

				this.undoService.OnUndoListChanged(EventArgs.Empty);
			}

			/// <summary>
			/// Removes any undo items stored before the current position (not inclusive), then sets the position to the given value.
			/// </summary>
			/// <param name="newPosition">The new position of the stack.</param>
			private void ClearStack(int newPosition)
			{
				// Removing from the highest index down keeps the indexes still to be visited
				// valid.
				for (int i = position - 1; i >= newPosition; i--)
				{
					(list[i] as UndoUnit).Close();
					list.RemoveAt(i);
				}

				position = newPosition;
			}
		}

		enum TransactionEvent
		{
			None,
			PropertyChange,
			Add,
			Delete,
			MultiLevelUpdate
		}

		private void TransactionOpeningHandler(object sender, EventArgs e)
		{
			// While a transaction is open the service is disabled, but a nested transaction still
			// opens because currentTransactedActions is set. A disabled service with no open
			// transaction records nothing.
			if (UndoInProgress || (!Enabled && currentTransactedActions == null))
			{
				return;
			}

			var coreArgs = e as CoreTransactionOpeningEventArgs;
			CreateTransactionUndoUnit(coreArgs == null ? host.TransactionDescription : coreArgs.TransactionDesctiption);
			// Disabling blocks standalone AddUndoUnit calls until the outermost transaction
			// closes.
			Enabled = false;
		}

		private void CoreTransactionOpeningHandler(object sender, CoreTransactionOpeningEventArgs e)
		{
			// A transaction reported with the same description as the one already open is not
			// opened a second time.
			if (currentTransactedActions == null || currentTransactedActions.TransactionDescription != e.TransactionDesctiption)
				TransactionOpeningHandler(this, e);
		}

		private void TransactionClosedHandler(object sender, DesignerTransactionCloseEventArgs e)
		{
			if (UndoInProgress)
				return;
			CompleteTransactionUndoUnit(e.TransactionCommitted);
			// Enabled comes back only when no enclosing transaction remains after the pop.
			Enabled = currentTransactedActions == null;
		}

		private void CoreTransactionClosedHandler(object sender, CoreTransactionClosedEventArgs e)
		{
			// Only a close whose description matches the open transaction's description closes it.
			if (currentTransactedActions == null || currentTransactedActions.TransactionDescription != e.TransactionDesctiption)
				return;
			TransactionClosedHandler(this, e);
		}

		private static bool IsUndoable(object component)
		{
			// The report itself is always undoable. Other components are undoable only when sited
			// and directly under one of the listed parent types.
			if (component is Report)
				return true;
			if (
				component is ReportComponent comp && comp.Site != null &&
				(comp.Parent is IRdlContainer || comp.Parent is Report || comp.Parent is Tablix || comp.Parent is ReportSection)
				)
				return true;
			return false;
		}

		private void ComponentChangingHandler(object sender, ComponentChangingEventArgs e)
		{
			// Host-raised changing events with no member are ignored, so whole-component updates
			// are recorded only when they come through the notification service.
			if (sender is IDesignerHost && (e == null || e.Member == null))
				return;
			// Every unit on the stack sees the event, even while an undo is running. Recording
			// into the transaction happens only after the check below.
			foreach (UndoUnit undoUnit in undoStack)
			{
				undoUnit.ComponentChanging(e);
			}
			if (UndoInProgress || currentTransactedActions == null)
				return;
			// A null member marks a change to the whole component, which is recorded as a
			// multi-level update.
			if (e != null && e.Component is ReportItem && IsUndoable(e.Component) && e.Member == null)
			{
				currentTransactedActions.Add(e.Component as ReportComponent, e.Member as PropertyDescriptor, null, null, TransactionEvent.MultiLevelUpdate);
			}
		}

		private void ComponentChangedHandler(object sender, ComponentChangedEventArgs e)
		{
			// Design-time-only members are ignored before any unit is notified.
			if (e.Component is ISupportsDesignTimeOnly component && component.IsDesignTimeOnly(e.Member))
				return;
			foreach (UndoUnit undoUnit in undoStack)
			{
				undoUnit.ComponentChanged(e);
			}
			if (UndoInProgress || currentTransactedActions == null)
				return;

			// OldValue and NewValue are compared as object references. Two boxed values that are
			// equal but separate still count as a change.
			if (!(e.Member is PropertyDescriptor propertyDescriptor) || e.OldValue == e.NewValue)
				return;

			var changedComponent = e.Component;
			if (changedComponent is IComponentInternal internalComponent && internalComponent.Site != null && !internalComponent.SkipComponentChanged)
			{
				// These components are recorded by site name and type rather than by instance. The
				// early return keeps them out of the property-change path below.
				currentTransactedActions.Add(new NamedComponentChange(DesignerHost, internalComponent.Site.Name, changedComponent.GetType(), propertyDescriptor.Name, e.OldValue, e.NewValue));
				return;
			}

			if (IsUndoable(changedComponent))
			{
				currentTransactedActions.Add(changedComponent as ReportComponent, propertyDescriptor, e.OldValue, e.NewValue, TransactionEvent.PropertyChange);
			}
		}

		private void ComponentAddedHandler(object sender, ComponentEventArgs e)
		{
			// Of the host's add and remove events, only page headers and footers get through; all
			// other components are handled through the notification service.
			if (sender is IDesignerHost && !(e.Component is PageHeaderFooter))
				return;
			foreach (UndoUnit undoUnit in undoStack)
			{
				undoUnit.ComponentAdded(e);
			}
			if (UndoInProgress || currentTransactedActions == null)
				return;
			if (e != null && e.Component is ReportItem && IsUndoable(e.Component))
			{
				currentTransactedActions.Add(e.Component as ReportComponent, null, null, null, TransactionEvent.Add);
			}
		}

		private void ComponentRemovedHandler(object sender, ComponentEventArgs e)
		{
			if (sender is IDesignerHost && !(e.Component is PageHeaderFooter))
				return;
			for (var i = 0; i < undoStack.Count; i++)
			{
				var unit = undoStack[i];
				// Units may remove themselves or others here, so this loop uses indexes; the
				// foreach loops in the other handlers would throw if the list changed under the
				// enumerator. When the unit is gone, the index steps back once so that the unit
				// moved into its slot is still visited.
				unit.ComponentRemoved(e);
				// Undo unit can remove itself from the stack or can ask for removal of other units
				if (!undoStack.Contains(unit))
					i--;
			}
			if (UndoInProgress || currentTransactedActions == null)
				return;
			if (e != null && e.Component is ReportItem && IsUndoable(e.Component))
			{
				currentTransactedActions.Add(e.Component as ReportComponent, null, null, null, TransactionEvent.Delete);
			}
		}

		internal ReportComponent DeserializeFromString(IComponentSerializationService serializer, Stream fromStream, object forComponent, string componentName, IReportComponentContainer parentContainer)
		{
			ReportHelper.RemoveLocalizedResources(forComponent as ReportItem);
			// The component is deserialized without siting so that RestoreComponent decides how it
			// is placed. The old item's localized resources are removed before that.
			var newComponent = ReportHelper.DeserializeReportComponentWithoutSiting(host, serializer, fromStream, null);
			if (newComponent == null)
				return null;
			return RestoreComponent(newComponent, forComponent, parentContainer);
		}

		internal ReportComponent RestoreComponent(IComponent newComponent, object forComponent, IReportComponentContainer parentContainer)
		{
			var forItem = forComponent as ReportComponent as ReportItem;
			var prevName = forItem?.Name;
			var newComp = newComponent as ReportItem;
			if (newComp != null)
			{
				var uiService = host.GetDesigner((IComponent)parentContainer) as IReportItemCompositeDesigner;
				if (uiService != null)
				{
					// The parent designer swaps the old item for the new one in place. If the name
					// has changed, the designer's shadow ComponentName is set to the new name.
					uiService.ReplaceItem(forItem, newComp);
					if (prevName != null && newComp.Name != prevName)
					{
						var newUiService = host.GetDesigner(newComp) as ReportComponentDesigner;
						newUiService?.SetShadowProperty("ComponentName", newComp.Name);
					}
				}
				else
				{
					// Without a composite designer on the parent, the new item is only sited.
					ReportHelper.SiteReportComponent(host, newComp);
				}

				// The refresh needs the parent's designer to also be a ReportComponentDesigner
				// with a glyph. A fixed page resizes the body designer before the invalidate.
				if (uiService is ReportComponentDesigner newUiService1 && newUiService1.ControlGlyph != null)
				{
					if (newComp is FixedPage fixedPage)
						newUiService1.ReportDesigner.UpdateBodyDesignerSize(fixedPage);
					newUiService1.BehaviorService.Invalidate(newUiService1.ControlGlyph.ClipBounds);
				}
				return newComp;
			}

			// Only ReportItem results are restored; anything else yields null.
			return null;
		}

		internal static string GetNewDefaultName()
		{
			return Guid.NewGuid().ToString().ToLower();
		}

		internal static string GetNameForComponent(object component)
		{
			if (component is Report)
				return rootComponentName;
			if (component is Body)
				return bodyName;
			if (component is PageHeaderFooter header)
				return GetReportSectionName(header).ToLower();

			var reportComponent = component as IReportComponent;
			var componentName = string.Empty;
			while (reportComponent != null)
			{
				// For example, item "T1" placed directly in the body gives ".report.body.t1".
				// Segments of non-item components are appended innermost first: a cell "c" in a
				// row "r" in item "t" yields ".report.body.t.c.r".
				if (reportComponent is ReportItem item)
					return (GetReportItemPathName(item) + componentName).ToLower();
				componentName = componentName + "." + GetComponentShortName(reportComponent);
				reportComponent = reportComponent.Parent;
			}
			// With no report item among the ancestors, the name is a fresh GUID that differs on
			// every call.
			return GetNewDefaultName();
		}

		internal static string GetDisplayNameForComponent(IComponent component)
		{
			// Unsited components have no display name and give an empty string.
			if (component == null || component.Site == null)
				return string.Empty;
			var name = component.Site.Name;
			if (string.IsNullOrEmpty(name))
			{
				if (component is ReportItem reportItem)
					name = reportItem.Name;
				else if (component is Body)
					name = bodyName;
				else if (component is PageHeaderFooter ft)
					name = GetReportSectionName(ft);
				else
					name = component.GetType().ToString();
			}
			// Only the part after the last dot is returned: ".report.body" gives "body", and a
			// name ending in a dot gives an empty string.
			var index = name.LastIndexOf('.');
			if (index >= 0)
			{
				if (index == name.Length - 1)
					return string.Empty;
				name = name.Substring(index + 1);
			}
			return name;
		}

		private static string GetReportItemPathName(ReportItem reportItem)
		{
			if (reportItem == null)
				return string.Empty;
			var primaryPath = string.Empty;
			while (reportItem != null)
			{
				primaryPath = "." + reportItem.Name + primaryPath;
				var parent = GetReportItemParent(reportItem);

				if (parent is Body)
				{
					primaryPath = bodyName + primaryPath;
					break;
				}
				if (parent is PageHeaderFooter filter1)
				{
					primaryPath = GetReportSectionName(filter1) + primaryPath;
					break;
				}
				reportItem = parent as ReportItem;
			}

			return primaryPath;
		}

		private static IReportComponentContainer GetReportItemParent(ReportItem item)
		{
			if (item == null)
				return null;

			for (IReportComponentContainer parent = ((ReportComponent)item).Parent; parent != null; parent = ((IReportComponent)parent).Parent)
			{
				// Containers of other types on the way up are skipped, so the path holds only
				// report items plus the body or section that ends it.
				if (parent is Body || parent is PageHeaderFooter || parent is ReportItem)
					return parent;
			}
			return null;
		}

		private static string GetComponentShortName(IReportComponent reportComponent)
		{
			return GetDisplayNameForComponent(reportComponent);
		}

		internal static string GetReportSectionName(PageHeaderFooter section)
		{
			if (section == null)
				return GetNewDefaultName();
			if (!(((ReportComponent)section).Parent is ReportSectionPage paragraph))
				return GetNewDefaultName();
			// Any section other than the page's footer is named as the header. A section not under
			// a ReportSectionPage gets a fresh GUID.
			return paragraph.PageFooter == section ? footerName : headerName;
		}

		private void CreateTransactionUndoUnit(string transactionDescription)
		{
			// The enclosing transaction is pushed so that it becomes current again when this one
			// completes.
			if (currentTransactedActions != null)
				transactedActionsStack.Push(currentTransactedActions);

			currentTransactedActions = new TransactedActions(this, transactionDescription);
		}

		private void CompleteTransactionUndoUnit(bool commit)
		{
			if (currentTransactedActions == null)
				return;

			if (commit)
			{
				// Commit must run before the pop below, because a nested Commit hands its changes
				// to the top of the stack.
				currentTransactedActions.Commit();
			}
			else
			{
				currentTransactedActions.Cancel();
			}
			currentTransactedActions = null;
			if (transactedActionsStack.Count > 0)
				currentTransactedActions = transactedActionsStack.Pop() as TransactedActions;
		}

		/// <summary>
		/// Peeks the end of the undo stack and returns the last Transacted action.
		/// </summary>
		/// <returns>The unit at the end of the undo stack.</returns>
		internal UndoUnit Peek()
		{
			if (undoStack.Count > 0)
			{
				// Index 0 is the newest unit, even when it has been undone and sits in the redo
				// part.
				return undoStack[0];
			}

			return null;
		}

		internal int UndoCount
		{
			get
			{
				return undoStack.Count - undoStack.Position;
			}
		}

		internal int RedoCount
		{
			get
			{
				return undoStack.Position;
			}
		}

		/// <summary>
		/// Clears the undo records.
		/// </summary>
		internal void Clear()
		{
			undoStack.ClearAll();
		}

		/// <summary>
		/// Disposes this component and removes all the signed event handlers. 
		/// </summary>
		public void Dispose()
		{
			if (this.isDisposed) return;

			if (host != null)
			{
				// Removing fresh delegate instances works because delegates compare equal by
				// target and method.
				host.TransactionOpening -= new EventHandler(this.TransactionOpeningHandler);
				host.TransactionClosed -= new DesignerTransactionCloseEventHandler(this.TransactionClosedHandler);
			}
			if (_coreTransactionService != null)
			{
				_coreTransactionService.TransactionClosed -= new ObjectEventHandler(CoreTransactionClosedHandler);
			}
			if (notificationService != null)
			{
				notificationService.ComponentAdded -= new ComponentEventHandler(ComponentAddedHandler);
				notificationService.ComponentRemoved -= new ComponentEventHandler(ComponentRemovedHandler);
				notificationService.ComponentChanging -= new ComponentChangingEventHandler(ComponentChangingHandler);
				notificationService.ComponentChanged -= new ComponentChangedEventHandler(ComponentChangedHandler);
			}

			enabled = false;
			// ClearAll closes every stored unit before dropping it.
			undoStack.ClearAll();

			undoChangedHandler = undoneHandler = undoingHandler = null;

			isDisposed = true;
		}

		/// <summary>
		/// Gets the designer host.
		/// </summary>
		/// <value>The designer host.</value>
		internal IDesignerHost DesignerHost => host;
	}
}
