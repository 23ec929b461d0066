/*
 * Serves as the base view for annotation overlays, whose item views come from the abstract
 * _getAnnotationOverlayItemViews. _initializeStyle may tint a shader from the palette.
 * _annotationStyle then builds and caches one style from the default stroke style, the shader's
 * base color and the option's style. Layout and drawing pass the render to each item in list order
 * inside a begin/restore transform pair. Legend items are produced only when the option has a
 * label.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <exclude/>
    public abstract class _BaseAnnotationOverlayView<TPlotView, TDefinition, TItemView> : _BaseOverlayView<TPlotView, TDefinition>, IAnnotationOverlayView where TPlotView : IPlotView where TDefinition : IAnnotationOverlayDefinition where TItemView : IAnnotationOverlayItemView
    {
        /// <summary>
        /// Filled on the first _annotationStyle call and never reset, so later changes to the
        /// shader color or option style are not picked up.
        /// </summary>
        private IStyle _cachedStyle;
        private readonly _OverlayShader _shader = null;

        public abstract List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews();

        public _BaseAnnotationOverlayView(TPlotView plotView, TDefinition definition) : base(plotView, definition)
        {
            // The shader is built with this view, so every instance has one before
            // _initializeStyle runs.
            _shader = new _OverlayShader(this);
        }
        #region

        public string _type()
        {
            var definition = (TDefinition)_definition;
            return definition._getAnnotationOverlayOption().type;
        }

        protected bool _shouldApplyColorFromPalette()
        {
            var _builder = new _AnnotationOverlayItemViewColorBuilder(this);
            return _builder._shouldApplyColorFromPalette();
        }

        #endregion

        /// <summary>
        /// If a palette color is applied, it must happen before the first _annotationStyle call,
        /// because that result is cached.
        /// </summary>
        override public void _initializeStyle()
        {
            if (_shouldApplyColorFromPalette())
            {
                _shader._applyPaletteColor();
            }
        }

        protected override IStyle _createDefaultStyle()
        {
            return _StyleUtility._buildStrokeStyle(null, null, 1);
        }

        /// <summary>
        /// Item views are fetched again on every call. The begin/restore pair keeps transforms made
        /// by items from affecting what is drawn after the overlay.
        /// </summary>
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            render.beginTransform();
            foreach (var item in _getAnnotationOverlayItemViews())
            {
                item._layout(render, context);
            }
            render.restoreTransform();
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();

            foreach (var item in _getAnnotationOverlayItemViews())
            {
                item._render(render, context);
            }

            render.restoreTransform();
        }

        /// <summary>
        /// The shader base color is set as both fill and stroke on a clone of the default style.
        /// The overlay option style is applied last, on top of that colored clone. The clone keeps
        /// the default style itself unchanged.
        /// </summary>
        public IStyle _annotationStyle()
        {
            if (_cachedStyle == null)
            {
                var style = _StyleCloneMaker._styleCloneMaker._cloneOf(_getDefaultStyle());

                _StyleUtility._applyFill(style, _shader._baseColor);
                _StyleUtility._applyStroke(style, _shader._baseColor);
                _OptionUtility._applyOverlayStyleOption(style, _definition._getAnnotationOverlayOption().style);

                _cachedStyle = style;
            }
            return _cachedStyle;
        }

        /// <summary>
        /// With no label in the option, no generator is built and null is returned.
        /// </summary>
        private IAnnotationLegendItemsGenerater _getLegendItemGenerator()
        {
            var definition = _definition;
            if (definition._getAnnotationOverlayOption().label != null)
            {
                var _builder = new _AnnotationOverlayLegendItemGeneratorBuilder();
                return _builder._bulid(this);
            }
            
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty list when there is no label, so callers must check for
        /// null.
        /// </summary>
        public List<_ItemizedLegendItemDataModel> _generateLegendItems(_ItemizedLegendDataModel legend)
        {
            var _generator = _getLegendItemGenerator();
            if (_generator != null)
            {
                return _generator._generate(legend);
            }

            return null;
        }

        public IAnnotationOverlayDefinition _getAnnotationOverlayDefinition()
        {
            return (IAnnotationOverlayDefinition)_definition;
        }
    }
}
