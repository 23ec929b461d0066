using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The last element is the top of the stack; Push appends and Current reads the end.
	/// </summary>
	internal sealed class BehaviorStack : List<Behavior>
	{
		#region Properties
		public Behavior Current
		{
			get
			{
				if (Count == 0)
					return null;
				else
					return this[Count - 1];
			}
		}
		#endregion

		#region Methods

		public Behavior GetNext(Behavior behavior)
		{
			if (behavior == null)
				throw new ArgumentNullException("behavior");

			int index = IndexOf(behavior);
			// IndexOf returns -1 for an absent behavior, so an unknown behavior yields the bottom
			// element rather than null.
			if (index >= Count - 1)
				return null;

			return this[index + 1];
		}


		public Behavior Pop(Behavior behavior)
		{
			
			int index;
			// A null argument pops the top; otherwise the named behavior is removed from wherever
			// it sits, even mid-stack.
			if (behavior == null)
				index = Count - 1;
			else
				index = IndexOf(behavior);

			// Reached when the stack is empty, or when the named behavior is not in it, despite
			// the message.
			if (index < 0)
				throw new InvalidOperationException("The Behavior stack is empty");

			behavior = this[index];
			RemoveAt(index);

			return behavior;
		}

		public void Push(Behavior behavior)
		{
			Add(behavior);
		}

		#endregion
	}

	/// <summary>
	/// A rectangle of cells given by first index and count; counts are at least one, so a single
	/// cell has Last equal to First.
	/// </summary>
	internal sealed class CellRange2
	{
		private readonly int firstRow;
		private readonly int firstColumn;
		private readonly int numberOfRows;
		private readonly int numberOfColumns;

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
			// Inclusive end, e.g. firstRow 2 with 3 rows gives LastRow 4.
			get { return firstRow + numberOfRows - 1; }
		}

		public int FirstColumn
		{
			get { return firstColumn; }
		}

		public int LastColumn
		{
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
