using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a collection of <see cref="MatrixCell"/> objects.
	/// </summary>
	/// <seealso cref="ItemCollection{MatrixCell}" />
	[Serializable]
	public sealed  class MatrixCellCollection : ItemCollection<MatrixCell>
	{
		/// <summary>
		/// The internal constructor means only this assembly creates these collections for their
		/// owning rows.
		/// </summary>
		internal MatrixCellCollection()
		{
		}
	}
}
