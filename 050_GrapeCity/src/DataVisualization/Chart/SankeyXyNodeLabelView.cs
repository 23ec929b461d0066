/*
 * Places a Sankey node's label relative to the node's rectangle. Layout measures the text within
 * the option's maximum width and an unbounded height. It then picks a top-left corner: centered on
 * the node, or against one of four edges, inside or outside, shifted by the option's offset. It
 * lays out the inner text view in that rectangle, records the text view's center as the text
 * location, and applies the angle from the option.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// class SankeyXyNodeLabelView extends SankeyNodeLabelView
	/// </summary>
	public class _SankeyXyNodeLabelView : _SankeyNodeLabelView<ISankeyXyNodeView>
    {
		/// <summary>
		/// constructor
		/// </summary>
		public _SankeyXyNodeLabelView(ISankeyXyNodeView nodeView, string text, Options.IPlotConfigTextOption option)
            : base(nodeView, text, option)
		{

        }

        ///<inheritdoc/>
        protected override ISankeyXyNodeView _getNodeView()
        {
            // The owner view of this label is the node view it describes.
            return this._ownerView;
        }

        /// <summary>
        /// layout
        /// </summary>
        public override void _layout(IRender render, IRenderContext context)
        {
            var rect = this._getNodeView()._getRectangle();
            var textPosition = this._getTextPosition(this._textOption);
            var place = this._textOption.placement;
            var pos = this._getPosition(place);
            var maxWidth = this._getMaxWidth(this._textOption);
            var offset = this._textOption.offset;
            // Height is unbounded so that only the maximum width limits wrapping.
            var size = this._measureLabelSize(render, new Size(maxWidth, double.MaxValue))._size;
            // These defaults stay in effect when the position matches none of the four edge cases
            // below.
            double left = rect.left, top = rect.top;

            switch (textPosition)
            {
                case Options.TextPosition.Center:
                    {
                        IPoint p = rect.center.clone();
                        left = p.x - size.width / 2;
                        top = p.y - size.height / 2;
                        break;
                    }
                default:
                    {
                        // Any non-center text position other than Outside is treated as inside,
                        // placing the label within the node edge.
                        bool outside = textPosition == Options.TextPosition.Outside;
                        switch (pos)
                        {
                            case Options.Position.Top:
                                {
                                    IPoint topCenterPoint = new Point(rect.left + rect.width / 2, rect.top);
                                    left = topCenterPoint.x - size.width / 2;
                                    // With rect top 100, label height 12 and offset 4, an outside
                                    // label gets top 84 and an inside label gets top 104.
                                    top = outside ? topCenterPoint.y - size.height - offset : topCenterPoint.y + offset;
                                    break;
                                }
                            case Options.Position.Left:
                                {
                                    IPoint leftMidPoint = new Point(rect.left, rect.top + rect.height / 2);
                                    // Outside places the label's right edge offset pixels left of
                                    // the node. Inside places its left edge offset pixels right of
                                    // the node's left side.
                                    left = outside ? leftMidPoint.x - size.width - offset : leftMidPoint.x + offset;
                                    top = leftMidPoint.y - size.height / 2;
                                    break;
                                }
                            case Options.Position.Right:
                                {
                                    IPoint rightMidPoint = new Point(rect.right, rect.top + rect.height / 2);
                                    // Inside, the label's right edge sits offset pixels left of
                                    // the node's right side; outside, its left edge sits offset
                                    // pixels beyond it.
                                    left = outside ? rightMidPoint.x + offset : rightMidPoint.x - size.width - offset;
                                    top = rightMidPoint.y - size.height / 2;
                                    break;
                                }
                            case Options.Position.Bottom:
                                {
                                    IPoint bottomCenterPoint = new Point(rect.left + rect.width / 2, rect.bottom);
                                    left = bottomCenterPoint.x - size.width / 2;
                                    // Bottom mirrors Top: outside starts offset below the node,
                                    // and inside ends offset above the bottom edge.
                                    top = outside ? bottomCenterPoint.y + offset : bottomCenterPoint.y - size.height - offset;
                                    break;
                                }
                        }
                        break;
                    }
            }

            this._getTextView()
                ._layout(render, new Rect(left, top, size.width, size.height), context);
            // The location is read after the text view's layout, so it reflects the rectangle just
            // assigned.
            _setTextLocation(this._getTextView()._getRectangle().center);
            this._setTextAngle(this._getTextAngleFromOption(this._textOption));
        }
    }
}
