/*
 * Holds the start and end points of a line so its position can be copied, compared and animated.
 * assign and clone make copies of the points, while _updateLocation stores the given points as
 * they are. lerp computes an in-between line from two others. equalsWith treats two missing points
 * as equal.
 */
using System;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineTransformInfo : ILineTransformInfo, ITransformInfo, IEquatable<ITransformInfo>, ICloneable<ITransformInfo>
	{
		protected IPoint _start;

		protected IPoint _end;

		public _LineTransformInfo()
		{
			_start = null;
			_end = null;
		}

		public void init()
		{
			_start = null;
			_end = null;
		}

		/// <summary>
		/// Only copies points that are set on the source; a null start or end leaves this object's
		/// current point unchanged.
		/// </summary>
		public void assign(ITransformInfo info)
		{
			ILineTransformInfo lineTransformInfo = info as ILineTransformInfo;
			if (lineTransformInfo._getStart() != null)
			{
				_start = lineTransformInfo._getStart().clone();
			}
			if (lineTransformInfo._getEnd() != null)
			{
				_end = lineTransformInfo._getEnd().clone();
			}
		}

		/// <summary>
		/// Both infos need non-null start and end points, because lerpPoint reads their coordinates
		/// directly.
		/// </summary>
		public void lerp(ITransformInfo start, ITransformInfo end, double t)
		{
			ILineTransformInfo lineTransformInfo = start as ILineTransformInfo;
			ILineTransformInfo lineTransformInfo2 = end as ILineTransformInfo;
			_start = lerpPoint(lineTransformInfo._getStart(), lineTransformInfo2._getStart(), t);
			_end = lerpPoint(lineTransformInfo._getEnd(), lineTransformInfo2._getEnd(), t);
		}

		private IPoint lerpPoint(IPoint from, IPoint to, double t)
		{
			// Interpolates x and y separately with the same t.
			return new Point(_LerpUtil.lerp(from.x, to.x, t), _LerpUtil.lerp(from.y, to.y, t));
		}

		/// <summary>
		/// Only another _LineTransformInfo can be equal. For each point, both null counts as a
		/// match and exactly one null as a mismatch. Otherwise the points' own equalsWith decides.
		/// </summary>
		public bool equalsWith(ITransformInfo other)
		{
			if (!(other is _LineTransformInfo))
			{
				return false;
			}
			if (_start == null || ((_LineTransformInfo)other)._start == null)
			{
				if (_start == null && ((_LineTransformInfo)other)._start != null)
				{
					return false;
				}
				if (_start != null && ((_LineTransformInfo)other)._start == null)
				{
					return false;
				}
			}
			else if (!_start.equalsWith(((_LineTransformInfo)other)._start))
			{
				return false;
			}
			if (_end == null || ((_LineTransformInfo)other)._end == null)
			{
				if (_end == null && ((_LineTransformInfo)other)._end != null)
				{
					return false;
				}
				if (_end != null && ((_LineTransformInfo)other)._end == null)
				{
					return false;
				}
			}
			else if (!_end.equalsWith(((_LineTransformInfo)other)._end))
			{
				return false;
			}
			return true;
		}

		public IPoint _getStart()
		{
			return _start;
		}

		public IPoint _getEnd()
		{
			return _end;
		}

		/// <summary>
		/// Stores the given references without cloning, so later changes to those points show up
		/// here.
		/// </summary>
		public void _updateLocation(IPoint start, IPoint end)
		{
			_start = start;
			_end = end;
		}

		/// <summary>
		/// Goes through assign, so the copy gets cloned points rather than shared ones.
		/// </summary>
		public ITransformInfo clone()
		{
			_LineTransformInfo lineTransformInfo = new _LineTransformInfo();
			lineTransformInfo.assign(this);
			return lineTransformInfo;
		}
	}
}
