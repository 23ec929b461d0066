using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Generic report explorer controller.
	/// </summary>
	internal abstract class ExplorerBase : ExplorerModel, IDisposable
	{
		#region Data members

		/// <summary>
		/// While set, OnSelectedItemChanged queues its notice instead of raising it, FlushActions
		/// does nothing, and EnqueueUpdateAction keeps actions even when no transaction is running.
		/// </summary>
		protected bool _batchMode;
		protected ExplorerItem2 _selectedItem;
		#region Flags to ignore selection change and item renaming

		/// <summary>
		/// While set, designer selection changes leave _selectedItem as it is and raise nothing.
		/// </summary>
		protected bool _ignoreDesignerSelectionChange;
		#endregion

		protected bool _contentsVisible = true;
		protected bool _parametersModifiable = true;
		protected ReportExplorerNodes _visibleNodes = ReportExplorerNodes.All;
		protected ReportExplorerEnabledNodes _enabledNodes = ReportExplorerEnabledNodes.All;

		/// <summary>
		/// One shared empty sequence for leaf items and for Roots before anything is loaded.
		/// </summary>
		protected static readonly IEnumerable<ExplorerItem2> NoItems = new ExplorerItem[0];

		#endregion

		#region Abstract members

		public abstract ExplorerItem2 SelectedItem { get; set; }

		public abstract void ProcessDoubleClick(ExplorerItem2 item);

		public abstract void ProcessMouseClick(ExplorerItem2 item);

		public abstract void ProcessContextMenu(ExplorerItem2 item, Point mouseCoords);

		public abstract void ProcessKeyDown(Keys key);

		public abstract object GetItemDragnDropValue(ExplorerItem2 item);

		public abstract IServiceProvider ServiceProvider { get; protected set; }

		public abstract void Dispose();

		protected ISelectionService SelectionService { get; set; }

		#endregion

		#region Constructors
		
		protected ExplorerBase()
		{
			// Searches that run before the first load find nothing instead of failing on a null
			// Roots.
			Roots = NoItems;
		}

		#endregion

		#region Public properties

		public IEnumerable<ExplorerItem2> Roots { get; protected set; }

		public virtual bool IsUpdateSuppressed
		{
			get { return false; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the contents of the explorer should be regenerated.
		/// The list of items should be requested with <see cref="Roots"/> property.
		/// </summary>
		public event EventHandler Reset;

		/// <summary>
		/// Occurs when the visible state of the explorer changed. Normally it means that the item-reload behaviour
		/// changed from suppressed to active or vice versa.
		/// </summary>
		public event EventHandler ContentsVisibleChanged;

		/// <summary>
		/// Notifies that the user selected another item in the report explorer.
		/// </summary>
		public event EventHandler SelectionChanged;

		/// <summary>
		/// Notifies that the user renamed some item in the report explorer.
		/// </summary>
		public event Action<ExplorerItem2> ItemLabelChanged;

		/// <summary>
		/// Notifies that the image of some item in the report explorer was changed.
		/// </summary>
		public event Action<ExplorerItem2> ItemImageChanged;

		public event Action<ExplorerItem2> ItemChildrenChanged;

		/// <summary>
		/// Occurs when update batching.
		/// </summary>
		public event EventHandler BeginUpdate;

		/// <summary>
		/// Occurs when update batching is over.
		/// </summary>
		public event EventHandler EndUpdate;

		#endregion

		#region Update batching methods

		/// <summary>
		/// EndUpdate is raised in finally, so listeners get a matching end even when the action
		/// throws.
		/// </summary>
		protected void BatchUpdate(Action action)
		{
			var beginUpdate = BeginUpdate;
			if (beginUpdate != null)
			{
				beginUpdate(this, EventArgs.Empty);
			}
			try
			{
				action();
			}
			finally
			{
				EndUpdate?.Invoke(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Functions to raise events

		protected void RaiseItemLabelChangedEvent(ExplorerItem2 item)
		{
			if (ItemLabelChanged != null)
			{
				ItemLabelChanged(item);
			}
		}

		protected void RaiseItemImageChanged(ExplorerItem2 item)
		{
			if (ItemImageChanged != null)
			{
				ItemImageChanged(item);
			}
		}

		protected void RaiseItemChildrenChanged(ExplorerItem2 item)
		{
			if (ItemChildrenChanged != null)
			{
				ItemChildrenChanged(item);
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

		#endregion

		#region Explorer item search

		/// <summary>
		/// Goes through the tree of <see cref="ExplorerItem2"/> objects in breadth-first order until it faces the item for which
		/// the <paramref name="predicate"/> returns <c>true</c>. Returns this item or <c>null</c> if this item is not found.
		/// </summary>
		protected static ExplorerItem BreadthFirstFind(IEnumerable<ExplorerItem2> items, Predicate<ExplorerItem2> predicate)
		{
			// An empty level ends the recursion, so the depth of recursion is the depth of the
			// tree plus one.
			if (!items.Any())
			{
				return null;
			}
			var children = new List<ExplorerItem2>();
			foreach (var item in items)
			{
				if (predicate(item))
				{
					// A match that is not an ExplorerItem throws InvalidCastException here.
					return (ExplorerItem)item;
				}
				// A whole level is checked before any child, e.g. roots A, B with children A1, B1
				// are visited as A, B, A1, B1.
				children.AddRange(item.Children);
			}
			return BreadthFirstFind(children, predicate);
		}

		/// <summary>
		/// Goes through the tree of <see cref="ExplorerItem2"/> objects in breadth-first order until it faces the item with
		/// the specified <see cref="ExplorerItem2.Tag"/> value. Returns this item or <c>null</c> if there's no such item in the tree.
		/// </summary>
		protected static ExplorerItem BreadthFirstFind(IEnumerable<ExplorerItem2> items, object payload)
		{
			// Tag is an object, so == compares references and a boxed value never matches another
			// box with the same value.
			return BreadthFirstFind(items, item => item.Tag == payload);
		}

		protected void ComponentSelectionChanged(object sender, EventArgs e)
		{
			if (_ignoreDesignerSelectionChange)
			{
				return;
			}

			object primarySelection = SelectionService.PrimarySelection;
			// A null primary selection raises the notice even when nothing was selected before.
			if (primarySelection == null)
			{
				_selectedItem = null;
				OnSelectedItemChanged();
				return;
			}
			// A component with no node in the tree gives null, which clears the selection.
			ExplorerItem newSelection = FindElementByTag(primarySelection);
			if (_selectedItem != newSelection)
			{
				_selectedItem = newSelection;
				OnSelectedItemChanged();
			}
		}

		/// <summary>
		/// This function probably has multiple calls during one user action. E.g. populating the explorer may be
		/// processed as several transactions. We can't raise the event during the intermediate transactions (it breaks
		/// serialization), so we have to queue this action if we're in batch mode and call it right after the batch is over.
		/// </summary>
		protected virtual void OnSelectedItemChanged()
		{
			if (_batchMode)
			{
				// With uniqueKey true the key is taken as given, so a later change replaces the
				// queued notice, and only one is raised.
				EnqueueUpdateAction("SelectedItemChanged", () =>
					{
						RaiseSelectionChangedEvent();
					},
					uniqueKey: true, checkTransactionRunning: false);
			}
			else
			{
				RaiseSelectionChangedEvent();
			}
		}

		#endregion

		#region Helper functions

		protected internal virtual ExplorerItem FindElementByTag(object tagValue)
		{
			// Every call scans the whole tree.
			return BreadthFirstFind(Roots, tagValue); // Quite slow search algorithm ATM
		}

		public virtual Designer ReportDesigner { get; set; }

		protected virtual IDesignerHost DesignerHost
		{
			get
			{
				if (ReportDesigner == null)
				{
					return null;
				}
				return ReportDesigner.DesignerHost;
			}
		}

		protected bool IsTransactionRunning
		{
			get { return DesignerHost != null && DesignerHost.InTransaction; }
		}

		/// <summary>
		/// Pass NoItems for a leaf, because null children throw. The item's label, image and
		/// children callbacks go through this controller's On* methods.
		/// </summary>
		protected ExplorerItem CreateExplorerItem(string label, IEnumerable<ExplorerItem2> children, object tag, bool draggable, Image image,
			bool isValid = true)
		{
			if (children == null)
			{
				throw new ArgumentNullException(nameof(children));
			}
			return new ExplorerItem(OnExplorerItemLabelChanged, OnExplorerItemImageChanged, OnExplorerItemChildrenChanged, label, children, image, isValid)
			{
				Draggable = draggable,
				Tag = tag
			};
		}

		protected virtual void OnExplorerItemLabelChanged(ExplorerItem changedItem)
		{
			RaiseItemLabelChangedEvent(changedItem);
		}

		protected virtual void OnExplorerItemImageChanged(ExplorerItem changedItem)
		{
			RaiseItemImageChanged(changedItem);
		}

		protected virtual void OnExplorerItemChildrenChanged(ExplorerItem changedItem)
		{
			// The children notice is raised before the selection is looked up again, and both run
			// between one BeginUpdate and EndUpdate.
			BatchUpdate(() =>
			{
				RaiseItemChildrenChanged(changedItem);
				var deletedCachedObj = _selectedItem != null ? _selectedItem.Tag : null;
				// With no selected item, the designer's primary selection is looked up instead.
				if (deletedCachedObj == null && SelectionService != null && SelectionService.PrimarySelection != null)
				{
					deletedCachedObj = SelectionService.PrimarySelection;
				}
				var objFoundBySelection = deletedCachedObj == null ? null : FindElementByTag(deletedCachedObj);
				if (objFoundBySelection == null)
				{
					if (_selectedItem == null)
						return;
					_selectedItem = null;
					OnSelectedItemChanged();
					return;
				}

				if (objFoundBySelection != _selectedItem)
				{
					_selectedItem = objFoundBySelection;
					OnSelectedItemChanged();
				}
			});
		}

		public bool ContentsVisible
		{
			get { return _contentsVisible; }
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
			get { return _visibleNodes; }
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
		
		public ReportExplorerEnabledNodes EnabledNodes
		{
			get { return _enabledNodes; }
			set
			{
				// EnabledNodes and ParametersModifiable share one change hook, so an override has
				// to handle both.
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
			get { return _parametersModifiable; }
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

		// The keys together with dictionary used are a workaround to the issue that since we flush all the actions in the
		// end of batch update, we introduce the following problem:
		// * If we're currently running a transaction then this is okay because the batch update was initiated from within
		//   the transaction and the flush function will be called later when the current transaction will end.
		// * If we're not running any transactions then all later-enqueued actions will be flushed immediately and
		//   two concurrent code paths will run the flush method at the same time.

		readonly Dictionary<string, Action> _enquedUpdateActions = new Dictionary<string, Action>();
		readonly IList<string> _updateActionsOrder = new List<string>();

		#endregion

		#region Public Methods

		/// <summary>
		/// Defaults: the key takes the transaction description, and the action is kept only inside
		/// a transaction or batch mode.
		/// </summary>
		protected void EnqueueUpdateAction(string key, Action act)
		{
			EnqueueUpdateAction(key, act, false, true);
		}

		protected void EnqueueUpdateAction(string key, Action act, bool uniqueKey, bool checkTransactionRunning = true)
		{
			if (checkTransactionRunning && !IsTransactionRunning)
			{
				if (!_batchMode)
				{
					// Here we're in trouble: we're not in the batch mode (the actions will be ignored and lost).
					return;
				}
			}

			// For example, key "Sel" in transaction "Move" becomes "SelMove". Enqueuing it again
			// replaces the action but keeps its first position.
			var keyValue = uniqueKey ? key : key + DesignerHost.TransactionDescription;
			if (!_updateActionsOrder.Contains(keyValue))
			{
				_updateActionsOrder.Add(keyValue);
			}

			_enquedUpdateActions[keyValue] = act;
		}

		/// <summary>
		/// Runs only outside batch mode, and only when no transaction is running or the host
		/// reports it is closing one.
		/// </summary>
		protected void FlushActions()
		{
			if (_batchMode)
			{
				return; // Don't flush the actions right now if we're in update mode
			}
			if (IsTransactionRunning)
			{
				// A host that does not implement IDesignerHostTransactionState never flushes while
				// a transaction runs.
				if (!(DesignerHost is IDesignerHostTransactionState) ||
					!((IDesignerHostTransactionState)DesignerHost).IsClosingTransaction)
				{
					return; // Don't flush the actions until the transaction is completed
				}
			}

			BatchUpdate(() =>
			{
				// Actions run in the order they were first enqueued, inside one BeginUpdate and
				// EndUpdate pair.
				CollectionUtil.ForEach(_updateActionsOrder, key =>
				{
					_enquedUpdateActions[key].Invoke();
				});
			});
			// Clearing happens after the run, so an action that throws leaves the whole queue in
			// place.
			ClearUpdateActionsQueue();
		}

		protected void ClearUpdateActionsQueue()
		{
			_updateActionsOrder.Clear();
			_enquedUpdateActions.Clear();
		}

		#region Functions for tests only!

		public void FOR_TESTS_ONLY_Select(object tag)
		{
			// Sets a detached item that is not in Roots and raises no event.
			_selectedItem = new ExplorerItem { Tag = tag };
		}

		internal bool SlicersNodeVisible => VisibleNodes.HasFlag(ReportExplorerNodes.Slicers);
		internal bool SlicersNodeEnabled => EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Slicers);

		#endregion

		#endregion
	}
}
