/*
 * Builds one side of an error bar as a straight line along the x or y direction, optionally capped
 * by a short perpendicular stroke, and draws it through a render. The constructor fixes direction,
 * side and cap, and barLen sets the length. _renderRefresh turns these into the bar and cap paths
 * and copies the stroke width. _paths, _draw and _contain then work from those stored paths, so
 * nothing is drawn until _renderRefresh has run. _box and _junction describe the same local
 * geometry before any matrix is applied.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The prototype of error bar line parallel to x or y axis.
    /// </summary>
    public class RectangularErrorBarPrototype : _PathPrototype
    {
        /// <summary>
        /// Stays 0 until barLen is set, which gives a zero-length bar.
        /// </summary>
        private double __barLen = 0;
        /// <summary>
        /// Both paths are null until _renderRefresh builds them, and each call rebuilds them.
        /// </summary>
        private IPath __errorBarPath;
        private IPath __caps;
        /// <summary>
        /// Length of error bar, the height or width of the box containing the curve.
        /// </summary>
        public  double barLen
        {
            get
            {
                {
                    return __barLen;
                }
            }
            set
            {
                {
                    // Negative or NaN lengths are ignored and the previous length is kept; 0 is
                    // allowed.
                    if (value >= 0 && !Functions.isNaN(value))
                    {
                        __barLen = value;
                    }
                }
            }
        }
        /// <summary>
        /// Fixed thickness, used both as the cap length and as the short side of the box.
        /// </summary>
        private double _len()
        {
            {
                return 6;
            }
        }
        private bool __isPlus;

        private bool __isYRelated;

        private bool __hasCap;
        /// <summary>
        /// Box containing the curve.
        /// </summary>
        public override IRectangle _box()
        {
            {
                // A y-related bar runs along y, so the box is 6 wide and barLen tall; an x-related
                // bar swaps the two sides.
                if (__isYRelated)
                {
                    return new Rect(0, 0, _len(), barLen);
                }
                else
                {
                    return new Rect(0, 0, barLen, _len());
                }
            }
        }

        /// <summary>
        /// Connect curve to specified point.
        /// </summary>
        public override IPoint _junction(IMatrix matrix, PointAttachInfo info)
        {
            {
                // The junction is always the end where the bar path starts, opposite the cap. For
                // a plus y bar that is (0, barLen), while the cap sits at y 0.
                if (__isPlus)
                {
                    if (__isYRelated)
                    {
                        return _MatrixUtility._transformPoint(matrix, new Point(0, barLen), null);
                    }
                    return _MatrixUtility._transformPoint(matrix, new Point(0, 0), null);
                }
                if (__isYRelated)
                {
                    return _MatrixUtility._transformPoint(matrix, new Point(0, 0), null);
                }
                return _MatrixUtility._transformPoint(matrix, new Point(barLen, 0), null);
            }
        }
        /// <summary>
        /// Construct RectangularErrorBarPrototype instance.
        /// </summary>
        public RectangularErrorBarPrototype(bool isYRelated, bool isPlus, bool hasCap)
        {
            {
                __isYRelated = isYRelated;
                __isPlus = isPlus;
                __hasCap = hasCap;
            }
        }
        /// <summary>
        /// Calculate the paths to draw.
        /// </summary>
        protected override List<IPath> _paths()
        {
            {
                // The bar comes first, then the cap; either one is left out while it is still
                // null.
                List<IPath> paths = new List<IPath>();
                if (__errorBarPath != null)
                {
                    paths.Add(__errorBarPath);
                }
                if (__caps != null)
                {
                    paths.Add(__caps);
                }
                return paths;
            }
        }

        /// <summary>
        /// Refresh strokeWidth.
        /// </summary>
        public override void _renderRefresh(IRender render)
        {
            {
                IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
                List<IPathCommand> errorBarCommands = new List<IPathCommand>();
                List<IPathCommand> capsCommands = new List<IPathCommand>();
                // x and y end up at the bar's capped end, where the cap is centered. They stay 0
                // when the bar is drawn toward the origin.
                double x = 0, y = 0;
                if (__isPlus)
                {
                    if (__isYRelated)
                    {
                        errorBarCommands.Add(builder._buildMoveToPathCommand(0, barLen));
                        errorBarCommands.Add(builder._buildLineToPathCommand(0, 0));
                    }
                    else
                    {
                        x = barLen;
                        errorBarCommands.Add(builder._buildMoveToPathCommand(0, 0));
                        errorBarCommands.Add(builder._buildLineToPathCommand(x, y));
                    }
                }
                else
                {
                    if (__isYRelated)
                    {
                        y = barLen;
                        errorBarCommands.Add(builder._buildMoveToPathCommand(0, 0));
                        errorBarCommands.Add(builder._buildLineToPathCommand(x, y));
                    }
                    else
                    {
                        errorBarCommands.Add(builder._buildMoveToPathCommand(barLen, 0));
                        errorBarCommands.Add(builder._buildLineToPathCommand(0, 0));
                    }
                }
                __errorBarPath = _PathBuilder._defaultPathBuilder._buildPath(errorBarCommands);
                double len = _len();
                // The cap crosses the bar at right angles. For a minus y bar with barLen 20, x
                // becomes -3 and the cap runs from (-3, 20) to (3, 20).
                if (__isYRelated)
                {
                    x -= len / 2;
                    capsCommands.Add(builder._buildMoveToPathCommand(x, y));
                    capsCommands.Add(builder._buildLineToPathCommand(x + len, y));
                }
                else
                {
                    y -= len / 2;
                    capsCommands.Add(builder._buildMoveToPathCommand(x, y));
                    capsCommands.Add(builder._buildLineToPathCommand(x, y + len));
                }
                __caps = _PathBuilder._defaultPathBuilder._buildPath(capsCommands);
                var width = render.strokeWidth;
                // Copied here so later stroke-based drawing and hit tests use the render's current
                // width.
                strokeWidth = (double)width.Value;
            }
        }
        /// <summary>
        /// Refresh render.
        /// </summary>
        public override void _refresh(IRender render)
        {
        }

        /// <summary>
        /// Draw error bar lines.
        /// </summary>
        public override void _draw(IRender render)
        {
            {
                if (this.__errorBarPath != null)
                {
                    render.drawPath(__errorBarPath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
                }
                // The cap path is built whatever the flag says, but it is only drawn when the
                // constructor asked for a cap.
                if (this.__hasCap)
                {
                    render.drawPath(__caps, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
                }
            }
        }

        /// <summary>
        /// Is a point close to the curve.
        /// </summary>
        public override bool _contain(IPoint p)
        {
            {
                // The hit test checks nearness to the stroke rather than a filled area, since both
                // paths are open lines.
                return _containStroke(p);
            }
        }
    }
}
