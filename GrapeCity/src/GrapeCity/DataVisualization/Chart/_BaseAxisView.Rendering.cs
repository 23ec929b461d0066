/*
 * Draws an axis, meaning its grid lines, tick marks, labels, unit label and title, and prepares
 * its labels for layout. Overridable factory methods build the title, unit-label and tick views.
 * The tick-label views come from the scale model's major tick value models. Category value views
 * are built lazily and cached until _onCategoryValueViewsChanged clears them. _layout resets label
 * visibility and lays out content before category views. _drawView draws everything inside one
 * styled group. Minor grid lines and minor ticks that fall on a major value are dropped so that
 * each value is drawn once.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView where TDefinition : IAxisDefinition where TOwnerView : ICoordinateSystemView {
        public System.Collections.Generic.List<IGridLineView> _majorGridLineViews() {
            return this.majorGridLineList;
        }

        public System.Collections.Generic.List<IGridLineView> _minorGridLineViews() {
            return this.minorGridLineList;
        }

        protected System.Collections.Generic.List<IAxisTickView> _majorTickViews() {
            return this.majorTickList;
        }

        protected System.Collections.Generic.List<IAxisTickView> _minorTickViews() {
            return this.minorTickList;
        }

        protected virtual IAxisTitleView _createTitleView() {
            return new _BaseAxisTitleView(this);
        }

        protected virtual IAxisUnitLabelView _createUnitLabelView() {
            return new _BaseAxisUnitLabelView(this, this._definition._option.unitLabel);
        }

        protected virtual IAxisTickView _createTickView(double tick, _RotatedLine rotateLine) {
            return new _BaseAxisTickView(this, tick, rotateLine);
        }

        /// <summary>
        /// By default the labels are just the major tick labels; subclasses may override this to
        /// add other kinds of label.
        /// </summary>
        public virtual System.Collections.Generic.List<IAxisLabelView> _labelViews() {
            return ArrayExtension.asArray<IAxisLabelView>(this._majorTickLabelViews());
        }

        public System.Collections.Generic.List<IAxisTickLabelView> _majorTickLabelViews() {
            // The list is derived from the scale model on every call, so it follows the scale's
            // current major ticks.
            return ArrayExtension.asArray<IAxisTickLabelView>(this._scaleModel._majorTickValueModels());
        }

        protected void _onCategoryValueViewsChanged(IAxisScale scale) {
            // Clearing the cache makes the next _categoryValueViews call rebuild the list from the
            // current scale.
            this.___categoryValueViews = null;
        }

        public System.Collections.Generic.List<ICategoryValueView> _categoryValueViews() {
            // The result is cached whatever the scale type, including the empty list for scales
            // that are not ordinal, so it is rebuilt only after the cache is cleared.
            if (this.___categoryValueViews == null) {
                switch (this._scaleModel._scale) {
                    case IOrdinalAxisScale ordinalAxisScale:
                        this.___categoryValueViews = this._createCategoryValueViews((IOrdinalAxisScale)this._scaleModel._scale);
                        break;
                    default:
                        this.___categoryValueViews = new System.Collections.Generic.List<ICategoryValueView>();
                        break;
                }
            }

            return this.___categoryValueViews;
        }

        /// <summary>
        /// The base class creates no category views; subclasses that show categories override this.
        /// </summary>
        protected virtual System.Collections.Generic.List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale) {
            return new System.Collections.Generic.List<ICategoryValueView>();
        }

        protected virtual void _layoutCategoryValueView() {
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context) {
            var labelViews = this._labelViews();
            // Every label is made visible again before layout, so any label hidden by an earlier
            // layout pass starts out shown.
            for (var i = 0; i < labelViews.Count; i++)
            {
                ArrayExtension.get<IAxisLabelView>(labelViews, i)._visible = true;
            }

            this._layoutContent(render, rectangle, context);
            // Category views are laid out only after _layoutContent has run for this rectangle.
            this._layoutCategoryValueView();
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            // A null rectangle means the axis has no laid-out area, so nothing is drawn.
            if (this._rectangle() == null)
            {
                return;
            }

            // The transform is saved here and restored at the end, so the style and text-style
            // settings applied below do not carry over to later drawing.
            render.beginTransform();
            _OptionUtility._applyStyleOption(render, this._style());
            _OptionUtility._applyTextStyleOption(render, this._textStyle());
            var clipRectangle = this._getClipRectangle();
            IRegion region = null;
            // A clip region is built only during the label pass and only when a subclass supplies
            // a rectangle; the base class returns null, so it does not clip.
            if (context._renderLabel && clipRectangle != null)
            {
                region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(clipRectangle.left, clipRectangle.top, clipRectangle.width, clipRectangle.height);
            }

            // Children are drawn in this fixed order: grid lines, ticks, labels, unit label, then
            // title.
            render.drawGroup(this._styleClassName(), region, null, (groupRender) =>
            {
                _renderGridLineViews(groupRender, context);
                _renderTickViews(groupRender, context);
                _renderLabelViews(groupRender, context);
                _renderUnitLabelView(groupRender, context);

                // The title is skipped when the output image type is PDF.
                switch (context._imageType)
                {
                    case RenderImageType.pdf:
                        break;
                    default:
                        _renderTitleView(groupRender, context);
                        break;
                }
            });

            render.restoreTransform();
        }
        protected virtual IRectangle _getClipRectangle() {
            return null;
        }

        protected void _renderGridLineViews(IRender render, IRenderContext context) {
            if (!this._shouldDisplayGridLineViews(context))
            {
                return;
            }

            // Major tick values are collected as they are drawn, so that minor grid lines on the
            // same values can be left out.
            var ticks = new System.Collections.Generic.List<double>();

            ArrayExtension.forEach<IGridLineView>(this._majorGridLineViews(), (gridLineView) => {
                ArrayExtension.push<double>(ticks, gridLineView._tick);
                render.drawGroup("gcdv-gridline-major", null, null, (groupRender) => {
                    gridLineView._render(groupRender, context);
                });
            });
            ArrayExtension.forEach<IGridLineView>(this._minorGridLineViews(), (gridLineView) => {
                // A minor grid line that coincides with a major one is skipped, leaving one line
                // per value.
                if (this.ContainsValue(ticks, gridLineView._tick)) {
                    return;
                }

                render.drawGroup("gcdv-gridline-minor", null, null, (groupRender) => {
                    gridLineView._render(groupRender, context);
                });
            });
        }

        /// <summary>
        /// Values match when they are exactly equal or within an absolute 1e-10. For example, 0.1 +
        /// 0.2 and 0.3 differ by about 5.6e-17, so they count as the same tick. This is a linear
        /// scan over the list.
        /// </summary>
        private bool ContainsValue(System.Collections.Generic.List<double> values, double value) {
            foreach (var item in values)
            {
                if (item == value)
                {
                    return true;
                }

                if (GrapeCity.DataVisualization.TypeScript.Math.abs(item - value) <= 1e-10)
                {
                    return true;
                }
            }

            return false;
        }

        protected virtual void _renderTickViews(IRender render, IRenderContext context) {
            // Ticks are drawn only when the pass is not a label pass; labels and the unit label
            // are drawn in the label pass.
            if (context._renderLabel) {
                return;
            }

            // An axis whose position is None draws no ticks.
            if (this._position() == AxisPosition.None) {
                return;
            }

            var majorTicks1 = new System.Collections.Generic.List<double>();
            // The default branch covers every tick mark except None, so any other mark type draws
            // the major ticks.
            switch (_majorTicks()) {
                default:
                    render.beginTransform();
                    // The default major tick style is applied first, and the user's line-style
                    // option is applied after it, so the option's settings override the defaults.
                    _StyleUtility._applyStyle(render, this._defaultMajorTickStyle());
                    _OptionUtility._applyLineStyleOption(render, this._majorTickStyle());
                    foreach (var majorTickView in this._majorTickViews()) {
                        ArrayExtension.push<double>(majorTicks1, majorTickView.Tick);
                        render.drawGroup("gcdv-tick-major", null, null, (groupRender) => {
                            majorTickView._render(groupRender, context);
                        });
                    }

                    render.restoreTransform();
                    break;
                case TickMark.None:
                    break;
            }

            switch (this._minorTicks()) {
                default:
                    render.beginTransform();
                    _StyleUtility._applyStyle(render, this._defaultMinorTickStyle());
                    _OptionUtility._applyLineStyleOption(render, this._minorTickStyle());
                    foreach (var minorTickView in this._minorTickViews()) {
                        // A minor tick on a major value is skipped only when both marks are the
                        // same type or either one is Cross. For example, a Cross major tick hides
                        // an Inside minor tick at the same value, while differing marks that are
                        // not Cross are both drawn.
                        if (this.ContainsValue(majorTicks1, minorTickView.Tick)
                            && (this._majorTicks() == this._minorTicks()
                                || this._majorTicks() == TickMark.Cross
                                || this._minorTicks() == TickMark.Cross)) {
                            continue;
                        }

                        render.drawGroup("gcdv-tick-minor", null, null, (groupRender) => {
                            minorTickView._render(groupRender, context);
                        });
                    }

                    render.restoreTransform();
                    break;
                case TickMark.None:
                    break;
            }
        }

        protected virtual void _renderLabelViews(IRender render, IRenderContext context) {
            if (!this._shouldDisplayLabelViews(context)) {
                return;
            }

            // Whether labels are drawn at all depends on _shouldDisplayLabelViews for this
            // context; each label view then renders itself.
            ArrayExtension.forEach<IAxisLabelView>(this._labelViews(), (labelView, i) => {
                labelView._render(render, context);
            });
        }

        protected void _renderUnitLabelView(IRender render, IRenderContext context) {
            var unitLabelView = this._unitLabelView();
            // The unit label needs an existing view, a label pass and a label position other than
            // None.
            if (unitLabelView != null && context._renderLabel && this._labels() != AxisPosition.None) {
                unitLabelView._render(render, context);
            }
        }
    }
}
