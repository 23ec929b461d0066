using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    ///  Class responsible for drawing borders based on Borders advanced type
    /// </summary>
    internal class BorderRenderer2
    {
        /// <summary>
        /// The BorderWidth, BorderColor and borderStyles arrays of this box are indexed 0 = top, 1
        /// = right, 2 = bottom, 3 = left. The constructors use these literal indices, and the
        /// Draw*Border methods cast BoxSide to int, so both must agree.
        /// </summary>
        private readonly BoxStyle _box;

        /// <summary>
        /// Base Rectangle used to draw borders
        /// </summary>
        private readonly RectangleF _rectangle;

        /// <summary>
        /// Canvas which will be used to draw borders
        /// </summary>
        private readonly IDrawingCanvas _canvas;

        /// <summary>
        /// Dictionary assigning border style to every type of BorderStyle
        /// </summary>
        private readonly static Dictionary<BorderStyle, IBorderRenderer> borderStyleDictionary;

        /// <summary>
        /// Collection with all border drawing methods, needed to draw different lines
        /// </summary>
        private readonly List<Action<RectangleF, BoxStyle, IDrawingCanvas>> borderActions = new List<Action<RectangleF, BoxStyle, IDrawingCanvas>>();

        /// <summary>
        /// Method sets borderStyle Dictionary.
        /// </summary>
        static BorderRenderer2()
        {
            // Every BorderStyle a box side can carry needs an entry here. A missing key makes the
            // lookup in the Draw*Border methods throw KeyNotFoundException. The renderers are
            // single static instances shared by all boxes, so they must not keep per-box state.
            borderStyleDictionary = new Dictionary<BorderStyle, IBorderRenderer>();
            borderStyleDictionary.Add(BorderStyle.Double, new DoubleBorderPainter());
            borderStyleDictionary.Add(BorderStyle.Groove, new BevelBorderRenderer());
            borderStyleDictionary.Add(BorderStyle.Ridge, new InsetBorderRenderer());
            borderStyleDictionary.Add(BorderStyle.Inset, new SolidBorderRenderer());
            borderStyleDictionary.Add(BorderStyle.Outset, new ShadowBorderRenderer());
            borderStyleDictionary.Add(BorderStyle.Dashed, new DashedBorderPainter());
            borderStyleDictionary.Add(BorderStyle.Dotted, new DottedBorderPainter());
            borderStyleDictionary.Add(BorderStyle.Solid, new BorderRendererBase());
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="box">Box.</param>
        /// <param name="rectangle">Rectangle used to draw borders</param>
        /// <param name="canvas">Drawing canvas</param>
        /// <param name="ignoreTop">Ignore Top Border</param>
        /// <param name="ignoreBottom">Ignore Bottom Border</param>
        public BorderRenderer2(BoxStyle box, RectangleF rectangle, IDrawingCanvas canvas, bool ignoreTop = true,  bool ignoreBottom = true)
        {
            _box = box;
            _rectangle = rectangle;
            _canvas = canvas;
            // Check if 'Literally no borders' flag is set
            if (_box.IsEmpty)
            {
                // With IsEmpty, borderActions stays empty, so ProcessDrawBorders draws nothing at
                // all.
                return;
            }

            // Add borders where needed
            if (box.borderWidths[3] > 0)
            {
                // Sides are added in the order they are painted, so sides added later paint over
                // shared corners. A side with zero or negative width is never added.
                borderActions.Add(DrawLeftBorder);
            }

            // The top side is added only when ignoreTop is true, and the bottom only when
            // ignoreBottom is true. With the default arguments all four sides with a positive
            // width are kept. The single & evaluates both operands, which has no side effects
            // here.
            if (box.borderWidths[0] > 0 & ignoreTop)
            {
                borderActions.Add(DrawTopBorder);
            }
            if (box.borderWidths[1] > 0)
            {
                borderActions.Add(DrawRightBorder);
            }
            if (ignoreBottom & box.borderWidths[2] > 0)
            {
                borderActions.Add(DrawBottomBorder);
            }
        }

        /// <summary>
        /// In this overload the flags choose the vertical sides. Left is added when both ignore
        /// flags are true, or when ignoreTop is false and keepAllLines is true. Right is added when
        /// ignoreTop and keepAllLines are true, or when ignoreTop is false and ignoreBottom is
        /// true. Top and bottom are added whenever their width is positive.
        /// </summary>
        public BorderRenderer2(BoxStyle box, RectangleF rectangle, IDrawingCanvas canvas, bool ignoreTop, bool ignoreBottom , bool keepAllLines)
        {
            _box = box;
            _rectangle = rectangle;
            _canvas = canvas;
            // Check if 'Literally no borders' flag is set
            if (_box.IsEmpty)
            {
                return;
            }

            // Add borders where needed
            if (ignoreTop && ignoreBottom || (!ignoreTop && keepAllLines))
            {
                if (box.borderWidths[3] > 0)
                {
                    borderActions.Add(DrawLeftBorder);
                }
            }
            if (ignoreTop && keepAllLines || (!ignoreTop && ignoreBottom))
            {
                if (box.borderWidths[1] > 0)
                {
                    borderActions.Add(DrawRightBorder);
                }
            }

            if (box.borderWidths[0] > 0)
            {
                borderActions.Add(DrawTopBorder);
            }
            if (box.borderWidths[2] > 0)
            {
                borderActions.Add(DrawBottomBorder);
            }
        }

        /// <summary>
        /// Draws borders
        /// </summary>
        public void ProcessDrawBorders()
        {
            // The single-rectangle path is taken only when all four sides were registered, all
            // widths and colors are equal and every style is Solid. Any difference, including a
            // skipped side, falls back to drawing each side separately.
            if ((borderActions.Count == 4) && _box.borderWidths.All(a => a == _box.borderWidths[0]) && _box.borderColors.All(a => a == _box.borderColors[0]) && _box.borderStyles.All(a => a == BorderStyle.Solid))
            {
                using (var pen = _canvas.CreatePen(_box.borderColors[0], _box.borderWidths[0]))
                {
                    var drawingRectangle = _rectangle;
                    // The stroke is centred on the path, so shrinking by half the width keeps it
                    // inside the rectangle. Example: a 100x50 rectangle with width 2 becomes
                    // 98x48, offset by 1.
                    drawingRectangle.Inflate(new SizeF(-_box.borderWidths[0] / 2f, -_box.borderWidths[0] / 2f));
                    _canvas.DrawRectangle(pen, drawingRectangle);
                }
            }
            else
            {
                foreach (var item in borderActions)
                {
                    // Each side draws itself with its own style renderer, in the order it was
                    // added.
                    item(_rectangle, _box, _canvas);
                }
            }
        }


        /// <summary>
        /// Draws top border rectangle boundary.
        /// </summary>
        /// <param name="rectangle">Base rectangle</param>
        /// <param name="box">Box.</param>
        /// <param name="canvas">Canvas to draw on</param>

        private static void DrawTopBorder(RectangleF rectangle, BoxStyle box, IDrawingCanvas canvas)
        {
            var p1 = new PointF { X = rectangle.X, Y = rectangle.Y };
            var p2 = new PointF { X = rectangle.Right, Y = p1.Y };
            // The top line runs from the left to the right end of the rectangle's top edge. The
            // style renderer applies any inward offset itself.
            borderStyleDictionary[box.borderStyles[(int)BoxSide.Top]].DrawBorder(
                box,
                p1,
                p2,
                canvas,
                BoxSide.Top);
        }

        /// <summary>
        /// Draws bottom border rectangle boundary.
        /// </summary>
        /// <param name="rectangle">Base rectangle</param>
        /// <param name="box">Box.</param>
        /// <param name="canvas">Canvas to draw on</param>

        private static void DrawBottomBorder(RectangleF rectangle, BoxStyle box, IDrawingCanvas canvas)
        {
            // The bottom edge uses rectangle.Bottom, which is Y + Height, so the renderer must
            // shift the line inward to stay within the box.
            var p1 = new PointF { X = rectangle.X, Y = (rectangle.Bottom) };
            var p2 = new PointF { X = rectangle.Right, Y = p1.Y };
            borderStyleDictionary[box.borderStyles[(int)BoxSide.Bottom]].DrawBorder(
                box,
                p1,
                p2,
                canvas,
                BoxSide.Bottom);
        }

        /// <summary>
        /// Draws right border rectangle boundary.
        /// </summary>
        /// <param name="rectangle">Base rectangle</param>
        /// <param name="box">Box.</param>
        /// <param name="canvas">Canvas to draw on</param>
        private static void DrawRightBorder(RectangleF rectangle, BoxStyle box, IDrawingCanvas canvas)
        {
            // The right edge uses rectangle.Right, which is X + Width. It runs from top to bottom.
            var p1 = new PointF { X = rectangle.Right, Y = rectangle.Y };
            var p2 = new PointF { X = p1.X, Y = rectangle.Bottom };
            borderStyleDictionary[box.borderStyles[(int)BoxSide.Right]].DrawBorder(
                box,
                p1,
                p2,
                canvas,
                BoxSide.Right);
        }

        /// <summary>
        /// Draws left border rectangle boundary.
        /// </summary>
        /// <param name="rectangle">Base rectangle</param>
        /// <param name="box">Box</param>
        /// <param name="canvas">Canvas to draw on</param>
        private static void DrawLeftBorder(RectangleF rectangle, BoxStyle box, IDrawingCanvas canvas)
        {
            var p1 = new PointF { X = rectangle.X, Y = rectangle.Y };
            var p2 = new PointF { X = p1.X, Y = rectangle.Bottom };
            borderStyleDictionary[box.borderStyles[(int)BoxSide.Left]].DrawBorder(
                box,
                p1,
                p2,
                canvas,
                BoxSide.Left);
        }
    }
}
