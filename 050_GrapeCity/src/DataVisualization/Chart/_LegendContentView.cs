namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// A view object that can scroll its content.
	/// </summary>
	/// <define name="ILegendContentView" />
	public abstract class _LegendContentView : _ScrollableView<ILegendView>, ILegendContentView
	{
		/// <summary>
		/// The CSS in HTML for a legend panel.
		/// </summary>
		private const string _legendContentPanelClassName = "gcdv-content";

		/// <summary>
		/// Constructs an instance.
		/// </summary>
		/// <param name="legendView">Specifies the owner view.</param>
		public _LegendContentView(ILegendView legendView) : base(legendView)
		{
		}

		/// <summary>
		/// Gets the owner view of this instance.
		/// </summary>
		/// <returns>Returns the owner view of this instance.</returns>
		public ILegendView _legendView()
		{
			return _ownerView;
		}

		/// <summary>
		/// Gets the css style in html of this instance. 
		/// </summary>
		/// <returns>Returns the CSS style in html of this instance.</returns>
		protected override string _getClassName()
		{
			// The panel class is applied only while scrolling is possible; otherwise no class name
			// is returned.
			return _canScroll() ? _legendContentPanelClassName : null;
		}

		/// <summary>
		/// Gets the orientation of this instance. Returns <see cref="Orientation.Vertical"/> if no orientation is set.
		/// </summary>
		/// <returns>Returns the orientation of this instance.</returns>
		public virtual Orientation _orientation()
		{
			var orientation = _legendView()._option.orientation;
			if (orientation == null)
			{
				// The plot-area and global settings are read only when the legend itself leaves
				// orientation unset, so a value on the legend always wins.
				orientation = _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.orientation;
				if (orientation == null)
				{
					orientation = _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.orientation;
				}
			}
			// Each level is only consulted while the one before it is null: legend option, then
			// plot-area legend option, then global config legend option. With none of them set,
			// the layout is vertical.
			return orientation._toNonNullEnum(Orientation.Vertical);
		}

		/// <summary>
		/// Returns whether the content can scroll or not.
		/// </summary>
		/// <returns>Returns whether the content can scroll or not.</returns>
		public override bool _canScroll()
		{
			// Scrolling needs both this view's own check and the owner legend's consent; if either
			// refuses, the content does not scroll.
			if (base._canScroll())
			{
				return _legendView()._canScroll();
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Determines whether this instance intersects with the specified rectangle.
		/// </summary>
		/// <param name="rotatedRectangle">Specifies the rectangle.</param>
		/// <returns>Returns true if this instance intersects with the specified rectangle; otherwise, false.</returns>
		public virtual bool _intersectWith(_RectangleShape rotatedRectangle)
		{
			// This base view never reports an intersection.
			return false;
		}

		/// <summary>
		/// Returns the minumum width and height of this instance.
		/// </summary>
		/// <param name="render">specify the render instance.</param>
		/// <param name="suggestedSize">specifies the suggested size. It may be null if no size is suggested.</param>
		/// <returns>Returns the suggested size of this instance.</returns>
		public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
		{
			// The base view takes no space whatever size is suggested, including a null one.
			return new _RectangleViewMetricsResult(new Size(0, 0));
		}

		/// <summary>
		/// Gets the logic size of this instance that is size withour panning and zooming. 
		/// </summary>
		/// <returns>Returns the logic size of this instance</returns>
		public override ISize _getLogicSize()
		{
			// The logic size is taken from the owner legend's scroll content size rather than from
			// _measure, which reports zero here.
			return _legendView()._getScrollContentSize();
		}

		/// <summary>
		/// Gets the enlarged size of the legend item.
		/// </summary>
		/// <returns>Returns the enlarged size of the legend item.</returns>
		public virtual ISize _enlarge()
		{
			// Null means this view has no enlarged size.
			return null;
		}

		/// <summary>
		/// Restore the enlarged size size of the legend item.
		/// </summary>
		public virtual void _restore()
		{
		}

		/// <summary>
		/// Hit tests higher z-level views. 
		/// </summary>
		/// <param name="point">specify the hit test point.</param>
		/// <param name="currentZLevel">current z level.</param>
		/// <param name="prediction">hit test prediction.</param>
		/// <returns>Returns the hit test result.</returns>
		protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			// This base view has no hit targets of its own, so content hit tests always return
			// null.
			return null;
		}
	}
}
