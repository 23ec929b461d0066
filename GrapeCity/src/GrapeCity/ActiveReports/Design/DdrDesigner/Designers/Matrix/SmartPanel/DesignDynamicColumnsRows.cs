/*
 * Wraps a model DynamicColumnsRows for the smart panel. Sorting and Visibility are passed straight
 * through from the model. Grouping is wrapped in a GroupingWrapper created once, tied to the
 * owning report item, and then reused.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed class DesignDynamicColumnsRows
	{
		private readonly DynamicColumnsRows _realObject;
		private GroupingWrapper _grouping;
		private readonly ReportItem _owner;

		public DesignDynamicColumnsRows(DynamicColumnsRows realObject, ReportItem owner)
		{
			_realObject = realObject;
			_owner = owner;
		}

		public GroupingWrapper Grouping
		{
			get
			{
				// The wrapper is cached, so repeated Name reads and writes go through the same
				// GroupingWrapper instance.
				if (_grouping == null)
				{
					_grouping = new GroupingWrapper(_realObject.Grouping, _owner);
				}
				return _grouping;
			}
		}

        public SortByCollection Sorting
		{
			get
			{
				return _realObject.Sorting;
			}
		}

        public Visibility Visibility
		{
			get
			{
				return _realObject.Visibility;
			}
		}
	}
}
