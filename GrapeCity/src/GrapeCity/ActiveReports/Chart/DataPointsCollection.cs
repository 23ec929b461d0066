namespace GrapeCity.ActiveReports.Chart
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	using GrapeCity.ActiveReports.Chart.Internal;
	using System.Globalization;


	/// <summary>
	/// DataPoint collection.
	/// </summary>
	[Serializable]
	[System.ComponentModel.TypeConverterAttribute(typeof(Converter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.DataPointsEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class DataPointsCollection : CollectionBase, IGraphItem, ICloneable
	{
		#region Properties
		/// <summary>
		/// Creates copy of this collection.
		/// </summary>
		/// <remarks>
		/// Deep clone method.
		/// </remarks>
		/// <returns>Copy of this collection.</returns>
		public object Clone()
		{
			// Each point is cloned, so the copy shares no DataPoint objects with the source. The
			// Change handlers and the parent are not carried over.
			DataPointsCollection result = new DataPointsCollection();
			foreach (DataPoint point in this)
			{
				result.Add((DataPoint)point.Clone());
			}
			return result;
		}

		#endregion

		#region Events

		/// <summary>
		/// Event occurs when data point collection changes.
		/// </summary>
		public event EventHandler Change = null;

		#endregion

		#region IGraphItem Members

		/// <summary>
		/// When false, AttachParent does nothing, so the collection keeps its current parent.
		/// </summary>
		bool isAttachable = true;

		bool IGraphItem.IsAttachable
		{
			get { return this.isAttachable; }
			set { this.isAttachable = value; }
		}

		[NonSerialized] private IGraphItem parent = null;

		IGraphItem IGraphItem.Parent
		{
			get { return this.parent; }
		}

		void IGraphItem.AttachParent(IGraphItem parent)
		{
			// A collection marked not attachable ignores new parents and is not marked dirty.
			if (!this.isAttachable)
				return;

			// The parent is cast to Series below, so any other non-null parent type throws
			// InvalidCastException.
			this.parent = parent;
			if (parent != null)
			{
				// Series defaults for type and palette are applied again to every existing point
				// whenever a Series parent is attached.
				foreach (DataPoint point in this)
				{
					Series.ApplyPropertyDefaults(((Series)parent).Type, ((Series)parent).ColorPalette, point.Properties, true);
				}
			}
			((IGraphItem)this).IsDirty = true;
		}

		/// <summary>
		/// Always reads false; setting true only forwards the change to the parent and the Change
		/// event.
		/// </summary>
		bool IGraphItem.IsDirty
		{
			get
			{
				// This object does not seiralize itself, because it is meaningless
				// As a result its dirty property doenot have any sense.
				return false;
			}
			// Setting false does nothing; setting true marks the parent dirty before raising
			// Change.
			set
			{
				// if someone changes internal value, then it should force internal chart to
				// be redrawn

				if (value)
				{
					// force any parent object to mark itself as dirty
					if (this.parent != null)
						this.parent.IsDirty = true;

					if (this.Change != null)
						this.Change(this, EventArgs.Empty);
				}
			}
		}
		#endregion

		#region Public interface

		/// <summary>
		/// Gets the number of elements actually contained in the DataPoint collection.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int Count
		{
			get { return base.Count; }
		}

		/// <summary>
		/// Gets or sets the number of elements the DataPoint collection can contain.
		/// </summary>
		/// <example>
		/// <para>This example shows how to set the number of elements the data point collection can contain.</para>
		/// <code>collection.Capacity = position;</code>
		/// </example>
		[System.ComponentModel.Browsable(false)]
		public int Capacity
		{
			// Lowering Capacity below Count throws ArgumentOutOfRangeException from
			// CollectionBase.
			get { return base.Capacity; }
			set { base.Capacity = value; }
		}

		/// <summary>
		/// Gets or sets instance of DataPoint at the specified zero-based index.
		/// </summary>
		/// <param name="index">The zero-based index of where to insert item into collection.</param>
		public DataPoint this[int index]
		{
			get
			{ return (DataPoint)this.List[index]; }
			set
			{
				// Setting through List runs CollectionBase's OnSet hooks, not OnInsertComplete, so
				// the parent attach and defaults are repeated here by hand.
				this.List[index] = value;
				//when adding point when series have been already declared
				//only we have collection's parent value and apply to point
				((IGraphItem)value).AttachParent(this);
				if (this.parent != null)
					Series.ApplyPropertyDefaults(((Series)this.parent).Type, ((Series)this.parent).ColorPalette, value.Properties, true);
			}
		}

		/// <summary>
		/// Adds new DataPoint to the end of the DataPoint collection.
		/// </summary>
		/// <param name="value">data point</param>
		/// <returns>The DataPoint collection index at which the data point has been added.</returns>
		public int Add(DataPoint value)
		{
			// Adding through List fires OnInsertComplete, which attaches the point and applies the
			// series defaults.
			return this.List.Add(value);
		}

		/// <summary>
		/// Copies the elements of an array to the end of the DataPoint collection.
		/// </summary>
		/// <remarks>
		/// Adds array of data points to the end of the data point collection.
		/// </remarks>
		/// <param name="value">array of data points</param>
		public void AddRange(DataPoint[] value)
		{
			// Null and empty arrays are both skipped without error.
			if (value == null)
				return;

			if (value.Length == 0)
				return;

			foreach (DataPoint dataPoint in value)
			{
				this.Add(dataPoint);
			}
		}

		/// <summary>
		/// Checks whether collection contains specified data point.
		/// </summary>
		/// <remarks>
		/// Checks whether collection contains specified data point.
		/// </remarks>
		/// <param name="value">value of data point</param>
		/// <returns>true if collection contains value, otherwise false</returns>
		public bool Contains(DataPoint value)
		{
			return this.List.Contains(value);
		}

		/// <summary>
		/// Copies the elements of the data points collection to the specified one-dimensional <see cref="System.Array"/> at the specified index.
		/// </summary>
		/// <remarks>
		/// Copies the elements of the data points collection to the specified one-dimensional <see cref="System.Array"/> at the specified index.
		/// </remarks>
		/// <example>
		/// <para>This example shows how to copy the elements of the data points collection to the specified one-dimensional data point, 
		/// starting at the specified target index.</para>
		/// <code>DataPoint[] pointArray = new DataPoint[3];
		///System.Windows.Forms.MessageBox.Show(series.Points.ToString());
		///series.Points.CopyTo(pointArray, 3);
		///System.Windows.Forms.MessageBox.Show(pointArray.ToString());
		/// // result:
		/// // series.Points = GrapeCity.ActiveReports.Chart.DataPointsCollection
		/// // pointArray = 3 (DataPoint[] {GrapeCity.ActiveReports.Chart.DataPoint})</code>
		/// <code lang="VB">Dim pointArray As DataPoint() = New DataPoint(2) {}
		///System.Windows.Forms.MessageBox.Show(series.Points.ToString())
		///series.Points.CopyTo(pointArray, 3)
		///System.Windows.Forms.MessageBox.Show(pointArray.ToString())
		/// ' result:
		/// ' series.Points = GrapeCity.ActiveReports.Chart.DataPointsCollection
		/// ' pointArray = 3 (DataPoint[] {GrapeCity.ActiveReports.Chart.DataPoint})</code>
		/// </example>
		/// <param name="array">The one-dimensional that is the destination of the elements copied from the DataPointsCollection. 
		/// The data points array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in the destination one-dimensional Array at which copying begins. </param>
		public void CopyTo(DataPoint[] array, int index)
		{
			// Fails if array has too little room from index onward, for example 3 points with
			// index 3 in a 3-slot array.
			this.List.CopyTo(array, index);
		}

		/// <summary>
		/// Searches the collection for a specific value and returns the zero-based index 
		/// of the first occurrence in the DataPoint collection.
		/// </summary>
		/// <remarks>
		/// Searches the DataPoint collection for a specific value and returns the zero-based index 
		/// of the first occurrence within the DataPoint collection
		/// </remarks>
		/// <param name="value">The value to search for.</param>
		/// <returns>The zero-based index of the first occurrence of value, if found; otherwise, -1.</returns>
		public int IndexOf(DataPoint value)
		{
			return this.List.IndexOf(value);
		}

		/// <summary>
		/// Inserts the specified index into the collection.
		/// </summary>
		/// <remarks>
		/// Inserts the specified DataPoint instence into the collection with specified zero-based index.
		/// </remarks>
		/// <param name="index">The zero-based index for the location in the collection where the instance would be inserted.</param>
		/// <param name="value">The DataPoint to be inserted.</param>
		public void Insert(int index, DataPoint value)
		{
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Removes the specified DataPoint from the collection.
		/// </summary>
		/// <param name="value">The DataPoint collection item.</param>
		public void Remove(DataPoint value)
		{
			// Checked first because CollectionBase's Remove throws on an item it does not hold; a
			// missing point is ignored here.
			if (this.List.Contains(value))
			{
				// OnRemoveComplete already marks the collection dirty, so a successful Remove
				// raises Change twice.
				this.List.Remove(value);

				((IGraphItem)this).IsDirty = true;
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Sets the value to the item.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">Value to set</param>
		protected override void OnInsertComplete(int index, object value)
		{
			// Throws InvalidCastException for anything that is not a DataPoint, once the item is
			// already in the list.
			DataPoint point = (DataPoint)value;

			((IGraphItem)point).AttachParent(this);
			if (this.parent != null)
				Series.ApplyPropertyDefaults(((Series)this.parent).Type, ((Series)this.parent).ColorPalette, point.Properties, true);
		}

		/// <summary>
		/// Marks collection as dirty.
		/// </summary>
		protected override  void OnClearComplete()
		{
			// The base class CollectionBase performs some specific operations during clearing.
			// If your subclass needs to perform additional operations before or after the list 
			// is cleared, use the specialized methods OnClear and OnClearComplete. 
			// When clearing the collection, the Clear method then performs the following actions:
			//    - Calls the OnClear method of the collection.
			//    - Performs additional custom processes before clearing the contents of the collection. 
			//    - Clears the contents of the collection.
			//    - Performs additional custom processes after clearing the contents of the collection.
			//    - Calls the OnClearComplete method of the collection.
			((IGraphItem)this).IsDirty = true;
			// The dirty flag is set before the base call, so Change handlers run while the
			// collection is already empty.
			base.OnClearComplete();
		}

		/// <summary>
		/// Marks collection as dirty.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found. </param>
		/// <param name="value">The value to remove from index.</param>
		protected override void OnRemoveComplete( int index, object value )
		{
			// The base class CollectionBase performs some specific operations during removal of an element. 
			// If your subclass needs to perform additional operations before or after an element 
			// is removed, use the specialized methods OnRemove and OnRemoveComplete. 
			// When removing an element, the RemoveAt method then performs the following actions:
			//   - Calls the OnRemove method of the collection.
			//   - Performs additional custom processes before removing the element.
			//   - Removes the element from the collection.
			//   - Performs additional custom processes after removing the element.
			//   - Calls the OnRemoveComplete method of the collection.
			((IGraphItem)this).IsDirty = true;
			// The dirty flag is raised after the element is gone, so Change handlers see the new
			// Count.
			base.OnRemoveComplete (index, value);
		}
		#endregion

		#region DataBinding members
		/// <summary>
		/// Adds new data point to the data point collection with specified x - value and y - value
		/// </summary>
		/// <param name="xValue">x - value</param>
		/// <param name="yValue">array of y - values</param>
		/// <returns>index of data point</returns>
		public int AddXY(object xValue, params double[] yValue)
		{
			// The y array is kept by the new DoubleArray without copying, so later changes to
			// yValue show in the point.
			DataPoint point = new DataPoint();
			point.XValue = xValue;
			point.YValues = new DoubleArray( yValue);
			return this.Add( point );
		}

		/// <summary>
		/// Adds new data point with specified y - value
		/// </summary>
		/// <param name="yValue">array of y - values</param>
		/// <returns>index of data point</returns>
		public int AddY(params double[] yValue)
		{
			DataPoint point = new DataPoint();
			point.YValues = new DoubleArray( yValue );
			return this.Add( point );
		}

		/// <summary>
		/// Specifies outer X and Y datasources to plot data.
		/// </summary>
		/// <remarks>
		/// Data has to be bound specifyig x and outer datasources such as array, <see cref="System.Data.DataTable"/> and so on.
		/// </remarks>
		/// <param name="xDataSource">Outer datasource</param>
		/// <param name="xField">Field to get x - values</param>
		/// <param name="yDataSource">Outer datasource</param>
		/// <param name="yFields">names of Y fields</param>
		public void DataBindXY( object xDataSource, string xField, object yDataSource, string yFields)
		{
			// Null sources skip the check and are passed on to BindingUtil as they are.
			if (xDataSource != null)
				BindingUtil.CheckDataSource(xDataSource);
			if (yDataSource != null)
				BindingUtil.CheckDataSource(yDataSource);
			// The collection must be attached to a Series; with no parent, series is null and
			// SetPoints throws NullReferenceException.
			Series series = (Series) this.parent;
			PointData[] bindPoints = BindingUtil.GetPointDataForSeries(
				series, xDataSource, xField, yDataSource, yFields );
			// A null result leaves the current points untouched.
			if (bindPoints == null)
				return;
			// Points are replaced through the series, not added to this collection one by one.
			series.SetPoints(Series.CreatePointsFromData(bindPoints), true);
		}

		/// <param name="yDataSource">Outer datasource</param>
		/// <param name="yFields">names of Y fields</param>
		public void DataBindY( object yDataSource, string yFields)
		{
			// Without a Series parent this throws, the same as DataBindXY.
			if (yDataSource != null)
				BindingUtil.CheckDataSource(yDataSource);

			Series parent = (Series)this.parent;
			PointData[] bindPoints = BindingUtil.GetPointDataForSeries(
				parent, null, null, yDataSource, yFields );

			if (bindPoints == null)
				return;

			parent.SetPoints(Series.CreatePointsFromData(bindPoints), true);
		}

		/// <summary>
		/// Specify outer X and Y datasources to plot data.
		/// </summary>
		/// <remarks>
		/// Data has to be bound specifying X and Y enumerable values.</remarks>
		/// <example>
		/// <para>This example shows how to specify outer X and Y datasources to plot data.</para>
		/// <code>char[] string1 = new char[]{'a', 'b', 'c'};
		///int[] string2 = new int[]{100, 300, 500};
		///string[] string3 = new string[]{"adfsdf", "543rwerwef", "dfgddfgdf"};
		///string[] string4 = new string[]{"gfxuweiykg", "fdgg", "fd"};
		/// // Drop all the points before adding new ones, since you do not want
		/// // them to be added to counted already.
		///series.Points.Clear();
		///series.Points.DataBindXY (string1, string2, string3, string4);
		/// </code>
		/// <code lang="VB">Dim string1 As Char() = New Char() {"a"c, "b"c, "c"c}
		///Dim string2 As Integer() = New Integer() {100, 300, 500}
		///Dim string3 As String() = New String() {"adfsdf", "543rwerwef", "dfgddfgdf"}
		///Dim string4 As String() = New String() {"gfxuweiykg", "fdgg", "fd"}
		/// ' Drop all the points before adding new ones, since you do not want
		/// ' them to be added to counted already.
		///series.Points.Clear()
		///series.Points.DataBindXY(string1, string2, string3, string4)</code>
		/// </example>
		/// <param name="xValueEnumerable">Values of X axis</param>
		/// <param name="yEnumerableValues">Array of numeric values.</param>
		public void DataBindXY(IEnumerable xValueEnumerable, params IEnumerable[] yEnumerableValues)
		{
			// All enumerators are taken before Clear, so a bad source throws while the old points
			// are still in place.
			var tmp = xValueEnumerable.GetEnumerator();
			var ytmp = new IEnumerator[yEnumerableValues.Length];

			for(int i = 0; i < yEnumerableValues.Length; ++i)
				ytmp[i] = yEnumerableValues[i].GetEnumerator();

			// Old points are dropped before iterating, so a mismatch exception partway leaves only
			// the points added up to then.
			this.Clear();

			while(true) 
			{
				bool allEof = true;
				bool hasEof = false;
				// True means x has another item; allEof and hasEof track whether every source
				// ended and whether any source ended.
				bool xeof = tmp.MoveNext();
				allEof = allEof && !xeof;
				hasEof = hasEof || !xeof;
				for (int j = 0;j < ytmp.Length;j++)
				{
					bool result = ytmp[j].MoveNext();
					allEof = allEof && !result;
					hasEof = hasEof || !result;
				}
				// All sources must end on the same step. For example, 3 x values with 2 y values
				// add two points and then throw.
				if(!allEof && hasEof)
					throw new InvalidOperationException("Iteration is not syncronized");
				// The loop stops only when every source ends together.
				if(allEof)
					break;

				double[] yvalues = new double[ytmp.Length];

				// Each y item is turned into a double in the invariant culture, so a string "1.5"
				// reads as one and a half on any machine; a string that is not a number throws
				// FormatException.
				for(int i = 0; i < ytmp.Length; ++i)
					yvalues[i] = Convert.ToDouble(ytmp[i].Current, CultureInfo.InvariantCulture);

				// Point i takes the i-th item of every y source, one y value per source.
				this.AddXY(tmp.Current, yvalues);
			}
		}

		/// <summary>
		/// Specify outer X and Y datasources to plot data.
		/// </summary>
		/// <remarks>
		/// Data has to be bound specifying X and Y enumerable values.
		/// </remarks>
		/// <param name="yEnumerableValues">array of enumeration of Y values</param>
		public void DataBindY(params IEnumerable[] yEnumerableValues)
		{
			// With no sources the first loop step finds every source ended and leaves the
			// collection empty.
			IEnumerator[] ytmp = new IEnumerator[yEnumerableValues.Length];

			for(int i = 0; i < yEnumerableValues.Length; ++i)
				ytmp[i] = yEnumerableValues[i].GetEnumerator();

			this.Clear();

			while(true) 
			{
				bool isEof = true;
				bool hasEof = false;
				for (int j = 0;j < ytmp.Length;j++)
				{
					bool result = ytmp[j].MoveNext();
					isEof = isEof && !result;
					hasEof = hasEof || !result;
				}
				if(!isEof && hasEof)
					throw new InvalidOperationException("Iteration is not syncronized");
				if(isEof)
					break;

				double[] yvalues = new double[ytmp.Length];

				for(int i = 0; i < ytmp.Length; ++i)
					yvalues[i] = Convert.ToDouble(ytmp[i].Current, CultureInfo.InvariantCulture);

				// Points get no x value; only y values are set.
				this.AddY(yvalues);
			}
		}

		/// <summary>
		/// Specify X and Y arrays to plot data.
		/// </summary>
		/// <param name="xValues">x - values</param>
		/// <param name="yValues">two - dimension array of y - values</param>
		/// <exception cref="System.ArgumentNullException">xValues is null.</exception>
		/// <exception cref="System.ArgumentNullException">xValue is null.</exception>
		/// <exception cref="System.ArgumentException">the argument is not valid</exception>
		/// <exception cref="System.ArgumentException">zero length is not valid</exception>
		/// <exception cref="System.ArgumentException">yValues must contain equal number of groups</exception>
		/// <exception cref="System.ArgumentException">There should be no less x-values than values in one group of y-values</exception>
		/// <example>
		/// <para>This example shows how to specify X and Y arrays to plot data using two-dimensional array.</para>
		/// <code>series.DataPoints.Clear();
		///series.DataPoints.DataBindXY(new object[] { 4, 5, 10 }, new double[][] { new double[] { 10, 4 }, new double[] { 30, 40 }, new double[] { 40, 2 } });</code>
		/// </example>
		public void DataBindXY(object[] xValues, params double[][] yValues)
		{
			if( xValues == null )
				throw new ArgumentNullException( ResourceStringTable.GetResourceString(24492) );

			if( yValues == null )
				throw new ArgumentNullException( ResourceStringTable.GetResourceString(24484) );

			// The check is for at least one group, although the message speaks of two arguments.
			if( yValues.Length < 1 )
				throw new ArgumentException( "For multidimensional case at least 2 arguments", ResourceStringTable.GetResourceString(24484) );

			if( yValues[0].Length < 1 )
				throw new ArgumentException( "There should be at least one y-value", ResourceStringTable.GetResourceString(24484) );

			// yValues[i] is one series of values, and yLength is the number of points to create. A
			// null group throws NullReferenceException at its Length.
			int yLength = yValues[0].Length;
			for(int i = 1; i < yValues.Length; i++)
			{
				// Every group must hold the same number of values as the first.
				if( yValues[i].Length != yLength )
					throw new ArgumentException( ResourceStringTable.GetResourceString(24332), ResourceStringTable.GetResourceString(24484) );
			}

			// Extra x values are allowed and ignored; for example 5 x values with groups of 3 make
			// 3 points.
			if( xValues.Length < yLength )
				throw new ArgumentException( "There should be no less x-values than values in one group of y-values", ResourceStringTable.GetResourceString(24492) );

			// Drop all the points before adding new ones, since you do not want
			// them to be added to counted already.
			this.Clear();

			// The data is transposed: point i takes element i of each group. With groups
			// {10,4},{30,40},{40,2} point 0 gets y values 10,30,40.
			for(int i = 0; i < yLength; i++)
			{
				double[] tmp_yValue = new double[yValues.Length];
				for(int j = 0; j < yValues.Length; j++)
				{
					tmp_yValue[j] = yValues[j][i];
				}
				this.AddXY( xValues[i], tmp_yValue );
			}
		}

		/// <summary>
		/// Specify X and Y arrays to plot data.
		/// </summary>
		/// <remarks>Data has to be bound specifying x and y arrays.</remarks>
		/// <param name="yValues">two - dimension array of the y - values</param>
		/// <exception cref="System.ArgumentNullException">The yValues is null.</exception>
		/// <exception cref="System.ArgumentException">the argument is not valid</exception>
		/// <exception cref="System.ArgumentNullException">A null DoubleArray</exception>
		/// <exception cref="System.ArgumentException">All DoubleArrays should have the same amount of values.</exception>
		/// <example>
		/// <para>This example shows how to specify x and y arrays to plot data.</para>
		/// <code>series.DataPoints.Clear();
		///series.DataPoints.DataBindY (new double[][] { new double[] { 10, 4 }, new double[] { 30, 40 }, new double[] { 40, 2 } });</code>
		/// </example>
		public void DataBindY(params double[][] yValues)
		{
			if( yValues == null )
				throw new ArgumentNullException( ResourceStringTable.GetResourceString(24151) );

			// Only one group is needed, whatever the message says.
			if( yValues.Length < 1 )
				throw new ArgumentException( "For multidimensional case at least 2 arguments", ResourceStringTable.GetResourceString(24151) );

			if( yValues[0].Length < 1 )
				throw new ArgumentException( "There should be at least one y-value", ResourceStringTable.GetResourceString(24151) );

			int yLength = yValues[0].Length;

			// All groups must match the first group's length, or nothing is cleared or added.
			for(int i = 1; i < yValues.Length; i++)
			{
				if( yValues[i].Length != yLength )
					throw new ArgumentException( ResourceStringTable.GetResourceString(24115), ResourceStringTable.GetResourceString(24151) );
			}

			// Drop all the points before adding new ones, since you do not want
			// them to be added to counted already.
			this.Clear();

			// Same transpose as DataBindXY: the point count is the length of one group, and each
			// point holds one value per group.
			for(int i = 0; i < yLength; i++)
			{
				double[] tmp_yValue = new double[yValues.Length];
				for(int j = 0; j < yValues.Length; j++)
				{
					tmp_yValue[j] = yValues[j][i];
				}
				this.AddY(tmp_yValue);
			}
		}
		#endregion

		#region Converter

		/// <summary>
		/// Data type converter 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public sealed class Converter: ExpandableObjectConverter
		{
			/// <summary>
			/// Overrides the base method to convert specified object to its string representation.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context. </param>
			/// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"></see> to use as the current culture</param>
			/// <param name="value">The <see cref="T:System.Object"></see> to convert. </param>
			/// <param name="destinationType">The <see cref="T:System.Type"></see> to convert the value parameter to. </param>
			/// <returns>An <see cref="T:System.Object"></see> that represents the converted value.</returns>
			/// <exception cref="ArgumentNullException">destinationType value equals to <see langword="null"></see> </exception>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				// Checked before value so that a null destination never reaches the base
				// converter.
				if (destinationType == null)
					throw new ArgumentNullException("destinationType");

				// Any non-null collection shows as a fixed label; its points are edited through
				// the expandable properties, not as text.
				if (value != null && destinationType == typeof (string))
					return "XYDataPoints";
				
				if (destinationType == typeof(string)  && value == null)
					return "(null)";

				return base.ConvertTo (context, culture, value, destinationType);
			}
		}
		#endregion
	}
}
