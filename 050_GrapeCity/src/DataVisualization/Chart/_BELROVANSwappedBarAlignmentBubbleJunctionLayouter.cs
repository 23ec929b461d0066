namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Provides a junction calculator of bubble label which works with swapped bar point view. 
    /// </summary>
    public class _BELROVANSwappedBarAlignmentBubbleJunctionLayouter: IJunctionLayouter {
        private readonly GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption _option;
        private readonly _BubbleLabel _shape;

        /// <summary>
        /// Creates a new _BELROVANSwappedBarAlignmentBubbleJunctionLayouter.
        /// </summary>
        /// <param name="option">Indicates the data label option of the data label. </param>
        /// <param name="shape">Indicates the data label shape of the data label. </param>
        public _BELROVANSwappedBarAlignmentBubbleJunctionLayouter(GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption option, _BubbleLabel shape) {
            _option = option;
            _shape = shape;
        }

        /// <summary>
        /// Gets the junction of the data label shape. 
        /// </summary>
        /// <param name="matrix">Indicates the matrix of the rendering environment.</param>
        /// <param name="info">Indicates the point attach info of the point view.</param>
        /// <returns>The junction of the data label shape.</returns>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info) {
            // The junction is the point where the connecting line meets the bubble, returned in
            // rendering coordinates.
            var shapeBox = this._shape._box();

            switch (_option.vAlign) {
                case GrapeCity.DataVisualization.Options.VAlign.Middle: {
                    // Middle alignment always uses the box centre with a bottom pointer and skips
                    // the candidate search.
                    _shape._setPointerType(BubblePointerType.Bottom);
                    return _MatrixUtility._transformPoint(matrix, shapeBox.center);
                }
                case GrapeCity.DataVisualization.Options.VAlign.Bottom: {
                    var pointes = _MatrixUtility._transformPoints(matrix, this._transformPointes(shapeBox));
                    // Bottom picks the candidate furthest along the attach info's y direction, and
                    // every other alignment picks the one furthest against it.
                    return this._test(pointes, info.yDir).point();
                }
                default: {
                    var pointes = _MatrixUtility._transformPoints(matrix, this._transformPointes(shapeBox));
                    return this._test(pointes, info.yDir.reverse()).point();
                }
            }
        }

        /// <summary>
        /// Candidates are, in order, bottom centre, top centre, left middle and right middle. Their
        /// order is the index passed to _setPointerTypeWithIndex, so reordering them changes the
        /// pointer chosen.
        /// </summary>
        private System.Collections.Generic.List<IPoint> _transformPointes(IRectangle rect) {
            var sizeHeight = this._shape.pointerSize.height;

            // The bottom and right candidates are pushed out by the pointer height so the junction
            // lands on the pointer tip. For example, a box with bottom 40 and pointer height 6
            // gives a bottom candidate at y 46.
            var Points =  new System.Collections.Generic.List<IPoint> { 
            new Point(rect.left + rect.width / 2, (rect.bottom + sizeHeight)), 
            new Point(rect.left + rect.width / 2, rect.top), 
            new Point(rect.left, rect.top + rect.height / 2), 
            new Point((rect.right + sizeHeight), rect.top + rect.height / 2)
            };

            return Points;
        }

        /// <summary>
        /// Returns the point with the largest dot product with dir, and sets the bubble pointer to
        /// that point's index.
        /// </summary>
        private Vector _test(System.Collections.Generic.List<IPoint> pointes, Vector dir) {
            var max = double.MinValue;
            var res = new Vector(0, 0);
            var id = 0;

            for (var i = 0; i < pointes.Count; ++i) {
                var p = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(pointes, i);
                var val = dir.dot(new Vector(p.x, p.y));

                // Strict comparison, so on a tie the earlier candidate wins.
                if (val > max) {
                    id = i;
                    max = val;
                    res.x = p.x;
                    res.y = p.y;
                }
            }

            this._shape._setPointerTypeWithIndex(id);
            return res;
        }
    }
}
