/*
 * Builds, lays out, draws and hit-tests chart legends driven by an ISjsLegendViewManagerOption.
 * _SjsLegendLayerDefinition puts a _SjsFixedLegendLayerViewBuilder on the front layer and leaves
 * the back layer empty, and it makes a legend view builder that skips size legends. The layer view
 * adds an optional extra legend list on top of its base fixed layer: layout runs base first, then
 * fits the list into the area that is left, draws the list after base, and hit-tests the list
 * before base. _SjsFixedLegendListViewBuilder yields a SjsLegendListView only for the option's
 * excelPosition, and that list sizes and places itself along one edge.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public partial class _SjsFixedLegendLayerView : _FixedLegendLayerView
	{
		/// <summary>
		/// Read in _layout to decide whether the plot area is shrunk around the legends or keeps
		/// its full size.
		/// </summary>
		private readonly GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption sjsOption;
		/// <summary>
		/// Stays null when no list builder is passed or the builder returns null, so each method
		/// below checks it before use.
		/// </summary>
		private readonly ILegendListView legendListView = default;

		/// <summary>
		/// The four side builders go to the fixed layer; a list builder, when given, builds one
		/// more legend list that is laid out inside what the fixed legends leave.
		/// </summary>
		public _SjsFixedLegendLayerView(
			IPlotAreaView plotAreaView,
			GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption option,
			System.Collections.Generic.List<ILegendView> legendViews,
			ILegendListViewBuilder leftLegendListViewBuilder = null,
			ILegendListViewBuilder rightLegendListViewBuilder = null,
			ILegendListViewBuilder topLegendListViewBuilder = null,
			ILegendListViewBuilder bottomLegendListViewBuilder = null,
			ILegendListViewBuilder legendListViewBuilder = null)
			: base(plotAreaView, legendViews, leftLegendListViewBuilder, rightLegendListViewBuilder, topLegendListViewBuilder, bottomLegendListViewBuilder)
		{
			this.sjsOption = option;
			// A _SjsFixedLegendListViewBuilder returns null when its position differs from
			// excelPosition or legendViews is empty, so the field can stay null even with a
			// builder.
			if (legendListViewBuilder != null)
			{
				// The extra list gets this layer as its owner and the same legendViews list that
				// was given to base.
				this.legendListView = legendListViewBuilder._buildLegendListView(this, legendViews);
			}
		}
		public GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption _option()
		{
			return this.sjsOption;
		}

		public override void dispose()
		{
			// Base resources are released first, then the extra list, which base does not own.
			base.dispose();
			if (this.legendListView != null)
			{
				this.legendListView.dispose();
			}
		}

		public override System.Collections.Generic.List<ILegendView> _getLegendViews()
		{
			if (this.legendListView != null)
			{
				// The result lists the base layer's views first and the extra list's views after
				// them.
				System.Collections.Generic.List<ILegendView> views = base._getLegendViews();
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<ILegendView>(views, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<ILegendView>(this.legendListView._legendViews()));
				return views;
			}
			return base._getLegendViews();
		}

		public override void _render(IRender render, IRenderContext context)
		{
			if (this.legendListView != null)
			{
				// The extra list is drawn after base, so it paints over anything base drew in the
				// same place.
				base._render(render, context);
				this.legendListView._render(render, context);
				return;
			}
			base._render(render, context);
		}

		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			HitTestResult result = default;
			// On a z-level mismatch nothing is tested, neither the extra list nor base.
			if (_zLevel != currentZLevel)
			{
				return null;
			}
			if (this.legendListView != null)
			{
				// The list is tested first because it is drawn last, so it wins where it overlaps
				// base views; base is tried only on a miss.
				result = this.legendListView._hitTest(point, currentZLevel, prediction);
				if (result != null)
				{
					return result;
				}
			}
			return base._hitTest(point, currentZLevel, prediction);
		}

		public override IRectangle _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			// Base returns the area left after the fixed side legends, and the extra list is laid
			// out inside that area.
			IRectangle result = base._layout(render, rectangle, context);
			ILegendListView listView = this.legendListView;
			if (listView != null)
			{
				listView._layout(render, result, context);
				// A list under 30% of the incoming height is treated as a horizontal band and
				// taken from the top of the result, otherwise its width is taken from the result's
				// width. For example, with a height of 400, a 100-high list gives 0.25, so top
				// grows by 100 and height shrinks by 100, while a 200-high list gives 0.5 and
				// shrinks the width instead. A zero incoming height gives NaN or infinity, which
				// takes the width branch.
				if (listView._getRectangle().height / rectangle.height < 0.3)
				{
					result.top += listView._getRectangle().height;
					result.height -= listView._getRectangle().height;
				}
				else
				{
					result.width -= listView._getRectangle().width;
				}
			}
			// With the option on, the reduced area is returned so the plot avoids the legends;
			// otherwise the full rectangle is returned and the legends overlap the plot.
			if (this._option().showLegendWithoutOverlappingChart)
			{
				return result;
			}
			return rectangle;
		}
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	public class _SjsFixedLegendLayerViewBuilder : ILegendLayerViewBuilder
	{
		private readonly GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption option;

		public _SjsFixedLegendLayerViewBuilder(GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption option)
		{
			this.option = option;
		}

		public ILegendLayerView _buildLegendLayerView(IPlotAreaView plotAreaView, System.Collections.Generic.List<ILegendView> legendViews)
		{
			// All five list builders are passed as null, so the layer built here has no side lists
			// and no extra list.
			return new _SjsFixedLegendLayerView(plotAreaView, this.option, legendViews, null, null, null, null, null);
		}
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	public class _SjsFixedLegendListViewBuilder : ILegendListViewBuilder
	{
		private readonly GrapeCity.DataVisualization.Options.SjsLegendPosition position;
		private readonly bool isExcelPosition;

		public _SjsFixedLegendListViewBuilder(GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption option, GrapeCity.DataVisualization.Options.SjsLegendPosition position)
		{
			this.position = position;
			// Right is passed as the fallback to use when excelPosition has no value.
			GrapeCity.DataVisualization.Options.SjsLegendPosition excelPosition = _NativeExtension._toNonNullEnum<GrapeCity.DataVisualization.Options.SjsLegendPosition>(option.excelPosition, GrapeCity.DataVisualization.Options.SjsLegendPosition.Right);
			// The comparison is made once, so each builder builds a list only for the one position
			// that matches the option.
			this.isExcelPosition = (position == excelPosition);
		}

		public ILegendListView _buildLegendListView(ILegendLayerView legendLayerView, System.Collections.Generic.List<ILegendView> legendViews)
		{
			// An empty view list gives null rather than an empty legend list.
			if (this.isExcelPosition && legendViews.Count > 0)
			{
				return new SjsLegendListView(legendLayerView, legendViews, this.position);
			}
			return null;
		}
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	public class _SjsLegendLayerDefinition : ILegendLayerDefinition
	{
		private readonly GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption sjsLegendOption;
		private ILegendLayerViewBuilder frontLegendLayerViewBuilder;
		private ILegendLayerViewBuilder backLegendLayerViewBuilder;

		public _SjsLegendLayerDefinition(GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption sjsLegendOption)
		{
			this.sjsLegendOption = sjsLegendOption;
			// The front layer always gets a fixed layer builder, and no back layer builder is set.
			_frontLegendLayerViewBuilder = new _SjsFixedLegendLayerViewBuilder(this.sjsLegendOption);
			_backLegendLayerViewBuilder = null;
		}

		public ILegendLayerViewBuilder _frontLegendLayerViewBuilder
		{
			get
			{
				return frontLegendLayerViewBuilder;
			}
			private set
			{
				frontLegendLayerViewBuilder = value;
			}
		}

		public ILegendLayerViewBuilder _backLegendLayerViewBuilder
		{
			get
			{
				return backLegendLayerViewBuilder;
			}
			private set
			{
				backLegendLayerViewBuilder = value;
			}
		}

		public ILegendViewBuilder _getLegendViewBuilder()
		{
			// Each call returns a new builder that shares this definition's option.
			return new _SjsLegendViewBuilder(sjsLegendOption);
		}
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	public class SjsLegendListView : _BaseLegendListView
	{
		private readonly GrapeCity.DataVisualization.Options.SjsLegendPosition position;

		public SjsLegendListView(ILegendLayerView legendLayerView, System.Collections.Generic.List<ILegendView> legendViews, GrapeCity.DataVisualization.Options.SjsLegendPosition position) : base(legendLayerView, legendViews)
		{
			this.position = position;
		}

		protected override bool _isVertical()
		{
			// Left, Right and TopRight stack items vertically, while Top and Bottom lay them out
			// in a row.
			GrapeCity.DataVisualization.Options.SjsLegendPosition position = this.position;
			if (position == GrapeCity.DataVisualization.Options.SjsLegendPosition.Left || position == GrapeCity.DataVisualization.Options.SjsLegendPosition.Right)
			{
				return true;
			}
			return position == GrapeCity.DataVisualization.Options.SjsLegendPosition.TopRight;
		}

		public Orientation _suggestedOrientation()
		{
			if (!_isVertical())
			{
				return Orientation.Horizontal;
			}
			return Orientation.Vertical;
		}

		protected override void _layoutRectangle(System.Collections.Generic.List<ISize> originalSizes, System.Collections.Generic.List<ISize> sizes, System.Collections.Generic.List<ILegendView> views, IRectangle containerRect, double allSpace)
		{
			// The main-axis length starts from allSpace and adds each item's size; margins count
			// only across the axis, in the thickness.
			double space = allSpace;
			double thickness = 0;
			int len = views.Count;
			for (int idx = 0; idx < len; idx++)
			{
				ILegendView curView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<ILegendView>(views, idx);
				ISize curSize = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<ISize>(sizes, idx);
				GrapeCity.DataVisualization.Options.IMarginOption margin = curView._margin();
				if (_isVertical())
				{
					space += curSize.height;
					// Thickness is the widest item plus its side margins, so widths 40 and 60 with
					// margins of 5 give 70.
					thickness = GrapeCity.DataVisualization.TypeScript.Math.Max(curSize.width + margin.left + margin.right, thickness);
				}
				else
				{
					space += curSize.width;
					thickness = GrapeCity.DataVisualization.TypeScript.Math.Max(curSize.height + margin.top + margin.bottom, thickness);
				}
			}

			ISize suggestSize;
			if (_isVertical())
			{
				// The length is capped at the container, so a list longer than the container is
				// clipped to its height or width.
				suggestSize = new Size(thickness, GrapeCity.DataVisualization.TypeScript.Math.Min(space, containerRect.height));
			}
			else
			{
				suggestSize = new Size(GrapeCity.DataVisualization.TypeScript.Math.Min(space, containerRect.width), thickness);
			}

			GrapeCity.DataVisualization.Options.SjsLegendPosition position = this.position;
			// A clone is edited so containerRect stays unchanged; fields left untouched keep the
			// container's edge, so Top and Left stay at its top and left.
			IRectangle rect = containerRect.clone();
			switch (position)
			{
				case GrapeCity.DataVisualization.Options.SjsLegendPosition.TopRight:
					{
						// TopRight keeps the container's top and right-aligns the box, so a right
						// edge of 500 and a width of 70 give a left of 430.
						rect.left = containerRect.right - suggestSize.width;
						rect.width = suggestSize.width;
						rect.height = suggestSize.height;
						break;
					}
				case GrapeCity.DataVisualization.Options.SjsLegendPosition.Top:
					{
						rect.height = suggestSize.height;
						break;
					}
				case GrapeCity.DataVisualization.Options.SjsLegendPosition.Bottom:
					{
						rect.height = suggestSize.height;
						rect.top = containerRect.bottom - suggestSize.height;
						break;
					}
				case GrapeCity.DataVisualization.Options.SjsLegendPosition.Right:
					{
						rect.left = containerRect.right - suggestSize.width;
						rect.width = suggestSize.width;
						break;
					}
				case GrapeCity.DataVisualization.Options.SjsLegendPosition.Left:
					{
						rect.width = suggestSize.width;
						break;
					}
			}
			// The computed box is stored as this list's rectangle, which the layer later reads
			// through _getRectangle.
			_updateRectangle(rect);
		}

		protected override ISize _inflateLegendSize(ISize origin, GrapeCity.DataVisualization.Options.ILegendOption option)
		{
			// No inflation is applied, so layout receives a copy of each measured size as it is.
			return origin.clone();
		}

		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (_zLevel != currentZLevel)
			{
				return null;
			}
			// The point is moved by the scroll offsets into content coordinates before it is
			// tested against the items.
			return _hitTestContent(new Point(_getScrollX() + point.x, _getScrollY() + point.y), currentZLevel, prediction);
		}
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	public class _SjsLegendViewBuilder : _DefaultLegendViewBuilder
	{
		private readonly GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption option;

		public _SjsLegendViewBuilder(GrapeCity.DataVisualization.Options.ISjsLegendViewManagerOption option)
		{
			this.option = option;
		}

		protected override _ItemizedLegendView _createItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel legendModel)
		{
			// Size-type legend models get no itemized view; null is returned for them.
			if (_LegendUtility._isType(legendModel, GrapeCity.DataVisualization.Options.LegendType.Size))
			{
				return null;
			}
			// All other models become a SjsItemizedLegendView that shares this builder's option.
			return new SjsItemizedLegendView(plotAreaView, legendModel, this.option);
		}
	}
}
