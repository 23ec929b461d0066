/*
 * Wraps the model's dynamic columns or rows for the smart panel. The grouping wrapper is created
 * once, on first access, while sorting and visibility are returned as the model's own objects.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed class DesignDynamicColumnsRows
	{
		private DynamicColumnsRows _realObject;
		private GroupingWrapper _grouping;
		private readonly ReportItem _owner;


		public DesignDynamicColumnsRows(DynamicColumnsRows dynamicColumnsRows, ReportItem owner)
		{
			_realObject = dynamicColumnsRows;
			_owner = owner;
		}

		public GroupingWrapper Grouping
		{
			get
			{
				if (_grouping == null)
					_grouping = new GroupingWrapper(_realObject.Grouping, _owner);
				return _grouping;
			}
		}

		public SortByCollection Sorting
		{
			get { return _realObject.Sorting; }
		}

		public Visibility Visibility
		{
			get { return _realObject.Visibility; }
		}
	}
}
