using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary> Overlay view for the native data label object model. </summary>
	public class _NativeDataLabelOverlayView :
		_BaseDataLabelOverlayView<IPlotView, INativeDataLabelDefinition>
	{
		public _NativeDataLabelOverlayView(IPlotView plotView, INativeDataLabelDefinition definition)
			: base(plotView, definition)
		{
		}

		/// <summary> Returns the native data label definition of this view. </summary>
		public INativeDataLabelDefinition _nativeDataLabelDefinition()
		{
			return _definition;
		}

		/// <summary> Returns an instance of <see cref="IDataLabelView"/>. </summary>
		/// <param name="point">Point view.</param>
		/// <returns>An instance of <see cref="IDataLabelView"/>.</returns>
		protected override IDataLabelView _createDataLabelView(IPointView point)
		{
			// Same creation path as the definition's _getDataLabelView, so both routes yield the
			// same kind of label view.
			return point._createDataLabelView(point.text as IPlotConfigTextOption);
		}

		/// <summary> Called to perform the layout of native data label view. </summary>
		/// <param name="render">Render instance.</param>
		/// <param name="context">Context used to layout the chart element.</param>
		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			IPlotDataLabelViewListLayoutPolicy policy = this._findLabelViewPiplineLayoutPolicy();

			// When no plugin offers a layout policy the labels keep their current positions
			// instead of raising an error.
			if (policy != null)
			{
				policy._layoutDataLabelViewList(render, this._labelViews(), context);
			}
		}

		/// <summary> Called when this element needs to be drawn. </summary>
		/// <param name="render">Render instance.</param>
		/// <param name="context">Context used to render the chart element.</param>
		protected override void _drawView(IRender render, IRenderContext context)
		{
			// Layout is skipped as well as drawing when labels are turned off in the context.
			if (!context._renderLabel)
				return;

			// Layout runs again on every draw, just before rendering, so positions come from the
			// current render and context.
			this._layoutContent(render, context);

			this._ownerView._getDataLabelsRender()._render(render, this._labelViews(), context);
		}

		/// <summary> Find layout policy which implements <see cref="IPlotDataLabelViewListLayoutPolicy"/>. </summary>
		private IPlotDataLabelViewListLayoutPolicy _findLabelViewPiplineLayoutPolicy()
		{
			IPlotDefinition plotDefinition = this._ownerView._getDefinition();

			// The policy is chosen from both the plugin options in the plot config and the
			// registered plugin collection.
			return _BuildInNativeDataLabelLayoutBuilderCollection._builders()._nativeDataLabelLayout(this._ownerView, plotDefinition._plotConfigOption.plugins, plotDefinition._pluginCollection);
		}
	}
}
