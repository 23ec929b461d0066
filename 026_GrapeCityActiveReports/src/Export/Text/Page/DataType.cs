using System;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Indicates a data type
	/// </summary>
	public enum DataType
	{
		/// <summary>
		/// Describes the shape of a DataMember: a single object, a scalar field, or a collection.
		/// </summary>
		Object,
		Field,
		Collection
	}
}
