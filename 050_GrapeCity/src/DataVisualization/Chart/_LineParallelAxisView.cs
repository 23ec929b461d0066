/*
 * Creates and lays out the axis views for a parallel coordinate system. The builder chooses a
 * horizontal or a vertical parallel axis view from the axis definition's orientation, and returns
 * null unless the coordinate system view is a parallel one. The horizontal axis view returns null
 * from its grid-line, group-label, group-grid-line and unit-label factories. When no title is set,
 * it builds a title from its dimensions' category labels, and it widens its clip area to take in
 * the title. Title views keep the rectangle from their last layout and align by the parallel axis
 * option's title position.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineParallelAxisViewBuilder : IAxisViewBuilder
	{
		public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
		{
			var axisDef = axisDefinition;
			// Vertical maps to the vertical view and the enum's zero value maps to the horizontal
			// view. Any other orientation falls through to the final null, as does a coordinate
			// system view that is not parallel.
			switch (axisDef._orientation)
			{
				case Orientation.Vertical:
					if (coordinateSystemView is IParallelCoordinateSystemView)
					{
						return new _VerticalLineParallelAxisView((IParallelCoordinateSystemView)coordinateSystemView, axisDefinition);
					}
					break;
				case default(Orientation):
					if (coordinateSystemView is IParallelCoordinateSystemView)
					{
						return new _HorizontalLineParallelAxisView((IParallelCoordinateSystemView)coordinateSystemView, axisDefinition);
					}
					break;
			}
			return null;
		}
		/// <summary>
		/// Only the exact name "IAxisViewBuilder" returns this builder; any other name gives null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if ((name == "IAxisViewBuilder"))
			{
				return this;
			}
			return null;
		}
	}
	public abstract class _BaseLineParallelAxisTitleView : _BaseAxisTitleView
	{
		public _BaseLineParallelAxisTitleView(ILineParallelAxisView axisView)
    : base(axisView)
		{
			// Until _layout has run, _rectangle returns this shared read-only rectangle.
			this._rect = Rect.ReadOnlyRect;
		}
		private IRectangle _rect;
		public override IRectangle _rectangle()
		{
			return this._rect;
		}
		protected override TextOverflow _getDefaultTextOverflow()
		{
			return TextOverflow.Ellipsis;
		}
		public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			// The rectangle given to _layout is stored before _layoutContent runs, so a subclass
			// that narrows the rectangle it passes to the base layout does not change what
			// _rectangle reports.
			this._rect = rectangle.clone();
			this._layoutContent(render, rectangle, context);
		}
		/// <summary>
		/// Hook that lets subclasses adjust the rectangle before the base title layout runs.
		/// </summary>
		protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			base._layout(render, rectangle, context);
		}
	}
	public class _HorizontalLineParallelAxisTitleView : _BaseLineParallelAxisTitleView
	{
		public _HorizontalLineParallelAxisTitleView(ILineParallelAxisView axisView)
    : base(axisView)
		{
		}
		protected override HAlign _hAlign()
		{
			var opt = (IParallelCoordinateSystemDefinition)this._ownerView._getCoordinateSystemView()._getDefinition();
			var parallelAxisOption = opt._getParallelAxisOption();
			// A titlePosition left at its default keeps the title right-aligned; any other value
			// moves it left.
			if (parallelAxisOption != null && parallelAxisOption.titlePosition != default)
			{
				return HAlign.Left;
			}
			return HAlign.Right;
		}
	}

	public class _HorizontalLineParallelAxisView :
		_HorizontalLineAxisView<IParallelCoordinateSystemView>,
		ILineParallelAxisView
	{
		public _HorizontalLineParallelAxisView(IParallelCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
    : base(coordinateSystemView, axisDefinition)
		{
			this._categoryValue = null;
		}

		private IParallelCategoryValueModel _categoryValue;

		public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize)
		{
			// This size is built from the suggested size before the base measure runs, and the
			// title is measured against it.
			var measureSize = new Size(suggestedSize.width, suggestedSize.height);
			var axisMetricsResult = base._measure(render, suggestedSize);
			var titleSize = this._measureTitle(render, measureSize);
			// The title height reported by the base result is taken out of the lines height,
			// because the title size returned here comes from the separate _measureTitle call.
			var linesSize = new Size(axisMetricsResult._linesSize.width, axisMetricsResult._linesSize.height - axisMetricsResult._titleSize.height);
			return new _AxisViewMetricsResult(axisMetricsResult._size, linesSize, axisMetricsResult._lablesSize, axisMetricsResult._labelSize, titleSize);
		}

		public override string _title()
		{
			var option = this._definition._option;
			if (option.title != null)
			{
				return option.title;
			}
			// Labels are collected in the order first seen, skipping null, empty and repeated
			// ones; for example, labels "A", "B", "A" give "A,B". If no label remains, the title
			// is null.
			var names = new List<string>();
			foreach (var dim in this._getDimensions())
			{
				if (dim is IParallelDimension)
				{
					var dimName = ((IParallelDimension)dim)._getCategoryValue()._getLabel();
					if (dimName != null && dimName.Length > 0 && names.indexOf(dimName) < 0)
					{
						names.push(dimName);
					}
				}
			}
			if (names.Count > 0)
			{
				return names.join(",");
			}
			return null;
		}

		protected override IAxisTitleView _createTitleView()
		{
			return new _HorizontalLineParallelAxisTitleView(this);
		}
		protected override IAxisGroupLabelView _createGroupLabelView(string label, DataValueType value, IDimensionValueGroup group)
		{
			return null;
		}
		protected override IAxisGroupGridLineView _createGroupGridLineView(double position, double height)
		{
			return null;
		}
		protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint)
		{
			return null;
		}
		protected override IAxisUnitLabelView _createUnitLabelView()
		{
			return null;
		}
		protected override IRectangle _getClipRectangle()
		{
			var rect = base._getClipRectangle();
			// The title rectangle is joined only when the base clip rectangle exists, so a title
			// drawn outside the axis area stays visible.
			if (rect != null)
			{
				var titleView = this._titleView();
				if (titleView != null)
				{
					return _RectangleUtility._unionOfRectangles(new IRectangle[] { rect, titleView._rectangle() });
				}
			}
			return rect;
		}
		public override AxisPosition? _labels()
		{
			// Only None is passed through; any other label position from the base becomes null.
			if (base._labels() == AxisPosition.None) return AxisPosition.None;
			return null;
		}
		public override AxisPosition _position()
		{
			// The default position maps to None and every other position maps to Near.
			return base._position() == default(AxisPosition) ? AxisPosition.None : AxisPosition.Near;
		}
		protected override double? _origin()
		{
			return null;
		}
		public IRectangle _getAxisLineRectangle()
		{
			return this._lineView._rectangle();
		}
		public IParallelCategoryValueModel _getCategoryValue()
		{
			return this._categoryValue;
		}
		public void _setCategoryValue(IParallelCategoryValueModel value)
		{
			this._categoryValue = value;
		}
	}
	public class _VerticalLineParallelAxisTitleView : _BaseLineParallelAxisTitleView
	{
		public _VerticalLineParallelAxisTitleView(ILineParallelAxisView axisView)
    : base(axisView)
		{
		}

		protected override VAlign _vAlign()
		{
			var opt = (IParallelCoordinateSystemDefinition)this._axisView()._getCoordinateSystemView()._getDefinition();
			var parallelAxisOption = opt._getParallelAxisOption();
			// A titlePosition left at its default keeps the title at the bottom; any other value
			// moves it to the top.
			if (parallelAxisOption != null && parallelAxisOption.titlePosition != default)
			{
				return VAlign.Top;
			}
			return VAlign.Bottom;
		}
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			// The measured width is centred across the given rectangle and keeps its full height.
			// For example, with left 10, width 100 and a measured width of 20, the new left is 10
			// + (100 − 20) / 2 = 50.
			var height = this._cachedMetricsResultWithSuggestedSize._size.width;
			var left = rectangle.left + (rectangle.width - height) / 2;
			base._layoutContent(render, new Rect(left, rectangle.top, height, rectangle.height), context);
		}
	}
}
