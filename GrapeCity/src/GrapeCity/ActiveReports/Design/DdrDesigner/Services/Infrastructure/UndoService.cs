using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.IO;
using System.Linq;

using GrapeCity.ActiveReports.Design.Win.Internal;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;
using ComponentChangingEventArgs = System.ComponentModel.Design.ComponentChangingEventArgs;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    /// <summary>
    /// Class is responsible for logging actions in the Designer so that user could perform "undo" command to rollback those actions.
    /// </summary>
    public sealed class UndoService : IDisposable
    {
        #region UndoUnit
        /// <summary>
        /// Object denotes basic element of "Undo" stack - each designer' action is being put to "Undo" stack as an instance of UndoUnit. 
        /// </summary>
        public abstract class UndoUnit
        {
            private readonly bool _isEmpty;
            private readonly string _name;
            private readonly UndoService _undoService;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="undoService">The designer's <see cref="UndoService"/> instance.</param>
            /// <param name="name">The action name.</param>
            protected UndoUnit(UndoService undoService, string name)
            {
                if (undoService == null)
                {
                    new ArgumentNullException("undoService");
                }
                this._undoService = undoService;
                _name = name;
                _isEmpty = true;
            }

            /// <summary>Returns true if undounit is empty(i.e. contains no actions to undo).</summary>
            public virtual bool IsEmpty
            {
                get { return _isEmpty; }
            }

            /// <summary>Returns undounit's name.</summary>
            public string Name
            {
                get { return _name; }
            }

            /// <summary>Returns underlying <see cref="UndoService" /> instance.</summary>
            protected UndoService UndoService
            {
                get { return _undoService; }
            }

            /// <summary>Must be overridden to return undounit's name that has to be displayed in Undo list's popup.</summary>
            public abstract string DisplayName { get; }

            /// <summary>Closes undounit so that it will not be processed further.</summary>
            public virtual void Close()
            {
            }

            /// <summary>Called when the designer' component has been added. Use ComponentAdded event instead of overriding this member.</summary>
            /// <param name="e"><see cref="ComponentEventArgs" /> instance.</param>
            public virtual void ComponentAdded(ComponentEventArgs e)
            {
            }

            /// <summary>Called just before the designer' component has been added. Use ComponentAdding event instead of overriding this member.</summary>
            /// <param name="e"><see cref="ComponentEventArgs" /> instance.</param>
            public virtual void ComponentAdding(ComponentEventArgs e)
            {
            }

            /// <summary>Called when the designer's component has been changed. Use ComponentChanged event instead of overriding this member.</summary>
            /// <param name="e"><see cref="ComponentChangedEventArgs" /> instance.</param>
            public virtual void ComponentChanged(ComponentChangedEventArgs e)
            {
            }

            /// <summary>Called just before the designer's component is changed. Use ComponentChanging event instead of overriding this member.</summary>
            /// <param name="e"><see cref="ComponentChangingEventArgs" /> instance.</param>
            public virtual void ComponentChanging(ComponentChangingEventArgs e)
            {
            }

            /// <summary>Called when the designer' component has been removed. Use ComponentRemoved event instead overriding this member.</summary>
            /// <param name="e"><see cref="ComponentEventArgs" /> instance.</param>
            public virtual void ComponentRemoved(ComponentEventArgs e)
            {
            }

            /// <summary>Called just before the designer' component has been removed. Use ComponentRemoving event instead of overriding this member.</summary>
            /// <param name="e"><see cref="ComponentEventArgs" /> instance.</param>
            public virtual void ComponentRemoving(ComponentEventArgs e)
            {
            }

            /// <summary>Called when the designer' component has been renamed. Use ComponentRenamed event instead of overriding this member.</summary>
            /// <param name="e"><see cref="ComponentRenameEventArgs" /> instance.</param>
            public virtual void ComponentRename(ComponentRenameEventArgs e)
            {
            }

            /// <summary>Returns a service from the service provider of the underlying <see cref="UndoService" />.</summary>
            /// <param name="serviceType">The type of service.</param>
            /// <returns>The service object.</returns>
            protected object GetService(Type serviceType)
            {
                return _undoService._serviceProvider.GetService(serviceType);
            }

            /// <summary>Returns a string representation of undounit (it is undounit's name).</summary>
            public override string ToString()
            {
                return Name;
            }

            /// <summary>Call to execute Undo operation.</summary>
            public void Undo()
            {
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

            /// <summary>Must be overridden to define undounit's undo behavior. NOTE: never call <see cref="UndoService" />' OnUndoing and OnUndone - they are called by this (base) class.</summary>
            protected abstract void UndoCore();

        }
        #endregion

        #region fields
        private bool enabled;
        private int _undoInProgress;

        private EventHandler rdg;
        private EventHandler rdi;
        private EventHandler rdj;
        private bool isDisposed;

        private IServiceProvider _serviceProvider;
        private IDesignerHost host;
        private DesignerTransactionService coreTransactionService;
        private CoreNotificationService notificationService;
        private const string rootComponentName = ".report";
        private const string bodyName = ".report.body";
        private const string headerName = ".report.header";
        private const string footerName = ".report.footer";
        private TransactedActions currentTransactedActions;
        private readonly Stack transactedActionsStack;
        private UndoStack undoStack;
        #endregion

        #region UndoStack
        /// <summary>
        /// Newest unit is at index 0. Entries before Position have been undone and are available
        /// for redo. Entries from Position onward can be undone. For example, with Count 5 and
        /// Position 2, two redo steps and three undo steps are available.
        /// </summary>
        private sealed class UndoStack : IEnumerable
        {
            private readonly UndoService undoService;
            private readonly ArrayList list;
            private int position;

            public UndoStack(UndoService u)
            {
                if (u == null)
                {
                    throw new ArgumentNullException("undoService");
                }
                undoService = u;
                list = new ArrayList();
                position = 0;
            }

            public IEnumerator GetEnumerator()
            {
                return list.GetEnumerator();
            }

            public UndoUnit this[int index]
            {
                get { return list[index] as UndoUnit; }
            }

            public bool Contains(UndoUnit unit)
            {
                return list.Contains(unit);
            }

            public int Position
            {
                get { return position; }
                set
                {
                    // Position may equal Count, which means nothing is left to undo. Current then
                    // returns null.
                    if (value < 0 || value > list.Count)
                    {
                        throw new ArgumentOutOfRangeException("value", "Invalid stack position.");
                    }
                    position = value;
                }
            }

            public int Count
            {
                get { return list.Count; }
            }

            public UndoUnit Current
            {
                get
                {
                    if (position < 0 || position >= list.Count)
                    {
                        return null;
                    }

                    return list[position] as UndoUnit;
                }
            }

            public void Add(UndoUnit unit)
            {
                if (unit.Name == "Code")
                    return;
                // A new unit drops every redo entry (indices 0 to Position-1) before being
                // inserted at the front. The redo history is lost once a new action is recorded.
                ClearStack(0);
                list.Insert(0, unit);
                undoService.OnUndoListChanged(EventArgs.Empty);
            }

            public void Discard(UndoUnit unit)
            {
                // The unit must be in the list. An index of -1 would make RemoveAt throw.
                int parsedLocation = list.IndexOf(unit);
                unit.Close();
                list.RemoveAt(parsedLocation);
                // Removing an entry before Position shifts Position down by one to keep
                // pointing at the same logical unit. The value is clamped at 0.
                if (position > parsedLocation)
                {
                    position = Math.Max(0, position - 1);
                }

                undoService.OnUndoListChanged(EventArgs.Empty);
            }

            public void ClearAll()
            {
                foreach (UndoUnit u in list)
                {
                    u.Close();
                }

                list.Clear();
                position = 0;
                undoService.OnUndoListChanged(EventArgs.Empty);
            }

            private void ClearStack(int index)
            {
                // Walk backwards through the stack
                for (int i = position - 1; i >= index; i--)
                {
                    (list[i] as UndoUnit).Close();
                    list.RemoveAt(i);
                }
                position = index;
            }
        }
        #endregion

        #region TransactedActions
        private enum TransactionEvent
        {
            None = 0,
            PropertyChange,
            Add,
            Delete,
            MultiLevelUpdate
        }

        private sealed class TransactedActions
        {
            private readonly UndoService _undoService;

            private readonly int _undoStackSize;

            public string TransactionDescription { get; private set; }

            internal readonly List<IUndoableChange> _changes = new List<IUndoableChange>();

            public TransactedActions(UndoService undoService, string transactionDescription)
            {
                _undoService = undoService;
                TransactionDescription = transactionDescription;
                // Records how many undoable units existed when the transaction opened, so Cancel
                // can undo and discard any units added to the stack while the transaction ran.
                _undoStackSize = undoService.undoStack.Count - undoService.undoStack.Position;
            }

            public void Add(IUndoableChange changeForUndo)
            {
                if (changeForUndo == null) throw new ArgumentNullException("change");
                _changes.Add(changeForUndo);
            }

            public void Commit()
            {
                // A non-empty stack means this set is nested in an outer transaction. Its changes
                // join the outer set and are neither completed nor pushed as a separate undo step.
                if (_undoService.transactedActionsStack.Count > 0)
                {
                    TransactedActions outerTransactedActions = (TransactedActions)_undoService.transactedActionsStack.Peek();
                    // if outer transaction still in progress, just add the passed transacted action to the list so it
                    // becomes part of the larger transacted action set
                    foreach (IUndoableChange change in _changes)
                    {
                        outerTransactedActions.Add(change);
                    }
                }
                else
                {
                    // Flush the transaction to the undo stack
                    foreach (IUndoableChange change in _changes)
                    {
                        // Each change is told it is complete before it is wrapped into one
                        // composite unit.
                        change.OnChangeComplete();
                    }
                    // An empty transaction adds nothing, so no blank entry appears in the undo
                    // list.
                    if (_changes.Count > 0)
                    {
                        // The service is normally disabled while a transaction is open, and
                        // AddUndoUnit ignores units when disabled. Enabling it temporarily lets
                        // the composite step through, and the finally block restores the previous
                        // state.
                        bool oldEnabled = _undoService.Enabled;
                        _undoService.Enabled = true;
                        try
                        {
                            CompositeUndoUnit changeGroup = new CompositeUndoUnit(_undoService, TransactionDescription, _changes);
                            _undoService.AddUndoUnit(changeGroup);
                        }
                        finally
                        {
                            _undoService.Enabled = oldEnabled;
                        }
                    }
                }
            }

            public void Cancel()
            {
                DesignSelectionService selectionService;
                // Raises Undoing before the selection service is fetched and before anything is
                // rolled back. This makes UndoInProgress true, so change notifications caused by
                // the rollback are not recorded.
                _undoService.OnUndoing(EventArgs.Empty);
                //this must be called before Discard/Rollback
                selectionService = _undoService.DesignerHost.GetService(typeof(ISelectionService)) as DesignSelectionService;
                try
                {
                    //Undo undo-units that were done while performing rollbacked actions
                    while ((_undoService.undoStack.Count - _undoService.undoStack.Position) > _undoStackSize)
                    {
                        UndoUnit undoUnit = _undoService.undoStack.Current;
                        undoUnit.Undo();
                        _undoService.undoStack.Discard(undoUnit);
                    }

                    // During "rollbacked action" all actions were performed in original order. We will undo them from the end of the list (to be safe).
                    for (int i = _changes.Count - 1; i >= 0; i--)
                    {
                        IUndoableChange change = _changes[i];
                        change.OnChangeRollback();
                        change.Dispose();
                    }
                }
                finally
                {
                    // Always balances the OnUndoing call above, even if a rollback throws. This
                    // keeps the undo-in-progress counter from staying above zero.
                    _undoService.OnUndone(EventArgs.Empty);
                    if (selectionService != null)
                        selectionService._suppressUpdate = false;
                }
                // Runs only when rollback finished without throwing. After an exception the
                // changes stay in the list.
                _changes.Clear();
            }

            static bool IsInContainer(IReportComponentContainer container, ReportComponent item)
            {
                if (container == null || item == null)
                    return false;

                // Walks up the Parent chain, so any ancestor counts, not only the direct parent.
                IReportComponentContainer cont = item.Parent;
                while (cont != null)
                {
                    if (cont == container)
                        return true;
                    cont = cont.Parent;
                }

                return false;
            }

            private bool IsItemContained(ReportComponent item, System.ComponentModel.IComponent container)
            {
                if (container == null || item == null)
                    return false;
                if (IsInContainer(container as IReportComponentContainer, item))
                    return true;

                // Falls back to the designer hierarchy when the model Parent chain does not link
                // the two components.
                ReportComponentDesigner counterDesigner = _undoService.host.GetDesigner(container) as ReportComponentDesigner;
                ReportComponentDesigner compDesigner = _undoService.host.GetDesigner(item) as ReportComponentDesigner;

                if (counterDesigner == null || compDesigner == null)
                    return false;

                return ReportDesignHelpers.IsParentOf(counterDesigner, compDesigner);
            }

            private bool ItemIsInTransactionScope(ReportComponent item)
            {
                if (item == null)
                    return false;

                // Only TransactedChange entries marked CompleteComponent count as covering their
                // contained items.
                return _changes.OfType<TransactedChange>().Any(i => i.CompleteComponent && IsItemContained(item, i.Component));
            }

            private void RemoveContainedItems(ReportComponent item)
            {
                for (int i = 0; i < _changes.Count; ++i)
                {
                    TransactedChange entry = _changes[i] as TransactedChange;
                    if (entry != null && IsItemContained(entry.Component as ReportComponent, item))
                    {
                        // The decrement cancels the loop increment, so the element that moved into
                        // slot i is still examined.
                        _changes.RemoveAt(i--); //By the next pass it should be pointing at the next item
                    }
                }
            }

            private void ReplaceAllEntries(TransactedChange newEntry)
            {
                for (int i = 0; i < _changes.Count; ++i)
                {
                    TransactedChange entry = _changes[i] as TransactedChange;
                    if (entry != null && entry.Component == newEntry.Component)
                    {
                        _changes.RemoveAt(i--); //By the next pass it should be pointing at the next item
                    }
                }
                _changes.Add(newEntry);
            }

            public void Add(ReportComponent item, PropertyDescriptor prop, object oldValue, object newValue, TransactionEvent evt)
            {
                // Skips items already covered by a whole-component entry in this transaction (the
                // item itself or something inside it). That entry will restore them anyway.
                if (item == null || ItemIsInTransactionScope(item))
                    return;

                switch (evt)
                {
                    // A change with no member replaces every earlier entry for the same component
                    // with one snapshot-style edit entry.
                    case TransactionEvent.MultiLevelUpdate:
                        ReplaceAllEntries(new ComponentEditChange(_undoService, item as ReportItem));
                        break;
                    case TransactionEvent.PropertyChange:
                        _changes.Add(new PropertyChange(_undoService, item, prop, oldValue, newValue));
                        break;
                    case TransactionEvent.Add:
                    case TransactionEvent.Delete:
                        // When an item is added, earlier entries for components inside it are
                        // dropped, since undoing the add removes them along with it.
                        if (evt == TransactionEvent.Add)
                            RemoveContainedItems(item);
                        _changes.Add(new GrapeCity.ActiveReports.Design.Win.Internal.ComponentUndoUnit(_undoService, item as ReportItem, evt == TransactionEvent.Add));
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Constructs the UndoService class.
        /// </summary>
        public UndoService()
        {
            transactedActionsStack = new Stack();
        }

        /// <summary>
        /// Initializes the undo service.
        /// </summary>
        public void Initialize(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            _serviceProvider = serviceProvider;

            this.enabled = true;
            this.undoStack = new UndoStack(this);

            host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
            {
                host.TransactionOpening += new EventHandler(TransactionOpeningHandler);
                host.TransactionClosed += new DesignerTransactionCloseEventHandler(TransactionClosedHandler);
            }

            // Hook up component change notification.
            notificationService = serviceProvider.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
            if (notificationService != null)
            {
                notificationService.ComponentChanging += new ComponentChangingEventHandler(ComponentChangingHandler);
                notificationService.ComponentChanged += new ComponentChangedEventHandler(ComponentChangedHandler);
                notificationService.ComponentAdded += new ComponentEventHandler(ComponentAddedHandler);
                notificationService.ComponentRemoved += new ComponentEventHandler(ComponentRemovedHandler);
            }

            coreTransactionService = serviceProvider.GetService(typeof(DesignerTransactionService)) as DesignerTransactionService;

            if (coreTransactionService != null)
            {
                coreTransactionService.TransactionClosed += CoreTransactionClosedHandler;
            }
        }

        /// <summary>Returns true if Designer accepts for logging actions and user can perform "Undo" command that is reverting changes made in Designer.</summary>
        public bool Enabled { get { return enabled; } set { enabled = value; } }

        /// <summary>Returns whether an undo unit is currently in the process of doing its undo process. Returns true if inside an undo or a redo operation, otherwise returns false.</summary>
        public bool UndoInProgress { get { return this._undoInProgress > 0; } }

        /// <summary>Returns true if an undo unit can be added to the undo stack.</summary>
        public bool CanAddUndoUnit
        {
            get { return !UndoInProgress && Enabled; }
        }

        /// <summary>Add a UndoUnit to the undo stack.</summary>
        /// <param name="unit">The <see cref="UndoUnit" /> to add to the undo stack.</param>
        public void AddUndoUnit(UndoUnit unit)
        {
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }
            if (!Enabled) { return; }
            if (UndoInProgress)
            {
                return;
            }
            undoStack.Add(unit);
        }

        /// <summary>Discards the specified undounit.</summary>
        /// <param name="unit">The <see cref="UndoUnit" /> to discard from the undo stack.</param>
        public void DiscardUndoUnit(UndoUnit unit)
        {
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }
            // While an undo is running, the unit currently being undone is kept. Any other unit is
            // discarded at once.
            if (UndoInProgress)
            {
                if (unit == undoStack.Current) // If the last undo unit is the unit we're undoing, then we want to close it, but still discard it later
                {
                    return;
                }
            }
            undoStack.Discard(unit);
        }


        /// <summary>Returns true if a transacted undo set is currently building.</summary>
        internal bool HasTransactedActions
        {
            get { return currentTransactedActions != null; }
        }

        /// <summary>Returns true if a redo operation is possible.</summary>
        internal bool CanRedo
        {
            get { return (Enabled && !UndoInProgress && HasRedoList); }
        }

        /// <summary>Returns true if an undo operation is possible.</summary>
        internal bool CanUndo
        {
            get { return (Enabled && !UndoInProgress && HasUndoList); }
        }

        /// <summary>Returns true if there is something on the undo stack that can be undone.</summary>
        internal bool HasUndoList
        {
            get { return undoStack.Position < undoStack.Count; }
        }

        /// <summary>Returns true if there is something on the redo stack that can be redone (i.e. undone's undo).</summary>
        internal bool HasRedoList
        {
            get { return undoStack.Position > 0; }
        }

        internal string[] GetUndoListNames()
        {
            if (!HasUndoList)
            {
                return new string[] { };
            }
            // Undo names run from Position toward the oldest unit, so slot 0 is the next unit to
            // undo.
            string[] names = new String[undoStack.Count - undoStack.Position];
            for (int i = 0; i < names.Length; ++i)
            {
                names[i] = undoStack[undoStack.Position + i].DisplayName;
            }
            return names;
        }

        internal string[] GetRedoListNames()
        {
            if (!HasRedoList)
            {
                return new string[] { };
            }
            string[] names = new string[undoStack.Position];
            // Redo names are listed nearest-first: index Position-1 goes to slot 0. For example,
            // with Position 3, slots 0, 1 and 2 take units 2, 1 and 0.
            for (int i = undoStack.Position - 1; i >= 0; --i)
            {
                names[undoStack.Position - i - 1] = undoStack[i].DisplayName;
            }
            return names;
        }

        internal void Undo()
        {
            if (!CanUndo)
            {
                return;
            }

            // Undo runs the unit at Position and then moves Position past it, turning that unit
            // into a redo entry.
            undoStack.Current.Undo();
            undoStack.Position++;
        }

        /// <summary>
        /// Each step rechecks CanUndo, so asking for more steps than exist stops quietly at the end
        /// of the list.
        /// </summary>
        internal void Undo(int a)
        {
            int i = 0;
            while (i < a)
            {
                Undo(); i++;
            }
        }

        /// <summary>
        /// Each step rechecks CanRedo, so a count larger than the redo list stops at its end.
        /// </summary>
        internal void Redo(int a)
        {
            int i = 0;
            while (i < a)
            {
                Redo(); i++;
            }
        }

        internal void Redo()
        {
            if (!CanRedo)
            {
                return;
            }
            // Redo steps back first and then calls Undo on the same unit, so each unit's UndoCore
            // must toggle between both states.
            undoStack.Position--;
            undoStack.Current.Undo();
        }

        private void OnUndoing(EventArgs e)
        {
            // A counter rather than a flag lets undos nest, for example a composite unit undoing
            // inner units. Undoing is raised only on the outermost entry.
            _undoInProgress++;
            if (_undoInProgress != 1)
            {
                return;
            }
            EventHandler undoingHandler = rdg;
            if (undoingHandler != null)
            {
                undoingHandler(this, e);
            }
        }

        private void OnUndone(EventArgs e)
        {
            _undoInProgress--;
            // Undone fires only when the outermost undo finishes.
            if (_undoInProgress != 0) { return; }
            EventHandler undoneHandler = rdi;
            if (undoneHandler != null)
            {
                undoneHandler(this, e);
            }
        }

        private void OnUndoListChanged(EventArgs e)
        {
            EventHandler undoListChangedHandler = rdj;
            if (undoListChangedHandler != null)
            {
                undoListChangedHandler(this, e);
            }
        }

        /// <summary>Raised right before Undo() is executed.</summary>
        public event EventHandler Undoing
        {
            add
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.rdg;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(previousHandler, value);
                    // Lock-free add: the combined delegate is retried until no other thread has
                    // replaced the handler field in between.
                    currentHandler = (EventHandler)System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.rdg, newHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.rdg;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = (EventHandler)System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.rdg, newHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
        }

        /// <summary>Raised right after Undo() finished execution.</summary>
        public event EventHandler Undone
        {
            add
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.rdi;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler = (EventHandler)System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.rdi, newHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.rdi;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = (EventHandler)System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.rdi, newHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
        }

        /// <summary>Raised when undo list is changed - as a rule, after new undo unit is added or undo unit discarded. Allows to update designer's UI so that user can view new (or old) items in Undo list popup.</summary>
        public event EventHandler UndoListChanged
        {
            add
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.rdj;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler = (EventHandler)System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.rdj, newHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.rdj;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = (EventHandler)System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.rdj, newHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
        }

        #region IDisposable Members
        /// <summary>Disposes UndoService instance and its resources.</summary>
        public void Dispose()
        {
            if (isDisposed) { return; }
            if (host != null)
            {
                host.TransactionOpening -= new EventHandler(TransactionOpeningHandler);
                host.TransactionClosed -= new DesignerTransactionCloseEventHandler(TransactionClosedHandler);
            }

            if (coreTransactionService != null)
            {
                this.coreTransactionService.TransactionClosed -= CoreTransactionClosedHandler;
            }

            if (notificationService != null)
            {
                notificationService.ComponentAdded -= new ComponentEventHandler(ComponentAddedHandler);
                notificationService.ComponentRemoved -= new ComponentEventHandler(ComponentRemovedHandler);
                notificationService.ComponentChanging -= new ComponentChangingEventHandler(ComponentChangingHandler);
                notificationService.ComponentChanged -= new ComponentChangedEventHandler(ComponentChangedHandler);
            }

            enabled = false;
            // Each unit is closed and the list is emptied before the handler fields are cleared,
            // so UndoListChanged still reaches its subscribers during disposal.
            undoStack.ClearAll();
            rdg = rdi = this.rdj = null;
            isDisposed = true;
        }
        #endregion

        internal IDesignerHost DesignerHost { get { return host; } }

        private void TransactionOpeningHandler(object sender, EventArgs e)
        {
            // Does not record during undo, or when undo is disabled and no transaction is open.
            // When a transaction is already open, a nested one is still tracked even though the
            // service is then disabled.
            if (UndoInProgress || (!Enabled && (currentTransactedActions == null)))
            {
                return;
            }

            TransactionDescriptionArgs ce = e as TransactionDescriptionArgs;

            this.CreateTransactionUndoUnit(ce == null ? this.host.TransactionDescription : ce.TransactionDesctiption);
            // Direct AddUndoUnit calls are ignored while a transaction is open. Everything goes
            // into the transacted set instead.
            this.Enabled = false;
        }

        private void CoreTransactionOpeningHandler(object sender, TransactionDescriptionArgs e)
        {
            // Ignores the core opening notice when it repeats the description of the transaction
            // already open, so the same transaction is not opened twice.
            if ((currentTransactedActions == null) || (currentTransactedActions.TransactionDescription != e.TransactionDesctiption))
            {
                this.TransactionOpeningHandler(this, e);
            }
        }

        private void TransactionClosedHandler(object sender, DesignerTransactionCloseEventArgs e)
        {
            if (UndoInProgress)
            {
                return;
            }

            CompleteTransactionUndoUnit(e.TransactionCommitted);
            // Re-enables adding units only after the outermost transaction has closed.
            Enabled = (currentTransactedActions == null);
        }

        private void CoreTransactionClosedHandler(object sender, TransactionCloseEventArgs e)
        {
            // Only closes the transaction when the description matches the current one. Other core
            // closes are ignored.
            if ((currentTransactedActions == null) || (currentTransactedActions.TransactionDescription != e.TransactionDesctiption))
            {
                return;
            }

            this.TransactionClosedHandler(this, e);
        }

        /// <summary>
        /// Handles the ComponentChanging event.
        /// </summary>
        private void ComponentChangingHandler(object sender, ComponentChangingEventArgs e)
        {
            // Messages from the designer host itself are only processed when they name the changed member.
            if (sender is IDesignerHost)
            {
                if ((e == null) || (e.Member == null))
                    return;
            }

            // Allow all undo units to perform any pre-changing operations.
            foreach (UndoUnit unit in undoStack)
            {
                unit.ComponentChanging(e);
            }

            // If we're in the middle of an undo, we don't want anything added to the undo stack for controlchanging events - these events should handle these on their own.
            if (UndoInProgress || (currentTransactedActions == null))
            {
                return;
            }

            // Only member-less changes on undoable report items are recorded here, as
            // whole-component edits. Member changes are recorded from ComponentChanged with their
            // old and new values.
            if ((e != null) && (e.Component is ReportItem) && IsUndoable(e.Component) && (e.Member == null))
            {
                currentTransactedActions.Add(e.Component as ReportComponent, e.Member as PropertyDescriptor, null, null, TransactionEvent.MultiLevelUpdate);
            }
        }

        /// <summary>
        /// Handles the ComponentChanged event.
        /// </summary>
        private void ComponentChangedHandler(object sender, ComponentChangedEventArgs e)
        {
            if (e.Component is IDesignTimeOnlyComponent &&
                ((IDesignTimeOnlyComponent)e.Component).IsDesignTimeOnly(e.Member))
            {
                return;
            }

            // Allow all undo units to perform any post-changing operations.
            foreach (UndoUnit unit in undoStack)
            {
                unit.ComponentChanged(e);
            }

            // If we're in the middle of an undo, we don't want anything added to the undo stack.
            if (UndoInProgress || (currentTransactedActions == null))
            {
                return;
            }

            PropertyDescriptor prop = e.Member as PropertyDescriptor;
            // A property change where old and new values are the same object is not recorded.
            if (prop == null || e.OldValue == e.NewValue)
            {
                return;
            }

            Object c = e.Component;

            IComponentInternal compInt = c as IComponentInternal;
            // Internal components with a site are recorded by site name and type, not by object
            // reference. This lets the value be reapplied to whatever instance carries that name
            // later.
            if (compInt != null && compInt.Site != null && !compInt.SkipComponentChanged)
            {
                currentTransactedActions.Add(new PropertyValueUndoUnit(this.DesignerHost, compInt.Site.Name, c.GetType(), prop.Name, e.OldValue, e.NewValue));
            }
            else
            {
                if (IsUndoable(c))
                {
                    currentTransactedActions.Add(c as ReportComponent, prop, e.OldValue, e.NewValue, TransactionEvent.PropertyChange);
                }
            }
        }

        /// <summary>
        /// Handles the ComponentAdded event.
        /// </summary>
        private void ComponentAddedHandler(object sender, ComponentEventArgs e)
        {
            if (sender is IDesignerHost)
            {
                // From the designer host, only header and footer additions are handled. Other host
                // notifications are ignored here.
                if (e.Component is PageHeaderFooter == false)
                    return;
            }

            // Allow all undo units to perform any post-addition operations.
            foreach (UndoUnit unit in undoStack)
            {
                unit.ComponentAdded(e);
            }

            // If we're in the middle of an undo, we don't want anything added to the undo stack.
            if (UndoInProgress || (currentTransactedActions == null))
            {
                return;
            }

            if ((e != null) && e.Component is ReportItem && IsUndoable(e.Component))
            {
                currentTransactedActions.Add(e.Component as ReportComponent, null, null, null, TransactionEvent.Add);
            }
        }

        /// <summary>
        /// Handles the ComponentRemoved event.
        /// </summary>
        private void ComponentRemovedHandler(object sender, ComponentEventArgs e)
        {
            if (sender is IDesignerHost)
            {
                if (e.Component is PageHeaderFooter == false)
                    return;
            }

            // Allow all undo units to perform any post-removal operations.
            for (int i = 0; i < undoStack.Count; ++i)
            {
                UndoUnit unit = undoStack[i];
                unit.ComponentRemoved(e);
                if (undoStack.Contains(unit) == false)
                    i--;
            }

            // If we're in the middle of an undo, we don't want anything added to the undo stack.
            if (UndoInProgress || (currentTransactedActions == null))
            {
                return;
            }

            if ((e != null) && e.Component is ReportItem && IsUndoable(e.Component))
            {
                currentTransactedActions.Add(e.Component as ReportComponent, null, null, null, TransactionEvent.Delete);
            }
        }

        /// <summary>
        /// Checks whether a specified object is undoable from the Designer.
        /// </summary>
        private static bool IsUndoable(Object o)
        {
            if (o is Report)
            {
                return true;
            }
            ReportComponent c = o as ReportComponent;
            if (c != null && c.Site != null)
            {
                // A component with a site is undoable only when its direct parent is one of these
                // container kinds.
                return ((c.Parent is IRdlContainer) || (c.Parent is Report) || (c.Parent is Tablix) || (c.Parent is ReportSection));
            }
            return false;
        }

        /// <summary>
        /// Deserializes component from stream without setting the Site property.
        /// </summary>
        internal ReportComponent DeserializeFromString(IComponentSerializationService binaryFormatter, Stream stream, Object targetComponent, string layout, IReportComponentContainer container)
        {
            // Clean localized texts before deserialization.
            ReportDesignHelpers.RemoveLocalizedResources(targetComponent as ReportItem);
            IReportComponent comp = ReportDesignHelpers.DeserializeReportComponentWithoutSiting(host, binaryFormatter, stream, null);
            if (comp == null)
            {
                return null;
            }
            return RestoreComponent(comp, targetComponent, container);
        }

        /// <summary>
        /// Restore a component already deserialized.
        /// </summary>
        internal ReportComponent RestoreComponent(System.ComponentModel.IComponent comp, Object targetComponent, IReportComponentContainer container)
        {
            ReportItem oldReportItem = targetComponent as ReportComponent as ReportItem;
            string name = oldReportItem?.Name;
            ReportItem reportItem = comp as ReportItem;
            if (reportItem != null)
            {
                IReportItemCompositeDesigner parentDesigner = host.GetDesigner(container) as IReportItemCompositeDesigner;
                if (parentDesigner != null)
                {
                    parentDesigner.ReplaceItem(oldReportItem, reportItem);
                    // When replacement gives the restored item a different name, the designer's
                    // ComponentName shadow property is set to the new name.
                    if (name != null && reportItem.Name != name)
                    {
                        ReportComponentDesigner rcd = host.GetDesigner(reportItem) as ReportComponentDesigner;
                        if (rcd != null)
                        {
                            rcd.SetShadowProperty("ComponentName", reportItem.Name);
                        }
                    }
                }
                else
                {
                    // With no composite parent designer, the item is sited directly on the host
                    // instead of replacing an old item.
                    ReportDesignHelpers.SiteReportComponent(host, reportItem);
                }
                // Updates the size of designer and selection frame when undoing/redoing property changes of body.
                if ((parentDesigner as ReportComponentDesigner)?.ControlGlyph != null)
                {
                    if (reportItem is FixedPage fp)
                        (parentDesigner as ReportComponentDesigner).ReportDesigner.UpdateBodyDesignerSize(fp);
                    // Updates the selection frame.
                    (parentDesigner as ReportComponentDesigner).BehaviorService.Invalidate(
                        (parentDesigner as ReportComponentDesigner).ControlGlyph.ClipBounds);
                }
                return reportItem;
            }

            return null;
        }

        internal static String GetNewDefaultName()
        {
            return Guid.NewGuid().ToString().ToLower();
        }

        internal static String GetNameForComponent(Object comp)
        {
            if (comp is Report)
            {
                return rootComponentName;
            }
            if (comp is Body)
            {
                return bodyName;
            }
            if (comp is PageHeaderFooter phf)
            {
                return GetReportSectionName(phf).ToLower();
            }
            IReportComponent rComp = comp as IReportComponent;
            string path = String.Empty;
            // Climbs non-item components, prepending each short name, until a ReportItem is
            // reached. For example, a style owned by a textbox gives
            // ".report.body.textbox1.style". The result is lower-cased, so names differing only in
            // case map to the same path.
            while (rComp != null)
            {
                ReportItem ri = rComp as ReportItem;
                if (ri != null)
                {
                    return (GetReportItemPathName(ri) + path).ToLower();
                }
                else
                {
                    path = path + "." + GetComponentShortName(rComp);
                    rComp = rComp.Parent;
                }
            }
            // When no ReportItem ancestor exists, a fresh GUID name is returned, so the same
            // component gets a different name on each call.
            return UndoService.GetNewDefaultName();
        }

        internal static String GetDisplayNameForComponent(System.ComponentModel.IComponent comp)
        {
            if (comp == null || comp.Site == null)
            {
                return String.Empty;
            }
            String displayName = comp.Site.Name;
            if (String.IsNullOrEmpty(displayName))
            {
                ReportItem ri = comp as ReportItem;
                if (ri != null)
                {
                    displayName = ri.Name;
                }
                else if (comp is Body)
                {
                    displayName = bodyName;
                }
                else if (comp is PageHeaderFooter)
                {
                    displayName = UndoService.GetReportSectionName(comp as PageHeaderFooter);
                }
                else
                {
                    displayName = comp.GetType().ToString();
                }
            }
            // Keeps only the text after the last dot. A name ending with a dot yields an empty
            // string.
            int idx = displayName.LastIndexOf('.');
            if (idx >= 0)
            {
                if (idx == displayName.Length - 1)
                {
                    return String.Empty;
                }
                displayName = displayName.Substring(idx + 1);
            }
            return displayName;
        }

        private static String GetReportItemPathName(ReportItem item)
        {
            if (item == null)
            {
                return String.Empty;
            }
            string name = String.Empty;
            while (item != null)
            {
                // Builds the path from the item upward, stopping at the body or at a page header
                // or footer. An item with no such ancestor gets a path without a root prefix.
                name = "." + item.Name + name;
                IReportComponentContainer parent = UndoService.GetReportItemParent(item);
                if (parent is Body)
                {
                    name = bodyName + name;
                    break;
                }
                else if (parent is PageHeaderFooter)
                {
                    name = GetReportSectionName(parent as PageHeaderFooter) + name;
                    break;
                }
                item = parent as ReportItem;
            }
            return name;
        }

        private static IReportComponentContainer GetReportItemParent(ReportItem item)
        {
            if (item == null)
            {
                return null;
            }
            IReportComponentContainer c = item.Parent;
            while (c != null)
            {
                // Skips intermediate containers that are not items, body or header/footer, so
                // paths contain only item names.
                if ((c is Body) || (c is PageHeaderFooter) || (c is ReportItem)) { return c; }
                c = c.Parent;
            }
            return null;
        }

        private static String GetComponentShortName(IReportComponent comp)
        {
            return UndoService.GetDisplayNameForComponent(comp);
        }

        internal static String GetReportSectionName(PageHeaderFooter partpart)
        {
            if (partpart == null)
            {
                return GetNewDefaultName();
            }
            ReportSectionPage page = partpart.Parent as ReportSectionPage;
            // A header or footer outside a section page gets a random GUID name.
            if (page == null)
            {
                return GetNewDefaultName();
            }
            // Any part that is not the page's footer is treated as the header.
            if (page.PageFooter != partpart)
            {
                return headerName;
            }
            else
            {
                return footerName;
            }
        }

        private void CreateTransactionUndoUnit(String transactionName)
        {
            if (currentTransactedActions != null)
            {
                // Nested transactions push the outer set aside. Commit of the inner set then
                // merges its changes into this pushed set instead of creating its own undo step.
                transactedActionsStack.Push(currentTransactedActions);
            }
            currentTransactedActions = new TransactedActions(this, transactionName);
        }

        private void CompleteTransactionUndoUnit(bool commit)
        {
            if (currentTransactedActions == null)
            {
                return;
            }
            if (commit)
            {
                currentTransactedActions.Commit();
            }
            else
            {
                currentTransactedActions.Cancel();
            }
            // Restores the enclosing transaction, if any, so that changes after a nested
            // transaction closes are again collected by the outer one.
            currentTransactedActions = (transactedActionsStack.Count > 0 ? transactedActionsStack.Pop() as TransactedActions : null);


        }

        internal UndoUnit Peek()
        {
            // Index 0 is the most recently added unit, which may currently sit in the redo part of
            // the stack.
            if (undoStack.Count > 0)
                return undoStack[0];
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

        internal void Clear()
        {
            undoStack.ClearAll();
        }
    }
}
