using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// ReportComponentContainer is the class that all report environment classes inherit from.
	/// This class provides the holding mechanism for all items inside the container.
	/// </summary>
	public abstract class ReportComponentContainer : ReportComponent, IReportComponentContainer, IRdlContainer
	{
		#region Fields

		private bool _sorted;
		private ReportItemCollection _reportItems = new ReportItemCollection();

		#endregion Fields

		#region Constructors and Destructors

		/// <summary>
		/// Every item added to the collection is reparented to this container and marks the order
		/// as unsorted.
		/// </summary>
		internal ReportComponentContainer()
		{
			_reportItems.ItemAdded += _reportItems_ItemAdded;
		}

		private void _reportItems_ItemAdded(object sender, ReportItemCollectionEventArgs e)
		{
			_sorted = false;
			e.Value.Parent = this;
		}

		#endregion Constructors and Destructors

		#region Public Methods, Operators

		/// <summary>
		/// Re-sorts the collection.
		/// </summary>
		public void SortReportItems()
		{
			// The handler is passed along, presumably so the sorted collection that replaces the
			// list keeps the same reparenting hook.
			RomUtils.SortReportItems(_reportItems_ItemAdded, ref _reportItems, ref _sorted);
		}

		#endregion Public Methods, Operators

		#region Public Properties

		/// <summary>
		/// Attribute item collection.
		/// </summary>
		public ReportItemCollection ReportItems
		{
			get
			{
				return _reportItems;
			}
		}

		/// <summary>
		/// Bulk up our ReportComponentCollection of the different report components (ReportItems, CalculatedFields, and Variables).
		/// </summary>
		public virtual ReportComponentCollection Components
		{
			get
			{
				// Each call builds a new snapshot, so later additions do not appear in a
				// collection returned earlier.
				IReportComponent[] components = ReportItems.ToArray();

				return new ReportComponentCollection(components);
			}
		}

		#endregion Public Properties

		#region Protected Methods

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
		}

		#endregion Protected Methods

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
