/*
 * Presents a chart's data points as a series-by-category grid held in a flat array, with one slot
 * per series and category pair. The indexer builds each point on first access from two sources,
 * the data cell where the flattened series and category members meet and the matching data point
 * definition, and then caches it. Enumeration goes through every category of series 0, then series
 * 1, and so on, so a full enumeration creates every point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using DefDataPoint = GrapeCity.ActiveReports.PageReportModel.DataPoint;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ChartDataPointCollection : IChartDataPointCollection, IEnumerable<IChartDataPoint>, IEnumerable
	{
		/// <summary>
		/// Flat store indexed by series * CategoryCount + category; it is sized to Count and
		/// allocated on first use.
		/// </summary>
		private ChartDataPoint2[] dataPoints;

		private IChart owner;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Reviewed. Suppression is OK here.")]
		public ChartDataPointCollection(IChart owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException(nameof(owner));
			}
			Owner = owner;
		}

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

		public int Count
		{
			get
			{
				// For example, 3 series and 4 categories give 12 slots.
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
					dataPoints = new ChartDataPoint2[Count];
				}
				// Each slot is filled once; the owner's flattened members are cast to ChartMember
				// to reach their data members.
				if (dataPoints[index] == null)
				{
					ChartMember seriesMember = (ChartMember)Owner.PlainSeriesMembers[series];
					if (seriesMember == null)
					{
						throw new ArgumentOutOfRangeException(nameof(series));
					}
					ChartMember categoryMember = (ChartMember)Owner.PlainCategoryMembers[category];
					if (categoryMember == null)
					{
						throw new ArgumentOutOfRangeException(nameof(category));
					}
					// The data cell is looked up in the chart's data by the series and category
					// data members.
					IDataScopeInternal cell = ((Chart)Owner).Data.GetCell(seriesMember.DataMember, categoryMember.DataMember);
					int defIndex = seriesMember.DataMember.DefIndex;
					int defIndex2 = categoryMember.DataMember.DefIndex;
					DefDataPoint defDataPoint = new DefDataPoint();
					// When the chart has no data definitions, the point uses a newly constructed
					// default DataPoint definition.
					if (((Chart)Owner).Definition.ChartData.Count > 0)
					{
						// Pie, funnel and pyramid charts index ChartData by the category and
						// DataPoints by the series, the reverse of other chart types. For example,
						// with series definition index 1 and category index 2, a pie reads
						// ChartData[2].DataPoints[1] and a column chart reads
						// ChartData[1].DataPoints[2].
						defDataPoint = Owner.Type.IsPieFunnelOrPyramid() ? ((Chart)Owner).Definition.ChartData[defIndex2].DataPoints[defIndex] : ((Chart)Owner).Definition.ChartData[defIndex].DataPoints[defIndex2];
					}
					dataPoints[index] = new ChartDataPoint2(Owner, defDataPoint, cell);
				}
				return dataPoints[index];
			}
		}

		private int GetIndex(int series, int category)
		{
			if (series >= SeriesCount)
			{
				throw new ArgumentOutOfRangeException(nameof(series));
			}
			if (category >= CategoryCount)
			{
				throw new ArgumentOutOfRangeException(nameof(category));
			}
			// For example, with 4 categories, series 2 and category 1 map to 2 * 4 + 1 = 9.
			int num = (series * CategoryCount) + category;
			if (dataPoints == null)
			{
				dataPoints = new ChartDataPoint2[Count];
			}
			return num;
		}

		internal ChartDataPoint2 FindDataPoint(int index)
		{
			// Returns null instead of creating a point, so only points the indexer has already
			// built can be found.
			if (dataPoints == null || index < 0 || index >= dataPoints.Length || dataPoints[index] == null)
			{
				return null;
			}
			return dataPoints[index];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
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
	}
}
