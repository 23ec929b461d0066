/*
 * Places the text label of an XY Sankey node around or inside that node's rectangle. Layout
 * measures the label within the option's maximum width, with no height limit. It then picks the
 * top-left corner from the text position (center, outside or otherwise inside), the placement side
 * and the offset. Finally it lays out the text view in that box and records the box centre and the
 * option's angle as the text location and rotation.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyNodeLabelView : _SankeyNodeLabelView<ISankeyXyNodeView>
    {
        public _SankeyXyNodeLabelView(ISankeyXyNodeView nodeView, string text, IPlotConfigTextOption option) : base(nodeView, text, option)
        {
        }

        protected override ISankeyXyNodeView _getNodeView() {
            return this._ownerView;
        }

        /// <summary>
        /// Example: node rect left 10, top 20, width 30, height 100; label 40×12; offset 5;
        /// placement Right, Outside. Then rightPoint is (40,70), top = 64 and left = 45.
        /// </summary>
        public override void _layout(IRender render, IRenderContext context)
        {
            var rectangle = this._getNodeView()._getRectangle();
            var textPosition = this._getTextPosition(_textOption);
            var position = _textOption.placement;
            var placement = this._getPosition(position);
            var maxWidth = this._getMaxWidth(_textOption);
            var offset = _textOption.offset;
            // Only the measured size is used; the measured width can be at most maxWidth.
            var size = this._measureLabelSize(render, new Size(maxWidth, double.MaxValue)).Size;
            var left = rectangle.left;
            var top = rectangle.top;
            // Center overrides placement and offset: the label is centred on the rectangle's
            // centre.
            if (textPosition == GrapeCity.DataVisualization.Options.TextPosition.Center) {
                // The centre is cloned before use, so the rectangle's own point is not changed.
                var center = rectangle.center.clone();
                left = center.x - size.width / 2;
                top = center.y - size.height / 2;
            } else {
                // For each side, Outside moves the label away from the edge by offset. Any other
                // text position keeps it inside the rectangle, offset from that edge.
                switch (placement) {
                    // Top and Bottom centre the label horizontally on the rectangle.
                    case GrapeCity.DataVisualization.Options.Position.Top:
                        var topPoint = new Point(rectangle.left + rectangle.width / 2, rectangle.top);
                        left = topPoint.x - size.width / 2;
                        switch (textPosition) {
                            case GrapeCity.DataVisualization.Options.TextPosition.Outside:
                                top = topPoint.y - size.height - offset;
                                break;
                            default:
                                top = topPoint.y + offset;
                                break;
                        }
                    break;
                    case GrapeCity.DataVisualization.Options.Position.Bottom:
                        var bottomPoint = new Point(rectangle.left + rectangle.width / 2, rectangle.bottom);
                        left = bottomPoint.x - size.width / 2;
                        switch (textPosition) {
                            case GrapeCity.DataVisualization.Options.TextPosition.Outside:
                                top = bottomPoint.y + offset;
                                break;
                            default:
                                top = bottomPoint.y - size.height - offset;
                                break;
                        }
                    break;
                    // Left and Right centre the label vertically on the rectangle.
                    case GrapeCity.DataVisualization.Options.Position.Left:
                        var leftPoint = new Point(rectangle.left, rectangle.top + rectangle.height / 2);
                        top = leftPoint.y - size.height / 2;
                        switch (textPosition) {
                            case GrapeCity.DataVisualization.Options.TextPosition.Outside:
                                left = leftPoint.x - size.width - offset;
                                break;
                            default:
                                left = leftPoint.x + offset;
                                break;
                        }
                    break;
                    case GrapeCity.DataVisualization.Options.Position.Right:
                        var rightPoint = new Point(rectangle.right, rectangle.top + rectangle.height / 2);
                        top = rightPoint.y - size.height / 2;
                        switch (textPosition) {
                            case GrapeCity.DataVisualization.Options.TextPosition.Outside:
                                left = rightPoint.x + offset;
                                break;
                            default:
                                left = rightPoint.x - size.width - offset;
                                break;
                        }
                    break;
                    // Any other placement leaves the label's top-left at the rectangle's top-left,
                    // with no offset.
                    default:
                        break;
                }
            }

            // The final box has the measured size at the computed corner. Its centre is taken from
            // the text view after layout, not from the local values.
            this._getTextView()._layout(render, new Rect(left, top, size.width, size.height), context);
            this._setTextLocation(this._getTextView()._getRectangle().center);
            this._setTextAngle(this._getTextAngleFromOption(_textOption));
        }
    }
}
