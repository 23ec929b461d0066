/*
 * Describes DBF table fields and records, which can be read by ordinal or by name.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf
{
	/// <summary>
	/// Each value is stored as one byte and is the ASCII code of a letter, for example Char = 67 is
	/// 'C' and Numeric = 78 is 'N'.
	/// </summary>
	public enum DbfType : byte
	{
		Autoincrement = 43,
		Timestamp = 64,
		Binary = 66,
		Char = 67,
		Date = 68,
		Float = 70,
		Ole = 71,
		Long = 73,
		Logical = 76,
		Memo = 77,
		Numeric = 78,
		Double = 79
	}

	public interface IDbfField
	{
		int Ordinal { get; }

		string Name { get; }

		DbfType Type { get; }

		int Length { get; }
	}

	public interface IDbfRecord
	{
		object this[int index] { get; }

		object this[string name] { get; }

		IEnumerable<IDbfField> Fields { get; }

		string GetInvariantString(int ordinal);
	}
}
