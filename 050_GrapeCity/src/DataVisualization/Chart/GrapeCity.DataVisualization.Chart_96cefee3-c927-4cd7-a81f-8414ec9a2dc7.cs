/*
 * Builds and draws smart data labels for radial bar points. The smart-label definition creates an
 * overlay view. That view makes one label view per radial bar point, lays the labels out only when
 * the owner plot is a bar cartesian plot, and hands the labels not flagged as overlapping to the
 * plot's label renderer. _EChartsLabelShape is a text box with an optional scaled image behind it.
 * Its _refresh must run before _draw, because drawing reads the _size and _textSize that refresh
 * measures; the placement rectangle comes from _setRectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// A label shape whose text box can sit on an image, with the text centre placed at a
    /// fractional point of the scaled image.
    /// </summary>
    public class _EChartsLabelShape : _LabelShape
    {
        private readonly _EChartsDataLabelView _labelView;
        /// <summary>
        /// Fractions of the scaled image width and height at which the text box centre is placed;
        /// 0.5, 0.5 is the image centre.
        /// </summary>
        private readonly List<double> _shapeLocation;
        /// <summary>
        /// Width and height multipliers applied to the image's own size.
        /// </summary>
        private readonly List<double> _shapeScale;
        private readonly IImageInfo _shapeImage;
        /// <summary>
        /// Top-left of this rectangle anchors both the image and the text box; it stays at 0, 0
        /// with zero size until _setRectangle is called.
        /// </summary>
        private IRectangle _shapeRectangle;
        
        /// <summary>
        /// Starts from defaults of centre 0.5, 0.5 and scale 1, 1, then overwrites them with the
        /// option's values when present. The image is looked up through the image provider of the
        /// point's plot definition, and only when the option has content.
        /// </summary>
        public static _EChartsLabelShape _from(_EChartsDataLabelView dataLabel, string text, GrapeCity.DataVisualization.Options.IBelrovanRadialPlotLabelShapeOption shapeOption)
        {
            List<double> location = new List<double>{0.5, 0.5};
            List<double> scale = new List<double>{1, 1};
            IImageInfo image = (IImageInfo)null;
            IImageProvider imageProvider = dataLabel._radialBarPointView()._getPlotView()._getDefinition()._imageProvider;
            if (shapeOption.content != null)
            {
                image = imageProvider.getImageInfo(shapeOption.content);
            }
            if (shapeOption.labelCenter != null)
            {
                // Only entries 0 and 1 are copied, which matches the two-entry default list; any
                // further option entries are ignored.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.@set(location, 0, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(shapeOption.labelCenter, 0));
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.@set(location, 1, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(shapeOption.labelCenter, 1));
            }
            if (shapeOption.shapeScale != null)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.@set(scale, 0, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(shapeOption.shapeScale, 0));
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.@set(scale, 1, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(shapeOption.shapeScale, 1));
            }
            return new _EChartsLabelShape(dataLabel, text, location, scale, image);
        }
        
        public _EChartsLabelShape(_EChartsDataLabelView dataLabel, string text, List<double> shapeLocation, List<double> shapeScale, IImageInfo image) : base(text)
        {
            this._labelView = dataLabel;
            this._shapeLocation = shapeLocation;
            this._shapeScale = shapeScale;
            this._shapeImage = image;
            this._shapeRectangle = new Rect(0, 0, 0, 0);
        }
        
        /// <summary>
        /// When an image exists, its scaled size replaces the measured text box size even if the
        /// text box is larger. For example, a 40x20 image with scale 2, 1 gives 80x20.
        /// </summary>
        public ISize _getShapeSize()
        {
            ISize imageSize = this._getScaledImageSize();
            if (imageSize != null)
            {
                return imageSize;
            }
            return _size;
        }
        
        private ISize _getScaledImageSize()
        {
            if (this._shapeImage == null)
            {
                return null;
            }
            // A null image width or height counts as 0, so the scaled size collapses to zero in
            // that direction.
            double width = _NativeExtension._toNonNullNumber(this._shapeImage.width, 0) * GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(this._shapeScale, 0);
            double height = _NativeExtension._toNonNullNumber(this._shapeImage.height, 0) * GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(this._shapeScale, 1);
            return new Size(width, height);
        }
        
        private List<double> _getTextOffset()
        {
            ISize imageSize = this._getScaledImageSize();
            if (imageSize == null)
            {
                return new List<double>{0, 0};
            }
            // Offset of the text box's top-left from the rectangle's top-left. For example, a
            // scaled image of 80x20, location 0.5, 0.5 and a box of 30x10 give 80*0.5-15 = 25 and
            // 20*0.5-5 = 5, which centres the box on the image.
            double offsetX = imageSize.width * GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(this._shapeLocation, 0) - this._size.width / 2;
            double offsetY = imageSize.height * GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(this._shapeLocation, 1) - this._size.height / 2;
            return new List<double>{offsetX, offsetY};
        }
        
        public IRectangle _getRectangle()
        {
            return this._shapeRectangle;
        }
        
        public void _setRectangle(IRectangle rectangle)
        {
            this._shapeRectangle = rectangle;
        }
        
        /// <summary>
        /// Builds the style in layers: text style from chart config, plot area, plot config and
        /// then the point's text option, applied in that order. Fill starts as none, so a
        /// background shows only if one of those options supplies it. The stroke starts from the
        /// default border, then takes the point colour, then any line style options.
        /// </summary>
        protected IStyle _getStyle()
        {
            IStyle dy = _StyleUtility._buildStyle();
            IBarRadialCartesianPointView by = this._labelView._radialBarPointView();
            _OptionUtility._applyTextStyleOption(dy, by._getPlotView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(dy, by._getPlotView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(dy, by._getPlotView()._getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(dy, by._getTextOption().textStyle);
            _StyleUtility._applyFill(dy, _CssColor._none());
            _OptionUtility._applyFillOption(dy, by._getPlotView()._getDefinition()._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(dy, by._getPlotView()._getDefinition()._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(dy, by._getTextOption().style.backgroundColor);
            _StyleUtility._applyStyle(dy, _ViewUtility._defaultBorderStyle());
            _StyleUtility._applyStroke(dy, by._getPointColor());
            _OptionUtility._applyLineStyleFromStyleOption(dy, by._getPlotView()._getDefinition()._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(dy, by._getPlotView()._getDefinition()._plotAreaOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(dy, by.text.style);
            return dy;
        }
        
        /// <summary>
        /// With empty text both sizes become 0x0 and nothing is measured. Otherwise the text is
        /// measured under the full style inside a transform that is restored afterwards, so style
        /// changes do not leak into later drawing.
        /// </summary>
        public override void _refresh(IRender render)
        {
            if (!(this._text.Length > 0))
            {
                this._textSize = new Size(0, 0);
                this._size = new Size(0, 0);
                return;
            }
            render.beginTransform();
            IStyle by = this._getStyle();
            _StyleUtility._applyAllStyle(render, by);
            // The maximum width is double.MaxValue, so width does not limit the measurement and
            // the result is the text's natural size.
            IMultiLineStringMetricsResult cd = this._measureMultiLineString(render, this._text, double.MaxValue, GrapeCity.DataVisualization.Options.TextOverflow.Clip);
            double ch = (double)by.strokeWidth.Value;
            this._textSize = cd.size.clone();
            this._size = cd.size.clone();
            // The box grows by the stroke width on every side. For example, text of 30x10 with
            // stroke 2 gives a size of 34x14.
            this._size.width += ch * 2;
            this._size.height += ch * 2;
            render.restoreTransform();
            this._isDirty = false;
        }
        
        public override void _draw(IRender render)
        {
            if (this._text == "")
            {
                return;
            }
            // Content is drawn inside its own group through the _drawContent callback.
            render.drawGroup((string)null, (object)null, (object)null, new CallbackGroupContentDraw(this._drawContent));
        }
        
        private void _drawContent(IRender render)
        {
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this._getStyle());
            IRectangle rectangle = this._getRectangle();
            List<double> offset = this._getTextOffset();
            // Read after the style is applied, so this is the label's own stroke width; a null
            // value counts as 0.
            double strokeWidth = _NativeExtension._toNonNullNumber(render.strokeWidth, 0);
            if (this._shapeImage != null)
            {
                // Same scaled size as _getScaledImageSize; the image is drawn at the rectangle's
                // top-left, not at the text offset.
                double imageWidth = _NativeExtension._toNonNullNumber(this._shapeImage.width, 0) * GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(this._shapeScale, 0);
                double imageHeight = _NativeExtension._toNonNullNumber(this._shapeImage.height, 0) * GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(this._shapeScale, 1);
                render.drawImage(this._shapeImage, rectangle.left, rectangle.top, imageWidth, imageHeight, (object)null, (string)null);
            }
            // The border rectangle is inset by half the stroke so a centred stroke stays within
            // _size. For example, size 34x14 with stroke 2 draws at offset+1 with 32x12.
            render.drawRect(rectangle.left + GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(offset, 0) + strokeWidth / 2, rectangle.top + GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(offset, 1) + strokeWidth / 2, this._size.width - strokeWidth, this._size.height - strokeWidth);
            // Text starts a full stroke width in from the offset, inside the border, and uses the
            // unpadded measured text size.
            render.drawMultiLineString(this._text, new Rect(rectangle.left + GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(offset, 0) + strokeWidth, rectangle.top + GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(offset, 1) + strokeWidth, this._textSize.width, this._textSize.height), GrapeCity.DataVisualization.Options.TextOverflow.Clip, GrapeCity.DataVisualization.Options.HAlign.Left);
            render.restoreTransform();
        }
    }
    
    /// <summary>
    /// Smart data label definition for radial plots, shown in front of the plot, using the smart
    /// label option type.
    /// </summary>
    public class _EChartsSmartDataLabelDefinition : _BaseDataLabelDefinition<GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption>, IDataLabelDefinition, IOverlayDefinition, IQueryInterface
    {
        public _EChartsSmartDataLabelDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption echartsSmartDataLabelOption) : base(plotDefinition, echartsSmartDataLabelOption, GrapeCity.DataVisualization.Options.OverlayDisplay.Front)
        {
        }
        
        /// <summary>
        /// Replaces the base class's default clone maker with the ECharts data label one.
        /// </summary>
        public override ICloneMaker<GrapeCity.DataVisualization.Options.IDataLabelOption> dataLabelCloneMarker
        {
            get
            {
                return _EChartsDataLabelOptionCloneMarker._defaultCloneMarker;
            }
        }
        
        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            // Returns no view, so points that the overlay does not handle itself get no label from
            // this definition.
            return (IDataLabelView)null;
        }
        
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            return new _EChartsSmartDataLabelOverlayView(plotView, this);
        }
    }
    
    /// <summary>
    /// Shared base for data label definitions; it keeps the option as TOption and exposes it as the
    /// general data label option.
    /// </summary>
    public abstract class _BaseDataLabelDefinition<TOption> : _BaseOverlayDefinition<TOption>, IDataLabelDefinition, IOverlayDefinition, IQueryInterface
        where TOption : GrapeCity.DataVisualization.Options.IDataLabelOption
    {
        public abstract IDataLabelView _getDataLabelView(IPointView pointView);
        
        public _BaseDataLabelDefinition(IPlotDefinition plotDefinition, TOption option, GrapeCity.DataVisualization.Options.OverlayDisplay display) : base(plotDefinition, option, display)
        {
        }
        
        public GrapeCity.DataVisualization.Options.IDataLabelOption _getDataLabelOption()
        {
            // Always succeeds because TOption is constrained to IDataLabelOption.
            return (GrapeCity.DataVisualization.Options.IDataLabelOption)this._option;
        }
        
        public virtual ICloneMaker<GrapeCity.DataVisualization.Options.IDataLabelOption> dataLabelCloneMarker
        {
            get
            {
                return _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker;
            }
        }
    }
    
    /// <summary>
    /// Overlay that creates, lays out and renders the smart labels for a plot's points.
    /// </summary>
    public class _EChartsSmartDataLabelOverlayView : _BaseDataLabelOverlayView<IPlotView, IDataLabelDefinition>
    {
        public _EChartsSmartDataLabelOverlayView(IPlotView plotView, IDataLabelDefinition definition) : base(plotView, definition)
        {
        }
        
        /// <summary>
        /// A radial bar point with label content gets an ECharts label view. The point's text is
        /// passed as the smart option only if it is of that type; otherwise null is passed. Every
        /// other point falls back to the definition.
        /// </summary>
        protected override IDataLabelView _createDataLabelView(IPointView point)
        {
            IDataLabelContent content = point._dataLabel();
            if (point is IBarRadialCartesianPointView && content != null)
            {
                IBarRadialCartesianPointView pointView = point as IBarRadialCartesianPointView;
                GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption option = pointView.text as GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption;
                return new _EChartsDataLabelView(pointView, content, option);
            }
            return this._definition._getDataLabelView(point);
        }
        
        /// <summary>
        /// Returns null unless the plot is both a cartesian plot and a bar cartesian plot. The
        /// option comes from a type check and is null when the plot's label option is of another
        /// type.
        /// </summary>
        private IPlotDataLabelViewListLayoutPolicy _createLayoutPolicy()
        {
            IPlotView plotView = this._ownerView;
            if (!(plotView is ICartesianPlotView))
            {
                return null;
            }
            if (!(plotView is IBarCartesianPlotView))
            {
                return null;
            }
            IBarCartesianPlotView barPlotView = plotView as IBarCartesianPlotView;
            GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption option = plotView._dataPointDataLabelOption() as GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption;
            return new _EChartsSmartDataLabelViewLayout(barPlotView, option);
        }
        
        /// <summary>
        /// Without a layout policy the labels are left where they are.
        /// </summary>
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            IPlotDataLabelViewListLayoutPolicy layoutPolicy = this._createLayoutPolicy();
            if (layoutPolicy != null)
            {
                layoutPolicy._layoutDataLabelViewList(render, this._labelViews(), context);
            }
        }
        
        /// <summary>
        /// Nothing is drawn when the context turns labels off. Labels marked as overlapping by
        /// layout are dropped, and the rest are rendered together by the plot's data label
        /// renderer.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (!context._renderLabel)
            {
                return;
            }
            IDataLabelsRender labelsRender = this._ownerView._getDataLabelsRender();
            List<IDataLabelView> visibleLabels = GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter(this._labelViews(), (Func<IDataLabelView, bool>)((IDataLabelView label) => !label._getOverlap()));
            labelsRender._render(render, visibleLabels, context);
        }
    }
}
