/*
 * Builds, on demand, one data point wrapper for each series/category cell of a chart and keeps it
 * in a flat array for reuse. Cells are laid out series-major, so the index is series *
 * CategoryCount + category. The array is sized from Count on first use. Each slot is filled the
 * first time it is read: the series and category members give the data cell and the DataPoint
 * definition, and the wrapper is stored. Enumeration walks series in the outer loop and categories
 * in the inner loop, so it creates every remaining wrapper. GetCachedDataPoint only reads slots
 * that already exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Chart = GrapeCity.ActiveReports.Rendering.Components.Chart.Chart;
	internal sealed class ChartDataPointCollection : IChartDataPointCollection, IEnumerable<IChartDataPoint>, IEnumerable
	{
		private ChartDataPointWrapper[] dataPoints;

		private IChart owner;

		private IChart Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner = value;
			}
		}

		public int CategoryCount
		{
			get
			{
				return Owner.DataPointCategoryCount;
			}
		}

		public int SeriesCount
		{
			get
			{
				return Owner.DataPointSeriesCount;
			}
		}

		/// <summary>
		/// Total number of cells. For example, 2 series and 3 categories give 6.
		/// </summary>
		public int Count
		{
			get
			{
				return CategoryCount * SeriesCount;
			}
		}

		public IChartDataPoint this[int series, int category]
		{
			get
			{
				int index = GetIndex(series, category);
				if (dataPoints == null)
				{
					dataPoints = new ChartDataPointWrapper[Count];
				}
				if (dataPoints[index] == null)
				{
					// The member at the series position supplies the DataMember scope and the
					// DefIndex that select the definition and the data cell below.
					ChartMember seriesMember = (ChartMember)Owner.PlainSeriesMembers[series];
					if (seriesMember == null)
					{
						throw new ArgumentOutOfRangeException("series");
					}
					ChartMember categoryMember = (ChartMember)Owner.PlainCategoryMembers[category];
					if (categoryMember == null)
					{
						throw new ArgumentOutOfRangeException("category");
					}
					// The owner must be the concrete Chart type, because its Data and Definition
					// are needed here; any other IChart fails with an InvalidCastException.
					IDataScopeInternal dataCell = ((Chart)Owner).Data.GetCell(seriesMember.DataMember, categoryMember.DataMember);
					int defIndex = seriesMember.DataMember.DefIndex;
					int defIndex2 = categoryMember.DataMember.DefIndex;
					// When the chart has no ChartData entries, the wrapper gets a fresh default
					// DataPoint instead of a looked-up one.
					DataPoint definition = new DataPoint();
					if (((Chart)Owner).Definition.ChartData.Count > 0)
					{
						// Pie, doughnut, funnel and pyramid charts store points category-first, so
						// the two DefIndex values swap roles. With series DefIndex 1 and category
						// DefIndex 4, a pie reads ChartData[4].DataPoints[1], and a column chart
						// reads ChartData[1].DataPoints[4].
						definition = ((!Owner.Type.UsesCategoryMajorLayout()) ? ((Chart)Owner).Definition.ChartData[defIndex].DataPoints[defIndex2] : ((Chart)Owner).Definition.ChartData[defIndex2].DataPoints[defIndex]);
					}
					dataPoints[index] = new ChartDataPointWrapper(Owner, definition, dataCell);
				}
				return dataPoints[index];
			}
		}

		public ChartDataPointCollection(IChart owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			Owner = owner;
		}

		private int GetIndex(int series, int category)
		{
			if (series >= SeriesCount)
			{
				throw new ArgumentOutOfRangeException("series");
			}
			if (category >= CategoryCount)
			{
				throw new ArgumentOutOfRangeException("category");
			}
			// Worked example with 3 categories: series 1, category 2 maps to 1 * 3 + 2 = 5.
			int index = series * CategoryCount + category;
			if (dataPoints == null)
			{
				dataPoints = new ChartDataPointWrapper[Count];
			}
			return index;
		}

		/// <summary>
		/// Returns null for an out-of-range index or a slot not yet built, and never creates a
		/// wrapper, so callers can ask without forcing evaluation.
		/// </summary>
		internal ChartDataPointWrapper GetCachedDataPoint(int index)
		{
			if (dataPoints != null && index >= 0 && index < dataPoints.Length && dataPoints[index] != null)
			{
				return dataPoints[index];
			}
			return null;
		}

		public IEnumerator<IChartDataPoint> GetEnumerator()
		{
			for (int series = 0; series < SeriesCount; series++)
			{
				for (int category = 0; category < CategoryCount; category++)
				{
					yield return this[series, category];
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
