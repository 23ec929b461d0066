/*
 * Provides a line-axis label whose identity comes from the axis's category grouping, and whose
 * drawing can be clipped. The identity picks the leaf group for this label's tick, walks its key
 * chain to the root, and hashes it with the value and label. Clipping takes effect only when
 * _setClipping has been called with a region before drawing; otherwise the base drawing runs
 * unchanged.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    /// <ignore>true</ignore>
    public class _LineAxisLabelView : _CartesianAxisLabelView, ILineAxisLabelView
    {

        public _LineAxisLabelView(IAxisView axisView, string label, double tick, DataValueType value,
        List<string> wordSeparators = null) : base(axisView, label, tick, value, wordSeparators)
        {

        }

        protected override string _createIdentityContent()
        {
            string uid = "";
            IAxisView axisView = _getAxisView();
            IDimensionValueGroup group = null;

            // Only category dimensions that are also multi-data-fields dimensions pick a group. A
            // later match overwrites an earlier one. If there is no match, group stays null and
            // only the value and label are hashed.
            foreach (IDimension dimension in axisView._getDimensions())
            {
                if (dimension is ICategoryDimension)
                {
                    ICategoryDimension cagtegoryDmension = dimension as ICategoryDimension;
                    if (dimension is IMultiDataFieldsDimension)
                    {
                        List<IDimensionValueGroup> leafGroups = new List<IDimensionValueGroup>();
                        _TreeNodeUtility._traverseDFS<IDimensionValueGroup>(cagtegoryDmension._dimensionValueGroups(), (IDimensionValueGroup node, int level) =>
                        {
                            if (node.children.Count == 0) { leafGroups.push(node); }
                        }, 0);
                        // Leaves are gathered in depth-first order, and the tick counts from 1:
                        // tick 3 picks the third leaf.
                        group = leafGroups.@get(this.tick - 1);
                    }
                }
            }

            while (group != null)
            {
                uid += group.key + "-";
                group = group.parent;
            }

            // The value is hashed along with the label.
            return _Util.HashCode(uid + value + this.label); 
        }

        /// <summary>
        /// Stays null unless _setClipping is called, and then drawing is not clipped.
        /// </summary>
        IRegion clippingRegion;
        public void _setClipping(IRegion clipping)
        {
            this.clippingRegion = clipping;
        }

        /// <summary>
        /// Wraps the base drawing so the lambda below can call it with the group's renderer.
        /// </summary>
        private void drawBaseView(IRender render, IRenderContext context) { base._drawView(render, context); }
        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (this.clippingRegion != null)
            {
                // The base drawing runs inside a render group clipped to the region. The return
                // keeps the label from being drawn a second time unclipped.
                render.drawGroup(null, this.clippingRegion, null, (IRender groupRender) => { this.drawBaseView(groupRender, context); });
                return;
            }
            this.drawBaseView(render, context);
        }
    }
}
