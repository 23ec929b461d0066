/*
 * Measures, lays out, draws and hit-tests a chart legend made of a title view and a content view,
 * where the content view comes from a subclass. Most settings resolve by checking this legend's
 * option first, then the plot-area legend option, then the config-level legend option. Measuring
 * sizes the title, measures the content in the space left over and records that size in
 * _contentLogicSize, then adds the title back. Layout runs after that and uses it to place the
 * title and content and to fill in _innerContentRectangle and _innerContentSize. The scroll
 * members read those two values, and layout also rebuilds the scrollable container. Drawing paints
 * the border and background, then draws a clipped group whose callback renders the title and
 * content.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Components;
using System;
using System.Collections.Generic;
using TS = GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _LegendView : _BorderedRectangleView<IPlotAreaView>, ILegendView, IScrollableContainerOwner, ILegendModel, IShapeModel
	{
		/// <summary>
		/// Group name passed to render.drawGroup in _drawView.
		/// </summary>
		readonly string _group = "gcdv-legend";

		/// <summary>
		/// Gap between the title and the content, returned by the base _titleSpace.
		/// </summary>
		const int _minGroupSize = 10;

		/// <summary>
		/// Tolerance used by _canScroll: content must exceed the visible rectangle by at least 0.5
		/// in one dimension. For example, a content width of 100.4 against a rectangle width of 100
		/// does not scroll.
		/// </summary>
		const double _borderWidthBias = 0.5;

		readonly ILegendTitleView _legendTitleView;

		/// <summary>
		/// Created on first use by _contentView.
		/// </summary>
		ILegendContentView _legendContentView;

		/// <summary>
		/// Set only at the end of _layoutInnerContent; _canScroll, _createScrollbar and
		/// _isHitTested read it, so they need a layout to have run first.
		/// </summary>
		IRectangle _innerContentRectangle;

		/// <summary>
		/// Content size including any group paddings added during layout; _getScrollContentSize
		/// hands out clones of it.
		/// </summary>
		ISize _innerContentSize;

		/// <summary>
		/// Disposed and rebuilt on every layout, dropped when nothing is visible, and released by
		/// dispose.
		/// </summary>
		IScrollableContainer _scrollableContainer;

		readonly int _kind;

		readonly ILegendDataModel _dataModel;

		ISize _titleSize;

		/// <summary>
		/// Content size from the last measure, without the title; layout starts its group size from
		/// it.
		/// </summary>
		protected ISize _contentLogicSize;

		Options.ILegendOption _legendOption;

		/// <summary>
		/// Set through _internalParentView and returned by _legendListView; _scrollable and
		/// vertical title measuring read it.
		/// </summary>
		ILegendListView _parentView;

		protected abstract ILegendContentView _createContentView();

		public _LegendView(IPlotAreaView plotAreaView, ILegendDataModel data, Options.ILegendOption option, int kind)
			: base(plotAreaView)
		{
			// The option is stored before the title view is built with this instance.
			_option = option;
			_legendTitleView = _createTitleView();
			_dataModel = data;
			_kind = kind;
		}

		protected ILegendTitleView _createTitleView()
		{
			return new _LegendTitleView(this);
		}

		public ILegendDataModel _getDataModel()
		{
			return _dataModel;
		}

		public ISize titleSize { get => _titleSize; set => _titleSize = value; }

		/// <summary>
		/// Passes the config-level, plot-area-level and this legend's option to _LegendUtility,
		/// which combines them into one legends option.
		/// </summary>
		public Options.ILegendsOption _legendsOption()
		{
			return _LegendUtility._mergeOptions(
				_getPlotAreaView()._getDefinition()._dvConfigOption.legend,
				_getPlotAreaView()._getDefinition()._plotAreaOption.legend,
				_option);
		}

		/// <summary>
		/// Left and Right are vertical, while Top, Bottom, None and any other position are
		/// horizontal. A Floating legend counts as vertical unless its group orientation is
		/// Horizontal.
		/// </summary>
		public bool _isVertical()
		{
			switch (position)
			{
				case Options.LegendPosition.Floating:
					return _legendsOption().groupOrientation != Orientation.Horizontal;
				case Options.LegendPosition.Left:
					return true;
				default:
					return position == Options.LegendPosition.Right;
			}
		}

		public virtual Options.IMarginOption _margin()
		{
			Options.IMarginOption margin;
			// The default puts 20 in the second and fourth slots for a vertical legend and in the
			// first and third for a horizontal one. After that, each non-null margin replaces the
			// previous value, so this legend's margin beats the plot area's, which beats the
			// config's.
			if (_isVertical())
				margin = _MarginUtility._buildMargin(
					0, 20, 0, 20
				);
			else
				margin = _MarginUtility._buildMargin(
					20, 0, 20, 0
				);
			if (_getPlotAreaView()._getDefinition()._dvConfigOption.legend.margin != null)
				margin = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.margin;
			if (_getPlotAreaView()._getDefinition()._plotAreaOption.legend.margin != null)
				margin = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.margin;
			if (_option.margin != null)
				margin = _option.margin;
			return margin;
		}

		/// <summary>
		/// Alignment matters only for a scrollable legend; a null result makes _horizontalMovement
		/// return 0.
		/// </summary>
		protected Options.HAlign? _contentHAlign()
		{
			if (!_scrollable())
				return null;
			return _option.hAlign;
		}

		protected Options.VAlign? _contentVAlign()
		{
			if (!_scrollable())
				return null;
			return _option.vAlign;
		}

		public Options.LegendPosition position
		{
			get
			{
				return _position();
			}
		}

		/// <summary>
		/// Always null here, so the legend gives no ellipsis width.
		/// </summary>
		public double? _ellipsize()
		{
			return null;
		}

		/// <summary>
		/// Answers with itself for the two model interfaces and with null for every other name,
		/// without asking the base class.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "ILegendModel":
					return this;
				case "IShapeModel":
					return this;
				default:
					return null;
			}
		}

		public IShape _shape()
		{
			return new _RectangleShape(
				_getRectangle().center.x, _getRectangle().center.y, _getRectangle().width, _getRectangle().height, 0);
		}

		public Options.Position _titlePosition()
		{
			// Takes the first non-null title position from this legend, the plot area and the
			// config, and falls back to Top.
			var titlePosition = _option.titlePosition
				?? _getPlotAreaView()._getDefinition()._plotAreaOption.legend.titlePosition
				?? _getPlotAreaView()._getDefinition()._dvConfigOption.legend.titlePosition;
			return _NativeExtension._toNonNullEnum(titlePosition, Options.Position.Top);
		}

		public Options.LegendPosition _position()
		{
			// Same lookup order as the title position, falling back to Right.
			var legendPosition = _option.position
				?? _getPlotAreaView()._getDefinition()._plotAreaOption.legend.position
				?? _getPlotAreaView()._getDefinition()._dvConfigOption.legend.position;
			return _NativeExtension._toNonNullEnum(legendPosition, Options.LegendPosition.Right);
		}

		protected ILegendTitleView _titleView()
		{
			return _legendTitleView;
		}

		public ILegendContentView _contentView()
		{
			if (_legendContentView == null)
			{
				_legendContentView = _createContentView();
			}
			return _legendContentView;
		}

		/// <summary>
		/// Virtual gap between the title and the content; the base returns _minGroupSize.
		/// </summary>
		protected virtual double _titleSpace()
		{
			return _minGroupSize;
		}

		protected override Options.IPaddingOption _paddings()
		{
			// Takes the first non-null padding from this legend, the plot area and the config.
			// With none set, the default puts 20 in slots that depend on orientation, the reverse
			// of the pairs in _margin.
			var result = _option.padding
				?? _getPlotAreaView()._getDefinition()._plotAreaOption.legend.padding
				?? _getPlotAreaView()._getDefinition()._dvConfigOption.legend.padding;
			if (result != null)
				return result;
			if (!_isVertical())
				return _PaddingUtility._buildPadding(
					null, new double?(20), null, new double?(20)
				);
			return _PaddingUtility._buildPadding(
				new double?(20), null, new double?(20), null
			);
		}

		public string title
		{
			get
			{
				return _title();
			}
		}

		/// <summary>
		/// Exposes the integer kind from the constructor as a double.
		/// </summary>
		public double kind
		{
			get
			{
				return _kind;
			}
		}

		/// <summary>
		/// Base title is empty; subclasses override it to supply text.
		/// </summary>
		public virtual string _title()
		{
			return "";
		}

		/// <summary>
		/// Worked example with the title on Top: for a suggested size of 200x300 and a title of
		/// 80x20, the content gets a height of 300-20-10=270. If the content measures 150x100, the
		/// result is 150x130. A title 180 wide would widen it to 180x130.
		/// </summary>
		protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
		{
			// A legend with position None takes no space.
			if (_position() == Options.LegendPosition.None)
				return new _RectangleViewMetricsResult(new Size(0, 0));

			render.beginTransform();
			var size = _measureLegendTitle(render, suggestedSize);
			titleSize = size.clone();
			// Cloned so the shrinking below does not change the caller's size object.
			suggestedSize = suggestedSize.clone();
			var position = _titlePosition();
			switch (position)
			{
				case Options.Position.Left:
				case Options.Position.Right:
					if (size.width > 0)
					{
						suggestedSize.width -= size.width + _titleSpace();
					}
					break;
				case Options.Position.Top:
				case Options.Position.Bottom:
					if (size.height > 0)
					{
						suggestedSize.height -= size.height + _titleSpace();
					}
					break;
			}

			var result = _contentView()._measure(render, suggestedSize);
			// Cloned before the title's share is added, so it keeps the content-only size.
			_contentLogicSize = result.Size.clone();

			position = _titlePosition();

			switch (position)
			{
				case Options.Position.Left:
				case Options.Position.Right:
					if (size.width > 0)
					{
						result.Size.width += size.width + _titleSpace();
					}
					if (result.Size.height < size.height)
					{
						result.Size.height = size.height;
					}
					break;
				case Options.Position.Top:
				case Options.Position.Bottom:
					if (size.height > 0)
					{
						result.Size.height += size.height + _titleSpace();
					}
					if (result.Size.width < size.width)
					{
						result.Size.width = size.width;
					}
					break;
			}
			render.restoreTransform();
			return result;
		}

		/// <summary>
		/// A horizontal legend measures its title against the suggested size as is. A vertical one
		/// first limits the width to the group width settings of the legend list.
		/// </summary>
		protected ISize _measureLegendTitle(IRender render, ISize suggestedSize)
		{
			var size = suggestedSize.clone();
			if (!_isVertical())
				return _titleView()._measure(render, size).Size;

			var maxWidth = default(double?);
			var groupWidth = _legendListView()._groupWidth();
			var groupMaxWidth = _legendListView()._groupMaxWidth();
			// With a max group width set, the title width is the smaller of that maximum and space
			// left; otherwise any group width is used as is.
			if (groupMaxWidth.HasValue)
			{
				maxWidth = TS.Math.min(groupMaxWidth, size.width);
			}
			else if (groupWidth.HasValue)
			{
				maxWidth = groupWidth;
			}

			// Unless the text is clipped, the title width is forced to the chosen maximum, or to
			// the plot-area width when there is none, and then reduced by the stroke and padding.
			if (_titleView()._textOverflow() != Options.TextOverflow.Clip)
			{
				if (maxWidth.HasValue)
					size.width = (double)maxWidth.Value;
				else
					size.width = _getPlotAreaView()._getRectangle().width;
				size = _calculateMeasureSize(render, size, _titleView()._textOverflow());
			}
			return _titleView()._measure(render, size).Size;
		}

		/// <summary>
		/// Subtracts the stroke on both sides and the paddings. Example: a width of 200, a stroke
		/// of 1 and left and right paddings of 20 give 200-2-40=158.
		/// </summary>
		public ISize _calculateMeasureSize(IRender render, ISize size, Options.TextOverflow overflow)
		{
			size = size.clone();
			var _stroke = render.strokeWidth;
			if (_stroke > 0)
			{
				_stroke = render.strokeWidth;
				size.width -= 2 * (double)_stroke.Value;
				size.height -= 2 * (double)_stroke.Value;
			}
			var padding = _paddings();
			if (padding != null)
			{
				size.width -= padding.left.value + padding.right.value;
				size.height -= padding.top.value + padding.bottom.value;
			}
			return size;
		}

		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			_layoutInnerContent(render, rectangle, context);
		}

		/// <summary>
		/// The border style is applied inside a transform so that _calculateInnerRectangle sees the
		/// current stroke. The transform is then restored so the render state outside is unchanged.
		/// </summary>
		private IRectangle _updateInnerRectangle(IRender render, IRectangle rectangle)
		{
			render.beginTransform();
			_applyBorderStyle(render);
			IRectangle result =
			_calculateInnerRectangle(render, rectangle);
			render.restoreTransform();
			return result;
		}

		/// <summary>
		/// Visible area of a scrollable legend: the part of the legend list that lies inside the
		/// plot area.
		/// </summary>
		private IRectangle _legendListViewRectangle()
		{
			return _RectangleUtility._intersectionOfRectangle(
				_legendListView()._getRectangle(),
				_getPlotAreaView()._getRectangle()
				);
		}

		/// <summary>
		/// Positions the title and content inside the visible rectangle, then records the inner
		/// content rectangle and size that the scroll members use.
		/// </summary>
		protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			if (_position() == Options.LegendPosition.None)
				return;

			render.beginTransform();
			rectangle = _getRectangle();
			rectangle = _updateInnerRectangle(render, rectangle);
			// Scrollable legends are clipped to the visible part of the list.
			if (_scrollable())
				rectangle = _RectangleUtility._intersectionOfRectangle(_legendListViewRectangle(), rectangle);

			// Nothing is visible, so the old container is dropped and the transform begun above is
			// restored before returning.
			if (rectangle.height <= 0 || rectangle.width <= 0)
			{
				if (_scrollableContainer != null)
				{
					_scrollableContainer.dispose();
					_scrollableContainer = null;
				}
				render.restoreTransform();
				return;
			}

			// The full legend size from the context, put at the origin, gives the unclipped
			// content size, which can be larger than the visible rectangle.
			var outerSize = context._originalLegendSize;
			var updatedInnerRectangle =
				_updateInnerRectangle(render, new Rect(0, 0, outerSize.width, outerSize.height));
			ISize contentSize = outerSize.clone();
			contentSize.width = updatedInnerRectangle.width;
			contentSize.height = updatedInnerRectangle.height;
			// Only scrollable legends shift by hAlign and vAlign; the others start at the
			// rectangle's corner.
			IRectangle contentRect = new Rect(
				rectangle.left + _horizontalMovement(contentSize, rectangle.size),
				rectangle.top + _verticalMovement(contentSize, rectangle.size),
				contentSize.width,
				contentSize.height
			);

			// When the content is larger than the visible area, the title's frame is cut to that
			// area so the title stays in view.
			IRectangle titleRect = contentRect.clone();
			if (contentRect.width > rectangle.width)
			{
				titleRect.left = rectangle.left;
				titleRect.width = rectangle.width;
			}
			if (contentRect.height > rectangle.height)
			{
				titleRect.top = rectangle.top;
				titleRect.height = rectangle.height;
			}

			var position = _titlePosition();
			ISize titleSize = _titleView()._measure(render, rectangle.size).Size;
			switch (position)
			{
				case Options.Position.None:
					titleSize = new Size(0, 0);
					titleRect = new Rect(titleRect.left, titleRect.top, titleSize.width, titleSize.height);
					break;
				case Options.Position.Left:
					// A Left title sits at the left edge, centred vertically. For example, a frame
					// with top 0 and height 100 and a title 20 high gives a title top of 40.
					titleRect = new Rect(
						titleRect.left,
						titleRect.top + (titleRect.height - titleSize.height) / 2,
						titleSize.width,
						titleSize.height
					);
					break;
				case Options.Position.Top:
					titleRect = new Rect(
						titleRect.left + (titleRect.width - titleSize.width) / 2,
						titleRect.top,
						titleSize.width,
						titleSize.height
					);
					break;
				case Options.Position.Right:
					titleRect = new Rect(
						titleRect.left + (titleRect.width - titleSize.width),
						titleRect.top + (titleRect.height - titleSize.height) / 2,
						titleSize.width,
						titleSize.height
					);
					break;
				case Options.Position.Bottom:
					titleRect = new Rect(
						titleRect.left + (titleRect.width - titleSize.width) / 2,
						titleRect.top + (titleRect.height - titleSize.height),
						titleSize.width,
						titleSize.height
					);
					break;
			}

			_titleView()._layout(render, titleRect, context);
			var titleSpace = _titleSpace();
			// Without a visible title there is no gap either.
			if (titleRect.width == 0 || titleRect.height == 0)
				titleSpace = 0;

			// Near edges start from the content rectangle and far edges from the visible
			// rectangle; the title then pushes one of them inward.
			double left = contentRect.left;
			double top = contentRect.top;
			double right = rectangle.right;
			double bottom = rectangle.bottom;
			ISize groupSize = _contentLogicSize.clone();
			var groupPadding = _paddings();
			IRectangle lastContentRectangle = contentRect.clone();

			// Example: a Left title 50 wide at left 10 with a gap of 10 moves the content's left
			// edge to 70 and makes it 60 narrower.
			switch (position)
			{
				case Options.Position.Left:
					left = titleRect.right + titleSpace;
					lastContentRectangle.width -= titleRect.width + titleSpace;
					break;
				case Options.Position.Right:
					right = titleRect.left - titleSpace;
					lastContentRectangle.width -= titleRect.width + titleSpace;
					break;
				case Options.Position.Top:
					top = titleRect.bottom + titleSpace;
					lastContentRectangle.height -= titleRect.height + titleSpace;
					break;
				case Options.Position.Bottom:
					bottom = titleRect.top - titleSpace;
					lastContentRectangle.height -= titleRect.height + titleSpace;
					break;
			}
			lastContentRectangle.left = left;
			lastContentRectangle.top = top;
			_contentView()._layout(render, lastContentRectangle, context);
			var scrollStrokeWidth = _getBorderStyle().strokeWidth ?? 0;

			var widthOverflows = contentRect.width > rectangle.width || contentRect.width - rectangle.width < 0.01;
			var heightOverflows = contentRect.height > rectangle.height || contentRect.height - rectangle.height < 0.01;
			// Paddings widen the scrollable group. At a near edge flush with the visible area, and
			// not on the title's side, the edge moves back by the padding. At a far edge the group
			// grows by the padding, and for a scrollable legend the edge is capped inside the
			// list's border.
			if (groupPadding != null)
			{
				if (contentRect.left == rectangle.left && position != Options.Position.Left)
				{
					left -= groupPadding.left.value;
					groupSize.width += groupPadding.left.value;
				}
				if (widthOverflows && position != Options.Position.Right)
				{
					groupSize.width += groupPadding.right.value;
					if (_scrollable())
						right = TS.Math.min(_legendListViewRectangle().right - scrollStrokeWidth, right + groupPadding.right.value);
					else
						right += groupPadding.right.value;
				}
				if (contentRect.top == rectangle.top && position != Options.Position.Top)
				{
					top -= groupPadding.top.value;
					groupSize.height += groupPadding.top.value;
				}
				if (heightOverflows && position != Options.Position.Bottom)
				{
					groupSize.height += groupPadding.bottom.value;
					if (_scrollable())
						bottom = TS.Math.min(_legendListViewRectangle().bottom - scrollStrokeWidth, bottom + groupPadding.bottom.value);
					else
						bottom += groupPadding.bottom.value;
				}
			}
			else
			{
				if (widthOverflows && position != Options.Position.Right && _scrollable())
					right = TS.Math.min(_legendListViewRectangle().right - scrollStrokeWidth, right);
				if (heightOverflows && position != Options.Position.Bottom && _scrollable())
					bottom = TS.Math.min(_legendListViewRectangle().bottom - scrollStrokeWidth, bottom);
			}

			// These two values decide whether _canScroll is true and how the scrollbar is sized;
			// the content view gets the same rectangle.
			_innerContentSize = groupSize.clone();
			_innerContentRectangle = new Rect(left, top, right - left, bottom - top);
			_contentView()._updateRectangle(_innerContentRectangle);
			render.restoreTransform();

			// Rebuilt after each layout so the container reflects the new sizes.
			if (_scrollableContainer != null)
			{
				_scrollableContainer.dispose();
				_scrollableContainer = null;
			}
			if (_canScroll())
			{
				_scrollableContainer =
					new _ScrollableContainer(this);
			}
		}

		/// <summary>
		/// Offsets content of size a inside visible size b, measured against the larger of the two
		/// widths. Example: a=100 and b=160 give 30 for Center and 60 for Right. Content wider than
		/// b gets 0.
		/// </summary>
		private double _horizontalMovement(ISize a, ISize b)
		{
			var width = b.width < a.width ? a.width : b.width;
			var halign = _contentHAlign();
			if (!halign.HasValue)
				return 0;
			switch (halign.GetValueOrDefault())
			{
				case Options.HAlign.Center:
					return (width - a.width) / 2;
				case Options.HAlign.Right:
					return width - a.width;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Same as _horizontalMovement but for heights, using Middle and Bottom.
		/// </summary>
		private double _verticalMovement(ISize a, ISize b)
		{
			var height = b.height < a.height ? a.height : b.height;
			var valign = _contentVAlign();
			if (!valign.HasValue)
				return 0;
			switch (valign.GetValueOrDefault())
			{
				case Options.VAlign.Middle:
					return (height - a.height) / 2;
				case Options.VAlign.Bottom:
					return height - a.height;
				default:
					return 0;
			}
		}

		/// <summary>
		/// The transform begun here is restored either on the empty return or inside
		/// LegendDrawState.Render, which drawGroup calls back.
		/// </summary>
		protected override void _drawView(IRender render, IRenderContext context)
		{
			var state = new LegendDrawState();
			state.owner = this;
			state.context = context;
			render.beginTransform();
			_applyBorderStyle(render);
			_applyBackgroundStyle(render);
			var _rectangle = _getRectangle();
			if (_scrollable())
			{
				_rectangle = _RectangleUtility._intersectionOfRectangle(
					_legendListView()._getRectangle(), _rectangle);
			}
			if (_rectangle.height <= 0 || _rectangle.width <= 0)
			{
				render.restoreTransform();
				return;
			}
			var lineWidth = render.strokeWidth;
			// The frame is drawn only for a visible fill or a positive stroke, inset by half the
			// stroke so it stays inside the rectangle. A stroke of 2 on 0,0,100,50 draws at
			// 1,1,98,48.
			if (!_ColorUtility._isTransparent(render.fill) || lineWidth > 0)
			{
				lineWidth = render.strokeWidth;
				render.drawRect(
					_rectangle.left + (double)lineWidth / 2, _rectangle.top + (double)lineWidth / 2,
					_rectangle.width - (double)lineWidth, _rectangle.height - (double)lineWidth,
					null, null
					);
			}
			IRegion _region = RegionBuilder.defaultRegionBuilder.
				buildRectangleRegion(_rectangle.left, _rectangle.top, _rectangle.width, _rectangle.height);
			render.drawGroup(_group, _region, null, new CallbackGroupContentDraw(state.Render));
		}

		/// <summary>
		/// Draws nothing for position None or for an empty rectangle.
		/// </summary>
		protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			if (_position() == Options.LegendPosition.None)
				return;
			if (rectangle.width <= 0 || rectangle.height <= 0)
				return;
			render.beginTransform();
			_renderLegendTitle(render, context);
			_renderLegendContent(render, context);
			render.restoreTransform();
		}

		protected void _renderLegendTitle(IRender render, IRenderContext context)
		{
			_titleView()._render(render, context);
		}

		/// <summary>
		/// Base draws no content; subclasses render their items here.
		/// </summary>
		protected virtual void _renderLegendContent(IRender render, IRenderContext context)
		{
		}

		protected override void _applyBorderStyle(IRender render)
		{
			_StyleUtility._applyStyle(render, _getBorderStyle());
		}

		/// <summary>
		/// Starts from a clone of the default border style. It then applies the general line styles
		/// from the config, the plot area, the config legend, the plot-area legend and this legend,
		/// followed by the border styles in the same order.
		/// </summary>
		protected IStyle _getBorderStyle()
		{
			var style = _StyleCloneMaker._styleCloneMaker._cloneOf(_ViewUtility._defaultBorderStyle());
			_OptionUtility._applyLineStyleFromStyleOption(
								style,
								_getPlotAreaView()._getDefinition()
								._dvConfigOption.style);
			_OptionUtility._applyLineStyleFromStyleOption(
											style,
											_getPlotAreaView()._getDefinition()
											._plotAreaOption.style);
			_OptionUtility._applyLineStyleFromStyleOption(
											style,
											_getPlotAreaView()._getDefinition()
											._dvConfigOption.legend.style);
			_OptionUtility._applyLineStyleFromStyleOption(
											style,
											_getPlotAreaView()._getDefinition()
											._plotAreaOption.legend.style);
			_OptionUtility._applyLineStyleFromStyleOption(
										 style,
										 _option.style);
			_OptionUtility._applyLineStyleOption(style,
											 _getPlotAreaView()._getDefinition()
											 ._dvConfigOption.legend.borderStyle);
			_OptionUtility._applyLineStyleOption(style,
												 _getPlotAreaView()._getDefinition()
												 ._plotAreaOption.legend.borderStyle);
			_OptionUtility._applyLineStyleOption(style,
												 _option.borderStyle);

			return style;
		}

		/// <summary>
		/// Fills are applied one after another from the config, the plot area and the legend
		/// styles, ending with this legend's own background.
		/// </summary>
		protected override void _applyBackgroundStyle(IRender render)
		{
			base._applyBackgroundStyle(render);
			_OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._dvConfigOption.backgroundColor);
			_OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._dvConfigOption.style.backgroundColor);
			_OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._plotAreaOption.backgroundColor);
			_OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._plotAreaOption.style.backgroundColor);
			_OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._dvConfigOption.legend.style.backgroundColor);
			_OptionUtility._applyFillOption(render, _getPlotAreaView()._getDefinition()._plotAreaOption.legend.style.backgroundColor);
			_OptionUtility._applyFillOption(render, _option.style.backgroundColor);
		}

		/// <summary>
		/// Scrolling applies only when the legend list holds exactly one legend view.
		/// </summary>
		public virtual bool _scrollable()
		{
			return _legendListView()._legendViews().Count == 1;
		}

		public ISize _getScrollContentSize()
		{
			return _innerContentSize.clone();
		}

		public void _internalParentView(ILegendListView parent)
		{
			_parentView = parent;
		}

		/// <summary>
		/// Depends on the rectangle and size left by the last layout.
		/// </summary>
		public bool _canScroll()
		{
			if (!_scrollable())
				return false;
			IRectangle rect = _innerContentRectangle;
			ISize scrollContentSize = _innerContentSize;
			if (scrollContentSize.width - rect.width >= _borderWidthBias)
				return true;
			return scrollContentSize.height - rect.height >= _borderWidthBias;
		}

		public void dispose()
		{
			if (_scrollableContainer != null)
			{
				_scrollableContainer.dispose();
				_scrollableContainer = null;
			}
		}

		/// <summary>
		/// Answers only at its own z level and leaves points outside its rectangle to the base. The
		/// title is tested first; otherwise the legend itself is the hit, if the prediction, when
		/// given, accepts it.
		/// </summary>
		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (_zLevel != currentZLevel)
				return null;
			IRectangle rectangle = _getRectangle();
			if (rectangle == null || !rectangle.contains(point))
				return base._hitTest(point, currentZLevel, prediction);
			var hitTestResult = _titleView()._hitTest(point, currentZLevel, prediction);
			if (hitTestResult != null)
				return hitTestResult;
			hitTestResult = new HitTestResult(point, this, this, Options.ElementType.Legend, null);
			if (prediction == null || prediction.predicate(hitTestResult))
				return hitTestResult;
			return null;
		}

		public Options.ILegendOption _option
		{
			get
			{
				return _legendOption;
			}
			private set
			{
				_legendOption = value;
			}
		}

		public ILegendListView _legendListView()
		{
			return _parentView;
		}

		public IPlotAreaView _getPlotAreaView()
		{
			return _ownerView;
		}

		public Options.ElementType ElementKind
		{
			get
			{
				return Options.ElementType.Legend;
			}
		}

		public IViewModel parent
		{
			get
			{
				return _getPlotAreaView() as IPlotAreaModel;
			}
		}

		public System.Collections.Generic.List<IShape> shapes
		{
			get
			{
				return new System.Collections.Generic.List<IShape>() { _shape() };
			}
		}

		/// <summary>
		/// Returns null when the view has no DOM manager; otherwise the scrollbar is sized from the
		/// last layout's content rectangle and size.
		/// </summary>
		public IScrollbar _createScrollbar(Orientation orientation)
		{
			IDomElementManager domManager = _DvViewUtility._domManager(_getPlotAreaView()._getDvView());
			if (domManager == null)
				return null;
			return _ScrollUtility._buildScrollbar(orientation, _innerContentRectangle, _innerContentSize, domManager);
		}

		public void _scrollTo(double x, double y)
		{
			_contentView()._scrollTo(x, y);
		}

		/// <summary>
		/// True when the point lies in the content rectangle from the last layout.
		/// </summary>
		public bool _isHitTested(double x, double y)
		{
			return _innerContentRectangle.contains(new Point(x, y));
		}

		/// <summary>
		/// Carries the legend and render context into the drawGroup callback.
		/// </summary>
		private sealed class LegendDrawState
		{
			public _LegendView owner;
			public IRenderContext context;

			public LegendDrawState()
			{
			}

			/// <summary>
			/// Works out the inner rectangle while the border style applied in _drawView is still
			/// active, then restores that transform before rendering the title and content.
			/// </summary>
			internal void Render(IRender render)
			{
				IRectangle result = owner._calculateInnerRectangle(render, owner._getRectangle());
				render.restoreTransform();
				owner._renderInnerContent(render, result, context);
			}
		}
	}
}
