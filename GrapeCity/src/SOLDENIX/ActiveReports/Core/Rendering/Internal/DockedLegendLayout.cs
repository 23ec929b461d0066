/*
 * Chooses between a column layout and a flow layout for a map legend and forwards measuring and
 * arranging to the chosen one. Each layout is built on first use and then reused, so later calls
 * that pick the same kind share one instance. The choice follows where the legend is docked or,
 * when it is not docked, the shape of the space given.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DockedLegendLayout : IMeasurableArrangeable
	{
		private readonly IMapLegend _legend;
		private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<LayoutItem> _legendRows;
		private ColumnsLayout _columnsLayout;
		private FlowLegendLayout _flowLayout;

		public DockedLegendLayout(IMapLegend legend, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<LayoutItem> legendRows)
		{
			if (legend == null)
			{
				throw new ArgumentNullException("legend");
			}
			if (legendRows == null)
			{
				throw new ArgumentNullException("legendRows");
			}

			_legend = legend;
			_legendRows = legendRows;
		}

		public SizeF Measure(ITextMetricsProvider textMetrics, IDrawingCanvas canvas, SizeF availableSize, out bool isFit)
		{
			return SelectLayout(availableSize).Measure(textMetrics, canvas, availableSize, out isFit);
		}

		public void Arrange(ITextMetricsProvider textMetrics, IDrawingCanvas canvas, RectangleF bounds, out bool isFit)
		{
			SelectLayout(new SizeF(bounds.Width, bounds.Height)).Arrange(textMetrics, canvas, bounds, out isFit);
		}

		private IMeasurableArrangeable ColumnsLayoutInstance
		{
			get
			{
				return _columnsLayout ?? (_columnsLayout = new ColumnsLayout(_legend, _legendRows));
			}
		}

		private IMeasurableArrangeable FlowLayoutInstance
		{
			get
			{
				return _flowLayout ?? (_flowLayout = new FlowLegendLayout(_legend, _legendRows));
			}
		}

		/// <summary>
		/// Top and bottom docking gives columns, and left and right docking gives flow. An undocked
		/// legend gets columns when the space is at least as wide as tall, e.g. 200x100 or 100x100,
		/// and flow only when it is narrower than tall, e.g. 80x200.
		/// </summary>
		private IMeasurableArrangeable SelectLayout(SizeF size)
		{
			if (MapSubItemExtensions.IsDocked(_legend))
			{
				switch (_legend.Position)
				{
					case MapPosition.TopCenter:
					case MapPosition.TopLeft:
					case MapPosition.TopRight:
					case MapPosition.BottomRight:
					case MapPosition.BottomCenter:
					case MapPosition.BottomLeft:
						return ColumnsLayoutInstance;
					case MapPosition.LeftTop:
					case MapPosition.LeftCenter:
					case MapPosition.LeftBottom:
					case MapPosition.RightTop:
					case MapPosition.RightCenter:
					case MapPosition.RightBottom:
						return FlowLayoutInstance;
					default:
						throw new InvalidOperationException("Legend has invalid position");
				}
			}
			if (!(size.Width < size.Height))
			{
				return ColumnsLayoutInstance;
			}
			return FlowLayoutInstance;
		}
	}
}
