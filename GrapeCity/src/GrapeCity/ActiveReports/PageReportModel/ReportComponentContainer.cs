using System;

namespace GrapeCity.ActiveReports.PageReportModel {
	/// <summary>
	/// Represents the report container which can contain report items.
	/// </summary>
	public abstract class ReportComponentContainer : ReportComponent, IReportComponentContainer, IDisposable, IRdlContainer {
		bool _sorted;
		ReportItemCollection _reportItems = new ReportItemCollection();
		internal ReportComponentContainer() {
			// Each item added becomes a child of this container and marks the list as unsorted.
			_reportItems.ItemAdded += _reportItems_ItemAdded;
		}
		void _reportItems_ItemAdded(object sender, ReportItemCollectionEventArgs e) {
			_sorted = false;
			e.Value.Parent = this;
		}
		/// <summary>
		/// Gets the collection of report items.
		/// </summary>
		public ReportItemCollection ReportItems {
			get {
				return _reportItems;
			}
		}
		/// <summary>
		/// Sorts the collection of report items.
		/// </summary>
		public void SortReportItems() {
			// The handler is passed along so that an item added to a rebuilt list is still
			// tracked. The list and the sorted flag may be replaced through ref.
			RomUtils.SortReportItems(_reportItems_ItemAdded, ref _reportItems, ref _sorted);
		}

		#region IReportComponentContainer Members

		/// <summary>
		/// Gets the report components.
		/// </summary>
		public virtual ReportComponentCollection Components {
			get {
				// Builds a new snapshot on each call, so changes made to ReportItems afterwards
				// are not reflected in it.
				IReportComponent[] list = ReportItems.ToArray();
				return new ReportComponentCollection(list);
			}
		}

		#endregion

		#region IDisposable Members
		void IDisposable.Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected override void Dispose(bool disposing) {
		}
		#endregion
	}
}
