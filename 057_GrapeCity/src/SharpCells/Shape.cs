/*
 * Exposes worksheet drawing shapes through a 1-based row and column API. Shape wraps one IShape10
 * and shifts its first and last rows and columns by one in each direction, while the in-cell
 * offsets pass through unchanged. Shapes wraps a WorksheetData's shape list: it counts, indexes
 * and enumerates that list, wrapping each item in a new Shape tied back to the collection. Its Add
 * methods configure a new picture or line shape and append it through AddShape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.I;
using GrapeCity.SharpCells.MSApi;
using System.ComponentModel;

namespace GrapeCity.SharpCells
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Shape
	{
		internal IShape10 impl;
		private readonly Shapes shapes;

		internal Shape(IShape10 impl, Shapes shapes)
		{
			this.impl = impl;
			this.shapes = shapes;
		}

		public int FirstRow
		{
			get {
				// impl row 0 reads as 1, and the setter subtracts one again, so a value that is
				// set reads back unchanged.
				return impl.FirstRow + 1;
			}
			set {
				impl.FirstRow = value - 1;
			}
		}

		public int LastRow
		{
			get {
				return impl.LastRow + 1;
			}
			set {
				impl.LastRow = value - 1;
			}
		}

		public int FirstColumn
		{
			get {
				return impl.FirstColumn + 1;
			}
			set {
				impl.FirstColumn = value - 1;
			}
		}

		public int LastColumn
		{
			get {
				return impl.LastColumn + 1;
			}
			set {
				impl.LastColumn = value - 1;
			}
		}

		public int LeftInCell
		{
			get {
				// In-cell offsets are stored as given, with no index conversion.
				return impl.LeftInCell;
			}
			set {
				impl.LeftInCell = value;
			}
		}

		public int RightInCell
		{
			get {
				return impl.RightInCell;
			}
			set {
				impl.RightInCell = value;
			}
		}

		public int TopInCell
		{
			get {
				return impl.TopInCell;
			}
			set {
				impl.TopInCell = value;
			}
		}

		public int BottomInCell
		{
			get {
				return impl.BottomInCell;
			}
			set {
				impl.BottomInCell = value;
			}
		}

		public void Delete()
		{
			// Hands removal to the owning Shapes collection passed at construction.
			shapes.Remove(this);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Shapes : IEnumerable
	{
		private readonly WorksheetData ws;

		public Shapes(WorksheetData ws)
		{
			this.ws = ws;
		}

		public int Count
		{
			get {
				return ws.Shapes.Count;
			}
		}

		public Shape this[int index]
		{
			get {
				// The index is 1-based, so this[1] wraps ws.Shapes[0]. Each read builds a new
				// Shape wrapper.
				return new Shape((IShape10)ws.Shapes[index - 1], this);
			}
		}

		public Shape AddImage(byte[] imageData, int firstRow, int firstColumn, int lastRow, int lastColumn, bool autoSize = true)
		{
			// Converts the 1-based corners to 0-based and sets every in-cell offset to zero.
			// AddImage(data, 2, 3, 4, 5) places the picture over rows 1 to 3 and columns 2 to 4 in
			// 0-based terms.
			return AddImage(imageData, firstRow - 1, 0, firstColumn - 1, 0, lastRow - 1, 0, lastColumn - 1, 0, autoSize);
		}

		public Shape AddImage(byte[] imageData, int firstRow, int leftInCell, int firstColumn, int topInCell, int lastRow, int rightInCell, int lastColumn, int botttomInCell, bool autoSize = true)
		{
			// Takes 0-based rows and columns as given, each followed by an in-cell offset. The
			// picture is built against the workbook's UniqueImages.
			return AddShape(new PictureShape(imageData, ws.Workbook.UniqueImages, autoSize), firstRow, leftInCell, firstColumn, topInCell, lastRow, rightInCell, lastColumn, botttomInCell);
		}

		public Shape AddLine(int colorIndex, int lineStyle, int lineCap, float lineWidth, bool flip, bool isVertical, bool isHorizontal, int firstRow, int firstColumn, int lastRow, int lastColumn, int compoundStyle=0)
		{
			return AddLine(colorIndex, lineStyle, lineCap, lineWidth, flip, isVertical, isHorizontal, firstRow - 1, 0, firstColumn - 1, 0, lastRow - 1, 0, lastColumn - 1, 0, compoundStyle);
		}

		public Shape AddLine(int colorIndex, int lineStyle, int lineCap, float lineWidth, bool flip, bool isVertical, bool isHorizontal, int firstRow, int leftInCell, int firstColumn, int topInCell, int lastRow, int rightInCell, int lastColumn, int botttomInCell, int compoundStyle = 0)
		{
			// A horizontal line takes one off lastRow and a vertical line takes one off
			// lastColumn, after any 1-based conversion. For example, 0-based rows 2 to 5 end as
			// rows 2 to 4 when isHorizontal is true.
			return AddShape(new LineShape(colorIndex, lineStyle, lineCap, lineWidth, flip, compoundStyle), firstRow, leftInCell, firstColumn, topInCell, lastRow - (isHorizontal ? 1 : 0), rightInCell, lastColumn - (isVertical ? 1 : 0), botttomInCell);
		}


		private Shape AddShape(IShape10 shape, int firstRow, int leftInCell, int firstColumn, int topInCell, int lastRow, int rightInCell, int lastColumn, int botttomInCell)
		{
			// Copies all eight placement values onto the shape before appending it to the
			// worksheet's list, then wraps that same instance.
			shape.FirstRow = firstRow;
			shape.LastRow = lastRow;
			shape.FirstColumn = firstColumn;
			shape.LastColumn = lastColumn;
			shape.LeftInCell = leftInCell;
			shape.TopInCell = topInCell;
			shape.RightInCell = rightInCell;
			shape.BottomInCell = botttomInCell;

			ws.Shapes.Add(shape);
			return new Shape(shape, this);
		}

		public void Remove(Shape shape)
		{
			throw new NotSupportedException();
		}

		public IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Wraps each IShape10 from the worksheet's list in a new Shape that refers back to the
		/// owning collection.
		/// </summary>
		private class Enumerator : IEnumerator
		{
			private readonly Shapes shapes;
			private readonly IEnumerator parentEnumerator;

			public Enumerator(Shapes shapes)
			{
				this.shapes = shapes;
				this.parentEnumerator = shapes.ws.Shapes.GetEnumerator();
			}

			public void Reset()
			{
				parentEnumerator.Reset();
			}

			public object Current
			{
				get {
					return new Shape((IShape10)parentEnumerator.Current, shapes);
				}
			}

			public bool MoveNext()
			{
				return parentEnumerator.MoveNext();
			}
		}
	}
}
