/*
 * Wraps the report's CodeModules string collection in a bindable list of editable rows so a grid
 * can add, edit and remove assembly references. DesignAssembliesCollection holds one
 * DesignAssembly per string, in the same order as the underlying StringCollection, and each change
 * is mirrored into that collection inside a ComponentUpdate for the report and its property
 * descriptor. DesignAssembly finds its string by its own position in the owner list, so the two
 * lists must stay index-aligned. A grid drives rows through AddNew, BeginEdit, the AssemblyName
 * setter, then EndEdit or CancelEdit.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	#region UI managment classes

	/// <summary>
	/// Represents an assembly reference of the report
	/// </summary>
	internal sealed class DesignAssembly : IEditableObject
	{
		#region Fileds

		private string _realAssembly;
		private bool isNew;
		private readonly DesignAssembliesCollection owner;
		private bool editing;
		private string oldName;

		#endregion Fileds

		#region Ctor

		public DesignAssembly(DesignAssembliesCollection owner) : this(owner, null)
		{
		}

		private DesignAssembly()
		{
			editing = false;
			_realAssembly = string.Empty;
		}

		/// <summary>
		/// A null or empty value marks the row as new, so a later CancelEdit removes it instead of
		/// restoring a name.
		/// </summary>
		public DesignAssembly(DesignAssembliesCollection owner, string value) : this()
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			this.owner = owner;

			if (!string.IsNullOrEmpty(value))
			{
				isNew = false;
				_realAssembly = value;
			}
			else
			{
				isNew = true;
			}
		}

		#endregion Ctor

		#region Public Properties

		public bool IsNew => isNew;


		public static string ColumnHeaderText => ReportSmartPanel.AssemblyColumnHeaderText;

		public string AssemblyName
		{
			get { return _realAssembly; }
			set
			{
				// The edit is wrapped in a component update for the report's CodeModules property,
				// and the string at the same index in the report's list is updated as well.
				using(new ComponentUpdate(this.owner.Report, this.owner.PropertyDescriptor))
				{
					_realAssembly = value;
					StringCollection modules = this.owner.PropertyDescriptor.GetValue(this.owner.Report) as StringCollection;
					// The wrapper's list position doubles as the index into the string collection;
					// for strings ["A","B"], editing the second wrapper writes modules[1]. A
					// wrapper not yet in the list gets -1, and only its own field changes.
					int index = ((IList)this.owner).IndexOf(this);
					if (modules != null && index >= 0 && index < modules.Count)
						modules[index] = value;
				}
			}
		}

		#endregion Public Properties

		#region IEditableObject implementation

		public const string AssemblyNameProperty = "AssemblyName";

		#region IEditableObject Members

		public void EndEdit()
		{
			isNew = false;
			editing = false;
		}

		public void CancelEdit()
		{
			editing = false;
			if (isNew)
			{
				owner.Remove(this);
				return;
			}

			// Goes through the setter so the restored name is also written back into the report's
			// collection.
			AssemblyName = oldName;
		}

		public void BeginEdit()
		{
			// Repeated calls while already editing keep the first snapshot, so CancelEdit returns
			// to the name from before the edit began.
			if (editing)
				return;

			editing = true;
			oldName = _realAssembly;
		}

		#endregion
		#endregion IEditableObject implementation
	}


	/// <summary>
	/// Represents the bindable collection of the report's assembly references
	/// </summary>
	internal sealed class DesignAssembliesCollection : System.Collections.CollectionBase, IBindingList
	{
		#region Constants

		public static string MappingName => "DesignAssembliesCollection";

		#endregion Constants

		#region Fileds

		/// <summary>
		/// Holds the same StringCollection the caller passed in; wrapper i corresponds to string i.
		/// </summary>
		private StringCollection _realCollection;

		private readonly PageReportModel.Report _report;
		private readonly PropertyDescriptor _descriptor;

		#endregion Fileds

		#region Ctors

		public PageReportModel.Report Report => _report;

		public PropertyDescriptor PropertyDescriptor => _descriptor;

		public DesignAssembliesCollection(PageReportModel.Report report, PropertyDescriptor descriptor, StringCollection value)
		{
			if (report == null)
			{
				throw new ArgumentNullException("report");
			}

			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			this._descriptor = descriptor;
			this._report = report;
			this._realCollection = value;

			if (value != null)
			{
				// InnerList.Add bypasses the CollectionBase hooks, so loading existing strings
				// raises no ItemAdded events.
				foreach (string assembly in value)
					InnerList.Add(CreateDesignWrapper(assembly));
			}
		}

		private DesignAssembly CreateDesignWrapper(string assemlbyName)
		{
			return new DesignAssembly(this, assemlbyName);
		}

		#endregion Ctors

		#region Methods

		/// <summary>
		/// The string is appended to the report first, then List.Add appends the wrapper and raises
		/// ItemAdded through OnInsertComplete, so both land at the same index.
		/// </summary>
		public int Add(DesignAssembly assembly)
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add(assembly.AssemblyName);
			}

			return List.Add(assembly);
		}

		public void Remove(DesignAssembly item)
		{
			List.Remove(item);
		}

		public DesignAssembly this[int index] => List[index] as DesignAssembly;

		/// <summary>
		/// Runs before the wrappers are cleared, emptying the report's collection too.
		/// </summary>
		protected override void OnClear()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Clear();
			}

			base.OnClear();
		}

		/// <summary>
		/// CollectionBase passes the wrapper's index, which matches the string's index; for
		/// ["A","B"], removing the second wrapper removes "B", then OnRemoveComplete raises
		/// ItemDeleted at 1.
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.RemoveAt(index);
			}

			base.OnRemove(index, value);
		}

		#endregion Methods

		#region IBindingList implementation

		#region IBindingList Members

		public void AddIndex(System.ComponentModel.PropertyDescriptor property)
		{
		}

		public bool AllowNew => false;

		public bool IsReadOnly => true;

		public void ApplySort(System.ComponentModel.PropertyDescriptor property,
			System.ComponentModel.ListSortDirection direction)
		{
		}

		public PropertyDescriptor SortProperty => null;

		public int Find(System.ComponentModel.PropertyDescriptor property, object key)
		{
			return 0;
		}

		public bool SupportsSorting => false;

		public bool IsSorted => false;

		public bool AllowRemove => false;

		public bool SupportsSearching => false;

		public ListSortDirection SortDirection => ListSortDirection.Ascending;

		public event System.ComponentModel.ListChangedEventHandler ListChanged;

		public bool SupportsChangeNotification => true;

		public void RemoveSort()
		{
		}

		/// <summary>
		/// The new row starts with an empty name and IsNew set; an empty string is appended to the
		/// report so indices stay aligned, and CancelEdit on that row removes both again.
		/// </summary>
		public object AddNew()
		{
			DesignAssembly newAssembly = CreateDesignWrapper(string.Empty);

			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add(newAssembly.AssemblyName);
			}

			List.Add(newAssembly);

			return newAssembly;
		}

		public bool AllowEdit => true;

		public void RemoveIndex(PropertyDescriptor property)
		{
		}

		#endregion
		#endregion IBindingList implementation

		#region CollectionBase overridden members

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

			if (ListChanged != null)
			{
				// Both the new and old index are set to the inserted position.
				ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemAdded, index, index));
			}
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

			if (ListChanged != null)
			{
				ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
			}
		}

		#endregion CollectionBase overridden members

	}
	#endregion
}
