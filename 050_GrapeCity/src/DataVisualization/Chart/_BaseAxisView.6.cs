/*
 * Reads axis settings from the definition's option object and uses them for label collision tests
 * and the axis title. _checkOverlap tests a rotated label rectangle against labels already
 * collected on the render context and against the axis bounds. How many of these checks run
 * depends on the OverlappingLabels mode. Most accessors return one option field unchanged, but the
 * unit accessors turn a missing unit into NaN. _title returns an explicit title when one is set,
 * or else builds one from the labels of the data fields behind the axis dimensions.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Data;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.Chart.Components.Elements;
    using GrapeCity.DataVisualization.Entity;
    using System;

    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView where TDefinition : IAxisDefinition where TOwnerView : ICoordinateSystemView {
        /// <summary>
        /// Returns true as soon as any check finds a conflict, and each mode adds checks to the
        /// previous one. Every mode tests against _tmpAxisLabels. Any mode other than Auto also
        /// tests the axis bounds and the one-argument _overlap. Only HideAll also tests the
        /// context's label, legend, header and footer collections.
        /// </summary>
        protected bool _checkOverlap(IRenderContext context, _RectangleShape rotatedRectangle, OverlappingLabels overlappingLabels) {
            if (this._overlap(rotatedRectangle, context._tmpAxisLabels)) {
                return true;
            }
            // Under Auto the only conflict that counts is a collision with the axis labels
            // gathered in _tmpAxisLabels.
            if (overlappingLabels == OverlappingLabels.Auto) {
                return false;
            }
            // Outside Auto, a rectangle that _isInside rejects counts as a conflict even when it
            // touches no other label.
            if (!this._isInside(rotatedRectangle)) {
                return true;
            }
            if (this._overlap(rotatedRectangle)) {
                return true;
            }
            // Any mode other than HideAll stops here, so text from the legends, header and footer
            // is never consulted for it.
            if (overlappingLabels != OverlappingLabels.HideAll) {
                return false;
            }
            return this._overlap(rotatedRectangle, context._labels)
                || this._overlap(rotatedRectangle, context._legendsLabels)
                || this._overlap(rotatedRectangle, context._headerLabels)
                || this._overlap(rotatedRectangle, context._footerLabels);
        }
        /// <summary>
        /// An unset unit comes back as NaN rather than null, even though the return type allows
        /// null, so callers must test for NaN and not for null.
        /// </summary>
        protected double? _majorUnit() {
            var option = this._definition._option;
            if (option.majorUnit == null) {
                return double.NaN;
            }
            return option.majorUnit.value;
        }
        protected double? _minorUnit() {
            var option = this._definition._option;
            if (option.minorUnit == null) {
                return double.NaN;
            }
            return option.minorUnit.value;
        }
        protected DateMode? _dateMode() {
            var option = this._definition._option;
            return option.dateMode;
        }
        /// <summary>
        /// This reads the date mode stored on the major unit object, which is separate from the
        /// axis-wide setting that _dateMode returns.
        /// </summary>
        protected DateMode? _majorDateMode() {
            var option = this._definition._option;
            return option.majorUnit.dateMode;
        }
        protected DateMode? _minorDateMode() {
            var option = this._definition._option;
            return option.minorUnit.dateMode;
        }
        protected double _majorTickSize() {
            var option = this._definition._option;
            return option.majorTickSize;
        }
        protected double _minorTickSize() {
            var option = this._definition._option;
            return option.minorTickSize;
        }
        protected virtual TickMark _majorTicks() {
            var option = this._definition._option;
            return option.majorTicks;
        }
        protected TickMark _minorTicks() {
            var option = this._definition._option;
            return option.minorTicks;
        }
        protected ILineStyleOption _majorTickStyle() {
            var option = this._definition._option;
            return option.majorTickStyle;
        }
        protected ILineStyleOption _minorTickStyle() {
            var option = this._definition._option;
            return option.minorTickStyle;
        }
        protected TickMark _groupGrid() {
            var option = this._definition._option;
            return option.groupGrid;
        }
        protected ILineStyleOption _groupGridStyle() {
            var option = this._definition._option;
            return option.groupGridStyle;
        }
        protected bool _majorGrid() {
            var option = this._definition._option;
            return option.majorGrid;
        }
        protected bool _minorGrid() {
            var option = this._definition._option;
            return option.minorGrid;
        }
        protected ITextStyleOption _textStyle() {
            var option = this._definition._option;
            return option.textStyle;
        }
        protected ILabelStyleOption _labelStyle() {
            var option = this._definition._option;
            return option.labelStyle;
        }
        protected ILabelStyleOption _titleStyle() {
            var option = this._definition._option;
            return option.titleStyle;
        }
        protected ILineStyleOption _lineStyle() {
            var option = this._definition._option;
            return option.lineStyle;
        }
        protected IStyleOption _style() {
            var option = this._definition._option;
            return option.style;
        }
        protected virtual bool _axisLine() {
            var option = this._definition._option;
            return option.axisLine;
        }
        public virtual AxisPosition? _labels() {
            var option = this._definition._option;
            return option.labels;
        }
        public virtual AxisPosition _position() {
            var option = this._definition._option;
            return option.position;
        }
        protected virtual double? _origin() {
            var option = this._definition._option;
            return option.origin;
        }
        protected OverlappingLabels _overlappingLabels() {
            var option = this._definition._option;
            return option.overlappingLabels;
        }
        protected IFormatOption _format() {
            var option = this._definition._option;
            return option.format;
        }
        /// <summary>
        /// Orientation comes from the definition itself rather than from its option object, unlike
        /// the other accessors here.
        /// </summary>
        protected Orientation _orientation() {
            var option = this._definition._orientation;
            return option;
        }
        /// <summary>
        /// Builds a derived title only when option.title is null. Any non-null title, even an empty
        /// one, is returned as it is.
        /// </summary>
        public virtual string _title() {
            var option = this._definition._option;
            if (option.title != null) {
                return option.title;
            }
            var dimensions = this._getDimensions();
            var titles = new List<string>();
            foreach (var dimension in dimensions) {
                string title = null;
                // A category dimension contributes only its first field label, while other
                // multi-field dimensions join all their field labels with "-". For example, fields
                // labelled Year and Month give "Year-Month".
                if (dimension is IMultiDataFieldsDimension) {
                    var dataFieldDefinitions = (dimension as IMultiDataFieldsDimension)._getDataFieldDefinitions();
                    var labels = dataFieldDefinitions.map(x => x._label);
                    if (dimension is ICategoryDimension) {
                        title = labels.get(0);
                    } else {
                        title = labels.join("-");
                    }
                } else if (dimension is IDataFieldDimension) {
                    title = (dimension as IDataFieldDimension)._getDataFieldDefinition()._label;
                } else {
                    // Dimensions that are neither multi-field nor single-field add nothing to the
                    // title.
                    continue;
                }
                // Null or empty labels are dropped. The indexOf check keeps one copy of each
                // repeated label, in the order it was first seen.
                if (title != null && title.Length > 0) {
                    if (titles.indexOf(title) < 0) {
                        titles.push(title);
                    }
                }
            }
            // Returns null when no dimension gave a usable label. For example, if the dimensions
            // give "Sales", "Year-Month" and "Sales", the result is "Sales,Year-Month".
            if (titles.Count <= 0) {
                return null;
            }
            return titles.join(",");
        }
    }
}
