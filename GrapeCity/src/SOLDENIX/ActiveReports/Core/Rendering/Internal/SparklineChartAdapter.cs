/*
 * Wraps an ISparklineChart and exposes its type, series, marker, range, line and fill settings to
 * the renderer. It also derives a cached slice count and converts the maximum column width to
 * twips.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Range = GrapeCity.ActiveReports.Rendering.Components.Sparkline.Range;
	internal class SparklineChartAdapter
	{
		/// <summary>
		/// Zero means not yet computed; the value is filled on the first read of SliceCount.
		/// </summary>
		private int sliceCount;
		private readonly ISparklineChart chart;
		public SparklineChartAdapter(ISparklineChart chart)
		{
			if (chart == null)
			{
				throw new ArgumentNullException("chart");
			}
			this.chart = chart;
		}
		public SparklineType SparklineType
		{
			get
			{
				return chart.SparklineType;
			}
		}
		public Series Series
		{
			get
			{
				return chart.Series;
			}
		}
		/// <summary>
		/// Line and Area join n points with n − 1 segments, while other types use one slice per
		/// point, so five values give 4 or 5 slices. The result is at least 1 and stays cached
		/// after the first read, so later series changes are not reflected.
		/// </summary>
		public int SliceCount
		{
			get
			{
				if (sliceCount == 0)
				{
					if (chart.SparklineType == SparklineType.Line || chart.SparklineType == SparklineType.Area)
					{
						sliceCount = chart.Series.Count - 1;
					}
					else
					{
						sliceCount = chart.Series.Count;
					}
					if (sliceCount <= 0)
					{
						sliceCount = 1;
					}
				}
				return sliceCount;
			}
		}
		public bool IsMarkerVisible
		{
			get
			{
				return chart.MarkerVisibility;
			}
		}
		public Color MarkerColor
		{
			get
			{
				return chart.MarkerColor;
			}
		}
		public Range Range
		{
			get
			{
				return chart.Range;
			}
		}
		public bool IsRangeVisible
		{
			get
			{
				return chart.RangeVisibility;
			}
		}
		public LineStyle LineStyle
		{
			get
			{
				return chart.LineStyle;
			}
		}
		public FillStyle FillStyle
		{
			get
			{
				return chart.FillStyle;
			}
		}
		public float MaxColumnWidth
		{
			get
			{
				return chart.MaximumColumnWidth.ToTwips();
			}
		}
	}
}
