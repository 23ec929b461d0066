/*
 * Provides the shared base for cartesian series views: construction builds one point view per data
 * point, and layout forwards the series rectangle to the point views that remain in the viewport.
 * Styles are layered from defaults, through global, plot, series and internal options, up to
 * selection and hover context, with later layers overriding earlier ones. A hashed identity string
 * is derived from the group, detail, x fields and value definition, and is cached after its first
 * computation. Background rendering fills a stored rectangle or donut shape, and
 * _getConnectedStatus decides whether two point views should be joined, wrapping from the last
 * index back to the first.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
	public abstract partial class _BaseCartesianSeriesView<TOwnerView, TPointView> : _BaseSeriesView<TOwnerView, TPointView, ICartesianSeriesDataModel>, ICartesianSeriesView
		where TOwnerView : ICartesianGroupView
		where TPointView : ICartesianPointView {

		/// <summary>
		/// Cache for the hashed identity; null means it has not been computed yet, and the first
		/// call to _createIdentityContent fills it.
		/// </summary>
		private string _identityContent;

		/// <summary>
		/// Called from the base constructor, so an override runs before the subclass constructor
		/// body and must not rely on fields that body sets.
		/// </summary>
		protected abstract TPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data);
		public _BaseCartesianSeriesView(
			TOwnerView ownerView,
			ICartesianSeriesDataModel data
		)
			: base(ownerView, data) {
			this._identityContent = null;
			// Point views are created during base construction; _createCartesianPointViews is
			// virtual, so a subclass override also runs before the subclass constructor body.
			this._createCartesianPointViews();
		}

		/// <summary>
		/// Builds one point view per data point of the series, in data order; the index each
		/// point view gets is the count of point views built before it.
		/// </summary>
		protected virtual void _createCartesianPointViews() {
			foreach (var point in this._getCartesianSeriesDataModel().points()) {
				this._pointViews.push(this._createCartesianPointView(this, point));
			}
		}

		protected ICartesianPlotView _getCartesianPlotView() {
			return this._getCartesianGroupView()._getCartesianPlotView();
		}

		protected global::GrapeCity.DataVisualization.Options.AxisMode _getAxisMode() {
			return this._ownerView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
		}

		protected bool _swapAxes() {
			return this._ownerView._getCartesianPlotView()._swapAxes();
		}

		/// <summary>
		/// The first call computes and caches the identity, and later calls return the cached
		/// string.
		/// </summary>
		public string _getIdentityContent() {
			return this._createIdentityContent();
		}

		public int _index() {
			return this._getCartesianSeriesDataModel()._index();
		}
		/// <summary>
		/// Concatenates the mirror dimension key, the detail, the x field names, the value
		/// identifier and the aggregate text, then hashes the result; for example, hierarchical
		/// fields Region and City contribute "Region&gt;City". Once cached, the identity does not
		/// pick up later changes to the data model.
		/// </summary>
		protected override string _createIdentityContent() {
			if (this._identityContent != null) {
				return this._identityContent;
			}

			var data = this._getCartesianSeriesDataModel();
			var content = "";

			// With no group view, the mirror key is skipped and the identity starts with the
			// detail.
			if (this._getCartesianGroupView() != null) {
				var mirrorGroup = this._getCartesianGroupView()._getCartesianGroupDataModel();
				if (mirrorGroup is ICartesianMirrorGroupDataModel) {
					content += (mirrorGroup as ICartesianMirrorGroupDataModel)._mirrorDimension()._key();
				}
			}

			content += data._detail();
			var x = data._group().X();
			// Field names are added only when x is a data field dimension; otherwise nothing is
			// added for x.
			if (x != null && x is IDataFieldDimension) {
				var groupDefinition = data._group()._xValueDefinition();
				if (groupDefinition is ICartesianCategoryEncodingDefinition) {
					var hieGrpDef = (groupDefinition as ICartesianCategoryEncodingDefinition)._hierarchicalGroupingDefinitions;
					var names = hieGrpDef.map(a => a._dataFieldDefinition._dataField._name);
					content += names.join(">");
				}
				else if (groupDefinition is IXFieldEncodingDefinition) {
					content += (groupDefinition as IXFieldEncodingDefinition)._getXDataFieldDefinition()._dataField._name;
				}
			}

			var valueDefinition = data._valueDefinition();
			content += valueDefinition._getIdentifier();

			// An aggregate value definition adds text only when its nullable aggregate has a
			// value, while an xy definition passes its aggregate straight to the converter.
			if (valueDefinition is IAggregateValueEncodingDefinition) {
				var aggregate = (valueDefinition as IAggregateValueEncodingDefinition)._getAggregate();
				if (aggregate != null) {
					content += _CastExtension.toAggregateString(aggregate.Value);
				}
			}
			else if (valueDefinition is IXyValueEncodingDefinition) {
				var y = (valueDefinition as IXyValueEncodingDefinition);
				content += _CastExtension.toAggregateString(y._getAggregate());
			}

			// The assignment stores the hash in the cache and also returns it.
			return this._identityContent = _Util.HashCode(content);
		}

		public override IPlotView _getPlotView() {
			return this._ownerView._getCartesianPlotView();
		}
		public IAxisModel axisX {
			get {
				return this._ownerView._xAxisView();
			}
		}

		public IAxisModel axisY {
			get {
				return this._ownerView._yAxisView();
			}
		}

		public string valueDefinition {
			get {
				return this._getCartesianSeriesDataModel()._valueDefinition()._getIdentifier();
			}
		}

		/// <summary>
		/// Returns the key of the detail value, or null when the series has no detail value.
		/// </summary>
		public DataValueType detail {
			get {
				var dataModel = this._getCartesianSeriesDataModel();
				IDetailValue detailValue = dataModel._detailValue();
				if (detailValue != null) {
					return detailValue._key();
				}
				return null;
			}
		}

		/// <summary>
		/// Set from outside through _setBackgroundShape; while it is null, _renderBackground draws
		/// nothing.
		/// </summary>
		private IShape _backgroundShape;

		public IShape _getBackgroundShape() {
			return this._backgroundShape;
		}

		public void _setBackgroundShape(IShape value) {
			this._backgroundShape = value;
		}

		/// <summary>
		/// Each non-null property change on the series style model is copied by name onto every
		/// point view's style, and point views whose style is null are skipped.
		/// </summary>
		protected override _DataPointStyleOptionModel _createStyleModel() {
				var styleModel = new _DataPointStyleOptionModel(this._getCartesianSeriesDataModel()._seriesStyle());
				styleModel.propertyChanged = (sender, propertyName) => {
					if (propertyName != null) {
						foreach (var point in this._pointViews) {
							var pointStyle = point.style;
							if(pointStyle != null) {
								_NativeExtension.setPropertyValue(pointStyle, propertyName, _NativeExtension.getPropertyValue(styleModel, propertyName));
							}
						}
					}
				};
				return styleModel;
		}

		/// <summary>
		/// The series keeps a cloned copy of the rectangle, while the original rectangle is passed
		/// on to the point views.
		/// </summary>
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
			this._updateRectangle(rectangle.clone());
			this._layoutPointViews(render, rectangle, context);
		}

		protected void _layoutPointViews(IRender render, IRectangle rectangle, IRenderContext context) {
			// Only viewport point views are laid out, so filtered points and points filtered out
			// by data scale get no layout.
			foreach (var pointView in this._viewportPointViews()) {
				pointView._layout(render, rectangle, context);
			}
		}

		/// <summary>
		/// Draws only when both a shape and a background color exist, and the fill and transform
		/// are set up and restored around the drawing.
		/// </summary>
		public void _renderBackground(IRender render, IRenderContext context) {
			var backgroundShape = this._getBackgroundShape();
			var backgroundColor = this._getStyleBackgroundColor();

			if (backgroundShape != null && backgroundColor != null) {
				render.beginTransform();
				_OptionUtility._applyFillOption(render, backgroundColor);
				var shape = this._getBackgroundShape();
				// A rectangle shape stores its center, so the top-left corner is the center minus
				// half the size; a center of (50,40) with size 20x10 draws at (40,35).
				if (shape is _RectangleShape) {
					var rectShape = shape as _RectangleShape;
					render.drawRect(rectShape.center.x - rectShape.size.width / 2, rectShape.center.y - rectShape.size.height / 2, 
						rectShape.size.width, rectShape.size.height, null, null);
				}
				else if (shape is _DonutShape) {
					var donutShape = shape as _DonutShape;
					render.drawDonut(donutShape.center.x, donutShape.center.y, donutShape.radius, donutShape.innerRadius, 
						donutShape.startAngle, donutShape.sweepAngle, null, null);
				}
				render.restoreTransform();
			}
		}

		protected IStyle _defaultStyle() {
			return _ViewUtility._defaultStyle();
		}

		protected virtual void _applyColor(IStyle style) {
		}

		/// <summary>
		/// Each call overrides the one before it, so the internal style wins over the series style,
		/// which wins over the plot style, which wins over the global style.
		/// </summary>
		protected virtual void _applyDataPointStyle(IStyle style, IRenderContext context) {
			_OptionUtility._applyStyleOption(style, this._getDefinition()._dvConfigOption.style);
			_OptionUtility._applyDataPointStyleOption(style, this._getDefinition()._plotConfigOption.style);
			_OptionUtility._applyDataPointStyleOption(style, this._getCartesianSeriesDataModel()._seriesStyle());
			_OptionUtility._applyDataPointStyleOption(style, this._internalStyle());
		}

		/// <summary>
		/// Selected or unselected styles apply only when something in the plot area is selected,
		/// and the API selected style goes last so it wins; hover is applied after selection, so
		/// hover overrides it.
		/// </summary>
		protected void _applyDataPointStyleContext(IStyle style, IRenderContext context) {
			if (context.hasSelectionInPlotArea) {
				if (this._isSelected()) {
					_OptionUtility._applyDataPointStyleOption(style, this._getDefinition()._dvConfigOption.selectedStyle);
					_OptionUtility._applyDataPointStyleOption(style, this._getDefinition()._plotConfigOption.selectedStyle);
					_OptionUtility._applyDataPointStyleOption(style, this._internalSelectedStyle());
					if (context.apiSelectedStyle != null) {
						_OptionUtility._applyDataPointStyleOption(style, context.apiSelectedStyle);
					}
				}
				else {
					_OptionUtility._applyDataPointStyleOption(style, this._getDefinition()._dvConfigOption.unselectedStyle);
					_OptionUtility._applyDataPointStyleOption(style, this._getDefinition()._plotConfigOption.unselectedStyle);
					_OptionUtility._applyDataPointStyleOption(style, this._internalUnselectedStyle());
				}
			}
			if (this._isHover()) {
				_OptionUtility._applyDataPointStyleOption(style, this._getDefinition()._plotConfigOption.hoverStyle);
			}
		}
		/// <summary>
		/// The order sets precedence: defaults first, then the color hook, then the configured
		/// options, then selection and hover context.
		/// </summary>
		protected void _applyStyle(IStyle style, IRenderContext context) {
			_StyleUtility._applyStyle(style, this._defaultStyle()); // lowest
			this._applyColor(style);
			this._applyDataPointStyle(style, context); // higher than style option 
			this._applyDataPointStyleContext(style, context); // context
		}

		/// <summary>
		/// Precedence runs internal style, then series style, then plot style, and the global style
		/// is not consulted. A null result makes _renderBackground skip drawing.
		/// </summary>
		public override IColorOption _getStyleBackgroundColor() {
			  // merge background
            IDataPointStyleOption style = this._internalStyle();
            if (style != null && style.backgroundColor != null) {
               return style.backgroundColor;
            }
            style = this._getCartesianSeriesDataModel()._seriesStyle();
            if (style != null && style.backgroundColor != null) {
               return style.backgroundColor;
            }
            style = this._getDefinition()._plotConfigOption.style;
            if (style != null && style.backgroundColor != null) {
               return style.backgroundColor;
            }
            return null;
        }

		public System.Collections.Generic.List<ICartesianPointView> _filterPointViews() {
			var pointViews = this._getCartesianPointViews();
			return pointViews.filter(a => !a._isFiltered());
		}

		/// <summary>
		/// A point is in the viewport when it is not filtered and data scaling has not marked it
		/// FilterOut.
		/// </summary>
		public System.Collections.Generic.List<ICartesianPointView> _viewportPointViews() {
			var pointViews = this._filterPointViews();
			return pointViews.filter(a => a._dataScaleFilteredType != _DataScaleFilteredType.FilterOut);
		}

		/// <summary>
		/// With three or more viewport points, the result is whether the last one connects back to
		/// the first; with two or fewer, the result is true.
		/// </summary>
		public bool _canAppendPointView() {
			var visiblePointViews = this._viewportPointViews();
			if (visiblePointViews.Count > 2) {
				var firstPointView = visiblePointViews[0];
				var lastPointView = visiblePointViews[visiblePointViews.Count - 1];
				return this._getConnectedStatus(lastPointView, firstPointView);
			}
			return true;
		}


		/// <summary>
		/// Negative indexes or an Empty endpoint give false, adjacent indexes or a wrap from the
		/// last index to index 0 give true, and any other pair is decided by the points lying
		/// strictly between the two indexes.
		/// </summary>
		public bool _getConnectedStatus(ICartesianPointView pointView, ICartesianPointView nextPointView) {
			var ownerView = this._ownerView;
			var plotView = ownerView._getCartesianPlotView();
			var showNulls = plotView._showNulls();
			var showNaNs = plotView._showNaNs();

            var currentIndex = pointView._index();
            var nextIndex = nextPointView._index();
			int i;
			if (currentIndex < 0 || nextIndex < 0) {
				return false;
			}

			var previousPointView = this._pointViews.get(currentIndex);
			var nextPoint = this._pointViews.get(nextIndex);
			if (previousPointView._dataScaleFilteredType == _DataScaleFilteredType.Empty) {
				return false;
			}
			if (nextPoint._dataScaleFilteredType == _DataScaleFilteredType.Empty) {
				return false;
			}

			if(currentIndex + 1 == nextIndex) {
				return true;
			}
			if (currentIndex == _pointViews.Count - 1 && nextIndex == 0) {
				return true;
			}

			// When currentIndex is greater than nextIndex, the range wraps past the end; with six
			// points, current 4 and next 1 check indexes 5 and 0, while current 1 and next 4 check
			// 2 and 3.
			var arr = new List<int>();
			if(currentIndex>nextIndex){
				for (i=currentIndex+1;i<_pointViews.Count;i++){
					arr.push(i);
				}
				for (i=0;i<nextIndex;i++){
					arr.push(i);
				}
			}
			else {
				for(i=currentIndex+1;i<nextIndex;i++){
					arr.push(i);
				}
			}

			// An Empty point in between always breaks the connection, and points with no display
			// value are skipped. A null or NaN value breaks the connection only when the plot
			// shows that kind of value as a gap, and range points also have their previous value
			// checked the same way.
			foreach(var index in arr){
				var p = this._pointViews.get(index);
				if (p._dataScaleFilteredType == _DataScaleFilteredType.Empty) {
					return false;
				}
				var v = p._getDisplayValue();
				if(v==null){
					continue;
				}
				if(v.value == null && showNulls == ShowNulls.Gaps) {
					return false;
				}
				if(Functions.isNaN(v.value) && showNaNs == ShowNulls.Gaps) {
					return false;
				}
				if(p._isRangePointView()){
					if(v.previous == null && showNulls == ShowNulls.Gaps) {
						return false;
					}
					if(Functions.isNaN(v.previous) && showNaNs == ShowNulls.Gaps) {
						return false;
					}
				}
			}
			return true;
		}

		public override global::GrapeCity.DataVisualization.Options.ISeriesStyleOption _getSeriesStyle() {
			return this._dataModel._seriesStyle();
		}

		public override IDetailValue _getDetailValue() {
			return this._dataModel._detailValue();
		}

		/// <summary>
		/// A filtered series is never visible, whatever the base class would report.
		/// </summary>
		public override bool _isVisible() {
			if (this._isFiltered()) {
				return false;
			}
			return base._isVisible();
		}

		public ICartesianSeriesDataModel _getCartesianSeriesDataModel() {
			return this._dataModel;
		}

		public ICartesianGroupView _getCartesianGroupView() {
			return this._ownerView;
		}

		public System.Collections.Generic.List<ICartesianPointView> _getCartesianPointViews() {
			return this._pointViews.asArray<ICartesianPointView>();
		}

		public bool _hasSelectedPointView() {
			foreach (var pointView in this._pointViews) {
				if (pointView._isSelected()) {
					return true;
				}
			}
			return false;
		}



		/// <summary>
		/// The name ICartesianSeriesModel resolves to this view, and any other name is handled by
		/// the base class.
		/// </summary>
		public override IQueryInterface queryInterface(string name) {
			if (name == "ICartesianSeriesModel") {
				return this;
			}
			return base.queryInterface(name);
		}
	}
}
