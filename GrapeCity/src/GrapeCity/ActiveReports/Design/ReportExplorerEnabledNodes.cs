using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This enumeration specifies the nodes to be enabled in the report explorer.
	/// </summary>
	[
	Flags
	]
	public enum ReportExplorerEnabledNodes
	{
		/// <summary>
		/// Report Explorer does not display parameters, data sources/datasets nodes. 
		/// </summary>
		None = (int)ReportExplorerNodes.None,

		/// <summary>
		/// Report Explorer displays parameters
		/// </summary>
		Parameters = 0x0001, 

		/// <summary>
		/// Report Explorer displays the data sources
		/// </summary>
		DataSources = 0x0002, 

		/// <summary>
		/// Report Explorer displays the datasets
		/// </summary>
		DataSets = 0x0004,

		/// <summary>
		/// Report Explorer displays data sources, datasets and parameters
		/// </summary>
		All = Parameters | DataSources | DataSets,
	}

	/// <summary>
	/// This enumeration specifies the nodes to be enabled in the report explorer.
	/// </summary>
	public enum ReportExplorerEnabledNodesInternal
	{
		/// <summary>
		/// Report Explorer displays slicers
		/// </summary>
		Slicers = 0x0008,
	}
}
