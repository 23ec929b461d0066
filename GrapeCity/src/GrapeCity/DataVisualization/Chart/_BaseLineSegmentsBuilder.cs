/*
 * Splits a line of symbol points into segments wherever the stroke style changes, so each run can
 * be drawn with its own stroke. _buildLineSegments compares the styles of neighbouring points and
 * cuts a run at each change. It then has the subclass's _createLineSegment build each run along
 * with the points just outside it. Adjacent segments share their boundary point.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BaseLineSegmentsBuilder<TSymbolPoint, TLineSegment> : ILineSegmentsBuilder<TSymbolPoint, TLineSegment>
		where TSymbolPoint : ISymbolPoint
		where TLineSegment : ILineSegment
	{
		/// <summary>
		/// Subclasses build the concrete segment. prePoint and nextPoint are default when the run
		/// touches an end of the list and the line is not a Bezier curve.
		/// </summary>
		protected abstract TLineSegment _createLineSegment(List<TSymbolPoint> symbolPoints, TSymbolPoint prePoint, TSymbolPoint nextPoint, IStyle style);

		public List<TLineSegment> _buildLineSegments(List<TSymbolPoint> line, LineAspect lineAspect)
		{
			var lineSegments = new List<TLineSegment>();

			var symbolPoints = line;
			var symbolPointsCount = symbolPoints.Count;

			// Zero or one point cannot form a line, so no segments are returned.
			if (symbolPointsCount <= 1)
			{
				return lineSegments;
			}

			var styles = ArrayExtension.map(symbolPoints, _ => _._getStyle());

			int start = 0;
			for (int end = 1; end < symbolPointsCount - 1; end++)
			{
				var preStyle = ArrayExtension.get(styles, end);
				var curStyle = ArrayExtension.get(styles, end + 1);

				if (_styleEqual(curStyle, preStyle))
				{
					continue;
				}

				// A style change cuts a run from start through end, styled by point end; start
				// then becomes end, so the next run begins at this shared point. Example: styles
				// A,A,B,B give points 0–1 styled A, then points 1–3 styled B.
				var linePoints = ArrayExtension.slice(symbolPoints, start, end + 1);
				var preLinePoint = _getPrePointOfLinePoints(start, symbolPoints, lineAspect);
				var nextLinePoint = _getNextPointOfLinePoints(end, symbolPoints, lineAspect);
				var style = preStyle;
				var lineSegment = _createLineSegment(linePoints, preLinePoint, nextLinePoint, style);
				ArrayExtension.push(lineSegments, lineSegment);

				start = end;
			}

			// The remaining run, from start to the last point, is always emitted and takes the
			// last point's style.
			var lastLinePoints = ArrayExtension.slice(symbolPoints, start);
			var lastPreLinePoint = _getPrePointOfLinePoints(start, symbolPoints, lineAspect);
			var lastNextLinePoint = _getNextPointOfLinePoints(symbolPointsCount - 1, symbolPoints, lineAspect);
			var lastStyle = ArrayExtension.get(styles, symbolPointsCount - 1);
			var lastLineSegment = _createLineSegment(lastLinePoints, lastPreLinePoint, lastNextLinePoint, lastStyle);
			ArrayExtension.push(lineSegments, lastLineSegment);

			return lineSegments;
		}
		/// <summary>
		/// A missing style counts as equal to one whose stroke, opacity, width and dash settings
		/// are all null.
		/// </summary>
		private bool _styleEqual(IStyle a, IStyle b)
		{
			if (a == null && b == null)
			{
				return true;
			}

			if (a == null)
			{
				return b.stroke == null && b.strokeOpacity == null && b.strokeWidth == null && b.strokeDasharray == null;
			}

			if (b == null)
			{
				return a.stroke == null && a.strokeOpacity == null && a.strokeWidth == null && a.strokeDasharray == null;
			}

			return (
				_colorEqual(a.stroke, b.stroke) &&
				(a.strokeOpacity == b.strokeOpacity) &&
				(a.strokeWidth == b.strokeWidth) &&
				(a.strokeDasharray == b.strokeDasharray)
			);
		}

		private bool _colorEqual(IColor a, IColor b)
		{
			if (a == null && b == null)
			{
				return true;
			}

			if (a == null || b == null)
			{
				return false;
			}

			return a.equalsWith(b);
		}

		private TSymbolPoint _getPrePointOfLinePoints(int lineStartIndex, List<TSymbolPoint> symbolPoints, LineAspect lineAspect)
		{
			var symbolPointsCount = symbolPoints.Count;
			if (lineStartIndex > 0)
			{
				return ArrayExtension.get(symbolPoints, lineStartIndex - 1);
			}
			// Only Bezier curves wrap here: at index 0 the previous point becomes the last one,
			// e.g. ((0+4)-1)%4 = 3 with 4 points.
			if (lineAspect == LineAspect.BezierCurve)
			{
				return ArrayExtension.get(symbolPoints, ((lineStartIndex + symbolPointsCount) - 1) % symbolPointsCount);
			}
			return default(TSymbolPoint);
		}
		private TSymbolPoint _getNextPointOfLinePoints(int lineEndIndex, List<TSymbolPoint> symbolPoints, LineAspect lineAspect)
		{
			var symbolPointsCount = symbolPoints.Count;
			if (lineEndIndex + 1 < symbolPointsCount)
			{
				return ArrayExtension.get(symbolPoints, lineEndIndex + 1);
			}
			// Bezier curves wrap past the last point back to index 0, e.g. (3+1)%4 = 0 with 4
			// points.
			if (lineAspect == LineAspect.BezierCurve)
			{
				return ArrayExtension.get(symbolPoints, (lineEndIndex + 1) % symbolPointsCount);
			}
			return default(TSymbolPoint);
		}
		private TSymbolPoint _getPrePointOfLinePoints(int lineStartIndex, List<TSymbolPoint> symbolPoints)
		{
			return (lineStartIndex > 0) ? ArrayExtension.get(symbolPoints, lineStartIndex - 1) : default(TSymbolPoint);
		}

		private TSymbolPoint _getNextPointOfLinePoints(int lineEndIndex, List<TSymbolPoint> symbolPoints)
		{
			return default(TSymbolPoint);
		}
	}
}
