/*
 * Presents a rectangle of worksheet cells, given by a top row, a left column, a width and a
 * height, as one unit whose value and formatting can be read or written together. Each setter
 * loops over all cells in the rectangle and writes the same setting to each one. Each getter walks
 * the same cells and returns the shared setting, or a sentinel (null, Undefined, -1 or -4142,
 * depending on the property) as soon as two cells disagree. Interior, Borders and Font are created
 * on first use and hold only a back-reference to the area, so every access reads the worksheet's
 * current cells. Border edges go through a table of executors, which pick the cells and cell sides
 * that make up an edge, and small operation objects, which either write a setting or check that
 * all visited settings match.
 */
using System.Collections.Generic;
using System.Globalization;
using SystemDrawingColor = System.Drawing.Color;
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Rows run from Row to Row+Height-1 and columns from Column to Column+Width-1. Nothing here
    /// checks these bounds, so a zero width or height makes every row and column loop empty.
    /// </summary>
    internal class CellArea2
    {
        /// <summary>
        /// Number of rows covered, counted from _rtop. Every loop stops before _rtop + _height.
        /// </summary>
        readonly int _height;
        readonly Worksheet4 _ws;
        /// <summary>
        /// Top row of the area, and the row of the anchor cell used by Merge.
        /// </summary>
        readonly int _rtop;
        /// <summary>
        /// Leftmost column of the area, and the column of the anchor cell used by Merge.
        /// </summary>
        readonly int _left;
        /// <summary>
        /// Number of columns covered, counted from _left. Every loop stops before _left + _width.
        /// </summary>
        readonly int _width;
        /// <summary>
        /// Created on first access by Interior, Borders and Font. These wrappers keep no copies of
        /// cell data, so caching them cannot return stale formatting.
        /// </summary>
        private IInteriorFormat _interior;
        private IBorders _borders;
        private IFontFormat _font;
        /// <summary>
        /// Stores the rectangle as given. No cell is read or created until a property or method is
        /// used.
        /// </summary>
        public CellArea2(Worksheet4 ws, int row, int column, int width, int height)
        {
            _height = height;
            _ws = ws;
            _rtop = row;
            _left = column;
            _width = width;
        }
        public int Height { get { return _height; } }
        public Worksheet4 Worksheet { get { return _ws; } }
        public int Row { get { return _rtop; } }
        public int Column { get { return _left; } }
        public int Width { get { return _width; } }
        /// <summary>
        /// Reports the value shared by the cells and ignores null cells. Values 5, null, 5 give 5;
        /// values 5 and 6 give null; an area holding only nulls, or an empty area, gives null.
        /// </summary>
        public object Value
        {
            get
            {
                object rslt = null;
                for (int row = _rtop; row < _rtop + _height; row++)
                {
                    for (int col = _left; col < _left + _width; col++)
                    {
                        // The first non-null value becomes the reference. The scan then returns
                        // null at the first later non-null cell that does not Equals it.
                        if (rslt == null)
                            rslt = _ws.GetCell(row, col, true).Value;
                        else if (_ws.GetCell(row, col, true).Value != null && !rslt.Equals(_ws.GetCell(row, col, true).Value))
                            return null;
                    }
                }
                return rslt;
            }
            // Writes the same object into every cell, so a multi-cell area ends up holding the
            // value repeated in each cell.
            set
            {
                for (int row = _rtop; row < _rtop + _height; row++)
                    for (int col = _left; col < _left + _width; col++)
                        _ws.GetCell(row, col, true).Value = value;
            }
        }

        /// <summary>
        /// Registers the rectangle as a merged range keyed by its top-left cell, then links every
        /// other cell to that anchor.
        /// </summary>
        public void Merge()
        {
            // A single cell forms no range, so nothing is registered and no cell is flagged.
            if (_width == 1 && _height == 1)
                return;
            // The bounds are inclusive. An area at row 2, column 3 with width 2 and height 3 spans
            // rows 2 to 4 (2+3-1) and columns 3 to 4 (3+2-1).
            Worksheet4.CellRange arange = new Worksheet4.CellRange(_rtop, _height + _rtop - 1, _left, _left + _width - 1);
            Worksheet4.CellKey loc = new Worksheet4.CellKey(_rtop, _left);
            _ws.MergedRanges.Add(loc, arange);
            WorksheetCell cell;
            for (int row = _rtop; row < _rtop + _height; row++)
                for (int col = _left; col < _left + _width; col++)
                {
                    cell = _ws.GetCell(row, col, true);
                    // The anchor cell itself is left as it is. Only the other cells are linked to
                    // it, marked as merged and centred horizontally.
                    if (cell.Row != _rtop || cell.Column != _left)
                    {
                        cell.SetMerged(_ws.GetOrCreateCell(_rtop, _left));
                        cell.Format.MergeCells = true;
                        cell.Format.HAlign = SharpCells.HAlign.Center;
                    }
                }
        }

        /// <summary>
        /// Created once per area and then reused. The wrapper reads live cells on each access, so
        /// reuse always reflects the worksheet's current state.
        /// </summary>
        public IInteriorFormat Interior
        {
            get
            {
                if (_interior == null)
                    _interior = new InteriorFormat(this);
                return _interior;
            }
        }

        /// <summary>
        /// Same lazy pattern as Interior. One BordersFormat is shared by all border reads and
        /// writes on this area.
        /// </summary>
        public IBorders Borders
        {
            get
            {
                if (_borders == null)
                    _borders = new BordersFormat(this);
                return _borders;
            }
        }

        /// <summary>
        /// Same lazy pattern as Interior. One FontFormat is shared by all font reads and writes on
        /// this area.
        /// </summary>
        public IFontFormat Font
        {
            get
            {
                if (_font == null)
                    _font = new FontFormat(this);
                return _font;
            }
        }

        /// <summary>
        /// Fill settings for the whole area. Each member reads or writes the Format.Interior of
        /// every cell in the rectangle.
        /// </summary>
        class InteriorFormat : IInteriorFormat
        {
            readonly CellArea2 _parent;
            public InteriorFormat(CellArea2 area)
            {
                _parent = area;
            }

            /// <summary>
            /// Converts through the workbook's Pictures lookup. The setter maps the color to an
            /// index and stores that index in every cell. The getter looks up whatever ColorIndex
            /// returns, including its -4142 result when the cells disagree.
            /// </summary>
            public SystemDrawingColor Color
            {
                get { return _parent._ws.Workbook.Pictures[ColorIndex]; }
                set { ColorIndex = _parent._ws.Workbook.Pictures.GetColorIndex(value); }
            }

            public int ColorIndex
            {
                get
                {
                    // -4142 is both the starting value and the result returned when cells differ.
                    int color = -4142;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                        {
                            // The reference value comes from the first cell that does not hold
                            // -4142, so the result depends on cell order. The sequence -4142 then
                            // 5 gives 5, while 5 then -4142 gives -4142.
                            if (color == -4142)
                                color = _parent._ws.GetCell(row, col, true).Format.Interior.ColorIndex;
                            if (color != _parent._ws.GetCell(row, col, true).Format.Interior.ColorIndex)
                                return -4142;
                        }
                    return color;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Interior.ColorIndex = value;
                }
            }

            /// <summary>
            /// Not tracked per area. Reads always return null and writes are ignored.
            /// </summary>
            public NullableBool InvertIfNegative { get { return null; } set { } }
            public SharpCells.Pattern Pattern
            {
                get
                {
                    // Undefined is both the starting value and the result returned when patterns
                    // differ.
                    SharpCells.Pattern rslt = SharpCells.Pattern.Undefined;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                        {
                            // As with ColorIndex, cells holding Undefined before the first defined
                            // pattern are passed over. Any later mismatch gives Undefined.
                            if (rslt == SharpCells.Pattern.Undefined)
                                rslt = _parent._ws.GetCell(row, col, true).Format.Interior.Pattern;
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Interior.Pattern)
                                return SharpCells.Pattern.Undefined;
                        }
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Interior.Pattern = value;
                }
            }

            /// <summary>
            /// Works like Color, but goes through PatternColorIndex, so a mixed area is looked up
            /// with that getter's -4142 result.
            /// </summary>
            public SystemDrawingColor PatternColor
            {
                get { return _parent._ws.Workbook.Pictures[PatternColorIndex]; }
                set { PatternColorIndex = _parent._ws.Workbook.Pictures.GetColorIndex(value); }
            }

            public int PatternColorIndex
            {
                get
                {
                    // Same scan as ColorIndex. The first cell that does not hold -4142 sets the
                    // reference, and any later difference returns -4142.
                    int index = -4142;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                        {
                            if (index == -4142)
                                index = _parent._ws.GetCell(row, col, true).Format.Interior.PatternColorIndex;
                            if (index != _parent._ws.GetCell(row, col, true).Format.Interior.PatternColorIndex)
                                return -4142;
                        }
                    return index;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Interior.PatternColorIndex = value;
                }
            }
        }

        /// <summary>
        /// Border settings for the area. The properties without parameters act on each cell's whole
        /// Borders object and report -1 or Undefined when cells disagree. The methods that take a
        /// BordersIndex go through BorderExecutor, so an edge of the area touches only the cells
        /// and sides that form it.
        /// </summary>
        class BordersFormat : IBorders
        {
            private CellArea2 _parent;
            public BordersFormat(CellArea2 area)
            {
                _parent = area;
            }

            /// <summary>
            /// A ColorIndex of -1 means the cells disagree. It is reported as Color.Empty instead
            /// of being passed to the Pictures lookup.
            /// </summary>
            public SystemDrawingColor Color
            {
                get
                {
                    int colorIndex = this.ColorIndex;
                    if (colorIndex == -1)
                        return SystemDrawingColor.Empty;
                    return _parent._ws.Workbook.Pictures[colorIndex];
                }
                set { this.ColorIndex = _parent._ws.Workbook.Pictures.GetColorIndex(value); }
            }

            public int ColorIndex
            {
                get
                {
                    Worksheet4 ws = _parent._ws;
                    // The top-left cell seeds the comparison and is compared again inside the
                    // loop. With a zero width or height the loop is empty, and that one cell's
                    // index is returned.
                    int rslt = ws.GetOrCreateCell(_parent._rtop, _parent._left).Format.Borders.ColorIndex;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (ws.GetOrCreateCell(row, col).Format.Borders.ColorIndex != rslt)
                                return -1;
                    return rslt;
                }
                // Writes the same index into the Borders of every cell, with no regard to which
                // side of the area each cell lies on.
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetOrCreateCell(row, col).Format.Borders.ColorIndex = value;
                }
            }


            public SharpCells.BorderLineStyle LineStyle
            {
                get
                {
                    Worksheet4 ws = _parent._ws;
                    // Seeded from the top-left cell in the same way as ColorIndex. The first cell
                    // with a different style returns Undefined.
                    SharpCells.BorderLineStyle rslt = ws.GetOrCreateCell(_parent._rtop, _parent._left).Format.Borders.LineStyle;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (ws.GetOrCreateCell(row, col).Format.Borders.LineStyle != rslt)
                                return SharpCells.BorderLineStyle.Undefined;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetOrCreateCell(row, col).Format.Borders.LineStyle = value;
                }
            }

            public SharpCells.BorderWeight Weight
            {
                get
                {
                    Worksheet4 ws = _parent._ws;
                    // Seeded from the top-left cell in the same way as ColorIndex. The first cell
                    // with a different weight returns Undefined.
                    SharpCells.BorderWeight rslt = ws.GetOrCreateCell(_parent._rtop, _parent._left).Format.Borders.Weight;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (ws.GetOrCreateCell(row, col).Format.Borders.Weight != rslt)
                                return SharpCells.BorderWeight.Undefined;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetOrCreateCell(row, col).Format.Borders.Weight = value;
                }
            }

            /// <summary>
            /// A -1 from GetColorIndex means the edge has mixed colors, and it is reported as
            /// Color.Empty instead of being looked up.
            /// </summary>
            public SystemDrawingColor GetColor(SharpCells.BordersIndex index)
            {
                int colorIndex = GetColorIndex(index);
                if (colorIndex == -1)
                    return SystemDrawingColor.Empty;
                return _parent._ws.Workbook.Pictures[colorIndex];
            }

            /// <summary>
            /// Maps the color to an index through the workbook's Pictures lookup, then writes it
            /// through the same edge walk as SetColorIndex.
            /// </summary>
            public void SetColor(SharpCells.BordersIndex index, SystemDrawingColor color)
            {
                SetColorIndex(index, _parent._ws.Workbook.Pictures.GetColorIndex(color));
            }

            /// <summary>
            /// A ColorReadOperation visits each border side that the executor selects. If any side
            /// differs from the first, it throws NotSupportedException, which is caught here and
            /// turned into -1. An index with no executor leaves the operation untouched, so its
            /// initial -1 is returned.
            /// </summary>
            public int GetColorIndex(SharpCells.BordersIndex index)
            {
                ColorReadOperation arbiter = new ColorReadOperation();
                try
                {
                    BorderExecutor.GetExecutor(index).Execute(_parent, arbiter);
                    return arbiter.colorIndex;
                }
                catch (System.NotSupportedException)
                {
                    return -1;
                }
            }

            /// <summary>
            /// Writes the index onto each side that the executor selects for this edge. An index
            /// that is not in the map changes nothing.
            /// </summary>
            public void SetColorIndex(SharpCells.BordersIndex index, int colorIndex)
            {
                ColorIndexOperation worker = new ColorIndexOperation(colorIndex);
                BorderExecutor.GetExecutor(index).Execute(_parent, worker);
            }

            /// <summary>
            /// Works like GetColorIndex. A mismatch along the edge, or an index that is not mapped,
            /// gives Undefined.
            /// </summary>
            public SharpCells.BorderLineStyle GetLineStyle(SharpCells.BordersIndex index)
            {
                LineStyleReadOperation arbiter = new LineStyleReadOperation();
                try
                {
                    BorderExecutor.GetExecutor(index).Execute(_parent, arbiter);
                    return arbiter.lineStyle;
                }
                catch (System.NotSupportedException)
                {
                    return SharpCells.BorderLineStyle.Undefined;
                }
            }

            /// <summary>
            /// Writes the style onto each side that the executor selects for this edge. An index
            /// that is not in the map changes nothing.
            /// </summary>
            public void SetLineStyle(SharpCells.BordersIndex index, SharpCells.BorderLineStyle lineStyle)
            {
                LineStyleOperation worker = new LineStyleOperation(lineStyle);
                BorderExecutor.GetExecutor(index).Execute(_parent, worker);
            }

            /// <summary>
            /// Works like GetColorIndex. A mismatch along the edge, or an index that is not mapped,
            /// gives Undefined.
            /// </summary>
            public SharpCells.BorderWeight GetWeight(SharpCells.BordersIndex index)
            {
                WeightReadOperation arbiter = new WeightReadOperation();
                try
                {
                    BorderExecutor.GetExecutor(index).Execute(_parent, arbiter);
                    return arbiter.weight;
                }
                catch (System.NotSupportedException)
                {
                    return SharpCells.BorderWeight.Undefined;
                }
            }

            /// <summary>
            /// Writes the weight onto each side that the executor selects for this edge. An index
            /// that is not in the map changes nothing.
            /// </summary>
            public void SetWeight(SharpCells.BordersIndex index, SharpCells.BorderWeight borderWeight)
            {
                WeightOperation worker = new WeightOperation(borderWeight);
                BorderExecutor.GetExecutor(index).Execute(_parent, worker);
            }

            /// <summary>
            /// One step applied to one cell's Borders object for one side. A true result makes the
            /// executor stop its walk at once. Every operation here returns false, so walks cover
            /// all selected sides, and the read operations end early only by throwing.
            /// </summary>
            internal abstract class BorderOperation
            {
                public abstract bool Run(IBorders borders, SharpCells.BordersIndex index);
            }

            /// <summary>
            /// Writes a fixed color index onto each visited side, passing the side through to the
            /// cell's own SetColorIndex.
            /// </summary>
            internal class ColorIndexOperation : BorderOperation
            {
                public int Value;
                public ColorIndexOperation(int value)
                {
                    this.Value = value;
                }

                public override bool Run(IBorders borders, SharpCells.BordersIndex index)
                {
                    borders.SetColorIndex(index, this.Value);
                    return false;
                }
            }

            /// <summary>
            /// Writes a fixed line style onto each visited side through the cell's own
            /// SetLineStyle.
            /// </summary>
            internal class LineStyleOperation : BorderOperation
            {
                public SharpCells.BorderLineStyle Value;
                public LineStyleOperation(SharpCells.BorderLineStyle value)
                {
                    this.Value = value;
                }

                public override bool Run(IBorders borders, SharpCells.BordersIndex index)
                {
                    borders.SetLineStyle(index, this.Value);
                    return false;
                }
            }

            /// <summary>
            /// Writes a fixed weight onto each visited side through the cell's own SetWeight.
            /// </summary>
            internal class WeightOperation : BorderOperation
            {
                public SharpCells.BorderWeight Value;
                public WeightOperation(SharpCells.BorderWeight value)
                {
                    this.Value = value;
                }

                public override bool Run(IBorders borders, SharpCells.BordersIndex index)
                {
                    borders.SetWeight(index, this.Value);
                    return false;
                }
            }

            /// <summary>
            /// Records the color index of the first visited side, then checks every later side
            /// against it. On the first visit the value is compared with itself, so that visit
            /// never fails.
            /// </summary>
            internal class ColorReadOperation : BorderOperation
            {
                bool _first = true;
                /// <summary>
                /// Starts at -1 so that a walk visiting no sides still reports -1.
                /// </summary>
                internal int colorIndex = -1;
                public override bool Run(IBorders borders, SharpCells.BordersIndex index)
                {
                    if (_first)
                    {
                        colorIndex = borders.GetColorIndex(index);
                        _first = false;
                    }

                    // A mismatch throws instead of returning true. The caller's catch then turns
                    // it into -1 rather than a partial result.
                    if (colorIndex != borders.GetColorIndex(index))
                        throw new System.NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), " border colors"));
                    return false;
                }
            }

            /// <summary>
            /// Same pattern as ColorReadOperation for line styles. The first visited side sets the
            /// reference, and a mismatch throws.
            /// </summary>
            internal class LineStyleReadOperation : BorderOperation
            {
                bool _first = true;
                /// <summary>
                /// Starts at Undefined so that a walk visiting no sides reports Undefined.
                /// </summary>
                internal SharpCells.BorderLineStyle lineStyle = SharpCells.BorderLineStyle.Undefined;
                public override bool Run(IBorders borders, SharpCells.BordersIndex index)
                {
                    if (_first)
                    {
                        lineStyle = borders.GetLineStyle(index);
                        _first = false;
                    }

                    if (lineStyle != borders.GetLineStyle(index))
                        throw new System.NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), " border line styles"));
                    return false;
                }
            }

            /// <summary>
            /// Same pattern as ColorReadOperation for weights. The first visited side sets the
            /// reference, and a mismatch throws.
            /// </summary>
            internal class WeightReadOperation : BorderOperation
            {
                bool _first = true;
                /// <summary>
                /// Starts at Undefined so that a walk visiting no sides reports Undefined.
                /// </summary>
                internal SharpCells.BorderWeight weight = SharpCells.BorderWeight.Undefined;
                public override bool Run(IBorders borders, SharpCells.BordersIndex index)
                {
                    if (_first)
                    {
                        weight = borders.GetWeight(index);
                        _first = false;
                    }

                    if (weight != borders.GetWeight(index))
                        throw new System.NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), " border colors"));
                    return false;
                }
            }

            /// <summary>
            /// Maps each BordersIndex to a walker that knows which cells of the area carry that
            /// edge and which side of each cell to visit. The map is built once, and its executors
            /// keep no per-call state, so all areas share them.
            /// </summary>
            internal abstract class BorderExecutor
            {
                static IDictionary<SharpCells.BordersIndex, BorderExecutor> _executors;
                static BorderExecutor()
                {
                    _executors = CreateExecutorMap();
                }

                /// <summary>
                /// Both diagonals share one executor type, which is told at construction which
                /// diagonal to touch. Each of the other six indexes has its own class.
                /// </summary>
                static IDictionary<SharpCells.BordersIndex, BorderExecutor> CreateExecutorMap()
                {
                    return new Dictionary<SharpCells.BordersIndex, BorderExecutor>()
                    {
                        { SharpCells.BordersIndex.EdgeTop, new TopEdgeExecutor() },
                        { SharpCells.BordersIndex.EdgeBottom, new BottomEdgeExecutor() },
                        { SharpCells.BordersIndex.EdgeLeft, new LeftEdgeExecutor() },
                        { SharpCells.BordersIndex.EdgeRight, new RightEdgeExecutor() },
                        { SharpCells.BordersIndex.InsideHorizontal, new InsideHorizontalExecutor() },
                        { SharpCells.BordersIndex.InsideVertical, new InsideVerticalExecutor() },
                        { SharpCells.BordersIndex.DiagonalDown, new DiagonalExecutor(SharpCells.BordersIndex.DiagonalDown) },
                        { SharpCells.BordersIndex.DiagonalUp, new DiagonalExecutor(SharpCells.BordersIndex.DiagonalUp) }
                    };
                }

                /// <summary>
                /// An index absent from the map gets a fresh NoOpExecutor. Setters then do nothing,
                /// and readers return their operation's initial value.
                /// </summary>
                public static BorderExecutor GetExecutor(SharpCells.BordersIndex index)
                {
                    BorderExecutor locator;
                    if (!_executors.TryGetValue(index, out locator))
                        return new NoOpExecutor();
                    return locator;
                }

                public abstract void Execute(CellArea2 area, BorderOperation op);

                /// <summary>
                /// Visits no cells, so an operation passed to it never runs.
                /// </summary>
                internal class NoOpExecutor : BorderExecutor
                {
                    public override void Execute(CellArea2 area, BorderOperation op)
                    {
                    }
                }

                /// <summary>
                /// Visits the left side of each cell in the first column, from top to bottom.
                /// </summary>
                internal class LeftEdgeExecutor : BorderExecutor
                {
                    public override void Execute(CellArea2 area, BorderOperation op)
                    {
                        Worksheet4 ws = area._ws;
                        for (int row = area._rtop; row < area._rtop + area._height; ++row)
                            if (op.Run(ws.GetOrCreateCell(row, area._left).Format.Borders, SharpCells.BordersIndex.EdgeLeft))
                                return;
                    }
                }

                /// <summary>
                /// For column 3 and width 2 the walk uses column 4, the right side of each row's
                /// last cell.
                /// </summary>
                internal class RightEdgeExecutor : BorderExecutor
                {
                    public override void Execute(CellArea2 area, BorderOperation op)
                    {
                        Worksheet4 ws = area._ws;
                        int rightColumn = area._left + area._width - 1;
                        for (int row = area._rtop; row < area._rtop + area._height; ++row)
                            if (op.Run(ws.GetOrCreateCell(row, rightColumn).Format.Borders, SharpCells.BordersIndex.EdgeRight))
                                return;
                    }
                }

                /// <summary>
                /// Visits the top side of each cell in the first row, from left to right.
                /// </summary>
                internal class TopEdgeExecutor : BorderExecutor
                {
                    public override void Execute(CellArea2 area, BorderOperation op)
                    {
                        Worksheet4 ws = area._ws;
                        for (int col = area._left; col < area._left + area._width; ++col)
                            if (op.Run(ws.GetOrCreateCell(area._rtop, col).Format.Borders, SharpCells.BordersIndex.EdgeTop))
                                return;
                    }
                }

                /// <summary>
                /// For row 2 and height 3 the bottom row is 4, and the walk uses the bottom side of
                /// each cell in it.
                /// </summary>
                internal class BottomEdgeExecutor : BorderExecutor
                {
                    public override void Execute(CellArea2 area, BorderOperation op)
                    {
                        Worksheet4 ws = area._ws;
                        int bottomRow = area._rtop + area._height - 1;
                        for (int col = area._left; col < area._left + area._width; ++col)
                            if (op.Run(ws.GetOrCreateCell(bottomRow, col).Format.Borders, SharpCells.BordersIndex.EdgeBottom))
                                return;
                    }
                }

                /// <summary>
                /// An inner horizontal line is stored on both cells that meet at it. The walk
                /// covers the first row's bottom sides, the last row's top sides, and both sides of
                /// every row between them. For rows 2 to 4 that means the bottom of row 2, the top
                /// of row 4, and the top and bottom of row 3.
                /// </summary>
                internal class InsideHorizontalExecutor : BorderExecutor
                {
                    public override void Execute(CellArea2 area, BorderOperation op)
                    {
                        Worksheet4 ws = area._ws;
                        int col;
                        for (col = area._left; col < area._left + area._width; ++col)
                            if (op.Run(ws.GetOrCreateCell(area._rtop, col).Format.Borders, SharpCells.BordersIndex.EdgeBottom))
                                return;

                        // With a height of 1 the first and last rows are the same, so that row
                        // gets both its bottom and its top side, and the middle loop runs zero
                        // times.
                        int bottomRow = area._rtop + area._height - 1;
                        for (col = area._left; col < area._left + area._width; ++col)
                            if (op.Run(ws.GetOrCreateCell(bottomRow, col).Format.Borders, SharpCells.BordersIndex.EdgeTop))
                                return;

                        for (int row = area._rtop + 1; row < area._rtop + area._height - 1; ++row)
                            for (col = area._left; col < area._left + area._width; ++col)
                            {
                                IBorders borders = ws.GetOrCreateCell(row, col).Format.Borders;
                                if (op.Run(borders, SharpCells.BordersIndex.EdgeTop)
                                    || op.Run(borders, SharpCells.BordersIndex.EdgeBottom))
                                    return;
                            };
                    }
                }

                /// <summary>
                /// The vertical counterpart of InsideHorizontalExecutor. The walk covers the first
                /// column's right sides, the last column's left sides, and both sides of every
                /// column between them. For columns 3 to 5 that means the right of column 3, the
                /// left of column 5, and the left and right of column 4.
                /// </summary>
                internal class InsideVerticalExecutor : BorderExecutor
                {
                    public override void Execute(CellArea2 area, BorderOperation op)
                    {
                        Worksheet4 ws = area._ws;

                        int row;
                        for (row = area._rtop; row < area._rtop + area.Height; ++row)
                            if (op.Run(ws.GetOrCreateCell(row, area._left).Format.Borders, SharpCells.BordersIndex.EdgeRight))
                                return;

                        // With a width of 1 the first and last columns are the same, so that
                        // column gets both sides, and the middle loop runs zero times.
                        int rightCol = area._left + area._width - 1;
                        for (row = area._rtop; row < area._rtop + area.Height; ++row)
                            if (op.Run(ws.GetOrCreateCell(row, rightCol).Format.Borders, SharpCells.BordersIndex.EdgeLeft))
                                return;

                        for (row = area._rtop; row < area._rtop + area._height; ++row)
                            for (int col = area._left + 1; col < area._left + area._width - 1; ++col)
                            {
                                IBorders borders = ws.GetOrCreateCell(row, col).Format.Borders;
                                if (op.Run(borders, SharpCells.BordersIndex.EdgeLeft)
                                    || op.Run(borders, SharpCells.BordersIndex.EdgeRight))
                                    return;
                            };
                    }
                }

                /// <summary>
                /// A diagonal belongs to each cell rather than to the area's outline, so every cell
                /// in the rectangle is visited with the stored diagonal index.
                /// </summary>
                internal class DiagonalExecutor : BorderExecutor
                {
                    protected SharpCells.BordersIndex borderIndex;
                    public DiagonalExecutor(SharpCells.BordersIndex index)
                    {
                        borderIndex = index;
                    }

                    public override void Execute(CellArea2 area, BorderOperation op)
                    {
                        Worksheet4 ws = area._ws;
                        for (int row = area._rtop; row < area._rtop + area._height; ++row)
                            for (int col = area._left; col < area._left + area._width; ++col)
                                if (op.Run(ws.GetOrCreateCell(row, col).Format.Borders, borderIndex))
                                    return;
                    }
                }
            }
        }

        /// <summary>
        /// Font settings for the area. Each getter seeds from the top-left cell, compares every
        /// cell including that one, and returns a sentinel for its type at the first difference.
        /// Each setter writes every cell.
        /// </summary>
        class FontFormat : IFontFormat
        {
            readonly CellArea2 _parent;
            public FontFormat(CellArea2 area)
            {
                _parent = area;
            }

            /// <summary>
            /// Returns Undefined as soon as any cell's background differs from the top-left cell's.
            /// </summary>
            public SharpCells.Background Background
            {
                get
                {
                    SharpCells.Background rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Background;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Background)
                                return SharpCells.Background.Undefined;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Background = value;
                }
            }

            /// <summary>
            /// Returns null when the cells differ, which keeps a mixed area apart from a shared
            /// true or false.
            /// </summary>
            public NullableBool Bold
            {
                get
                {
                    NullableBool rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Bold;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Bold)
                                return null;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Bold = value;
                }
            }

            /// <summary>
            /// Converts through the workbook's Pictures lookup. A mixed area is looked up with
            /// ColorIndex's -4142 result.
            /// </summary>
            public SystemDrawingColor Color
            {
                get { return _parent._ws.Workbook.Pictures[ColorIndex]; }
                set { ColorIndex = _parent._ws.Workbook.Pictures.GetColorIndex(value); }
            }

            /// <summary>
            /// Returns -4142 when any cell's font color index differs from the top-left cell's.
            /// </summary>
            public int ColorIndex
            {
                get
                {
                    int index = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.ColorIndex;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (_parent._ws.GetCell(row, col, true).Format.Font.ColorIndex != index)
                                return -4142;
                    return index;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.ColorIndex = value;
                }
            }

            /// <summary>
            /// Both sides of the != are strings, so the comparison is by value. Equal style names
            /// held in separate string objects still match, and mixed styles give null.
            /// </summary>
            public string FontStyle
            {
                get
                {
                    string rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.FontStyle;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (_parent._ws.GetCell(row, col, true).Format.Font.FontStyle != rslt)
                                return null;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.FontStyle = value;
                }
            }

            /// <summary>
            /// Returns null when any cell differs from the top-left cell. The setter writes the
            /// same value to every cell.
            /// </summary>
            public NullableBool Italic
            {
                get
                {
                    NullableBool rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Italic;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Italic)
                                return null;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Italic = value;
                }
            }

            /// <summary>
            /// Returns null when any cell differs from the top-left cell. The setter writes the
            /// same value to every cell.
            /// </summary>
            public NullableBool OutlineFont
            {
                get
                {
                    NullableBool rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.OutlineFont;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.OutlineFont)
                                return null;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.OutlineFont = value;
                }
            }

            /// <summary>
            /// Returns null when any cell differs from the top-left cell. The setter writes the
            /// same value to every cell.
            /// </summary>
            public NullableBool Shadow
            {
                get
                {
                    NullableBool rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Shadow;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Shadow)
                                return null;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Shadow = value;
                }
            }

            /// <summary>
            /// Sizes are compared exactly as doubles. Any difference, even 10.0 against 10.5, gives
            /// -4142.0.
            /// </summary>
            public double Size
            {
                get
                {
                    double rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Size;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Size)
                                return -4142.0;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Size = value;
                }
            }

            /// <summary>
            /// Returns null when any cell differs from the top-left cell. The setter writes the
            /// same value to every cell.
            /// </summary>
            public NullableBool Strikethrough
            {
                get
                {
                    NullableBool rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Strikethrough;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Strikethrough)
                                return null;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Strikethrough = value;
                }
            }

            /// <summary>
            /// Returns null when any cell differs from the top-left cell. The setter writes the
            /// same value to every cell.
            /// </summary>
            public NullableBool Subscript
            {
                get
                {
                    NullableBool rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Subscript;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Subscript)
                                return null;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Subscript = value;
                }
            }

            /// <summary>
            /// Returns null when any cell differs from the top-left cell. The setter writes the
            /// same value to every cell.
            /// </summary>
            public NullableBool Superscript
            {
                get
                {
                    NullableBool rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Superscript;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Superscript)
                                return null;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Superscript = value;
                }
            }

            /// <summary>
            /// Returns Undefined when any cell's underline differs from the top-left cell's.
            /// </summary>
            public SharpCells.UnderlineStyle Underline
            {
                get
                {
                    SharpCells.UnderlineStyle rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Underline;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Underline)
                                return SharpCells.UnderlineStyle.Undefined;
                    return rslt;
                }
                set
                {
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            _parent._ws.GetCell(row, col, true).Format.Font.Underline = value;
                }
            }

            /// <summary>
            /// Read-only. Every cell in the area must report the same font index, or the result is
            /// -4142. Changing the index goes through Rebind.
            /// </summary>
            public int Index
            {
                get
                {
                    int rslt = _parent._ws.GetCell(_parent._rtop, _parent._left, true).Format.Font.Index;
                    for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                        for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                            if (rslt != _parent._ws.GetCell(row, col, true).Format.Font.Index)
                                return -4142;
                    return rslt;
                }
            }

            /// <summary>
            /// Passes the same index to Rebind on every cell's font, so each cell in the rectangle
            /// is handed an identical index.
            /// </summary>
            public void Rebind(int index)
            {
                for (int row = _parent._rtop; row < _parent._rtop + _parent._height; row++)
                    for (int col = _parent._left; col < _parent._left + _parent._width; col++)
                        _parent._ws.GetCell(row, col, true).Format.Font.Rebind(index);
            }
        }
    }
}
