/*
 * Singleton provider with no points: Count is 0, every index reports empty and null, the indexer
 * returns 0, and it is not date-time. AggregatableSeriesData holds it in place of a null provider.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class EmptySeriesData : IDataProvider
	{
		private EmptySeriesData()
		{
		}

		public int Count
		{
			get
			{
				return 0;
			}
		}

		public double this[int index]
		{
			get
			{
				return 0.0f;
			}
		}

		public bool IsEmpty(int index)
		{
			return true;
		}

		public bool IsNull(int index)
		{
			return true;
		}

		public int DataGeneration
		{
			get
			{
				return 0;
			}
		}

		#region IDataInfo Members

		public bool IsDateTime
		{
			get
			{
				return false;
			}
		}
		#endregion

		public static readonly IDataProvider Instance = new EmptySeriesData();
	}
}
