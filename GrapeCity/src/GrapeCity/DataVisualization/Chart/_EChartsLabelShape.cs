/*
 * Builds, measures and draws a data label shape for radial bar points: a bordered text box,
 * optionally placed over a scaled image. It also defines a smart data label definition and an
 * overlay view that create these label views, lay them out and render them. The factory `_from`
 * reads the label center, scale and image from the label option. `_refresh` measures the text and
 * sets `_size`, and `_setRectangle` supplies the position. `_drawContent` then draws the image at
 * that position and offsets the box relative to it. The overlay view creates views only for bar
 * radial cartesian points, lays them out only for bar cartesian plots, and renders only labels not
 * flagged as overlapping.
 */
using GrapeCity.DataVisualization.Options;
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;
using static System.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartsLabelShape : _LabelShape
    {
        /// <summary>
        /// Label view whose radial bar point supplies the image provider, text and style options,
        /// and the point color used for the border.
        /// </summary>
        private readonly _EChartsDataLabelView _dataLabel;
        /// <summary>
        /// Fractions (x, y) of the scaled image size at which the text box's center is placed; the
        /// default 0.5, 0.5 centers the box on the image.
        /// </summary>
        private readonly List<double> _shapeLocation;
        /// <summary>
        /// Multipliers applied to the image's width and height; the default 1, 1 keeps the image's
        /// own size.
        /// </summary>
        private readonly List<double> _shapeScale;
        private readonly IImageInfo _contentImage;
        /// <summary>
        /// Position read by `_drawContent`; it is a zero-sized rectangle at the origin until
        /// `_setRectangle` replaces it.
        /// </summary>
        private IRectangle _shapeRectangle;

        /// <summary>
        /// Only the first two elements of `labelCenter` and `shapeScale` are copied, and absent
        /// options keep the defaults below. The image is looked up only when `content` is set;
        /// otherwise it stays null.
        /// </summary>
        public static _EChartsLabelShape _from(_EChartsDataLabelView dataLabel, string text, GrapeCity.DataVisualization.Options.IBelrovanRadialPlotLabelShapeOption shapeOption)
        {
            var shapeLocation = new List<double> { 0.5, 0.5 };
            var shapeScale = new List<double> { 1, 1 };
            IImageInfo image = null;

            var imageProvider = dataLabel._radialBarPointView()._getPlotView()._getDefinition()._imageProvider;

            if (shapeOption.labelCenter != null)
            {
                ArrayExtension.set(shapeLocation, 0, ArrayExtension.get(shapeOption.labelCenter, 0));
                ArrayExtension.set(shapeLocation, 1, ArrayExtension.get(shapeOption.labelCenter, 1));
            }
            if (shapeOption.content != null)
            {
                image = imageProvider.getImageInfo(shapeOption.content);
            }
            if (shapeOption.shapeScale != null)
            {
                ArrayExtension.set(shapeScale, 0, ArrayExtension.get(shapeOption.shapeScale, 0));
                ArrayExtension.set(shapeScale, 1, ArrayExtension.get(shapeOption.shapeScale, 1));
            }

            return new _EChartsLabelShape(dataLabel, text, shapeLocation, shapeScale, image);
        }

        public _EChartsLabelShape(_EChartsDataLabelView dataLabel, string text, List<double> shapeLocation, List<double> shapeScale, IImageInfo image) : base(text)
        {
            _dataLabel = dataLabel;
            _shapeLocation = shapeLocation;
            _shapeScale = shapeScale;
            _contentImage = image;
            _shapeRectangle = new Rect(0, 0, 0, 0);
        }

        /// <summary>
        /// With an image, returns the scaled image size regardless of the text; otherwise returns
        /// the measured box size. Example: a 40x20 image with scale 2, 1 gives 80x20.
        /// </summary>
        public ISize _getShapeSize()
        {
            var contentSize = _getContentSize();
            if (contentSize == null)
            {
                return _size;
            }
            return contentSize;
        }

        private ISize _getContentSize()
        {
            if (_contentImage == null)
            {
                return null;
            }
            // A null image width or height counts as 0, giving a zero-sized content area.
            var width = _NativeExtension._toNonNullNumber(_contentImage.width, 0) * ArrayExtension.get(_shapeScale, 0);
            var height = _NativeExtension._toNonNullNumber(_contentImage.height, 0) * ArrayExtension.get(_shapeScale, 1);
            return new Size(width, height);
        }

        /// <summary>
        /// Computes the top-left of the text box relative to the rectangle so that the box's center
        /// falls at `_shapeLocation` within the content. Example: content 80x20, location 0.5, 0.5,
        /// box 30x10 gives offsets 40-15=25 and 10-5=5. Without an image the offset is 0, 0, so the
        /// box starts at the rectangle corner.
        /// </summary>
        private List<double> _getContentOffset()
        {
            var contentSize = _getContentSize();
            if (contentSize == null)
            {
                return new List<double> { 0, 0 };
            }
            var offsetLeft = contentSize.width * ArrayExtension.get(_shapeLocation, 0) - _size.width / 2;
            var offsetTop = contentSize.height * ArrayExtension.get(_shapeLocation, 1) - _size.height / 2;
            return new List<double> { offsetLeft, offsetTop };
        }

        public IRectangle _getRectangle()
        {
            return _shapeRectangle;
        }

        public void _setRectangle(IRectangle rectangle)
        {
            _shapeRectangle = rectangle;
        }

        /// <summary>
        /// Builds the style in layers: text styles from the config, plot area, plot and the point's
        /// text option, in that order. Fill starts as no color before the background colors are
        /// applied. Stroke starts as the default border in the point color before the line style
        /// options are applied.
        /// </summary>
        protected IStyle _getStyle()
        {
            var style = _StyleUtility._buildStyle();

            IBarRadialCartesianPointView point = _dataLabel._radialBarPointView();

            _OptionUtility._applyTextStyleOption(
                style,
                point._getPlotView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(
                style,
                point._getPlotView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(
                style,
                point._getPlotView()._getDefinition()._plotConfigOption.textStyle);

            _OptionUtility._applyTextStyleOption(style, (point._getTextOption()).textStyle);

            // Resetting the fill first means the label has no background unless one of the
            // background color options supplies one.
            _StyleUtility._applyFill(style, _CssColor.NoneColor());
            _OptionUtility._applyFillOption(
                style,
                point._getPlotView()._getDefinition()._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(
                style,
                point._getPlotView()._getDefinition()._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(
                style,
                point._getTextOption().style.backgroundColor);

            _StyleUtility._applyStyle(style, _ViewUtility._defaultBorderStyle());
            _StyleUtility._applyStroke(style, point._getPointColor());

            _OptionUtility._applyLineStyleFromStyleOption(style, point._getPlotView()._getDefinition()._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, point._getPlotView()._getDefinition()._plotAreaOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, point.text.style);

            return style;
        }

        /// <summary>
        /// Measures the text with no width limit (`Double.MaxValue`), then pads the box by the
        /// stroke width on every side. Example: text 50x12 with stroke 1 gives a box of 52x14.
        /// Empty text zeroes both sizes and returns before `_isDirty` is cleared.
        /// </summary>
        public override void _refresh(IRender render)
        {
            if (_text.Length <= 0)
            {
                _textSize = new Size(0, 0);
                _size = new Size(0, 0);
                return;
            }

            // The style is applied between begin and restore transform, so the state set for
            // measuring does not leak into later rendering.
            render.beginTransform();

            var style = _getStyle();
            _StyleUtility._applyAllStyle(render, style);
            var result = _measureMultiLineString(render, _text, Double.MaxValue, TextOverflow.Clip);
            Double strokeWidth = (Double)style.strokeWidth;
            _textSize = result.size.clone();
            _size = result.size.clone();
            _size.width += strokeWidth * 2;
            _size.height += strokeWidth * 2;

            render.restoreTransform();

            _isDirty = false;
        }

        /// <summary>
        /// Empty text draws nothing; the content is drawn inside a group through the `_drawContent`
        /// callback.
        /// </summary>
        public override void Draw(IRender render)
        {
            if (_text == "") return;

            render.drawGroup(null, null, null, _drawContent);
        }

        /// <summary>
        /// Draws in order: the image, the border box, then the text, so the text ends up on top.
        /// </summary>
        private void _drawContent(IRender render)
        {
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, _getStyle());
            var rectangle = _getRectangle();

            var contentOffset = _getContentOffset();
            // A null stroke width on the render counts as 0.
            var strokeWidth = _NativeExtension._toNonNullNumber(render.strokeWidth, 0);
            if (_contentImage != null)
            {
                var contentWidth = _NativeExtension._toNonNullNumber(_contentImage.width, 0) * ArrayExtension.get(_shapeScale, 0);
                var contentHeight = _NativeExtension._toNonNullNumber(_contentImage.height, 0) * ArrayExtension.get(_shapeScale, 1);
                // The image is anchored at the rectangle's top-left, not at the content offset.
                render.drawImage(
                    _contentImage,
                    rectangle.left, rectangle.top,
                    contentWidth, contentHeight,
                    null, null);
            }
            // The half-stroke inset and the size reduced by one stroke width keep the stroked
            // outline inside `_size`.
            render.drawRect(
                rectangle.left + ArrayExtension.get(contentOffset, 0) + strokeWidth / 2,
                rectangle.top + ArrayExtension.get(contentOffset, 1) + strokeWidth / 2,
                _size.width - strokeWidth,
                _size.height - strokeWidth, null,
                null);
            // The full-stroke inset matches the padding added in `_refresh`, so the text sits
            // exactly inside the border.
            render.drawMultiLineString(_text, new Rect(
                    rectangle.left + ArrayExtension.get(contentOffset, 0) + strokeWidth,
                    rectangle.top + ArrayExtension.get(contentOffset, 1) + strokeWidth,
                    _textSize.width, _textSize.height),
                TextOverflow.Clip, HAlign.Left, null, null, null);
            render.restoreTransform();
        }
    }

    /// <summary>
    /// Smart label definition drawn in front of the plot. It yields no per-point views itself; the
    /// overlay view it builds creates them.
    /// </summary>
    public class _EChartsSmartDataLabelDefinition : _BaseDataLabelDefinition<IBelrovanRadialPlotSmartDataLabelOption>, IDataLabelDefinition, IOverlayDefinition, IQueryInterface
    {
        public _EChartsSmartDataLabelDefinition(IPlotDefinition plotDefinition, IBelrovanRadialPlotSmartDataLabelOption echartsSmartDataLabelOption) : base(plotDefinition, echartsSmartDataLabelOption, OverlayDisplay.Front)
        {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker
        {
            get
            {
                // Overrides the base clone maker with the ECharts-specific default.
                return (ICloneMaker<IDataLabelOption>)_EChartsDataLabelOptionCloneMarker._defaultCloneMarker;
            }
        }

        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            // Returning null means points that are not radial bar points get no label view from
            // the overlay view's fallback.
            return null;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            return new _EChartsSmartDataLabelOverlayView(plotView, this);
        }
    }

    /// <summary>
    /// Generic base for data label definitions; subclasses supply per-point label views and may
    /// replace the clone maker.
    /// </summary>
    public abstract class _BaseDataLabelDefinition<TOption> : _BaseOverlayDefinition<TOption>, IDataLabelDefinition, IOverlayDefinition, IQueryInterface where TOption : IDataLabelOption
    {
        public abstract IDataLabelView _getDataLabelView(IPointView pointView);

        public _BaseDataLabelDefinition(IPlotDefinition plotDefinition, TOption option, OverlayDisplay display) : base(plotDefinition, option, display)
        {
        }

        public IDataLabelOption _getDataLabelOption()
        {
            // The stored option is returned through its `IDataLabelOption` view, which the
            // `TOption` constraint guarantees.
            return (IDataLabelOption)_option;
        }

        public virtual ICloneMaker<IDataLabelOption> dataLabelCloneMarker
        {
            get
            {
                return (ICloneMaker<IDataLabelOption>)_DataLabelOptionCloneMaker._dataLabelOptionCloneMaker;
            }
        }
    }

    public class _EChartsSmartDataLabelOverlayView : _BaseDataLabelOverlayView<IPlotView, IDataLabelDefinition>
    {
        public _EChartsSmartDataLabelOverlayView(IPlotView plotView, IDataLabelDefinition definition) : base(plotView, definition)
        {
        }

        /// <summary>
        /// A label view is created only for points that are `IBarRadialCartesianPointView` with
        /// non-null label content. The option comes from the point's `text` through an `as` cast,
        /// so it is null when that text is not a smart label option.
        /// </summary>
        protected override IDataLabelView _createDataLabelView(IPointView point)
        {
            IDataLabelContent content = point._dataLabel();
            if (point is IBarRadialCartesianPointView && content != null)
            {
                IBarRadialCartesianPointView barRadialCartesianPointView = point as IBarRadialCartesianPointView;
                IBelrovanRadialPlotSmartDataLabelOption option = barRadialCartesianPointView.text as IBelrovanRadialPlotSmartDataLabelOption;
                return new _EChartsDataLabelView(barRadialCartesianPointView, content, option);
            }
            return _definition._getDataLabelView(point);
        }

        /// <summary>
        /// Only bar cartesian plot views get a layout policy; any other owner gets null, and
        /// `_layoutContent` then leaves the labels unpositioned.
        /// </summary>
        private IPlotDataLabelViewListLayoutPolicy _getLayoutPolicy()
        {
            if (_ownerView is ICartesianPlotView)
            {
                if (_ownerView is IBarCartesianPlotView)
                {
                    IBarCartesianPlotView barCartesianPlotView = _ownerView as IBarCartesianPlotView;
                    IBelrovanRadialPlotSmartDataLabelOption option = _ownerView._dataPointDataLabelOption() as IBelrovanRadialPlotSmartDataLabelOption;
                    return new _EChartsSmartDataLabelViewLayout(barCartesianPlotView, option);
                }
                else return null;
            }
            return null;
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            IPlotDataLabelViewListLayoutPolicy layoutPolicy = _getLayoutPolicy();
            if (layoutPolicy != null)
            {
                layoutPolicy._layoutDataLabelViewList(render, _labelViews(), context);
            }
        }

        /// <summary>
        /// Nothing is drawn unless the context asks for labels, and labels flagged as overlapping
        /// by the layout are left out.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (context._renderLabel)
            {
                IDataLabelsRender dataLabelsRender = _ownerView._getDataLabelsRender();
                var views = ArrayExtension.filter(_labelViews(), labelView => !labelView._getOverlap());
                dataLabelsRender._render(render, views, context);
            }
        }
    }
}
