/*
 * Holds one chart series: its chart type, axes, chart area, legend settings, custom style
 * properties and data, and turns them into the objects the renderer draws and the tooltips it
 * shows. Data comes either from the Points collection or, when value members are set, from the
 * control's data source. Both feed one cached PointData array read through BoundData, and three
 * generation stamps taken from a per-series counter record which of the two that cache reflects.
 * Private grid sources read the cache column by column for the renderer, and CreateSeriesState
 * combines them with a style object built from the custom properties. Property setters validate
 * against the chart type and axes, roll back on ArgumentException and notify the parent series
 * collection, while nested converters feed the property grid and LabelFormatter rewrites label
 * formats to point at extra data columns.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Xml;
using System.Globalization;
using System.IO;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Annotations;
using GrapeCity.ActiveReports.Chart.Internal;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents a series of observations that are displayed
	/// on one or more chart areas in the chart using the same chart type, 
	/// axes, and style, depending on the chart type applied.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.Chart.Internal.SeriesConverter))]
	[System.ComponentModel.Design.Serialization.DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[System.Serializable]
	public sealed class Series : MouseEnabledComponent, GrapeCity.ActiveReports.Chart.StandardProperties
	{
		/// <summary>
		/// Runs once per process. The shared Random gets a fixed seed, so the sequence of sample
		/// values is the same in each process, though which series receives which values depends on
		/// the order in which sample data is built. AllProperties caches every public instance
		/// property without GraphXmlNonSerializable, which leaves out Xml, ChartConfig and the
		/// backward-compatibility accessors declared in this class.
		/// </summary>
		static Series()
		{
			random = new Random(32784748);
			AllProperties = typeof(Series).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(property => System.Attribute.GetCustomAttribute(property, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		}
		
		/// <summary>
		/// Raised through OnSeriesValueChanged after ValueMemberX or ValueMembersY accepts a new
		/// value, carrying a change-type string from the resource table and the old and new member
		/// names.
		/// </summary>
		internal event XYValueChangedEventHandler ValueChanged;

		private ChartType _type;
		private AxisBase _axisX;
		private AxisBase _axisY;
		private ChartArea _chartArea;
		private Legend _legend;
		private DataPointsCollection _points;
		private string _valueMemberX;
		private string _valueMembersY;
		private AnnotationsCollection _annotations;
		private ColorPalette _colorPalette;
		private LegendMode _legendItemsMode;
		/// <summary>
		/// Both flags are set to true by the ChartArea and Legend setters, even when null is
		/// assigned, and nothing in this class sets them back to false.
		/// </summary>
		internal bool chartAreaSetExplicitly;
		internal bool legendSetExplicitly;
		/// <summary>
		/// Generation stamps for the data pipeline, all taken from _dataGenerationSequence.
		/// _bindDataGeneration marks the latest request to rebind from the data source,
		/// _pointsGeneration the latest change to or rebuild of the Points collection, and
		/// _cachedDataGeneration the stamp that cachedData currently reflects. Any stamp larger
		/// than _cachedDataGeneration means the cache is stale and BoundData rebuilds it.
		/// </summary>
		private int _bindDataGeneration;
		private int _pointsGeneration;
		private int _cachedDataGeneration;
		/// <summary>
		/// Shared by every Series through GetDummyValue; only the non-financial sample data draws
		/// from it, while CreateDummyXyPoints uses its own local generator.
		/// </summary>
		private static Random random;

		[Serializable]
		private class DataGenerationSequence
		{
			int curGeneration = 0;
			public int Next
			{
				get
				{
					return ++curGeneration;
				}
			}
		}

		/// <summary>
		/// Grid source exposing the X value of each BoundData entry as a double. Every member reads
		/// through the BoundData property, so a stale cache is rebuilt before any value is read.
		/// </summary>
		private class XValueDataSource : IGridSource
		{
			private Series _series;

			private XValueDataSource()
			{
			}

			public XValueDataSource(Series series)
			{
				_series = series;
			}

			public int Generation
			{
				get
				{
					// Reading Count goes through BoundData, which rebuilds a stale cache
					// first. The generation returned below is therefore the one that matches the
					// data the caller will read.
					_ = Count;
					return _series._cachedDataGeneration;
				}
			}

			public int Count
			{
				get
				{
					return _series.BoundData.Length;
				}
			}

			public double this[int index]
			{
				get
				{
					return Series.ToDoubleValue(_series.BoundData[index].XValue);
				}
			}

			public bool IsRowHidden(int index)
			{
				if (index < 0 || index >= _series.BoundData.Length)
				{
					return true;
				}
				bool res = true;
				try
				{
					Series.ToDoubleValue(_series.BoundData[index].XValue);
				}
				catch
				{
					res = false;
				}
				if (res) return _series.BoundData[index].IsEmpty;
				return true;
			}

			public bool IsColumnHidden(int index)
			{
				// The row test runs first, so an out-of-range index returns true before BoundData
				// is indexed; a row that is shown still hides its column when the X value is null.
				return IsRowHidden(index) || _series.BoundData[index].XValue == null;
			}

			/// <summary>
			/// Judged from the first point alone: a DateTime first X value makes the column
			/// date-based, while a null cache, an empty cache or a null first X value gives false.
			/// </summary>
			public bool HasDateTimeXValues
			{
				get
				{
					PointData[] data = _series.BoundData;
					if (data == null)
					{
						return false;
					}
					if (_series.BoundData.Length == 0)
					{
						return false;
					}
					if (_series.BoundData[0].XValue != null)
					{
						return typeof(DateTime).IsAssignableFrom(_series.BoundData[0].XValue.GetType());
					}
					return false;
				}
			}
		}

		/// <summary>
		/// Returns the raw X objects instead of doubles, so callers keep the source type such as
		/// strings or dates; indices outside BoundData give null rather than throwing.
		/// </summary>
		private class XValueAccessor : IValueSource
		{
			private Series _series;

			private XValueAccessor()
			{
			}

			public XValueAccessor(Series series)
			{
				_series = series;
			}

			public object GetValue(int index)
			{
				if (index >= 0 && index < _series.BoundData.Length)
				{
					return _series.BoundData[index].XValue;
				}
				return null;
			}
		}

		/// <summary>
		/// Grid source for one Y position chosen by _valueIndex. CreateDataSources makes one per
		/// position, so data whose widest point holds three Y values is read through three of
		/// these.
		/// </summary>
		private class YValueDataSource : IGridSource
		{
			private Series _series;
			private int _valueIndex;

			private YValueDataSource()
			{
			}

			public YValueDataSource(Series series, int valueIndex)
			{
				_series = series;
				_valueIndex = valueIndex;
			}

			public int Generation
			{
				get
				{
					// Reading Count refreshes BoundData first, so _cachedDataGeneration is
					// current before it is returned.
					_ = Count;
					return _series._cachedDataGeneration;
				}
			}

			public int Count
			{
				get
				{
					return _series.BoundData.Length;
				}
			}

			public double this[int index]
			{
				get
				{
					// Reads YValues[_valueIndex] with no length check; IsColumnHidden is the
					// member that copes with points holding fewer Y values.
					return Series.ToDoubleValue(_series.BoundData[index].YValues[_valueIndex]);
				}
			}

			/// <summary>
			/// Unlike the X source, hiding depends only on the point's IsEmpty flag and no trial
			/// conversion is made.
			/// </summary>
			public bool IsRowHidden(int index)
			{
				if (index < 0 || index >= _series.BoundData.Length)
				{
					return true;
				}
				return _series.BoundData[index].IsEmpty;
			}

			/// <summary>
			/// Hidden when the row is hidden, when the point has too few Y values, or when the
			/// value is null. Example: with _valueIndex 2 and a point holding two Y values, the
			/// test 2 &gt; 2 fails and the method falls through to true.
			/// </summary>
			public bool IsColumnHidden(int index)
			{
				// First of all check the points is empty or not
				bool check = IsRowHidden(index);
				// Now Check Y value is null or not
				if (!check)
				{
					if (_series.BoundData[index].YValues.Length > _valueIndex)
					{
						return _series.BoundData[index].YValues[_valueIndex] == null;
					}
				}
				return true;
			}

			/// <summary>
			/// Decides from the value at _valueIndex in the first point only, the same first-point
			/// rule the X source uses.
			/// </summary>
			public bool HasDateTimeYValues
			{
				get
				{
					return typeof(DateTime).IsAssignableFrom(_series.BoundData[0].YValues[_valueIndex].GetType());
				}
			}
		}

		/// <summary>
		/// Descriptor produced by the latest CreateSeriesState rebuild; the mouse handlers reach
		/// the owning layer through it. Being NonSerialized, it is absent after binary
		/// deserialization until CreateSeriesState runs again.
		/// </summary>
		[NonSerialized]
		private SeriesDescriptor seriesRender;

        private static readonly PropertyInfo[] AllProperties;

        #region Xml serialization/deserialization properties

        /// <summary>Gets or sets configuration in XML format.</summary>
        /// <value>Should follow the scheme from SharpGraph.xsd.</value>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GraphXmlNonSerializable]
        public string Xml
        {
            // Serializes into a fresh XmlDocument. The root element name joins the type's
            // namespace, a resource-table string and the class name, and five further
            // resource-table names are passed to ToXml together with the context; the document's
            // inner XML is returned.
            get
            {
                XmlDocument doc = new XmlDocument();
                XmlNode node = ToXml(GetType().Namespace + ResourceStringTable.GetResourceString(23413) + GetType().Name, new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, doc, true, false),
                    new string[] { ResourceStringTable.GetResourceString(23307), ResourceStringTable.GetResourceString(23298), ResourceStringTable.GetResourceString(23339), ResourceStringTable.GetResourceString(23341), ResourceStringTable.GetResourceString(23344) });
                doc.AppendChild(node);
                return doc.InnerXml;
            }
            set
            {
                // The resolver is cleared so that loading the text cannot fetch external DTDs or
                // entities. Only the document's first child reaches FromXml, so the series element
                // has to be the first node of the text.
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(new StringReader(value));
                FromXml(doc.FirstChild, new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
            }
        }
		#endregion

        /// <summary>
        /// Installs a points collection: attaches this series as its parent and subscribes
        /// OnPointsChanged so later edits raise the points stamp. With shareCollectionReference
        /// true the collection counts as changed at once, so the next BoundData read copies from
        /// it; with false no stamp is taken and the caller keeps the stamps consistent, as the
        /// constructor and the Points getter do.
        /// </summary>
        internal void SetPoints(DataPointsCollection _points, bool shareCollectionReference)
        {
            this._points = _points;
            ((IGraphItem)_points).AttachParent(this);
            _points.Change += new EventHandler(OnPointsChanged);
            if (shareCollectionReference)
            {
                OnPointsChanged(this, null);
            }
        }

        /// <summary>
        /// Any edit to the points collection takes a new stamp, making the points newer than the
        /// cache so the next BoundData read copies from them, and then lets the parent collection
        /// refresh.
        /// </summary>
        private void OnPointsChanged(object sender, EventArgs e)
        {
            _pointsGeneration = _dataGenerationSequence.Next;
            NotifyParentSeriesCollection();
        }

        /// <summary>
        /// Takes a new bind stamp, which makes BoundData rebind on its next read, whenever
        /// ValueMembersY holds non-blank text or the caller forces it. The value-member setters
        /// force it when the old or the new value is non-blank, so changing null to an empty string
        /// takes no stamp.
        /// </summary>
        internal void UpdateBindGeneration(bool shouldRefreshData)
        {
            if (HasValueMembersY || shouldRefreshData)
            {
                _bindDataGeneration = _dataGenerationSequence.Next;
            }
        }

        private bool HasValueMembersY
        {
            get
            {
                return !IsNullOrEmpty(_valueMembersY);
            }
        }

        /// <summary>
        /// Treats whitespace-only text as empty, unlike string.IsNullOrEmpty: "  " yields true
        /// here.
        /// </summary>
        private static bool IsNullOrEmpty(string _string)
        {
            return (_string == null || _string.Trim().Length == 0);
        }

        /// <summary>
        /// A detached series, whose parent is null, skips the refresh; any other parent is cast
        /// directly, so it has to be a SeriesCollection.
        /// </summary>
        private void NotifyParentSeriesCollection()
        {
            SeriesCollection seriesCollection = (SeriesCollection)((IGraphItem)this).Parent;
            if (seriesCollection != null)
            {
                seriesCollection.RefreshReferencesTo(this);
            }
        }

        /// <summary>
        /// The single read path for series data. The bind stamp is tested first, so when both
        /// stamps are newer than the cache the data source wins. Example: setting ValueMembersY
        /// takes bind stamp 1 and the next read rebinds and stamps the cache 1; editing the points
        /// then takes stamp 2, so the following read copies from Points and stamps the cache 2.
        /// </summary>
        internal PointData[] BoundData
        {
            get
            {
                // auto update invalid data
                if (_bindDataGeneration > _cachedDataGeneration)
                {
                    BindToData();
                }
                else if (_pointsGeneration > _cachedDataGeneration)
                {
                    CopyFromPoints();
                }

                // At design time an empty data set is replaced with sample data.
                IGraphItem parent = this as IGraphItem;
                // Walks up to the root item. Substitution happens only when that root is a
                // SharpGraphPropertyHolder with its agta flag set and the cache is null or has no
                // rows. The sample array itself is returned, so callers can recognise it by
                // reference, as the Points getter does.
                while (parent.Parent != null)
                {
                    parent = parent.Parent;
                }
                SharpGraphPropertyHolder prop = parent as SharpGraphPropertyHolder;
                if (prop != null && prop.agta)
                {
                    if (cachedData == null || cachedData.Length == 0)
                        return dummyDataManager;
                }
                return cachedData;
            }
        }

        /// <summary>
        /// Chart types whose sample data has to be ordered four-value price points;
        /// dummyDataManager sends these to CreateDummyXyPoints.
        /// </summary>
        private bool IsFinancialType(ChartType type)
        {
            return type == ChartType.CandleStick || type == ChartType.HiLo ||
                type == ChartType.HiLoOpenClose ||
                type == ChartType.Renko || type == ChartType.Renko3D ||
                type == ChartType.Kagi || type == ChartType.Kagi3D ||
                type == ChartType.PointAndFigure ||
                type == ChartType.ThreeLineBreak || type == ChartType.ThreeLineBreak3D;
        }

        /// <summary>
        /// Sample-data shape: ten points of four Y values in the range 10 to 99 for ordinary types,
        /// and values from 50 to 69 for financial ones, for which CreateDummyXyPoints fixes the
        /// point count at 15 by itself.
        /// </summary>
        private const int DummyDataCount = 10;
        private const int DummySeriesCount = 4;
        private const double DummyValueMin = 10.0;
        private const double DummyValueMax = 100.0;
        private const double FinancialDummyValueMin = 50.0;
        private const double FinancialDummyValueMax = 70.0;
        /// <summary>
        /// Built lazily by dummyDataManager; the Type setter clears it so the next read matches the
        /// new chart type.
        /// </summary>
        private PointData[] dummyData;

        /// <summary>
        /// Builds sample data on first use and then reuses it until the chart type changes.
        /// Financial types get the ordered XY points; any other type gets DummyDataCount points
        /// with DummySeriesCount integer-valued Y values each, and an X value only when the chart
        /// type is not categorical, so categorical samples carry a null X.
        /// </summary>
        private PointData[] dummyDataManager
        {
            get
            {
                if (dummyData == null && IsFinancialType(_type))
                {
                    dummyData = CreateDummyXyPoints(ChartConfig);
                }
                if (dummyData == null)
                {
                    dummyData = new PointData[Series.DummyDataCount];

                    for (int j = 0; j < Series.DummyDataCount; j++)
                    {
                        object[] values = new object[Series.DummySeriesCount];
                        for (int i = 0; i < Series.DummySeriesCount; i++)
                        {
                            values[i] = GetDummyValue();
                        }
                        object xValue = null;
                        if (!ChartConfig.IsCategorical)
                        {
                            xValue = GetDummyValue();
                        }
                        dummyData[j] = new PointData(xValue, values);
                    }
                }
                return dummyData;
            }
        }

        /// <summary>
        /// Creates 15 price-like points whose X is the point index; the local Random has a fixed
        /// seed, so every call yields the same points. Four integers from 50 to 69 are sorted, the
        /// middle two swapped when r.Next(100) exceeds 50, and j_index emits lowest, highest, then
        /// the middle pair. Example: draws 63, 51, 68, 57 sort to 51, 57, 63, 68 and give 51, 68,
        /// 57, 63, or 51, 68, 63, 57 after the swap. Only the first RequiredSeriesCount values are
        /// kept.
        /// </summary>
        private PointData[] CreateDummyXyPoints(ChartTypeConfig config)
        {
            Random r = new Random(1735);
            PointData[] dummyDataXY = new PointData[15];
            for (int j = 0; j < dummyDataXY.Length; j++)
            {
                double[] values = new double[4];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = Series.FinancialDummyValueMin + (int)(20.0f * r.NextDouble());
                }
                Array.Sort(values);
                double temp;
                if (r.Next(100) > 50)
                {
                    temp = values[1];
                    values[1] = values[2];
                    values[2] = temp;
                }
                int[] j_index = new int[] { 0, 3, 1, 2 };
                object[] oo = new object[config.RequiredSeriesCount];
                for (int q = 0; q < oo.Length; q++)
                {
                    oo[q] = values[j_index[q]];
                }
                dummyDataXY[j] = new PointData(j, oo);
            }
            return dummyDataXY;
        }

        /// <summary>
        /// Returns an integer-valued double from 10 to 99 as 10 + (int)(90 × NextDouble()); a draw
        /// of 0.5 gives 10 + 45 = 55.
        /// </summary>
        private static double GetDummyValue()
        {
            return Series.DummyValueMin + (int)((Series.DummyValueMax - Series.DummyValueMin) * Series.random.NextDouble());
        }

        /// <summary>
        /// Rebuilds the cache from the data source of the control at the root of the item tree,
        /// passing null to BindingUtil when there is no such root. A null result becomes an empty
        /// array, so this path never leaves the cache null, and the cache takes the bind stamp so
        /// it is not rebuilt again until a newer request arrives.
        /// </summary>
        private void BindToData()
        {
            IGraphItem item = this as IGraphItem;
            while (item.Parent != null)
            {
                item = item.Parent;
            }
            SharpGraphPropertyHolder control = item as SharpGraphPropertyHolder;
            object dataSource = null;
            if (control != null)
            {
                dataSource = control.control.DataSource;
            }
            cachedData = BindingUtil.GetPointData(this, dataSource);

            if (cachedData == null)
            {
                cachedData = new PointData[0];
            }
            _cachedDataGeneration = _bindDataGeneration;
        }

        /// <summary>
        /// Rebuilds the cache from the Points collection. Y values flagged as dates are turned back
        /// from OLE automation numbers into DateTime objects, so dates survive a round trip through
        /// CreatePointsFromData, and all other Y values are boxed as doubles. The IsEmpty flag is
        /// carried over and the cache takes the points stamp.
        /// </summary>
        private void CopyFromPoints()
        {
            int count = _points.Count;
            PointData[] array = new PointData[count];
            cachedData = array;
            for (int i = 0; i < count; i++)
            {
                DataPoint dataPoint = _points[i];
                object[] array2 = new object[dataPoint.YValues.innerData.Length];
                for (int i2 = 0; i2 < dataPoint.YValues.innerData.Length; i2++)
                {
                    if (dataPoint.YValues.IsDateTime(i2))
                    {
                        array2[i2] = DateTime.FromOADate(dataPoint.YValues.innerData[i2]);
                    }
                    else
                    {
                        array2[i2] = dataPoint.YValues.innerData[i2];
                    }
                }
                PointData cachedDataItem = new PointData(dataPoint.XValue, array2);
                cachedDataItem.IsEmpty = dataPoint.IsEmpty;
                array[i] = cachedDataItem;
            }

            _cachedDataGeneration = _pointsGeneration;
        }

        internal static DataPointsCollection CreatePointsFromData(PointData[] cachedData)
        {
            DataPointsCollection collection = new DataPointsCollection();
            for (int i = 0; i < cachedData.Length; i++)
            {
                PointData pointData = cachedData[i];
                int num = pointData.YValues.Length;
                double[] array = new double[num];
                bool[] array2 = new bool[num];
                bool valueIsNullFlag = false;
                for (int j = 0; j < num; j++)
                {
                    object num3 = pointData.YValues[j];
                    if (num3 == null)
                    {
                        valueIsNullFlag = true;
                        break;
                    }
                    array[j] = ToDoubleValue(num3);
                    array2[j] = typeof(DateTime).IsAssignableFrom(pointData.YValues[j].GetType());
                }
                DataPoint item = new DataPoint(pointData.XValue, new DoubleArray(array, array2), valueIsNullFlag);
                collection.Add(item);
            }
            return collection;
        }

        /// <summary>
        /// Lenient conversion used by every grid source. Null gives 0. A string is tried first as
        /// an invariant-culture number, then as an invariant-culture date returned as an OLE
        /// automation date. Every value, strings included, then gets a second try through its
        /// ToString text under the current culture, number before date, and anything still unparsed
        /// gives 0. Example: the int 5 yields "5" and then 5.0, while true yields "True" and then
        /// 0.
        /// </summary>
        internal static double ToDoubleValue(object o)
        {
            if (o == null)
            {
                return 0d;
            }
            string text = o.ToString();
            string text2 = o as string;
            double result;
            DateTime result2;
            if (text2 != null)
            {
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result2))
                {
                    return result2.ToOADate();
                }
            }
            if (double.TryParse(text, out result))
            {
                return result;
            }
            if (DateTime.TryParse(text, out result2))
            {
                return result2.ToOADate();
            }
            return 0d;
        }

        internal IValueSource CreateXValueSource()
        {
            return new XValueAccessor(this);
        }

        /// <summary>
        /// Builds the column view of BoundData for the renderer: slot 0 holds the X source and
        /// slots 1 to n the Y sources, where n is the largest Y count of any point. Example: points
        /// with one and with three Y values give four sources, while empty data gives only the X
        /// source. Shorter points are handled by YValueDataSource.IsColumnHidden.
        /// </summary>
        internal IGridSource[] CreateDataSources()
        {
            int maxCount = 0;
            PointData[] data = BoundData;
            for (int i = 0; i < data.Length; i++)
            {
                int count = data[i].YValues.Length;
                if (count > maxCount)
                {
                    maxCount = count;
                }
            }
            IGridSource[] sources = new IGridSource[maxCount + 1];
            sources[0] = new XValueDataSource(this);
            for (int i = 0; i < maxCount; i++)
            {
                sources[i + 1] = new YValueDataSource(this, i);
            }
            return sources;
        }

        /// <summary>
        /// The axis check runs only when AxisX is set: categorical chart types require a
        /// categorical X axis and the others reject one, each mismatch raising the
        /// ArgumentException that the setters use to roll back. A test bind with index 0 follows,
        /// so value members that cannot be resolved are reported as well.
        /// </summary>
        protected override void CheckPropertiesValidityImpl(ISharpGraph control)
        {
            if (AxisX != null)
            {
                if (ChartConfig.IsCategorical)
                {
                    if (AxisX.AxisType != AxisType.Categorical)
                    {
                        throw new ArgumentException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.boef, Type, AxisX.AxisType));
                    }
                }
                else if (AxisX.AxisType == AxisType.Categorical)
                {
                    throw new ArgumentException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.boeg, Type, AxisX.AxisType));
                }
            }
            BindData(control, 0);
        }

        /// <summary>
        /// Resolves the X and Y value members against the graph's data source, notifies the graph
        /// nodes of each resolved source while the parent collection is non-empty, and for index 0
        /// reads the first item of each non-empty source so resolution errors surface now. In
        /// design mode every failure is ignored; otherwise an ArgumentException passes through and
        /// any other exception is wrapped in one, which is what the setters' handlers catch.
        /// </summary>
        internal void BindData(ISharpGraph graph, int index)
        {
            object dataSource = graph.DataSource;
            ArrayList xValues;
            ArrayList sources = new ArrayList();
            SeriesCollection seriesCollection = (SeriesCollection)Parent;
            try
            {
                BindingUtil.ResolveValueSource(_valueMemberX, dataSource, seriesCollection, _valueMembersY, dataSource, out xValues, sources);
                CalcEngine calculator = BindingUtil.CreateCalculator(sources);
                foreach (IItemCollection2 source in sources)
                {
                    if (seriesCollection.Count > 0)
                    {
                        BindingUtil.NotifyGraphNodes(graph, source, seriesCollection.Count, index);
                    }
                    if (index == 0 && source.Count > 0)
                    {
                        _ = source[0];
                    }
                }
                if (calculator != null)
                {
                    calculator.Reset();
                }
            }
            catch (Exception ex)
            {
                if (!graph.IsDesignMode)
                {
                    if (ex is ArgumentException)
                    {
                        throw ex;
                    }
                    throw new ArgumentException(GrapeCity.ActiveReports.Chart.Globalization.strings.boec, ex);
                }
            }
        }

        /// <summary>
        /// Re-applies the chart-type property definitions and palette to the series properties,
        /// then to each point with only point-overridable entries. Points is read inside a try
        /// block because that getter can rebind data and throw; if it does, the points are left as
        /// they are.
        /// </summary>
        internal void RefreshCustomProperties()
        {
            ApplyPropertyDefaults(_type, _colorPalette, _properties, false);
            DataPointsCollection points = null;
            try
            {
                points = Points;
            }
            catch
            {
            }
            if (points != null)
            {
                foreach (DataPoint point in points)
                {
                    ApplyPropertyDefaults(_type, _colorPalette, point.Properties, true);
                }
            }
        }

        /// <summary>
        /// Returns false when either argument is null or the area has no axes collection, so
        /// callers treat those cases as the axis not belonging to the area.
        /// </summary>
        private bool ContainsAxis(AxisBase axis, ChartArea chartArea)
        {
            if (chartArea == null || axis == null || chartArea.Axes == null)
            {
                return false;
            }
            return chartArea.Axes.Contains(axis);
        }

        /// <summary>
        /// Both directions read IncludeData the same way; when data is excluded, one property named
        /// by the resource table is dropped from the cached list. Any other direction raises
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            PropertyInfo[] properties = AllProperties;
            bool excludeData;
            switch (context.Direction)
            {
                case GraphXmlSerializationContext.DirectionType.ToXml:
                    excludeData = !context.IncludeData;
                    break;
                case GraphXmlSerializationContext.DirectionType.FromXml:
                    excludeData = !context.IncludeData;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(23057));
            }
            if (excludeData)
            {
                return ChartUtilities.ExcludeProperties(properties, new string[] { ResourceStringTable.GetResourceString(23102) });
            }
            return properties;
        }

        /// <summary>
        /// Prepares a property collection for a chart type: null entries are removed, each property
        /// the type's config lists is defined with its type and validator, and the palette is
        /// applied last. For a point, properties the config does not mark as point-overridable are
        /// skipped.
        /// </summary>
        internal static void ApplyPropertyDefaults(ChartType type, ColorPalette palette, CustomProperties properties, bool forPoint)
        {
            properties.RemoveNullProperties();
            ChartTypeConfig config = ChartTypeRegistry.GetChartTypeConfig(type);
            KeyValuePair[] propertyTypes = config.PropertiesTypes;
            for (int i = 0; i < propertyTypes.Length; i++)
            {
                KeyValuePair entry = propertyTypes[i];
                if (forPoint && !entry.IsPointOverridable)
                {
                    continue;
                }
                properties.DefineProperty(entry.Key, (System.Type)entry.Value, entry.Validator);
            }
            ApplyColorPalette(palette, properties, config, forPoint);
        }

        /// <summary>
        /// Decides which colors feed the palette handler. A series whose palette is None inherits
        /// the palette of the root SharpGraphPropertyHolder, and with no such root the collection
        /// is left untouched, which is why AttachParent calls this again. Points never inherit, and
        /// any collection still at None ends with Colorer and PaletteHandler cleared.
        /// </summary>
        private static void ApplyColorPalette(ColorPalette palette, CustomProperties properties, ChartTypeConfig config, bool forPoint)
        {
            if (palette == ColorPalette.None && !forPoint)
            {
                IGraphItem root = properties;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }
                SharpGraphPropertyHolder holder = root as SharpGraphPropertyHolder;
                if (holder == null)
                {
                    return;
                }
                palette = holder.ColorPalette;
            }
            if (palette == ColorPalette.None)
            {
                properties.Colorer = null;
                properties.PaletteHandler = null;
                return;
            }
            properties.Colorer = PaletteManager.GetColorer(palette);
            properties.PaletteHandler = config.PaletteHandler;
        }

        /// <summary>
        /// Always throws: this class builds its rendering through CreateRenderer and
        /// CreateSeriesState rather than through a draw element.
        /// </summary>
        internal override ElementBase CreateDrawElement(int index)
        {
            throw new InvalidOperationException(ResourceStringTable.GetResourceString(22976));
        }

        /// <summary>
        /// Creates the label layer for one render pass. The chart type must be registered and the
        /// categorical-ness of AxisX must agree with the config, which the XOR tests. The renderer
        /// is built by reflection and a config without a renderer type throws; renderers
        /// implementing IScalable take the Gap custom property as their Scale when it is set.
        /// </summary>
        internal LabelLayer CreateRenderer(ISharpGraph graph, int index, GrapeCity.ActiveReports.Chart.Graphics.Line line)
        {
            ChartTypeConfig configObj = ChartTypeRegistry.GetChartTypeConfig(_type);
            if (configObj == null)
            {
                throw new NotImplementedException(ResourceStringTable.GetResourceString(23037) + _type.ToString());
            }
            if ((AxisX.AxisType == AxisType.Categorical) ^ configObj.IsCategorical)
            {
                throw new InvalidOperationException(ResourceStringTable.GetResourceString(22927) + (configObj.IsCategorical ? AxisType.Categorical.ToString() : AxisType.Numerical.ToString()));
            }

            float zOrder = ZOrder;
            // Each axis is passed through __nbc07fdc0d074166add6118ab with the same index, and the
            // format provider is built from the root holder, which is null when the root is not a
            // SharpGraphPropertyHolder.
            LabelLayer layer = new LabelLayer((Axis2)AxisX.__nbc07fdc0d074166add6118ab(index), (Axis2)AxisY.__nbc07fdc0d074166add6118ab(index), zOrder, new ChartHelpers.ChartFormatProvider(RootItem as SharpGraphPropertyHolder), line);
            if (configObj.CoreRendererType != null)
            {
                // The renderer type needs a public constructor taking exactly one LabelLayer,
                // since that is the only signature looked up.
                ConstructorInfo constructor = configObj.CoreRendererType.GetConstructor(new System.Type[] { typeof(LabelLayer) });
                layer.SeriesIndexMap = (SeriesRenderer)constructor.Invoke(new object[] { layer });
            }
            else
            {
                layer.SeriesIndexMap = null;
                throw new NotImplementedException(ResourceStringTable.GetResourceString(23037) + _type.ToString());
            }
            if (layer.SeriesIndexMap is IScalable)
            {
                // Convert.ToSingle accepts a number of any numeric type as well as numeric text
                // for Gap.
                if (PopulateProperties(Properties, CustomPropertyType.Gap))
                {
                    (layer.SeriesIndexMap as IScalable).Scale = Convert.ToSingle(Properties[GetPropertyKey(CustomPropertyType.Gap)]);
                }
            }
            return layer;
        }

        /// <summary>
        /// Returns the cached descriptor unless the series is dirty or a nonzero dataIndex differs
        /// from the last one built, so index 0 reuses the cache of a clean series even when it was
        /// built for another index. A rebuild formats labels, creates the style from the custom
        /// properties, copies name, legend text and legend visibility, fills Entries from the grid
        /// sources and then clears the dirty flag.
        /// </summary>
        internal SeriesDescriptor CreateSeriesState(int dataIndex, int numberOfSeries, LabelLayer layer)
        {
            if (((IGraphItem)this).IsDirty || (dataIndex != 0 && dataIndex != lastStateIndex))
            {
                ChartTypeConfig config = ChartTypeRegistry.GetChartTypeConfig(_type);
                if (config == null)
                {
                    throw new System.InvalidOperationException(ResourceStringTable.GetResourceString(22864) + _type.ToString() + ResourceStringTable.GetResourceString(22881));
                }
                seriesRender = new SeriesDescriptor();
                PrepareLabelFormats(seriesRender);
                CustomProperties styleProperties;
                // numberOfSeries serves as the index for the palette color of the series style,
                // and styleProperties receives the cloned, palette-adjusted properties from which
                // the marker is read below.
                seriesRender.Style = CreateRendererStyleObject(Type, Properties, numberOfSeries, out styleProperties);

                seriesRender.Tag = Name;
                seriesRender.StyleLabel = LegendText;
                seriesRender.StyleVisible = _displayInLegend;
                // Selected is false under LegendMode.Series, true under Points, and under Auto
                // true only for the doughnut, funnel and pyramid types.
                switch (LegendItemsMode)
                {
                    case LegendMode.Series:
                        seriesRender.Selected = false;
                        break;
                    case LegendMode.Points:
                        seriesRender.Selected = true;
                        break;
                    case LegendMode.Auto:
                    default:
                        bool legendPoints = ShouldLegendPointsByDefault(Type);
                        seriesRender.Selected = legendPoints;
                        break;
                }
                // The marker draw element is built only when the Marker property is populated;
                // MarkerKind then goes to the SeriesItemProvider as the marker for points that
                // define none.
                if (PopulateProperties(styleProperties, CustomPropertyType.Marker))
                {
                    Marker marker = styleProperties[GetPropertyKey(CustomPropertyType.Marker)] as Marker;
                    seriesRender.MarkerKind = (SeriesMarker)marker.CreateDrawElement(dataIndex);
                }
                // The provider receives the series style, which it copies for styled points, and
                // the series marker used when a point has no marker of its own.
                seriesRender.Options.boly = new SeriesItemProvider(this, seriesRender.Style, seriesRender.MarkerKind);
                seriesRender.Interaction = CreateXValueSource();
                IGridSource[] sources = CreateDataSources();
                // XY types take the X source as their first entry and other types start at the
                // first Y source. At most RequiredSeriesCount sources are taken and missing ones
                // are padded with EmptySeries. Example: a non-XY type needing 4 over data with one
                // Y value gets Y0 plus three empty entries, while an XY type needing 2 over X, Y0,
                // Y1 gets X and Y0.
                int i = !config.IsXY ? 1 : 0;
                int a = 0;
                while (i < sources.Length)
                {
                    seriesRender.Entries.Add(new SeriesView(sources[i++]));
                    if (++a >= config.RequiredSeriesCount)
                    {
                        break;
                    }
                }
                while (a++ < config.RequiredSeriesCount)
                {
                    seriesRender.Entries.Add(new SeriesView(EmptySeries.Instance));
                }
                // Derived chart types replace the entries assembled above, so this call has to
                // come after the fill loops.
                FixUpBoxSeriesData(seriesRender, config);
                ((IGraphItem)this).IsDirty = false;
                // Remembered so a later call with the same nonzero index can reuse this
                // descriptor; OnMouseHover also passes it when creating the tooltip element.
                lastStateIndex = dataIndex;
                if (NeedMouseHandling())
                {
                    seriesRender.MouseHandler = this;
                }
            }
            return seriesRender;
        }

        /// <summary>
        /// For three-line-break, Kagi, Renko and point-and-figure charts the plotted values are
        /// generated from the data. A generator is built from the style, the interaction source and
        /// the first entry, with point-and-figure also taking the second. Entries are then replaced
        /// by the generator's Values and Indices, preceded by the bins for point-and-figure.
        /// Three-line-break uses 3 divisions when the style is not a GridStyle.
        /// </summary>
        private void FixUpBoxSeriesData(SeriesDescriptor parameters, ChartTypeConfig config)
        {
            if (_type == ChartType.ThreeLineBreak || _type == ChartType.ThreeLineBreak3D || _type == ChartType.Kagi || _type == ChartType.Kagi3D || _type == ChartType.Renko || _type == ChartType.Renko3D || _type == ChartType.PointAndFigure)
            {
                IGridSource lowSeries = parameters.Entries[0];
                IGridSource dummySeries = null;
                IndexMappedSeries iGenerator;
                switch (_type)
                {
                    case ChartType.ThreeLineBreak:
                    case ChartType.ThreeLineBreak3D:
                        GridStyle par = parameters.Style as GridStyle;
                        iGenerator = new TurningPointSeries(par?.Divisions ?? 3, parameters.Interaction, lowSeries);
                        break;
                    case ChartType.Kagi:
                    case ChartType.Kagi3D:
                        iGenerator = new ChangeFilterSeries(parameters.Style as ReversalStyle, parameters.Interaction, lowSeries);
                        break;
                    case ChartType.Renko:
                    case ChartType.Renko3D:
                        iGenerator = new FixedStepSeries(parameters.Style as PlotAreaStyle, parameters.Interaction, lowSeries);
                        break;
                    case ChartType.PointAndFigure:
                        iGenerator = new RangeBinSeries(parameters.Style as ErrorBarStyle, parameters.Interaction, parameters.Entries[1], lowSeries);
                        dummySeries = (iGenerator as RangeBinSeries).Bins;
                        break;
                    default:
                        iGenerator = null;
                        break;
                }
                // Cleared only after the generator has taken its inputs from the entries.
                parameters.Entries.Clear();

                //To be sure not to overwrite IGenerator implementation for some ChartType
                if (!(parameters.Interaction is IndexMappedSeries))
                {
                    parameters.Interaction = iGenerator.AsSource;
                }
                if (dummySeries != null)
                {
                    parameters.Entries.Add(new SeriesView(dummySeries));
                }
                parameters.Entries.Add(new SeriesView(iGenerator.Values));
                parameters.Entries.Add(new SeriesView(iGenerator.Indices));
            }
        }

        /// <summary>
        /// Rewrites the marker-label and tooltip formats into internal formats whose column
        /// placeholders refer to generated sources. One formatter serves both, so a column named in
        /// both resolves to a single source index, and the sources end up in descriptor.Elements in
        /// index order. An empty or null format clears the internal format. The data source comes
        /// from the control of the collection's parent holder.
        /// </summary>
        private void PrepareLabelFormats(SeriesDescriptor descriptor)
        {
            LabelFormatter formatter = new LabelFormatter();
            SeriesCollection seriesCollection = ((IGraphItem)this).Parent as SeriesCollection;
            object dataSource = (((IGraphItem)seriesCollection).Parent as SharpGraphPropertyHolder).control.DataSource;
            Marker marker = Properties[GetPropertyKey(CustomPropertyType.Marker)] as Marker;
            if (marker != null && marker.Label != null)
            {
                if (marker.Label.Format != null && marker.Label.Format.Length > 0)
                {
                    marker.Label.InternalFormat = formatter.FormatLabel(marker.Label.Format, dataSource, seriesCollection);
                }
                else
                {
                    marker.Label.InternalFormat = null;
                }
            }
            LabelInfo tooltip = Properties[GetPropertyKey(CustomPropertyType.Tooltip)] as LabelInfo;
            if (tooltip != null)
            {
                if (tooltip.Format != null && tooltip.Format.Length > 0)
                {
                    tooltip.InternalFormat = formatter.FormatLabel(tooltip.Format, dataSource, seriesCollection);
                }
                else
                {
                    tooltip.InternalFormat = null;
                }
            }
            descriptor.Elements = formatter.GetDataSources();
        }

        private static bool PopulateProperties(CustomProperties properties, CustomPropertyType propertyType)
        {
            return Populate(properties, ChartTypeRegistry.GetPropertyName(propertyType));
        }

        internal static string GetPropertyKey(CustomPropertyType propertyType)
        {
            return ChartTypeRegistry.GetPropertyName(propertyType);
        }

        /// <summary>
        /// A property counts as set when it exists and is not null; a string value that equals a
        /// particular resource-table string counts as unset as well. The style builders rely on
        /// this so unset properties leave the style's own defaults in place.
        /// </summary>
        private static bool Populate(CustomProperties customProps, string propsName)
        {
            if (!customProps.HasProperty(propsName))
            {
                return false;
            }
            object tryValue = customProps[propsName];
            if (tryValue is string)
            {
                return (string)tryValue != ResourceStringTable.GetResourceString(22828);
            }
            return tryValue != null;
        }

        /// <summary>
        /// Creates the style named by the chart type's config through its parameterless
        /// constructor, or a LineStyle2 when the config names none, and then fills it from the
        /// properties.
        /// </summary>
        private static ElementStyle CreateRendererStyleObject(ChartType chartType, CustomProperties properties, int pointIndex, out CustomProperties resultProperties)
        {
            ChartTypeConfig config = ChartTypeRegistry.GetChartTypeConfig(chartType);
            ElementStyle style = (config.CoreStyleType == null) ? (new LineStyle2()) : ((ElementStyle)config.CoreStyleType.GetConstructor(new System.Type[0]).Invoke(new object[0]));
            return CreateRendererStyleObject(chartType, style, properties, pointIndex, out resultProperties);
        }

        /// <summary>
        /// Copies custom properties into a renderer style. It works on a clone, so the palette
        /// handler's changes for pointIndex stay out of the caller's collection, and without a
        /// Colorer the palette color is Transparent. Each style family below is tested on its own
        /// with 'as', so a style belonging to several families receives every applicable block, and
        /// a property is applied only when Populate reports it set. The style passed in is the one
        /// returned.
        /// </summary>
        private static ElementStyle CreateRendererStyleObject(ChartType chartType, ElementStyle result, CustomProperties properties, int pointIndex, out CustomProperties resultProperties)
        {
            resultProperties = (CustomProperties)properties.Clone();

            if (resultProperties.PaletteHandler != null)
            {
                resultProperties.PaletteHandler.__n5af0acca57065538ce20fc86(resultProperties, (resultProperties.Colorer == null) ? Color.Transparent : resultProperties.Colorer.aghh(pointIndex));
            }
            LineStyle2 lineStyle = result as LineStyle2;
            // An OutlineStyle is kept out of this block because the block below sets its Fill and
            // Stroke itself.
            if (lineStyle != null && !(result is OutlineStyle))
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.Backdrop))
                {
                    lineStyle.Fill = new BackdropElement(resultProperties[GetPropertyKey(CustomPropertyType.Backdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.LineJoin))
                {
                    lineStyle.Join = (GrapeCity.ActiveReports.Drawing.LineJoin)resultProperties[GetPropertyKey(CustomPropertyType.LineJoin)];
                }
                // Line takes precedence; BorderLine becomes the stroke only when Line is unset.
                if (PopulateProperties(resultProperties, CustomPropertyType.Line))
                {
                    lineStyle.Stroke = resultProperties[GetPropertyKey(CustomPropertyType.Line)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                else if (PopulateProperties(resultProperties, CustomPropertyType.BorderLine))
                {
                    lineStyle.Stroke = resultProperties[GetPropertyKey(CustomPropertyType.BorderLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
            }
            OutlineStyle outlineStyle = result as OutlineStyle;
            if (outlineStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.Backdrop))
                {
                    outlineStyle.Fill = new BackdropElement(resultProperties[GetPropertyKey(CustomPropertyType.Backdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.LineBackdrop))
                {
                    outlineStyle.Highlight = new BackdropElement(resultProperties[GetPropertyKey(CustomPropertyType.LineBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BorderLine))
                {
                    outlineStyle.Stroke = resultProperties[GetPropertyKey(CustomPropertyType.BorderLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.Thickness))
                {
                    // Direct casts such as (float) unbox, so those properties must hold exactly a
                    // boxed float; Convert.ToSingle, used for a few others, also accepts other
                    // numeric types and numeric text.
                    outlineStyle.Thickness = ((float)resultProperties[GetPropertyKey(CustomPropertyType.Thickness)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.Width))
                {
                    outlineStyle.Gap = ((float)resultProperties[GetPropertyKey(CustomPropertyType.Width)]);
                }
            }
            BarElementStyle barStyle = result as BarElementStyle;
            if (barStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.PointBarDepth))
                {
                    barStyle.Radius = ((float)resultProperties[GetPropertyKey(CustomPropertyType.PointBarDepth)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BarType))
                {
                    // Enum values cross from the custom property to the renderer's enum through
                    // their integer values.
                    barStyle.Shape = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle)((int)resultProperties[GetPropertyKey(CustomPropertyType.BarType)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BarTopPercent))
                {
                    // The float is truncated toward zero, so 37.9 becomes 37.
                    barStyle.Opacity = (int)((float)resultProperties[GetPropertyKey(CustomPropertyType.BarTopPercent)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.VertexNumber))
                {
                    barStyle.Depth = (int)resultProperties[GetPropertyKey(CustomPropertyType.VertexNumber)];
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.RotationAngle))
                {
                    barStyle.Tilt = (float)resultProperties[GetPropertyKey(CustomPropertyType.RotationAngle)];
                }
            }
            ConnectorStyle connectorStyle = result as ConnectorStyle;
            if (connectorStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyDownswingBackdrop))
                {
                    connectorStyle.Shadow = new BackdropElement(resultProperties[GetPropertyKey(CustomPropertyType.BodyDownswingBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyUpswingBackdrop))
                {
                    connectorStyle.Background = new BackdropElement(resultProperties[GetPropertyKey(CustomPropertyType.BodyUpswingBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.WickLine))
                {
                    connectorStyle.Leader = resultProperties[GetPropertyKey(CustomPropertyType.WickLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BorderLine))
                {
                    connectorStyle.Connector = resultProperties[GetPropertyKey(CustomPropertyType.BorderLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyWidth))
                {
                    connectorStyle.Offset = ((float)resultProperties[GetPropertyKey(CustomPropertyType.BodyWidth)]);
                }
            }
            LeaderStyle leaderStyle = result as LeaderStyle;
            if (leaderStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.CloseLine))
                {
                    leaderStyle.ThirdLine = resultProperties[GetPropertyKey(CustomPropertyType.CloseLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.OpenLine))
                {
                    leaderStyle.SecondLine = resultProperties[GetPropertyKey(CustomPropertyType.OpenLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.HiLoLine))
                {
                    leaderStyle.FirstLine = resultProperties[GetPropertyKey(CustomPropertyType.HiLoLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.TickLen))
                {
                    leaderStyle.Length = ((float)resultProperties[GetPropertyKey(CustomPropertyType.TickLen)]);
                }
            }
            ReversalStyle reversalStyle = result as ReversalStyle;
            if (reversalStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.UpswingLine))
                {
                    reversalStyle.Increase = resultProperties[GetPropertyKey(CustomPropertyType.UpswingLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.DownswingLine))
                {
                    reversalStyle.Decrease = resultProperties[GetPropertyKey(CustomPropertyType.DownswingLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                // The amount is read as trimmed text. When it ends with the resource-table suffix
                // it is a percentage and trailing '%' characters are stripped before parsing;
                // otherwise it is a fixed amount. Convert.ToSingle parses with the current
                // culture, so a remainder that is not numeric throws a FormatException.
                if (PopulateProperties(resultProperties, CustomPropertyType.ReversalAmount))
                {
                    string value = resultProperties[GetPropertyKey(CustomPropertyType.ReversalAmount)].ToString().Trim();
                    if (value.EndsWith(ResourceStringTable.GetResourceString(22846)))
                    {
                        reversalStyle.ReversalAmount = ReversalStyle.ReversalAmountType.Percentage;
                        reversalStyle.Factor = Convert.ToSingle(value.TrimEnd('%'));
                    }
                    else
                    {
                        reversalStyle.ReversalAmount = ReversalStyle.ReversalAmountType.Fixed;
                        reversalStyle.Factor = Convert.ToSingle(value);
                    }
                }
            }
            ReversalBackdropStyle reversalBackdropStyle = result as ReversalBackdropStyle;
            if (reversalBackdropStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.Width))
                {
                    reversalBackdropStyle.Spacing = (float)resultProperties[GetPropertyKey(CustomPropertyType.Width)];
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyUpswingBackdrop))
                {
                    reversalBackdropStyle.PositiveBackdrop = resultProperties[GetPropertyKey(CustomPropertyType.BodyUpswingBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyDownswingBackdrop))
                {
                    reversalBackdropStyle.NegativeBackdrop = resultProperties[GetPropertyKey(CustomPropertyType.BodyDownswingBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
                }
            }
            PlotAreaStyle plotAreaStyle = result as PlotAreaStyle;
            if (plotAreaStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.BoxSize))
                {
                    plotAreaStyle.Weight = Convert.ToSingle(resultProperties[GetPropertyKey(CustomPropertyType.BoxSize)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.Line))
                {
                    plotAreaStyle.Baseline = resultProperties[GetPropertyKey(CustomPropertyType.Line)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyUpswingBackdrop))
                {
                    plotAreaStyle.Background = resultProperties[GetPropertyKey(CustomPropertyType.BodyUpswingBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyDownswingBackdrop))
                {
                    plotAreaStyle.Foreground = resultProperties[GetPropertyKey(CustomPropertyType.BodyDownswingBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
                }
            }
            ErrorBarStyle errorBarStyle = result as ErrorBarStyle;
            if (errorBarStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.BoxSize))
                {
                    errorBarStyle.Spread = Convert.ToSingle(resultProperties[GetPropertyKey(CustomPropertyType.BoxSize)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.ReversalAmount))
                {
                    // ReversalAmount doubles as the integer segment count here; Convert.ToInt32
                    // rounds a fractional number to the nearest integer, with halves going to the
                    // even neighbour.
                    errorBarStyle.Segments = Convert.ToInt32(resultProperties[GetPropertyKey(CustomPropertyType.ReversalAmount)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.UpswingLine))
                {
                    errorBarStyle.UpperLine = resultProperties[GetPropertyKey(CustomPropertyType.UpswingLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.DownswingLine))
                {
                    errorBarStyle.LowerLine = resultProperties[GetPropertyKey(CustomPropertyType.DownswingLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
            }
            // Unlike the other blocks, GridStyle receives fallback backdrops when the upswing or
            // downswing backdrop is unset: RoyalBlue and LightCoral respectively.
            GridStyle gridStyle = result as GridStyle;
            if (gridStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.NewLineBreak))
                {
                    gridStyle.Divisions = Convert.ToInt32(resultProperties[GetPropertyKey(CustomPropertyType.NewLineBreak)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.Line))
                {
                    gridStyle.Axis = resultProperties[GetPropertyKey(CustomPropertyType.Line)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyUpswingBackdrop))
                {
                    gridStyle.MajorBackdrop = resultProperties[GetPropertyKey(CustomPropertyType.BodyUpswingBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
                }
                else
                {
                    gridStyle.MajorBackdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(Color.RoyalBlue);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BodyDownswingBackdrop))
                {
                    gridStyle.MinorBackdrop = resultProperties[GetPropertyKey(CustomPropertyType.BodyDownswingBackdrop)] as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
                }
                else
                {
                    gridStyle.MinorBackdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(Color.LightCoral);
                }
            }
            SliceStyle sliceStyle = result as SliceStyle;
            if (sliceStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.ExplodeFactor))
                {
                    sliceStyle.Alpha = (float)resultProperties[GetPropertyKey(CustomPropertyType.ExplodeFactor)];
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.Clockwise))
                {
                    // Convert.ToBoolean accepts a boolean or the text "True" or "False".
                    sliceStyle.Exploded = Convert.ToBoolean(resultProperties[GetPropertyKey(CustomPropertyType.Clockwise)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.OutsideLabels))
                {
                    sliceStyle.Shaded = (bool)resultProperties[GetPropertyKey(CustomPropertyType.OutsideLabels)];
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.HoleSize))
                {
                    sliceStyle.Brightness = (float)resultProperties[GetPropertyKey(CustomPropertyType.HoleSize)];
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.StartAngle))
                {
                    // Degrees from the property become radians: 90 gives π/2, about 1.5708.
                    sliceStyle.StartAngle = (float)(System.Math.PI * (float)resultProperties[GetPropertyKey(CustomPropertyType.StartAngle)] / (180.0));
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.Radius))
                {
                    sliceStyle.Scale = (float)resultProperties[GetPropertyKey(CustomPropertyType.Radius)];
                }
            }
            MarkerStyle2 markerStyle = result as MarkerStyle2;
            if (markerStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.Shape))
                {
                    // Goes through MarkerStyle to the renderer's marker type, so the two enums are
                    // matched by numeric value.
                    markerStyle.Marker = (SeriesMarker.MarkerType)((MarkerStyle)resultProperties[GetPropertyKey(CustomPropertyType.Shape)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.MaxSizeFactor))
                {
                    markerStyle.Ratio = (float)resultProperties[GetPropertyKey(CustomPropertyType.MaxSizeFactor)];
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.MinValue))
                {
                    // Unboxed as double, so the property must hold exactly a double; a boxed float
                    // or int throws InvalidCastException.
                    markerStyle.Limit = (double)resultProperties[GetPropertyKey(CustomPropertyType.MinValue)];
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.MaxValue))
                {
                    markerStyle.Value = (double)resultProperties[GetPropertyKey(CustomPropertyType.MaxValue)];
                }
            }
            FunnelSeriesStyle funnelStyle = result as FunnelSeriesStyle;
            if (funnelStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.OutsideLabels))
                {
                    funnelStyle.Outlined = ((bool)resultProperties[GetPropertyKey(CustomPropertyType.OutsideLabels)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.MinPointHeight))
                {
                    funnelStyle.Gap = ((float)resultProperties[GetPropertyKey(CustomPropertyType.MinPointHeight)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.PointGapPct))
                {
                    funnelStyle.Offset = ((float)resultProperties[GetPropertyKey(CustomPropertyType.PointGapPct)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.BaseStyle))
                {
                    funnelStyle.BaseShape = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle)((int)resultProperties[GetPropertyKey(CustomPropertyType.BaseStyle)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.OutsideLabelsPlacement))
                {
                    funnelStyle.LabelPlacement = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement)((int)resultProperties[GetPropertyKey(CustomPropertyType.OutsideLabelsPlacement)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.FunnelStyle))
                {
                    funnelStyle.Style = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle)((int)resultProperties[GetPropertyKey(CustomPropertyType.FunnelStyle)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.NeckHeight))
                {
                    funnelStyle.Height = ((float)resultProperties[GetPropertyKey(CustomPropertyType.NeckHeight)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.NeckWidth))
                {
                    funnelStyle.Width = ((float)resultProperties[GetPropertyKey(CustomPropertyType.NeckWidth)]);
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.RotationAngle))
                {
                    // Also converted from degrees to radians; 45 gives about 0.7854.
                    funnelStyle.Rotation = (float)(System.Math.PI * (float)resultProperties[GetPropertyKey(CustomPropertyType.RotationAngle)] / (180.0));
                }
                if (PopulateProperties(resultProperties, CustomPropertyType.CalloutLine))
                {
                    funnelStyle.Border = resultProperties[GetPropertyKey(CustomPropertyType.CalloutLine)] as GrapeCity.ActiveReports.Chart.Graphics.Line;
                }
            }
            DonutStyle donutStyle = result as DonutStyle;
            if (donutStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.Tension))
                {
                    donutStyle.InnerRatio = ((float)resultProperties[GetPropertyKey(CustomPropertyType.Tension)]);
                }
            }
            OutlineDonutStyle outlineDonutStyle = result as OutlineDonutStyle;
            if (outlineDonutStyle != null)
            {
                if (PopulateProperties(resultProperties, CustomPropertyType.Tension))
                {
                    outlineDonutStyle.OuterRatio = ((float)resultProperties[GetPropertyKey(CustomPropertyType.Tension)]);
                }
            }
            // After mapping, the dirty flag is cleared on every graph item held by the caller's
            // collection under a name the clone also has, and then on that collection itself, so
            // those values count as consumed until they change again.
            foreach (System.ComponentModel.PropertyDescriptor descriptor in properties.PropertyDescriptors)
            {
                if (resultProperties.HasProperty(descriptor.Name))
                {
                    IGraphItem item = properties[descriptor.Name] as IGraphItem;
                    if (item != null)
                    {
                        item.IsDirty = false;
                    }
                }
            }
            ((IGraphItem)properties).IsDirty = false;
            return result;
        }

        /// <summary>
        /// Clears both members: X through the field, bypassing validation and notifications, and Y
        /// through its setter, which validates, takes a bind stamp when the old value was non-blank
        /// and notifies the parent collection.
        /// </summary>
        internal void ResetValueMembers()
        {
            _valueMemberX = null;
            ValueMembersY = null;
        }

        /// <summary>
        /// ValueChanged is raised only when it has subscribers.
        /// </summary>
        private void OnSeriesValueChanged(string changeType, string oldValue, string newValue)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new XYVAlueChangedEventArgs(changeType, oldValue, newValue));
            }
        }

        /// <summary>
        /// Chart types whose legend lists points under LegendMode.Auto: the doughnut, funnel and
        /// pyramid families, in 2D and 3D.
        /// </summary>
        private static bool ShouldLegendPointsByDefault(ChartType type)
        {
            return type == ChartType.Doughnut || type == ChartType.Doughnut3D ||
                type == ChartType.Funnel || type == ChartType.Funnel3D ||
                type == ChartType.Pyramid || type == ChartType.Pyramid3D;
        }

        #region Standard Properties

        /// <summary>Gets or sets a data member (column) that will be used for X values.</summary>
        /// <value>Empty string by default. If empty bound data will be used directly.</value>
        [LocalizedDescription("Description_Series_ValueMemberX")]
        [DefaultValue("")]
        [TypeConverter(typeof(Series.ValueMemberXConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ValueMemberX
        {
            get
            {
                return _valueMemberX;
            }
            // The new member is stored first and then validated, which includes a test bind. On
            // ArgumentException the old value is restored and validated again: when it passes, the
            // first exception is rethrown; when it fails too, the new value is kept and the
            // remaining steps run anyway, as the old value is no better. On success it notifies,
            // takes a bind stamp when either value is non-blank, refreshes the parent collection
            // and raises ValueChanged.
            set
            {
                if (_valueMemberX != value)
                {
                    string oldValue = _valueMemberX;
                    try
                    {
                        _valueMemberX = value;

                        CheckPropertiesValidity();

                        NotifyOnAnyPropertyChange(value);

                        UpdateBindGeneration(!IsNullOrEmpty(oldValue) || !IsNullOrEmpty(_valueMemberX));

                        NotifyParentSeriesCollection();

                        OnSeriesValueChanged(ResourceStringTable.GetResourceString(23188), oldValue, _valueMemberX);
                    }
                    catch (ArgumentException ex)
                    {
                        _valueMemberX = oldValue;
                        try
                        {
                            CheckPropertiesValidity();
                        }
                        catch (ArgumentException)
                        {
                            _valueMemberX = value;

                            NotifyOnAnyPropertyChange(value);

                            UpdateBindGeneration(!IsNullOrEmpty(oldValue) || !IsNullOrEmpty(_valueMemberX));
                            NotifyParentSeriesCollection();

                            OnSeriesValueChanged(ResourceStringTable.GetResourceString(23188), oldValue, _valueMemberX);
                            return;

                        }
                        throw ex;
                    }
                }
            }
        }

        /// <summary>Gets or sets a data member (column) that will be used for Y values.</summary>
        /// <value>Empty string by default. Bound data will be used directly.</value>
        [LocalizedDescription("Description_Series_ValueMembersY")]
        [DefaultValue("")]
        [TypeConverter(typeof(Series.ValueMembersYConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ValueMembersY
        {
            get
            {
                return _valueMembersY;
            }
            // Follows the same store, validate and roll-back sequence as ValueMemberX. The stored
            // value also drives HasValueMembersY, so while it is non-blank every later
            // UpdateBindGeneration call takes a bind stamp even when the caller does not force
            // one.
            set
            {
                if (_valueMembersY != value)
                {
                    string oldValue = _valueMembersY;
                    try
                    {
                        _valueMembersY = value;

                        CheckPropertiesValidity();

                        NotifyOnAnyPropertyChange(value);

                        UpdateBindGeneration(!IsNullOrEmpty(oldValue) || !IsNullOrEmpty(_valueMembersY));

                        NotifyParentSeriesCollection();

                        OnSeriesValueChanged(ResourceStringTable.GetResourceString(23216), oldValue, _valueMembersY);
                    }
                    catch (ArgumentException ex)
                    {
                        _valueMembersY = oldValue;
                        try
                        {
                            CheckPropertiesValidity();
                        }
                        catch (ArgumentException)
                        {
                            _valueMembersY = value;

                            NotifyOnAnyPropertyChange(value);

                            UpdateBindGeneration(!IsNullOrEmpty(oldValue) || !IsNullOrEmpty(_valueMembersY));

                            NotifyParentSeriesCollection();

                            OnSeriesValueChanged(ResourceStringTable.GetResourceString(23106), oldValue, _valueMembersY);
                            return;

                        }
                        throw ex;
                    }
                }
            }
        }

        /// <summary>Gets or sets the chart type of a series.</summary>
        /// <value><see cref="ChartType.Bar2D">Bar2D</see> by default.</value>
        [LocalizedDescription("Description_Series_Type")]
        [TypeConverter(typeof(Series.ChartTypeConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ChartType Type
        {
            get 
            { 
                return _type; 
            }
            // Listeners are notified before validation runs; an ArgumentException restores the
            // previous type and is rethrown. After a valid change the custom properties are
            // redefined for the new type and the sample data is dropped so it is rebuilt to match.
            set
            {
                if( _type != value )
                {
                    ChartType oldValue = _type;
                    _type = value;
                    NotifyOnAnyPropertyChange(value);
                    try
                    {
                        CheckPropertiesValidity();
                    }
                    catch (ArgumentException e)
                    {
                        _type = oldValue;
                        throw e;
                    }
                    RefreshCustomProperties();
                    dummyData = null;
                }

            }
        }

        /// <summary>Gets or sets the X axis used by the data series.</summary>
        /// <value><b>Null</b> by default.</value>
        /// <remarks>If the chart type of the series requires numerical axis (Line, Area, Bar) the <see cref="AxisX">AxisX</see> 
        /// property can be set to <see cref="AxisType.Numerical">Numerical</see> axis, and if chart
        /// type requires categorical axis then <see cref="AxisX">AxisX</see> 
        /// should be equal to <see cref="AxisType.Categorical">Categorical</see>.</remarks>
        [LocalizedDescription("Description_Series_AxisX")]
        [TypeConverter(typeof(Series.AxisXConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(null)]
        public AxisBase AxisX
        {
            get
            {
                return _axisX;
            }
            // If notification throws an ArgumentException the previous axis is restored and stays
            // attached; only after the change is accepted is the old axis detached from this
            // series through RemoveParent.
            set
            {
                if (_axisX != value)
                {
                    AxisBase oldValue = _axisX;
                    _axisX = value;
                    try
                    {
                        NotifyOnAnyPropertyChange(value);
                    }
                    catch (ArgumentException e)
                    {
                        _axisX = oldValue;
                        throw e;
                    }
                    if (oldValue != null)
                    {
                        oldValue.RemoveParent(this);
                    }
                }
            }
        }

        /// <summary>Gets or sets the Y axis used by the data series.</summary>
        /// <value><b>Null</b> by default.</value>
        [LocalizedDescription("Description_Series_AxisY")]
        [TypeConverter(typeof(Series.AxisYConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(null)]
        public AxisBase AxisY
        {
            get
            {
                return _axisY;
            }
            // Same rollback and detach order as AxisX.
            set
            {
                if (_axisY != value)
                {
                    AxisBase oldValue = _axisY;
                    _axisY = value;
                    try
                    {
                        NotifyOnAnyPropertyChange(value);
                    }
                    catch (ArgumentException e)
                    {
                        _axisY = oldValue;
                        throw e;
                    }
                    if (oldValue != null)
                    {
                        oldValue.RemoveParent(this);
                    }
                }
            }
        }

        /// <summary>Gets or sets the rendering order for the series to be drawn over other series.</summary>
        /// <value>A value from 0 to 1, <see cref="F:System.Single.NaN">Single.NaN</see>(default).</value>
        [LocalizedDescription("Description_Series_ZOrder")]
        [DefaultValue(Single.NaN)]
        [TypeConverter(typeof(FloatConverterWithAuto))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float ZOrder
        {
            get
            {
                return _zOrder;
            }
            // NaN is stored as is and any other value is clamped to the range 0 to 1, so 1.7
            // becomes 1 and -0.2 becomes 0. NaN never equals itself, so assigning NaN while NaN is
            // stored still passes the inequality test and marks the series dirty.
            set
            {
                float oldValue = _zOrder;
                if (oldValue != value)
                {
                    if (Single.IsNaN(value))
                    {
                        _zOrder = value;
                    }
                    else
                    {
                        value = Math.Min(Math.Max(0.0f, value), 1.0f);
                        _zOrder = value;
                    }
                    ((IGraphItem)this).IsDirty = true;
                }
            }
        }

        /// <summary>Determines whether or not a series should be drawn.</summary>
        /// <value>True (default) or false if a series should not be drawn.</value>
        [LocalizedDescription("Description_Series_Visible")]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Visible
        {
            get
            {
                return _visible;
            }
            // Marks the series dirty on every assignment, unchanged values included, so the next
            // CreateSeriesState rebuilds.
            set
            {
                _visible = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the chart area that is used by the data series.
        /// </summary>
        /// <value><b>Null</b>(default).</value>
        [LocalizedDescription("Description_Series_ChartArea")]
        [RefreshProperties(RefreshProperties.All)]
        public ChartArea ChartArea
        {
            get
            {
                return _chartArea;
            }
            // Any assignment, null included, marks the area as set explicitly. When the new area
            // has more than four axes, the current X and Y axes are kept if they belong to it and
            // otherwise replaced by Axes[0] and Axes[2]; for null or an area with four or fewer
            // axes both axes are cleared. The axis setters run before the area change is
            // announced.
            set
            {
                _chartArea = value;
                chartAreaSetExplicitly = true;
                if (_chartArea != null && _chartArea.Axes.Count > 4)
                {
                    if (AxisX == null || !ContainsAxis(AxisX, _chartArea))
                    {
                        AxisX = _chartArea.Axes[0];
                    }
                    if (AxisY == null || !ContainsAxis(AxisY, _chartArea))
                    {
                        AxisY = _chartArea.Axes[2];
                    }
                }
                else
                {
                    AxisX = null;
                    AxisY = null;
                }
                NotifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>Gets or sets the legend of the series.</summary>
        /// <value>Null (default).</value>
        [LocalizedDescription("Description_Series_Legend")]
        [RefreshProperties(RefreshProperties.All)]
        public Legend Legend
        {
            get
            {
                return _legend;
            }
            // Marks the legend as set explicitly even when null is assigned, and no validation
            // takes place here.
            set
            {
                _legend = value;
                legendSetExplicitly = true;
                NotifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>Gets a collection of custom properties defined for a series.</summary>
        /// <value>Empty collection of properties by default.</value>
        [LocalizedDescription("Description_Series_Properties")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(CustomProperties), "")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CustomProperties Properties
        {
            get
            {
                return _properties;
            }
            // A new collection receives the chart type's definitions and palette, for the series
            // and its points, before listeners hear of the change.
            set
            {
                CustomProperties oldValue = _properties;
                if (oldValue != value)
                {
                    _properties = value;

                    RefreshCustomProperties();
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>Gets a collection of data points of a series.</summary>
        /// <value>Empty collection of data points by default.</value>
        [LocalizedDescription("Description_Series_Points")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataPointsCollection Points
        {
            // Points are rebuilt from bound data only when a bind stamp is newer than the points
            // stamp, so edits made through Points last until the next rebind request. If BoundData
            // returns the sample array, the very instance dummyDataManager holds, the points are
            // emptied instead so sample values never enter the real collection. The points stamp
            // then takes the bind stamp, and SetPoints runs with false so no newer stamp is drawn.
            get
            {
                // update dirty
                if (_bindDataGeneration > _pointsGeneration)
                {
                    var preData = BoundData;
                    var nowData = dummyDataManager;

                    if (preData == nowData)
                    {
                        //Empty everything when design time null values
                        SetPoints(CreatePointsFromData(new PointData[0]), false);
                    }
                    else
                    {
                        SetPoints(CreatePointsFromData(BoundData), false);
                    }
                    _pointsGeneration = _bindDataGeneration;
                }
                return _points;
            }
        }

        /// <summary>
        /// Returns whether or not the points are serialized.
        /// This method is required by Visual Studio's code serialization engine.
        /// </summary>
        /// <returns>True if the points need to be serialized, false otherwise.</returns>
        public bool ShouldSerializePoints()
        {
            // A null ValueMembersY always serializes the points, whatever ValueMemberX holds; a
            // blank one serializes them only when ValueMemberX is null or blank; any non-blank
            // ValueMembersY suppresses them. Example: Y "" with X "Date" gives false, while Y null
            // with X "Date" gives true.
            if (_valueMembersY != null)
            {
                if (_valueMembersY.Trim().Length == 0)
                {
                    if (_valueMemberX != null)
                    {
                        return _valueMemberX.Trim().Length == 0;
                    }
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>Gets a collection of the annotations.</summary>
        [LocalizedDescription("Description_Series_Annotations")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AnnotationsCollection Annotations
        {
            get { return _annotations; }
        }

        /// <summary>Gets or sets the color scheme applied to a series.</summary>
        /// <value>None by default.</value>
        [LocalizedDescription("Description_Series_ColorPalette")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(ColorPalette), "None")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColorPalette ColorPalette
        {
            get
            {
                return _colorPalette;
            }
            // Re-applies property definitions and palette to the series and its points whenever
            // the palette actually changes.
            set
            {
                ColorPalette oldValue = _colorPalette;
                if (oldValue != value)
                {
                    _colorPalette = value;
                    RefreshCustomProperties();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the data points of a series should be added to the legend instead of the series
        /// </summary>
        /// <value>True if the points should be added to the legend, false if the series should be added to it.</value>
        [LocalizedDescription("Description_Series_LegendItemsMode")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(LegendMode.Auto)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LegendMode LegendItemsMode
        {
            get
            {
                return _legendItemsMode;
            }
            set
            {
                LegendMode oldValue = _legendItemsMode;
                if (oldValue != value)
                {
                    _legendItemsMode = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the series (or its points) should be displayed in the legend
        /// </summary>
        [LocalizedDescription("Description_Series_DisplayInLegend")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DisplayInLegend
        {
            get
            {
                return this._displayInLegend;
            }
            set
            {
                bool oldValue = this._displayInLegend;
                if (oldValue != value)
                {
                    this._displayInLegend = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>Gets or sets the text that appears in the legend for the series.</summary>
        /// <value>
        /// An empty string ("")(default). Setting a non-empty text also displays the series in the legend.
        /// </value>
        [LocalizedDescription("Description_Series_LegendText")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [System.ComponentModel.Localizable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LegendText
        {
            get
            {
                return this._legendText;
            }
            // Any non-empty text, whitespace included, turns DisplayInLegend on through its
            // setter; clearing the text leaves DisplayInLegend as it is.
            set
            {
                if (this._legendText != value)
                {
                    this._legendText = value;
                    if (!string.IsNullOrEmpty(this._legendText))
                    {
                        this.DisplayInLegend = true;
                    }
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>Gets or sets the name of the series.</summary>
        [LocalizedDescription("Description_Series_Name")]
        [DefaultValue(null)]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            // The new name is stored before validation because ValidateSeriesNames on each parent
            // SeriesCollection checks the names as they currently stand. Null or whitespace-only
            // names are rejected, any ArgumentException puts the old name back before being
            // rethrown, and listeners are notified only once the name is accepted.
            set
            {
                string oldValue = base.Name;
                try
                {
                    base.Name = value;
                    if (base.Name == null || base.Name.Trim().Length == 0)
                    {
                        throw new ArgumentException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.bodv, ResourceStringTable.GetResourceString(23141)), ResourceStringTable.GetResourceString(23141));
                    }
                    if (Parent != null)
                    {
                        foreach (IGraphItem item in ParentItems)
                        {
                            SeriesCollection seriesCollection = item as SeriesCollection;
                            if (seriesCollection != null)
                            {
                                seriesCollection.ValidateSeriesNames();
                            }
                        }
                    }
                }
                catch (ArgumentException)
                {
                    base.Name = oldValue;
                    throw;
                }
                NotifyOnAnyPropertyChange(value);
            }
        }

        #endregion

        #region Data Providers
        /// <summary>
        /// The list itself is returned, so changes made through it act on this series directly.
        /// </summary>
        internal ArrayList DataProviders
        {
            get
            {
                return this._dataProviders;
            }
        }

        /// <summary>
        /// Lists the series this series' providers read from: each SeriesDataSource contributes its
        /// series, and each CompositeDataSource contributes the series of its direct
        /// SeriesDataSource children, one level deep. Other providers add nothing, and a series
        /// reached twice appears twice.
        /// </summary>
        internal ArrayList cachedDataProviderDeps
        {
            get
            {
                ArrayList res = new ArrayList();
                foreach (IItemCollection2 provider in DataProviders)
                {
                    SeriesDataSource seriesSource = provider as SeriesDataSource;
                    if (seriesSource != null)
                    {
                        res.Add(seriesSource.Series);
                        continue;
                    }
                    CompositeDataSource composite = provider as CompositeDataSource;
                    if (composite == null)
                    {
                        continue;
                    }
                    foreach (IItemCollection2 child in composite.Children)
                    {
                        SeriesDataSource childSource = child as SeriesDataSource;
                        if (childSource != null)
                        {
                            res.Add(childSource.Series);
                        }
                    }
                }
                return res;
            }
        }
        #endregion

        #region Backward compatibility

        /// <summary>
        /// These accessors read and write entries of Properties under the registry key for each
        /// property type. They carry GraphXmlNonSerializable, so XML output holds the values only
        /// inside Properties, and reads cast directly, so an entry of another type throws
        /// InvalidCastException.
        /// </summary>
        [GraphXmlNonSerializable]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Backdrop Backdrop
        {
            get
            {
                return (Backdrop)Properties[GetPropertyKey(CustomPropertyType.Backdrop)];
            }
            set
            {
                Properties[GetPropertyKey(CustomPropertyType.Backdrop)] = value;
            }
        }

        [GraphXmlNonSerializable]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Line BorderLine
        {
            get
            {
                return (Line)Properties[GetPropertyKey(CustomPropertyType.BorderLine)];
            }
            set
            {
                Properties[GetPropertyKey(CustomPropertyType.BorderLine)] = value;
            }
        }

        [GraphXmlNonSerializable]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Line Line
        {
            get
            {
                return (Line)Properties[GetPropertyKey(CustomPropertyType.Line)];
            }
            set
            {
                Properties[GetPropertyKey(CustomPropertyType.Line)] = value;
            }
        }

        [GraphXmlNonSerializable]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Marker Marker
        {
            get
            {
                return (Marker)Properties[GetPropertyKey(CustomPropertyType.Marker)];
            }
            set
            {
                Properties[GetPropertyKey(CustomPropertyType.Marker)] = value;
            }
        }

        [GraphXmlNonSerializable]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LabelInfo Tooltip
        {
            get
            {
                return (LabelInfo)Properties[GetPropertyKey(CustomPropertyType.Tooltip)];
            }
            set
            {
                Properties[GetPropertyKey(CustomPropertyType.Tooltip)] = value;
            }
        }
        #endregion

        /// <summary>
        /// Field initializers run before the constructor body, so the properties collection, the
        /// generation counter and the empty cache exist when the constructor calls SetPoints and
        /// the Type setter; the cache starts as an empty array rather than null.
        /// </summary>
        private float _zOrder = Single.NaN;
        private bool _visible = true;
        private CustomProperties _properties = new CustomProperties();

        private bool _displayInLegend = true;
        private string _legendText = string.Empty;
        private ArrayList _dataProviders = new ArrayList();
        private DataGenerationSequence _dataGenerationSequence = new DataGenerationSequence();
        private PointData[] cachedData = new PointData[0];

        /// <summary>
        /// Index of the point whose system tooltip text OnMouseMove set last, or -1 when none is
        /// shown; it keeps the text from being reformatted on every move over the same point.
        /// </summary>
        private int systemTooltipItem = -1;
        /// <summary>
        /// Index passed to the latest CreateSeriesState rebuild, -1 before the first one; marked
        /// NonSerialized, so binary serialization does not carry it.
        /// </summary>
        [NonSerialized]
        private int lastStateIndex = -1;

        /// <summary>
        /// Constructs a new <see cref="Series">Series</see> with the Bar2D chart type.
        /// </summary>
        public Series()
        {
            // Points are installed without a stamp, so the empty cache at stamp 0 stays current.
            // The chart type goes through the Type setter rather than the field, so validation and
            // the property refresh run whenever the value differs from the one stored.
            SetPoints(new DataPointsCollection(), false);
            ((IGraphItem)_properties).AttachParent(this);
            _annotations = new AnnotationsCollection();
            ((IGraphItem)_annotations).AttachParent(this);
            Type = ChartType.Bar2D;
        }

        /// <summary>
        /// Constructs a new <see cref="Series">Series</see> from XML.
        /// </summary>
        /// <param name="xml">XML to initialize series with. It should follow the SharpGraph.xsd scheme.</param>
        /// <exception cref="T:System.ArgumentNullException"><c>xml</c> is a null reference (<b>Nothing</b> in Visual Basic).</exception>
        public Series(string xml)
            : this(xml, null)
        {
        }

        /// <summary>
        /// Creates a new <see cref="Series">Series</see> from XML with the specified context.
        /// </summary>
        /// <param name="xml">XML to initialize series with, it should follow the SharpGraph.xsd scheme.</param>
        /// <param name="context"><see cref="GraphXmlSerializationContext">GraphXmlSerializationContext</see> to populate chart.</param>
        public Series(string xml, GraphXmlSerializationContext context)
            : this()
        {
            // Starts from a default series through this() and then overlays the XML. External
            // resolution is disabled as in the Xml setter, and a null context is replaced by a
            // FromXml context over this document.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(new StringReader(xml));
            FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
        }

        #region Type converters

        /// <summary>
        /// Converter that offers the data members of the bound data source.
        /// </summary>
        [Browsable(false)]
        internal abstract class DataMemberConverter : TypeConverter
        {
            /// <summary>
            /// Decides whether the empty string is among the offered members: ValueMemberXConverter
            /// passes false and ValueMembersYConverter passes true.
            /// </summary>
            private bool _includeEmptyString;

            private DataMemberConverter()
            {
            }

            public DataMemberConverter(bool includeEmptyString)
            {
                this._includeEmptyString = includeEmptyString;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            /// <summary>
            /// Not exclusive, so the property grid also accepts member names typed by hand.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            /// <summary>
            /// Walks from the edited instance up to the root, which is cast directly to
            /// SharpGraphPropertyHolder, and lists the members of its control's data source, each
            /// wrapped in DataMemberName so that names containing spaces are delimited when shown.
            /// </summary>
            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                IGraphItem root = (IGraphItem)context.Instance;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }
                ArrayList dataMembers = BindingUtil.GetDataMembers(((SharpGraphPropertyHolder)root).control.DataSource, _includeEmptyString);
                ArrayList arrayList = new ArrayList();
                foreach (string item in dataMembers)
                {
                    arrayList.Add(new DataMemberName(item));
                }
                return new TypeConverter.StandardValuesCollection(arrayList);
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                if (sourceType == typeof(DataMemberName))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// Strings pass through unchanged and DataMemberName values become their ToString text,
            /// so a name containing a space is stored with the resource-table delimiters around it.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                string text = value as string;
                if (text != null)
                {
                    return value;
                }
                if (value is DataMemberName)
                {
                    return value.ToString();
                }
                return base.ConvertFrom(context, culture, value);
            }
        }

        internal sealed class DataMemberName
        {
            private string _value;

            public DataMemberName(string value)
            {
                this._value = value;
            }

            /// <summary>
            /// A name without a space is returned as is, while one containing a space is wrapped
            /// between two resource-table strings. Example: "Sales" stays "Sales", while "Unit
            /// Price" gains the prefix and suffix.
            /// </summary>
            public override string ToString()
            {
                if (this._value.IndexOf(' ') < 0)
                {
                    return this._value;
                }
                return ResourceStringTable.GetResourceString(18272) + this._value + ResourceStringTable.GetResourceString(18297);
            }
        }

        [Browsable(false)]
        internal sealed class ValueMemberXConverter : DataMemberConverter
        {
            public ValueMemberXConverter()
                : base(false)
            {
            }
        }

        [Browsable(false)]
        internal sealed class ValueMembersYConverter : DataMemberConverter
        {
            public ValueMembersYConverter()
                : base(true)
            {
            }
        }

        /// <summary>
        /// Converter that offers the axes of the series' chart area.
        /// </summary>
        [Browsable(false)]
        internal abstract class AxisReferenceConverter : GraphReferenceConverter
        {
            protected abstract int RequiredAxisType
            {
                get;
            }

            /// <summary>
            /// Walks up from the edited item to its Series and offers the axes of that series'
            /// chart area whose Direction, read as an int, equals RequiredAxisType: 1 for the X
            /// converter and 2 for the Y converter. A series without a chart area gets an empty
            /// list.
            /// </summary>
            protected override INamedComponent[] findAvailableComponents(IGraphItem obj)
            {
                IGraphItem parent = obj;
                while (!(parent is Series) && parent != null)
                {
                    parent = parent.Parent;
                }
                Series series = (Series)parent;
                if (series.ChartArea == null)
                {
                    return new INamedComponent[0];
                }
                AxesCollection axes = series.ChartArea.Axes;
                AxesCollection axesCollection = new AxesCollection(false);

                foreach (AxisBase axis in axes)
                {
                    if ((int)axis.Direction == RequiredAxisType)
                    {
                        axesCollection.Add(axis);
                    }
                }
                INamedComponent[] array = new INamedComponent[axesCollection.Count];
                int num = 0;
                foreach (AxisBase axis in axesCollection)
                {
                    array[num++] = axis;
                }
                return array;
            }
        }

        [Browsable(false)]
        internal sealed class AxisXConverter : AxisReferenceConverter
        {
            protected override int RequiredAxisType
            {
                get
                {
                    return 1;
                }
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return ChartUtilities.ExcludeStandardValues(context, this, base.GetStandardValues(context));
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType.IsSubclassOf(typeof(AxisBase)))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value == null || value is AxisBase)
                {
                    return value;
                }
                return base.ConvertFrom(context, culture, value);
            }

            /// <summary>
            /// Null, meaning no axis, is always valid. Otherwise the axis must suit the chart type
            /// of the edited series or, when several series are edited at once and the instance is
            /// an array, of every one of them: categorical types need a categorical axis and the
            /// others a non-categorical one.
            /// </summary>
            public override bool IsValid(ITypeDescriptorContext context, object value)
            {
                if (value == null)
                {
                    return true;
                }
                if (!base.IsValid(context, value))
                {
                    return false;
                }
                AxisBase axisBase = (AxisBase)value;
                if (context.Instance is Series)
                {
                    return IsCompatible((Series)context.Instance, axisBase);
                }
                if (context.Instance is Array)
                {
                    foreach (object current in (Array)context.Instance)
                    {
                        if (!IsCompatible((Series)current, axisBase))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            private static bool IsCompatible(Series series, AxisBase axis)
            {
                if (series.ChartConfig.IsCategorical)
                {
                    return axis.AxisType == AxisType.Categorical;
                }
                return axis.AxisType != AxisType.Categorical;
            }
        }

        [Browsable(false)]
        internal sealed class AxisYConverter : AxisReferenceConverter
        {
            protected override int RequiredAxisType
            {
                get
                {
                    return 2;
                }
            }
        }

        /// <summary>
        /// Converter that offers the chart types compatible with the series' X axis.
        /// </summary>
        internal sealed class ChartTypeConverter : EnumConverter
        {
            public ChartTypeConverter(System.Type type) : base(type)
            {
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return ChartUtilities.ExcludeStandardValues(context, this, base.GetStandardValues(context));
            }

            /// <summary>
            /// Checks the type against the X axis of the edited series, or of every series in a
            /// multi-selection. A series without an X axis accepts any type; otherwise a
            /// categorical axis requires a categorical type and a non-categorical axis a
            /// non-categorical type.
            /// </summary>
            public override bool IsValid(ITypeDescriptorContext context, object value)
            {
                if (!base.IsValid(context, value))
                {
                    return false;
                }
                ChartType chartType = (ChartType)value;
                object instance = context.Instance;
                if (instance is Series)
                {
                    return IsCompatible((Series)instance, chartType);
                }
                if (instance is Array)
                {
                    foreach (object current in (Array)instance)
                    {
                        if (!IsCompatible((Series)current, chartType))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            private static bool IsCompatible(Series series, ChartType chartType)
            {
                AxisBase axisX = series.AxisX;
                if (axisX == null)
                {
                    return true;
                }
                ChartTypeConfig chartTypeConfig = ChartTypeRegistry.GetChartTypeConfig(chartType);
                if (series.AxisX.AxisType == AxisType.Categorical)
                {
                    return chartTypeConfig.IsCategorical;
                }
                return !chartTypeConfig.IsCategorical;
            }
        }

        #endregion

        /// <summary>
        /// Rewrites placeholders in label formats so that data-column names become numbered
        /// references to generated grid sources. An instance collects sources across FormatLabel
        /// calls and hands them out through GetDataSources in the order their indices were
        /// assigned.
        /// </summary>
        internal sealed class LabelFormatter
        {
            private static readonly Regex regex;
            private static readonly Hashtable StdLabelNames;

            /// <summary>
            /// The placeholder pattern comes from the resource table and group 1 of each match is
            /// the placeholder name. StdLabelNames holds the standard names that FormatLabel and
            /// ValidateLabelFormat leave alone; only its keys matter, all sharing one value object.
            /// </summary>
            static LabelFormatter()
            {
                regex = new Regex(ResourceStringTable.GetResourceString(23166));
                StdLabelNames = new Hashtable();
                object marker = new object();
                StdLabelNames.Add(ResourceStringTable.GetResourceString(23048), marker);
                StdLabelNames.Add(ResourceStringTable.GetResourceString(23042), marker);
                StdLabelNames.Add(ResourceStringTable.GetResourceString(23047), marker);
                StdLabelNames.Add(ResourceStringTable.GetResourceString(23070), marker);
                StdLabelNames.Add(ResourceStringTable.GetResourceString(23079), marker);
                StdLabelNames.Add(ResourceStringTable.GetResourceString(23089), marker);
                StdLabelNames.Add(ResourceStringTable.GetResourceString(22986), marker);
                StdLabelNames.Add(ResourceStringTable.GetResourceString(22988), marker);
            }

            private Hashtable _dataSourceIndices = new Hashtable();
            private ArrayList _dataSources = new ArrayList();

            /// <summary>
            /// Each name that is neither standard nor starts with the resource-table prefix is
            /// resolved to a single data column, which must be a DataViewProvider or an
            /// ArgumentException is raised, and its values are copied into a GeneratedDataSource.
            /// The first and last characters of each match are kept and the text between them
            /// becomes the resource prefix followed by the source index; a repeated name reuses its
            /// index.
            /// </summary>
            public string FormatLabel(string format, object dataSource, SeriesCollection seriesCollection)
            {
                string result = format;
                int shift = 0;
                foreach (Match match in regex.Matches(format))
                {
                    string name = match.Groups[1].Value;
                    if (!StdLabelNames.Contains(name) && !name.StartsWith(ResourceStringTable.GetResourceString(23035)))
                    {
                        int index;
                        if (_dataSourceIndices.Contains(name))
                        {
                            index = (int)_dataSourceIndices[name];
                        }
                        else
                        {
                            IItemCollection2 values = BindingUtil.ResolveSingleValue(name, dataSource, seriesCollection);
                            if (!(values is DataViewProvider))
                            {
                                throw new ArgumentException(ResourceStringTable.GetResourceString(22921) + name + ResourceStringTable.GetResourceString(22945));
                            }
                            // The column's values are copied into an array once, so the generated
                            // source keeps them after the provider is gone.
                            int count = values.Count;
                            object[] items = new object[count];
                            for (int i = 0; i < count; i++)
                            {
                                items[i] = values[i];
                            }
                            GeneratedDataSource source = new GeneratedDataSource(items);
                            index = _dataSources.Add(source);
                            _dataSourceIndices.Add(name, index);
                        }
                        string replacement = ResourceStringTable.GetResourceString(22875) + index.ToString();
                        // Match positions refer to the unmodified format, so shift carries the net
                        // length change of earlier replacements. Example: a match of length 8 at
                        // index 5 with a 3-character replacement keeps characters 0 to 5, writes
                        // the replacement, resumes at the match's last character (index 12) and
                        // adds 3 - 6 = -3 to shift.
                        result = result.Substring(0, match.Index + shift + 1) + replacement + result.Substring(match.Length + match.Index + shift - 1);
                        shift += replacement.Length - (match.Length - 2);
                    }
                }
                return result;
            }

            /// <summary>
            /// Checks a format without keeping anything. Each name that is neither standard nor
            /// starts with the resource-table prefix must resolve, against a fresh empty
            /// SeriesCollection, to a DataViewProvider whose first value can be read, and a null
            /// data source fails this test. The placeholders are then replaced by their ordinals
            /// and the text goes through string.Format with arguments 0 to n-1 to check its
            /// composite-format syntax. Any failure surfaces as an ArgumentException wrapping the
            /// caught exception.
            /// </summary>
            public static void ValidateLabelFormat(string format, object dataSource)
            {
                try
                {
                    MatchCollection matches = regex.Matches(format);
                    foreach (Match match in matches)
                    {
                        string name = match.Groups[1].Value;
                        if (StdLabelNames.Contains(name))
                        {
                            continue;
                        }
                        if (name.StartsWith(ResourceStringTable.GetResourceString(22895)))
                        {
                            continue;
                        }
                        IItemCollection2 values = null;
                        if (dataSource != null)
                        {
                            values = BindingUtil.ResolveSingleValue(name, dataSource, new SeriesCollection());
                        }
                        if (!(values is DataViewProvider))
                        {
                            throw new ArgumentException(ResourceStringTable.GetResourceString(22900) + name + ResourceStringTable.GetResourceString(22794));
                        }
                        _ = values[0];
                    }
                    int count = matches.Count;
                    object[] args = new object[count];
                    for (int i = 0; i < count; i++)
                    {
                        args[i] = i;
                    }
                    // Replaced from the last match back to the first, so earlier match positions
                    // stay valid without the shift counter FormatLabel needs; every match is
                    // renumbered, standard names included.
                    for (int i = matches.Count - 1; i >= 0; i--)
                    {
                        format = format.Substring(0, matches[i].Index + 1) + i.ToString(CultureInfo.InvariantCulture) + format.Substring(matches[i].Length + matches[i].Index - 1);
                    }
                    string.Format(format, args);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(GrapeCity.ActiveReports.Chart.Globalization.strings.boeb, ex);
                }
            }

            /// <summary>
            /// Sources come out in index order, so the index written into a format addresses the
            /// matching element.
            /// </summary>
            public IGridSource[] GetDataSources()
            {
                return (IGridSource[])_dataSources.ToArray(typeof(IGridSource));
            }

            /// <summary>
            /// Fixed list of column values from FormatLabel. Its values never change, and it
            /// reports no row or column as hidden.
            /// </summary>
            internal class GeneratedDataSource : IGridSource
            {
                private static int genCounter;
                private int _generation;
                private object[] _values;

                private GeneratedDataSource()
                {
                }

                public GeneratedDataSource(object[] values)
                {
                    _values = values;
                    // Each instance takes the next static counter value, so the first source
                    // created has generation 0 and later ones count upward.
                    _generation = genCounter++;
                }

                public int Generation
                {
                    get
                    {
                        return _generation;
                    }
                }

                [Browsable(false)]
                public int Count
                {
                    get
                    {
                        return _values.Length;
                    }
                }

                public double this[int index]
                {
                    get
                    {
                        return Series.ToDoubleValue(_values[index]);
                    }
                }

                public bool IsRowHidden(int index)
                {
                    return false;
                }

                public bool IsColumnHidden(int index)
                {
                    return false;
                }

                public bool HasDateTimeValues
                {
                    get
                    {
                        // Judged by the first value only.
                        return typeof(DateTime).IsAssignableFrom(_values[0].GetType());
                    }
                }
            }
        }

        /// <summary>
        /// Supplies per-point style overrides to the renderer. GetSlot builds a StyleSlot only for
        /// points that set their own style, marker, legend visibility or palette handler, returns
        /// null for the rest, and caches each built slot by index for the life of the provider;
        /// CreateSeriesState creates a fresh provider on every rebuild.
        /// </summary>
        private class SeriesItemProvider : ISlotProvider
        {
            /// <summary>
            /// Static counter passed to each point marker's CreateDrawElement and advanced after
            /// every new slot; it is shared by all providers.
            /// </summary>
            private static int _generation = 1;

            private Series _series;
            private ElementStyle _style;
            private SeriesMarker _marker;
            private Hashtable _slots;

            public SeriesItemProvider(Series series, ElementStyle style, SeriesMarker marker)
            {
                _series = series;
                _style = style;
                _marker = marker;
                _slots = new Hashtable();
            }

            /// <summary>
            /// Indices beyond BoundData give null and cached slots are returned at once. A point
            /// index beyond Points gets a fresh DataPoint sized to RequiredSeriesCount, minus one
            /// for XY types, which takes the series palette when the config applies palettes per
            /// point.
            /// </summary>
            public StyleSlot GetSlot(int index)
            {
                if (_series.BoundData.Length < index + 1)
                {
                    return null;
                }
                if (_slots.Contains(index))
                {
                    return _slots[index] as StyleSlot;
                }
                ChartTypeConfig config = ChartTypeRegistry.GetChartTypeConfig(_series.Type);
                bool hasStyle = false;
                bool hasMarker = false;
                DataPoint point = null;
                if (_series.Points.Count < index + 1)
                {
                    point = new DataPoint(config.RequiredSeriesCount - (config.IsXY ? 1 : 0));
                    if (config.ApplyColorPaletteOnDataPoint)
                    {
                        point.Properties.PaletteHandler = _series.Properties.PaletteHandler;
                        point.Properties.Colorer = _series.Properties.Colorer;
                    }
                }
                else
                {
                    point = _series.Points[index];
                }
                // Any populated config property makes the point styled: the Marker key counts
                // toward hasMarker and every other key toward hasStyle. A legend visibility value
                // or a palette handler also counts as style.
                foreach (KeyValuePair entry in config.PropertiesTypes)
                {
                    if (Series.Populate(point.Properties, entry.Key))
                    {
                        if (Series.GetPropertyKey(CustomPropertyType.Marker) == entry.Key)
                        {
                            hasMarker = true;
                        }
                        else
                        {
                            hasStyle = true;
                        }
                    }
                }
                if (point.DisplayInLegend.HasValue)
                {
                    hasStyle = true;
                }
                if (point.Properties.PaletteHandler != null)
                {
                    hasStyle = true;
                }
                // Points with nothing of their own have their dirty flag cleared and get no cached
                // slot, so they are checked again on the next call.
                if (!(hasStyle || hasMarker))
                {
                    ((IGraphItem)point).IsDirty = false;
                    return null;
                }
                StyleSlot slot = new StyleSlot();
                CustomProperties styleProperties = null;
                if (hasStyle || point.Properties.PaletteHandler != null)
                {
                    // The copy of the series style made by __nfab1b845b43430d5b3727e2c is filled
                    // from the point's properties with the point index used for the palette color,
                    // and the cloned properties are kept for the marker lookup below.
                    slot.Marker = Series.CreateRendererStyleObject(_series.Type, _style.__nfab1b845b43430d5b3727e2c(), point.Properties, index, out styleProperties);
                }
                else
                {
                    slot.Marker = _style.__nfab1b845b43430d5b3727e2c();
                }
                // A point's own DisplayInLegend wins; otherwise the series legend mode decides,
                // the same way CreateSeriesState does.
                if (point.DisplayInLegend.HasValue)
                {
                    slot.Marker.Visible = point.DisplayInLegend.Value;
                }
                else
                {
                    bool visible;
                    switch (_series.LegendItemsMode)
                    {
                        case LegendMode.Series:
                            visible = false;
                            break;
                        case LegendMode.Points:
                            visible = true;
                            break;
                        case LegendMode.Auto:
                        default:
                            visible = Series.ShouldLegendPointsByDefault(_series.Type);
                            break;
                    }
                    slot.Marker.Visible = visible;
                }
                slot.Marker.Label = point.LegendText;
                if (hasMarker)
                {
                    // Prefers the cloned, palette-adjusted properties when a style was built and
                    // falls back to the point's own properties.
                    Marker marker = (styleProperties == null ? point.Properties[Series.GetPropertyKey(CustomPropertyType.Marker)] : styleProperties[Series.GetPropertyKey(CustomPropertyType.Marker)]) as Marker;
                    slot.Style = (SeriesMarker)marker.CreateDrawElement(_generation);
                }
                else
                {
                    slot.Style = _marker;
                }
                // The slot is cached only once it is complete, and the marker counter advances
                // once per cached slot.
                _slots[index] = slot;
                _generation++;
                ((IGraphItem)point).IsDirty = false;
                return slot;
            }
        }

        protected override bool NeedMouseHandling()
        {
            return true;
        }

        /// <summary>
        /// Occurs when the mouse cursor moves over the chart bar.
        /// </summary>
        /// <param name="e">A <see cref="GraphMouseEventArgs">GraphMouseEventArgs</see> that contains the event data.</param>
        public override void OnMouseMove(GraphMouseEventArgs e)
        {
            ISharpGraph graph = e.Graph;
            // Moving updates the system tooltip only while the bit with value 2 of UIOptions is
            // clear; when it is set, OnMouseHover draws the tooltip instead. A negative PointIndex
            // falls back to the user-space X coordinate truncated to an int, so 3.7 gives point 3.
            int mouseTrackingType = (int)graph.UIOptions & 2;
            if (mouseTrackingType == 0)
            {
                LabelLayer layer = seriesRender.Owner;
                int idx = e.PointIndex;
                if (idx < 0)
                {
                    var pt = e.UserPoint;
                    idx = (int)pt.X;
                }
                //If index is out of range no sense in calling formatter
                if (layer != null && idx > -1 && systemTooltipItem != idx)
                {
                    // The point's tooltip is preferred over the series one and the internal format
                    // from PrepareLabelFormats over the raw format. systemTooltipItem remembers
                    // the point until the mouse leaves or reaches another point.
                    LabelInfo info = FindTooltipInfo(idx);
                    if (info != null)
                    {
                        string text1 = layer.FormatLabel(seriesRender, idx, (info.InternalFormat != null ? info.InternalFormat : info.Format));
                        graph.SetTooltipText(text1);
                        systemTooltipItem = idx;
                    }
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// A point-level tooltip overrides the series tooltip; indices beyond Points and points
        /// without one get the series value, which may be null. Reading Points may first rebuild
        /// the collection from bound data.
        /// </summary>
        private LabelInfo FindTooltipInfo(int idx)
        {
            LabelInfo defaultInfo = (LabelInfo)Properties[GetPropertyKey(CustomPropertyType.Tooltip)];
            if (idx < Points.Count)
            {
                LabelInfo res = (LabelInfo)Points[idx].Properties[GetPropertyKey(CustomPropertyType.Tooltip)];
                if (res != null)
                    return res;
            }
            return defaultInfo;
        }

        /// <summary>
        /// Occurs when the mouse cursor hover over the chart bar.
        /// </summary>
        /// <param name="e">A <see cref="GraphMouseEventArgs">GraphMouseEventArgs</see> that contains the event data.</param>
        public override void OnMouseHover(GraphMouseEventArgs e)
        {
            // The drawn-tooltip path, taken while the bit with value 2 of UIOptions is set. It
            // stores the point index, the source position, this series' descriptor and a tooltip
            // element on the owning layer, then invalidates the graph so the layer draws it.
            // Indices beyond the data are not filtered here; FindTooltipInfo gives the series
            // tooltip for them.
            ISharpGraph graph = e.Graph;
            int mouseTrackingType = (int)graph.UIOptions & 2;
            if (mouseTrackingType != 0)
            {
                int dataIndex = e.PointIndex;
                if (dataIndex < 0)
                {
                    var point = e.UserPoint;
                    dataIndex = (int)point.X;
                }
                if (dataIndex >= 0)
                {
                    LabelInfo tooltipInfo = FindTooltipInfo(dataIndex);
                    if (tooltipInfo != null)
                    {
                        seriesRender.Owner.SeriesIndex = dataIndex;
                        seriesRender.Owner.aiul = (PointF)e.SourcePoint;
                        seriesRender.Owner.SeriesData = seriesRender;
                        seriesRender.Owner.aiun = (IItemRenderer)tooltipInfo.CreateDrawElement(lastStateIndex);
                        graph.Invalidate();
                    }
                }
            }
            base.OnMouseHover(e);
        }

        /// <summary>
        /// Occurs when the mouse cursor leaves the chart bar.
        /// </summary>
        /// <param name="e">A <see cref="GraphMouseEventArgs">GraphMouseEventArgs</see> that contains the event data.</param>
        public override void OnMouseLeave(GraphMouseEventArgs e)
        {
            // Clears both tooltip paths: the drawn one by detaching SeriesData from the layer and
            // repainting, and the system one by clearing the text and resetting systemTooltipItem
            // to -1 so the next move sets it again.
            if (seriesRender != null && seriesRender.Owner != null &&
                seriesRender.Owner.SeriesData != null)
            {
                ISharpGraph graph = e.Graph;
                seriesRender.Owner.SeriesData = null;
                graph.Invalidate();
            }
            if (systemTooltipItem >= 0)
            {
                e.Graph.SetTooltipText(null);
                systemTooltipItem = -1;
            }
            base.OnMouseLeave(e);
        }

        [Browsable(false)]
        [GraphXmlNonSerializable]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ChartTypeConfig ChartConfig
        {
            // Looked up in the registry on every access, so it always follows the current Type.
            get { return ChartTypeRegistry.GetChartTypeConfig(_type); }
        }

        /// <summary>
        /// Palette resolution is repeated once the series has a parent, because a series whose
        /// palette is None takes it from the root holder, which cannot be reached before
        /// attachment.
        /// </summary>
        internal override void AttachParent(IGraphItem parent)
        {
            base.AttachParent(parent);
            ApplyColorPalette(_colorPalette, _properties, ChartConfig, false);
        }

        /// <summary>
        /// Gives the clone its own properties, points and annotations collections. SetPoints with
        /// true stamps the cloned points as changed; with the cache stamp then reset to 0 and the
        /// cache nulled, the clone's next BoundData read rebuilds its data, from the data source
        /// when its bind stamp is above 0 and from the points otherwise.
        /// </summary>
        public override object Clone()
        {
            Series clone = (Series)base.Clone();
            clone.Properties = (CustomProperties)_properties.Clone();
            clone.SetPoints((DataPointsCollection)_points.Clone(), true);
            clone._annotations = (AnnotationsCollection)_annotations.Clone();
            ((IGraphItem)clone._annotations).AttachParent(clone);
            clone._cachedDataGeneration = 0;
            clone.cachedData = null;
            return clone;
        }
    }
}
