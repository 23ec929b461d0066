namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Provides a junction calculator of data label which works with swapped bar point view. 
    /// </summary>
    public class _BELROVANSwappedBarAlignmentJunctionLayouter: IJunctionLayouter {
        private readonly GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption _option;
        private readonly _LabelShape _shape;

        /// <summary>
        /// Creates a new _BELROVANSwappedBarAlignmentJunctionLayouter.
        /// </summary>
        /// <param name="option">Indicates the data label option of the data label. </param>
        /// <param name="shape">Indicates the data label shape of the data label. </param>
        public _BELROVANSwappedBarAlignmentJunctionLayouter(GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption option, _LabelShape shape) {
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
            var rect = this._shape._box();
            switch (this._option.vAlign) {
                case GrapeCity.DataVisualization.Options.VAlign.Middle: {
                    return _MatrixUtility._transformPoint(matrix, rect.center);
                }
                case GrapeCity.DataVisualization.Options.VAlign.Bottom: {
                    return _MatrixUtility._transformPoint(matrix, new Point(rect.left + rect.width / 2, rect.top));
                }
                default: {
                    return _MatrixUtility._transformPoint(matrix, new Point(rect.left + rect.width / 2, rect.bottom));
                }
            }
        }
    }
}
