/*
 * Wraps a report item's custom property definitions in a bindable list of mail-merge fields for
 * the formatted-text designer. DesignMailMergeFields builds its items from the backing
 * CustomPropertyDefinitionCollection but leaves out the entries named html and
 * EncodeMailMergeFields, remembering where they sit. Every add, remove, clear or field edit
 * changes the backing collection inside a ComponentUpdate scope for the item's CustomProperties
 * property, then raises ListChanged. Each DesignMailMergeField holds its owner so its property
 * setters can report edits back to the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	/// <summary>
	/// Represents a mail-merge field element in the collection
	/// </summary>
	internal sealed class DesignMailMergeField
	{
		#region Fields

		/// <summary>
		/// The backing definition itself; edits go straight to the report's collection, and the
		/// explicit conversion returns this same object.
		/// </summary>
		private CustomPropertyDefinition _realField;
		private DesignMailMergeFields _owner;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name of the field
		/// </summary>
		public string Name
		{
			get
			{
				return _realField.Name;
			}
			set
			{
				// The backing Name changes inside a ComponentUpdate for the owner's report item
				// and CustomProperties descriptor. The scope closes before the list is told, so
				// the ItemChanged event follows the completed update.
				using (new ComponentUpdate(_owner.ReportItem, _owner.PropertyDescriptor))
				{
					_realField.Name = value;
				}
				_owner.NotifyListItemChanged(this);
			}
		}

		/// <summary>
		/// Gets or sets the value for the field. May be a field, parameter or other expression.
		/// </summary>
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value
		{
			get
			{
				return _realField.Value;
			}
			set
			{
				// Same pattern as Name: write inside the update scope, then raise ItemChanged
				// through the owner.
				using (new ComponentUpdate(_owner.ReportItem, _owner.PropertyDescriptor))
				{
					_realField.Value = value;
				}
				_owner.NotifyListItemChanged(this);
			}
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new design time mail-merge field element
		/// </summary>
		public DesignMailMergeField(CustomPropertyDefinition field, DesignMailMergeFields owner)
		{
			_realField = field;
			_owner = owner;
		}


		#endregion

		#region Convert Operators

		/// <summary>
		/// Converts a design field to a regular custom property definition
		/// </summary>
		public static explicit operator CustomPropertyDefinition(DesignMailMergeField field)
		{
			return field._realField;
		}
		#endregion
	}

	/// <summary>
	/// Keeps a design-time list of field wrappers in step with a backing collection that can hold
	/// two extra hidden entries, so list indices and backing indices can differ.
	/// </summary>
	internal sealed class DesignMailMergeFields : CollectionBase, IBindingList
	{
		#region Fields

		private CustomPropertyDefinitionCollection _realCollection;
		private CustomReportItem _reportItem;
		private PropertyDescriptor _propertyDescriptor;
		#endregion

		#region Properties

		public CustomReportItem ReportItem
		{
			get { return _reportItem; }
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get { return _propertyDescriptor; }
		}

		#endregion

		#region Private Methods
		private void Synchronize()
		{
			// Rebuilds the wrapper list from scratch. Null definitions are skipped, and a null
			// backing collection leaves the list empty.
			InnerList.Clear();
			if (_realCollection == null) return;
			foreach (CustomPropertyDefinition p in _realCollection)
			{
				if (p == null) continue;
				// Names are matched case-insensitively, so "HTML" is hidden too. Only the position
				// of the last match of each name is kept.
				if (String.Compare(p.Name, "html", true) == 0)
				{
					//move these properties to separate fields
					_indexOfHtmlProperty = _realCollection.IndexOf(p);
				}
				else if (String.Compare(p.Name, "EncodeMailMergeFields", true) == 0)
				{
					_indexOfEncodeProperty = _realCollection.IndexOf(p);
				}
				else
				{
					DesignMailMergeField field = new DesignMailMergeField(p, this);
					InnerList.Add(field);
				}
			}
		}
		#endregion

		#region CollectionBase overrides
		protected override void OnClear()
		{
			// Clears the whole backing collection, including the hidden html and
			// EncodeMailMergeFields entries.
			using (new ComponentUpdate(_reportItem, _propertyDescriptor))
			{
				_realCollection.Clear();
			}
			base.OnClear();
		}

		/// <summary>
		/// int.MinValue marks "no hidden entry recorded", a value no real collection index takes.
		/// </summary>
		private int _indexOfHtmlProperty = int.MinValue;
		private int _indexOfEncodeProperty = int.MinValue;

		protected override void OnRemove(int index, object value)
		{
			// Finds the wrapped definition's position in the backing collection, not in this list.
			int realIndex = _realCollection.IndexOf((CustomPropertyDefinition)(DesignMailMergeField)value);
			//skip hidden values
			while (realIndex == _indexOfHtmlProperty || realIndex == _indexOfEncodeProperty) realIndex++;
			using (new ComponentUpdate(_reportItem, _propertyDescriptor))
			{
				_realCollection.RemoveAt(realIndex);
			}
			// A removal before a hidden entry moves it down one place. Example: html at 3,
			// removing backing index 1 leaves html recorded at 2.
			if (_indexOfHtmlProperty > realIndex) _indexOfHtmlProperty--;
			if (_indexOfEncodeProperty > realIndex) _indexOfEncodeProperty--;
			base.OnRemove(realIndex, value);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			// These Complete hooks run after CollectionBase has changed the inner list. They turn
			// each change into a ListChanged event with the list index and oldIndex -1.
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			OnListChanged(ListChangedType.ItemAdded, index, -1);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}
		#endregion

		#region Public indexers
		public DesignMailMergeField this[int index]
		{
			get { return ((DesignMailMergeField)InnerList[index]); }
		}

		public void Remove(DesignMailMergeField a)
		{
			// Goes through CollectionBase, so OnRemove drops the backing definition and
			// OnRemoveComplete raises ItemDeleted.
			List.Remove(a);
		}

		public int Add(DesignMailMergeField a)
		{
			using (new ComponentUpdate(_reportItem, _propertyDescriptor))
			{
				// The definition is added to the backing collection first. List.Add then inserts
				// the wrapper, and OnInsertComplete raises ItemAdded.
				_realCollection.Add((CustomPropertyDefinition)a);
			}
			return List.Add(a);
		}


		internal void NotifyListItemChanged(DesignMailMergeField a)
		{
			// Wrappers no longer in this list are ignored, so no event is raised for them.
			int idx = InnerList.IndexOf(a);
			if (idx < 0) return;
			OnListChanged(ListChangedType.ItemChanged, idx, -1);
		}
		#endregion


		#region IBindingList Members Implementation
		/// <summary>
		/// Handlers are stored by hand because the event is declared with explicit add and remove
		/// accessors.
		/// </summary>
		private ListChangedEventHandler upd;
		public event ListChangedEventHandler ListChanged
		{
			add { upd += value; }
			remove { upd -= value; }
		}

		private void OnListChanged(ListChangedType a, int b, int c)
		{
			if (upd == null) return;
			upd(this, new ListChangedEventArgs(a, b, c));
		}
		#endregion


		#region Constructor
		public DesignMailMergeFields(CustomPropertyDefinitionCollection a, CustomReportItem b)
		{
			this._realCollection = a;
			this._reportItem = b;
			// Looks up the CustomProperties descriptor of the item's runtime type once, and uses
			// it in every ComponentUpdate. The report item must not be null.
			this._propertyDescriptor = TypeDescriptor.GetProperties(_reportItem.GetType())["CustomProperties"];
			this.Synchronize();
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Tries Field1, Field2, … and returns the first name used by no backing definition, hidden
		/// ones included. With Field1 and Field2 present it returns Field3, and with no collection
		/// it returns plain "Field".
		/// </summary>
		private string NextName()
		{
			if (_realCollection == null) return "Field";
			int i = 1;
			string nextName;
			bool hasName;
			do
			{
				nextName = string.Format("{0}{1}", "Field", i++);
				hasName = false;
				foreach (CustomPropertyDefinition def in _realCollection)
				{
					if (def.Name == nextName)
					{
						hasName = true;
						break;
					}
				}
			} while (hasName);
			return nextName;
		}

		public object AddNew()
		{
			// A new field gets a unique generated name and an expression built from an empty
			// string.
			CustomPropertyDefinition p = new CustomPropertyDefinition(NextName(), ExpressionInfo.FromString(string.Empty));
			using (new ComponentUpdate(_reportItem, _propertyDescriptor))
			{
				_realCollection.Add(p);
			}
			DesignMailMergeField f = new DesignMailMergeField(p, this);
			return List.Add(f);
		}

		/// <summary>
		/// Returns true only when the name occurs more than once, so a field that holds the name
		/// itself does not count as a clash.
		/// </summary>
		internal bool NameExist(string name)
		{
			int matchCount = 0;
			foreach (CustomPropertyDefinition d in _realCollection)
			{
				if (d.Name == name) ++matchCount;
			}
			return matchCount > 1;
		}
		#endregion

		#region IBindingList

		void IBindingList.AddIndex(PropertyDescriptor a)
		{
			throw new NotSupportedException();
		}

		void IBindingList.ApplySort(PropertyDescriptor a, ListSortDirection b)
		{
			throw new NotSupportedException();
		}

		int IBindingList.Find(PropertyDescriptor a, object b)
		{
			throw new NotSupportedException();
		}

		void IBindingList.RemoveIndex(PropertyDescriptor a)
		{
			throw new NotSupportedException();
		}

		void IBindingList.RemoveSort()
		{
			throw new NotSupportedException();
		}

		bool IBindingList.AllowNew
		{
			get { return true; }
		}

		bool IBindingList.AllowEdit
		{
			get { return true; }
		}

		bool IBindingList.AllowRemove
		{
			get { return true; }
		}

		bool IBindingList.SupportsChangeNotification
		{
			get { return true; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return false; }
		}

		bool IBindingList.SupportsSorting
		{
			get { return false; }
		}

		bool IBindingList.IsSorted
		{
			get { return false; }
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { throw new NotSupportedException(); }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { throw new NotSupportedException(); }
		}

		#endregion

		#region IList Members

		object IList.this[int index]
		{
			// Reads and writes InnerList directly, so a set through this indexer does not reach
			// the backing collection or raise ListChanged.
			get { return InnerList[index]; }
			set { InnerList[index] = value; }
		}
		#endregion
	}

}
