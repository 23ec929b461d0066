using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Series data points collection.
	/// </summary>
	[TypeConverter(typeof(Converter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.DataPointsEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Serializable]
	public sealed class DataPointsCollection : CollectionBase, IGraphItem, ICloneable
	{
		/// <summary>
		/// Each point is cloned and added through Add, so the copy owns separate points and they
		/// are attached to the copy, not to the source collection.
		/// </summary>
		public object Clone()
		{
			DataPointsCollection coll = new DataPointsCollection();
			foreach (DataPoint p in this)
			{
				coll.Add((DataPoint)p.Clone());
			}
			return coll;
		}

		/// <summary>
		/// Occurs when any contained object fired Change event.
		/// </summary>
		public event EventHandler Change;

		/// <summary>
		/// Not serialized, so a deserialized collection has no parent until AttachParent is called
		/// again.
		/// </summary>
		[NonSerialized]
		private IGraphItem parent;

		#region IGraphItem implementation

		bool IGraphItem.IsAttachable
		{
			get
			{
				return isAttachable;
			}
			set
			{
				isAttachable = value;
			}
		}
		private bool isAttachable = true;
		IGraphItem IGraphItem.Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// When attaching is disabled the call is ignored entirely, and the parent stays as it was.
		/// </summary>
		void IGraphItem.AttachParent(IGraphItem parent)
		{
			if (!isAttachable)
				return;

			this.parent = parent;
			if (parent != null)
			{
				// Every existing point gets the parent series' type and palette settings; a
				// non-Series parent would throw here.
				foreach (DataPoint point in this)
					Series.ApplyCustomPropertiesConfiguration(((Series)parent).Type, ((Series)parent).ColorPalette, point.Properties, true);
			}

			((IGraphItem)this).IsDirty = true;
		}

		/// <summary>
		/// Always reads false; setting true only forwards dirtiness to the parent and raises
		/// Change, and setting false does nothing.
		/// </summary>
		bool IGraphItem.IsDirty
		{
			get
			{
				return false;
			}
			set
			{
				if (value && parent != null)
					parent.IsDirty = true;

				if (value && Change != null)
					Change(this, EventArgs.Empty);
			}
		}

		#endregion

		/// <summary>
		/// Gets the number of points in this collection.
		/// </summary>
		#region Child Items Methods

		[Browsable(false)]
		public int Count
		{
			// Hides the base property only to carry Browsable(false) and keep it out of the
			// property grid.
			get { return base.Count; }
		}

		[Browsable(false)]
		public int Capacity
		{
			get { return base.Capacity; }
			set { base.Capacity = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataPointsCollection"/> class.
		/// </summary>
		public DataPointsCollection(
			)
		{
		}


		/// <summary>
		/// Gets or sets the <see cref="DataPoint"/> object at the 
		/// specified index.
		/// </summary>
		/// <param name="index">The index of the data point that you want to retrieve.</param>
		public DataPoint this[int index]
		{
			get { return (DataPoint)List[index]; }
			set 
			{ 
				// Replacing an item goes through the base Set, which does not run
				// OnInsertComplete, so the new point is attached here instead.
				List[index] = value;
				((IGraphItem)value).AttachParent(this);
				if (parent != null) 
					Series.ApplyCustomPropertiesConfiguration(((Series)parent).Type, ((Series)parent).ColorPalette, value.Properties, true);
			}
		}

		/// <summary>
		/// Adds the specified <see cref="DataPoint"/> to the collection.
		/// </summary>
		/// <param name="value">The <see cref="DataPoint"/> to add.</param>
		public int Add(DataPoint value)
		{
			// Attaching and series configuration happen in OnInsertComplete, which the base list
			// calls after the item is stored.
			return List.Add(value);
		}
		public void AddRange(DataPoint[] value)
		{
			// A null or empty array is a no-op rather than an error.
			if (value == null) return;
			if (value.Length == 0) return;

			foreach (DataPoint point in value)
				Add(point);
		}

		/// <summary>
		/// Determines whether the collection contains the specified value.
		/// </summary>
		/// <param name="value">The <see cref="DataPoint"/> to find in the collection.</param>
		public bool Contains(DataPoint value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Copies the collection to the specified <see cref="DataPoint"/> array.
		/// </summary>
		/// <param name="array">Array to copy to.</param>
		/// <param name="index">Start index.</param>
		public void CopyTo(DataPoint[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Gets the collection zero-index.
		/// </summary>
		/// <param name="value">The value to find.</param>
		/// <returns>The item number in the collection.</returns>
		public int IndexOf(DataPoint value)
		{
			return List.IndexOf(value);
		}
		/// <summary>
		/// Inserts the specified <see cref="DataPoint"/> into the collection.
		/// </summary>
		/// <param name="index">Index to insert value to.</param>
		/// <param name="value">Item to insert.</param>
		public void Insert(int index, DataPoint value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes a specific <see cref="DataPoint"/> from the collection.
		/// </summary>
		/// <param name="value">Item to remove.</param>
		public void Remove(DataPoint value)
		{
			// Only an item that is present is removed and marks the collection dirty, so removing
			// an absent point is silently ignored.
			if (List.Contains(value))
			{
				List.Remove(value);
				((IGraphItem)this).IsDirty = true;
			}
		}

		/// <summary>
		/// Insert complete.
		/// </summary>
		/// <param name="index">Item index.</param>
		/// <param name="value">Changed DataPoint.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			// Shared by Add and Insert: each new point becomes a child of this collection and
			// takes the series type and palette.
			DataPoint point = (DataPoint)value;
			((IGraphItem)point).AttachParent(this);
			if (parent != null)
				Series.ApplyCustomPropertiesConfiguration(((Series)parent).Type, ((Series)parent).ColorPalette, point.Properties, true);
		}

		protected override void OnClearComplete()
		{
			((IGraphItem)this).IsDirty = true;
			base.OnClearComplete();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((IGraphItem)this).IsDirty = true;
			base.OnRemoveComplete(index, value);
		}

		#endregion

		// Data binding helper methods

		/// <summary>
		/// Adds the new point to the data points collection.
		/// Supports multiple Y values for each X point value.
		/// </summary>
		/// <param name="xValue">X point value</param>
		/// <param name="yValue">Y point values array</param>
		/// <returns>Index of added data point.</returns>
		public int AddXY(object xValue, params double[] yValue)
		{
			DataPoint newPoint = new DataPoint();
			newPoint.XValue = xValue;
			newPoint.YValues = new DoubleArray(yValue);
			return Add(newPoint);
		}

		public int AddY(params double[] yValue)
		{
			DataPoint newPoint = new DataPoint();
			newPoint.YValues = new DoubleArray(yValue);
			return Add(newPoint);
		}

		/// <summary>
		/// Binds series points collection to a data source.
		/// </summary>
		/// <param name="xDataSource">X values data source.</param>
		/// <param name="xField">X values data source field name.</param>
		/// <param name="yDataSource">Y values data source.</param>
		/// <param name="yFields">Semicolon-separated list of Y values data source field names.</param>
		public void DataBindXY(object xDataSource, string xField, object yDataSource, string yFields)
		{
			BindingUtil.CheckDataSource(xDataSource);
			BindingUtil.CheckDataSource(yDataSource);

			// A detached collection has no parent, so the series is null here and the call fails.
			Series series = (Series)((IGraphItem)this).Parent;
			PointData[] pt = BindingUtil.CalculateSeriesData(series, xDataSource, xField, yDataSource, yFields);
			// A null result leaves the existing points untouched.
			if (pt == null)
				return;
			series.initPointsCollection(Series.getPointsCollectionFromArray(pt), true);
		}

		/// <summary>
		/// Binds series points collection to a data source.
		/// </summary>
		/// <param name="yDataSource">Y values data source.</param>
		/// <param name="yFields">Semicolon-separated list of Y values data source field names.</param>
		public void DataBindY(object yDataSource, string yFields)
		{
			BindingUtil.CheckDataSource(yDataSource);

			Series series = (Series)((IGraphItem)this).Parent;
			PointData[] pt = BindingUtil.CalculateSeriesData(series, null, null, yDataSource, yFields);
			if (pt == null)
				return;
			series.initPointsCollection(Series.getPointsCollectionFromArray(pt), true);
		}

		#region DataBindXY, DataBindXY from .NET Base types

		/// <summary>
		/// Binds the collection to an IEnumerable from base .NET types.
		/// </summary>
		/// <param name="xValueEnumerable">An 'IEnumerable' collection of X values to be bound.</param>
		/// <param name="yEnumerableValues">An 'IEnumerable' collection of Y values to be bound.</param>
		/// <exception cref="InvalidOperationException">Enumerators are of a different lengths</exception>
		public void DataBindXY(IEnumerable xValueEnumerable, params IEnumerable[] yEnumerableValues)
		{
			// Get enumerators
			IEnumerator xEnum = xValueEnumerable.GetEnumerator();
			IEnumerator[] yEnum = new IEnumerator[yEnumerableValues.Length];
			for (int i = 0; i < yEnumerableValues.Length; i++)
				yEnum[i] = yEnumerableValues[i].GetEnumerator();

			// The points are cleared before enumeration starts, so a length mismatch found later
			// leaves a partly filled collection.
			this.Clear();
			while (true)
			{
				// Check ending condition
				bool done = true;
				bool differentLengths = false;

				// Every enumerator is advanced on every pass so that all of them can be checked
				// together for ending.
				bool b = xEnum.MoveNext();
				done &= !b;
				differentLengths |= !b;

				for (int i = 0; i < yEnum.Length; i++)
				{
					b = yEnum[i].MoveNext();
					done &= !b;
					differentLengths |= !b;
				}
				// Some enumerators ended and others did not, so the inputs differ in length. For
				// example, 3 X values against 2 Y values fail on the third pass.
				if (!done && differentLengths)
					throw new InvalidOperationException("Can't bind. All enumerators should have the same length");

				if (done)
					break;

				object xValue = xEnum.Current;

				double[] yValues = new double[yEnum.Length];
				for (int i = 0; i < yEnum.Length; i++)
					yValues[i] = Convert.ToDouble(yEnum[i].Current, CultureInfo.InvariantCulture);

				this.AddXY(xValue, yValues);
			}
		}

		/// <summary>
		/// Binds the collection to IEnumerables from base .NET types.
		/// </summary>
		/// <param name="yEnumerableValues">An 'IEnumerable' collection of Y values to be bound.</param>
		/// <exception cref="InvalidOperationException">Enumerators are of a different lengths</exception>
		public void DataBindY(params IEnumerable[] yEnumerableValues)
		{
			// Get enumerators
			IEnumerator[] yEnum = new IEnumerator[yEnumerableValues.Length];
			// With no Y sequences, done stays true on the first pass and the call only clears the
			// collection.
			for (int i = 0; i < yEnumerableValues.Length; i++)
				yEnum[i] = yEnumerableValues[i].GetEnumerator();

			this.Clear();
			while (true)
			{
				// Check ending condition
				bool done = true;
				bool differentLengths = false;
				for (int i = 0; i < yEnum.Length; i++)
				{
					bool b = yEnum[i].MoveNext();
					done &= !b;
					differentLengths |= !b;
				}
				if (!done && differentLengths)
					throw new InvalidOperationException("Can't bind. All enumerators should have the same length");

				if (done)
					break;

				double[] yValues = new double[yEnum.Length];
				for (int i = 0; i < yEnum.Length; i++)
					yValues[i] = Convert.ToDouble(yEnum[i].Current, CultureInfo.InvariantCulture);

				this.AddY(yValues);
			}
		}

		/// <summary>
		/// Binds the chart to an array type.
		/// </summary>
		/// <param name="xValues">An array of X values.</param>
		/// <param name="yValues">Any array, containing Y values.</param>
		/// <exception cref="ArgumentNullException">An xValues exception occurred.</exception>
		/// <exception cref="ArgumentException">Length of each Y array should be greater 0</exception>
		/// <exception cref="ArgumentException">All Y values should have the same length</exception>
		/// <exception cref="ArgumentException">X values should have the same length as Y values</exception>
		public void DataBindXY(object[] xValues, params double[][] yValues)
		{
			if (xValues == null) throw new ArgumentNullException("xValues");
			if (yValues == null) throw new ArgumentNullException("yValues");
			if (yValues.Length == 0) throw new ArgumentException("Should be provided at least one of yValues", "yValues");
			// Only the first Y array is checked for being empty; the loop below then requires the
			// others to have the same length.
			if (yValues[0].Length == 0) throw new ArgumentException("Y series values can't be of length 0", "yValues");
			int yLength = yValues[0].Length;
			// check all yValues are the same length.
			for (int i = 1; i < yValues.Length; i++)
			{
				if (yValues[i].Length != yLength)
					throw new ArgumentException("All Y values should have the same length", "yValues");
			}
			if (yLength != xValues.Length)
				throw new ArgumentException("X values should have the same length as Y values", "xValues");

			Clear();
			// The input is transposed: point i takes the i-th value of every Y array. For example,
			// {1,2} and {3,4} give points (1,3) and (2,4).
			for (int i = 0; i < yLength; i++)
			{
				double[] yArr = new double[yValues.Length];
				for (int j = 0; j < yValues.Length; j++)
				{
					yArr[j] = yValues[j][i];
				}
				AddXY(xValues[i], yArr);
			}
		}

		public void DataBindY(params double[][] yValues)
		{
			if (yValues == null) throw new ArgumentNullException("yValues");
			if (yValues.Length == 0) throw new ArgumentException("Should be provided at least one of yValues", "yValues");
			if (yValues[0].Length == 0) throw new ArgumentException("Y series values can't be of length 0", "yValues");
			int yLength = yValues[0].Length;
			// check all yValues are the same length.
			for (int i = 1; i < yValues.Length; i++)
			{
				if (yValues[i].Length != yLength)
					throw new ArgumentException("All Y values should have the same length", "yValues");
			}

			Clear();
			for (int i = 0; i < yLength; i++)
			{
				double[] yArr = new double[yValues.Length];
				for (int j = 0; j < yValues.Length; j++)
				{
					yArr[j] = yValues[j][i];
				}
				AddY(yArr);
			}
		}
		#endregion

		/// <summary>
		/// Provides a <see cref="TypeConverter"/> which is capable of converting
		/// collection of data points to other types.
		/// </summary>
		[Browsable(false)]
		public sealed class Converter : ExpandableObjectConverter
		{
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
					throw new ArgumentNullException("destinationType");

				// The property grid shows a fixed placeholder for any collection; a null value
				// means evaluation failed.
				if (destinationType == typeof(string) && (value != null))
					return "(Collection)";

				if (destinationType == typeof(string) && (value == null))
					return "null (error during formula evaluation)";

				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

	}
}
