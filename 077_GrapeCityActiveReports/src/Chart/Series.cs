/*
 * Models one chart series. Its data comes either from explicit points or from bindings to members
 * of the owning control's data source, and it keeps a cached array of point values built from one
 * of those two sources. Generation stamps drawn from one per-series sequence decide which source
 * refills the cache when CachedData is read. Points is rebuilt from the cache when the bindings
 * are newer than the points. GetCoreSeries and createCoreLayer turn the cache and the custom style
 * properties into core rendering objects: a style from createSeriesStyle, lazily read data
 * providers, and per-point styles through PointStyleProviderProxy. Nested converters supply
 * design-time choices for chart type, axes and value members, and LabelsBindingProcessor rewrites
 * data-column references in label formats into numbered placeholders.
 */
namespace GrapeCity.ActiveReports.Chart
{
	using System;
	using System.Xml;
	using System.Reflection;
	using System.ComponentModel;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;

	using Internal;
	using Core;
	using Graphics;
	using Annotations;
	using Globalization;
	using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

    using System.Globalization;
    using System.Drawing;
    using System.ComponentModel.Design.Serialization;

    /// <summary>
	/// Represents single series of points in chart control.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(SeriesConverter))]
	[DesignerSerializer(
		"GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public sealed class Series : MouseEnabledComponent, StandardProperties
	{
		/// <summary>
		/// Public instance properties that lack GraphXmlNonSerializable, computed once in the
		/// static constructor and returned by GetPropertiesForXmlSerialization.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties;
		/// <summary>
		/// Event notifies of changes adjacent values (X, Y)
		/// </summary>
		internal event XYValueChangedEventHandler ValueChangedEvent;

		#region initialize

		/// <summary>
		/// The filter drops Xml, ChartConfig and the style accessors such as Backdrop, Line and
		/// Marker, because they carry GraphXmlNonSerializable, so XML only carries those style
		/// values inside Properties.
		/// </summary>
		static Series(){
			AllProperties = typeof(Series).GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(delegate(PropertyInfo p)
					{ return Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null; })
				.ToArray();

		}


        #endregion
		/// <summary>
		/// Set through Type, so validation, property reconfiguration and the reset of sample data
		/// happen together.
		/// </summary>
		private ChartType _type;

		private AxisBase _axisX;
		private AxisBase _axisY;
		private ChartArea _chartArea;
		private Legend _legend;
		/// <summary>
		/// NaN means automatic ordering; the ZOrder setter clamps any other value into 0..1.
		/// </summary>
		private float _zOrder = float.NaN;
		private bool _visible = true;
        private CustomProperties _properties = new CustomProperties();
		/// <summary>
		/// Assigned only in initPointsCollection, so its Change event always feeds points_changed.
		/// </summary>
		private DataPointsCollection _points;
		private bool _displayInLegend = true;
		private string _legendText = String.Empty;
		/// <summary>
		/// A non-blank ValueMembersY alone makes the series bound (IsBound); ValueMemberX by itself
		/// does not.
		/// </summary>
		private string _valueMemberX;
		private string _valueMembersY;
		private GrapeCity.ActiveReports.Chart.Annotations.AnnotationsCollection _annotations;
		private ColorPalette _colorPalette;
		private LegendMode _legendItemsMode;
		/// <summary>
		/// Set to true by the ChartArea and Legend setters; this class never clears them.
		/// </summary>
		internal bool chartAreaSetExplicitly;
		internal bool legendSetExplicitly;
		/// <summary>
		/// this.cachedData can be actualized relatively to _points via transferPoints2Cache or relatively to
		/// data bindings via transferBinding2Cache()
		/// When this field contains value more than this._cachedDataGeneration => transferPoints2Cache/transferBinding2Cache()
		/// when Points is referenced, Points is actualized
		/// when Calculate Data is referenced:
		/// if chart is bound then transferBinding2Cache();
		/// otherwise transferPoints2Cache();
		/// </summary>
		private int _bindDataGeneration;
		/// <summary>
		/// Stamp of the last change to _points, or of the binding data they were rebuilt from.
		/// </summary>
		private int _pointsGeneration;
		/// <summary>
		/// Stamp of whichever source last filled cachedData, compared with the two stamps above on
		/// every CachedData read.
		/// </summary>
		private int _cachedDataGeneration;
		/// <summary>
		/// Starts empty, so a new series with neither points nor bindings yields zero rows rather
		/// than null.
		/// </summary>
		private PointData[] cachedData = new PointData[0];
		/// <summary>
		/// Built lazily for design mode and set back to null when Type changes, so financial and
		/// ordinary shapes are regenerated.
		/// </summary>
		private PointData[] dummyData;
		private const int DummyDataCount = 10;
		private const int DummySeriesCount = 4;
		private const double DummyValueMin = 10d;
		private const double DummyValueMax = 100d;
		private const double FinancialDummyValueMin = 50d;
		private const double FinancialDummyValueMax = 70d;

        #region dummyrelative
		/// <summary>
		/// One generator with a fixed seed is shared by all Series instances, so sample values
		/// follow the same sequence in each process run. Financial sample data uses its own local
		/// generator instead.
		/// </summary>
		private static Random random = new Random(32784748);
		/// <summary>
		/// Each read of Next returns one more than the previous read, so the stamps from one
		/// sequence strictly increase and comparing two stamps tells which source changed last.
		/// </summary>
		[Serializable]
		private class DataGenerationSequence
		{
			private int curGeneration;
			public int Next
			{
				get{return ++curGeneration;}
			}
		}

		/// <summary>
		/// Both _pointsGeneration and _bindDataGeneration draw from this one sequence, which is
		/// what makes comparing them meaningful.
		/// </summary>
		private DataGenerationSequence _dataGenerationSequence = new DataGenerationSequence();

		#endregion


		/// <summary>
		/// Exposes the cached X values of the parent series as doubles. Every member reads
		/// parent.CachedData, so any access can refresh the cache first.
		/// </summary>
		private class XSeriesDataProvider: IDataProvider
		{
			Series parent;

			private XSeriesDataProvider() {}

			public XSeriesDataProvider(Series parent)
			{
				this.parent = parent;
			}

			/// <summary>
			/// Count is read before the stamp so that a pending refresh runs first; otherwise the
			/// returned stamp could belong to the older cache.
			/// </summary>
			public int DataGeneration
			{
				get
				{
					var _ = Count; // actualize CachedData if it's necessary
					return parent._cachedDataGeneration;
				}
			}

			public int Count
			{
				get{return parent.CachedData.Length;}
			}

			/// <summary>
			/// Converts with TryToGetDouble, so a null X or non-numeric text both give 0. The index
			/// is not range-checked here.
			/// </summary>
			public double this[int index] {
				get{return TryToGetDouble(parent.CachedData[index].XValue);}
			}

			/// <summary>
			/// Returns true for an index outside the cache, for an X value whose conversion throws,
			/// and for a point flagged IsEmpty.
			/// </summary>
			public bool IsEmpty(int index)
			{
				if(0 <= index && index < parent.CachedData.Length)
				{
					bool res = true;
					try
					{
						TryToGetDouble(parent.CachedData[index].XValue);
					}catch(Exception)
					{
						res = false;
					}
					return !res || parent.CachedData[index].IsEmpty;
				}
				return true;
			}

			/// <summary>
			/// Also true for empty or out-of-range points, even when such a point has an X value.
			/// </summary>
			public bool IsNull(int index)
			{
				return IsEmpty(index) || parent.CachedData[index].XValue == null;
			}

			/// <summary>
			/// Decided from the first point only; an empty cache or a null first X gives false.
			/// </summary>
			public bool IsDateTime
			{
				get{return parent.CachedData != null && parent.CachedData.Length > 0 && parent.CachedData[0].XValue != null && typeof(DateTime).IsAssignableFrom(parent.CachedData[0].XValue.GetType());}
			}
		}

		/// <summary>
		/// Same role for the Y column selected by yIndex. GetCoreSeriesDataProviders makes one
		/// instance per Y position.
		/// </summary>
		private class YSeriesDataProvider: IDataProvider
		{
			Series parent;
			int yIndex;

			private YSeriesDataProvider() {}

			public YSeriesDataProvider(Series parent, int yIndex)
			{
				this.parent = parent;
				this.yIndex = yIndex;
			}
			
			public int DataGeneration
			{
				get
				{
					var _ = Count; // actualize CachedData if it's necessary
					return parent._cachedDataGeneration;
				}
			}

			public int Count
			{
				get{return parent.CachedData.Length;}
			}

			public double this[int index] {
				// The length check for short YValues arrays lives in IsNull, not in this indexer.
				get{return TryToGetDouble(parent.CachedData[index].YValues[yIndex]);}
			}

			public bool IsEmpty(int index)
			{
				// Emptiness is tracked per point, not per Y column.
				if(0 <= index && index < parent.CachedData.Length)
					return parent.CachedData[index].IsEmpty;
				return true;
			}

			/// <summary>
			/// True for an empty or out-of-range point and for a point with too few Y values, e.g.
			/// yIndex 2 on a point holding two Y values.
			/// </summary>
			public bool IsNull(int index)
			{
				if(!IsEmpty(index) && parent.CachedData[index].YValues.Length > yIndex)
					return parent.CachedData[index].YValues[yIndex] == null;
				return true;
			}

			public bool IsDateTime
			{
				// Decided from the first point's value at yIndex.
				get{return typeof(DateTime).IsAssignableFrom(parent.CachedData[0].YValues[yIndex].GetType());}
			}
		}

		/// <summary>
		/// Point names are the raw XValue objects, not converted, and null outside the cache range.
		/// </summary>
		private class DataPointNameProvider: IPointNameProvider
		{
			Series parent;

			private DataPointNameProvider() {}

			public DataPointNameProvider(Series parent)
			{
				this.parent = parent;
			}

			public object GetPointName(int pointNo)
			{
				if(0 <= pointNo && pointNo < parent.CachedData.Length)
				{
					return parent.CachedData[pointNo].XValue;
				}
				return null;
			}
		}

		/// <summary>
		/// The getter serializes this series alone, leaving out Legend, ChartArea, AxisX, AxisY and
		/// Name. The setter loads such a string through FromXml with no context.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[GraphXmlNonSerializable]
		public string Xml
		{
			get
			{
				XmlDocument document = new XmlDocument();
				XmlNode node = ToXml(GetType().Namespace + "." + GetType().Name,
					new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, document, true, false),
					new string[]{"Legend", "ChartArea", "AxisX", "AxisY", "Name"});
				document.AppendChild(node);
				return document.InnerXml;
			}
			set
			{
				FromXml(value, null);
			}
		}

		/// <summary>
		/// Handler for the points' Change event. It takes a new stamp so the next CachedData read
		/// copies the points, then lets the owning collection react through
		/// IncreaseBindDataGenerationOnChildren.
		/// </summary>
		private void points_changed(object sender, EventArgs e)
		{
			_pointsGeneration = _dataGenerationSequence.Next;
			NotifyParentToIncreaseBindDataGeneration();
		}

		private bool IsBound
		{
			get{return !IsValueMemberEmpty(_valueMembersY);}
		}

		/// <summary>
		/// Null, empty and whitespace-only text all count as empty.
		/// </summary>
		private bool IsValueMemberEmpty(string value)
		{
			return value == null || value.Trim().Length == 0;
		}

		/// <summary>
		/// Only a bound series gets a new stamp, unless forceIncrease is set. Callers force it when
		/// a binding is added or removed, so the cache is recalculated in both cases.
		/// </summary>
		internal void IncreaseBindDataGeneration(bool forceIncrease)
		{
			if(IsBound || forceIncrease)
				_bindDataGeneration = _dataGenerationSequence.Next;
		}



		/// <summary>
		/// With forcePointsChanged false the points stamp is left alone. Points relies on this when
		/// it rebuilds from the cache, so the cache is not then rebuilt again from those same
		/// points.
		/// </summary>
		internal void initPointsCollection(DataPointsCollection newPoints, bool forcePointsChanged)
		{
			this._points = newPoints;
			((IGraphItem)this._points).AttachParent(this);
			_points.Change += new EventHandler(points_changed);
			if(forcePointsChanged)
				points_changed(this, null);
		}

		private void NotifyParentToIncreaseBindDataGeneration()
		{
			// The parent is cast to SeriesCollection, so the series must sit in one or have no
			// parent; with no parent nothing happens.
			SeriesCollection collection = (SeriesCollection)((IGraphItem)this).Parent;
			if(collection != null)
				collection.IncreaseBindDataGenerationOnChildren(this);
		}

		internal PointData[] CachedData
		{
			get
			{
				// Bindings take precedence over points. With bind 5, points 7 and cache 4, the
				// first read rebinds and stamps the cache 5; the next read sees points 7 > 5 and
				// copies the points, stamping 7.
				if(_bindDataGeneration > _cachedDataGeneration)
					transferBinding2Cache();
				else if(_pointsGeneration > _cachedDataGeneration)
				{
					transferPoints2Cache();
				}

				// The root of the item tree is found on every read. In design mode an empty cache
				// is replaced by sample data so the designer still shows a chart.
				IGraphItem parent = this;
				while(parent.Parent != null)
					parent = parent.Parent;

				SharpGraphPropertyHolder cont = parent as SharpGraphPropertyHolder;
				if(cont != null
					&& cont.IsDesignMode
					&& (cachedData == null || cachedData.Length == 0))
					return DummyData;
				else
					return cachedData;
			}
		}

		/// <summary>
		/// These types get their sample data from CreateFinancialDummyData.
		/// </summary>
		private bool IsFinancialChart(ChartType type)
		{
			return type == ChartType.Candle
				|| type == ChartType.HiLo
				|| type == ChartType.HiLoOpenClose
				|| type == ChartType.Kagi
				|| type == ChartType.Kagi3D
				|| type == ChartType.PointAndFigure
				|| type == ChartType.Renko
				|| type == ChartType.Renko3D
				|| type == ChartType.ThreeLineBreak
				|| type == ChartType.ThreeLineBreak3D;
		}

		private PointData[] DummyData
		{
			get
			{
				// Financial types get 15 points from CreateFinancialDummyData. Other types get 10
				// points with 4 Y values each in 10..99, plus an X value when the type is not
				// categorical.
				if(dummyData == null && IsFinancialChart(_type))
				{
					dummyData = CreateFinancialDummyData(ChartConfig);
				}

				if(dummyData == null)
				{
					dummyData = new PointData[DummyDataCount];
					for(int i = 0; i < DummyDataCount; i++)
					{
						Object[] ys = new Object[DummySeriesCount];
						for(int j = 0; j < DummySeriesCount; j++)
							ys[j] = GetNextDummyValue();

						Object x = null;
						if(!ChartConfig.IsCategorical)
							x = GetNextDummyValue();

						dummyData[i] = new PointData(x, ys);
					}
				}
				return dummyData;
			}
		}

		/// <summary>
		/// Uses a freshly seeded local generator, so every call returns the same 15 points, with X
		/// equal to the index 0..14.
		/// </summary>
		private PointData[] CreateFinancialDummyData(ChartTypeConfig config)
		{
			Random random = new Random(1735);

			int count = 15;
			PointData[] data = new PointData[count]; 
			for (int i = 0; i < count; i++)
			{
				// high, low, open, close
				double[] values = new double[4];
				for (int j = 0; j < values.Length; j++)
					values[j] = FinancialDummyValueMin + (int)((FinancialDummyValueMax - FinancialDummyValueMin) * random.NextDouble());

				// After sorting ascending, the coin flip (51..99 out of 0..99) swaps the two
				// middle values, so either of them can come first.
				Array.Sort(values);

				if(random.Next(100) > 50)
				{
					double tmp = values[1];
					values[1] = values[2];
					values[2] = tmp;
				}

				// The order is smallest, largest, then the two middle values. Sorted 52, 55, 61,
				// 67 without the swap gives 52, 67, 55, 61, and the first
				// config.RequiredSeriesCount of these are used.
				int[] indexes = new int[] {0, 3, 1, 2};
				Object[] dummyData = new Object[config.RequiredSeriesCount];
				for (int j = 0; j < dummyData.Length; j++)
				{
					dummyData[j] = values[indexes[j]];
				}


				data[i] = new PointData(i, dummyData);
			}
			return data;
		}



		/// <summary>
		/// Draws from the shared static generator: 10 plus a whole number below 90, so the result
		/// lies in 10..99.
		/// </summary>
		private static double GetNextDummyValue()
		{
			return DummyValueMin + (int)((DummyValueMax - DummyValueMin) * random.NextDouble());
		}

		/// <summary>
		/// Recalculates from the bindings against the root control's data source, or against null
		/// when no property holder is at the root.
		/// </summary>
		private void transferBinding2Cache()
		{
			IGraphItem parent = this;
			while(parent != null && parent.Parent != null)
				parent = parent.Parent;
			SharpGraphPropertyHolder holder = parent as SharpGraphPropertyHolder;
			Object dataSrc = (holder != null) ? holder.control.DataSource : null;
			cachedData = BindingUtil.CalculateSeriesData(this, dataSrc);
			// A null result becomes an empty array, so readers never see null after a rebind.
			if(cachedData == null)
				cachedData = new PointData[0];
			_cachedDataGeneration = _bindDataGeneration;
		}

		/// <summary>
		/// Copies each DataPoint into a PointData. Y values flagged as dates are stored as OLE
		/// Automation numbers and turned back into DateTime here. IsEmpty is carried over, and the
		/// cache takes the points stamp.
		/// </summary>
		private void transferPoints2Cache()
		{

			int countOfRows = _points.Count;
			cachedData = new PointData[countOfRows];

			for(int i = 0; i < countOfRows; i++)
			{
				DataPoint point = _points[i];
				Object[] yValues = new Object[point.YValues.innerData.Length];
				for(int j = 0; j < point.YValues.innerData.Length; j++)
					if(point.YValues.IsDateTime(j))
						yValues[j] = DateTime.FromOADate(point.YValues.innerData[j]);
					else
						yValues[j] = point.YValues.innerData[j];
				PointData pointData = new PointData(point.XValue, yValues);
				pointData.IsEmpty = point.IsEmpty;
				cachedData[i] = pointData;
			}
			_cachedDataGeneration = _pointsGeneration;
		}

		/// <summary>
		/// The clone gets its own copies of the properties, points and annotations, each attached
		/// to the clone.
		/// </summary>
		public override Object Clone()
		{
			Series result = (Series)base.Clone();
			result.Properties = (CustomProperties)_properties.Clone();
			// Passing true stamps a positive points generation. Together with the cache stamp
			// reset to 0 and the null cache, this makes the clone's first CachedData read rebuild
			// the cache rather than return null.
			result.initPointsCollection((DataPointsCollection)_points.Clone(), true);
			result._annotations = (AnnotationsCollection)_annotations.Clone();
			((IGraphItem)result._annotations).AttachParent(result);
			result._cachedDataGeneration = 0;
			result.cachedData = null;
			return result;
		}

		#region properties' initializers
		/// <summary>
		/// Converts cached rows back into DataPoints. Each Y goes through TryToGetDouble and gets a
		/// flag when the object is a DateTime.
		/// </summary>
		internal static DataPointsCollection getPointsCollectionFromArray(PointData[] pointsArray)
		{
			DataPointsCollection resPoints = new DataPointsCollection();
			for(int i = 0; i < pointsArray.Length; i++)
			{
				PointData pd = pointsArray[i];
				int yCount = pd.YValues.Length;
				double[] ys = new double[yCount];
				Boolean[] yDT = new Boolean[yCount];

				bool isEmpty = false;

				for(int j = 0; j < yCount; j++)
				{
					Object yVal = pd.YValues[j];
					// The first null Y stops the conversion and marks the point empty, leaving
					// later slots at 0. So Y values 3, null, 5 give 3, 0, 0 and an empty point.
					if(yVal == null)
					{
						isEmpty = true;
						break;
					}

					ys[j] = TryToGetDouble(yVal);
					yDT[j] = typeof(DateTime).IsAssignableFrom(pd.YValues[j].GetType());
				}

				DataPoint newPoint = new DataPoint(pd.XValue, new DoubleArray(ys, yDT), isEmpty);
				resPoints.Add(newPoint);
			}
			return resPoints;
		}

		/// <summary>
		/// Strings are tried first as invariant-culture numbers, then as invariant-culture dates
		/// turned into OLE Automation numbers. After that, the ToString text of any value is tried
		/// with current-culture number and date parsing. "1e3" gives 1000, the integer 5 gives 5
		/// through its text, and null or "abc" give 0.
		/// </summary>
		internal static double TryToGetDouble(Object arg)
		{
			if(arg == null)
				return 0;
			string str = arg.ToString();
			double res;
			if(arg is string && double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
				return res;
			else
			{
				DateTime dt;
				if(arg is string && DateTime.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt))
					return dt.ToOADate();
			}
			if(double.TryParse(str, out res))
				return res;
			else
			{
				DateTime dt;
				if(DateTime.TryParse(str, out dt))
					return dt.ToOADate();
			}
			return 0;
		}

		#endregion



		// backing fields
		[NonSerialized]
		private ChartSeries2 _coreSeries;
        /// <summary>
        /// Returned by DataProviders and scanned by DependsOnSeries.
        /// </summary>
        private ArrayList _dataProviders = new ArrayList();
		
		// mouse handling. Should include backing fields:
		protected override bool NeedMouseHandling()
		{
			// Always true, so GetCoreSeries registers this series as the core series' mouse
			// handler.
			return true;
		}

		//found information about tooltip at specified point
		private int systemTooltipItem = -1;

		/// <summary>
		/// See <see cref="MouseEnabledComponent.OnMouseMove"/>
		/// </summary>
		public override void OnMouseMove(GraphMouseEventArgs e)
		{
			ISharpGraph gr = e.Graph;
			// System tooltips are handled here only when custom tooltips are off; OnMouseHover
			// covers the other case.
			if((gr.UIOptions & UIOptions.UseCustomTooltips) == 0)
			{
				SeriesView ccvl = _coreSeries.Layer;

				int cindex = e.PointIndex;

				// Without a hit point, the truncated X of the user-space position is used, so X
				// 3.7 selects point 3.
				if(cindex < 0)
					cindex = (int)e.UserPoint.X;

				if(ccvl != null 
					&& cindex >= 0
					&& systemTooltipItem != cindex
					)
				{
					LabelInfo tti = getLabelInfo(cindex);
					if (tti != null)
					{
						// InternalFormat holds the format with data bindings rewritten by
						// fillInDataForLabelsBinding; the plain Format is used when none was
						// produced.
						string tt = ccvl.GetLabelText(_coreSeries, cindex,
							tti.InternalFormat != null ? tti.InternalFormat : tti.Format);
						gr.SetTooltipText(tt);
						systemTooltipItem = cindex;
					}
				}
			}
			base.OnMouseMove(e);
		}

		private LabelInfo getLabelInfo(int itemNo)
		{
			// Starts from the series tooltip and lets a tooltip set on the point override it.
			// Reading Points may first rebuild the points from bound data.
			LabelInfo res = (LabelInfo)Properties[pn(CustomPropertyType.Tooltip)];
			if(Points.Count > itemNo)
			{
				LabelInfo tooltip = (LabelInfo)Points[itemNo].Properties[pn(CustomPropertyType.Tooltip)];
				if(tooltip != null)
					res = tooltip;
			}
			return res;
		}

		/// <summary>
		/// See <see cref="MouseEnabledComponent.OnMouseHover"/>
		/// </summary>
		public override void OnMouseHover(GraphMouseEventArgs e)
		{
			ISharpGraph gr = e.Graph;
			// With custom tooltips on, the hovered index, position, this series view and a core
			// label built from the tooltip are stored on the layer. Invalidating the graph makes
			// the next paint draw them.
			if((gr.UIOptions & UIOptions.UseCustomTooltips) != 0)
			{
				int cindex = e.PointIndex;

				if(cindex < 0)
					cindex = (int)e.UserPoint.X;

				if(cindex >= 0)
				{
					LabelInfo tti = getLabelInfo(cindex);
					if (tti != null)
					{
						_coreSeries.Layer.labelPointNo = cindex;
						_coreSeries.Layer.labelPosition = e.SourcePoint;
						_coreSeries.Layer.labelSeriesView = _coreSeries;
						_coreSeries.Layer.labelRenderer = (DataLabel2)tti.ToCoreObject(_currentGeneration);
						gr.Invalidate();
					}
				}
			}

			base.OnMouseHover(e);
		}

		/// <summary>
		/// See <see cref="MouseEnabledComponent.OnMouseLeave"/>
		/// </summary>
		public override void OnMouseLeave(GraphMouseEventArgs e)
		{
			// Each kind of tooltip is cleared only when present, so leaving with none shown causes
			// no repaint.
			if(_coreSeries != null && _coreSeries.Layer != null
				&& _coreSeries.Layer.labelSeriesView != null)
			{
				ISharpGraph gr = e.Graph;
				_coreSeries.Layer.labelSeriesView = null;
				gr.Invalidate();
			}
			if(systemTooltipItem >= 0)
			{
				e.Graph.SetTooltipText(null);
				systemTooltipItem = -1;
			}
			base.OnMouseLeave(e);
		}
		// mouse handling _______
		// custom properties handling. Should include backing fields:
		[NonSerialized]
		private int _currentGeneration = -1;

		[Browsable(false)]
		[GraphXmlNonSerializable]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ChartTypeConfig ChartConfig
		{
			// Looked up from the current type on every read, so it always matches Type.
			get{ return ChartTypeConfigs.GetConfig(_type); }
		}

		//__ custom properties handling
		#region Constructors

		public Series():base()
		{
			// The points are attached without a new stamp. Setting Type through its property runs
			// validation and configures custom properties for Bar2D.
			this.initPointsCollection(new DataPointsCollection(), false);
			((IGraphItem)_properties).AttachParent(this);

			_annotations = new AnnotationsCollection();
			((IGraphItem)_annotations).AttachParent(this);
			Type = ChartType.Bar2D;
		}

		public Series(string xml):this(xml, null) {}

		public Series(string xml, GraphXmlSerializationContext context):this()
		{
			this.FromXml(xml, context);
		}

		internal override void AttachParent(IGraphItem parent)
		{
			base.AttachParent(parent);
			// When the series has no palette of its own, the palette comes from the root, so the
			// settings are applied again once a parent exists.
			ApplyPaletteSettings(this._colorPalette, this._properties, this.ChartConfig, false);
		}

		#endregion
		#region Properties
		[DefaultValue("")]
		[TypeConverter(typeof(ValueMemberXConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Description_Series_ValueMemberX")]
		[RefreshProperties(RefreshProperties.All)]
		public string ValueMemberX
		{
			get {return _valueMemberX;}
			set
			{
				// On an ArgumentException the old value is restored and checked again. If the old
				// value also fails, the new value is kept and the change completes; otherwise the
				// exception is rethrown with the old value in place.
				if(_valueMemberX != value)
				{
					string oldValue = _valueMemberX;
					try
					{
						this._valueMemberX = value;
						CheckPropertiesValidity();
						NotifyOnAnyPropertyChange(value);
						// Forced when either the old or the new value is non-blank. Going from ""
						// to "Price" therefore recalculates the cache even though ValueMemberX
						// alone does not make the series bound.
						IncreaseBindDataGeneration(!IsValueMemberEmpty(oldValue) || !IsValueMemberEmpty(_valueMemberX));
						NotifyParentToIncreaseBindDataGeneration();
						RaiseOnValueChangedEvent("ValueMemberX", oldValue, _valueMemberX);
					}
					catch(ArgumentException e)
					{
						this._valueMemberX = oldValue;
						try { CheckPropertiesValidity(); }
						catch(ArgumentException) {
							this._valueMemberX = value;
							NotifyOnAnyPropertyChange(value);
							IncreaseBindDataGeneration(!IsValueMemberEmpty(oldValue) || !IsValueMemberEmpty(_valueMemberX));
							NotifyParentToIncreaseBindDataGeneration();
							RaiseOnValueChangedEvent("ValueMemberX", oldValue, _valueMemberX);
							return;
						}

						throw e; // if we can't change back, it's a mess
					}
				}
			}
		}
        [DefaultValue("")]
        [TypeConverter(typeof(ValueMemberYConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Description_Series_ValueMembersY")]
		[RefreshProperties(RefreshProperties.All)]
        public string ValueMembersY
        {
            get {return _valueMembersY;}
            set
            {
                // Same restore-or-keep handling as ValueMemberX. Because IsBound depends on this
                // value, clearing it unbinds the series, and the forced stamp still triggers one
                // more recalculation.
                if(_valueMembersY != value)
                {
					string oldValue = _valueMembersY;
					try
					{
						this._valueMembersY = value;
						CheckPropertiesValidity();
						NotifyOnAnyPropertyChange(value);
						IncreaseBindDataGeneration(!IsValueMemberEmpty(oldValue) || !IsValueMemberEmpty(_valueMembersY));
						NotifyParentToIncreaseBindDataGeneration();
						RaiseOnValueChangedEvent("ValueMembersY", oldValue, _valueMembersY);
					}
					catch(ArgumentException e)
					{
						this._valueMembersY = oldValue;
						try { CheckPropertiesValidity(); }
						catch(ArgumentException) {
							this._valueMembersY = value;
							NotifyOnAnyPropertyChange(value);
							IncreaseBindDataGeneration(!IsValueMemberEmpty(oldValue) || !IsValueMemberEmpty(_valueMembersY));
							NotifyParentToIncreaseBindDataGeneration();
							RaiseOnValueChangedEvent("ValueMembersY", oldValue, _valueMembersY);
							return;
						}

						throw e; // if we can't change back, it's a mess
					}
                }
            }
        }

        /// <summary>
		/// Sets the ChartType value used to draw the series
		/// </summary>
		[LocalizedDescription("Description_Series_Type")]
        [TypeConverter(typeof(FilteredTypeConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[RefreshProperties(RefreshProperties.All)]
		public ChartType Type
        {
            get {return _type;}
            set {
				// The owner is notified before validation. On an invalid type the old type is
				// restored before rethrowing. Only a successful change reconfigures the custom
				// properties and drops the sample data.
				if(_type != value)
				{
					ChartType backupType = _type;
					_type = value;
					NotifyOnAnyPropertyChange(value);
					try
					{
						CheckPropertiesValidity();
					}
					catch(ArgumentException e)
					{ // ensure correctness of object -- bring it back to valid state
						_type = backupType;
						throw e;
					}
					ReconfigureCustomProperties();
					dummyData = null;
				}
            }
        }

		/// <summary>
		/// Sets the x-axis
		/// </summary>
		[DefaultValue((String)null)]
		[LocalizedDescription("Description_Series_AxisX")]
		[TypeConverter(typeof(FilteredXAxisConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public AxisBase AxisX
		{
			get
			{ return _axisX;}
			set
			{
				// The old axis is detached only after the notification succeeds. If the
				// notification throws ArgumentException, the previous axis is restored and nothing
				// is detached.
				if(_axisX == value)
					return;
			
				AxisBase oldValue = _axisX;
				_axisX = value;

				try
				{
					NotifyOnAnyPropertyChange(value);
				}
				catch(ArgumentException ae)
				{
					_axisX = oldValue;
					throw ae;
				}

				if(oldValue != null)
					oldValue.DetachParent(this);		
			}
		}

		/// <summary>
		/// Sets the y-axis
		/// </summary>
		[DefaultValue((String)null)]
		[LocalizedDescription("Description_Series_AxisY")]
		[TypeConverter(typeof(FilteredYAxisConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public AxisBase AxisY
		{
			get
			{
				return _axisY;				
			}
			set
			{
				// Same order as AxisX: notify, restore on ArgumentException, then detach the old
				// axis.
				if(_axisY == value)
					return;
			
				AxisBase oldValue = _axisY;
				_axisY = value;

				try
				{
					NotifyOnAnyPropertyChange(value);
				}
				catch(ArgumentException ae)
				{
					_axisY = oldValue;
					throw ae;
				}

				if(oldValue != null)
					oldValue.DetachParent(this);		
			}
		}

		/// <summary>
		/// Specifies the z-order of specific series
		/// </summary>
		[DefaultValue(float.NaN)]
		[LocalizedDescription("Description_Series_ZOrder")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.FloatConverterWithAuto))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float ZOrder
		{
			get{return _zOrder;}
			set
			{
				if(_zOrder != value)
				{
					// Non-NaN values are clamped, so 1.5 becomes 1 and -0.2 becomes 0; NaN is kept
					// as automatic.
					if(!Single.IsNaN(value))
						value = Math.Min(Math.Max(0, value), 1);
					_zOrder = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Specifies whether series will be displayed or hidden
		/// </summary>
		[DefaultValue(true)]
		[LocalizedDescription("Description_Series_Visible")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Visible
		{
			get{return _visible;}
			set
			{
				// Marks the series dirty even when the value is unchanged.
				_visible = value;
				((IGraphItem)this).IsDirty = true;
			}
		}

		/// <summary>
		/// Specifies the ChartArea into which series will be positioned
		/// </summary>
		[LocalizedDescription("Description_Series_ChartArea")]
		[RefreshProperties(RefreshProperties.All)]
		public ChartArea ChartArea
		{
			get{return _chartArea;}
			set
			{
				// Marks the area as explicit, not inferred.
				this._chartArea = value;
				this.chartAreaSetExplicitly = true;
                
				// An area with more than four axes keeps the current axes when they belong to it
				// and otherwise assigns Axes[0] to X and Axes[2] to Y. A null area, or one with
				// four axes or fewer, clears both. Assigning through the properties detaches the
				// old axes.
				if(_chartArea != null && _chartArea.Axes.Count > 4) 
				{
					if(AxisX == null || !axisBelongsToArea(AxisX, _chartArea))
						AxisX = _chartArea.Axes[0];
					if(AxisY == null || !axisBelongsToArea(AxisY, _chartArea))
						AxisY = _chartArea.Axes[2];
				}
				else
				{
					AxisX = null;
					AxisY = null;
				}

				this.NotifyOnAnyPropertyChange(value);				
			}//set
		}

		/// <summary>
		/// Specifies the Legend into which series will be positioned
		/// </summary>
		[LocalizedDescription("Description_Series_Legend")]
		[RefreshProperties(RefreshProperties.All)]
		public Legend Legend
		{
			get{return _legend;}//get
			set
			{
				// There is no change check, so every assignment notifies and marks the legend as
				// explicit.
				this._legend = value;
				this.legendSetExplicitly = true;
                this.NotifyOnAnyPropertyChange(value);
			}//set
		}//Legend

		/// <summary>
		/// Sets the CustomProperties value, which contains style and other information about series
		/// </summary>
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
			set
			{
				// The new collection is reconfigured for the current type and palette before the
				// owner is notified.
				if(_properties != value)
				{
					_properties = value;
					ReconfigureCustomProperties();
					NotifyOnAnyPropertyChange(((Object)value));
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Description_Series_Points")]
		[RefreshProperties(RefreshProperties.All)]
		public DataPointsCollection Points
		{
			get
			{
				// When the bindings are newer than the points, the points are rebuilt from the
				// cache, or left empty when the cache is design-mode sample data. The rebuild
				// takes no new stamp; setting the points stamp equal to the binding stamp makes
				// this run once per binding change.
				if(_bindDataGeneration > _pointsGeneration)
				{
					if(this.CachedData == DummyData)
						this.initPointsCollection(getPointsCollectionFromArray(new PointData[0]), false);
					else
						this.initPointsCollection(getPointsCollectionFromArray(CachedData), false);
					_pointsGeneration = _bindDataGeneration;
				}
				return _points;
			}
		}

		public bool ShouldSerializePoints()
		{
			// Points are written only when neither value member is set, because bound points are
			// recalculated from the cache.
			return (_valueMembersY == null || _valueMembersY.Trim().Length == 0)
				&& (_valueMemberX == null || _valueMemberX.Trim().Length == 0);
		}

		[LocalizedDescription("Description_Series_Annotations")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnnotationsCollection Annotations
		{
			get { return _annotations; }
		}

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
			set
			{
				// Reconfigures the series and its points but sends no change notification.
				if(this._colorPalette != value)
				{
					this._colorPalette = value;
					ReconfigureCustomProperties();
				}
			}
		}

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
				if(this._legendItemsMode != value)
				{
					this._legendItemsMode = value;
					this.NotifyOnAnyPropertyChange(value);
				}
			}
		}

		[LocalizedDescription("Description_Series_DisplayInLegend")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DisplayInLegend
		{
			get { return _displayInLegend;}
			set
			{
				if(this._displayInLegend != value)
				{
					this._displayInLegend = value;
					this.NotifyOnAnyPropertyChange(value);
				}
			}
		}

		[LocalizedDescription("Description_Series_LegendText")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Localizable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LegendText
		{
			get { return _legendText;}
			set
			{
				if(this._legendText != value)
				{
					this._legendText = value;
					// Non-empty text turns DisplayInLegend on through its property, which sends
					// its own notification before this one.
					if (!string.IsNullOrEmpty(_legendText))
					{
						DisplayInLegend = true;
					}
					this.NotifyOnAnyPropertyChange(value);
				}
			}
		}
		
  		// these property shadow certain items from CustomProperties
		[GraphXmlNonSerializable]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Backdrop Backdrop 
		{
			// These accessors read and write entries of Properties keyed by pn. Since they are
			// excluded from XML, the values persist only inside Properties.
			get {return (Backdrop)Properties[pn(CustomPropertyType.Backdrop)];}
			set {Properties[pn(CustomPropertyType.Backdrop)] = value;}
		}
		[GraphXmlNonSerializable]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Line BorderLine 
		{
			get {return (Line)Properties[pn(CustomPropertyType.BorderLine)];}
			set {Properties[pn(CustomPropertyType.BorderLine)] = value;}
		}
		[GraphXmlNonSerializable]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Line Line 
		{
			get {return (Line)Properties[pn(CustomPropertyType.Line)];}
			set {Properties[pn(CustomPropertyType.Line)] = value;}
		}
		[GraphXmlNonSerializable]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Marker Marker 
		{
			get {return (Marker)Properties[pn(CustomPropertyType.Marker)];}
			set {Properties[pn(CustomPropertyType.Marker)] = value;}
		}
		[GraphXmlNonSerializable]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LabelInfo Tooltip
		{
			get { return (LabelInfo) Properties[pn(CustomPropertyType.Tooltip)]; }
			set { Properties[pn(CustomPropertyType.Tooltip)] = value; }
		}

		[LocalizedDescription("Description_Series_Name")]
		[DefaultValue((String)null)]
		public override string Name
		{
			get { return base.Name; }
			set
			{
				string oldName = base.Name;
				try
				{
					// A blank name is rejected, and every SeriesCollection among the parents
					// checks its members again. On any ArgumentException the old name is restored
					// before rethrowing.
					base.Name = value;
					if(base.Name == null || base.Name.Trim().Length == 0)
						throw new ArgumentException(string.Format(strings.ExceptionArgumentNotNullString, "Name"), "Name");
					if(Parent != null)
					{
						foreach(IGraphItem item in Parents)
						{
							SeriesCollection collection = item as SeriesCollection;
							if(collection != null)
								collection.CheckValidity();
						}
					}
				}
				catch(ArgumentException)
				{
					base.Name = oldName;
					throw;
				}
				NotifyOnAnyPropertyChange(value);
			}
		}

		internal ArrayList DataProviders
		{
			get { return _dataProviders; }
		}

		internal ArrayList DependsOnSeries
		{
			get
			{
				// Collects series referenced by this series' providers, either directly or inside
				// formula providers. A series referenced twice appears twice.
				ArrayList result = new ArrayList();
				foreach(IDataCollection provider in DataProviders)
				{
					SeriesDataProvider seriesProvider = provider as SeriesDataProvider;
					if(seriesProvider != null)
					{
						result.Add(seriesProvider.ReferencedSeries);
						continue;
					}

					FormulaDataProvider formulaProvider = provider as FormulaDataProvider;
					if(formulaProvider != null)
					{
						foreach(IDataCollection inner in formulaProvider.InternalDataProviders)
						{
							SeriesDataProvider innerSeriesProvider = inner as SeriesDataProvider;
							if(innerSeriesProvider != null)
								result.Add(innerSeriesProvider.ReferencedSeries);
						}
					}
				}
				return result;
			}
		}
		#endregion
		#region Service methods

		internal void ClearValueMembers()
		{
			// X is cleared without notification. The Y setter notifies and restamps only when Y
			// actually changes.
			_valueMemberX = null;
			ValueMembersY = null;
		}

		private void RaiseOnValueChangedEvent(string propName, string oldValue, string newValue)
		{
			if(this.ValueChangedEvent != null)
				this.ValueChangedEvent.Invoke(this, new XYVAlueChangedEventArgs(propName, oldValue, newValue));
		}

		protected override void CheckPropertiesValidityImpl(ISharpGraph control)
		{
			// Categorical types need a categorical X axis and other types reject one. With no axis
			// set, only the bindings are checked.
			if(AxisX != null)
			{
				if(ChartConfig.IsCategorical)
				{
					if(AxisX.AxisType != AxisType.Categorical)
						throw new ArgumentException(
							string.Format(strings.ExceptionRequiresAxisCategory, Type, AxisX.AxisType));
				}
				else
				{
					if(AxisX.AxisType == AxisType.Categorical)
						throw new ArgumentException(
							string.Format(strings.ExceptionRequiresAxisNumerical, Type, AxisX.AxisType));
				}
			}

			checkDataBinding(control, 0);
		}

		/// <summary>
		/// checks availability of bound columns in specified DataSource and verifies by which axis should be it bound
		/// </summary>
		internal void checkDataBinding(ISharpGraph control, int currentDepth)
		{
			// Builds providers from both value members and checks formula recursion when the
			// collection holds series. At depth 0 it reads the first element of each non-empty
			// provider, so evaluation errors surface now.
			Object dataSrc = control.DataSource;

			// check if formulas are valid
			ArrayList ys;//for check
			ArrayList providers = new ArrayList();
			SeriesCollection parent = (SeriesCollection)Parent;
			try
			{
				BindingUtil.ParseDataProviders(ValueMemberX, dataSrc, parent, ValueMembersY, dataSrc, out ys,providers);
				FormulaEngine dp = BindingUtil.InitFormulaDataProviders(providers);

				foreach(IDataCollection provider in providers)
				{
					if(parent.Count > 0)
						BindingUtil.CheckFormulaProviderRecursion(control, provider, parent.Count, currentDepth);
					if(currentDepth == 0 && provider.Count > 0)
						_ = provider[0];
				}

				if(dp != null)
					dp.Unprepare();
			}
			catch (Exception e)
			{
				// In design mode all errors are ignored. Otherwise ArgumentExceptions pass
				// through, and any other error is wrapped in one.
				if (!control.IsDesignMode)
				{
					if (e is ArgumentException) throw e;
					throw new ArgumentException(strings.ExceptionInvalidValueMember, e);
				}
			}
		}

		internal void ReconfigureCustomProperties()
		{
			// The series properties receive every property of the type's configuration; the points
			// receive only the point-overridable ones.
			ApplyCustomPropertiesConfiguration(this._type, this._colorPalette, this._properties, false);
			DataPointsCollection pts = null;
			//try to use this.Points, in some cases it can produce exception
			try{ pts = this.Points; }
			catch {}
			if(pts != null)
			{
				foreach(DataPoint point in pts)
				{
					ApplyCustomPropertiesConfiguration(this._type, this._colorPalette, point.Properties, true);
				}
			}
		}

		//validation methods
		private bool axisBelongsToArea(AxisBase axis, ChartArea chartArea)
		{
			// False for any null input.
			if (chartArea == null || axis == null || chartArea.Axes == null) return false;
			return chartArea.Axes.Contains(axis);
		}

		/// <summary>
		/// Types for which the Auto legend mode lists points rather than the series.
		/// </summary>
		private static bool IsOneFigureChart(ChartType type)
		{
			return type == ChartType.Doughnut
				|| type == ChartType.Doughnut3D
				|| type == ChartType.Funnel
				|| type == ChartType.Funnel3D
				|| type == ChartType.Pyramid
				|| type == ChartType.Pyramid3D;
		}
		#endregion
		#region stuff used to define custom properties

		internal static string pn(CustomPropertyType pt)
		{
			return ChartTypeConfigs.pn(pt);
		}

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			// Both directions use the same list and drop Points when the context excludes data;
			// any other direction throws.
			PropertyInfo[] result = AllProperties;
			switch(context.Direction)
			{
				case GraphXmlSerializationContext.DirectionType.ToXml:
				{
					if(!context.IncludeData)
						result = ConstructorResolver.excludeProperties(AllProperties, new string[]{"Points"});
					return result;
				}
				case GraphXmlSerializationContext.DirectionType.FromXml:
				{
					if(!context.IncludeData)
						result = ConstructorResolver.excludeProperties(AllProperties, new string[]{"Points"});
					return result;
				}
			}
			throw new ArgumentOutOfRangeException("context.Direction");
		}
		
		internal static void ApplyCustomPropertiesConfiguration(ChartType type, ColorPalette palette,
			CustomProperties customProperties, bool isDataPoint)
		{
			// Removes null entries, adds the configuration's property types with their validators
			// (for points, only the point-overridable ones), then applies the palette settings.
			customProperties.ClearNullProperties();
			ChartTypeConfig confObj = ChartTypeConfigs.GetConfig(type);
			foreach(KeyValuePair prop in confObj.PropertiesTypes)
			{
				if((!isDataPoint) || prop.IsPointOverridable)
					customProperties.AddProperty(prop.Key, (Type)prop.Value, prop.Validator);
			}
			ApplyPaletteSettings(palette, customProperties, confObj, isDataPoint);
		}

		private static void ApplyPaletteSettings(ColorPalette colorPalette, CustomProperties customProperties,
			ChartTypeConfig chartTypeConfig, bool isDataPoint)
		{
			// A series with palette None uses the root holder's palette. When the series is not
			// yet under a holder, nothing changes, which is why AttachParent applies this again.
			if(colorPalette == ColorPalette.None && !isDataPoint)
			{
				IGraphItem parent = customProperties;
				while(parent.Parent != null)
					parent = parent.Parent;
				SharpGraphPropertyHolder propertyHolder = parent as SharpGraphPropertyHolder;
				if(propertyHolder != null)
					colorPalette = propertyHolder.ColorPalette;
				else
					return;
			}

			// A point with None, or any object whose resolved palette is None, loses both its
			// colorer and its handler.
			if(colorPalette == ColorPalette.None)
			{
				customProperties.PaletteColorer = null;
				customProperties.ColorPaletteHandler = null;
			}
			else
			{
				customProperties.PaletteColorer = PaletteManager.GetColorer(colorPalette);
				customProperties.ColorPaletteHandler = chartTypeConfig.ColorPaletteHandler;
			}
		}

		#endregion
		#region Series rendering

		internal override ElementBase ToCoreObject(int generation)
		{
			// Series reach the core through createCoreLayer and GetCoreSeries instead; this
			// override only throws.
			throw new InvalidOperationException("call is not valid for this object type");
		}

		internal SeriesView createCoreLayer(ISharpGraph control, int generation, Line seriesLine)
		{
			ChartTypeConfig ctc = ChartTypeConfigs.GetConfig(_type);
			if(ctc == null)
				throw new NotImplementedException("chart type:" + _type.ToString());

			// The exclusive-or is true exactly when one side is categorical and the other is not.
			// AxisX and AxisY are dereferenced here and below, so both must be set.
			if((AxisX.AxisType == AxisType.Categorical) ^ ctc.IsCategorical)
				throw new InvalidOperationException("Wrong type of axis. Axis X should be " + 
					(ctc.IsCategorical ? AxisType.Categorical.ToString() : AxisType.Numerical.ToString()));

			float zorder = ZOrder;
			SeriesView result = new SeriesView((ChartAxis)this.AxisX.GetCoreObject(generation), 
				(ChartAxis)this.AxisY.GetCoreObject(generation),
				zorder,
				new ChartUtilities.PropertyFormatProvider(this.Root as SharpGraphPropertyHolder),
				seriesLine);

			if(ctc.CoreRendererType != null)
			{
				// The renderer is created by reflection and must have a constructor that takes a
				// SeriesView.
				ConstructorInfo constructor = ctc.CoreRendererType.GetConstructor(new Type[]{typeof(SeriesView)});
				result.Renderer = (SeriesRenderer)constructor.Invoke(new object[]{result});
			}
			else
			{
				result.Renderer = null;
				throw new NotImplementedException("chart type:" + _type.ToString());
			}

			// The gap setting applies only to renderers that implement IBarGapSettings.
			if(result.Renderer is IBarGapSettings && isPropertyDefined(this.Properties, CustomPropertyType.Gap))
				(result.Renderer as IBarGapSettings).BarGapRatio = Convert.ToSingle(this.Properties[pn(CustomPropertyType.Gap)]);
			return result;
		}

		internal ChartSeries2 GetCoreSeries(int generation, int colorIndex, SeriesView layer)
		{
			// Rebuilt when the series is dirty or when a non-zero generation differs from the last
			// build. Generation 0 reuses the previous core series unless the series is dirty.
			if(((IGraphItem)this).IsDirty || (generation != 0 && generation != _currentGeneration))
			{
				ChartTypeConfig ctc = ChartTypeConfigs.GetConfig(_type);
				if(ctc == null)
					throw new InvalidOperationException("ChartType " + _type + " is not supported.");

				_coreSeries = new ChartSeries2();
				// Label formats are rewritten into InternalFormat before the style and tooltips
				// use them.
				this.fillInDataForLabelsBinding(_coreSeries);

				CustomProperties props;
				// colorIndex selects the palette color, and props receives the coloured copy of
				// Properties, from which the marker below is read.
				_coreSeries.Style = Series.createSeriesStyle(this.Type, this.Properties, colorIndex, out props);
				
				_coreSeries.Name = this.Name;
				_coreSeries.LegendText = LegendText;
				_coreSeries.DisplayInLegend = _displayInLegend;

				switch(this.LegendItemsMode)
				{
					case LegendMode.Series:
						_coreSeries.LegendPerPoints = false;
						break;
					case LegendMode.Points:
						_coreSeries.LegendPerPoints = true;
						break;
					default:		// auto mode:
						// Auto mode lists points only for the types in IsOneFigureChart.
						bool oneFigure = IsOneFigureChart(this.Type);
						_coreSeries.LegendPerPoints = oneFigure;
						break;
				}
				
				if(isPropertyDefined(props, CustomPropertyType.Marker))
				{
					Marker marker = props[Series.pn(CustomPropertyType.Marker)] as Marker;
					_coreSeries.Marker = (SeriesMarker)marker.ToCoreObject(generation);
				}
               
                // Per-point overrides are resolved lazily by the proxy against this style and
                // marker.
                _coreSeries.Point.PerPointStyleOverrides = new PointStyleProviderProxy(this,
						_coreSeries.Style, _coreSeries.Marker);
				_coreSeries.PointNameProvider = GetCoreDataPointNameProvider();
				var coreSeriesDataProviders = GetCoreSeriesDataProviders();

				// preprocess data, assign somestuff, create special series where needed
				int dataIndex = ctc.IsXY ? 0 : 1;
				int idx = 0;
				for(; dataIndex < coreSeriesDataProviders.Length && idx < ctc.RequiredSeriesCount; ++dataIndex, ++idx)
					_coreSeries.SeriesSet.Add(new AggregatableSeriesData(coreSeriesDataProviders[dataIndex]));

				// Counts from the number already added up to RequiredSeriesCount, adding one empty
				// series per missing slot.
				for(var missingSeriesCount = idx; missingSeriesCount++ < ctc.RequiredSeriesCount;)
					_coreSeries.SeriesSet.Add(new AggregatableSeriesData(EmptySeriesData.Instance));

				AdjustSeriesSet(_coreSeries, ctc);
				((IGraphItem)this).IsDirty = false;
				_currentGeneration = generation;
				if(NeedMouseHandling())
					_coreSeries.ControlMouseHandler = this;
			}

			return _coreSeries;
		}

		private void AdjustSeriesSet(ChartSeries2 seriesView, ChartTypeConfig ctc)
		{
		    // Only the types in this switch are transformed; every other type keeps its series set
		    // unchanged.
		    switch(_type)
			{
				case ChartType.ThreeLineBreak:
				case ChartType.ThreeLineBreak3D:
				case ChartType.Kagi:
				case ChartType.Kagi3D:
				case ChartType.Renko:
				case ChartType.Renko3D:
				case ChartType.PointAndFigure:
					break;
				default:
					return;
			}

			// The first collected series supplies the values that the preprocessor transforms.
			var valuesCoreSeries = seriesView.SeriesSet[0];
			IDataProvider _secondCoreSeries = null;
			TransformedSeries preprocessor;
			switch(_type)
			{
				case ChartType.ThreeLineBreak:
				case ChartType.ThreeLineBreak3D:
					// When the style is not a LineBreakStyle, the break count defaults to 3.
					preprocessor = new LineBreakSeries(
						(seriesView.Style as LineBreakStyle)?.NewLineBreak ?? 3,
						seriesView.PointNameProvider,
						valuesCoreSeries);
					break;

				case ChartType.Kagi:
				case ChartType.Kagi3D:
					preprocessor = new ReversalSeries(
						seriesView.Style as StockStyle,
						seriesView.PointNameProvider,
						valuesCoreSeries);
					break;

				case ChartType.Renko:
				case ChartType.Renko3D:
					preprocessor = new RenkoSeries(
						seriesView.Style as RenkoStyle,
						seriesView.PointNameProvider,
						valuesCoreSeries);
					break;

				case ChartType.PointAndFigure:
					// PointAndFigure also reads the second collected series and exposes a high
					// series, which goes first in the new set.
					preprocessor = new PointFigureSeries(
						seriesView.Style as PointFigureStyle,
						seriesView.PointNameProvider,
						seriesView.SeriesSet[1],
						valuesCoreSeries);
					_secondCoreSeries = ((PointFigureSeries)preprocessor).HighSeriesData;
					break;

				default:
					preprocessor = null;
					break;
			}

			// The new set holds the optional high series, then the transformed values, then the
			// index map back to the source points.
			seriesView.SeriesSet.Clear();

			// Point names come from the transformation's labels unless the name provider is
			// already a TransformedSeries.
			if(!(seriesView.PointNameProvider is TransformedSeries))
				seriesView.PointNameProvider = preprocessor.LabelData;
			if(_secondCoreSeries != null)
				seriesView.SeriesSet.Add(new AggregatableSeriesData(_secondCoreSeries));
			seriesView.SeriesSet.Add(new AggregatableSeriesData(preprocessor.SeriesData));
			seriesView.SeriesSet.Add(new AggregatableSeriesData(preprocessor.SourceDataIndexProvider));
		}

		private void fillInDataForLabelsBinding(ChartSeries2 coreSeriesView)
		{
			//get labels values
			LabelsBindingProcessor binding = new LabelsBindingProcessor();
			// The parent must be a SeriesCollection under a SharpGraphPropertyHolder, because both
			// casts are dereferenced.
			SeriesCollection series = ((IGraphItem)this).Parent as SeriesCollection;
			Object dataSource = (((IGraphItem)series).Parent as SharpGraphPropertyHolder).control.DataSource;

			Marker marker = Properties[pn(CustomPropertyType.Marker)] as Marker;
			// The marker label and the tooltip share one processor, so an expression used in both
			// maps to one DataBind provider. Empty formats clear InternalFormat.
			if (marker != null && marker.Label != null)
			{
				if (marker.Label.Format != null && marker.Label.Format.Length > 0)
					marker.Label.InternalFormat = binding.processLabelFormat(marker.Label.Format, dataSource, series);
				else marker.Label.InternalFormat = null;
			}

			LabelInfo tooltip = Properties[pn(CustomPropertyType.Tooltip)] as LabelInfo;
			if (tooltip != null)
			{
				if (tooltip.Format != null && tooltip.Format.Length > 0)
					tooltip.InternalFormat = binding.processLabelFormat(tooltip.Format, dataSource, series);
				else tooltip.InternalFormat = null;
			}

			coreSeriesView.LabelsDataProviders = binding.GetResult();
		}

		private static bool isPropertyDefined(CustomProperties styleProps, CustomPropertyType property)
		{
			return isPropertyDefined(styleProps, pn(property));
		}

		private static bool isPropertyDefined(CustomProperties styleProps, string propertyName)
		{
			// Missing keys, null values and the string "(null)" all count as undefined.
			if(!styleProps.Contains(propertyName))
				return false;

			object value = styleProps[propertyName];
			if(value is string)
				return (string)value != "(null)";
			return value != null;
		}

		private static StyleBase createSeriesStyle(ChartType type, CustomProperties styleProps, int colorIndex,
			out CustomProperties palettedProps)
		{
			ChartTypeConfig ctc = ChartTypeConfigs.GetConfig(type);
			StyleBase style;
			// A style type without a configured class falls back to LineStyle2; configured ones
			// need a parameterless constructor.
			if(ctc.CoreStyleType == null)
				style = new LineStyle2();
			else
				style = (StyleBase)ctc.CoreStyleType.GetConstructor(new Type[0]).Invoke(new object[0]);
			return createSeriesStyle(type, style, styleProps, colorIndex, out palettedProps);
		}

		private static StyleBase createSeriesStyle(ChartType type, StyleBase styleBase, CustomProperties originalProps,
			int colorIndex, out CustomProperties styleProps)
		{
			// The palette colour is applied to this clone, not to originalProps, and the caller
			// reads the coloured values through styleProps.
			styleProps = (CustomProperties)originalProps.Clone();

			if(styleProps.ColorPaletteHandler != null)
			{
				// Transparent is used when a handler exists but no colorer does.
				Color paletteColor = styleProps.PaletteColorer != null
					? styleProps.PaletteColorer.GetNextColor(colorIndex)
					: Color.Transparent;
				styleProps.ColorPaletteHandler.ApplyColor(styleProps, paletteColor);
			}

			LineStyle2 lineStyle = styleBase as LineStyle2;
			// The type checks below are independent, so a style matching several types receives
			// each matching group. The plain LineStyle2 group is skipped for ExtendedLineStyle.
			if(lineStyle != null && !(styleBase is ExtendedLineStyle))
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.Backdrop))
					lineStyle.Backdrop = new BackdropElement(styleProps[pn(CustomPropertyType.Backdrop)] as Backdrop);
				if(isPropertyDefined(styleProps, CustomPropertyType.LineJoin))
					lineStyle.LineJoin = (GrapeCity.ActiveReports.Drawing.LineJoin)styleProps[pn(CustomPropertyType.LineJoin)];
				// Line is preferred; BorderLine is used only when Line is undefined.
				if(isPropertyDefined(styleProps, CustomPropertyType.Line))
					lineStyle.Line = styleProps[pn(CustomPropertyType.Line)] as Line;
				else if(isPropertyDefined(styleProps, CustomPropertyType.BorderLine))
					lineStyle.Line = styleProps[pn(CustomPropertyType.BorderLine)] as Line;
			}

			ExtendedLineStyle extendedLineStyle = styleBase as ExtendedLineStyle;
			if(extendedLineStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.Backdrop))
					extendedLineStyle.Backdrop = new BackdropElement(styleProps[pn(CustomPropertyType.Backdrop)] as Backdrop);
				if(isPropertyDefined(styleProps, CustomPropertyType.LineBackdrop))
					extendedLineStyle.LineBackdrop = new BackdropElement(styleProps[pn(CustomPropertyType.LineBackdrop)] as Backdrop);
				if(isPropertyDefined(styleProps, CustomPropertyType.BorderLine))
					extendedLineStyle.Line = styleProps[pn(CustomPropertyType.BorderLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.Thickness))
					extendedLineStyle.Thickness = (float)styleProps[pn(CustomPropertyType.Thickness)];
				if(isPropertyDefined(styleProps, CustomPropertyType.Width))
					extendedLineStyle.Width = (float)styleProps[pn(CustomPropertyType.Width)];
			}

			ThreeDBarStyle barStyle = styleBase as ThreeDBarStyle;
			if(barStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.PointBarDepth))
					barStyle.DepthPct = (float)styleProps[pn(CustomPropertyType.PointBarDepth)];
				if(isPropertyDefined(styleProps, CustomPropertyType.BarType))
					barStyle.BarType = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle)(int)styleProps[pn(CustomPropertyType.BarType)];
				if(isPropertyDefined(styleProps, CustomPropertyType.BarTopPercent))
					barStyle.BarTopPer = (int)(float)styleProps[pn(CustomPropertyType.BarTopPercent)];
				if(isPropertyDefined(styleProps, CustomPropertyType.VertexNumber))
					barStyle.VertexNumber = (int)styleProps[pn(CustomPropertyType.VertexNumber)];
				if(isPropertyDefined(styleProps, CustomPropertyType.RotationAngle))
					barStyle.RotationAngle = (float)styleProps[pn(CustomPropertyType.RotationAngle)];
			}

			CandleStyle candleStyle = styleBase as CandleStyle;
			if(candleStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyDownswingBackdrop))
					candleStyle.BodyDownswingBk = new BackdropElement(styleProps[pn(CustomPropertyType.BodyDownswingBackdrop)] as Backdrop);
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyUpswingBackdrop))
					candleStyle.BodyUpswingBk = new BackdropElement(styleProps[pn(CustomPropertyType.BodyUpswingBackdrop)] as Backdrop);
				if(isPropertyDefined(styleProps, CustomPropertyType.WickLine))
					candleStyle.WickLine = styleProps[pn(CustomPropertyType.WickLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.BorderLine))
					candleStyle.BodyBorder = styleProps[pn(CustomPropertyType.BorderLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyWidth))
					candleStyle.BodyWidth = (float)styleProps[pn(CustomPropertyType.BodyWidth)];
			}

			OhlcStyle ohlcStyle = styleBase as OhlcStyle;
			if(ohlcStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.CloseLine))
					ohlcStyle.CloseLine = styleProps[pn(CustomPropertyType.CloseLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.OpenLine))
					ohlcStyle.OpenLine = styleProps[pn(CustomPropertyType.OpenLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.HiLoLine))
					ohlcStyle.HiloLine = styleProps[pn(CustomPropertyType.HiLoLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.TickLen))
					ohlcStyle.TickLen = (float)styleProps[pn(CustomPropertyType.TickLen)];
			}

			StockStyle stockStyle = styleBase as StockStyle;
			if(stockStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.UpswingLine))
					stockStyle.UpswingLine = styleProps[pn(CustomPropertyType.UpswingLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.DownswingLine))
					stockStyle.DownswingLine = styleProps[pn(CustomPropertyType.DownswingLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.ReversalAmount))
				{
					string reversal = styleProps[pn(CustomPropertyType.ReversalAmount)].ToString().Trim();
					// "5%" gives Percentage 5 and "2.5" gives Fixed 2.5. Convert.ToSingle parses
					// with the current culture.
					if(reversal.EndsWith("%"))
					{
						stockStyle.ReversalType = StockStyle.ReversalAmountType.Percentage;
						stockStyle.ReversalAmount = Convert.ToSingle(reversal.TrimEnd('%'));
					}
					else
					{
						stockStyle.ReversalType = StockStyle.ReversalAmountType.Fixed;
						stockStyle.ReversalAmount = Convert.ToSingle(reversal);
					}
				}
			}

			StockBoxStyle stockBoxStyle = styleBase as StockBoxStyle;
			if(stockBoxStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.Width))
					stockBoxStyle.Width = (float)styleProps[pn(CustomPropertyType.Width)];
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyUpswingBackdrop))
					stockBoxStyle.BoxUpswingBackdrop = styleProps[pn(CustomPropertyType.BodyUpswingBackdrop)] as Backdrop;
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyDownswingBackdrop))
					stockBoxStyle.BoxDownswingBackdrop = styleProps[pn(CustomPropertyType.BodyDownswingBackdrop)] as Backdrop;
			}

