/*
 * Wraps an axis definition's option object in small accessor methods, checks whether a rotated
 * label shape must be hidden as overlapping, and builds a fallback axis title. Most accessors read
 * a field of _definition._option directly, and the orientation accessor reads _definition itself.
 * The overlap check compares the shape against label and legend rectangles already gathered in the
 * render context. The title is an explicit option when one is set, otherwise it is assembled from
 * the data-field labels of the dimensions returned by _getDimensions.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    abstract public partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView
        where TDefinition : IAxisDefinition
        where TOwnerView : ICoordinateSystemView
    {
        /// <summary>
        /// Returns true when the shape must be treated as overlapping. Hitting a rectangle in
        /// context._tmpAxisLabels always counts, even under Show. Under any mode other than Show,
        /// leaving the plot area or touching a legend also counts. Under HideAll, overlap with
        /// data, legend, header and footer labels counts as well.
        /// </summary>
        protected bool _checkOverlap(IRenderContext context, _RectangleShape rotatedRectangle, OverlappingLabels overlappingLabels)
        {
            var ret = this.IntersectsAnyRectangle(rotatedRectangle, context._tmpAxisLabels) ||
                (overlappingLabels != OverlappingLabels.Show &&
                    (!this.IsInsidePlotArea(rotatedRectangle) ||
                    this.IntersectsAnyLegend(rotatedRectangle) ||
                    (overlappingLabels == OverlappingLabels.HideAll &&
                        (this.IntersectsAnyRectangle(rotatedRectangle, context._labels) ||
                        this.IntersectsAnyRectangle(rotatedRectangle, context._legendsLabels) ||
                        this.IntersectsAnyRectangle(rotatedRectangle, context._headerLabels) ||
                        this.IntersectsAnyRectangle(rotatedRectangle, context._footerLabels)))));
            return ret;
        }

        protected double? _majorUnit()
        {
            // When no majorUnit object is set the result is NaN, not null, so callers see a
            // missing unit as NaN; a set object passes its own value through.
            return _definition._option.majorUnit != null ? _definition._option.majorUnit.value : double.NaN;
        }

        protected double? _minorUnit()
        {
            return _definition._option.minorUnit != null ? _definition._option.minorUnit.value : double.NaN;
        }

        protected DateMode? _dateMode()
        {
            return _definition._option.dateMode;
        }

        protected DateMode? _majorDateMode()
        {
            // Unlike _majorUnit, majorUnit is read without a null check, so it must be set before
            // this is called.
            return _definition._option.majorUnit.dateMode;
        }

        protected DateMode? _minorDateMode()
        {
            // The same precondition applies to minorUnit here.
            return _definition._option.minorUnit.dateMode;
        }

        protected double _majorTickSize()
        {
            return _definition._option.majorTickSize;
        }

        protected double _minorTickSize()
        {
            return _definition._option.minorTickSize;
        }

        virtual protected TickMark _majorTicks()
        {
            return _definition._option.majorTicks;
        }

        protected TickMark _minorTicks()
        {
            return _definition._option.minorTicks;
        }

        protected ILineStyleOption _majorTickStyle()
        {
            return _definition._option.majorTickStyle;
        }

        protected ILineStyleOption _minorTickStyle()
        {
            return _definition._option.minorTickStyle;
        }

        protected TickMark _groupGrid()
        {
            return _definition._option.groupGrid;
        }

        protected ILineStyleOption _groupGridStyle()
        {
            return _definition._option.groupGridStyle;
        }

        protected bool _majorGrid()
        {
            return _definition._option.majorGrid;
        }

        protected bool _minorGrid()
        {
            return _definition._option.minorGrid;
        }

        protected ITextStyleOption _textStyle()
        {
            return _definition._option.textStyle;
        }

        protected ILabelStyleOption _labelStyle()
        {
            return _definition._option.labelStyle;
        }

        protected ILabelStyleOption _titleStyle()
        {
            return _definition._option.titleStyle;
        }

        protected ILineStyleOption _lineStyle()
        {
            return _definition._option.lineStyle;
        }

        protected IStyleOption _style()
        {
            return _definition._option.style;
        }

        /// <summary>
        /// Derived axis views may override this and the other virtual accessors to return something
        /// other than the stored option value.
        /// </summary>
        virtual protected bool _axisLine()
        {
            return _definition._option.axisLine;
        }

        virtual public AxisPosition? _labels()
        {
            return _definition._option.labels;
        }

        virtual public AxisPosition _position()
        {
            return _definition._option.position;
        }

        virtual protected double? _origin()
        {
            return _definition._option.origin;
        }

        protected OverlappingLabels _overlappingLabels()
        {
            return _definition._option.overlappingLabels;
        }

        protected IFormatOption _format()
        {
            return _definition._option.format;
        }

        protected Orientation _orientation()
        {
            return _definition._orientation;
        }

        virtual public string _title()
        {
            // Any non-null title wins, including an empty string, because only null is tested.
            var axisOption = _definition._option;
            if (axisOption.title != null)
            {
                return axisOption.title;
            }

            var titles = new List<string>();
            // Each dimension adds at most one title candidate, and the order of _getDimensions is
            // the order in the result.
            foreach (var ownerDimension in _getDimensions())
            {
                string title;
                if (ownerDimension is IMultiDataFieldsDimension)
                {
                    var fieldsDimension = ownerDimension as IMultiDataFieldsDimension;
                    var dataFields = fieldsDimension._getDataFieldDefinitions();
                    // A category dimension uses only the first field's label, while other
                    // multi-field dimensions join every label with "-". For fields labelled "Year"
                    // and "Quarter" the candidate is "Year" for a category dimension and
                    // "Year-Quarter" otherwise.
                    var labels = dataFields.map(x => x._label);
                    if (ownerDimension is ICategoryDimension)
                    {
                        title = labels.get(0);
                    }
                    else
                    {
                        title = labels.join("-");
                    }
                }
                else if (ownerDimension is IDataFieldDimension)
                {
                    var fieldDimension = ownerDimension as IDataFieldDimension;
                    title = fieldDimension._getDataFieldDefinition()._label;
                }
                else
                {
                    // Dimensions that are neither multi-field nor single-field add nothing to the
                    // title.
                    continue;
                }

                // Null or empty labels are dropped, so they never produce stray separators in the
                // joined result.
                if (title == null || title.Length <= 0)
                {
                    continue;
                }

                // A repeated label is skipped, and its first position is kept.
                if (titles.indexOf(title) >= 0)
                {
                    continue;
                }

                titles.push(title);
            }

            if (titles.Count > 0)
            {
                // For example, candidates "Sales", "Sales" and "Profit" give "Sales,Profit".
                return titles.join(",");
            }

            // Null means no explicit title and no usable field label were found.
            return null;
        }
    }
}
