/*
 * Holds the start and end points of a line as transform state. assign and clone copy those points,
 * lerp interpolates both endpoints between two states, and equalsWith compares them. Either
 * endpoint may be null, meaning unset, and init resets both to null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineTransformInfo : ILineTransformInfo
    {
        public _LineTransformInfo()
        {
            this._start = null;
            this._end = null;
        }

        public void init()
        {
            this._start = null;
            this._end = null;
        }

        /// <summary>
        /// Only endpoints that are non-null in the source are cloned in. A null source endpoint
        /// leaves this object's current value unchanged rather than clearing it.
        /// </summary>
        public void assign(ITransformInfo info)
        {
            var info1 = info as ILineTransformInfo;

            if (info1._getStart() != null)
            {
                this._start = info1._getStart().clone();
            }
            if (info1._getEnd() != null)
            {
                this._end = info1._getEnd().clone();
            }
        }

        /// <summary>
        /// Both infos need non-null start and end points, because _lerpPoint reads their
        /// coordinates. Each endpoint is replaced by a new point.
        /// </summary>
        public void lerp(ITransformInfo start, ITransformInfo end, double t)
        {
            var start1 = start as ILineTransformInfo;
            var end1 = end as ILineTransformInfo;

            this._start = this._lerpPoint(start1._getStart(), end1._getStart(), t);
            this._end = this._lerpPoint(start1._getEnd(), end1._getEnd(), t);
        }

        /// <summary>
        /// Interpolates x and y independently through _LerpUtil.lerp and returns a new Point, so
        /// neither input point is altered.
        /// </summary>
        private IPoint _lerpPoint(IPoint first, IPoint second, double t)
        {
            return new Point(_LerpUtil.lerp(first.x, second.x, t), _LerpUtil.lerp(first.y, second.y, t));
        }

        /// <summary>
        /// Two null endpoints count as equal, and null against non-null counts as different.
        /// Otherwise IPoint.equalsWith decides. Any object that is not a _LineTransformInfo is
        /// unequal.
        /// </summary>
        public bool equalsWith(ITransformInfo other)
        {
            if (!(other is _LineTransformInfo))
            {
                return false;
            }
            if (this._start == null)
            {
                if ((other as _LineTransformInfo)._start != null)
                {
                    return false;
                }
            }
            else
            {
                if ((other as _LineTransformInfo)._start == null || !this._start.equalsWith((other as _LineTransformInfo)._start))
                {
                    return false;
                }
            }

            if (this._end == null)
            {
                if ((other as _LineTransformInfo)._end != null)
                {
                    return false;
                }
            }
            else
            {
                if ((other as _LineTransformInfo)._end == null || !this._end.equalsWith((other as _LineTransformInfo)._end))
                {
                    return false;
                }
            }
            return true;
        }

        public IPoint _getStart()
        {
            return this._start;
        }

        public IPoint _getEnd()
        {
            return this._end;
        }

        /// <summary>
        /// Stores the given points as passed, without the cloning that assign does.
        /// </summary>
        public void _updateLocation(IPoint start, IPoint end)
        {
            this._start = start;
            this._end = end;
        }

        /// <summary>
        /// Building on a fresh instance through assign means both non-null endpoints are cloned
        /// rather than shared.
        /// </summary>
        public ITransformInfo clone()
        {
            var info = new _LineTransformInfo();
            info.assign(this);
            return info;
        }


        protected IPoint _start;
        protected IPoint _end;
    };
}
