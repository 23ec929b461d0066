using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Runtime;
using GrapeCity.ActiveReports.Design.Utils;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
	/// <summary>
	/// Service that manages operations performed on the design surface.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class UndoService : IDisposable
	{
		/// <summary>
		/// These fixed names are the paths of the report root and its sections. GetNameForComponent
		/// and GetReportItemPathName build item paths on top of them, so changing one changes every
		/// stored path.
		/// </summary>
		private const string rootComponentName = ".report";
		private const string bodyName = ".report.body";
		private const string headerName = ".report.header";
		private const string footerName = ".report.footer";

		/// <summary>
		/// Tells TransactedActions.Add which kind of change to record. None and unknown values
		/// record nothing.
		/// </summary>
		private enum TransactionEvent
		{
			None,
			PropertyChange,
			Add,
			Delete,
			MultiLevelUpdate
		}

		/// <summary>
		/// Specifies a set of Undo operations for a particular Undo transaction.
		/// </summary>
		private sealed class TransactedActions
		{
			private readonly UndoService _undoService;
			private readonly int _undoStackSize;

			public string TransactionDescription { get; private set; }

			internal readonly List<IChangeTransaction> _changes = new List<IChangeTransaction>();

			public TransactedActions(UndoService undoService,  string transactionDescription)
			{
				_undoService = undoService;
				TransactionDescription = transactionDescription;
				// calculate the size of our stack before any changes are applied.
				_undoStackSize = undoService.undoStack.Count - undoService.undoStack.Position;
			}

			public void Add(IChangeTransaction change)
			{
				if (change == null)
					throw new ArgumentNullException("change");
				_changes.Add(change);
			}

			public void Add(ReportComponent component, PropertyDescriptor member, object oldValue, object newValue, TransactionEvent eventType)
			{
				// Changes to an item that sits inside a recorded whole-component change are
				// dropped. Restoring that outer component already restores them.
				if (component == null || ItemIsInTransactionScope(component))
					return;
				switch (eventType)
				{
					case TransactionEvent.MultiLevelUpdate:
						// A hierarchy change covers the whole item, so any earlier entries for the
						// same component would duplicate it and are removed.
						ReplaceAllEntries(new ComponentHierarchyChange(_undoService, component as ReportItem));
						break;
					case TransactionEvent.PropertyChange:
						_changes.Add(new PropertyChange(_undoService, component, member, oldValue, newValue));
						break;
					case TransactionEvent.Add:
					case TransactionEvent.Delete:
						// Added items replace any changes already recorded for items inside them,
						// because undoing the add removes those items anyway.
						if (eventType == TransactionEvent.Add)
							RemoveContainedItems(component);
						_changes.Add(new ComponentUndoUnit(_undoService, component as ReportItem, eventType == TransactionEvent.Add));
						break;
					default:
						break;
				}
			}


			public void Commit()
			{
				// The current transaction has already been removed from this stack, so Peek
				// returns the enclosing transaction. Its changes go to that parent unchanged, and
				// OnChangeComplete runs only once, at the outermost level.
				if (_undoService.transactedActionsStack.Count > 0)
				{
					var next = (TransactedActions)_undoService.transactedActionsStack.Peek();
					foreach (var change in _changes)
					{
						next.Add(change);
					}
				}
				else
				{
					foreach (var change in _changes)
					{
						change.OnChangeComplete();
					}

					if (_changes.Count > 0)
					{
						// AddUndoUnit does nothing while Enabled is false. The opening handler
						// cleared it for this transaction, so it is forced on here and restored in
						// the finally block even if adding the unit fails.
						bool saveEnabled = _undoService.Enabled;
						// always enable the undo service from now on.  It will disable itself if the transaction complete
						// event comes back as an error.
						_undoService.Enabled = true;
						try
						{
							UndoService.UndoUnit unit = new CompoundUndoUnit(_undoService, TransactionDescription, _changes);
							_undoService.AddUndoUnit(unit);
						}
						finally
						{
							_undoService.Enabled = saveEnabled;
						}
					}
				}
			}

			public void Cancel()
			{
				// disable undo for a moment, then restore.
				_undoService.OnUndoing(EventArgs.Empty);
				var selectionService = _undoService.DesignerHost.GetService(typeof(ISelectionService)) as SelectionService2;
				try
				{
					// under a cancel, we undo everything we've done.  Dump all of our
					// undo item events and close them.  This is fairly easy, as we have
					// been keeping track of the size of our undo history.  Pop the top
					// till we get down to that number of undo elements.
					while ((_undoService.undoStack.Count - _undoService.undoStack.Position) > _undoStackSize)
					{
						UndoService.UndoUnit top = _undoService.undoStack.Current;
						// perform the top item and pop it off.
						top.Undo();
						_undoService.undoStack.Discard(top);
					}

					// now everything we changed has been undone.  Run our own change rollback
					// events.
					for (int i = _changes.Count - 1; i >= 0; --i)
					{
						IChangeTransaction change = _changes[i];
						change.OnChangeRollback();
						change.Dispose();
					}
				}
				finally
				{
					_undoService.OnUndone(EventArgs.Empty);
					if (selectionService != null)
						selectionService._suppressUpdate = false;
				}
				// After a cancel the transaction holds nothing, so a Commit that runs later cannot
				// add the rolled-back changes.
				_changes.Clear();
			}

			/// <summary>
			/// Walks only the Parent chain of the report model. It is true only for strict
			/// ancestors, not for the container itself.
			/// </summary>
			private static bool IsInContainer(IReportComponentContainer container, ReportComponent item)
			{
				if (container == null || item == null)
					return false;

				for (IReportComponentContainer parent = item.Parent; parent != null; parent = parent.Parent)
				{
					if (parent == container)
						return true;
				}

				return false;
			}

			/// <summary>
			/// Falls back to the designer hierarchy when the model parent chain does not link the
			/// two items, for example when items are related only through their designers.
			/// </summary>
			private bool IsItemContained(ReportComponent item, IComponent component)
			{
				if (component == null || item == null)
					return false;

				if (IsInContainer(component as IReportComponentContainer, item))
					return true;

				ReportComponentDesigner containerDesigner, childDesigner;
				if ((containerDesigner = _undoService.host.GetDesigner(component) as ReportComponentDesigner) == null ||
					(childDesigner = _undoService.host.GetDesigner(item) as ReportComponentDesigner) == null)
					return false;

				return DesignerHelpers.IsParentOf(containerDesigner, childDesigner);
			}

			private bool ItemIsInTransactionScope(ReportComponent item)
			{
				ReportComponent reportComponent = item;
				if (reportComponent == null)
					return false;
				return _changes.OfType<TransactedChange>().Any(b => b.CompleteComponent && IsItemContained(reportComponent, b.Component));
			}

			/// <summary>
			/// The index is moved back after RemoveAt so the entry that slides into the freed slot
			/// is still checked.
			/// </summary>
			private void RemoveContainedItems(ReportComponent item)
			{
				for (int index = 0; index < _changes.Count; ++index)
				{
					if (_changes[index] is TransactedChange changeItem && IsItemContained(changeItem.Component as ReportComponent, item))
						_changes.RemoveAt(index--);
				}
			}

			private void ReplaceAllEntries(TransactedChange newChange)
			{
				for (int index = 0; index < _changes.Count; ++index)
				{
					if (_changes[index] is TransactedChange change && change.Component == newChange.Component)
						_changes.RemoveAt(index--);
				}
				_changes.Add(newChange);
			}
		}

		/// <summary>
		/// Index 0 holds the newest unit. Position counts the units that are currently undone, so
		/// indices below Position form the redo list and Position itself is the next unit to undo.
		/// </summary>
		private sealed class UndoStack : IEnumerable
		{
			private readonly UndoService undoService;
			private readonly ArrayList list;
			private int position;

			public UndoStack(UndoService undoService)
			{
				if (undoService == null)
					throw new ArgumentNullException("undoService");
				this.undoService = undoService;
				this.list = new ArrayList();
				this.position = 0;
			}

			public IEnumerator GetEnumerator()
			{
				return this.list.GetEnumerator();
			}

			public UndoService.UndoUnit this[int index] => this.list[index] as UndoService.UndoUnit;

			public bool Contains(UndoService.UndoUnit unit) => this.list.Contains((object)unit);

			public int Position
			{
				get
				{
					return this.position;
				}
				set
				{
					// Position may equal Count, which means everything has been undone.
					if (value < 0 || value > this.list.Count)
						throw new ArgumentOutOfRangeException(nameof(value), "Invalid stack position.");
					this.position = value;
				}
			}

			public int Count => this.list.Count;

			public UndoService.UndoUnit Current
			{
				get
				{
					if (this.position < 0 || this.position >= this.list.Count)
						return (UndoService.UndoUnit)null;
					return this.list[this.position] as UndoService.UndoUnit;
				}
			}

			public void Add(UndoService.UndoUnit unit)
			{
				// Units named "Code" are never recorded.
				if (unit.Name == "Code")
				{
					return;
				}
				// A new unit drops every redoable unit (indices 0 to Position-1) and resets
				// Position to 0, so redo history does not survive a new change.
				this.ClearStack(0);
				this.list.Insert(0, (object)unit);
				this.undoService.OnUndoListChanged(EventArgs.Empty);
			}

			public void Discard(UndoService.UndoUnit unit)
			{
				int index = this.list.IndexOf((object)unit);
				unit.Close();
				this.list.RemoveAt(index);
				// Keeps Position pointing at the same logical unit. For example, with [a,b,c] and
				// Position 2, discarding b (index 1) gives [a,c] and Position 1.
				if (this.position > index)
					this.position = Math.Max(0, this.position - 1);
				this.undoService.OnUndoListChanged(EventArgs.Empty);
			}

			public void ClearAll()
			{
				foreach (UndoService.UndoUnit undoUnit in this.list)
					undoUnit.Close();
				this.list.Clear();
				this.position = 0;
				this.undoService.OnUndoListChanged(EventArgs.Empty);
			}

			private void ClearStack(int position)
			{
				// Removes from the highest index downward, so the remaining indices stay valid
				// while items are taken out.
				for (int index = this.position - 1; index >= position; --index)
				{
					(this.list[index] as UndoService.UndoUnit).Close();
					this.list.RemoveAt(index);
				}
				this.position = position;
			}
		}

		/// <summary>
		/// Base class that performs an undoable action.
		/// </summary>
		public abstract class UndoUnit
		{
			/// <summary>
			/// Nothing in this class ever sets this to false. Derived classes override IsEmpty to
			/// report their own state.
			/// </summary>
			private readonly bool _isEmpty;
			private readonly string _name;
			private readonly UndoService _undoService;
			/// <summary>
			/// Gets user-friendly name of this transaction unit.
			/// </summary>
			/// <value>Short description for this transaction unit.</value>
			public abstract string DisplayName { get; }

			/// <summary>
			/// This is the core.
			/// </summary>
			protected abstract void UndoCore();

			/// <summary>
			/// Initializes a new instance of the <see cref="UndoUnit"/> class.
			/// </summary>
			/// <param name="undoService">Undo service.</param>
			/// <param name="name">Short description for this unit.</param>
			protected UndoUnit(UndoService undoService, string name)
			{
				if (undoService == null)
					new ArgumentNullException("undoService");
				_undoService = undoService;
				_name = name;
				_isEmpty = true;
			}

			/// <summary>
			/// Gets a value indicating whether this instance is empty.
			/// </summary>
			public virtual bool IsEmpty => _isEmpty;

			/// <summary>
			/// Gets the name.
			/// </summary>
			public string Name => _name;

			/// <summary>
			/// Gets the attached UndoService.
			/// </summary>
			protected UndoService UndoService => _undoService;

			/// <summary>
			/// Closes this instance.
			/// </summary>
			public virtual void Close()
			{
			}

			/// <summary>
			/// Invoked after a component is added to the designer.
			/// </summary>
			/// <param name="e">The <see cref="ComponentEventArgs"/> instance containing the event data.</param>
			public virtual void ComponentAdded(ComponentEventArgs e)
			{
			}

			/// <summary>
			/// Invoked when a component is being added to the designer.
			/// </summary>
			/// <param name="e">The <see cref="ComponentEventArgs"/> instance containing the event data.</param>
			public virtual void ComponentAdding(ComponentEventArgs e)
			{
			}

			/// <summary>
			/// Invoked after a component listed in the componentsChanged array has been changed.
			/// </summary>
			/// <param name="e">The <see cref="ComponentChangedEventArgs"/> instance containing the event data.</param>
			public virtual void ComponentChanged(ComponentChangedEventArgs e)
			{
			}

			/// <summary>
			/// Invoked before a component listed in the componentsChanging array has been changed.
			/// </summary>
			/// <param name="e">The <see cref="ComponentChangingEventArgs"/> instance containing the event data.</param>
			public virtual void ComponentChanging(ComponentChangingEventArgs e)
			{
			}

			/// <summary>
			/// Invoked after a component has been removed from the designer.
			/// </summary>
			/// <param name="e">The <see cref="ComponentEventArgs"/> instance containing the event data.</param>
			public virtual void ComponentRemoved(ComponentEventArgs e)
			{
			}

			/// <summary>
			/// Invoked when a component is being removed to the designer.
			/// </summary>
			/// <param name="e">The <see cref="ComponentEventArgs"/> instance containing the event data.</param>
			public virtual void ComponentRemoving(ComponentEventArgs e)
			{
			}

			/// <summary>
			/// Raised after a component name (identifier) is changed.
			/// </summary>
			/// <param name="e">The <see cref="ComponentRenameEventArgs"/> instance containing the event data.</param>
			public virtual void ComponentRename(ComponentRenameEventArgs e)
			{
			}

			/// <summary>
			/// Gets an object representing a service provided by the component or by its Site.
			/// </summary>
			/// <param name="serviceType">A service provided by the component.</param>
			/// <returns>An <see cref="T:object"></see> that represents a service provided by the component or by its Site; otherwise, null if the service is not available.</returns>
			protected object GetService(Type serviceType)
			{
				return _undoService._serviceProvider.GetService(serviceType);
			}

			/// <summary>
			/// Returns string representation of this instance.
			/// </summary>
			/// <returns>String representation of this instance.</returns>
			public override string ToString()
			{
				return Name;
			}

			/// <summary>
			/// Performs an undo operation.
			/// </summary>
			public void Undo()
			{
				// The Undoing and Undone events are raised only at the outermost level, so nested
				// undos, such as the ones Cancel runs, notify listeners once.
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

		private bool enabled = false;
		/// <summary>
		/// This is a nesting count rather than a flag, so an undo inside another undo still leaves
		/// UndoInProgress true until the outer one ends.
		/// </summary>
		private int _undoInProgress;
		private EventHandler undoing;
		private EventHandler undone;
		private EventHandler undoListChanged;
		private bool isDisposed;
		private IServiceProvider _serviceProvider;
		private IDesignerHost host;
		private CoreTransactionService coreTransactionService;
		private CoreNotificationService notificationService;
		private TransactedActions currentTransactedActions;
		private readonly Stack transactedActionsStack;
		private UndoStack undoStack;

		/// <summary>
		/// Initializes a new instance of the <see cref="UndoService"/> class.
		/// </summary>
		public UndoService()
		{
			transactedActionsStack = new Stack();
		}

		/// <summary>
		/// Initializes the specified service provider.
		/// </summary>
		/// <param name="serviceProvider">Provider of services for this service.</param>
		public void Initialize(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			this._serviceProvider = serviceProvider;
			// The service records nothing until Initialize has run, because the field starts out
			// false.
			this.enabled = true;
			this.undoStack = new UndoStack(this);
			this.host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (this.host != null)
			{
				this.host.TransactionOpening += this.TransactionOpeningHandler;
				this.host.TransactionClosed += this.TransactionClosedHandler;
			}
			this.notificationService = serviceProvider.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			if (this.notificationService != null)
			{
				this.notificationService.ComponentChanging += this.ComponentChangingHandler;
				this.notificationService.ComponentChanged += this.ComponentChangedHandler;
				this.notificationService.ComponentAdded += this.ComponentAddedHandler;
				this.notificationService.ComponentRemoved += this.ComponentRemovedHandler;
			}
			this.coreTransactionService = serviceProvider.GetService(typeof(CoreTransactionService)) as CoreTransactionService;
			if (this.coreTransactionService == null)
				return;
			this.coreTransactionService.TransactionClosed += this.CoreTransactionClosedHandler;
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="UndoService"/> is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="UndoService"/> has undo operation in progress.
		/// </summary>
		/// <value><c>true</c> if undo in progress; otherwise, <c>false</c>.</value>
		public bool UndoInProgress => this._undoInProgress > 0;

		/// <summary>
		/// Gets a value indicating whether an undo operation can be added.
		/// </summary>
		/// <value><c>true</c> if this instance can add undo operation; otherwise, <c>false</c>.</value>
		public bool CanAddUndoUnit => !this.UndoInProgress && this.Enabled;

		/// <summary>
		/// Adds the undo unit.
		/// </summary>
		/// <param name="unit">Object to add to the undo/redo list.</param>
		public void AddUndoUnit(UndoUnit unit)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");
			if (!this.Enabled)
				return;
			if (UndoInProgress)
				return;
			undoStack.Add(unit);
		}

		/// <summary>
		/// Discards the undo unit.
		/// </summary>
		/// <param name="unit">Object to remove from the undo/redo stack list.</param>
		public void DiscardUndoUnit(UndoUnit unit)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");
			if (UndoInProgress)
				if (unit == undoStack.Current)
					return;
			undoStack.Discard(unit);
		}

		internal bool HasTransactedActions => this.currentTransactedActions != null;

		internal bool CanRedo => !this.Enabled || this.UndoInProgress ? false : this.HasRedoList;

		internal bool CanUndo => !this.Enabled || this.UndoInProgress ? false : this.HasUndoList;

		internal bool HasUndoList => this.undoStack.Position < this.undoStack.Count;

		internal bool HasRedoList => this.undoStack.Position > 0;

		internal string[] GetUndoListNames()
		{
			if (!this.HasUndoList)
				return new string[0];
			string[] strArray = new string[this.undoStack.Count - this.undoStack.Position];
			for (int index = 0; index < strArray.Length; ++index)
				strArray[index] = this.undoStack[this.undoStack.Position + index].DisplayName;
			return strArray;
		}

		internal string[] GetRedoListNames()
		{
			if (!this.HasRedoList)
				return new string[0];
			string[] strArray = new string[this.undoStack.Position];
			// Slot 0 receives index Position-1, the next unit to redo. For example, with Position
			// 3 the result is list[2], list[1], list[0].
			for (int index = this.undoStack.Position - 1; index >= 0; --index)
				strArray[this.undoStack.Position - index - 1] = this.undoStack[index].DisplayName;
			return strArray;
		}

		internal void Undo()
		{
			if (!this.CanUndo)
				return;
			// The unit is undone before Position moves past it, so Current refers to this unit
			// while it runs.
			this.undoStack.Current.Undo();
			this.undoStack.Position = this.undoStack.Position + 1;
		}

		internal void Undo(int count)
		{
			for (int index = 0; index < count; ++index)
				this.Undo();
		}

		internal void Redo(int count)
		{
			for (int index = 0; index < count; ++index)
				this.Redo();
		}

		internal void Redo()
		{
			if (!this.CanRedo)
				return;
			// Redo steps Position back first and then calls Undo on that unit. A unit therefore
			// toggles between its two states each time it is performed.
			this.undoStack.Position = this.undoStack.Position - 1;
			this.undoStack.Current.Undo();
		}

		private void OnUndoing(EventArgs e)
		{
			++this._undoInProgress;
			if (this._undoInProgress != 1)
				return;
			EventHandler eventHandler = this.undoing;
			if (eventHandler == null)
				return;
			eventHandler((object)this, e);
		}

		private void OnUndone(EventArgs e)
		{
			--this._undoInProgress;
			if (this._undoInProgress != 0)
				return;
			EventHandler eventHandler = this.undone;
			if (eventHandler == null)
				return;
			eventHandler((object)this, e);
		}

		private void OnUndoListChanged(EventArgs e)
		{
			EventHandler eventHandler = this.undoListChanged;
			if (eventHandler == null)
				return;
			eventHandler((object)this, e);
		}

		/// <summary>
		/// Occurs when an undo in progress.
		/// </summary>
		public event EventHandler Undoing
		{
			add => this.undoing += value;
			remove => this.undoing -= value;
		}

		/// <summary>
		/// Occurs when an undo unit has completed.
		/// </summary>
		public event EventHandler Undone
		{
			add => this.undone += value;
			remove => this.undone -= value;
		}

		/// <summary>
		/// Occurs when the undo list is changed.
		/// </summary>
		public event EventHandler UndoListChanged
		{
			add => this.undoListChanged += value;
			remove => this.undoListChanged -= value;
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		public void Dispose()
		{
			if (this.isDisposed)
				return;
			if (this.host != null)
			{
				this.host.TransactionOpening -= this.TransactionOpeningHandler;
				this.host.TransactionClosed -= this.TransactionClosedHandler;
			}
			if (this.coreTransactionService != null)
				this.coreTransactionService.TransactionClosed -= this.CoreTransactionClosedHandler;
			if (this.notificationService != null)
			{
				this.notificationService.ComponentAdded -= this.ComponentAddedHandler;
				this.notificationService.ComponentRemoved -= this.ComponentRemovedHandler;
				this.notificationService.ComponentChanging -= this.ComponentChangingHandler;
				this.notificationService.ComponentChanged -= this.ComponentChangedHandler;
			}
			this.enabled = false;
			this.undoStack.ClearAll();
			// Clears every subscriber so no event reaches a listener after disposal.
			this.undone = (EventHandler)(this.undoing = (EventHandler)(this.undoListChanged = (EventHandler)null));
			this.isDisposed = true;
		}

		internal IDesignerHost DesignerHost => this.host;

		private void TransactionOpeningHandler(object sender, EventArgs e)
		{
			// A transaction is still tracked while Enabled is false, as long as an outer
			// transaction is open. The opening below turns Enabled off, so nested openings depend
			// on this check.
			if (this.UndoInProgress || !this.Enabled && this.currentTransactedActions == null)
				return;
			CoreTransactionOpeningEventArgs transactionOpenEventArg = e as CoreTransactionOpeningEventArgs;
			this.CreateTransactionUndoUnit(transactionOpenEventArg == null ? this.host.TransactionDescription : transactionOpenEventArg.TransactionDesctiption);
			// Disabling stops direct AddUndoUnit calls while the transaction collects changes.
			// Commit re-enables it only briefly to push the compound unit.
			this.Enabled = false;
		}

		private void CoreTransactionOpeningHandler(object sender, CoreTransactionOpeningEventArgs e)
		{
			// An opening with the same description as the current transaction is treated as the
			// same transaction, so it is not nested again.
			if (this.currentTransactedActions != null && this.currentTransactedActions.TransactionDescription == e.TransactionDesctiption)
				return;
			this.TransactionOpeningHandler((object)this, (EventArgs)e);
		}

		private void TransactionClosedHandler(object sender, DesignerTransactionCloseEventArgs e)
		{
			if (this.UndoInProgress)
				return;
			this.CompleteTransactionUndoUnit(e.TransactionCommitted);
			// Undo is re-enabled only when no enclosing transaction is still open.
			this.Enabled = this.currentTransactedActions == null;
		}

		private void CoreTransactionClosedHandler(object sender, CoreTransactionClosedEventArgs e)
		{
			// Only the close event that matches the current transaction's description completes
			// it.
			if (this.currentTransactedActions == null || this.currentTransactedActions.TransactionDescription != e.TransactionDesctiption)
				return;
			this.TransactionClosedHandler((object)this, e);
		}

		private void ComponentChangingHandler(object sender, ComponentChangingEventArgs e)
		{
			// Host notifications without a member are ignored here.
			if (sender is IDesignerHost && (e == null || e.Member == null))
			{
				return;
			}
			// Every unit on the stack is notified, including while an undo is running or no
			// transaction is open.
			foreach (UndoUnit unit in this.undoStack)
				unit.ComponentChanging(e);
			if (this.UndoInProgress || this.currentTransactedActions == null)
				return;
			// A change with no member on an undoable report item is recorded as a hierarchy change
			// of the whole item.
			if (e != null && e.Component is GrapeCity.ActiveReports.PageReportModel.ReportItem && UndoService.IsUndoable(e.Component) && e.Member == (MemberDescriptor)null)
				this.currentTransactedActions.Add(e.Component as ReportComponent, e.Member as PropertyDescriptor, (object)null, (object)null, UndoService.TransactionEvent.MultiLevelUpdate);
		}

		private void ComponentChangedHandler(object sender, ComponentChangedEventArgs e)
		{
			if (e.Component is IDesignTimeFilter rc)
			{
				// Properties that exist only at design time are never recorded.
				if (rc.IsDesignTimeOnly(e.Member))
					return;
			}
			foreach (UndoUnit unit in this.undoStack)
				unit.ComponentChanged(e);
			// Changes are recorded only during a transaction, only for property members, and only
			// when the value reference changes.
			if (this.UndoInProgress || this.currentTransactedActions == null || !(e.Member is PropertyDescriptor member) || e.OldValue == e.NewValue)
				return;
			object component = e.Component;
			IComponentInternal internalComponent = component as IComponentInternal;
			// Internal sited components are recorded by site name and type rather than by
			// reference, unless they ask to skip change tracking.
			if (internalComponent != null && ( internalComponent.Site != null) && !internalComponent.SkipComponentChanged)
			{
				this.currentTransactedActions.Add(new PropertyChangeUndoUnit(this.DesignerHost, internalComponent.Site.Name, component.GetType(), member.Name, e.OldValue, e.NewValue));
				return;
			}
			if (UndoService.IsUndoable(component))
				this.currentTransactedActions.Add(component as ReportComponent, member, e.OldValue, e.NewValue, UndoService.TransactionEvent.PropertyChange);
		}

		private void ComponentAddedHandler(object sender, ComponentEventArgs e)
		{
			// Host events are ignored except for page headers and footers.
			if (sender is IDesignerHost && !(e.Component is PageHeaderFooter))
			{
				return;
			}
			foreach (UndoUnit unit in this.undoStack)
				unit.ComponentAdded(e);
			// do not bother if an undo is in progress.
			if (this.UndoInProgress || this.currentTransactedActions == null)
				return;
			if (e != null && e.Component is ReportItem && UndoService.IsUndoable(e.Component))
				this.currentTransactedActions.Add(e.Component as ReportComponent, (PropertyDescriptor)null, (object)null, (object)null, UndoService.TransactionEvent.Add);
		}

		private void ComponentRemovedHandler(object sender, ComponentEventArgs e)
		{
			if (sender is IDesignerHost && !(e.Component is PageHeaderFooter))
			{
				return;
			}
			// A unit may discard itself from the stack in ComponentRemoved. The index is then
			// moved back so the next unit is not skipped.
			for (int index = 0; index < this.undoStack.Count; ++index)
			{
				UndoUnit unit = this.undoStack[index];
				unit.ComponentRemoved(e);
				if (!this.undoStack.Contains(unit))
					--index;
			}
			// do not bother if an undo is in progress.
			if (this.UndoInProgress || this.currentTransactedActions == null)
				return;
			if (e != null && e.Component is ReportItem && UndoService.IsUndoable(e.Component))
				this.currentTransactedActions.Add(e.Component as ReportComponent, (PropertyDescriptor)null, (object)null, (object)null, UndoService.TransactionEvent.Delete);
		}

		/// <summary>
		/// The report itself is always undoable. Other components must be sited and sit directly in
		/// a container, the report, a Tablix or a report section.
		/// </summary>
		private static bool IsUndoable(object component)
		{
			if (component is Report)
				return true;
			if (component is ReportComponent rptComponent)
			{
				if (rptComponent.Site != null)
					return rptComponent.Parent is IRdlContainer || rptComponent.Parent is Report || rptComponent.Parent is Tablix || rptComponent.Parent is ReportSection;
			}
			return false;
		}

		internal ReportComponent DeserializeFromString(IComponentSerializationService serializer, Stream stream, object originalComponent, string originalComponentName, IReportComponentContainer originalComponentParent)
		{
			// Localized resources of the old item are removed before the saved copy replaces it.
			DesignerHelpers.RemoveLocalizedResources(originalComponent as ReportItem);
			IReportComponent component = DesignerHelpers.DeserializeReportComponentWithoutSiting(this.host, serializer, stream, null);
			if (component == null)
				return (ReportComponent)null;
			else
				return RestoreComponent(component, originalComponent, originalComponentParent);
		}

		internal ReportComponent RestoreComponent(IComponent deserializedObject, object originalComponent, IReportComponentContainer originalComponentParent)
		{
			ReportItem oldRi = (originalComponent as ReportComponent) as ReportItem;
			string oldComponentName = oldRi?.Name;
			if (deserializedObject is ReportItem ri)
			{
				IReportItemCompositeDesigner parentDesigner = this.host.GetDesigner((IComponent)originalComponentParent) as IReportItemCompositeDesigner;
				if (parentDesigner != null)
				{
					// The parent designer swaps the restored item into the old item's place. If
					// the name differs, the designer's ComponentName shadow property is set to the
					// restored name.
					parentDesigner.ReplaceItem(oldRi, ri);
					if (oldComponentName != null)
						if (ri.Name != oldComponentName)
						{
							ReportComponentDesigner riDesigner = this.host.GetDesigner(ri) as ReportComponentDesigner;
							if (riDesigner != null)
								riDesigner.SetShadowProperty("ComponentName", ri.Name);
						}
				}
				else
					DesignerHelpers.SiteReportComponent(this.host, ri);

				ReportComponentDesigner designer = parentDesigner as ReportComponentDesigner;
				if (designer != null && designer.ControlGlyph != null)
				{
					// A restored fixed page can change the body size, so the body designer is
					// resized before the glyph area is redrawn.
					if (ri is FixedPage page)
						designer.ReportDesigner.UpdateBodyDesignerSize(page);
					designer.BehaviorService.Invalidate(designer.ControlGlyph.ClipBounds);
				}
				return ri;
			}
			return (ReportComponent)null;
		}

		internal static string GetNewDefaultName()
		{
			// Used when no path can be built, so every unnamed component gets a distinct name.
			return Guid.NewGuid().ToString().ToLower();
		}

		internal static string GetNameForComponent(object o)
		{
			if (o is Report)
				return UndoService.rootComponentName;
			if (o is Body)
				return UndoService.bodyName;
			PageHeaderFooter pg = o as PageHeaderFooter;
			if (pg != null)
				return UndoService.GetReportSectionName(pg).ToLower();
			// run up the tree and construct.  
			IReportComponent rc = o as IReportComponent;
			string suffix = string.Empty;
			// Suffixes collect from non-item components until the nearest ReportItem is found. For
			// example, a body style under item "t1" gives ".report.body.t1.style", lowercased.
			while (rc != null)
			{
				if (rc is ReportItem ri)
					return (UndoService.GetReportItemPathName(ri) + suffix).ToLower();
				suffix += "." + UndoService.GetComponentShortName(rc);
				rc = rc.Parent;
			}
			return UndoService.GetNewDefaultName();
		}

		internal static string GetDisplayNameForComponent(IComponent component)
		{
			if (component == null || component.Site == null)
				return string.Empty;
			string str = component.Site.Name;
			if (string.IsNullOrEmpty(str))
			{
				if (component is ReportItem reportItem)
					str = reportItem.Name;
				else if (component is Body)
					str = UndoService.bodyName;
				else if (component is PageHeaderFooter)
					str = UndoService.GetReportSectionName(component as PageHeaderFooter);
				else
					str = component.GetType().ToString();
			}
			// Only the text after the last dot is kept. For example, ".report.body" becomes
			// "body", and a name that ends in a dot gives an empty string.
			int startIndex = str.LastIndexOf('.');
			if (startIndex >= 0)
			{
				if (startIndex == str.Length - 1)
					return string.Empty;
				str = str.Substring(startIndex + 1);
			}
			return str;
		}

		private static string GetReportItemPathName(ReportItem ri)
		{
			if (ri == null)
				return string.Empty;
			string str = string.Empty;
			// Builds the path from the item outward and stops at the first Body or page section.
			// For example, item "b" in item "a" in the body gives ".report.body.a.b".
			for (; ri != null; ri = UndoService.GetReportItemParent(ri) as ReportItem)
			{
				str = "." + ri.Name + str;
				IReportComponentContainer containerForItem = UndoService.GetReportItemParent(ri);
				if (containerForItem is Body)
				{
					str = UndoService.bodyName + str;
					break;
				}
				if (containerForItem is PageHeaderFooter)
				{
					str = UndoService.GetReportSectionName(containerForItem as PageHeaderFooter) + str;
					break;
				}
			}
			return str;
		}

		private static IReportComponentContainer GetReportItemParent(ReportItem ri)
		{
			if (ri == null)
				return (IReportComponentContainer)null;
			// Skips containers that are not report items, so the path includes only items, the
			// body and page sections.
			for (IReportComponentContainer reportComponentContainer = ri.Parent; reportComponentContainer != null; reportComponentContainer = reportComponentContainer.Parent)
			{
				if (reportComponentContainer is Body || reportComponentContainer is PageHeaderFooter || reportComponentContainer is ReportItem)
					return reportComponentContainer;
			}
			return (IReportComponentContainer)null;
		}

		private static string GetComponentShortName(IReportComponent rc)
		{
			return UndoService.GetDisplayNameForComponent((IComponent)rc);
		}

		internal static string GetReportSectionName(PageHeaderFooter rsp)
		{
			if (rsp == null)
				return UndoService.GetNewDefaultName();
			// A section counts as the header unless it is its page's footer.
			if (!(rsp.Parent is ReportSectionPage parent))
				return UndoService.GetNewDefaultName();
			if (parent.PageFooter != rsp)
				return UndoService.headerName;
			return UndoService.footerName;
		}

		private void CreateTransactionUndoUnit(string description)
		{
			// The outer transaction is saved so that its changes resume collecting once the inner
			// one closes.
			if (this.currentTransactedActions != null)
				this.transactedActionsStack.Push(currentTransactedActions);
			this.currentTransactedActions = new TransactedActions(this, description);
		}

		private void CompleteTransactionUndoUnit(bool commit)
		{
			if (this.currentTransactedActions == null)
				return;
			if (commit)
				this.currentTransactedActions.Commit();
			else
				this.currentTransactedActions.Cancel();
			// The enclosing transaction becomes current again, or none when the outermost
			// transaction has closed.
			this.currentTransactedActions = this.transactedActionsStack.Count > 0 ? this.transactedActionsStack.Pop() as UndoService.TransactedActions : (TransactedActions)null;
		}

		internal UndoUnit Peek()
		{
			UndoUnit undoUnit = null;
			// Index 0 is the newest unit, even if it is currently undone.
			if (undoStack.Count > 0)
				undoUnit = undoStack[0];
			return undoUnit;
		}

		internal int UndoCount => this.undoStack.Count - this.undoStack.Position;

		internal int RedoCount => this.undoStack.Position;

		internal void Clear()
		{
			undoStack.ClearAll();
		}
	}
}
