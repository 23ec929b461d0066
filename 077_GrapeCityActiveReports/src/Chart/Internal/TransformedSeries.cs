/*
 * Base for series derived from another series. A subclass supplies ComputeValues, which produces
 * the transformed values and their matching source indexes. The base runs it once, on first access
 * to Values or SourceIndices, and keeps both arrays for the life of the instance. SeriesData and
 * SourceDataIndexProvider wrap these arrays as lazily created providers, and point names are
 * mapped back through the source indexes to the original label provider.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class TransformedSeries : IPointNameProvider
	{
		public TransformedSeries(IPointNameProvider labelProvider, IDataProvider seriesDataProvider)
		{
			dataProvider = seriesDataProvider;
			this.labelProvider = labelProvider;
		}

		public IDataProvider SeriesData
		{
			get
			{
				if (seriesData == null)
				{
					seriesData = CreateSeriesData();
				}
				return seriesData;
			}
		}

		public IDataProvider SourceDataIndexProvider
		{
			get
			{
				if (sourceDataIndexProvider == null)
				{
					sourceDataIndexProvider = CreateSourceDataIndexProvider();
				}
				return sourceDataIndexProvider;
			}
		}

		public IPointNameProvider LabelData
		{
			get
			{
				return this;
			}
		}

		protected abstract void ComputeValues(out double[] values, out int[] indices);

		protected double[] Values
		{
			get
			{
				if (values == null)
				{
					ComputeValues(out values, out sourceIndices);
				}
				return values;
			}
		}

		/// <summary>
		/// Values is read here only so that it fills sourceIndices as a side effect.
		/// </summary>
		protected int[] SourceIndices
		{
			get
			{
				if (sourceIndices == null)
				{
					values = Values;
				}
				return sourceIndices;
			}
		}

		protected virtual IDataProvider CreateSeriesData()
		{
			return new ValueSeriesData(this);
		}

		protected virtual IDataProvider CreateSourceDataIndexProvider()
		{
			return new IndexSeriesData(this);
		}

		/// <summary>
		/// An index outside the index array falls back to the number's own text.
		/// </summary>
		public virtual object GetPointName(int pointIndex)
		{
			if (SourceIndices == null || pointIndex < 0 || pointIndex >= SourceIndices.Length)
			{
				return pointIndex.ToString();
			}

			return labelProvider.GetPointName(SourceIndices[pointIndex]);
		}

		/// <summary>
		/// Exposes the computed values. No point is ever empty or null, and DataGeneration is
		/// always 0.
		/// </summary>
		private class ValueSeriesData : IDataProvider
		{
			private readonly TransformedSeries owner;

			public ValueSeriesData(TransformedSeries owner)
			{
				this.owner = owner;
			}

			public int Count
			{
				get
				{
					return owner.Values.Length;
				}
			}

			public double this[int index]
			{
				get
				{
					return owner.Values[index];
				}
			}

			public int DataGeneration
			{
				get
				{
					return 0;
				}
			}

			public bool IsEmpty(int index)
			{
				return false;
			}

			public bool IsNull(int index)
			{
				return false;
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
		}

		private class IndexSeriesData : IDataProvider
		{
			private readonly TransformedSeries owner;

			public IndexSeriesData(TransformedSeries owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Count follows the values array, so a trailing extra entry in the index array is not
			/// exposed through this provider.
			/// </summary>
			public int Count
			{
				get
				{
					return owner.Values.Length;
				}
			}

			public double this[int index]
			{
				get
				{
					return owner.SourceIndices[index];
				}
			}

			public int DataGeneration
			{
				get
				{
					return 0;
				}
			}

			public bool IsEmpty(int index)
			{
				return false;
			}

			public bool IsNull(int index)
			{
				return false;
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
		}

		protected readonly IDataProvider dataProvider;

		protected readonly IPointNameProvider labelProvider;

		private IDataProvider seriesData;

		private IDataProvider sourceDataIndexProvider;

		private double[] values;

		private int[] sourceIndices;
	}
}
