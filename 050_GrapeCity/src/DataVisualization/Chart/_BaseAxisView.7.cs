/*
 * Works out the label angles an axis view uses for category labels, drawing on the axis option's
 * labelAngle list and the multi-field category dimension returned by _getDimensions. It also holds
 * the CSS class and default line styles for the axis, and passes category-value change
 * notifications on to _onCategoryValueViewsChanged. Both angle helpers stop at the first category
 * dimension that has data field definitions; any later dimensions are ignored.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView
        where TDefinition : IAxisDefinition
        where TOwnerView : ICoordinateSystemView
    {
        /// <summary>
        /// Picks the angle for the deepest label level. With n fields it tries labelAngle[n-1] and
        /// falls back to the last entry in the list. For example, 3 fields and angles [0, 45] give
        /// index 2, which is not below the count of 2, so the result is 45.
        /// </summary>
        private double? _getEdgeLabelDefaultAngle()
        {
            var labelAngles = _definition._option.labelAngle;
            var count = labelAngles.Count;
            foreach (var dim in _getDimensions())
            {
                if (!(dim is ICategoryDimension)) continue;
                IDataFieldDefinition[] definitions = null;
                var multiFieldDim = dim as IMultiDataFieldsDimension;
                if (multiFieldDim != null) definitions = multiFieldDim._getDataFieldDefinitions();
                if (definitions == null) continue;
                if (definitions.Length <= 0) continue;

                var index = definitions.Length - 1;
                if (index < count)
                {
                    return labelAngles.get(index);
                }

                // count never changes, so this skip happens only when labelAngle is empty, and the
                // method then ends by returning null.
                if (count <= 0) continue;
                return labelAngles.get(count - 1);
            }

            // Reached when no category dimension has data field definitions.
            if (count <= 0)
                return null;
            return labelAngles.get(0);
        }

        /// <summary>
        /// Returns one angle per grouping level, in order from the outermost level to the
        /// innermost.
        /// </summary>
        protected List<double?> _groupLabelAngles()
        {
            foreach (var dim in _getDimensions())
            {
                if (!(dim is ICategoryDimension)) continue;
                IDataFieldDefinition[] definitions = null;
                var multiFieldDim = dim as IMultiDataFieldsDimension;
                if (multiFieldDim != null) definitions = multiFieldDim._getDataFieldDefinitions();
                if (definitions == null) continue;
                if (definitions.Length <= 0) continue;

                var depth = definitions.Length;
                var groupLabelAngles = _definition._option.labelAngle.slice(0, depth);

                // Missing levels repeat the last given angle, so angles [30] with depth 3 become
                // [30, 30, 30]. An empty labelAngle gives an empty list.
                if (groupLabelAngles.Count > 0)
                {
                    while (groupLabelAngles.Count < depth)
                    {
                        groupLabelAngles.push(groupLabelAngles.get(groupLabelAngles.Count - 1));
                    }
                }
                return groupLabelAngles;
            }

            // An empty list is also the result when no dimension qualifies.
            return new List<double?>();
        }

        public bool? _getIsForwardDirection()
        {
            return o;
        }
        public void _setIsForwardDirection(bool? value)
        {
            o = value;
        }

        public bool _isMirror()
        {
            return o != null;
        }

        protected string _styleClassName()
        {
            // Axis types other than X and Y get no class and return null.
            switch (_definition._option.type)
            {
                case AxisType.X:
                    return "gcdv-axis-x";
                case AxisType.Y:
                    return "gcdv-axis-y";
                default:
                    return null;
            }
        }

        /// <summary>
        /// All six default styles delegate to the same shared line style helper.
        /// </summary>
        protected IStyle _defaultLineStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected IStyle _defaultMajorTickStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected IStyle _defaultMinorTickStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected IStyle _defaultMajorGridStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected IStyle _defaultMinorGridStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected IStyle _defaultGroupGridStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        public IAxisDefinition _getDefinition()
        {
            return _definition;
        }

        /// <summary>
        /// The cast always succeeds, because TOwnerView is constrained to ICoordinateSystemView.
        /// </summary>
        public ICoordinateSystemView _getCoordinateSystemView()
        {
            return (ICoordinateSystemView)_ownerView;
        }

        private void _handleCategoryValueViewsChanged(IAxisScale axis)
        {
            _onCategoryValueViewsChanged(axis);
        }
    }
}
