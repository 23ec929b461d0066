/*
 * Builds and configures a horizontal parallel coordinate system view. A layout policy is taken
 * from the built-in plugin-driven builder collection, falling back to the default horizontal
 * policy. Axis views are kept only when built as line parallel axes with X orientation. Scroll
 * setup copies view sizes and scrollbar visibility from the parallel axis option and the value
 * axes.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _HorizontalXyParallelCoordinateSystemView : _BaseParallelCoordinateSystemView<ILineParallelAxisView>, IXyParallelCoordinateSystemView
	{
		/// <summary>
		/// _HorizontalXyParallelCoordinateSystemView.
		/// </summary>
		public _HorizontalXyParallelCoordinateSystemView(ILayoutView ownerView, IParallelCoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
		{
		}

		/// <summary>
		/// _getLayoutPolicy.
		/// </summary>
		protected override ICoordinateSystemViewLayoutPolicy _getLayoutPolicy()
		{
			System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> plugins = _definition._plotAreaOption.plugins;
			PluginCollection pluginCollection = _definition._pluginCollection;
			// A policy supplied by the builder collection for these plugins wins over the default
			// one.
			ICoordinateSystemViewLayoutPolicy internalLayoutPolicy = _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection._defaultBuildInCoordinateSystemLayoutBuilderCollection()._coordinateSystemLayoutPolicy(this, plugins, pluginCollection);
			if (internalLayoutPolicy != null)
			{
				return internalLayoutPolicy;
			}
			return new _DefaultHorizontalXyParallelCoordinateSystemViewLayoutPolicy();
		}

		/// <summary>
		/// _createAxisView.
		/// </summary>
		protected override ILineParallelAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
		{
			// Definitions that cannot give an axis view builder produce no axis view.
			IAxisViewBuilder axisViewBuilder = axisDefinition.queryInterface("IAxisViewBuilder") as IAxisViewBuilder;
			if (axisViewBuilder == null)
			{
				return null;
			}
			IAxisView view = axisViewBuilder.buildAxisView(coordinateSystemView, axisDefinition);
			// Views of any other kind or orientation are dropped by returning null.
			if (view != null && view is ILineParallelAxisView && view._getDefinition()._orientation == _AxisOrientation.X)
			{
				return view as ILineParallelAxisView;
			}
			return null;
		}

		/// <summary>
		/// _initScroll.
		/// </summary>
		protected override void _initScroll()
		{
			// The base setup runs first, so the values set below override whatever it assigned.
			base._initScroll();
			GrapeCity.DataVisualization.Options.IParallelAxisOption option = _definition._getParallelAxisOption();
			if (option != null)
			{
				// The x-direction view size of the parallel axis option sets the vertical view
				// size.
				System.Nullable<double> xDirectionViewSize = option.xDirectionViewSize;
				if (xDirectionViewSize.HasValue)
				{
					_verticalViewSize = xDirectionViewSize.Value;
				}
			}
			// Each value axis overwrites the shared settings, so the last axis with a viewSize
			// sets the horizontal size. Scrollbar visibility always comes from the last axis.
			foreach (ILineParallelAxisView axisView in _valueAxisViews)
			{
				GrapeCity.DataVisualization.Options.IAxisOption axisOption = axisView._getDefinition()._option;
				System.Nullable<double> viewSize = axisOption.viewSize;
				if (viewSize.HasValue)
				{
					_horizontalViewSize = viewSize.Value;
				}
				_horizontalScrollbarVisible = axisOption.scrollbarVisible;
			}
		}
	}
}
