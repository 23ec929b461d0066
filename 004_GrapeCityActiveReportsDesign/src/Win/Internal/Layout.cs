using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents a cell on the layout.
	/// </summary>
	internal sealed class ReportCellRange
	{
		/// <summary>
		/// Row and column indexes are zero-based; counts are at least one, so a range is never
		/// empty.
		/// </summary>
		private readonly int firstRow;
		private readonly int firstColumn;
		private readonly int numberOfRows;
		private readonly int numberOfColumns;

		/// <summary>
		/// The designation of the current cell.
		/// </summary>
		public enum Designation
		{
			/// <summary>
			/// Undefined.
			/// </summary>
			Default,

			/// <summary>
			/// Header cell.
			/// </summary>
			Header,

			/// <summary>
			/// Footer cell.
			/// </summary>
			Footer,

			/// <summary>
			/// Detail cell.
			/// </summary>
			Detail,

			/// <summary>
			/// Rows cell.
			/// </summary>
			Rows,

			/// <summary>
			/// Cell columns.
			/// </summary>
			Columns,

			/// <summary>
			/// Data cell.
			/// </summary>
			Data,

			/// <summary>
			/// Subtotal cell.
			/// </summary>
			Subtotal
		}

		/// <summary>
		/// The direction of the component insertion in the layout.
		/// </summary>
		public enum DropInsertDirection
		{
			/// <summary>
			/// No preference regarding the direction.
			/// </summary>
			Default,

			/// <summary>
			/// In the left from the current cell.
			/// </summary>
			Left,

			/// <summary>
			/// In the right from the current cell.
			/// </summary>
			Right,

			/// <summary>
			/// Above the current cell.
			/// </summary>
			Top,

			/// <summary>
			/// Below the current cell.
			/// </summary>
			Bottom
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportCellRange"/> class.
		/// <param name="designer">The designer of the component.</param>
		/// <param name="firstRow">The coordinates of the first row.</param>
		/// <param name="numberOfRows">The number of rows.</param>
		/// <param name="firstColumn">The coordinates of the first column.</param>
		/// <param name="numberOfColumns">The number of columns.</param>
		/// <param name="designation">The designation of the current cell.</param>
		/// </summary>
		public ReportCellRange(ReportItemDesigner designer, int firstRow, int numberOfRows, int firstColumn, int numberOfColumns, Designation designation)
		{
			// These checks make LastRow never less than FirstRow and LastColumn never less than
			// FirstColumn for any range that is built.
			if (designer == null) throw new ArgumentNullException("designer");
			if (firstRow < 0) throw new ArgumentOutOfRangeException("firstRow");
			if (numberOfRows <= 0) throw new ArgumentOutOfRangeException("numberOfRows");
			if (firstColumn < 0) throw new ArgumentOutOfRangeException("firstColumn");
			if (numberOfColumns <= 0) throw new ArgumentOutOfRangeException("numberOfColumns");

			// Designer is checked here, but its public setter accepts null afterwards.
			this.Designer = designer;
			this.firstRow = firstRow;
			this.numberOfRows = numberOfRows;
			this.firstColumn = firstColumn;
			this.numberOfColumns = numberOfColumns;
			CellDesignation = designation;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportCellRange"/> class.
		/// <param name="designer">The designer of the component.</param>
		/// <param name="firstRow">The coordinate of the first row.</param>
		/// <param name="firstColumn">The coordinates of the first column.</param>
		/// <param name="designation">The designation of the current cell.</param>
		/// </summary>
		public ReportCellRange(ReportItemDesigner designer, int firstRow, int firstColumn, Designation designation)
			: this(designer, firstRow, 1, firstColumn, 1, designation)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportCellRange"/> class.
		/// <param name="designer">The designer of the component.</param>
		/// <param name="firstRow">The coordinate of the first row.</param>
		/// <param name="firstColumn">The coordinates of the first column.</param>
		/// </summary>
		public ReportCellRange(ReportItemDesigner designer, int firstRow, int firstColumn)
			: this(designer, firstRow, 1, firstColumn, 1, Designation.Default)
		{

		}

		/// <summary>
		/// Gets the coordinates of the first row.
		/// </summary>
		public int FirstRow
		{
			get { return firstRow; }
		}

		/// <summary>
		/// Gets the coordinates of the last row.
		/// </summary>
		public int LastRow
		{
			// Inclusive end: a range starting at row 2 with 3 rows covers rows 2, 3 and 4, so
			// LastRow is 4.
			get { return firstRow + numberOfRows - 1; }
		}

		/// <summary>
		/// Gets the coordinates of the first column.
		/// </summary>
		public int FirstColumn
		{
			get { return firstColumn; }
		}

		/// <summary>
		/// Gets the coordinates of the last column.
		/// </summary>
		public int LastColumn
		{
			// Inclusive end: FirstColumn 0 with 1 column gives LastColumn 0.
			get { return firstColumn + numberOfColumns - 1; }
		}

		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		public int NumberOfRows
		{
			get { return numberOfRows; }
		}

		/// <summary>
		/// Gets the number of columns.
		/// </summary>
		public int NumberOfColumns
		{
			get { return numberOfColumns; }
		}

		/// <summary>
		/// Gets and sets the designation of the current cell.
		/// </summary>
		public Designation CellDesignation { get; set; }

		/// <summary>
		/// Gets and sets the designer.
		/// </summary>
		public ReportItemDesigner Designer { get; set; }

		/// <summary>
		/// The created component.
		/// </summary>
		public IComponent DesignatedItem { get; set; }

		/// <summary>
		/// The rectangle that the current cell occupies in pixels.
		/// </summary>
		public Rectangle Bounds { get; set; }
	}

	/// <summary>
	/// Adds no members of its own; derived lists supply behavior over List of ReportCellRange.
	/// </summary>
	internal abstract class CellRangeList : List<ReportCellRange>
	{
		protected CellRangeList()
		{
			
		}
	}
}
