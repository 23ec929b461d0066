using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using NotNullAttribute = GrapeCity.ActiveReports.Internal.Framework.NotNullAttribute;
	using CanBeNullAttribute = GrapeCity.ActiveReports.Internal.Framework.CanBeNullAttribute;
	using PureAttribute = GrapeCity.ActiveReports.Internal.Framework.PureAttribute;
	/// <summary>
	/// This class monitors the current selected item, which must be maintained by the derived class.
	/// When the selection changes, it raises the SelectionChanged event.
	/// </summary>
	internal abstract class ReportExplorerBase : ITreeView, IDisposable
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportExplorerBase"/> class.
		/// </summary>
		protected ReportExplorerBase()
		{
			// Starts with an empty array instead of null, so searches and enumeration of Roots
			// work before any items are built.
			Roots = NoItems;
		}
		#endregion

		#region ITreeView implementation

		public IEnumerable<ITreeNode> Roots { get; protected set; }

		public event EventHandler Reset;
		public event EventHandler ContentsVisibleChanged;
		public event EventHandler SelectionChanged;
		public event Action<ITreeNode> ItemLabelChanged;
		public event Action<ITreeNode> ItemImageChanged;
		public event Action<ITreeNode> ItemChildrenChanged;
		public event EventHandler BeginUpdate;
		public event EventHandler EndUpdate;

		protected void BatchUpdate([NotNull] Action a)
		{
			EventHandler bu = BeginUpdate;
			if (bu != null)
			{
				bu(this, EventArgs.Empty);
			}
			// EndUpdate is raised in a finally block, so listeners that suspended painting are
			// always resumed, even when the action throws.
			try
			{
				a();
			}
			finally
			{
				EventHandler eu = EndUpdate;
				if (eu != null)
				{
					eu(this, EventArgs.Empty);
				}
			}
		}

		protected void RaiseItemLabelChangedEvent(ITreeNode a)
		{
			var iic = ItemLabelChanged;
			if (iic != null)
			{
				iic(a);
			}
		}

		protected void RaiseItemImageChanged(ITreeNode a)
		{
			var iic = ItemImageChanged;
			if (iic != null)
			{
				iic(a);
			}
		}

		protected void RaiseItemChildrenChanged(ITreeNode a)
		{
			var icc = ItemChildrenChanged;
			if (icc != null)
			{
				icc(a);
			}
		}

		public void Refresh()
		{
			var rs = Reset;
			if (rs != null)
			{
				rs(this, EventArgs.Empty);
			}
		}

		protected void RaiseSelectionChangedEvent()
		{
			var sc = SelectionChanged;
			if (sc != null)
			{
				sc(this, EventArgs.Empty);
			}
		}

		protected void RaiseContentsVisibleChangedEvent()
		{
			var cvc = ContentsVisibleChanged;
			if (cvc != null)
			{
				cvc(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Services

		/// <summary>
		/// Flag that tells whether updates are currently collected in a batch.
		/// </summary>
		protected bool _batchMode;

		/// <summary>
		/// The currently selected item.
		/// </summary>
		protected ITreeNode _selectedItem;

		/// <summary>
		/// Gets or sets the item selected in the report explorer.
		/// </summary>
		public abstract ITreeNode SelectedItem { get; set; }

		public abstract void ProcessDoubleClick([NotNull]ITreeNode a);

		public abstract void ProcessMouseClick([NotNull]ITreeNode a);

		public abstract void ProcessContextMenu([NotNull]ITreeNode a, Point b);

		public abstract void ProcessKeyDown(Keys a);

		public abstract object GetItemDragnDropValue([NotNull]ITreeNode a);

		public abstract IServiceProvider ServiceProvider { get; protected set; }

		public abstract void Dispose();

		/// <summary>
		/// Finds a node using a test function.
		/// </summary>
		/// <param name="a">A set of initial items to perform breadth first search on.</param>
		/// <param name="b">The test function to use.</param>
		/// <returns>The first node that passes the provided test function.</returns>
		[Pure]
		protected static ExplorerNode BreadthFirstFind([NotNull]IEnumerable<ITreeNode> a, [NotNull]Predicate<ITreeNode> b)
		{
			// The search stops when a level has no nodes, and it recurses once per tree level. The
			// first match in level order wins, and the match is cast to ExplorerNode, so any other
			// ITreeNode implementation throws here.
			if (!a.Any())
				return null;
			var cs = new List<ITreeNode>();
			foreach (var c in a)
			{
				if (b(c))
					return (ExplorerNode)c;
				cs.AddRange(c.Children);
			}
			return BreadthFirstFind(cs, b);
		}

		/// <summary>
		/// Finds a node using a comparison function.
		/// </summary>
		/// <param name="a">A set of initial items to perform breadth first search on.</param>
		/// <param name="b">The object to search for.</param>
		/// <returns>The first node whose Tag property is equal to payload.</returns>
		[Pure]
		protected static ExplorerNode BreadthFirstFind([NotNull]IEnumerable<ITreeNode> a, [CanBeNull]object b)
		{
			object payload = b;
			// Tags are compared by reference, so an equal but separate object does not match. A
			// null payload matches the first node whose Tag is null.
			return BreadthFirstFind(a, c => c.Tag == payload);
		}

		/// <summary>
		/// Flag that tells the SelectionChanged event handler to ignore any changes.
		/// </summary>
		protected bool _ignoreDesignerSelectionChange;

		/// <summary>
		/// This event handler reacts to the SelectionChanged event from the SelectionService.
		/// </summary>
		/// <param name="a">The event sender.</param>
		protected void ComponentSelectionChanged([NotNull]object a, [NotNull]EventArgs b)
		{
			// Set by derived code while it pushes its own selection to the designer, so that the
			// change does not echo back into the tree.
			if (_ignoreDesignerSelectionChange)
				return;
			var c = SelectionService.PrimarySelection;
			if (c == null)
			{
				_selectedItem = null;
				OnSelectedItemChanged();
				return;
			}
			var d = FindElementByTag(c);
			if (!ReferenceEquals(_selectedItem, d))
			{
				_selectedItem = d;
				OnSelectedItemChanged();
			}
		}

		protected virtual void OnSelectedItemChanged()
		{
			// In batch mode the event is queued under a fixed key without the transaction check,
			// so several selection changes raise the event only once, at flush time.
			if (_batchMode)
			{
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

		protected internal virtual ExplorerNode FindElementByTag(object a)
		{
			return BreadthFirstFind(Roots, a);
		}

		/// <summary>
		/// Gets or sets the report designer.
		/// </summary>
		/// <value>The report designer.</value>
		public virtual Designer ReportDesigner { get; set; }

		/// <summary>
		/// Gets the designer host.
		/// </summary>
		/// <value>The designer host.</value>
		protected virtual IDesignerHost DesignerHost
		{
			get { return ReportDesigner == null ? null : ReportDesigner.DesignerHost; }
		}

		protected bool IsTransactionRunning
		{
			get { return DesignerHost != null && DesignerHost.InTransaction; }
		}

		/// <summary>
		/// Gets / sets the selection service.
		/// </summary>
		/// <value>The selection service.</value>
		protected ISelectionService SelectionService { get; set; }

		protected ExplorerNode CreateExplorerItem(string a, [NotNull]IEnumerable<ITreeNode> b, [CanBeNull]object c, bool d, Image e, bool f = true)
		{
			// The reported parameter name is "children", which does not match the actual parameter
			// name.
			if (b == null)
			{
				throw new ArgumentNullException("children");
			}
			return new ExplorerNode(OnExplorerItemLabelChanged, OnExplorerItemImageChanged, OnExplorerItemChildrenChanged, a, b, e, f) { Draggable = d, Tag = c };
		}

		protected virtual void OnExplorerItemLabelChanged([NotNull]ExplorerNode a)
		{
			RaiseItemLabelChangedEvent(a);
		}

		protected virtual void OnExplorerItemImageChanged([NotNull]ExplorerNode a)
		{
			RaiseItemImageChanged(a);
		}

		protected virtual void OnExplorerItemChildrenChanged([NotNull]ExplorerNode a)
		{
			BatchUpdate(() =>
			{
				RaiseItemChildrenChanged(a);
				// The current selection is found again by its tag, because the children may have
				// been rebuilt and the old node object may no longer be in the tree. If no node
				// has a tag yet, the designer's primary selection is used.
				var b = _selectedItem != null ? _selectedItem.Tag : null;
				if (b == null && SelectionService != null && SelectionService.PrimarySelection != null)
				{
					b = SelectionService.PrimarySelection;
				}
				var c = b == null ? null : FindElementByTag(b);
				if (c == null && _selectedItem != null)
				{
					_selectedItem = null;
					OnSelectedItemChanged();
				}
				else if (!ReferenceEquals(c, _selectedItem))
				{
					_selectedItem = c;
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
					return;
				_contentsVisible = value;
				OnContentsVisibilityChanged();
			}
		}

		/// <summary>
		/// Flag that tells whether or not the contents are visible
		/// </summary>
		protected bool _contentsVisible = true;

		protected virtual void OnContentsVisibilityChanged()
		{
		}

		public ReportExplorerNodes VisibleNodes
		{
			get
			{
				return _visibleNodes;
			}
			set
			{
				if (_visibleNodes == value)
					return;
				_visibleNodes = value;
				OnNodesVisibilityChanged();
			}
		}

		public ReportExplorerEnabledNodes EnabledNodes
		{
			get
			{
				return _enabledNodes;
			}
			set
			{
				// Equals is used instead of ==, while VisibleNodes above uses ==. Both skip the
				// handler when the value is unchanged.
				if (_enabledNodes.Equals(value))
				{
					return;
				}
				_enabledNodes = value;
				// Changing the enabled nodes runs the same handler as ParametersModifiable, so
				// derived classes react to both through one override.
				OnParametersModifiabilityChanged();
			}
		}

		/// <summary>
		/// Specifies what nodes should be visible
		/// </summary>
		protected ReportExplorerNodes _visibleNodes = ReportExplorerNodes.All;

		/// <summary>
		/// Specifies what nodes should be enabled
		/// </summary>
		protected ReportExplorerEnabledNodes _enabledNodes = ReportExplorerEnabledNodes.All;

		protected virtual void OnNodesVisibilityChanged()
		{
		}

		[Obsolete("Use EnabledNodes instead")]
		public bool ParametersModifiable
		{
			get
			{
				return _parametersModifiable;
			}
			set
			{
				if (_parametersModifiable == value)
					return;
				_parametersModifiable = value;
				OnParametersModifiabilityChanged();
			}
		}

		protected virtual void OnParametersModifiabilityChanged()
		{
		}

		/// <summary>
		/// Flag that tells whether or not the parameters can be modified
		/// </summary>
		protected bool _parametersModifiable = true;

		#endregion

		#region Batch updating

		protected void EnqueueUpdateAction([NotNull]string a, [NotNull]Action b)
		{
			EnqueueUpdateAction(a, b, false, true);
		}

		protected void EnqueueUpdateAction([NotNull]string a, [NotNull]Action b, bool c, bool d = true)
		{
			// When the transaction check applies and no transaction is running, the action is
			// dropped unless batch mode is on; nothing is queued and nothing runs.
			if (d && !IsTransactionRunning)
			{
				if (!_batchMode)
				{
					return;
				}
			}
			// Unless the key is taken as given, the current transaction description is appended,
			// so the same action queued in two different transactions is kept twice, once for each
			// transaction. The DesignerHost is dereferenced here without a null check.
			var e = c ? a : a + DesignerHost.TransactionDescription;
			if (!_updateActionsOrder.Contains(e))
			{
				_updateActionsOrder.Add(e);
			}
			// A later action queued under the same key replaces the earlier one but keeps the
			// earlier one's position in the run order, so only the last action for each key runs.
			_enquedUpdateActions[e] = b;
		}

		protected void FlushActions()
		{
			if (_batchMode)
				return;
			// Inside a transaction the queue is kept until the host reports that the transaction
			// is closing, so the actions run once per transaction rather than once per change.
			if (IsTransactionRunning)
			{
				var a = DesignerHost as IDesignerHostTransactionState;
				if (a == null || !a.IsClosingTransaction)
					return;
			}
			// The actions run in the order their keys were first queued, between one BeginUpdate
			// and one EndUpdate. The queue is cleared only when no action throws.
			BatchUpdate(() => EnumerableExtensions2.ForEach(_updateActionsOrder, a => _enquedUpdateActions[a]()));
			ClearUpdateActionsQueue();
		}

		protected void ClearUpdateActionsQueue()
		{
			_updateActionsOrder.Clear();
			_enquedUpdateActions.Clear();
		}

		#endregion

		#region Public test methods

		/// <summary>Used for testing only: Changes the selected item by tag value.</summary>
		/// <param name="a">The tag of the element to be selected.</param>
		public void FOR_TESTS_ONLY_Select(object a)
		{
			// Only the tag is set on a new node that is not in the tree, and no SelectionChanged
			// event is raised.
			_selectedItem = new ExplorerNode { Tag = a };
		}

		#endregion

		#region Slicers

		internal bool SlicersNodeVisible
		{
			get { return VisibleNodes.HasFlag((ReportExplorerNodes)ReportExplorerNodesInternal.Slicers); }
		}

		internal bool SlicersNodeEnabled
		{
			get { return EnabledNodes.HasFlag((ReportExplorerEnabledNodes)ReportExplorerEnabledNodesInternal.Slicers); }
		}

		#endregion

		#region Private members

		private readonly Dictionary<string, Action> _enquedUpdateActions = new Dictionary<string, Action>();
		private readonly IList<string> _updateActionsOrder = new List<string>();
		protected static readonly IEnumerable<ITreeNode> NoItems = new ExplorerNode[0];

		#endregion
	}
}
