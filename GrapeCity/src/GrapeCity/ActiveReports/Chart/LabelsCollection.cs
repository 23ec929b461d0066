using System;
using System.ComponentModel;
using System.Collections;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents strings collection used to label data points for the labeled axis.
	/// </summary>
	[Serializable]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.LabelsCollectionEditor,SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public sealed class LabelsCollection : IList, ICloneable, IGraphItem
	{
		/// <summary>
		/// Holds only strings; every public and IList entry point casts to string, so a non-string
		/// value fails at the cast before it reaches this list.
		/// </summary>
		private ArrayList List = new ArrayList();
		[NonSerialized]
		private IGraphItem m_parent;
		/// <summary>
		/// When false, AttachParent is ignored, so the collection keeps its current parent and no
		/// change is passed upward.
		/// </summary>
		private bool isAttachable = true;

		internal LabelsCollection()
		{ }

		/// <summary>
		/// Creates clone of the object.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Builds a fresh collection with no parent and attachable set to true, so changes to
			// the clone do not reach this collection's owner until it is attached.
			LabelsCollection newLabels = new LabelsCollection();

			foreach(string label in this)
				newLabels.Add((string)label.Clone());
			return newLabels;
		}

		/// <summary>
		/// Gets label indexer specifying label.
		/// </summary>
		public string this[int index]
		{
			get
			{
				return(string) List[index];
			}
			set
			{
				List[index] = value;
				( (IGraphItem)this ).IsDirty = true;
			}
		}

		/// <summary>
		/// Adds new label to the collection.
		/// </summary>
		public int Add(string value)
		{
			int res = List.Add(value);
			RefreshDataBinding(res, value);
			return res;
		}

		/// <summary>
		/// Index and value are not used; the only effect is to mark the collection and its parent
		/// as changed.
		/// </summary>
		private void RefreshDataBinding(int index, object value)
		{
			( (IGraphItem)this ).IsDirty = true;
		}

		/// <summary>
		/// Adds label array to the collection.
		/// </summary>
		public void AddRange(string[] value)
		{
			// A null array adds nothing and is not an error; null entries inside the array are
			// added as they are.
			if( value != null )
				foreach(string val in value)
					this.Add(val);
		}

		/// <summary>
		/// Determines if collection cantains value.
		/// </summary>
		public bool Contains(string value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Copies collection to the value array.
		/// </summary>
		public void CopyTo(string[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns index of the value.
		/// </summary>
		public int IndexOf(string value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts label to the collection at the speciefied position.
		/// </summary>
		public void Insert(int index, string value)
		{
			List.Insert(index, value);
			RefreshDataBinding(index, value);
		}

		/// <summary>
		/// Removes value from the collection.
		/// </summary>
		public void Remove(string value)
		{
			List.Remove(value);
			( (IGraphItem)this ).IsDirty = true;
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			ClearData();
		}

		/// <summary>
		/// Gets count of the items in the collection.
		/// </summary>
		[Browsable(false)]
		public int Count
		{
			get { return List.Count; }
		}

		/// <summary>
		/// Removes item from the collection.
		/// </summary>
		public void RemoveAt(int index)
		{
			// Like the other mutators, this sets IsDirty, so the parent is told about the
			// removal.
			List.RemoveAt(index);
			( (IGraphItem)this ).IsDirty = true;
		}
		
		void ICollection.CopyTo(Array array, int index)
		{
			List.CopyTo(array, index);
		}

		int ICollection.Count
		{
			get { return List.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return List.GetEnumerator();
		}

		#region Databinding support
		private void ClearData()
		{
			List.Clear();
			( (IGraphItem)this ).IsDirty = true;
		}
		#endregion

		/// <summary>
		/// Returns array of the labels included in the collection.
		/// </summary>
		public string[] GetLabels()
		{
			int count = List.Count;
			string[] res = new string[count];
			for(int i = 0; i < count; i++)
				res[i] = (string)List[i];
			return res;
		}
		#region IList Members

		int IList.Add(object value)
		{
			return Add((string)value);
		}

		void IList.Clear()
		{
			ClearData();
		}

		bool IList.Contains(object value)
		{
			// Compares by string value through IndexOf, the same as the public Contains.
			return IndexOf((string)value) >= 0;
		}

		int IList.IndexOf(object value)
		{
			return IndexOf((string)value);
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, (string)value);
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		void IList.Remove(object value)
		{
			Remove((string)value);
		}

		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = (string)value;
			}
		}

		#endregion

		#region IGraphItem Members

		bool IGraphItem.IsAttachable
		{
			get { return isAttachable; }
			set { isAttachable = value; }
		}

		IGraphItem IGraphItem.Parent
		{
			get { return m_parent; }
		}

		/// <summary>
		/// The parent is stored before IsDirty is set, so the change reaches the new parent right
		/// away.
		/// </summary>
		void IGraphItem.AttachParent(IGraphItem parent)
		{
			if( !isAttachable )
				return;
			m_parent = parent;
			( (IGraphItem)this ).IsDirty = true;
		}

		/// <summary>
		/// The getter always returns true, so readers always treat the labels as changed; the
		/// setter only passes true on to the parent and never clears anything.
		/// </summary>
		bool IGraphItem.IsDirty
		{
			get
			{
				return true;
			}
			set
			{
				bool dirty = value;
				if( dirty && m_parent != null )
				{
					m_parent.IsDirty = true;
				}
			}
		}

		#endregion
	}
}
