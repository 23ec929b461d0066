/*
 * Describes one chart's type, plot type, subtype, detail grouping and default sort, and answers
 * which encodings, legends and radial layout the plot type allows. Every query reads only
 * PlotChartType, so the other fields are carried data. SupportedLegends consults a shared static
 * map from legend kind to the plot types that can show it.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal struct ChartTypeInfo
	{
		public ChartType Type;
		public PlotChartType PlotChartType;
		public PlotChartSubtype PlotChartSubType;
		public ValueAggregateEncoding.DetailEncoding.GroupType DetailGroupType;
		public SortType DefaultSortType;

		/// <summary>
		/// A plot type may sit under several legend kinds: Line appears under Color, Shape and
		/// Size, so it is offered all three.
		/// </summary>
		private static Dictionary<LegendType, List<PlotChartType>> LegendsMap = new Dictionary<LegendType, List<PlotChartType>>()
		{
			{ LegendType.Color, new List<PlotChartType>() {
				PlotChartType.Bar,
				PlotChartType.Column,
				PlotChartType.Area,
				PlotChartType.Bubble,
				PlotChartType.Funnel,
				PlotChartType.Gantt,
				PlotChartType.Pie,
				PlotChartType.Pyramid,
				PlotChartType.Line,
				PlotChartType.Scatter,
				PlotChartType.PolarBar,
				PlotChartType.PolarColumn
			}},
			{ LegendType.Shape, new List<PlotChartType>() {
				PlotChartType.Line,
				PlotChartType.Scatter
			}},
			{ LegendType.Size, new List<PlotChartType>() {
				PlotChartType.Line,
				PlotChartType.Bubble
			}}
		};

		/// <summary>
		/// Only Pie, RadarScatter and RadarLine refuse category encoding; any other plot type
		/// accepts it.
		/// </summary>
		public bool SupportsCategoryEncoding()
		{
			switch (PlotChartType)
			{
			case PlotChartType.Pie:
			case PlotChartType.RadarScatter:
			case PlotChartType.RadarLine:
				return false;
			default:
				return true;
			}
		}

		/// <summary>
		/// Same exclusion set as SupportsDetailsEncoding: PolarBar, PolarColumn and RadarArea.
		/// </summary>
		public bool SupportsColorEncoding()
		{
			switch (PlotChartType)
			{
			case PlotChartType.PolarBar:
			case PlotChartType.PolarColumn:
			case PlotChartType.RadarArea:
				return false;
			default:
				return true;
			}
		}

		public bool SupportsDetailsEncoding()
		{
			switch (PlotChartType)
			{
			case PlotChartType.PolarBar:
			case PlotChartType.PolarColumn:
			case PlotChartType.RadarArea:
				return false;
			default:
				return true;
			}
		}

		/// <summary>
		/// True for Pie and the four radar and two polar plot types, seven in all.
		/// </summary>
		public bool IsRadial()
		{
			if (PlotChartType == PlotChartType.Pie
				|| PlotChartType == PlotChartType.RadarArea
				|| PlotChartType == PlotChartType.RadarBubble
				|| PlotChartType == PlotChartType.RadarLine
				|| PlotChartType == PlotChartType.RadarScatter
				|| PlotChartType == PlotChartType.PolarBar
				|| PlotChartType == PlotChartType.PolarColumn)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// For example, Bubble yields Color and Size, while RadarArea, listed nowhere in the map,
		/// yields an empty list.
		/// </summary>
		public List<LegendType> SupportedLegends()
		{
			var legendTypes = new List<LegendType>();
			foreach (var lp in LegendsMap)
			{
				if (lp.Value.Contains(this.PlotChartType))
				{
					legendTypes.Add(lp.Key);
				}
			}
			return legendTypes;
		}
	}
}
