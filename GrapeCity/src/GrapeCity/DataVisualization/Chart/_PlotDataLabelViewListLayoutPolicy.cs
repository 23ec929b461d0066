/*
 * Lays out a plot view's chart data labels by walking the list in order and handing each label to
 * an overridable per-label step, which lays it out as a point label.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _PlotDataLabelViewListLayoutPolicy<TPlotView> : IPlotDataLabelViewListLayoutPolicy where TPlotView : IPlotView
	{
		protected readonly TPlotView _plotView;

		public _PlotDataLabelViewListLayoutPolicy(TPlotView plotView)
		{
			this._plotView = plotView;
		}

		/// <summary>
		/// Subclasses can override _layoutDataLabel to change how one label is placed while keeping
		/// this list order.
		/// </summary>
		public virtual void _layoutDataLabelViewList(IRender render, System.Collections.Generic.List<IDataLabelView> labels, IRenderContext context)
		{
			System.Collections.Generic.List<IDataLabelView>.Enumerator enumerator = labels.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					IDataLabelView label = enumerator.Current;
					this._layoutDataLabel(render, label, context);
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			return;
		}

		/// <summary>
		/// Since IRectangle is an interface, default(IRectangle) is null, so no bounding rectangle
		/// is passed to the label's own layout.
		/// </summary>
		protected virtual void _layoutDataLabel(IRender render, IDataLabelView label, IRenderContext context)
		{
			(label as IPointDataLabelView)._layout(render, default(IRectangle), context);
		}
	}
}
