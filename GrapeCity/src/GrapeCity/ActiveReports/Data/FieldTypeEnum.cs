using System;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Type of a data field.
	/// </summary>
	public enum FieldTypeEnum
	{
		/// <summary>
		/// Not available
		/// </summary>
		None = 0,
		/// <summary>Field holds a string.</summary>
		String = 1,
		/// <summary>Field holds a date.</summary>
		Date = 2,
		/// <summary>Field holds an integer.</summary>
		Int32 = 3,
		/// <summary>Field holds a float.</summary>
		Float = 4,
		/// <summary>Field holds a double.</summary>
		Double = 5,
		/// <summary>Field holds a boolean.</summary>
		Boolean = 6
	}
}
