using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Represents a report item in a RDL report.
	/// </summary>
	[Guid("A95FEEC8-DCC3-4daa-90BA-945B4B6D28B9")]
	public abstract class ReportItem : ReportComponent, IExpressionSource, IValidateable
	{
		#region Internal Data Members

		private string _name = "";

		#endregion

		#region Public Properties

		public Style Style { get; set; } = new Style();
		public Action Action { get; set; } = new Action();
		public Visibility Visibility { get; set; } = new Visibility();
		public ExpressionInfo ToolTip { get; set; } = ExpressionInfo.EmptyString;
		public ExpressionInfo Label { get; set; } = ExpressionInfo.EmptyString;
		public ExpressionInfo Bookmark { get; set; } = ExpressionInfo.EmptyString;
		public string Name
		{
			get { return _name; }
			// Null is stored as an empty string, so Name is never null. An empty name fails
			// control-name validation unless the context marks the name as optional.
			set { _name = value ?? ""; }
		}

		string IExpressionSource.Name => Name;
		public const string DefaultLayerName = "default";
		public string LayerName { get; set; } = ReportItem.DefaultLayerName;

		private Length _top;
		public Length Top
		{
			get { return _top; }
			set
			{
				// Top is limited to the range 0 to 340in. Left, Height and Width use the
				// validator's default limits.
				ReportValidator.ValidateLength(value, Length.Zero, new Length("340in"));
				_top = value;
			}
		}

		private Length _left;
		public Length Left
		{
			get { return _left; }
			set
			{
				ReportValidator.ValidateLength(value);
				_left = value;
			}
		}

		private Length _height;
		public virtual Length Height
		{
			get { return _height; }
			set
			{
				ReportValidator.ValidateLength(value);
				_height = value;
			}
		}

		private Length _width;
		public virtual Length Width
		{
			get { return _width; }
			set
			{
				ReportValidator.ValidateLength(value);
				_width = value;
			}
		}

		private int _zIndex;
		public int ZIndex
		{
			get { return _zIndex; }
			set
			{
				ReportValidator.ValidateInteger(value);
				_zIndex = value;
			}
		}


		private string _linkToChild = "";
		public string LinkToChild
		{
			get { return _linkToChild; }
			set { _linkToChild = value ?? ""; }
		}


		/// <summary>
		/// Custom properties are created on first read, so items that never use them allocate
		/// nothing.
		/// </summary>
		private readonly System.Lazy<CustomPropertyDefinitionCollection> _lazyCustomProperties = new System.Lazy<CustomPropertyDefinitionCollection>();
		public CustomPropertyDefinitionCollection CustomProperties
		{
			get
			{
				return _lazyCustomProperties.Value;
			}
		}

		public Custom Custom { get; set; } = new Custom();

		private string _dataElementName = "";
		public string DataElementName
		{
			get { return _dataElementName; }
			set { _dataElementName = value ?? ""; }
		}


		private DataElementOutput _dataElementOutput;
		public DataElementOutput DataElementOutput
		{
			get { return _dataElementOutput; }
			set
			{
				ReportValidator.ValidateEnum(value, typeof(DataElementOutput));
				_dataElementOutput = value;
			}
		}

		/// <summary>
		/// KeepTogetherDefault is a separate field from the KeepTogether property.
		/// </summary>
		internal bool KeepTogetherDefault;
		internal const bool DefaultKeepTogether = false;
		public bool KeepTogether { get; set; }

		#endregion

		#region GetExpressions and Validate methods

		/// <summary>
		/// Returns all expressions used by the report item.
		/// </summary>
		/// <returns>Array of expressions used by the report item.</returns>
		public virtual ExpressionInfo[] GetExpressions()
		{
			// Nulls are dropped so callers get only the expressions that are actually set. The
			// style expressions come first, then ToolTip, Label, Bookmark and Hidden.
			return Style.GetExpressions().Concat(new[] { ToolTip, Label, Bookmark, Visibility.Hidden })
				.Where(x => x is not null)
				.ToArray();
		}

		/// <summary>
		/// Validates the internal consistency, schema compliance, and custom
		/// constraints of the report item.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>An array of <see cref="ValidationEntry"/> with validation results.
		/// If length of this array is 0 then object is valid.</returns>
		public virtual ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			var entries = new System.Collections.Generic.List<ValidationEntry>();

			// A bad name is reported only when the context does not set "NameIsOptional" to true.
			// A missing key or a non-bool value still yields the error.
			if (!context.NameValidator.ValidateName(Name, NameType.Control))
			{
				var isNameOptionalObj = context.ContextualInformation["NameIsOptional"];
				if (!(isNameOptionalObj is bool && (bool)isNameOptionalObj))
				{
					var ex = new ValidationReportException(ValidationReportException.ErrorCodes.BadReportItemName,
						string.Format(Resources.BadReportItemName, Name));
					ex.Data["Name"] = Name;
					entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
				}
			}

			ReportComponentValidation.AddExpressionWarning(Label, entries, context, "InvalidReportItemExpression", new object[] { GetType().Name, "Label", Label }, this);
			ReportComponentValidation.AddExpressionWarning(ToolTip, entries, context, "InvalidReportItemExpression", new object[] { GetType().Name, "ToolTip", ToolTip }, this);
			ReportComponentValidation.AddExpressionWarning(Bookmark, entries, context, "InvalidReportItemExpression", new object[] { GetType().Name, "Bookmark", Bookmark }, this);

			entries.AddRange(Action.Validate(context));

			// Bookmark links and drillthrough reports count as actions here; an action with
			// neither of them passes this check.
			if (!Action.BookmarkLink.IsEmptyString || !Action.Drillthrough.ReportName.IsEmptyString)
			{
				// This checks the page header or footer placement twice: once through the context
				// by name and once through the parent chain. The error is reported only when both
				// agree.
				if (ReportComponentValidation.IsControlInPageHeaderFooter(Parent, context, Name))
				{
					IReportComponent iReportComponent = Parent;
					if (iReportComponent != null && ReportComponentValidation.HasAncestorOfType(iReportComponent, typeof(PageHeaderFooter)))
					{
						var ex = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidActionControlInPageHeaderFooter,
							string.Format(Resources.InvalidActionControlInPageHeaderFooter, Name));
						ex.Data["Name"] = Name;
						entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
					}
				}
			}

			// Toggle checks run only when a toggle item is named and the item has a parent.
			if (Visibility.ToggleItem.Length > 0)
			{
				if (Parent != null)
				{
					// An item inside a page header or footer may not itself be a toggled item.
					if (ReportComponentValidation.HasAncestorOfType(Parent, typeof(PageHeaderFooter)))
					{

						var ex = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidToggleControlInPageHeaderFooter,
							string.Format(Resources.InvalidToggleControlInPageHeaderFooter, Name));
						ex.Data["Name"] = Name;
						entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
					}

					// A toggle item that lives in a page header or footer cannot be referenced
					// either. The check takes the toggle item's name, not this item's name.
					if (ReportComponentValidation.IsControlInPageHeaderFooter(Parent, context, Visibility.ToggleItem))
					{
						var ex = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidToggleItemReference,
							string.Format(Resources.InvalidToggleItemReference, Name));
						ex.Data["Name"] = Name;
						entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
					}
				}
			}

			entries.AddRange(Visibility.Validate(context));

			entries.AddRange(Style.Validate(context));

			return entries.ToArray();
		}

		/// <summary>
		/// Returns true only for a DataRegion among the parent's components whose Name matches
		/// exactly. It returns false when there is no parent.
		/// </summary>
		private bool DataRegionInReportItemCollection(string repeatWith)
		{
			if (Parent == null)
				return false;
			foreach (var reportItem in Parent.Components)
			{
				if (reportItem is DataRegion dataRegion && dataRegion.Name == repeatWith)
					return true;
			}
			return false;
		}

		#endregion
	}

	/// <summary>
	/// Represents a collection of ReportItem objects.
	/// </summary>
	public class ReportItemCollection : System.Collections.IList, System.Collections.Generic.IList<ReportItem>
	{
		private readonly System.Collections.Generic.List<ReportItem> _list = new System.Collections.Generic.List<ReportItem>();
		public event ReportItemCollectionEventHandler ItemAdded;
		public event ReportItemCollectionEventHandler ItemRemoved;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of ReportItemCollection.
		/// </summary>
		public ReportItemCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of ReportItemCollection filled with contents of the specified collection.
		/// </summary>
		public ReportItemCollection(System.Collections.Generic.IEnumerable<ReportItem> items)
		{
			_list.AddRange(items);
		}

		#endregion

		#region IList<ReportItem> implementation

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		public ReportItem this[int index]
		{
			get { return _list[index]; }
			set
			{
				_list[index] = value;
				// Replacing an item raises only ItemAdded with the new value. No ItemRemoved is
				// raised for the item that was replaced.
				OnItemAdded(new ReportItemCollectionEventArgs(index, value));
			}
		}

		/// <summary>
		/// Gets the number of elements actually contained in the ReportItemCollection.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// Adds a new ReportItem to the end of the ReportItemCollection.
		/// </summary>
		public void Add(ReportItem value)
		{
			AddInternal(value);
		}

		private int AddInternal(ReportItem value)
		{
			// The index is captured before the add, so it is the new item's position. For example,
			// with 3 items the new one gets index 3.
			var index = _list.Count;
			_list.Add(value);
			OnItemAdded(new ReportItemCollectionEventArgs(index, value));
			return index;
		}

		/// <summary>
		/// Adds the elements of the specified collection to the end of the ReportItemCollection.
		/// </summary>
		public void AddRange(System.Collections.Generic.IEnumerable<ReportItem> collection)
		{
			// A null range is treated as empty. Each item raises its own ItemAdded event.
			if (collection == null)
				return;
			foreach (var item in collection)
			{
				Add(item);
			}
		}

		/// <summary>
		/// Inserts an element into the ReportItemCollection at the specified index.
		/// </summary>
		public void Insert(int index, ReportItem value)
		{
			_list.Insert(index, value);
			OnItemAdded(new ReportItemCollectionEventArgs(index, value));
		}

		/// <summary>
		/// Removes the first occurrence of a specific ReportItem from the ReportItemCollection.
		/// </summary>
		public bool Remove(ReportItem value)
		{
			// The index is taken before removal so the event can report where the item was. For an
			// item that is not in the list it is -1, but then no event is raised.
			var index = _list.IndexOf(value);
			var result = _list.Remove(value);
			if (result)
				OnItemRemoved(new ReportItemCollectionEventArgs(index, value));
			return result;
		}

		/// <summary>
		/// Removes the element at the specified index of the ReportItemCollection.
		/// </summary>
		public void RemoveAt(int index)
		{
			// The value is read before removal so the event can carry it. An out-of-range index
			// throws before anything changes.
			var value = _list[index];
			_list.RemoveAt(index);
			OnItemRemoved(new ReportItemCollectionEventArgs(index, value));
		}

		/// <summary>
		/// Determines whether a element is in the ReportItemCollection.
		/// </summary>
		public virtual bool Contains(ReportItem value)
		{
			return _list.Contains(value);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator that can iterate through a ReportItemCollection.
		/// </summary>
		public IEnumerator<ReportItem> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Copies the ReportItemCollection elements to a new ReportItem element array.
		/// </summary>
		public ReportItem[] ToArray()
		{
			return _list.ToArray();
		}
		#endregion

		#region ICollection Methods

		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		public virtual bool IsSynchronized
		{
			get { return ((System.Collections.ICollection)_list).IsSynchronized; }
		}

		/// <summary>
		/// Copies the entire ReportItemCollection to a compatible one-dimensional System.Array, starting at a particular index of the target array.
		/// </summary>
		public virtual void CopyTo(Array array, int index)
		{
			((System.Collections.ICollection)_list).CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire ReportItemCollection to a compatible one-dimensional System.Array, starting at a particular index of the target array.
		/// </summary>
		public virtual void CopyTo(ReportItem[] array, int index)
		{
			_list.CopyTo(array, index);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public virtual object SyncRoot
		{
			get { return ((System.Collections.ICollection)_list).SyncRoot; }
		}

		public virtual int IndexOf(ReportItem value)
		{
			return _list.IndexOf(value);
		}

		public bool IsReadOnly { get { return false; } }

		public void Clear()
		{
			// Clear raises no ItemRemoved events, so listeners are not told about the items that
			// were dropped.
			_list.Clear();
		}
		#endregion

		#region IList Methods

		/// <summary>
		/// Gets a value indicating whether the ReportItemCollection has a fixed size.
		/// </summary>
		public bool IsFixedSize { get { return false; } }

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		object System.Collections.IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = (ReportItem)value;
			}
		}

		/// <summary>
		/// Inserts an element into the ReportItemCollection at the specified index.
		/// </summary>
		void System.Collections.IList.Insert(int index, object value)
		{
			Insert(index, (ReportItem)value);
		}

		/// <summary>
		/// Removes the first occurrence of a specific ReportItem from the ReportItemCollection.
		/// </summary>
		void System.Collections.IList.Remove(object value)
		{
			Remove((ReportItem)value);
		}

		/// <summary>
		/// Determines whether a element is in the ReportItemCollection.
		/// </summary>
		bool System.Collections.IList.Contains(object value)
		{
			return _list.Contains((ReportItem)value);
		}

		/// <summary>
		/// Searches for the specified element and returns the zero-based index of the first occurrence within the ReportItemCollection.
		/// </summary>
		int System.Collections.IList.IndexOf(object value)
		{
			return _list.IndexOf((ReportItem)value);
		}

		/// <summary>
		/// Adds a new ReportItem to the end of the ReportItemCollection.
		/// </summary>
		int System.Collections.IList.Add(object value)
		{
			return AddInternal((ReportItem)value);
		}
		#endregion

		#region Helper methods

		protected void OnItemAdded(ReportItemCollectionEventArgs args)
		{
			ItemAdded?.Invoke(this, args);
		}

		protected void OnItemRemoved(ReportItemCollectionEventArgs args)
		{
			ItemRemoved?.Invoke(this, args);
		}
		#endregion

		/// <summary>
		/// Strongly-typed indexer
		/// </summary>
		public ReportItem this[string name]
		{
			get
			{
				foreach (var ri in _list)
				{
					// The name comparison is ordinal-like and case-sensitive, using the invariant
					// culture. The first match wins, and null is returned when no item matches.
					if (string.Compare(name, ri.Name, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
						return ri;
				}
				return null;
			}
		}

		internal void Sort(System.Collections.Generic.IComparer<ReportItem> comparer)
		{
			// Sorting raises no events.
			_list.Sort(comparer);
		}
	}

	public class ReportItemCollectionEventArgs : EventArgs
	{
		private readonly ReportItem _value;
		private readonly int _index;

		public ReportItemCollectionEventArgs(int index, ReportItem value)
		{
			_value = value;
			_index = index;
		}

		public ReportItem Value => _value;

		public int Index => _index;
	}
}

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal class ReportItemPositionComparer : System.Collections.Generic.IComparer<GrapeCity.ActiveReports.PageReportModel.ReportItem>
	{
		public static readonly ReportItemPositionComparer Instance = new ReportItemPositionComparer();
		private ReportItemPositionComparer()
		{
		}

		public int Compare(GrapeCity.ActiveReports.PageReportModel.ReportItem x, GrapeCity.ActiveReports.PageReportModel.ReportItem y)
		{
			// Identity and null checks come first so the position keys below are never read from a
			// null item; a null item compares equal to everything, which is not a strict ordering.
			if ((object)x == (object)y || x == null || y == null)
				return 0;
			// The order is top, then page-break-at-start, then height, left, width and layer name.
			// Two items at the same top sort by the next key, so swapping keys changes the layout
			// order.
			int result = x.Top.CompareTo(y.Top);
			if (result == 0)
			{
				// For the same top, an item that breaks the page at its start sorts before one
				// that does not.
				result = CompareByPageJump(x, y);
			}
			if (result == 0)
			{
				result = x.Height.CompareTo(y.Height);
			}
			if (result == 0)
			{
				result = x.Left.CompareTo(y.Left);
			}
			if (result == 0)
			{
				result = x.Width.CompareTo(y.Width);
			}
			if (result == 0)
			{
				result = x.LayerName.CompareTo(y.LayerName);
			}
			return result;
		}

		private static int CompareByPageJump(GrapeCity.ActiveReports.PageReportModel.ReportItem x, GrapeCity.ActiveReports.PageReportModel.ReportItem y)
		{
			bool xIsPB = IsPageBreak(x);
			bool yIsPB = IsPageBreak(y);
			if (xIsPB == yIsPB)
				return 0;

			// Exactly one of the two breaks the page here, and that one sorts first (-1 when it is
			// x).
			return xIsPB ? -1 : 1;
		}

		/// <summary>
		/// Only List, Container, Table, Matrix and Chart are checked; every other item type counts
		/// as not breaking the page.
		/// </summary>
		private static bool IsPageBreak(GrapeCity.ActiveReports.PageReportModel.ReportItem obj)
		{
			if (obj == null)
				return false;

			if (obj is GrapeCity.ActiveReports.PageReportModel.List)
				return (obj as GrapeCity.ActiveReports.PageReportModel.List).PageBreakAtStart;

			if (obj is GrapeCity.ActiveReports.PageReportModel.Container)
				return (obj as GrapeCity.ActiveReports.PageReportModel.Container).PageBreakAtStart;

			if (obj is GrapeCity.ActiveReports.PageReportModel.Table)
				return (obj as GrapeCity.ActiveReports.PageReportModel.Table).PageBreakAtStart;

			if (obj is GrapeCity.ActiveReports.PageReportModel.Matrix)
				return (obj as GrapeCity.ActiveReports.PageReportModel.Matrix).PageBreakAtStart;

			if (obj is GrapeCity.ActiveReports.PageReportModel.Chart)
				return (obj as GrapeCity.ActiveReports.PageReportModel.Chart).PageBreakAtStart;

			return false;
		}
	}

}
