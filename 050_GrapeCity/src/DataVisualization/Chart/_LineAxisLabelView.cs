/*
 * Draws a Cartesian line-axis label, clipped to a region when one has been set through
 * _setClipping. Its identity is a hash of the label's value and text. For multi-field category
 * axes, that hash is prefixed with the key chain of the leaf group matching the label's tick.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineAxisLabelView : _CartesianAxisLabelView, ILineAxisLabelView
    {
        private IRegion clipping;

        public _LineAxisLabelView(IAxisView axisView, string label, double tick, DataValueType value, List<string> wordSeparators = null) : base(axisView, label, tick, value, wordSeparators)
        {
        }

        #region override
        protected override string _createIdentityContent()
        {
            IDimensionValueGroup group = null;
            // Only dimensions that are both category and multi-data-field dimensions pick a group.
            // If several qualify, the last one's leaf wins; if none do, the key prefix stays
            // empty.
            foreach (var dim in this._getAxisView()._getDimensions())
            {
                if (!(dim is ICategoryDimension))
                {
                    continue;
                }
                var cate = dim as ICategoryDimension;
                if (!(dim is IMultiDataFieldsDimension))
                {
                    continue;
                }
                List<IDimensionValueGroup> leaves = new List<IDimensionValueGroup> { };
                _TreeNodeUtility._traverseDFS(cate._dimensionValueGroups(), new _TreeNodeTraverseCallback<IDimensionValueGroup>((node, index) => {
                    if (node.children.Count == 0) {
                        leaves.push(node);
                    }
                }), 0);
                // Leaves (groups without children) are collected in depth-first visiting order,
                // and tick is used as a 1-based index into them, so tick 3 picks the third leaf
                // found.
                group = leaves.@get(this.tick - 1);
            }
            string key = "";
            while (group != null)
            {
                key += group.key + "-";
                group = group.parent;
            }
            return _Util.HashCode(key + value + label);
        }

        public void _setClipping(IRegion clipping)
        {
            this.clipping = clipping;
        }

        private void _drawBaseView(IRender render, IRenderContext context)
        {
            base._drawView(render, context);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // With a clipping region, the base drawing runs inside a group render clipped to it.
            // Without one, it draws straight onto the given render.
            if (clipping != null) {
                render.drawGroup(null, clipping, null, new CallbackGroupContentDraw(groupRender => {
                    this._drawBaseView(groupRender, context);
                }));
            } else {
                this._drawBaseView(render, context);
            }
        }
        #endregion
    }
}
