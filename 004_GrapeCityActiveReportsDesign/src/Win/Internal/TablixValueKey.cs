using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provides information about domtable cell.
	/// </summary>
	internal sealed class TablixValueKey : ICloneable
	{
		/// <summary>
		/// Gets or sets the name of parent column. Used for building tablix hierarhy.
		/// </summary>
		public string ParentColumnName { get; set; }

		/// <summary>
		/// Gets or sets the name of parent row.
		/// </summary>
		public string ParentRowName { get; set; }

		/// <summary>
		/// Gets or sets the name of column.
		/// </summary>
		public string ColumnName { get; set; }

		/// <summary>
		/// Gets or sets the name of row.
		/// </summary>
		public string RowName { get; set; }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public TablixValue Value { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is total.
		/// </summary>
		public bool IsTotal { get; set; }

		/// <summary>
		/// Gets or sets the name of the row for total column.
		/// </summary>
		public string TotalParentRowName { get; set; }

		/// <summary>
		/// Gets or sets the name of the column for total row.
		/// </summary>
		public string TotalParentColumnName { get; set; }


		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone() => new TablixValueKey
		{
			Value = Value?.Clone() as TablixValue,
			ParentColumnName = ParentColumnName,
			TotalParentColumnName = TotalParentColumnName,
			TotalParentRowName = TotalParentRowName,
			ColumnName = ColumnName,
			ParentRowName = ParentRowName,
			RowName = RowName,
			IsTotal = IsTotal,
		};
	}
}