			RenkoStyle renkoStyle = styleBase as RenkoStyle;
			if(renkoStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.BoxSize))
					renkoStyle.BoxSize = Convert.ToSingle(styleProps[pn(CustomPropertyType.BoxSize)]);
				if(isPropertyDefined(styleProps, CustomPropertyType.Line))
					renkoStyle.Line = styleProps[pn(CustomPropertyType.Line)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyUpswingBackdrop))
					renkoStyle.BoxUpswingBackdrop = styleProps[pn(CustomPropertyType.BodyUpswingBackdrop)] as Backdrop;
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyDownswingBackdrop))
					renkoStyle.BoxDownswingBackdrop = styleProps[pn(CustomPropertyType.BodyDownswingBackdrop)] as Backdrop;
			}

			PointFigureStyle pointFigureStyle = styleBase as PointFigureStyle;
			if(pointFigureStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.BoxSize))
					pointFigureStyle.BoxSize = Convert.ToSingle(styleProps[pn(CustomPropertyType.BoxSize)]);
				if(isPropertyDefined(styleProps, CustomPropertyType.ReversalAmount))
					pointFigureStyle.ReversalAmount = Convert.ToInt32(styleProps[pn(CustomPropertyType.ReversalAmount)]);
				if(isPropertyDefined(styleProps, CustomPropertyType.UpswingLine))
					pointFigureStyle.UptrendLine = styleProps[pn(CustomPropertyType.UpswingLine)] as Line;
				if(isPropertyDefined(styleProps, CustomPropertyType.DownswingLine))
					pointFigureStyle.DowntrendLine = styleProps[pn(CustomPropertyType.DownswingLine)] as Line;
			}

			LineBreakStyle lineBreakStyle = styleBase as LineBreakStyle;
			if(lineBreakStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.NewLineBreak))
					lineBreakStyle.NewLineBreak = Convert.ToInt32(styleProps[pn(CustomPropertyType.NewLineBreak)]);
				if(isPropertyDefined(styleProps, CustomPropertyType.Line))
					lineBreakStyle.Line = styleProps[pn(CustomPropertyType.Line)] as Line;
				// Undefined box backdrops fall back to fixed colours.
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyUpswingBackdrop))
					lineBreakStyle.BoxUpswingBackdrop = styleProps[pn(CustomPropertyType.BodyUpswingBackdrop)] as Backdrop;
				else
					lineBreakStyle.BoxUpswingBackdrop = new Backdrop(Color.RoyalBlue);
				if(isPropertyDefined(styleProps, CustomPropertyType.BodyDownswingBackdrop))
					lineBreakStyle.BoxDownswingBackdrop = styleProps[pn(CustomPropertyType.BodyDownswingBackdrop)] as Backdrop;
				else
					lineBreakStyle.BoxDownswingBackdrop = new Backdrop(Color.LightCoral);
			}

			PieStyle pieStyle = styleBase as PieStyle;
			if(pieStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.ExplodeFactor))
					pieStyle.ExplodeFactor = (float)styleProps[pn(CustomPropertyType.ExplodeFactor)];
				if(isPropertyDefined(styleProps, CustomPropertyType.Clockwise))
					pieStyle.Clockwise = Convert.ToBoolean(styleProps[pn(CustomPropertyType.Clockwise)]);
				if(isPropertyDefined(styleProps, CustomPropertyType.OutsideLabels))
					pieStyle.OutsideLabels = (bool)styleProps[pn(CustomPropertyType.OutsideLabels)];
				if(isPropertyDefined(styleProps, CustomPropertyType.HoleSize))
					pieStyle.HoleSize = (float)styleProps[pn(CustomPropertyType.HoleSize)];
				// Stored in degrees and converted to radians, so 90 becomes about 1.5708.
				if(isPropertyDefined(styleProps, CustomPropertyType.StartAngle))
					pieStyle.StartAngle = (float)(Math.PI * (float)styleProps[pn(CustomPropertyType.StartAngle)] / 180d);
				if(isPropertyDefined(styleProps, CustomPropertyType.Radius))
					pieStyle.Radius = (float)styleProps[pn(CustomPropertyType.Radius)];
			}

			BubbleStyle bubbleStyle = styleBase as BubbleStyle;
			if(bubbleStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.Shape))
					bubbleStyle.BubbleShape = (SeriesMarker.MarkerType)(MarkerStyle)styleProps[pn(CustomPropertyType.Shape)];
				if(isPropertyDefined(styleProps, CustomPropertyType.MaxSizeFactor))
					bubbleStyle.MaxBubbleSizeFactor = (float)styleProps[pn(CustomPropertyType.MaxSizeFactor)];
				if(isPropertyDefined(styleProps, CustomPropertyType.MinValue))
					bubbleStyle.MinValue = (double)styleProps[pn(CustomPropertyType.MinValue)];
				if(isPropertyDefined(styleProps, CustomPropertyType.MaxValue))
					bubbleStyle.MaxValue = (double)styleProps[pn(CustomPropertyType.MaxValue)];
			}

			FunnelSeriesStyle funnelStyle = styleBase as FunnelSeriesStyle;
			if(funnelStyle != null)
			{
				if(isPropertyDefined(styleProps, CustomPropertyType.OutsideLabels))
					funnelStyle.OutsideLabels = (bool)styleProps[pn(CustomPropertyType.OutsideLabels)];
				if(isPropertyDefined(styleProps, CustomPropertyType.MinPointHeight))
					funnelStyle.MinPointHeight = (float)styleProps[pn(CustomPropertyType.MinPointHeight)];
				if(isPropertyDefined(styleProps, CustomPropertyType.PointGapPct))
					funnelStyle.PointGapPct = (float)styleProps[pn(CustomPropertyType.PointGapPct)];
				if(isPropertyDefined(styleProps, CustomPropertyType.BaseStyle))
					funnelStyle.BaseStyle = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle)(int)styleProps[pn(CustomPropertyType.BaseStyle)];
				if(isPropertyDefined(styleProps, CustomPropertyType.OutsideLabelsPlacement))
					funnelStyle.OutsideLabelsPlacement = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement)(int)styleProps[pn(CustomPropertyType.OutsideLabelsPlacement)];
				if(isPropertyDefined(styleProps, CustomPropertyType.FunnelStyle))
					funnelStyle.FunnelStyle = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle)(int)styleProps[pn(CustomPropertyType.FunnelStyle)];
				if(isPropertyDefined(styleProps, CustomPropertyType.NeckHeight))
					funnelStyle.NeckHeight = (float)styleProps[pn(CustomPropertyType.NeckHeight)];
				if(isPropertyDefined(styleProps, CustomPropertyType.NeckWidth))
					funnelStyle.NeckWidth = (float)styleProps[pn(CustomPropertyType.NeckWidth)];
				// Converted from degrees like StartAngle. The bar style's RotationAngle above is
				// copied unchanged.
				if(isPropertyDefined(styleProps, CustomPropertyType.RotationAngle))
					funnelStyle.RotationAngle = (float)(Math.PI * (float)styleProps[pn(CustomPropertyType.RotationAngle)] / 180d);
				if(isPropertyDefined(styleProps, CustomPropertyType.CalloutLine))
					funnelStyle.CalloutLine = styleProps[pn(CustomPropertyType.CalloutLine)] as Line;
			}

			SplineStyle splineStyle = styleBase as SplineStyle;
			if(splineStyle != null && isPropertyDefined(styleProps, CustomPropertyType.Tension))
				splineStyle.Tension = (float)styleProps[pn(CustomPropertyType.Tension)];

			ExtendedSplineStyle extendedSplineStyle = styleBase as ExtendedSplineStyle;
			if(extendedSplineStyle != null && isPropertyDefined(styleProps, CustomPropertyType.Tension))
				extendedSplineStyle.Tension = (float)styleProps[pn(CustomPropertyType.Tension)];

			// Marks the original property values and the collection itself as not dirty.
			foreach(PropertyDescriptor descriptor in originalProps.PropertyDescriptions)
			{
				if(styleProps.Contains(descriptor.Name))
				{
					IGraphItem item = originalProps[descriptor.Name] as IGraphItem;
					if(item != null)
						item.IsDirty = false;
				}
			}
			((IGraphItem)originalProps).IsDirty = false;
			return styleBase;
		}

		#region data support
		internal IPointNameProvider GetCoreDataPointNameProvider()
		{
			return new DataPointNameProvider(this);
		}

		internal IDataProvider[] GetCoreSeriesDataProviders()
		{
			// Sized by the longest YValues array in the cache, plus one slot for X. Points holding
			// 1 and 3 Y values give X, Y0, Y1, Y2.
			var maxSeriesCount = 0;
			foreach(var dataPt in CachedData)
			{
				var currentSeriesCount = dataPt.YValues.Length;
				if(currentSeriesCount > maxSeriesCount)
					maxSeriesCount = currentSeriesCount;
			}

			var dataProviders = new IDataProvider[maxSeriesCount + 1];
			dataProviders[0] = new XSeriesDataProvider(this);
			for(var i = 0; i < maxSeriesCount; ++i)
				dataProviders[i + 1] = new YSeriesDataProvider(this, i);

			return dataProviders;
		}
		#endregion
		#endregion

		internal sealed class FilteredTypeConverter: EnumConverter
		{
			public FilteredTypeConverter(Type type) : base(type)
			{}

			/// <summary>
			/// Limits the designer's chart-type list to the values IsValid accepts.
			/// </summary>
			public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return ConstructorResolver.
					filterStandardValuesByValidity(context, this, base.GetStandardValues(context));
			}

			public override bool IsValid(ITypeDescriptorContext context, Object value)
			{
				if(!base.IsValid(context, value))
					return false;

				ChartType suggestedChartType = (ChartType)value;
				Object instance = context.Instance;
				if(instance is Series)
					return IsValidTypeForSeries((Series)instance, suggestedChartType);
				// With several series selected, a type must suit every one of them.
				if(instance is Array)
				{
					foreach(var selectedObject in (Array)instance)
					{
						if(!IsValidTypeForSeries((Series)selectedObject, suggestedChartType))
							return false;
					}
				}

				return true;
			}

			private static bool IsValidTypeForSeries(Series series, ChartType suggestedChartType)
			{
				// A series without an X axis accepts any type. Otherwise a categorical axis needs
				// a categorical type, and any other axis needs a non-categorical one.
				if(series.AxisX == null)
					return true;
				
				var suggestedChartConfig = ChartTypeConfigs.GetConfig(suggestedChartType);
				return series.AxisX.AxisType == AxisType.Categorical
					? suggestedChartConfig.IsCategorical
					: !suggestedChartConfig.IsCategorical;
			}
		}

        internal sealed class DataMemberName
        {
            private string name;

			public DataMemberName(string name)
            {
                this.name = name;
            }

			public override string ToString()
            {
                // Names containing a space are wrapped in braces, so "Unit Price" shows as "{Unit
                // Price}" and converts back to that text.
                return name.IndexOf(' ') < 0
					? name
					: "{" + name + "}";
            }
        }

		[Browsable(false)]
        internal abstract class ValueMemberConverter : TypeConverter
        {
            private bool forYValue;

            private ValueMemberConverter() { }

			public ValueMemberConverter(bool forYValue)
            {
                this.forYValue = forYValue;
            }

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // The list is only a suggestion, so free text is still accepted.
                return false;
            }

			public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                IGraphItem parent = (IGraphItem)context.Instance;
                while(parent.Parent != null)
                    parent = parent.Parent;
                // The root must be a SharpGraphPropertyHolder; forYValue selects which members
                // BindingUtil returns.
                ArrayList members = BindingUtil.GetDataMembers(((SharpGraphPropertyHolder)parent).control.DataSource, forYValue);
                ArrayList validMembers = new ArrayList();
                foreach(string member in members)
                {
                    validMembers.Add(new Series.DataMemberName(member));
                }
                return new StandardValuesCollection(validMembers);
            }

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                Boolean canConvert = 
                    sourceType == typeof(string) || sourceType == typeof(Series.DataMemberName);
                return canConvert || base.CanConvertFrom(context, sourceType);
            }

			public override Object ConvertFrom(ITypeDescriptorContext context,
				CultureInfo culture, Object value)
            {
                if (value is string)
                    return value;
                else if (value is Series.DataMemberName)
                    return value.ToString();
                else
                    return base.ConvertFrom(context, culture, value);
            }
        }

		[Browsable(false)]
		internal sealed class ValueMemberXConverter : ValueMemberConverter
		{
			public ValueMemberXConverter() : base(false) { }
		}

		[Browsable(false)]
		internal sealed class ValueMemberYConverter : ValueMemberConverter
		{
			public ValueMemberYConverter() : base(true) { }
		}

        [Browsable(false)]
        internal abstract class FilteredAxisConverter : GraphReferenceConverter
        {
			protected abstract int Direction { get;}

            protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
			{
				// Walks up to the owning series. An area-less series yields an empty list;
				// otherwise only the axes whose Direction as an integer equals this converter's
				// Direction are offered.
				IGraphItem ci = startSearchItem;
				while(!(ci is Series) && ci != null) ci = ci.Parent;

				if(((Series)ci).ChartArea == null)
				{
					return new INamedComponent[0];
				}

				AxesCollection ax = ((Series)ci).ChartArea.Axes;
				AxesCollection decorated = new AxesCollection(false);
				foreach(AxisBase axis in ax)
				{
					if((int)axis.Direction == this.Direction)
						decorated.Add(axis);
				}

				INamedComponent[] resultArray = new INamedComponent[decorated.Count];
				int i = 0;
				foreach(AxisBase axis in decorated)
				{
					resultArray[i++] = axis;
				}

				return resultArray;
			}
        }

		[Browsable(false)]
		internal sealed class FilteredXAxisConverter : FilteredAxisConverter
		{
			protected override int Direction
			{
				// Compared with (int)axis.Direction in findAvailableComponents;
				// FilteredYAxisConverter uses 2.
				get { return 1; }
			}

			public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return ConstructorResolver.
					filterStandardValuesByValidity(context, this, base.GetStandardValues(context));
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if(sourceType.IsSubclassOf(typeof(AxisBase)))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}

			public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value == null || value is AxisBase)
					return value;
				else return base.ConvertFrom(context, culture, value);
			}

			public override bool IsValid(ITypeDescriptorContext context, Object value)
			{
				// Null is valid and clears the axis. Otherwise the axis kind must match the
				// categorical setting of each selected series' type.
				if(value == null)
					return true;

				if(!base.IsValid(context, value))
					return false;

				AxisBase suggestedAxisBase = (AxisBase)value;
			
				if(context.Instance is Series)
					return IsValidAxisForSeries((Series)context.Instance, suggestedAxisBase);
				if(context.Instance is Array)
				{
					foreach(var selectedObject in (Array)context.Instance)
					{
						if(!IsValidAxisForSeries((Series)selectedObject, suggestedAxisBase))
							return false;
					}
				}

				return true;
			}
        
			private static bool IsValidAxisForSeries(Series series, AxisBase suggestedAxisBase)
			{
				return series.ChartConfig.IsCategorical
					? suggestedAxisBase.AxisType == AxisType.Categorical
					: suggestedAxisBase.AxisType != AxisType.Categorical;
			}
		}

		[Browsable(false)]
		internal sealed class FilteredYAxisConverter : FilteredAxisConverter
		{
			protected override int Direction
			{
				get { return 2; }
			}
		}

		internal sealed class LabelsBindingProcessor
		{

			#region Data

			/// <summary>
			/// Captures the text after an opening brace up to the first ':', '|' or '}', so
			/// "{Price:C}" captures "Price".
			/// </summary>
			private static readonly System.Text.RegularExpressions.Regex regex =
				new System.Text.RegularExpressions.Regex(@"\{(.+?)[:|\}]");

			private Hashtable resultIndex = new Hashtable();
			private ArrayList result = new ArrayList();

			/// <summary>
			/// Names handled by the label engine itself. These names, and names starting with
			/// "Value", stay in the format unchanged.
			/// </summary>
			static readonly Hashtable StdLabelNames;

			static LabelsBindingProcessor()
			{
				StdLabelNames = new Hashtable();
				var nil = new object();
				StdLabelNames.Add("Index", nil);
				StdLabelNames.Add("Name", nil);
				StdLabelNames.Add("XValue", nil);
				StdLabelNames.Add("YValue", nil);
				StdLabelNames.Add("PTotal", nil);
				StdLabelNames.Add("PPct", nil);
				StdLabelNames.Add("Total", nil);
				StdLabelNames.Add("Pct", nil);
			}

			#endregion

			public string processLabelFormat(string formatString, Object dataSource, SeriesCollection series)
			{
				string res = formatString;
				// Tracks how far the rewritten string has moved from the match positions in the
				// original format.
				int shift = 0;
				foreach(System.Text.RegularExpressions.Match m in regex.Matches(formatString))
				{
					string s = m.Groups[1].Value;
					if (StdLabelNames.Contains(s) || s.StartsWith("Value")) continue; // it's not formula

					int id;
					// Repeated expressions reuse their first id, so each column is copied once per
					// processor.
					if (resultIndex.Contains(s))
						id = (int)resultIndex[s];
					else
					{
						// Only plain column references are accepted. Their values are copied into
						// a LabelsDataProvider whose id is its position in the result list.
						IDataCollection p = BindingUtil.SingleFormula2DataProvider(s, dataSource, series);
						if (!(p is ColumnDataProvider))
							throw new ArgumentException("'" + s + "' can't be recognised as data binding");
						int cnt = p.Count;
						Object[] vals = new Object[cnt];
						for (int j = 0; j < cnt; j++) vals[j] = p[j];
						LabelsDataProvider l = new LabelsDataProvider(vals);
						id = result.Add(l);
						
						resultIndex.Add(s, id);
					}
					string name = "DataBind" + id.ToString();
					// The match starts at '{' and ends one character after the name. For
					// "{Price:C} of {Qty}", Price becomes "{DataBind0:C}" and shift becomes 4.
					// Qty's match at 13 is then cut at 18 and 21, giving "{DataBind0:C} of
					// {DataBind1}".
					res = res.Substring(0, m.Index + shift + 1) + name + res.Substring(m.Length + m.Index + shift - 1);
					shift += name.Length - s.Length;
				}
				return res;
			}

			public static void CheckLabelFormat(string formatString, Object dataSource)
			{
				try
				{
					// Each non-standard name must resolve to a column provider, and reading
					// element 0 checks that values can be read.
					var matchCollection = regex.Matches(formatString);
					foreach(System.Text.RegularExpressions.Match m in matchCollection)
					{
						var s = m.Groups[1].Value;
						if(!StdLabelNames.Contains(s) && !s.StartsWith("Value"))
						{
							//treat it as data binding expression
							IDataCollection p = null;
							if (dataSource != null)
								p = BindingUtil.SingleFormula2DataProvider(s, dataSource, new SeriesCollection());
							if (!(p is ColumnDataProvider))
								throw new ArgumentException("'" + s + "' can't be recognised as data binding");
							//verify all values are available
							var v = p[0];
						}
					}

					int n = matchCollection.Count;
					Object[] carg = new Object[n];
					for(int i = 0; i<n; i++)
					{
						carg[i] = i;
					}

					var index = matchCollection.Count;
					// Runs backwards so that replacing a later match never moves an earlier one.
					// "{XValue} {Name:N2}" becomes "{0} {1:N2}", which string.Format then checks
					// against arguments 0..n-1.
					while(--index >= 0)
					{
						formatString =
							formatString.Substring(0, matchCollection[index].Index + 1)
							+ index.ToString(CultureInfo.InvariantCulture)
							+ formatString.Substring(matchCollection[index].Length + matchCollection[index].Index - 1);
					}

					string.Format(formatString, carg);
				}
				catch(Exception e)
				{
					// Any failure, including a bad binding or a FormatException, is reported as an
					// invalid format.
					throw new ArgumentException(strings.ExceptionInvalidFormat, e);
				}
			}

			public IDataProvider[] GetResult()
			{
				return (IDataProvider[])result.ToArray(typeof(IDataProvider));
			}

			private class LabelsDataProvider: IDataProvider
			{
				/// <summary>
				/// Shared by all instances; each new provider takes the next number as its
				/// generation.
				/// </summary>
				private static int genCounter = 0;
				int generation;
				Object[] data;

				private LabelsDataProvider() {}

				public LabelsDataProvider(Object[] data)
				{
					this.data = data;
					generation = genCounter++;
				}

				public int DataGeneration
				{
					get{return generation;}
				}

				[Browsable(false)]
				public int Count
				{
					get{return data.Length;}
				}

				public double this[int index]
				{
					get{return TryToGetDouble(data[index]);}
				}

				public bool IsEmpty(int index)
				{
					// Label values are never treated as empty or null.
					return false;
				}

				public bool IsNull(int index)
				{
					return false;
				}

				public bool IsDateTime
				{
					get{return typeof(DateTime).IsAssignableFrom(data[0].GetType());}
				}
			}
		}
		/// <summary>
		/// Computes per-point style overrides and caches each result by index for the proxy's
		/// lifetime. GetCoreSeries creates a new proxy on each rebuild.
		/// </summary>
		private class PointStyleProviderProxy: IPointStyleProvider
		{
			private Series _thisSeries = null;
			private StyleBase _baseStyle = null;
			private SeriesMarker _baseMarker = null;

			private Hashtable _pointStyleCache = null;

			/// <summary>
			/// Shared by all proxies, incremented after each built style and passed to the marker's
			/// ToCoreObject.
			/// </summary>
			private static int _generation = 1;

			public PointStyleProviderProxy(Series series, StyleBase baseStyle, SeriesMarker baseMarker)
			{
				_thisSeries = series;
				_baseStyle = baseStyle;
				_baseMarker = baseMarker;
				_pointStyleCache = new Hashtable();
			}

			public PointStyle GetPointStyle(int i)
			{
				// Indexes past the end of the cache return null.
				if(_thisSeries.CachedData.Length < i + 1)
					return null;
				if(_pointStyleCache.Contains(i))
					return _pointStyleCache[i] as PointStyle;
    				
				ChartTypeConfig ctc = ChartTypeConfigs.GetConfig(_thisSeries.Type);
				bool stylePropHasValue = false;
				bool markerPropHasValue = false;
				DataPoint point = null;
				// When Points holds fewer entries than the cache, a new DataPoint is used, with
				// RequiredSeriesCount Y slots (one fewer for XY types). It takes the series
				// palette when the configuration applies palettes per point.
				if(_thisSeries.Points.Count < i + 1)
				{
					point = new DataPoint(ctc.RequiredSeriesCount - (ctc.IsXY ? 1 : 0));
					if(ctc.ApplyColorPaletteOnDataPoint)
					{
						point.Properties.ColorPaletteHandler = _thisSeries.Properties.ColorPaletteHandler;
						point.Properties.PaletteColorer = _thisSeries.Properties.PaletteColorer;
					}
				}
				else
					point = _thisSeries.Points[i];
				
				// A defined Marker key counts as a marker override and any other defined key as a
				// style override. A legend flag or a palette handler on the point also counts as a
				// style override.
				foreach(KeyValuePair pd in ctc.PropertiesTypes)
				{
					if(isPropertyDefined(point.Properties, pd.Key))
					{
						if(Series.pn(CustomPropertyType.Marker) == pd.Key)
							markerPropHasValue = true;
						else
							stylePropHasValue = true;
					}
				}

				if(point.DisplayInLegend.HasValue)
				{
					stylePropHasValue = true;
				}

				if(point.Properties.ColorPaletteHandler != null)
					stylePropHasValue = true;

				// Points without overrides return null and are not cached, so the check repeats on
				// later calls.
				if(!(stylePropHasValue || markerPropHasValue))
				{
					((IGraphItem)point).IsDirty = false;
					return null;
				}

				PointStyle result = new PointStyle();
				CustomProperties palettedProps = null;
    				
				// createSeriesStyle works on a clone of the base style and colours it with the
				// palette colour for index i.
				if(stylePropHasValue || point.Properties.ColorPaletteHandler != null)
					result.SeriesStyle = Series.createSeriesStyle(_thisSeries.Type, _baseStyle.Clone(),
						point.Properties, i, out palettedProps);
				else
					result.SeriesStyle = _baseStyle.Clone();

				if(point.DisplayInLegend.HasValue)
				{
					result.SeriesStyle.DisplayInLegend = point.DisplayInLegend.Value;
				}
				else
				{
					// Without a per-point flag, legend visibility follows the same mode rules as
					// GetCoreSeries.
					bool legendPointMode;
					switch(_thisSeries.LegendItemsMode)
					{
						case LegendMode.Series:
							legendPointMode = false;
							break;
						case LegendMode.Points:
							legendPointMode = true;
							break;
						case LegendMode.Auto:
						default:
							legendPointMode = IsOneFigureChart(_thisSeries.Type);
							break;
					}
					result.SeriesStyle.DisplayInLegend = legendPointMode;
				}

				result.SeriesStyle.LegendText = point.LegendText;

				if(markerPropHasValue)
				{
					// The marker is read from the coloured copy when one was built, so the palette
					// colour reaches the marker too.
					Marker marker = (palettedProps == null) ? point.Properties[pn(CustomPropertyType.Marker)] as Marker 
						: palettedProps[pn(CustomPropertyType.Marker)] as Marker;
					result.Marker = (SeriesMarker)marker.ToCoreObject(_generation);
				}
				else
					result.Marker = _baseMarker;
				
				_pointStyleCache[i] = result;
				_generation++;
				((IGraphItem)point).IsDirty = false;
				return result;
			}//GetPointStyle
		}

	}
}
