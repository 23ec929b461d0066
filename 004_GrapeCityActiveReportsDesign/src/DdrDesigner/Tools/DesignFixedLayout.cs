using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Helper structure for showing fixed layout in DDR2 designer.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	internal struct DesignFixedLayout
	{
		/// <summary>
		/// The parent is kept for internal use and is not shown in the grid, because it is internal
		/// and carries no grid attributes.
		/// </summary>
		private readonly IComponent _parent;
		private readonly string _dataSetName;
		private readonly Grouping _grouping;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parent">The dataregion to be linked to this fixed layout.</param>
		/// <param name="dataSetName">Layout dataset name.</param>
		/// <param name="grouping">Layout dataset grouping.</param>
		public DesignFixedLayout(IComponent parent, string dataSetName, Grouping grouping)
		{
			// The fields are readonly, so a changed dataset or grouping needs a new struct value.
			_parent = parent;
			_dataSetName = dataSetName;
			_grouping = grouping;
		}

		internal IComponent Parent => _parent;

		/// <summary>
		/// Layout dataset name.
		/// </summary>
		[TypeConverter(typeof(DataSetNameConverter))]
		public string DataSetName => _dataSetName;

		/// <summary>
		/// Layout dataset grouping.
		/// </summary>
		[TypeConverter(typeof(SimpleGroupingConverter))]
		[Editor(typeof(GroupingUITypeEditor), typeof(UITypeEditor))]
		public Grouping Grouping => _grouping;
	}
}
