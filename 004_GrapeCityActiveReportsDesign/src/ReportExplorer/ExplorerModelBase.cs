/*
 * Base for explorer models that mirror designer content as a tree of ExplorerItemBase items and
 * turn changes into events for a view. Items made by CreateExplorerItem report label, image and
 * child changes back here. A child change runs inside BatchUpdate and looks up the selected item
 * again by its tag. Designer selection changes arrive through ComponentSelectionChanged and are
 * matched to items by a breadth-first tag search. Work that arrives during a designer transaction
 * or in batch mode can be queued by key with EnqueueUpdateAction, and FlushActions replays it once
 * the transaction closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	internal abstract class ExplorerModelBase : IReportExplorerModel
	{
		/// <summary>
		/// Roots starts with this empty sequence, so enumerating it before a derived class builds
		/// its tree yields nothing instead of failing.
		/// </summary>
		protected static readonly IEnumerable<IExplorerItem> NoItems = new ExplorerItemBase[0];

		protected ExplorerModelBase()
		{
			Roots = NoItems;
		}

		protected bool _batchMode;
		protected IExplorerItem _selectedItem;
		protected bool _ignoreDesignerSelectionChange;

		protected ISelectionService SelectionService { get; set; }
		protected bool _contentsVisible = true;
		protected bool _parametersModifiable = true;

		protected ReportExplorerNodes _visibleNodes = ReportExplorerNodes.All;
		protected ReportExplorerEnabledNodes _enabledNodes = ReportExplorerEnabledNodes.All;

		/// <summary>
		/// Holds the latest action for each internal key, while _updateActionsOrder records the
		/// order in which each key was first queued.
		/// </summary>
		private readonly Dictionary<string, Action> _enquedUpdateActions = new Dictionary<string, Action>();
		private readonly IList<string> _updateActionsOrder = new List<string>();

		public IEnumerable<IExplorerItem> Roots { get; protected set; }
		public event EventHandler Reset;
		public event EventHandler ContentsVisibleChanged;
		public event EventHandler SelectionChanged;
		public event Action<IExplorerItem> ItemLabelChanged;
		public event Action<IExplorerItem> ItemImageChanged;
		public event Action<IExplorerItem> ItemChildrenChanged;
		public event EventHandler BeginUpdate;
		public event EventHandler EndUpdate;
		public abstract IExplorerItem SelectedItem { get; set; }

		/// <summary>
		/// BeginUpdate and EndUpdate bracket the action, and EndUpdate is raised from finally, so
		/// listeners still get it when the action throws.
		/// </summary>
		protected void BatchUpdate(Action action)
		{
			if (BeginUpdate != null)
			{
				BeginUpdate(this, EventArgs.Empty);
			}
			try
			{
				action();
			}
			finally
			{
				if (EndUpdate != null)
				{
					EndUpdate(this, EventArgs.Empty);
				}
			}
		}

		protected void RaiseItemLabelChangedEvent(IExplorerItem item)
		{
			if (ItemLabelChanged != null)
			{
				ItemLabelChanged(item);
			}
		}

		protected void RaiseItemImageChanged(IExplorerItem item)
		{
			if (ItemImageChanged != null)
			{
				ItemImageChanged(item);
			}
		}

		protected void RaiseItemChildrenChanged(IExplorerItem item)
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

		public abstract void ProcessDoubleClick(IExplorerItem item);

		public abstract void ProcessMouseClick(IExplorerItem item);

		public abstract void ProcessContextMenu(IExplorerItem item, Point mouseCoords);

		public abstract void ProcessKeyDown(Keys key);

		/// <summary>
		/// Should not modify state, just return value to be passed to DoDragDrop.
		/// </summary>
		public abstract object GetItemDragnDropValue(IExplorerItem item);

		public abstract IServiceProvider ServiceProvider { get; protected set; }

		public abstract void Dispose();

		/// <summary>
		/// Searches one level at a time, so a match nearer the roots wins over a deeper one. Each
		/// call tests the current level, then recurses on all of its children combined, and returns
		/// null once a level is empty.
		/// </summary>
		protected static ExplorerItemBase BreadthFirstFind(IEnumerable<IExplorerItem> items,
			Predicate<IExplorerItem> predicate)
		{
			if (!items.Any())
			{
				return null;
			}

			var childItems = new List<IExplorerItem>();
			foreach (var item in items)
			{
				if (predicate(item))
				{
					return (ExplorerItemBase)item;
				}

				childItems.AddRange(item.Children);
			}

			return BreadthFirstFind(childItems, predicate);
		}

		protected static ExplorerItemBase BreadthFirstFind(IEnumerable<IExplorerItem> items, object payload)
		{
			// Tags are compared with object ==, which is reference equality, so a separately boxed
			// value or an equal but distinct object does not match.
			return BreadthFirstFind(items, item => (item.Tag == payload));
		}

		protected void ComponentSelectionChanged(object sender, EventArgs e)
		{
			if (_ignoreDesignerSelectionChange)
			{
				return;
			}

			var newSelection = SelectionService.PrimarySelection;
			// With nothing selected, the item is cleared and the change is raised even if the
			// selection was already null.
			if (newSelection == null)
			{
				_selectedItem = null;
				OnSelectedItemChanged();
				return;
			}

			var newSelectedItem = FindElementByTag(newSelection);
			if (!ReferenceEquals(_selectedItem, newSelectedItem))
			{
				_selectedItem = newSelectedItem;
				OnSelectedItemChanged();
			}
		}

		protected virtual void OnSelectedItemChanged()
		{
			if (_batchMode)
			{
				// Queued under a fixed unique key and without the transaction check, so any number
				// of selection changes in one batch collapse into a single SelectionChanged event
				// at flush.
				EnqueueUpdateAction("SelectedItemChanged", () =>
				{
					RaiseSelectionChangedEvent();
				}, true, false);
			}
			else
			{
				RaiseSelectionChangedEvent();
			}
		}

		protected internal virtual ExplorerItemBase FindElementByTag(object tagValue)
		{
			return BreadthFirstFind(Roots, tagValue);
		}

		public virtual Designer ReportDesigner { get; set; }

		protected virtual IDesignerHost DesignerHost
		{
			get { return ReportDesigner != null ? ReportDesigner.DesignerHost : null; }
		}

		protected bool IsTransactionRunning
		{
			get { return (DesignerHost != null && DesignerHost.InTransaction); }
		}

		protected ExplorerItemBase CreateExplorerItem(string label, IEnumerable<IExplorerItem> children, object tag,
			bool draggable, Image image, bool isValid = true)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			return new ExplorerItemBase(OnExplorerItemLabelChanged,
				OnExplorerItemImageChanged,
				OnExplorerItemChildrenChanged,
				label, children, image, isValid)
			{ Draggable = draggable, Tag = tag };
		}

		protected virtual void OnExplorerItemLabelChanged(ExplorerItemBase changedItem)
		{
			RaiseItemLabelChangedEvent(changedItem);
		}

		protected virtual void OnExplorerItemImageChanged(ExplorerItemBase changedItem)
		{
			RaiseItemImageChanged(changedItem);
		}

		protected virtual void OnExplorerItemChildrenChanged(ExplorerItemBase changedItem)
		{
			// After a child change the old selected item may no longer be in the tree, so the
			// selection is looked up again by tag, all within one begin/end update pair.
			BatchUpdate(() =>
			{
				RaiseItemChildrenChanged(changedItem);
				var selectedTag = _selectedItem != null ? _selectedItem.Tag : null;
				// When no item was selected, this falls back to the designer's primary selection,
				// so a component selected before its item existed becomes selected once the item
				// appears.
				if (selectedTag == null && SelectionService != null && SelectionService.PrimarySelection != null)
				{
					selectedTag = SelectionService.PrimarySelection;
				}
				var newSelectedItem = selectedTag == null ? null : FindElementByTag(selectedTag);
				if (newSelectedItem == null && _selectedItem != null)
				{
					_selectedItem = null;
					OnSelectedItemChanged();
				}
				else if (!ReferenceEquals(newSelectedItem, _selectedItem))
				{
					_selectedItem = newSelectedItem;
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
				// A change is reported through OnParametersModifiabilityChanged, the same hook
				// that the obsolete ParametersModifiable property uses.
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

		protected void EnqueueUpdateAction(string key, Action act)
		{
			EnqueueUpdateAction(key, act, false, true);
		}

		protected void EnqueueUpdateAction(string key, Action act, bool uniqueKey, bool checkTransactionRunning = true)
		{
			// Outside a transaction and outside batch mode there is nothing to defer, so the
			// action is discarded rather than run.
			if (checkTransactionRunning && !IsTransactionRunning && !_batchMode)
			{
				return;
			}

			// A non-unique key is scoped to the current transaction by appending its description,
			// so DesignerHost must be non-null here. Queuing an existing key again replaces its
			// action but keeps its first place in the order: queuing A, B, then A runs A first,
			// with its latest action, and then B.
			var internalKey = uniqueKey ? key : key + DesignerHost.TransactionDescription;
			if (!_updateActionsOrder.Contains(internalKey))
			{
				_updateActionsOrder.Add(internalKey);
			}

			_enquedUpdateActions[internalKey] = act;
		}

		protected void FlushActions()
		{
			if (_batchMode)
			{
				return;
			}

			// While a transaction is open, the queue is kept unless the host reports through
			// IDesignerHostTransactionState that it is closing that transaction.
			if (IsTransactionRunning)
			{
				if (!(DesignerHost is IDesignerHostTransactionState) || !((IDesignerHostTransactionState)DesignerHost).IsClosingTransaction)
				{
					return;
				}
			}

			BatchUpdate(() =>
			{
				_updateActionsOrder.ForEach(key => _enquedUpdateActions[key]());
			});
			// The queue is cleared only after every action has run; if one of them throws, the
			// exception propagates and the queue keeps its entries.
			ClearUpdateActionsQueue();
		}

		protected void ClearUpdateActionsQueue()
		{
			_updateActionsOrder.Clear();
			_enquedUpdateActions.Clear();
		}

		/// <summary>
		/// Sets the selection without any lookup or event, and the created item is not part of
		/// Roots.
		/// </summary>
		public void FOR_TESTS_ONLY_Select(object tag)
		{
			_selectedItem = new ExplorerItemBase { Tag = tag };
		}

		internal bool SlicersNodeVisible => _visibleNodes.HasFlag(ReportExplorerNodes.PivotSlicers);

		internal bool SlicersNodeEnabled => _enabledNodes.HasFlag(ReportExplorerEnabledNodes.PivotSlicers);
	}
}
