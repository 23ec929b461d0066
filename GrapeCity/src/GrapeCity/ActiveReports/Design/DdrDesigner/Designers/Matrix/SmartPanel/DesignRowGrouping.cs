/*
 * Wraps a model RowGrouping for list binding in the matrix smart panel. Name reads and writes the
 * grouping name through a lazily created DesignDynamicColumnsRows over the grouping's DynamicRows.
 * A real change notifies the owning collection so bound views refresh, and the explicit cast
 * returns the wrapped model object.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed class DesignRowGrouping
	{
		#region Fields
        private readonly RowGrouping _realRowGrouping;

		private DesignRowGroupingCollection _owner;

		private readonly ReportItem _reportItem;

		public const string DisplayMemberPropertyName = "Name";

		private DesignDynamicColumnsRows _dynamicColumnsRows;
		#endregion

		#region Construction

		public DesignRowGrouping(RowGrouping realRowGrouping, DesignRowGroupingCollection owner, ReportItem reportItem)
		{
			_realRowGrouping = realRowGrouping;
			_owner = owner;
			_reportItem = reportItem;
		}

		#endregion

		#region Public members

		public DesignDynamicColumnsRows DynamicColumnsRows
		{
			get
			{
				if (_dynamicColumnsRows == null)
				{
					// Wraps DynamicRows, the row counterpart of the column wrapper's
					// DynamicColumns.
					_dynamicColumnsRows = new DesignDynamicColumnsRows(_realRowGrouping.DynamicRows, _reportItem);
				}
				return _dynamicColumnsRows;
			}
		}

		public string Name
		{
			get
			{
				return DynamicColumnsRows.Grouping.Name;
			}
			set
			{
				// The owner is only notified when the name differs from the current one.
				if (DynamicColumnsRows.Grouping.Name != value)
				{
					DynamicColumnsRows.Grouping.Name = value;
					RaiseItemChanged();
				}
			}
		}

		#endregion

		#region Private members

		private void RaiseItemChanged()
		{
			if (_owner != null)
			{
				_owner.NotifyListItemChanged(this);
			}
		}

		#endregion

		#region Common operators

		/// <summary>
		/// The collection uses this cast when it writes wrappers into its model collection.
		/// </summary>
		public static explicit operator RowGrouping(DesignRowGrouping designRowGrouping)
		{
			return designRowGrouping._realRowGrouping;
		}

		#endregion
	}
}
