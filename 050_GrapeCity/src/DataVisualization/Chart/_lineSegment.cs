/*
 * Holds one drawable run of a line: its points, the points just outside it (default when absent)
 * and the one style used to draw it, all set once by the constructor and exposed through the
 * ILineSegment members.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    public class _LineSegment<TSymbolPoint> : ILineSegment where TSymbolPoint : ISymbolPoint
    {
        private readonly List<TSymbolPoint> _pointCollection;
        private readonly TSymbolPoint _prePointValue;
        private readonly TSymbolPoint _nextPointValue;

        public _LineSegment(List<TSymbolPoint> symbolPoints, TSymbolPoint prePoint, TSymbolPoint nextPoint, IStyle style)
        {
            _pointCollection = symbolPoints;
            _prePointValue = prePoint;
            _nextPointValue = nextPoint;
            _style = style;
        }
        /// <summary>
        /// Presents the stored typed list as a list of ISymbolPoint through asArray, so callers
        /// work with the interface type.
        /// </summary>
        public List<ISymbolPoint> _symbolPoints
        {
            get
            {
                return _pointCollection.asArray<ISymbolPoint>();
            }
        }
        public ISymbolPoint _prePoint
        {
            get
            {
                return this._prePointValue ;
            }
        }
        public ISymbolPoint _nextPoint
        {
            get
            {
                return this._nextPointValue ;
            }
        }
        public IStyle _style { get; private set; }
    }
}
