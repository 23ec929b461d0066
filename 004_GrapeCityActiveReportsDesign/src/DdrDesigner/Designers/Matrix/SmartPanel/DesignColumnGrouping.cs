/*
 * Wraps a model column grouping for the smart-panel list and exposes its name through a
 * dynamic-columns wrapper that is built lazily. When the name changes, the wrapper tells its
 * owning collection so that bound lists refresh. The explicit conversion returns the wrapped model
 * object, which the collection uses to keep its model list in step.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed class DesignColumnGrouping
	{
		private ColumnGrouping _realColumnGrouping;
		private DesignColumnGroupingCollection _owner;
		private readonly ReportItem _reportItem;
		public const string DisplayMemberPropertyName = "Name";
		private DesignDynamicColumnsRows _dynamicColumnsRows;

		public DesignColumnGrouping(ColumnGrouping rowGrouping, DesignColumnGroupingCollection owner, ReportItem reportItem)
		{
			_realColumnGrouping = rowGrouping;
			_owner = owner;
			_reportItem = reportItem;
		}

		public DesignDynamicColumnsRows DynamicColumnsRows
		{
			get
			{
				if (_dynamicColumnsRows == null)
					_dynamicColumnsRows = new DesignDynamicColumnsRows(_realColumnGrouping.DynamicColumns, _reportItem);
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
				// Only a real change notifies the owner, so assigning the same name raises no list
				// event.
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

		public static explicit operator ColumnGrouping(DesignColumnGrouping designColumnGrouping)
		{
			return designColumnGrouping._realColumnGrouping;
		}
	}
}
