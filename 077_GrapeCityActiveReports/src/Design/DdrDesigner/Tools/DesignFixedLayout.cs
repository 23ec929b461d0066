using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Basic information about fixed layout element.
	/// </summary>
	internal struct DesignFixedLayout
	{
		/// <summary>
		/// Fields are readonly and only set by the constructor, so a copy of this struct never
		/// changes after creation.
		/// </summary>
		readonly IComponent _parent;
		readonly string _dataSetName;
		readonly Grouping _grouping;

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignFixedLayout"/> struct.
		/// </summary>
		public DesignFixedLayout(IComponent parent, string dataSetName, Grouping grouping)
		{
			// Values are stored as given; a null parent, dataset name or grouping is not rejected
			// here.
			_parent = parent;
			_dataSetName = dataSetName;
			_grouping = grouping;
		}

		/// <summary>
		/// Gets parent component.
		/// </summary>
		internal IComponent Parent => _parent;

		/// <summary>
		/// Gets the dataset name.
		/// </summary>
		[TypeConverter(typeof(DataSetNameConverter))]
		public string DataSetName => _dataSetName;

		/// <summary>
		/// Gets the grouping.
		/// </summary>
		[TypeConverter(typeof(SimpleGroupingConverter))]
		[Editor(typeof(GroupingUITypeEditor), typeof(UITypeEditor))]
		public Grouping Grouping => _grouping;
	}
}
