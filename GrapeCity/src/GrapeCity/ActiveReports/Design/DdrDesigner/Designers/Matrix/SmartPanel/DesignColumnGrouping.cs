/*
 * Wraps a model ColumnGrouping for list binding in the matrix smart panel. Name reads and writes
 * the grouping name through a lazily created DesignDynamicColumnsRows over the grouping's
 * DynamicColumns. A real change notifies the owning collection so bound views refresh, and the
 * explicit cast returns the wrapped model object.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed class DesignColumnGrouping
	{
		#region Fields
        private readonly ColumnGrouping _realColumnGrouping;

		private DesignColumnGroupingCollection _owner;

		private readonly ReportItem _reportItem;

		/// <summary>
		/// This is the name of the property a bound list control shows for each item.
		/// </summary>
		public const string DisplayMemberPropertyName = "Name";

		private DesignDynamicColumnsRows _dynamicColumnsRows;
		#endregion

		#region Construction

		public DesignColumnGrouping(ColumnGrouping realColumnGrouping, DesignColumnGroupingCollection owner, ReportItem reportItem)
		{
			_realColumnGrouping = realColumnGrouping;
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
					_dynamicColumnsRows = new DesignDynamicColumnsRows(_realColumnGrouping.DynamicColumns, _reportItem);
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
				// The owner is only notified when the name actually differs, so setting the same
				// name raises no ItemChanged.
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
		/// The collection classes use this cast to push wrappers into the model collection.
		/// </summary>
		public static explicit operator ColumnGrouping(DesignColumnGrouping designColumnGrouping)
		{
			return designColumnGrouping._realColumnGrouping;
		}

		#endregion
	}
}
