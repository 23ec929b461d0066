/*
 * Gives an axis label an identity and a set of related points, both taken from the dimension value
 * group stored by the constructor. The identity is a hash of the group's key chain, read from the
 * node up to the root, plus the label. relatedModels walks the point views of every plot in the
 * axis's coordinate system and gathers the points whose data slices fall within the group's
 * slices.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    /// <ignore>true</ignore>
    public class _LineAxisGroupLabelView : _BaseAxisLabelView, IAxisGroupLabelView
    {
        /// <summary>
        /// The axis view gives the label text and value; the group node is kept for the identity
        /// and the related points.
        /// </summary>
        public _LineAxisGroupLabelView(IAxisView axisView, string label, DataValueType value, IDimensionValueGroup group) :
            base(axisView, label, value)
        {
            this.groupValue = group;
        }

        protected override string _createIdentityContent()
        {
            string uid = "";

            IDimensionValueGroup group = this.groupValue;
            while (group != null)
            {
                // Keys run from the node up to the root, each followed by "-": a group "B" under
                // "A" gives "B-A-". A null group leaves only the label to hash.
                uid += group.key + "-";
                group = group.parent;
            }

            return _Util.HashCode(uid + this.label);
        }

        private readonly IDimensionValueGroup groupValue;
        public IDimensionValueGroup _group()
        {
            return this.groupValue;
        }

        public override List<IViewModel> relatedModels()
        {
            IDataSlices group = this._group()._dataSlices;
            IPlotView[] plots = this._getAxisView()._getCoordinateSystemView()._getPlotViews();
            List<IViewModel> viewmodels = new List<IViewModel>();
            
            var callBack = new ITraverseViewCallBack<IPointView, ITraverseContext>((IPointView pointView, ITraverseContext traverseContext) =>
            {
                // Points whose slices are not included in the group's slices are skipped, so only
                // points belonging to this group are collected.
                if (!_DataSlicesUtility._includes(group, pointView._dataSlices))
                {
                    return;
                }
                viewmodels.push(pointView);
            });

            // Every plot view is searched, so matching points from more than one plot all end up
            // in the result.
            for (int i = 0; i < plots.Length; i++)
            {
                plots[i]._traversePointView(callBack, null);
            }

            return viewmodels;
        }
    }
}
