using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This enumeration specifies the report explorer nodes.
	/// </summary>
	[
	Flags
	]
	public enum ReportExplorerNodes
	{
		/// <summary>
		/// Initial static nodes
		/// </summary>
		None = 0,

		/// <summary>
		/// Datasource and Fields node
		/// </summary>
		DataSourceAndFields = 1,

		/// <summary>
		/// Parameter Node
		/// </summary>
		Parameters = 2,

		/// <summary>
		/// Settings node.
		/// </summary>
		Settings = 4,

		/// <summary>
		/// Common Values node.
		/// </summary>
		CommonValues = 8,

		/// <summary>
		/// Datasource, Fields and Common Values nodes
		/// </summary>
		All = DataSourceAndFields | Parameters | Settings | CommonValues
	}

	/// <summary>
	/// This enumeration specifies the report explorer nodes.
	/// </summary>
	public enum ReportExplorerNodesInternal
	{
		/// <summary>
		/// Slicers node
		/// </summary>
		Slicers = 16,
	}
}
