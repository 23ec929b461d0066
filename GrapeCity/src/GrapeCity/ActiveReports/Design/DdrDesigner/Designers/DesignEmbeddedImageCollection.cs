/*
 * Exposes a report's embedded images to Windows Forms data binding as DesignEmbeddedImage wrappers
 * held in the same order as the report's EmbeddedImageCollection. Add and AddNew write the report
 * collection first and then the wrapper list, whose insert hooks raise ItemAdded. Removals and
 * clears go through the CollectionBase hooks, which drop the report entry at the same index before
 * the wrapper goes. Moves change the wrapper list directly and then rebuild the report collection
 * from it. Each change to the report collection is wrapped in a ComponentUpdate for the report and
 * descriptor, and ListChanged tells bound controls what happened.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignEmbeddedImageCollection : CollectionBase, IBindingList
	{
		public static string MappingName
		{
			get { return "DesignEmbeddedImageCollection"; }
		}

		/// <summary>
		/// Holds the report's images in InnerList's order; OnRemove removes by position and the
		/// wrappers' duplicate-name check reads it.
		/// </summary>
		public EmbeddedImageCollection _realCollection;
		private readonly Report _report;
		private readonly PropertyDescriptor _descriptor;

		public Report Report
		{
			get
			{
				return _report;
			}
		}

		internal PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return _descriptor;
			}
		}

		public DesignEmbeddedImageCollection(Report report, PropertyDescriptor descriptor, EmbeddedImageCollection realCollection, IMasterContentService masterContentService)
		{
			if (report == null)
				throw new ArgumentNullException("report");
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");
			if (masterContentService == null)
				throw new ArgumentNullException("masterContentService");

			_descriptor = descriptor;
			_report = report;
			_realCollection = realCollection;

			if (realCollection != null)
			{
				foreach (EmbeddedImage embeddedImage in realCollection)
				{
					// An image is read-only only when the service reports the master as its owner
					// and the report being edited is not the master itself.
					bool ownedByMaster = masterContentService.GetOwner(embeddedImage) == ItemOwners.Master	&& !masterContentService.IsMaster;
					InnerList.Add(CreateDesignWrapper(embeddedImage, ownedByMaster));
				}
			}
		}

		private void UpdateRealCollection()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Clear();
				// Clears and re-adds every image in wrapper order, so after a move the report's
				// order matches the grid's.
				for (int i = 0; i < List.Count; i++)
				{
					_realCollection.Add((EmbeddedImage)this[i]);
				}
			}
		}

		private DesignEmbeddedImage CreateDesignWrapper(EmbeddedImage realEmbeddedImage, bool readOnly)
		{
			return new DesignEmbeddedImage(this, realEmbeddedImage, readOnly);
		}

		public int Add(DesignEmbeddedImage designEmbeddedImage)
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add((EmbeddedImage)designEmbeddedImage);
			}

			// List.Add runs the insert hooks, so ItemAdded is raised after the report already
			// holds the image.
			return List.Add(designEmbeddedImage);
		}

		public void Remove(DesignEmbeddedImage designEmbeddedImage)
		{
			// Goes through the OnRemove hook, which removes the report's entry at the same index.
			List.Remove(designEmbeddedImage);
		}

		public void MoveUp(int index)
		{
			// Valid indexes run from 1 to Count - 1; with three items, index 2 moves to 1.
			if (index <= 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");

			object item = InnerList[index];
			if (item == null)
				return;

			// Direct InnerList removal and insertion skip the CollectionBase hooks, so the grid
			// sees only the move; the following sync restores the report's copy.
			InnerList.RemoveAt(index);
			InnerList.Insert(index - 1, item);
			UpdateRealCollection();

			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
		}

		public void MoveDown(int index)
		{
			// Valid indexes run from 0 to Count - 2; with three items, index 1 moves to 2.
			if (index < 0 || index >= Count - 1)
				throw new ArgumentOutOfRangeException("index");

			object item = InnerList[index];
			if (item == null)
				return;

			InnerList.RemoveAt(index);
			InnerList.Insert(index + 1, item);
			UpdateRealCollection();

			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
		}

		public DesignEmbeddedImage this[int index]
		{
			get
			{
				// Yields null for an entry that is not a DesignEmbeddedImage instead of throwing.
				return List[index] as DesignEmbeddedImage;
			}
		}

		protected override void OnClear()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				// The report collection is emptied before the wrapper list.
				_realCollection.Clear();
			}
			base.OnClear();
		}

		protected override void OnRemove(int index, object value)
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				// Removes by position, relying on the report collection holding the images in
				// wrapper order.
				_realCollection.RemoveAt(index);
			}
			base.OnRemove(index, value);
		}

		internal void NotifyListItemChanged(DesignEmbeddedImage item)
		{
			int index = InnerList.IndexOf(item);
			// A wrapper no longer in the list raises nothing.
			if (index < 0)
				return;

			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		private void OnListChanged(ListChangedType changedType, int index, int oldIndex)
		{
			if (ListChanged != null)
			{
				ListChanged(this, new ListChangedEventArgs(changedType, index, oldIndex));
			}
		}


		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			// Sorting, indexes and searching are not supported: these members throw
			// NotSupportedException, matching SupportsSorting and SupportsSearching returning
			// false.
			throw new NotSupportedException();
		}

		bool IBindingList.AllowNew
		{
			get { return true; }
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			throw new NotSupportedException();
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { throw new NotSupportedException(); }
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			throw new NotSupportedException();
		}

		bool IBindingList.SupportsSorting
		{
			get { return false; }
		}

		bool IBindingList.IsSorted
		{
			get { return false; }
		}

		bool IBindingList.AllowRemove
		{
			get { return true; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return false; }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { throw new NotSupportedException(); }
		}

		public event ListChangedEventHandler ListChanged;

		bool IBindingList.SupportsChangeNotification
		{
			get { return true; }
		}

		void IBindingList.RemoveSort()
		{
			throw new NotSupportedException();
		}

		object IBindingList.AddNew()
		{
			return AddNew();
		}

		public DesignEmbeddedImage AddNew()
		{
			// Starts from an empty image; if the row is left with an empty field, the wrapper's
			// EndEdit or CancelEdit removes it again.
			DesignEmbeddedImage designEmbeddedImage = CreateDesignWrapper(new EmbeddedImage(), false);
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add((EmbeddedImage)designEmbeddedImage);
			}
			List.Add(designEmbeddedImage);
			return designEmbeddedImage;
		}

		bool IBindingList.AllowEdit
		{
			get { return true; }
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			throw new NotSupportedException();
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// Each completed CollectionBase change is forwarded to ListChanged with the affected
			// index.
			base.OnSetComplete(index, oldValue, newValue);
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
	}
}
