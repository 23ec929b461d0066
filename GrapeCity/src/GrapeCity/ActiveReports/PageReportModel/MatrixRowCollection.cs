using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a collection of <see cref="MatrixRow"/> objects.
	/// </summary>
	/// <seealso cref="ItemCollection{MatrixRow}" />
	[Serializable]
	public sealed  class MatrixRowCollection : ItemCollection<MatrixRow>
	{
		/// <summary>
		/// The internal constructor means only this assembly creates the row list.
		/// </summary>
		internal MatrixRowCollection()
		{
		}
	}
}
