/*
 * Exposes a worksheet's drawing shapes as CellArea wrappers and lets callers add pictures and
 * lines anchored to cell ranges. Every read and write goes straight to the worksheet's Shapes
 * list, and the collection keeps no list of its own, so counts and enumeration reflect later
 * additions. The indexer and the short Add overloads take one-based positions and convert them to
 * the zero-based anchors that the longer overloads and AddShape store. Both add paths build a
 * shape, fill in its anchor through AddShape, append it and return a new wrapper.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// The set of shapes in a drawing layer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class ShapeCollection : IEnumerable
    {
        /// <summary>
        /// The only state. Count, the indexer, the enumerator and AddShape all read or change this
        /// worksheet's Shapes list.
        /// </summary>
        private readonly Worksheet4 worksheet;

        public ShapeCollection(Worksheet4 ws)
        {
            this.worksheet = ws;
        }

        /// <summary>
        /// Returns the number of shapes in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return this.worksheet.Shapes.Count;
            }
        }

        /// <summary>
        /// Accesses a single shape by index.
        /// </summary>
        public CellArea this[int index]
        {
            get
            {
                // One-based: index 1 maps to Shapes[0]. Each call builds a new CellArea around the
                // stored shape, so two reads of the same index give different wrapper objects over
                // the same shape.
                return new CellArea((DrawingShape)this.worksheet.Shapes[index - 1], this);
            }
        }

        public CellArea AddImage(byte[] imageData, int firstRow, int firstColumn, int lastRow, int lastColumn, bool autoSize = true)
        {
            // Converts one-based rows and columns to zero-based and sets every in-cell offset to
            // 0. For example, firstRow 3 and firstColumn 2 become 2 and 1.
            return this.AddImage(imageData, firstRow - 1, 0, firstColumn - 1, 0, lastRow - 1, 0, lastColumn - 1, 0, autoSize);
        }

        public CellArea AddImage(byte[] imageData, int firstRow, int leftInCell, int firstColumn, int topInCell, int lastRow, int rightInCell, int lastColumn, int botttomInCell, bool autoSize = true)
        {
            return this.AddShape(new PictureShape(imageData, this.worksheet.Workbook.Properties, autoSize), firstRow, leftInCell, firstColumn, topInCell, lastRow, rightInCell, lastColumn, botttomInCell);
        }

        public CellArea AddLine(int colorIndex, int lineStyle, int lineCap, float lineWidth, bool flip, bool isVertical, bool isHorizontal, int firstRow, int firstColumn, int lastRow, int lastColumn, int compoundStyle = 0)
        {
            return this.AddLine(colorIndex, lineStyle, lineCap, lineWidth, flip, isVertical, isHorizontal, firstRow - 1, 0, firstColumn - 1, 0, lastRow - 1, 0, lastColumn - 1, 0, compoundStyle);
        }

        public CellArea AddLine(int colorIndex, int lineStyle, int lineCap, float lineWidth, bool flip, bool isVertical, bool isHorizontal, int firstRow, int leftInCell, int firstColumn, int topInCell, int lastRow, int rightInCell, int lastColumn, int botttomInCell, int compoundStyle = 0)
        {
            // A horizontal line gets lastRow one lower and a vertical line gets lastColumn one
            // lower before anchoring. For example, the short overload with lastRow 5 passes 4
            // here, and isHorizontal then makes the stored LastRow 3.
            return this.AddShape(new LineShape(colorIndex, lineStyle, lineCap, lineWidth, flip, compoundStyle), firstRow, leftInCell, firstColumn, topInCell, lastRow - (isHorizontal ? 1 : 0), rightInCell, lastColumn - (isVertical ? 1 : 0), botttomInCell);
        }

        private CellArea AddShape(DrawingShape shape, int firstRow, int leftInCell, int firstColumn, int topInCell, int lastRow, int rightInCell, int lastColumn, int bottomInCell)
        {
            // Each argument is copied to the shape property of the same name, and the anchor is
            // complete before the shape is appended to the worksheet.
            shape.FirstRow = firstRow;
            shape.LastRow = lastRow;
            shape.FirstColumn = firstColumn;
            shape.LastColumn = lastColumn;
            shape.LeftInCell = leftInCell;
            shape.TopInCell = topInCell;
            shape.RightInCell = rightInCell;
            shape.BottomInCell = bottomInCell;

            this.worksheet.Shapes.Add(shape);

            return new CellArea(shape, this);
        }

        /// <summary>
        /// Removing a shape is not supported.
        /// </summary>
        public void Remove(CellArea shape)
        {
           // Always throws NotSupportedException, whatever shape is passed.
           throw new NotSupportedException();
        }        

        public IEnumerator GetEnumerator()
        {
            return new ShapeEnumerator(this);
        }

        private class ShapeEnumerator : IEnumerator
        {
            private readonly ShapeCollection shapes;
            private readonly IEnumerator inner;

            public ShapeEnumerator(ShapeCollection shapes)
            {
                this.shapes = shapes;
                // Takes the worksheet list's enumerator once at construction. Current wraps each
                // item in a new CellArea tied to the owning collection.
                this.inner = shapes.worksheet.Shapes.GetEnumerator();
            }

            public void Reset()
            {
                this.inner.Reset();
            }

            public object Current
            {
                get
                {
                    return new CellArea((DrawingShape)this.inner.Current, this.shapes);
                }
            }

            public bool MoveNext()
            {
                return this.inner.MoveNext();
            }
        }
    }
}
