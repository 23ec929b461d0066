/*
 * Base view for one chart data point, which also serves as the point's public model. It holds the
 * point's data model, style builder, geometry, selection, hover and filter state, and legend
 * attributes. Most derived objects are built lazily and cached: the id, data label content,
 * adorner corners, style models, tooltip info and model proxy. Style getters check the point's own
 * edited style model first, then the dv config options, then the plot config options. Laying out
 * runs _layoutContent and then the per-point layout list view, and rendering children draws that
 * same list view.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using StringExtension = GrapeCity.DataVisualization.TypeScript.StringExtension;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// TOwnerView is handed to the base view's constructor. Every plot-level lookup here goes
	/// through _getPlotView instead.
	/// </summary>
	public abstract class _BasePointView<TOwnerView> : _BaseView<TOwnerView>, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, IPointModel, IShapeModel, IShowTooltipModel, IQueryShowTooltipModel
			where TOwnerView : IView
	{
		/// <summary>
		/// The shapes property wraps this single shape in a new one-element list.
		/// </summary>
		public abstract IShape _shape();

		public abstract IViewModel parent { get; }

		/// <summary>
		/// Read by _customDataLabelTemplate and returned as-is by _getTextOption.
		/// </summary>
		public abstract IDataLabelOption text { get; }

		/// <summary>
		/// _tooltipContent and _tooltipStyle read this option, and _tooltipStyle reads its style
		/// and textStyle members without null checks.
		/// </summary>
		public abstract IPlotConfigTooltipOption tooltip { get; }

		/// <summary>
		/// The plot view supplies the id prefix, the plot definition behind every style fallback,
		/// and the path to the plot models in plot, plots and plotArea.
		/// </summary>
		public abstract IPlotView _getPlotView();

		/// <summary>
		/// Cache for _getAdornerLocations. _afterShapeChanged sets it to null so the corners are
		/// rebuilt from the current rectangle.
		/// </summary>
		private List<IPoint> _adornerLocations;

		private readonly IPointDataModel _dataModel;

		/// <summary>
		/// This is null when the plot definition has no plotAreaDefinitionOfPoint, and layout and
		/// rendering both check for that.
		/// </summary>
		private readonly _PointLayoutListView _pointLayoutListViewField;

		/// <summary>
		/// Builds base, selected, unselected and hover styles and the point color. The constructor
		/// supplies a default builder when none is given.
		/// </summary>
		protected IPointStyleBuilder _pointStyleBuilder;

		private bool _selectedField;

		private bool _hoverField;

		private ITooltipInfo _infoField;

		/// <summary>
		/// The five legend fields are written both by the _updateLegend* methods and by the color,
		/// shape, size, backgroundColor and lightness properties. Either route changes the same
		/// value.
		/// </summary>
		private string _legendShape;

		private double? _legendSize;

		private IColor _legendBackgroundColor;

		private double? _legendLightness;

		/// <summary>
		/// The id is computed once as the plot view's id followed by _createIdentityContent. After
		/// that the cached value is returned, so later changes to the plot id do not affect it.
		/// </summary>
		public string _id()
		{
			if (_Id == null)
			{
				this._Id = _getPlotView()._id() + this._createIdentityContent();
			}

			return _Id;
		}

		private string _Id;

		/// <summary>
		/// Calling this first makes the source compute its own id if it has not yet. Because _Id is
		/// then non-null, this point never builds its own id.
		/// </summary>
		public void cloneId(IPointView source)
		{
			this._Id = source._id();
		}

		/// <summary>
		/// _createStyleLayoutListView runs inside this constructor and calls the abstract
		/// _getPlotView, so a subclass must be able to answer that call before its own constructor
		/// body has run.
		/// </summary>
		public _BasePointView(TOwnerView plotView, IPointDataModel data, IPointStyleBuilder pointStyleBuilder) : base(plotView)
		{
			this._dataModel = data;

			// A null builder is replaced by a _PointStyleBuilder with default arguments, so later
			// style calls never need a null check on the builder.
			this._pointStyleBuilder = pointStyleBuilder ?? new _PointStyleBuilder<IPointView>(false, null);

			_animationVisible = true;

			// Rect.ReadOnlyRect marks "no geometry yet". _createAdornerLocations and
			// _boundRectangle treat it the same as null.
			_rect = Rect.ReadOnlyRect;

			_scale = 1;

			this._externalStyle = null;

			this._floated = false;

			this._xs = new List<double>();

			this._ys = new List<double>();

			this._legendColor = null;

			this._legendShape = null;

			this._legendSize = null;

			this._legendBackgroundColor = null;

			this._legendLightness = null;

			// The backing field is already false at this point, so this assignment does not reach
			// _onFilteredChanged.
			this._legendFiltered = false;

			this._pointLayoutListViewField = _createStyleLayoutListView();
		}

		/// <summary>
		/// The setter calls _onFilteredChanged only when the value actually changes. Setting the
		/// same value twice runs the hook once.
		/// </summary>
		public bool _legendFiltered
		{
			get
			{
				return this._legendFilteredValue;
			}

			set
			{
				if (this._legendFilteredValue != value) {
					this._legendFilteredValue = value;

					this._onFilteredChanged(value);
				}
			}
		}

		private bool _legendFilteredValue;

		protected virtual void _onFilteredChanged(bool filtered)
		{
		}

		/// <summary>
		/// Clearing the cache here is what keeps adorner corners in step with _updateRectangle.
		/// Without it, stale corners would be returned.
		/// </summary>
		protected void _afterShapeChanged()
		{
			_adornerLocations = null;
		}

		protected IPlotDefinition _getDefinition()
		{
			return this._getPlotView()._getDefinition();
		}

		/// <summary>
		/// Default identity suffix appended to the plot id by _id. Subclasses override it to tell
		/// points apart.
		/// </summary>
		protected virtual string _createIdentityContent()
		{
			return _Util.HashCode("point");
		}

		/// <summary>
		/// Returns the four corners of the current rectangle, starting at top-left and going
		/// through top-right and bottom-right to bottom-left. A missing or sentinel rectangle gives
		/// an empty list. A zero or negative width or height is widened to 2 so the corners stay
		/// distinct: with left 10, top 20, width 0 and height 5, the width becomes 2, and if right
		/// is left plus width the corners are (10,20), (12,20), (12,25) and (10,25).
		/// </summary>
		protected virtual List<IPoint> _createAdornerLocations()
		{
			var adornerLocations = new List<IPoint>();

			var rect = this._rectangle();

			if (rect == null || rect == Rect.ReadOnlyRect)
			{
				return adornerLocations;
			}

			// The widening below works on this copy, so the stored rectangle keeps its real size.
			rect = rect.clone();

			adornerLocations = new List<IPoint>();

			if (rect.width <= 0)
			{
				rect.width = 2;
			}
			if (rect.height <= 0)
			{
				rect.height = 2;
			}

			adornerLocations.push(new Point(rect.left, rect.top));

			adornerLocations.push(new Point(rect.right, rect.top));

			adornerLocations.push(new Point(rect.right, rect.bottom));

			adornerLocations.push(new Point(rect.left, rect.bottom));

			return adornerLocations;
		}

		public IStyle _externalStyle
		{
			get
			{
				return this._externalStyleValue;
			}

			set
			{
				this._externalStyleValue = value;
			}
		}

		private IStyle _externalStyleValue;

		/// <summary>
		/// Stored only. The constructor starts it at 1.
		/// </summary>
		public double _scale
		{
			get
			{
				return this._scaleValue;
			}

			set
			{
				this._scaleValue = value;
			}
		}

		private double _scaleValue;

		/// <summary>
		/// The constructor starts this as an empty list, but the base _layoutContent sets it to
		/// null. After layout _getXs returns null unless a subclass refills the list. The same
		/// holds for _ys.
		/// </summary>
		protected List<double> _xs;

		public virtual List<double> _getXs()
		{
			return this._xs;
		}

		public void _setXs(List<double> xs)
		{
			this._xs = xs;
		}

		protected List<double> _ys;

		public virtual List<double> _getYs()
		{
			return this._ys;
		}

		public void _setYs(List<double> ys)
		{
			this._ys = ys;
		}

		/// <summary>
		/// Virtual source of geometry used by _createAdornerLocations and _boundRectangle.
		/// </summary>
		public virtual IRectangle _rectangle()
		{
			return this._rect;
		}

		/// <summary>
		/// The rectangle must be changed through this method rather than the field, because this
		/// path also drops the cached adorner corners.
		/// </summary>
		public void _updateRectangle(IRectangle value)
		{
			this._rect = value;

			this._afterShapeChanged();
		}

		private IRectangle _rect;

		public bool _floated
		{
			get
			{
				return this._floatedField;
			}

			set
			{
				this._floatedField = value;
			}
		}

		private bool _floatedField;

		protected IShape ___backgroundShape;

		protected IPlotConfigTooltipOption ___tooltipOption;

		protected void _onHoverChanged()
		{
		}

		protected void _onSelectedChanged()
		{
		}

		/// <summary>
		/// Returns null until queryInterface("IModelProxy") has created the proxy.
		/// </summary>
		public IModelProxy _modelProxy()
		{
			return this._modelProxyValue;
		}

		private IModelProxy _modelProxyValue;

		public virtual AttachmentAgentManager _getAttachmentAgentManager()
		{
			return null;
		}

		/// <summary>
		/// The content is cached once it is non-null. While _createDataLabelContent returns null
		/// (the base behaviour), it is called again on every access.
		/// </summary>
		public IDataLabelContent _dataLabel()
		{
			if (this._dataLabelValue == null)
			{
				this._dataLabelValue = this._createDataLabelContent();
			}

			return this._dataLabelValue;
		}

		private IDataLabelContent _dataLabelValue;

		protected virtual IDataLabelContent _createDataLabelContent()
		{
			return null;
		}

		protected virtual string _customDataLabelTemplate()
		{
			var textOption = text;

			if (textOption != null && textOption.template != null)
			{
				return textOption.template;
			}

			return null;
		}

		/// <summary>
		/// Builds one template section per distinct data field name, in the order the aggregate
		/// definitions are found; definitions that are not aggregate are skipped. For fields Sales,
		/// Profit and Sales, two sections result, Sales then Profit, joined by "; ". An empty list
		/// gives "".
		/// </summary>
		protected virtual string _defaultDataLabelTemplate(List<IContentEncodingDefinition> contentEncodingDefinitions)
		{
			var str = new List<string>();

			var templateName = new List<string>();

			foreach (var definition in contentEncodingDefinitions)
			{
				if (definition is IAggregateContentEncodingDefinition aggregateDefinition)
				{
					var _name = aggregateDefinition._dataFieldDefinition._dataField._name;

					if (templateName.some(a => a == _name))
					{
						continue;
					}

					var format = aggregateDefinition._dataFieldDefinition._format;

					str.push(_EscapedCharacterStringUtility.getTemplateValueSection(_name, format, false));

					templateName.push(_name);
				}
			}

			return str.join("; ");
		}

		/// <summary>
		/// Passing an instance stores it. Passing null only reads the current view, so this call
		/// cannot clear it.
		/// </summary>
		public IDataLabelView _dataLabelView(IDataLabelView instance = null)
		{
			if (instance != null)
			{
				this._dataLabelViewValue = instance;
			}

			return this._dataLabelViewValue;
		}

		private IDataLabelView _dataLabelViewValue;

		protected IPointDataModel _data()
		{
			return this._dataModel;
		}

		public virtual IShape _backgroundShape()
		{
			return this.___backgroundShape;
		}

		/// <summary>
		/// The style model counts only if the style property has created it and it reports a
		/// change. Otherwise null is returned and the style getters fall back to the config
		/// options.
		/// </summary>
		public IDataPointStyleOption _internalStyle()
		{
			if (this._styleField != null && this._styleField._isChanged())
			{
				return this._styleField;
			}

			return null;
		}

		public IDataPointStyleOption _internalSelectedStyle()
		{
			if (this._selectedStyleField != null && this._selectedStyleField._isChanged())
			{
				return this._selectedStyleField;
			}

			return null;
		}

		public IDataPointStyleOption _internalUnselectedStyle()
		{
			if (this._unselectedStyleField != null && this._unselectedStyleField._isChanged())
			{
				return this._unselectedStyleField;
			}

			return null;
		}

		protected virtual void _applyDataPointExternalStyle(IStyle style)
		{
			_StyleUtility._applyAllStyle(style, this._externalStyle);
		}

		/// <summary>
		/// Selected and unselected styles are considered only when the plot area has a selection.
		/// The point gets the selected style if it is selected itself or the context says so, and
		/// the unselected style otherwise. The hover style is independent of selection. All four
		/// are applied onto one fresh style in the order base, selected, unselected, hover; null
		/// entries stand for styles that were not built.
		/// </summary>
		public virtual IStyle _calculateStyle(IRenderContext context)
		{
			IStyle pointStyle = this._pointStyleBuilder._buildPointStyle(this);
			IStyle selectedStyle = null;
			IStyle unselectedStyle = null;
			IStyle hoverStyle = null;

			if (context.hasSelectionInPlotArea)
			{
				if (this._isSelected() || context.selected)
				{
					selectedStyle = this._pointStyleBuilder._buildSelectedPointStyle(this, context.apiSelectedStyle);
				}
				else
				{
					unselectedStyle = this._pointStyleBuilder._buildUnselectedPointStyle(this);
				}
			}

			if (this._isHover())
			{
				hoverStyle = this._pointStyleBuilder._buildHoverPointStyle(this);
			}

			var style = _StyleUtility._buildStyle();

			_StyleUtility._applyAllStyle(style, pointStyle);
			_StyleUtility._applyAllStyle(style, selectedStyle);
			_StyleUtility._applyAllStyle(style, unselectedStyle);
			_StyleUtility._applyAllStyle(style, hoverStyle);

			return style;
		}

		/// <summary>
		/// Returns null when the generated HTML is null or empty. The base
		/// _createTooltipHtmlContent returns null, so the base class shows no tooltip.
		/// </summary>
		public virtual ITooltipContent _tooltipContent()
		{
			var html = this._createTooltipHtmlContent(this.tooltip);

			var tooltipStyle = this._tooltipStyle();

			if (html != null && html.Length > 0)
			{
				return new _TextTooltipContent(html, tooltipStyle);
			}

			return null;
		}

		public virtual string _createTooltipHtmlContent(IPlotConfigTooltipOption option)
		{
			return null;
		}

		/// <summary>
		/// A template is used only when the option exists, its scope is "DataPoint" and the
		/// template text is not empty.
		/// </summary>
		protected string _customTooltipTemplate(IPlotConfigTooltipOption tooltipOption)
		{
			if (tooltipOption?.template != null && tooltipOption.scope == "DataPoint" && tooltipOption.template.Length > 0)
			{
				return tooltipOption.template;
			}

			return null;
		}

		/// <summary>
		/// Same de-duplication as _defaultDataLabelTemplate, but the sections are built with true
		/// as the last argument and joined with newlines. For fields Sales and Profit this gives
		/// two lines.
		/// </summary>
		protected virtual string _defaultTooltipTemplate(List<IContentEncodingDefinition> contentEncodingDefinitions)
		{
			var str = new List<string>();

			var templateName = new List<string>();

			foreach (var definition in contentEncodingDefinitions)
			{
				if (definition is IAggregateContentEncodingDefinition aggregateDefinition)
				{
					var _name = aggregateDefinition._dataFieldDefinition._dataField._name;

					if (templateName.some(a => a == _name))
					{
						continue;
					}

					var format = aggregateDefinition._dataFieldDefinition._format;

					str.push(_EscapedCharacterStringUtility.getTemplateValueSection(_name, format, true));

					templateName.push(_name);
				}
			}

			return str.join("\n");
		}

		/// <summary>
		/// Layers the tooltip style onto a clone of the default text style, so the shared default
		/// is left unchanged. The order is: dv config fill, line and text; then the tooltip's fill
		/// and line; then the plot config text style; then the tooltip's text style. Where the
		/// option utilities overwrite values, later layers win.
		/// </summary>
		protected IStyle _tooltipStyle()
		{
			var tooltipStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(_ViewUtility._defaultTextStyle());

			var plotDefinition = this._getDefinition();

			var plotConfigOption = plotDefinition._dvConfigOption;

			_OptionUtility._applyFillOption(tooltipStyle, plotConfigOption.style.backgroundColor);

			_OptionUtility._applyLineStyleFromStyleOption(tooltipStyle, plotConfigOption.style);

			_OptionUtility._applyTextStyleOption(tooltipStyle, plotConfigOption.textStyle);

			_OptionUtility._applyFillOption(tooltipStyle, this.tooltip.style.backgroundColor);

			_OptionUtility._applyLineStyleFromStyleOption(tooltipStyle, this.tooltip.style);

			_OptionUtility._applyTextStyleOption(tooltipStyle, plotDefinition._plotConfigOption.textStyle);

			_OptionUtility._applyTextStyleOption(tooltipStyle, this.tooltip.textStyle);

			return tooltipStyle;
		}

		/// <summary>
		/// The base accepts every point, so queryRelatedTooltipViewModel then depends only on
		/// whether tooltip content exists.
		/// </summary>
		public virtual bool contains(IPoint point)
		{
			return true;
		}

		/// <summary>
		/// Runs from the constructor. It returns null when the point has no plot-area definition of
		/// its own.
		/// </summary>
		private _PointLayoutListView _createStyleLayoutListView()
		{
			var tempPlotInnerDef = _getDefinition().plotAreaDefinitionOfPoint;

			if (tempPlotInnerDef != null)
			{
				return new _PointLayoutListView(this, tempPlotInnerDef);
			}

			return null;
		}

		public void _updateLegendColor(IColor color)
		{
			this._legendColor = color;
		}

		public void _updateLegendShape(string shape)
		{
			this._legendShape = shape;
		}

		public void _updateLegendSize(double? size)
		{
			this._legendSize = size;
		}

		public void _updateLegendBackgroundColor(IColor color)
		{
			this._legendBackgroundColor = color;
		}

		public void _updateLegendLightness(double? lightness)
		{
			this._legendLightness = lightness;
		}

		/// <summary>
		/// The base returns null, which makes _layout skip laying out the point layout list view.
		/// </summary>
		protected virtual IRectangle _pointsRect()
		{
			return null;
		}

		public IPointLayoutListView _pointLayoutListView()
		{
			return this._pointLayoutListViewField;
		}

		/// <summary>
		/// Clears the coordinate lists at the start of each layout. Overrides are expected to fill
		/// them again.
		/// </summary>
		protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			this._xs = null;

			this._ys = null;
		}

		protected override void _renderChildren(IRender render, IRenderContext context)
		{
			if (_pointLayoutListViewField != null)
			{
				this._pointLayoutListViewField._render(render, context);
			}
		}

		/// <summary>
		/// A z-level mismatch returns null at once without asking the base. A point outside the
		/// bound rectangle, or with no rectangle, is passed on to the base hit test. A hit inside
		/// that the prediction rejects returns null and is not passed on.
		/// </summary>
		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (this._zLevel != currentZLevel)
			{
				return null;
			}

			var rect = this._boundRectangle();

			if (rect == null || !rect.contains(point))
			{
				return base._hitTest(point, currentZLevel, prediction);
			}

			var result = new HitTestResult(point, this, this, ElementType.DataPoint, null);

			if (prediction == null || prediction.predicate(result))
			{
				return result;
			}

			return null;
		}

		public virtual IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
		{
			return null;
		}

		/// <summary>
		/// Falls back from the point's edited style to the plot config style, and then to 10.
		/// </summary>
		public virtual double _getStyleSymbolSize()
		{
			var internalStyle = this._internalStyle();

			if (internalStyle != null)
			{
				if (internalStyle.symbolSize.HasValue)
				{
					return internalStyle.symbolSize.Value;
				}
			}

			var plotOption = this._getDefinition()._plotConfigOption.style;

			if (plotOption != null && plotOption.symbolSize != null)
			{
				return plotOption.symbolSize.Value;
			}

			return 10;
		}

		/// <summary>
		/// An empty string counts as unset at both levels. Null means neither level gives a shape.
		/// </summary>
		public virtual string _getStyleSymbolShape()
		{
			var internalStyle = this._internalStyle();

			if(internalStyle !=null && internalStyle.symbolShape != null && internalStyle.symbolShape != "")
			{
				return internalStyle.symbolShape;
			}

			var plotOption = this._getDefinition()._plotConfigOption.style;

			if (plotOption != null && plotOption.symbolShape != null && plotOption.symbolShape != "")
			{
				return plotOption.symbolShape;
			}

			return null;
		}

		public virtual IColorOption _getStyleBackgroundColor()
		{
			var internalStyle = this._internalStyle();

			if (internalStyle != null)
			{
				if (internalStyle.backgroundColor != null)
				{
					return internalStyle.backgroundColor;
				}
			}

			var plotOption = this._getDefinition()._plotConfigOption.style;

			if(plotOption != null && plotOption.backgroundColor != null)
			{
				return plotOption.backgroundColor;
			}

			return null;
		}

		/// <summary>
		/// The lookup order is the point's edited selected style, then the dv config selectedStyle,
		/// then the plot config selectedStyle. The first non-null background color wins.
		/// </summary>
		public IColorOption _getSelectedStyleBackgroundColor()
		{
			IDataPointStyleOption selectedStyle = this._internalSelectedStyle();

			if (selectedStyle != null && selectedStyle.backgroundColor != null)
			{
				return selectedStyle.backgroundColor;
			}

			selectedStyle = this._getDefinition()._dvConfigOption.selectedStyle;

			if (selectedStyle != null && selectedStyle.backgroundColor != null)
			{
				return selectedStyle.backgroundColor;
			}

			selectedStyle = this._getDefinition()._plotConfigOption.selectedStyle;

			if (selectedStyle != null && selectedStyle.backgroundColor != null)
			{
				return selectedStyle.backgroundColor;
			}

			return null;
		}

		/// <summary>
		/// Same three-level fallback as the selected variant, using the unselected styles.
		/// </summary>
		public IColorOption _getUnselectedStyleBackgroundColor()
		{
			IDataPointStyleOption unselectedStyle = this._internalUnselectedStyle();

			if (unselectedStyle != null && unselectedStyle.backgroundColor != null)
			{
				return unselectedStyle.backgroundColor;
			}

			unselectedStyle = this._getDefinition()._dvConfigOption.unselectedStyle;

			if (unselectedStyle != null && unselectedStyle.backgroundColor != null)
			{
				return unselectedStyle.backgroundColor;
			}

			unselectedStyle = this._getDefinition()._plotConfigOption.unselectedStyle;

			if (unselectedStyle != null && unselectedStyle.backgroundColor != null)
			{
				return unselectedStyle.backgroundColor;
			}

			return null;
		}

		/// <summary>
		/// Two-level fallback like the other style getters: the point's edited style, then the plot
		/// config style, otherwise null.
		/// </summary>
		public virtual IStrokeWidthOption _getStyleStrokeWidth()
		{
			var internalStyle = this._internalStyle();

			if (internalStyle != null)
			{
				if(internalStyle.strokeWidth != null)
				{
					return internalStyle.strokeWidth;
				}
			}

			var plotOption = this._getDefinition()._plotConfigOption.style;

			if (plotOption != null && plotOption.strokeWidth != null)
			{
				return plotOption.strokeWidth;
			}

			return null;
		}

		public IStrokeWidthOption _getSelectedStyleStrokeWidth()
		{
			IDataPointStyleOption selectedStyle = this._internalSelectedStyle();

			if (selectedStyle != null && selectedStyle.strokeWidth != null)
			{
				return selectedStyle.strokeWidth;
			}

			selectedStyle = this._getDefinition()._dvConfigOption.selectedStyle;

			if (selectedStyle != null && selectedStyle.strokeWidth != null)
			{
				return selectedStyle.strokeWidth;
			}

			selectedStyle = this._getDefinition()._plotConfigOption.selectedStyle;

			if(selectedStyle != null && selectedStyle.strokeWidth != null)
			{
				return selectedStyle.strokeWidth;
			}

			return null;
		}

		public IStrokeWidthOption _getUnselectedStyleStrokeWidth()
		{
			IDataPointStyleOption unselectedStyle = this._internalUnselectedStyle();

			if (unselectedStyle != null && unselectedStyle.strokeWidth != null)
			{
				return unselectedStyle.strokeWidth;
			}

			unselectedStyle = this._getDefinition()._dvConfigOption.unselectedStyle;

			if (unselectedStyle != null && unselectedStyle.strokeWidth != null)
			{
				return unselectedStyle.strokeWidth;
			}

			unselectedStyle = this._getDefinition()._plotConfigOption.unselectedStyle;

			if(unselectedStyle != null && unselectedStyle.strokeWidth != null)
			{
				return unselectedStyle.strokeWidth;
			}

			return null;
		}

		/// <summary>
		/// Delegates to the style builder's color builder, passing this point as the source.
		/// </summary>
		public IColor _getPointColor()
		{
			return this._pointStyleBuilder._pointColorBuilder._buildColor(this);
		}

		/// <summary>
		/// Splits on newlines and replaces each line with the concatenated values of its parsed
		/// StringObject items. A null input gives an empty list, and "a\nb" gives two entries.
		/// </summary>
		public List<string> _toLines(string str)
		{
			var result = new List<string>();

			if (str == null)
			{
				return result;
			}

			result = StringExtension.split(str, "\n");

			for (int lineIndex = 0; lineIndex < result.Count; lineIndex++)
			{
				var lineValue = "";

				foreach (var item in StringObject._parse(result.get(lineIndex)))
				{
					lineValue += item.value;
				}

				result.set(lineIndex, lineValue);
			}

			return result;
		}

		/// <summary>
		/// Null or whitespace-only input gives "". Otherwise each newline-separated line becomes a
		/// start-line and end-line pair in the HTML builder, with the parsed items in between.
		/// </summary>
		public string _toHtml(string str)
		{
			if (str == null || StringExtension.trim(str).Length <= 0)
			{
				return "";
			}

			var lines = StringExtension.split(str, "\n");

			var builder = new _ContentHtmlBuilder();

			foreach (var line in lines)
			{
				builder._startLine();

				foreach (var item in StringObject._parse(line))
				{
					builder._append(item);
				}

				builder._endLine();
			}

			return builder._html();
		}

		/// <summary>
		/// Returns this point only if it contains the coordinate and actually produces tooltip
		/// content. That check builds the full content and style on each call.
		/// </summary>
		public IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
		{
			if (this.contains(new Point(x, y)) && this._tooltipContent() != null)
			{
				return this;
			}

			return null;
		}

		public virtual ElementType ElementKind
		{
			get
			{
				return ElementType.DataPoint;
			}
		}

		/// <summary>
		/// Gives an empty list, not null, when there is no data model. The item property gives null
		/// in that case.
		/// </summary>
		public List<object> items
		{
			get
			{
				if (this._dataModel == null)
				{
					return new List<object>();
				}
				return this._dataModel._dataSlices._items;
			}
		}

		public Dictionary<string, DataValueType> item
		{
			get
			{
				if (this._dataModel == null)
				{
					return null;
				}

				return this._dataModel.GetDataValueTypes();
			}
		}

		public IPlotModel plot
		{
			get
			{
				return _PlotViewModelUtility._toPlotModel(this._getPlotView());
			}
		}

		/// <summary>
		/// Walks every plot area view of the dv view and every plot view in their layout views,
		/// collecting each plot's model. Plot views whose model conversion yields null are skipped.
		/// </summary>
		public List<IPlotModel> plots
		{
			get
			{
				var list = new List<IPlotModel>();

				this._getPlotView()._getLayoutView()._getPlotAreaView()._getDvView()._traversePlotAreaView<ITraverseContext>((plotAreaView, context) =>
				{
					foreach (var layoutView in plotAreaView._getLayoutViews())
					{
						foreach (var plotView in layoutView._findAllPlotViews())
						{
							IPlotModel plotModel = _PlotViewModelUtility._toPlotModel(plotView);

							if (plotModel != null)
							{
								list.push(plotModel);
							}
						}
					}
				}, null);

				return list;
			}
		}

		public IPlotAreaModel plotArea
		{
			get
			{
				return _PlotAreaViewModelUtility._toPlotAreaModel(this._getPlotView()._getLayoutView()._getPlotAreaView());
			}
		}

		/// <summary>
		/// Returns the data label view only when that view also implements IDataLabelModel.
		/// </summary>
		public virtual IDataLabelModel dataLabel
		{
			get
			{
				IDataLabelView lps = this._dataLabelView();

				if (lps is IDataLabelModel lpsModel)
				{
					return lpsModel;
				}

				return null;
			}
		}

		_DataPointStyleOptionModel _styleField;

		/// <summary>
		/// Created on first access and seeded from the plot config style. Only after that, and only
		/// once changed, does _internalStyle return it.
		/// </summary>
		public IDataPointStyleOption style
		{
			get
			{
				if (this._styleField == null)
				{
					this._styleField = this._createStyleModel();
				}

				return this._styleField;
			}
		}

		protected virtual _DataPointStyleOptionModel _createStyleModel()
		{
			return new _DataPointStyleOptionModel(this._getDefinition()._plotConfigOption.style);
		}

		_DataPointSelectionStyleOptionModel _selectedStyleField;

		/// <summary>
		/// Seeded from the dv config selectedStyle, then merged with the plot config selectedStyle,
		/// and cached after the first access.
		/// </summary>
		public ISelectionStyleOption selectedStyle
		{
			get
			{
				if (this._selectedStyleField == null)
				{
					var dataPointOption = new _DataPointSelectionStyleOptionModel(this._getDefinition()._dvConfigOption.selectedStyle);

					_DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(dataPointOption,
						this._getDefinition()._plotConfigOption.selectedStyle);

					this._selectedStyleField = dataPointOption;
				}

				return this._selectedStyleField;
			}
		}

		_DataPointSelectionStyleOptionModel _unselectedStyleField;

		/// <summary>
		/// Built the same way as selectedStyle, from the unselected options.
		/// </summary>
		public ISelectionStyleOption unselectedStyle
		{
			get
			{
				if (this._unselectedStyleField == null)
				{
					var dataPointOption = new _DataPointSelectionStyleOptionModel(this._getDefinition()._dvConfigOption.unselectedStyle);

					_DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(dataPointOption,
						this._getDefinition()._plotConfigOption.unselectedStyle);

					this._unselectedStyleField = dataPointOption;
				}

				return this._unselectedStyleField;
			}
		}

		/// <summary>
		/// A new list is built on every access.
		/// </summary>
		public List<IShape> shapes
		{
			get
			{
				return new List<IShape>() { this._shape() };
			}
		}

		/// <summary>
		/// The listed model and view names all return this object. "ITooltipInfo" gives null when
		/// there is no data model, and otherwise a cached _DataPointTooltipInfo. "IModelProxy"
		/// creates its proxy on first request. Any other name goes to the base.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IModel":
				case "IViewModel":
				case "IPointModel":
				case "IShapeModel":
				case "IShowTooltipModel":
				case "IQueryShowTooltipModel":
				case "IPointView":
					return this;
				case "ITooltipInfo":
					if (this._dataModel == null)
					{
						return null;
					}

					if (this._infoField == null)
					{
						this._infoField = new _DataPointTooltipInfo(this);
					}

					return this._infoField;
				case "IModelProxy":
					if (this._modelProxyValue == null)
					{
						this._modelProxyValue = new ModelProxy(this);
					}

					return this._modelProxyValue;
				default:
					return base.queryInterface(name);
			}
		}

		/// <summary>
		/// The order matters: _layoutContent runs first, so _pointsRect can use the content it lays
		/// out. The list view is laid out only when both it and that rectangle exist.
		/// </summary>
		public virtual void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			this._layoutContent(render, rectangle, context);

			IRectangle rect = this._pointsRect();

			if (this._pointLayoutListViewField != null && rect != null)
			{
				this._pointLayoutListViewField._layout(render, rect, context);
			}
		}

		public IColor _legendColor
		{
			get
			{
				return this._legendColorValue;
			}
			set
			{
				this._legendColorValue = value;
			}
		}

		private IColor _legendColorValue;

		public IDataLabelOption _getTextOption()
		{
			return text;
		}

		/// <summary>
		/// A point is filtered if its data model is filtered or the legend has filtered it. When
		/// there is no data model, only the legend flag counts.
		/// </summary>
		public virtual bool _isFiltered()
		{
			if (this._dataModel != null && this._dataModel._filtered)
			{
				return true;
			}

			return _legendFiltered;
		}

		/// <summary>
		/// No data model, or a data model with zero slices, counts as empty.
		/// </summary>
		public bool _isEmptyModel()
		{
			if (_dataModel == null)
			{
				return true;
			}

			return _dataModel._dataSlices._length == 0;
		}

		/// <summary>
		/// Aggregates over _dataSlices, which is null when there is no data model.
		/// </summary>
		public DataValueType _getAggregateValue(IDataField dataField, Aggregate? aggregate, int? limit = null)
		{
			return _DataSlicesAggregate._defaultAggregate._aggregate(_dataSlices, dataField, aggregate, limit);
		}

		public IDataSlices _dataSlices
		{
			get
			{
				if (this._dataModel == null)
				{
					return null;
				}

				return this._data()._dataSlices;
			}
		}

		/// <summary>
		/// Gives -1 when there is no data model.
		/// </summary>
		public double _dataIndex
		{
			get
			{
				if (this._dataModel == null)
				{
					return -1;
				}

				return this._data()._dataIndex;
			}
		}

		public bool _isHover()
		{
			return _hoverField;
		}

		/// <summary>
		/// _onHoverChanged runs only on a real change, so repeated hover updates with the same
		/// value do nothing. _updateSelected follows the same rule.
		/// </summary>
		public void _updateHover(bool value)
		{
			if (value != _hoverField)
			{
				this._hoverField = value;

				_onHoverChanged();
			}
		}

		public virtual List<IPoint> _getAdornerLocations()
		{
			if (_adornerLocations == null)
			{
				this._adornerLocations = _createAdornerLocations();
			}

			return this._adornerLocations;
		}

		public bool _isSelected()
		{
			return this._selectedField;
		}

		public void _updateSelected(bool value)
		{
			if (value != this._selectedField)
			{
				this._selectedField = value;

				_onSelectedChanged();
			}
		}

		public void _applyConditionFormattingRule(IConditionalFormattingRule rule)
		{
			rule._evaluate(this);
		}

		public virtual void _afterApplyConditionFormattingRules()
		{

		}

		/// <summary>
		/// Filtering is checked first, then base visibility, then the animation flag. Any one of
		/// them can hide the point.
		/// </summary>
		public override bool _isVisible()
		{
			if (_isFiltered())
			{
				return false;
			}

			if (!base._isVisible())
			{
				return false;
			}

			return _animationVisible;
		}

		public bool _animationVisible
		{
			get
			{
				return this._animationVisibleValue;
			}

			set
			{
				this._animationVisibleValue = value;
			}
		}

		private bool _animationVisibleValue;

		/// <summary>
		/// Returns a clone, so callers may change it without moving the point. Gives null while no
		/// geometry has been set.
		/// </summary>
		public virtual IRectangle _boundRectangle()
		{
			var rect = this._rectangle();

			if (rect == null || rect == Rect.ReadOnlyRect)
			{
				return null;
			}

			return rect.clone();
		}

		/// <summary>
		/// Alias of _legendColor. The legend update methods and this property share one value.
		/// </summary>
		public IColor color
		{
			get
			{
				return this._legendColor;
			}
			set
			{
				this._legendColor = value;
			}
		}

		public string shape
		{
			get
			{
				return this._legendShape;
			}
			set
			{
				this._legendShape = value;
			}
		}

		public double? size
		{
			get
			{
				return this._legendSize;
			}
			set
			{
				this._legendSize = value;
			}
		}

		public IColor backgroundColor
		{
			get
			{
				return this._legendBackgroundColor;
			}

			set
			{
				this._legendBackgroundColor = value;
			}
		}

		public double? lightness
		{
			get
			{
				return this._legendLightness;
			}
			set
			{
				this._legendLightness = value;
			}
		}

		/// <summary>
		/// Passes through to the data model. Without a data model the getter gives null and the
		/// setter does nothing.
		/// </summary>
		public string additionalKind
		{
			get
			{
				if (this._dataModel == null)
				{
					return null;
				}

				return this._dataModel.additionalKind;
			}

			set
			{
				if (this._dataModel == null)
				{
					return;
				}

				this._dataModel.additionalKind = value;
			}
		}

		/// <summary>
		/// The setter goes through _updateSelected, so the change hook runs only when the value
		/// differs.
		/// </summary>
		public bool selected
		{
			get
			{
				return this._isSelected();
			}

			set
			{
				this._updateSelected(value);
			}
		}

		public bool hover
		{
			get
			{
				return this._isHover();
			}

			set
			{
				this._updateHover(value);
			}
		}

		public bool isVisible()
		{
			return this._isVisible();
		}
	}
}
