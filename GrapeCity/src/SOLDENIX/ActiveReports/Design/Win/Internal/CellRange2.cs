/*
 * Describes a rectangular block of grid cells owned by a report item designer. The block's extent
 * is checked once at construction and then exposed as first and last row and column indices,
 * alongside settable tags for the cells' role, the designated component and their pixel bounds.
 * The shorter constructors build a single cell, using the Default role when none is given.
 * CellRangeList is an abstract List of these ranges for subclasses to build on.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

	internal sealed class CellRange2
	{
		private readonly int firstRow;
		private readonly int firstColumn;
		private readonly int numberOfRows;
		private readonly int numberOfColumns;

		/// <summary>
		/// Rejects a null designer, negative starting indices and counts below one, so every range
		/// covers at least one cell and the Last properties never fall below the First ones.
		/// </summary>
		public CellRange2(ReportItemDesigner designer, int firstRow, int numberOfRows, int firstColumn, int numberOfColumns, Designation cellDesignation)
		{
			if (designer == null)
				throw new ArgumentNullException("designer");
			if (firstRow < 0)
				throw new ArgumentOutOfRangeException("firstRow");
			if (numberOfRows <= 0)
				throw new ArgumentOutOfRangeException("numberOfRows");
			if (firstColumn < 0)
				throw new ArgumentOutOfRangeException("firstColumn");
			if (numberOfColumns <= 0)
				throw new ArgumentOutOfRangeException("numberOfColumns");

			this.Designer = designer;
			this.firstRow = firstRow;
			this.numberOfRows = numberOfRows;
			this.firstColumn = firstColumn;
			this.numberOfColumns = numberOfColumns;
			this.CellDesignation = cellDesignation;
		}

		public CellRange2(ReportItemDesigner designer, int firstRow, int firstColumn, Designation cellDesignation)
			: this(designer, firstRow, 1, firstColumn, 1, cellDesignation)
		{
		}

		public CellRange2(ReportItemDesigner designer, int firstRow, int firstColumn)
			: this(designer, firstRow, 1, firstColumn, 1, Designation.Default)
		{
		}

		public int FirstRow
		{
			get { return firstRow; }
		}

		public int LastRow
		{
			// The end index is inclusive: a firstRow of 2 with numberOfRows 3 covers rows 2, 3 and
			// 4, so LastRow returns 2 + 3 - 1 = 4.
			get { return firstRow + numberOfRows - 1; }
		}

		public int FirstColumn
		{
			get { return firstColumn; }
		}

		public int LastColumn
		{
			// Same inclusive rule as LastRow, applied to columns.
			get { return firstColumn + numberOfColumns - 1; }
		}

		public int NumberOfRows
		{
			get { return numberOfRows; }
		}

		public int NumberOfColumns
		{
			get { return numberOfColumns; }
		}

		/// <summary>
		/// Unlike the row and column extent, these four properties stay settable after
		/// construction, and their setters do no checking.
		/// </summary>
		public Designation CellDesignation { get; set; }

		public ReportItemDesigner Designer { get; set; }

		public System.ComponentModel.IComponent DesignatedItem { get; set; }

		public System.Drawing.Rectangle Bounds { get; set; }

		public enum Designation
		{
			Default,
			Header,
			Footer,
			Detail,
			Rows,
			Columns,
			Data,
			Subtotal
		}

		public enum DropInsertDirection
		{
			Default,
			Left,
			Right,
			Top,
			Bottom
		}
	}

	internal abstract class CellRangeList : List<CellRange2>
	{
		protected CellRangeList()
		{
		}
	}

}
