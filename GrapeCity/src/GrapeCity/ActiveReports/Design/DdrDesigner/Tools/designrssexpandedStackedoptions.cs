using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// A structure holding data of an DesignRssExpandedStackedOptions.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignRssExpandedStackedOptions
	{
		/// <summary>
		/// The value is stored as given, with no range check; a default instance holds zero rows.
		/// </summary>
		private readonly int _rowCount;
		/// <summary>
		/// Initializes a new instance of the DesignRssExpandedStackedOptions class.
		/// </summary>
		/// <param name="rowCount">The number of rows.</param>
		public DesignRssExpandedStackedOptions(int rowCount)
		{
			// Only this constructor can set the row count, since the field is readonly and the
			// struct has no setter.
			this._rowCount = rowCount;
		}

		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		[DescriptionAttribute("Desc_RssExpandedStackedOptions_RowCount")]
		public int RowCount
		{
			get
			{
				return this._rowCount;
			}
		}
}
} 
