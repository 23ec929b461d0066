using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
#if DEBUG1
	/// <summary>
	/// DesignRowGrouping acts as a wrapper over real PageReportModel.RowGrouping - provides editor suitable design-time 
	/// access to the contents of the object.
	/// </summary>
#endif
	internal sealed class DesignRowGrouping
	{
		private RowGrouping _realRowGrouping;
		private DesignRowGroupingCollection _owner;
		private readonly ReportItem _reportItem;
		public const string DisplayMemberPropertyName = "Name";
		private DesignDynamicColumnsRows _dynamicColumnsRows;

		public DesignRowGrouping(RowGrouping rowGrouping, DesignRowGroupingCollection owner, ReportItem reportItem)
		{
			_realRowGrouping = rowGrouping;
			_owner = owner;
			_reportItem = reportItem;
		}

		public DesignDynamicColumnsRows DynamicColumnsRows
		{
			get
			{
				if (_dynamicColumnsRows == null)
					_dynamicColumnsRows = new DesignDynamicColumnsRows(_realRowGrouping.DynamicRows, _reportItem);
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
				if (DynamicColumnsRows.Grouping.Name != value)
				{
					DynamicColumnsRows.Grouping.Name = value;
					RaiseItemChanged();
				}
			}
		}

		/// <summary>
		/// Changes this object in the list.
		/// </summary>
		private void RaiseItemChanged()
		{
			if (_owner != null)
				_owner.NotifyListItemChanged(this);
		}

		public static explicit operator RowGrouping(DesignRowGrouping designRowGrouping)
		{
			return designRowGrouping._realRowGrouping;
		}
	}
}
