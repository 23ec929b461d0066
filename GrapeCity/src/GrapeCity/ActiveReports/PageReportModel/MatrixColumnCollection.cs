using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a collection of <see cref="MatrixColumn"/> objects.
	/// </summary>
	/// <seealso cref="System.Collections.ObjectModel.Collection{MatrixColumn}" />
	[Serializable]
	public sealed  class MatrixColumnCollection:Collection<MatrixColumn>
	{
		/// <summary>
		/// The internal constructor means only this assembly creates the column list.
		/// </summary>
		internal MatrixColumnCollection()
		{
		}

		/// <summary>
		/// Adds the range of objects to the internal list
		/// </summary>
		/// <param name="collection">The collection.</param>
		public void AddRange(IEnumerable<MatrixColumn> collection)
		{
			// A null range is a no-op rather than an exception.
			if (collection == null)
				return;
			// Each column goes through Add, so any InsertItem override in Collection<T> applies to
			// every element.
			foreach (MatrixColumn col in collection)
				this.Add(col);
		}
	}

}
