/*
 * Typed list of AggregatableSeriesData built on CollectionBase. Add returns the new item's index,
 * and the indexer casts stored items back to that type.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class SeriesDataCollection : CollectionBase
	{
		public int Add(AggregatableSeriesData anObject)
		{
			return List.Add(anObject);
		}

		public void Remove(AggregatableSeriesData value)
		{
			List.Remove(value);
		}

		public AggregatableSeriesData this[int index]
		{
			get
			{
				return (AggregatableSeriesData)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		public int IndexOf(AggregatableSeriesData value)
		{
			return List.IndexOf(value);
		}
	}
}
