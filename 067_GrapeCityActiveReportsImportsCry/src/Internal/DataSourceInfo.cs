namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
	using System.Collections.Generic;

	/// <summary>
	/// Holds the data source query and the field name map.
	/// </summary>
	internal class DataSourceInfo
	{
		/// <summary>
		/// The data source query.
		/// </summary>
		public string Query;

		/// <summary>
		/// The field name map.
		/// </summary>
		public Dictionary<string, string> FieldMap = new Dictionary<string, string>();
	}
}
