/*
 * Lays out an XY cartesian coordinate system inside a given rectangle. It first resolves the
 * padding from the layout option, or from a default of 10% left and right and 60 pixels top and
 * bottom, and subtracts it to get the plot rectangle. It then assigns pixel ranges to every axis
 * scale. Only after that does it measure and place each vertical axis and then each horizontal
 * axis, because axes anchored at an origin read another axis's scale. A single _Padding object is
 * shared across those axis layouts and shrinks as each axis claims space, so later axes are
 * stacked further out.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Options;

	/// <summary>
	/// _EChartXyCartesianCoordinateSystemViewLayoutPolicy负责XY坐标系的布局。
	/// </summary>
	public class _EChartXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>{
		private readonly ICoordinateSystemLayoutOption layoutOption;
		public _EChartXyCartesianCoordinateSystemViewLayoutPolicy(ICoordinateSystemLayoutOption layoutOption){
			this.layoutOption = layoutOption;
		}

		/// <summary>
		/// Views that are not both cartesian and XY cartesian yield null.
		/// </summary>
		protected override IXyCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view){
			if(view is ICartesianCoordinateSystemView && view is IXyCartesianCoordinateSystemView){
				return view as IXyCartesianCoordinateSystemView;
			}else{
				return null;
			}
		}

		protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IXyCartesianCoordinateSystemView coordinateSystemView,IRender render,IRenderContext context,IRectangle rectangle){
			// Only the first element of each list serves as the base axis for anchoring the
			// opposite-direction axes.
			List<ILineAxisView> horizontalAxisViews = ArrayExtension.asArray<ILineAxisView>(coordinateSystemView._getHorizontalAxisViews());
			List<ILineAxisView> verticalAxisViews = ArrayExtension.asArray<ILineAxisView>(coordinateSystemView._getVerticalAxisViews());
			IPaddingOption padding = this.layoutOption.padding;
			// Absolute pixel padding: percentage values are multiplied by the rectangle's width
			// (left and right) or height (top and bottom). For example, a 1000x500 rectangle with
			// the default option gives left and right 100 and top and bottom 60, leaving an
			// 800x380 plot area.
			_Padding defaultPaddingValue;
			if(padding == null){
				IPaddingOption paddingOption = new _CoordinateSystemPaddingOption(null,false);
				paddingOption.left = _ValueOptionExtension._percentageValueOption(0.1);
				paddingOption.right = _ValueOptionExtension._percentageValueOption(0.1);
				paddingOption.top = _ValueOptionExtension._pixelValueOption(60);
				paddingOption.bottom = _ValueOptionExtension._pixelValueOption(60);
	
				double leftValue = paddingOption.left.type == ValueOptionType.Percentage?rectangle.width * paddingOption.left.value:paddingOption.left.value;
				defaultPaddingValue = new _Padding(leftValue,
					paddingOption.top.type == ValueOptionType.Percentage?rectangle.height * paddingOption.top.value:paddingOption.top.value,
					paddingOption.right.type == ValueOptionType.Percentage?rectangle.width * paddingOption.right.value:paddingOption.right.value,
					paddingOption.bottom.type == ValueOptionType.Percentage?rectangle.height * paddingOption.bottom.value:paddingOption.bottom.value);
			}else{
				double left;
				if(padding.left.type == ValueOptionType.Percentage){
					left = rectangle.width * padding.left.value;
				}else{
					left = padding.left.value;
				}
				
				defaultPaddingValue = new _Padding(left,
					padding.top.type == ValueOptionType.Percentage?rectangle.height * padding.top.value:padding.top.value,
					padding.right.type == ValueOptionType.Percentage?rectangle.width * padding.right.value:padding.right.value,
					padding.bottom.type == ValueOptionType.Percentage?rectangle.height * padding.bottom.value:padding.bottom.value);
			}
			// The plot area without any axis space.
			IRectangle plotLogicRect = _calcLayoutRect(rectangle,defaultPaddingValue);
			IRectangle horizontalAxisViewRect = null;
			IRectangle verticalAxisViewRect = null;
			// When scrolling, the scale ranges span an enlarged virtual area rather than the
			// visible plot. For example, a plot width of 800 with a _horizontalViewSize of 0.5
			// gives a scaled width of 1600.
			if(coordinateSystemView._canScroll()){
				double scaledWidth;
				double scaledHeight;
	
				{
					scaledWidth = plotLogicRect.width / coordinateSystemView._horizontalViewSize;
					scaledHeight = plotLogicRect.height / coordinateSystemView._verticalViewSize;
	
					Rect scaledRect = new Rect( 
						plotLogicRect.left,
						plotLogicRect.top,
						scaledWidth,
						scaledHeight 
					);
	
					// Ranges are set on the scaled rectangle. The visible plot rectangle is still
					// returned and used as the horizontal-axis rectangle.
					this._setParsedSize(coordinateSystemView,rectangle,scaledRect,render,true);
	
					horizontalAxisViewRect = plotLogicRect;
					verticalAxisViewRect = scaledRect;		
				}
			}else{
				this._setParsedSize(coordinateSystemView,rectangle,plotLogicRect,render,true);
				horizontalAxisViewRect = plotLogicRect;
				verticalAxisViewRect = plotLogicRect;
			}
	
			// Vertical axes are laid out before horizontal ones, and both loops share
			// defaultPaddingValue. Padding consumed by the vertical axes therefore changes where
			// later vertical axes are placed.
			foreach(ILineAxisView vAxisView in verticalAxisViews){
				this._layoutVerticalAxisView(vAxisView,render,rectangle,context,defaultPaddingValue,verticalAxisViewRect,plotLogicRect,ArrayExtension.get(horizontalAxisViews,0));
			}
			foreach(ILineAxisView hAxisView in horizontalAxisViews){
				this._layoutHorizontalAxisView(hAxisView,render,rectangle,context,defaultPaddingValue,verticalAxisViewRect,plotLogicRect,ArrayExtension.get(verticalAxisViews,0));
			}
	
			// The vertical-axis rectangle is the scaled one when scrolling, and otherwise both
			// entries are the same plot rectangle.
			return new _CoordinateSystemLayoutResult(verticalAxisViewRect,horizontalAxisViewRect);
		}

		/// <summary>
		/// The range runs from bottom to top, so the start of the scale maps to the lower pixel
		/// edge. scaleDirty chooses between _setRange and _internalSetRange.
		/// </summary>
		protected void _setVerticalAxisRange(ILineAxisView verticalAxisView, IRectangle plotLogicRect, bool scaleDirty) {
			if(scaleDirty){
				verticalAxisView._scaleModel._setRange(new List<double>{plotLogicRect.bottom,plotLogicRect.top});
			}else{
				verticalAxisView._scaleModel._internalSetRange(new List<double>{plotLogicRect.bottom,plotLogicRect.top});
			}
		}

		/// <summary>
		/// The range runs from left to right pixel edge. This method is virtual, so subclasses may
		/// map the horizontal range differently.
		/// </summary>
		protected virtual void _setHorizontalAxisRange(ILineAxisView horizontalAxisView, IRectangle plotLogicRect, bool scaleDirty) {
			if(scaleDirty){
				horizontalAxisView._scaleModel._setRange(new List<double>{plotLogicRect.left,plotLogicRect.right});
			}else{
				horizontalAxisView._scaleModel._internalSetRange(new List<double>{plotLogicRect.left,plotLogicRect.right});
			}
		}

		/// <summary>
		/// Insets the rectangle by the padding. If the padding exceeds the available size, the
		/// result collapses to zero width or height, centred in the overlap. For example, with
		/// width 1000 and left and right padding of 600, width is -200, so left becomes
		/// rectangle.left + 500 and width 0.
		/// </summary>
		protected IRectangle _calcLayoutRect(IRectangle rectangle,IPadding padding){
			double left = rectangle.left + padding._getLeft();
			double top = rectangle.top + padding._getTop();
			double width = rectangle.width - padding._getLeft() - padding._getRight();
			double height = rectangle.height - padding._getTop()- padding._getBottom();
			if(width < 0){
				left -= -width / 2;
				width = 0;
			}
			if(height < 0){
				top -= -height/2;
				height = 0;
			}
			return new Rect(left,top,width,height);
		}

		/// <summary>
		/// Places one horizontal axis. An axis with an actual origin and a base vertical axis is
		/// pinned to the pixel row where that origin maps on the vertical scale. Otherwise the axis
		/// sits just outside the current padded plot edge and reduces the shared padding by its
		/// height, so the next axis at the same side stacks further out.
		/// </summary>
		protected virtual void _layoutHorizontalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context,_Padding padding, IRectangle plotLogicRect, IRectangle plotRect, ILineAxisView verticalBaseAxisView){
			Size size = new Size(plotLogicRect.width,rectangle.height);
			List<double> hSizeResult = this._getHorizontalAxisViewHeight(axisView,size,render);
			double axisSizeHeight = hSizeResult[0];
			double otherAxisSizeHeight = hSizeResult[1];
			double? axisActualOrigin = axisView._getAcutalOrigin();
			Position axisPosition = axisView.getViewPosition();
			Position otherSidePosition = axisView.getLabelPosition();
			bool hasOtherSide = axisView._hasOtherSide();
			// Computed before this axis adjusts the padding, so it reflects space already taken by
			// earlier axes.
			IRectangle tempRect = this._calcLayoutRect(rectangle,padding);
			double? xLocation = null;
	
			if(axisActualOrigin != null && verticalBaseAxisView != null)
			{
				xLocation = verticalBaseAxisView._scaleModel._value(axisActualOrigin);
			}
	
			// The top edge is a placeholder that the position checks below replace. Positions
			// other than Top or Bottom keep it at 0.
			Rect actualRect = new Rect(plotLogicRect.left,0,plotLogicRect.width,axisSizeHeight);
			Rect otherSideActualRect = hasOtherSide?new Rect(plotLogicRect.left,0,plotLogicRect.width,otherAxisSizeHeight):null;
	
			if(xLocation != null){
				// A Top axis ends at the origin line; a Bottom axis starts there. Pinned axes
				// consume no padding.
				if(axisPosition == Position.Top){
					actualRect.top = xLocation.Value - axisSizeHeight;
				}
				else if(axisPosition == Position.Bottom){
					actualRect.top = xLocation.Value;
				}
			}else{
				if(axisPosition == Position.Top){
					actualRect.top = tempRect.top - axisSizeHeight;
					padding._top -= axisSizeHeight;
				}
				else if(axisPosition == Position.Bottom){
					actualRect.top = tempRect.bottom;
					padding._bottom -= axisSizeHeight;
				}
			}
			// The other-side part always goes to the padded edge and consumes padding, even when
			// the main part is pinned to an origin.
			if(otherSideActualRect != null){
				if(otherSidePosition == Position.Top){
					otherSideActualRect.top = tempRect.top - otherAxisSizeHeight;
					padding._top -= otherAxisSizeHeight;
				}
				else if(otherSidePosition == Position.Bottom){
					otherSideActualRect.top = tempRect.bottom;
					padding._bottom -= otherAxisSizeHeight;
				}
			}
			// These context values are only valid during the _layout call and are cleared
			// afterwards so later layouts don't see them.
			context._lineCartesianCoordinateSystemContent = new Rect(plotLogicRect.left,plotLogicRect.top,plotLogicRect.width,plotRect.height);
			if(hasOtherSide){
				context._otherSideRect = otherSideActualRect;
				axisView._layout(render,actualRect,context);
				context._otherSideRect = null;
			}else{
				axisView._layout(render,actualRect,context);
			}
	
			context._lineCartesianCoordinateSystemContent = null;
		}
		/// <summary>
		/// Mirrors the horizontal case on the left and right sides. The origin maps through the
		/// first horizontal axis's scale to a pixel column. Axes without an origin are placed
		/// outside the padded left or right edge, and their width is subtracted from the shared
		/// padding.
		/// </summary>
		protected virtual void _layoutVerticalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, _Padding padding, IRectangle plotLogicRect, IRectangle plotRect, ILineAxisView horizontalBaseAxisView) {
			Size size = new Size(rectangle.width,plotLogicRect.height);
			List<double> vSizeResult = this._getVerticanAxisViewWidth(axisView,size,render);
			double axisSizeWidth = vSizeResult[0];
			double otherAxisSizeWidth = vSizeResult[1];
			
			double? axisActualOrigin = axisView._getAcutalOrigin();
			Position axisPosition = axisView.getViewPosition();
			Position otherSidePosition = axisView.getLabelPosition();
			bool hasOtherSide = axisView._hasOtherSide();
			IRectangle tempRect = this._calcLayoutRect(rectangle,padding);
			double? yLocation = null;
			// Without a base horizontal axis, yLocation stays null and the axis falls back to edge
			// placement.
			if(axisActualOrigin != null)
			{
				if(horizontalBaseAxisView != null)
				{
					yLocation = horizontalBaseAxisView._scaleModel._value(axisActualOrigin);
				}
			}
			Rect actualRect1 = new Rect(0,plotLogicRect.top,plotLogicRect.height,axisSizeWidth);
			Rect otherSideActualRect1 = hasOtherSide?new Rect(0,plotLogicRect.top,plotLogicRect.height,otherAxisSizeWidth):null;
	
			// A Left axis ends at the origin column; a Right axis starts there.
			if(yLocation != null){
				if(axisPosition == Position.Left){
					actualRect1.left = yLocation.Value - axisSizeWidth;
				}
				else if(axisPosition == Position.Right){
					actualRect1.left = yLocation.Value;
				}
			}else{
				if(axisPosition == Position.Left){
					actualRect1.left = tempRect.left - axisSizeWidth;
					padding._left -= axisSizeWidth;
				}
				else if(axisPosition == Position.Right){
					actualRect1.left = tempRect.right;
					padding._right -= axisSizeWidth;
				}
			}
	
			// As with the main part, the other-side width is always taken from the padding at the
			// chosen side.
			if(otherSideActualRect1 != null){
				if(otherSidePosition == Position.Left){
					otherSideActualRect1.left = tempRect.left - otherAxisSizeWidth;
					padding._left -= otherAxisSizeWidth;
				}
				else if(otherSidePosition == Position.Right){
					otherSideActualRect1.left = tempRect.right;
					padding._right -= otherAxisSizeWidth;
				}
			}
	
			// Carries the full plot width together with the (possibly scaled) plot height for the
			// duration of the axis layout.
			context._lineCartesianCoordinateSystemContent = new Rect(plotLogicRect.left,plotLogicRect.top,plotRect.width,plotLogicRect.height);
			if(hasOtherSide){
				context._otherSideRect = otherSideActualRect1;
				axisView._layout(render,actualRect1,context);
				context._otherSideRect = null;
			}else{
				axisView._layout(render,actualRect1,context);
			}
	
			context._lineCartesianCoordinateSystemContent = null;
		}

		/// <summary>
		/// Returns [axis height, other-side height]. The axis is measured against a suggested
		/// height. With an other side, only the lines' height counts, capped at the suggestion, and
		/// the labels' height is returned separately. Without one, the whole measured height is
		/// capped. A forced height then overrides the result, and a forced maximum caps it last, so
		/// the maximum wins over a larger forced height.
		/// </summary>
		protected List<double> _getHorizontalAxisViewHeight(ILineAxisView hAxisView,ISize availableSize,IRender render){
			double? forceHeight = null;
			double height;
			double otherAxisSizeHeight;
			IAxisViewMetricsResult axisSize;
			double? forceMaxSize = null;
			double suggestHeight;
	
			height = 0;
			otherAxisSizeHeight = 0;
			suggestHeight = hAxisView._getSuggestHeight(availableSize.height);
			axisSize = hAxisView._measure(render,new Size(availableSize.width,suggestHeight));
			if(hAxisView._hasOtherSide()){
				if(axisSize._linesSize.height > suggestHeight){
					height = suggestHeight;
				}else{
					height = axisSize._linesSize.height;
				}
				otherAxisSizeHeight = axisSize._lablesSize.height;
			}else{
				height = axisSize.Size.height > suggestHeight?suggestHeight:axisSize.Size.height;
			}
			forceHeight = hAxisView._getForceHeight(availableSize.height);
			if(forceHeight != null){
				height = forceHeight.Value;
			}
			forceMaxSize = hAxisView._getForceMaxHeight(availableSize.height);
			if(forceMaxSize != null && height > forceMaxSize.Value){
				height = forceMaxSize.Value;
			}
				
			return new List<double>{height,otherAxisSizeHeight};
		}

		/// <summary>
		/// Returns [axis width, other-side width], following the same steps as the horizontal case:
		/// the measured value is capped by the suggested width, overridden by a forced width, and
		/// finally capped by a forced maximum width.
		/// </summary>
		protected List<double> _getVerticanAxisViewWidth(ILineAxisView vAxisView,ISize availableSize,IRender render){
			double? forceWidth = null;
			double width;
			double otherAxisSizeWidth;
			IAxisViewMetricsResult axisSize;
			double? forceMaxWidth = null;
			double suggestWidth;
	
			width = 0;
			otherAxisSizeWidth = 0;
			suggestWidth = vAxisView._getSuggestWidth(availableSize.width);
			axisSize = vAxisView._measure(render,new Size(suggestWidth,availableSize.height));
			if(vAxisView._hasOtherSide()){
				if(axisSize._linesSize.height > suggestWidth){
					width = suggestWidth;
				}else{
					width = axisSize._linesSize.height;
				}
				otherAxisSizeWidth = axisSize._lablesSize.height;
			}else{
				width = axisSize.Size.height > suggestWidth?suggestWidth:axisSize.Size.height;
			}
			forceWidth = vAxisView._getForceWidth(availableSize.width);
			if(forceWidth != null){
				width = forceWidth.Value;
			}
			forceMaxWidth = vAxisView._getForceMaxWidth(availableSize.width);
			if(forceMaxWidth != null && width > forceMaxWidth.Value){
				width = forceMaxWidth.Value;
			}
	
			return new List<double>{width,otherAxisSizeWidth};
		}

		/// <summary>
		/// Pushes the plot rectangle's pixel extents into every axis scale. This must run before
		/// any axis layout that maps an origin through a base axis's _scaleModel.
		/// </summary>
		private void _setParsedSize(
			IXyCartesianCoordinateSystemView coordinateSystemView,
			IRectangle rectangle,
			IRectangle plotRect,
			IRender render,
			bool scaleDirty){

			// Each axis view is cast to ILineAxisView before its range is set.
			foreach(IAxisView verticalAxisView in coordinateSystemView._getVerticalAxisViews()){
				this._setVerticalAxisRange((ILineAxisView)verticalAxisView, plotRect, scaleDirty);
			}

			foreach(IAxisView horizontalAxisView in coordinateSystemView._getHorizontalAxisViews()){
				this._setHorizontalAxisRange((ILineAxisView)horizontalAxisView, plotRect, scaleDirty);
			}
		}
	}
}
