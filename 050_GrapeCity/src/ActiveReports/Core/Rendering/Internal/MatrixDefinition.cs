/*
 * Holds a matrix's row and column member hierarchies together with the body layout built from
 * them. The constructor rejects any null argument with ArgumentNullException, stores both
 * hierarchies and then builds the body. All three properties have private setters, so the values
 * are fixed once construction finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Parser;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class MatrixDefinition
	{
		private MatrixLayout body;
		private IEnumerable<MatrixMember> rowHierarchy;
		private IEnumerable<MatrixMember> columnHierarchy;

		public MatrixLayout Body
		{
			get
			{
				return this.body;
			}
			private set
			{
				this.body = value;
			}
		}

		public IEnumerable<MatrixMember> RowHierarchy
		{
			get
			{
				return this.rowHierarchy;
			}
			private set
			{
				this.rowHierarchy = value;
			}
		}

		public IEnumerable<MatrixMember> ColumnHierarchy
		{
			get
			{
				return this.columnHierarchy;
			}
			private set
			{
				this.columnHierarchy = value;
			}
		}

		public MatrixDefinition(Matrix matrix, IEnumerable<MatrixMember> rowHierarchy, IEnumerable<MatrixMember> columnHierarchy, Report report)
		{
			if (matrix == null)
			{
				throw new ArgumentNullException("matrix");
			}
			else if (rowHierarchy == null)
			{
				throw new ArgumentNullException("rowHierarchy");
			}
			else if (columnHierarchy == null)
			{
				throw new ArgumentNullException("columnHierarchy");
			}
			else if (report == null)
			{
				throw new ArgumentNullException("report");
			}
			this.RowHierarchy = rowHierarchy;
			this.ColumnHierarchy = columnHierarchy;
			// Build takes column members before row members, the reverse of this constructor's
			// parameter order. The hierarchies are stored first so Build reads the same sequences
			// the properties expose.
			this.Body = MatrixLayout.Build(matrix, this.ColumnHierarchy, this.RowHierarchy, report);
		}
	}
}
