/*
 * Holds one styled run of a line as produced by the segment builders: its points, the neighbouring
 * points before and after the run, and its stroke style, exposed through ILineSegment.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineSegment<TSymbolPoint> : ILineSegment
		where TSymbolPoint : ISymbolPoint
	{
		private readonly List<TSymbolPoint> _symbolPointsList;
		private readonly TSymbolPoint _prePointObj;
		private readonly TSymbolPoint _nextPointObj;
		private IStyle _styleObj;

		public _LineSegment(List<TSymbolPoint> symbolPoints, TSymbolPoint prePoint, TSymbolPoint nextPoint, IStyle style)
		{
			this._symbolPointsList = symbolPoints;
			this._prePointObj = prePoint;
			this._nextPointObj = nextPoint;
			this._style = style;
		}

		/// <summary>
		/// Each read converts the stored typed list to a list of ISymbolPoint through
		/// ArrayExtension.asArray.
		/// </summary>
		public List<ISymbolPoint> _symbolPoints => ArrayExtension.asArray<ISymbolPoint>(this._symbolPointsList);
		public ISymbolPoint _prePoint => this._prePointObj;
		public ISymbolPoint _nextPoint => this._nextPointObj;
		public IStyle _style
		{
			get => this._styleObj;
			private set => this._styleObj = value;
		}
	}
}
