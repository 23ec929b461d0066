/*
 * Serves as the base for chart shapes drawn as paths. Subclasses supply the paths, bounding box
 * and junction points, and hit-testing here walks those paths. A point counts as a hit if it lies
 * in a path's fill or, when the stroke width is positive, on its stroke. The render hooks do
 * nothing unless overridden.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _PathPrototype : IShapePrototype
    {
        public abstract IRectangle _box();

        public abstract IPoint _junction(IMatrix matrix, PointAttachInfo info);

        protected abstract List<IPath> _paths();

        private double _strokeWidth = 0D;
        public double strokeWidth
        {
            get { return _strokeWidth; }
            // NaN and zero both become 0, which turns off stroke hit-testing. Negative values are
            // kept as given.
            set { _strokeWidth = Functions.isNaN(value) || value == 0 ? 0 : value; }
        }

        public virtual void _refresh(IRender render)
        {
        }

        public virtual void _renderRefresh(IRender render)
        {
        }

        public virtual void _draw(IRender render)
        {
        }

        public virtual bool _contain(IPoint p)
        {
            var util = new _PathUtil();
            var strokeWidth = this.strokeWidth;

            foreach (var path in _paths())
            {
                if (util.contain(path, p.x, p.y))
                {
                    return true;
                }
                else if (strokeWidth > 0 && util.containStroke(path, strokeWidth, p.x, p.y))
                {
                    return true;
                }
            }

            return false;
        }

        public bool _containStroke(IPoint p)
        {
            var util = new _PathUtil();
            var strokeWidth = this.strokeWidth;

            // Exits before examining paths when no positive stroke is set, so shapes with only a
            // fill never match.
            if (strokeWidth <= 0)
            {
                return false;
            }

            foreach (var path in _paths())
            {
                // Tests against padding derived by _ShapeUtil from the width, unlike _contain,
                // which uses the width itself.
                if (util.containStroke(path, _ShapeUtil._getAppropriateHitestPaddingBy(strokeWidth), p.x, p.y))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
