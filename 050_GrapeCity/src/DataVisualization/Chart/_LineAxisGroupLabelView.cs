/*
 * Represents an axis label tied to a dimension value group. Its identity hashes that group's key
 * chain plus the label text. relatedModels walks every point view of every plot in the axis's
 * coordinate system and returns those whose data slices fall within the group's slices.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineAxisGroupLabelView : _BaseAxisLabelView, IAxisGroupLabelView
    {
        private readonly IDimensionValueGroup group;

        protected override string _createIdentityContent()
        {
            IDimensionValueGroup parent = group;
            string key = "";
            // Keys are appended from the group upward to the root, so group b under parent a gives
            // "b-a-" before the label is added.
            while (parent != null)
            {
                key += parent.key + "-";
                parent = parent.parent;
            }
            return _Util.HashCode(key + label);
        }

        public IDimensionValueGroup _group()
        {
            return group;
        }

        public override List<IViewModel> relatedModels()
        {
            IDataSlices dataSlices = _group()._dataSlices;
            List<IViewModel> relatedModels = new List<IViewModel>();
            var plotViews = _getAxisView()._getCoordinateSystemView()._getPlotViews();
            for (int i = 0; i < plotViews.Length; i++)
            {
                plotViews[i]._traversePointView(new ITraverseViewCallBack<IPointView, ITraverseContext>((pointView, context) =>
                {
                    // Inclusion is tested against the group's slices, so a point counts when its
                    // slices fall inside them.
                    if (_DataSlicesUtility._includes(dataSlices, pointView._dataSlices))
                    {
                        relatedModels.push(pointView);
                    }
                }), null);
            }
            return relatedModels;
        }
    }
}
