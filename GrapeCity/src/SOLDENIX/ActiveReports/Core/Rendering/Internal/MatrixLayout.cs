/*
 * Checks that the matrix, both hierarchies and the report are present, keeps the two hierarchies
 * as given, and builds the flat MatrixBody from them once, at construction.
 */
using GrapeCity.ActiveReports.PageReportModel;

using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	// Generates additional data structures needed by MatrixBody to create correct report structure.
	internal sealed class MatrixLayout
	{
		public MatrixLayout(Matrix matrix, IEnumerable<MatrixNode> rowHierarchy, IEnumerable<MatrixNode> columnHierarchy, Report report)
		{
			if (matrix == null)
				throw new ArgumentNullException(nameof(matrix));

			if (rowHierarchy == null)
				throw new ArgumentNullException(nameof(rowHierarchy));

			if (columnHierarchy == null)
				throw new ArgumentNullException(nameof(columnHierarchy));

			if (report == null)
				throw new ArgumentNullException(nameof(report));

			RowHierarchy = rowHierarchy;
			ColumnHierarchy = columnHierarchy;
			// Build takes the column hierarchy before the row hierarchy, the reverse of this
			// constructor's parameter order; Build enumerates both, and the properties later
			// return these same stored references.
			Body = MatrixBody.Build(matrix, ColumnHierarchy, RowHierarchy, report);
		}

		private MatrixBody body;
		private IEnumerable<MatrixNode> rows, columns;

		public MatrixBody Body
		{
			get => body;
			private set => body = value;
		}

		public IEnumerable<MatrixNode> RowHierarchy
		{
			get => rows;
			private set => rows = value;
		}

		public IEnumerable<MatrixNode> ColumnHierarchy
		{
			get => columns;
			private set => columns = value;
		}
	}
}
