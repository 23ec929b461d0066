/*
 * Base for a tree-view model that mirrors a report designer's components as explorer nodes and
 * keeps the tree's selection in step with the designer's selection service. Nodes built by
 * CreateExplorerItem call back into the model when their label, image or children change, and
 * those callbacks raise the model's events. Work can be queued under string keys while a designer
 * transaction or batch mode is active, and FlushActions replays it in first-queued order. The
 * visibility, enablement and parameter settings store the new value and call virtual hooks, which
 * are empty here.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design;

    internal abstract class ExplorerModelBase : ITreeViewModel, IDisposable
    {
        /// <summary>
        /// Roots starts as this shared empty sequence, so a search on a fresh model returns null
        /// instead of failing on a null sequence.
        /// </summary>
        protected static readonly IEnumerable<ITreeViewItem> NoItems = Array.Empty<ExplorerNode>();
        /// <summary>
        /// When true, selection events are queued instead of raised, FlushActions runs nothing, and
        /// EnqueueUpdateAction accepts actions outside a transaction.
        /// </summary>
        protected bool _batchMode;
        /// <summary>
        /// Holds the last action stored under each key, while the list below keeps each key's
        /// first-queued position. Queuing "A", then "B", then "A" again runs the newer A first and
        /// B second.
        /// </summary>
        private readonly Dictionary<string, Action> _enquedUpdateActions = new Dictionary<string, Action>();
        private readonly IList<string> _updateActionsOrder = new List<string>();
        protected bool _contentsVisible = true;
        protected ReportExplorerNodes _visibleNodes = ReportExplorerNodes.All;
        protected ReportExplorerEnabledNodes _enabledNodes = ReportExplorerEnabledNodes.All;
        protected bool _parametersModifiable = true;
        /// <summary>
        /// Compared by reference, so it must be the node instance from the tree for the change
        /// checks to work.
        /// </summary>
        protected ITreeViewItem _selectedItem;

        /// <summary>
        /// While true, ComponentSelectionChanged ignores designer selection changes.
        /// </summary>
        protected bool _ignoreDesignerSelectionChange;

        protected ExplorerModelBase()
        {
            Roots = NoItems;
        }

        public IEnumerable<ITreeViewItem> Roots { get; protected set; }

        public abstract ITreeViewItem SelectedItem { get; set; }

        public event EventHandler Reset;
        public event EventHandler ContentsVisibleChanged;
        public event EventHandler SelectionChanged;
        public event Action<ITreeViewItem> ItemLabelChanged;
        public event Action<ITreeViewItem> ItemImageChanged;
        public event Action<ITreeViewItem> ItemChildrenChanged;
        public event EventHandler BeginUpdate;
        public event EventHandler EndUpdate;

        /// <summary>
        /// EndUpdate is raised in finally, so listeners see the update end even if the action
        /// throws.
        /// </summary>
        protected void BatchUpdate(Action a)
        {
            var be = BeginUpdate;
            if (be != null)
            {
                be(this, EventArgs.Empty);
            }

            try
            {
                a();
            }
            finally
            {
                EndUpdate?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void RaiseItemLabelChangedEvent(ITreeViewItem a)
        {
            if (ItemLabelChanged != null)
            {
                ItemLabelChanged(a);
            }
        }

        protected void RaiseItemImageChanged(ITreeViewItem a)
        {
            if (ItemImageChanged != null)
            {
                ItemImageChanged(a);
            }
        }

        protected void RaiseItemChildrenChanged(ITreeViewItem a)
        {
            if (ItemChildrenChanged != null)
            {
                ItemChildrenChanged(a);
            }
        }

        public void Refresh()
        {
            if (Reset != null)
            {
                Reset(this, EventArgs.Empty);
            }
        }

        protected void RaiseSelectionChangedEvent()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        protected void RaiseContentsVisibleChangedEvent()
        {
            if (ContentsVisibleChanged != null)
            {
                ContentsVisibleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Scans one level at a time: every item on the current level is tested in order while its
        /// children are gathered, and then the next level is searched. Roots [R1, R2] with R1
        /// holding C1, and both R2 and C1 matching, returns R2. An empty level ends the search with
        /// null.
        /// </summary>
        protected static ExplorerNode BreadthFirstFind(IEnumerable<ITreeViewItem> a, Predicate<ITreeViewItem> b)
        {
            if (!a.Any())
            {
                return null;
            }

            var children = new List<ITreeViewItem>();
            foreach (var i in a)
            {
                if (b(i))
                {
                    return (ExplorerNode)i;
                }

                children.AddRange(i.Children);
            }

            return BreadthFirstFind(children, b);
        }

        /// <summary>
        /// Matches the first node whose Tag == the given object.
        /// </summary>
        protected static ExplorerNode BreadthFirstFind(IEnumerable<ITreeViewItem> a, object b) =>
            BreadthFirstFind(a, o => o.Tag == b);

        /// <summary>
        /// A null primary selection always clears the node and raises the event. Otherwise the
        /// event is raised only when the node found by tag differs by reference, and a tag with no
        /// node also clears the selection.
        /// </summary>
        protected void ComponentSelectionChanged(object a, EventArgs b)
        {
            if (_ignoreDesignerSelectionChange)
            {
                return;
            }

            object primarySelection = SelectionService.PrimarySelection;
            if (primarySelection is null)
            {
                _selectedItem = null;
                OnSelectedItemChanged();
            }
            else
            {
                var se = FindElementByTag(primarySelection);
                if (!ReferenceEquals(_selectedItem, se))
                {
                    _selectedItem = se;
                    OnSelectedItemChanged();
                }
            }
        }

        /// <summary>
        /// In batch mode the fixed key collapses repeated changes into a single SelectionChanged
        /// event at flush time.
        /// </summary>
        protected virtual void OnSelectedItemChanged()
        {
            if (_batchMode)
            {
                // Passing false for the last argument queues this even outside a transaction; with
                // the third argument true the key is taken as given.
                EnqueueUpdateAction("SelectedItemChanged", () => RaiseSelectionChangedEvent(), true, false);
            }
            else
            {
                RaiseSelectionChangedEvent();
            }
        }

        /// <summary>
        /// By default searches every node under Roots breadth-first.
        /// </summary>
        protected internal virtual ExplorerNode FindElementByTag(object a) => BreadthFirstFind(Roots, a);

        public virtual Designer ReportDesigner { get; set; }

        protected virtual IDesignerHost DesignerHost => ReportDesigner?.DesignerHost;

        /// <summary>
        /// False when there is no designer or host.
        /// </summary>
        protected bool IsTransactionRunning => DesignerHost != null && DesignerHost.InTransaction;

        public abstract void ProcessDoubleClick(ITreeViewItem a);

        public abstract void ProcessMouseClick(ITreeViewItem a);

        public abstract void ProcessContextMenu(ITreeViewItem a, Point b);

        public abstract void ProcessKeyDown(Keys a);

        /// <summary>
        /// Only a real change calls the hook. Raising ContentsVisibleChanged is left to
        /// RaiseContentsVisibleChangedEvent.
        /// </summary>
        public bool ContentsVisible
        {
            get =>
                _contentsVisible;
            set
            {
                if (_contentsVisible == value)
                {
                    return;
                }

                _contentsVisible = value;
                OnContentsVisibilityChanged();
            }
        }

        protected virtual void OnContentsVisibilityChanged()
        {
        }

        public ReportExplorerNodes VisibleNodes
        {
            get =>
                _visibleNodes;
            set
            {
                if (_visibleNodes == value)
                {
                    return;
                }

                _visibleNodes = value;
                OnNodesVisibilityChanged();
            }
        }

        /// <summary>
        /// Uses the same hook as ParametersModifiable, so overrides of
        /// OnParametersModifiabilityChanged react to both properties.
        /// </summary>
        public ReportExplorerEnabledNodes EnabledNodes
        {
            get =>
                _enabledNodes;
            set
            {
                if (_enabledNodes.Equals(value))
                {
                    return;
                }

                _enabledNodes = value;
                OnParametersModifiabilityChanged();
            }
        }

        protected virtual void OnNodesVisibilityChanged()
        {
        }

        [Obsolete("Use EnabledNodes instead")]
        public bool ParametersModifiable
        {
            get =>
                _parametersModifiable;
            set
            {
                if (_parametersModifiable == value)
                {
                    return;
                }

                _parametersModifiable = value;
                OnParametersModifiabilityChanged();
            }
        }

        protected virtual void OnParametersModifiabilityChanged()
        {
        }

        /// <summary>
        /// Hands the node three callbacks into this model, so its changes surface as this model's
        /// events. c becomes the Tag that FindElementByTag matches, and d sets Draggable. Null
        /// children throws, with the parameter named "children".
        /// </summary>
        protected ExplorerNode CreateExplorerItem(string a, IEnumerable<ITreeViewItem> b, object c, bool d, Image e, bool f = true)
        {
            if (b is null)
            {
                throw new ArgumentNullException("children");
            }

            return new ExplorerNode(OnExplorerItemLabelChanged, OnExplorerItemImageChanged, OnExplorerItemChildrenChanged, a, b, e, f)
            {
                Draggable = d,
                Tag = c
            };
        }

        protected virtual void OnExplorerItemLabelChanged(ExplorerNode a)
        {
            RaiseItemLabelChangedEvent(a);
        }

        protected virtual void OnExplorerItemImageChanged(ExplorerNode a)
        {
            RaiseItemImageChanged(a);
        }

        /// <summary>
        /// Runs inside BeginUpdate/EndUpdate because the selected node may have been replaced. The
        /// selection is found again by its tag, which falls back to the designer's primary
        /// selection. The selection is cleared when no node matches and replaced when a different
        /// instance matches. If both are null, nothing is raised.
        /// </summary>
        protected virtual void OnExplorerItemChildrenChanged(ExplorerNode a)
        {
            BatchUpdate(() =>
            {
                RaiseItemChildrenChanged(a);

                object selectedTag = _selectedItem is null ? null : _selectedItem.Tag;
                if (selectedTag is null && SelectionService != null && SelectionService.PrimarySelection != null)
                {
                    selectedTag = SelectionService.PrimarySelection;
                }

                ExplorerNode item = selectedTag is null ? null : FindElementByTag(selectedTag);
                if (item is null && _selectedItem != null)
                {
                    _selectedItem = null;
                    OnSelectedItemChanged();
                }
                else if (!ReferenceEquals(item, _selectedItem))
                {
                    _selectedItem = item;
                    OnSelectedItemChanged();
                }
            });
        }

        protected ISelectionService SelectionService { get; set; }

        public abstract object GetItemDragnDropValue(ITreeViewItem a);

        public abstract IServiceProvider ServiceProvider { get; protected set; }

        public abstract void Dispose();

        /// <summary>
        /// Uses a key scoped to the current transaction, and the action is only kept during a
        /// transaction or in batch mode.
        /// </summary>
        protected void EnqueueUpdateAction(string a, Action b)
        {
            EnqueueUpdateAction(a, b, false);
        }

        /// <summary>
        /// With d true (the default), the action is dropped unless a transaction is open or batch
        /// mode is on. With c false, the host's TransactionDescription is appended to the key, so
        /// "Refresh" queued in transaction "Delete" is stored as "RefreshDelete". This reads
        /// DesignerHost, so a host must exist.
        /// </summary>
        protected void EnqueueUpdateAction(string a, Action b, bool c, bool d = true)
        {
            if (d && (!IsTransactionRunning && !_batchMode))
            {
                return;
            }

            var key = c ? a : a + DesignerHost.TransactionDescription;
            if (!_updateActionsOrder.Contains(key))
            {
                _updateActionsOrder.Add(key);
            }

            _enquedUpdateActions[key] = b;
        }

        /// <summary>
        /// Does nothing in batch mode, or while a transaction is open, unless the host implements
        /// IDesignerHostTransactionState and reports it is closing. The actions run in queue order
        /// inside one update pair. If an action throws, the clearing step is skipped and the queue
        /// is kept.
        /// </summary>
        protected void FlushActions()
        {
            if (_batchMode)
            {
                return;
            }

            if (IsTransactionRunning)
            {
                if (!(DesignerHost is IDesignerHostTransactionState hostTransactionState) || !hostTransactionState.IsClosingTransaction)
                {
                    return;
                }
            }

            BatchUpdate(() =>
            {
                EnumerableExtensions2.ForEach(_updateActionsOrder, a => _enquedUpdateActions[a]());
            });
            ClearUpdateActionsQueue();
        }

        protected void ClearUpdateActionsQueue()
        {
            _updateActionsOrder.Clear();
            _enquedUpdateActions.Clear();
        }

        /// <summary>
        /// Sets a detached node carrying the tag directly, without raising any selection event.
        /// </summary>
        public void FOR_TESTS_ONLY_Select(object a)
        {
            _selectedItem = new ExplorerNode
            {
                Tag = a
            };
        }

        /// <summary>
        /// Slicers is a flag from the internal enum, cast to the public enum so HasFlag can test
        /// it.
        /// </summary>
        internal bool SlicersNodeVisible => VisibleNodes.HasFlag((ReportExplorerNodes)ReportExplorerNodesInternal.Slicers);

        internal bool SlicersNodeEnabled => EnabledNodes.HasFlag((ReportExplorerEnabledNodes)ReportExplorerEnabledNodesInternal.Slicers);
    }
}
