/*
 * Represents a filled area between an upper and a lower boundary line, each held as a list of
 * points. The coordinate accessors flatten those lines into x and y lists, either per line or as
 * one outline. Equality and cloning both work line by line and point by point. Hit testing is
 * switched off here, since `_contains` always reports no hit.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using TypeScript;

    /// @internal
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
    public class _AreaShape : _BaseShape, IAreaShape
    {
        private readonly List<IPoint> lowerLine;
        private readonly List<IPoint> upperLine;

        public override bool _contains(
            IPoint point
        )
        {
            return false;
        }

        /// <summary>
        /// Builds the outline's x values: the upper line in its own order, then the lower line
        /// reversed, so the path runs back along the bottom. With upper (0,5),(1,6) and lower
        /// (0,0),(1,1) this gives [0,1,1,0].
        /// </summary>
        public List<double> _xs()
        {
            return this.upperLine
                .map(p => p.x)
                .concat(
                    this.lowerLine
                        .map(p => p.x)
                        .reverse()
                );
        }

        /// <summary>
        /// Same order as `_xs`, so entries pair up index by index; the example there gives
        /// [5,6,1,0].
        /// </summary>
        public List<double> _ys()
        {
            return this.upperLine
                .map(p => p.y)
                .concat(
                    this.lowerLine
                        .map(p => p.y)
                        .reverse()
                );
        }

        /// <summary>
        /// Unlike `_xs`, the per-line accessors keep each line in its stored order, with nothing
        /// reversed or joined.
        /// </summary>
        public List<double> upperXs()
        {
            return this.upperLine
                .map(p => p.x);
        }

        public List<double> upperYs()
        {
            return this.upperLine
                .map(p => p.y);
        }

        public List<double> lowerXs()
        {
            return this.lowerLine
                .map(p => p.x);
        }

        public List<double> lowerYs()
        {
            return this.lowerLine
                .map(p => p.y);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so any change the caller makes to it changes
        /// this shape.
        /// </summary>
        public List<IPoint> _lowerLine()
        {
            return this.lowerLine;
        }

        public List<IPoint> _upperLine()
        {
            return this.upperLine;
        }

        /// <summary>
        /// The given lists are stored by reference. If a caller changes them later, this shape
        /// changes too, including its equality result.
        /// </summary>
        public _AreaShape(
            List<IPoint> lowerLine,
            List<IPoint> upperLine
        )
        {
            this.lowerLine = lowerLine;
            this.upperLine = upperLine;
        }

        public override string type
        {
            get { return "Area"; }
        }

        public override bool equalsWith(IShape other)
        {
            if (null == other)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Only another `_AreaShape` can be equal; any other `IShape` gives false.
            var otherArea = other as _AreaShape;
            if (null == otherArea)
            {
                return false;
            }

            // Both lines must match under the point-array comparer, the lower line first; if it
            // differs, the upper line is not checked.
            return _PointEqualityComparer._pointArrayEqualityComparer._equalsWith(
                    otherArea.lowerLine,
                    this.lowerLine
                ) &&
                _PointEqualityComparer._pointArrayEqualityComparer._equalsWith(
                    otherArea.upperLine,
                    this.upperLine
                );
        }

        /// <summary>
        /// Builds fresh lists holding a clone of each point, so the copy shares neither list with
        /// this shape.
        /// </summary>
        public override IShape clone()
        {
            var newLowerLine = new List<IPoint>();
            foreach (IPoint _v in this._lowerLine())
            {
                newLowerLine.push(
                    _v.clone()
                );
            }

            var newUpperLine = new List<IPoint>();
            foreach (IPoint _v in this._upperLine())
            {
                newUpperLine.push(
                    _v.clone()
                );
            }

            var result = new _AreaShape(
                newLowerLine,
                newUpperLine
            );

            return result;
        }
    }
}
