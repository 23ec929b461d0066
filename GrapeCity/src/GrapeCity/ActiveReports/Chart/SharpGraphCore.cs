/*
 * Keeps the chart model (titles, legends, chart areas, series, backdrop and border) in a
 * SharpGraphPropertyHolder and turns it into a tree of layout and render elements on a
 * ChartRenderer2 engine for drawing. Drawing goes through SgDrawContentInternal, which calls
 * SyncEngine only when the holder is dirty and then draws the requested parts. SyncEngine nests
 * docked titles and legends, lays chart areas out in a grid, and groups series into shared
 * renderers for each area. A refreshLevel counter is passed to every CreateUsingValueBinding and
 * BuildSnapshot call; RefreshData and changes to UIOptions or ColorPalette increment it. The data
 * source may be an SqlCommand whose connection receives saved credentials when it is read, and
 * BeginInit/EndInit lock the holder so DataSource skips validation.
 */
namespace GrapeCity.ActiveReports.Chart {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Data;
	using System.Data.SqlClient;
	using System.Drawing;
	using System.IO;
	using System.Xml;
	using System.Globalization;
	using GrapeCity.ActiveReports.Chart.Internal;
	using GrapeCity.ActiveReports.Chart.Graphics;
	using GrapeCity.ActiveReports.Chart.Core;
	using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

	/// <summary>
	/// <para>This control is used to display value-oriented data in a graphical chart.
	/// Various widely used two-dimensional and three-dimensional chart types are supported: bar, line, area, pie, donut, polar charts and many more.</para>
	/// </summary>
	public sealed class SharpGraphCore : ISharpGraph, ISupportInitialize, IDisposable {
		/// <summary>
		/// Every public chart property reads and writes through this holder, and ResetContent
		/// replaces it, so the property wrappers always reach the current holder.
		/// </summary>
		private SharpGraphPropertyHolder owner;
		/// <summary>
		/// Setting either drawer through its property marks the holder dirty, so the next draw runs
		/// SyncEngine again.
		/// </summary>
		private ICustomBorderDrawer customChartBorderDrawer;
		private ICustomBorderDrawer customAreaBorderDrawer;
		/// <summary>
		/// Holds the value exactly as assigned; the DataSource getters may instead return a fresh
		/// copy of it that carries the saved credentials.
		/// </summary>
		private object dataSource;
		/// <summary>
		/// As a struct its default has null user name and password, so HasNoCredentials is true
		/// until SaveCredentials runs; any change of data source clears it again.
		/// </summary>
		private Credentials dataSourceCredentials;
		private Func<CultureInfo> cultureProvider;
		/// <nodoc/>
		public CultureInfo GetCultureInfo() {
			// A null provider falls back to the thread's current culture.
			if (cultureProvider != null) {
				return cultureProvider();
			}
			return CultureInfo.CurrentCulture;
		}
		/// <nodoc/>
		[Browsable(false)]
		public void SetCultureProvider(Func<CultureInfo> provider) {
			cultureProvider = provider;
		}

		/// <summary>
		/// One engine is reused for every draw; SgDrawContentInternal sets its Canvas before each
		/// use.
		/// </summary>
		private readonly ChartRenderer2 coreEngine = new ChartRenderer2();
		private readonly IDictionary<object, string> refCmp;
		private bool designTimeFlag = false;
		/// <summary>
		/// Backing delegate for SetDirtyFired, raised by SetDirty and Invalidate.
		/// </summary>
		private EventHandler SetDirty_;
		/// <summary>
		/// Starts at 1; ClearInvalidBindings binds with level 0 instead, outside this counter.
		/// </summary>
		private int refreshLevel = 1;

		/// <summary>
		/// Initializes a new instance of the SharpGraphCore class.
		/// </summary>
		public SharpGraphCore() {
			// Builds the default content (empty collections, a 1x1 grid, default palette) before
			// anything can read the properties.
			this.ResetContent();
			this.refCmp = new Dictionary<object, string>();
		}

		#region ISharpGraph Members

		/// <summary>
		/// For internal use only.
		/// </summary>
		[Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public object DataSourceDirect {
			get {
				// Returns a credentialed copy of an SqlCommand source when credentials were saved,
				// otherwise the stored object.
				return this.SqlCommandClone ?? this.dataSource;
			}
			set {
				// Unlike DataSource, this setter skips validation and RefreshData; it only stores
				// the value and drops saved credentials when the value really changes.
				if (this.dataSource != value) {
					this.dataSource = value;
					this.dataSourceCredentials.ClearCredentials();
				}
			}
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[GraphXmlNonSerializable]
		public IDictionary<object, string> RegisteredComponents {
			get {
				return this.refCmp;
			}
		}

		/// <nodoc/>
		public void Dispose(bool disposing) {
			if (disposing) {
				// dispose managed resources
				this.refCmp.Clear();
				// Clearing credentials on dispose leaves the stored user name and password empty.
				this.dataSourceCredentials.ClearCredentials();
			}
		}

		/// <nodoc/>
		public void Dispose() {
			Dispose(true);
		}

		/// <nodoc/>
		public void ResetContent() {
			// The holder must exist first because every property setter below writes into it.
			this.owner = new SharpGraphPropertyHolder(this);

			this.owner.Titles = new TitlesCollection();
			this.Backdrop = new BackdropItem();
			this.Border = new Border();
			this.owner.Series = new SeriesCollection();
			this.owner.ChartAreas = new ChartAreasCollection();
			this.owner.Legends = new LegendsCollection();
			this.AutoRefresh = true;
			this.GridLayout = new GridLayout();
			this.UIOptions = UIOptions.None;
			this.DeviceMode = DeviceModes.None;
			this.ColorPalette = ColorPalette.Default;
		}

		/// <nodoc/>
		public void RefreshData() {
			// A new level makes the next SyncEngine bind with a different refreshLevel, and each
			// series is told to rebind before the dirty flag forces that sync.
			this.refreshLevel++;
			foreach (Series ser in this.Series) {
				ser.UpdateBindGeneration(false);
			}
			((IGraphItem)this.owner).IsDirty = true;
		}

		/// <nodoc/>
		public void DrawContent(Canvas canvas, Rectangle rectangle) {
			GraphicsStateBase ren = new ProjectedCanvasRenderer(canvas);
			// The BlackWhite flag of DeviceMode selects a monochrome color mapper; otherwise no
			// mapper is set.
			ren.Mapper = ((this.DeviceMode & DeviceModes.BlackWhite) != 0) ? new MonochromeMapper() : null;
			SgDrawContentInternal(ren, rectangle, DrawParts.Chart);
		}

		private void SgDrawContentInternal(GraphicsStateBase gr, Rectangle mainRect, DrawParts drawItems) {
			// Bar size and clip bounds use only the rectangle's size, so clipping starts at 0,0
			// whatever the rectangle's position.
			gr.BarSize = new Bar(mainRect.Width, mainRect.Height, 100);
			gr.ClipBounds = new Rectangle(0, 0, mainRect.Width, mainRect.Height);
			this.coreEngine.Canvas = gr;
			try {
				// The engine is resynced only when the model changed; if SyncEngine throws, the
				// flag stays set, the catch draws the error, and the next draw tries the sync
				// again.
				if (((IGraphItem)this.owner).IsDirty) {
					this.SyncEngine(this.coreEngine);
					((IGraphItem)this.owner).IsDirty = false;
				}
				this.coreEngine.DrawParts(mainRect, drawItems);
			}
			catch (Exception e) {
				// This catch block is intentional; this allows the Chart to catch internal exceptions 
				// and report them instead of letting the program crash
				this.coreEngine.DrawError(e, mainRect);
			}
		}

		/// <nodoc/>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public ImageMap SgDrawContent(Canvas canvas, Rectangle rectangle, DrawParts drawItems) {
			ProjectedCanvasRenderer ren = new ProjectedCanvasRenderer(canvas);
			ImageMap map = new ImageMap();

			// Bit 0 of drawItems decides whether hit regions are recorded; for example a value of
			// 3 fills the returned map, while 2 returns an empty map.
			int globalDrawingLevel = ((int)drawItems & 1);
			if (globalDrawingLevel != 0) {
				ren.HitMap = map;
			}

			ren.Mapper = ((this.DeviceMode & DeviceModes.BlackWhite) != 0) ? new MonochromeMapper() : null;
			SgDrawContentInternal(ren, rectangle, drawItems);
			return map;
		}

		internal void SyncEngine(ChartRenderer2 engine) {
			// The engine's Tooltips element is the root of the layout tree; the backdrop becomes
			// its outline and the border its container.
			OwnedChartElement root = engine.Tooltips;
			BackdropElement background = (BackdropElement)this.Backdrop.CreateUsingValueBinding(refreshLevel);
			root.Outline = background;

			LineBorderElement chartBorder = this.Border.BuildSnapshot(refreshLevel);
			((LayoutElement)engine.Tooltips).Container = chartBorder;
			if (ChartCustomBorderDrawer != null) {
				engine.Tooltips.Source = new BorderDrawerAdapter(ChartCustomBorderDrawer);
			}

			// Chart-level titles (DockArea null) nest first from the root, legends nest inside the
			// innermost container the titles leave, the area grid fills the innermost container
			// left after that, and chart-level legends docked inside are placed last.
			LayoutElement topItem = null;
			CollectDockedItems(Titles, null, engine.Tooltips, out topItem);
			CollectDockedItems(Legends, null, topItem, out topItem);
			BuildLayoutTree(topItem);
			AddDockedLegends(null, topItem);

			// Empties the series lists of the plot areas and the items of the legend contents,
			// which ApplySeriesItems then fills again area by area.
			foreach (ChartArea area in this.ChartAreas) {
				((ChartPlotArea)area.CreateUsingValueBinding(refreshLevel)).SeriesList.Clear();
			}

			foreach (Legend lge in this.Legends) {
				((LegendContent)FindItemOfType(lge.CreateUsingValueBinding(refreshLevel) as LayoutElement, typeof(LegendContent))).LegendItems.Clear();
			}

			foreach (ChartArea area in this.ChartAreas) {
				ApplySeriesItems(area);
			}

			engine.IsInteractive = true;
		}

		/// <summary>
		/// Doughnut types count here along with funnel and pyramid types.
		/// </summary>
		internal static bool IsFunnelType(ChartType type) {
			switch (type) {
				case ChartType.Doughnut:
				case ChartType.Doughnut3D:
				case ChartType.Funnel:
				case ChartType.Funnel3D:
				case ChartType.Pyramid:
				case ChartType.Pyramid3D:
					return true;
			}
			return false;
		}

		internal void BuildLayoutTree(LayoutElement titleContainer) {
			// Collects the areas whose visible series are all of these types: the first loop adds
			// any area with such a series, the second removes an area again as soon as one of its
			// visible series has another type.
			ArrayList arrChartAreaWith3D = new ArrayList();
			foreach (Series s in this.Series) {
				if (s.Visible && (s.ChartArea != null) && IsFunnelType(s.Type) && (!arrChartAreaWith3D.Contains(s.ChartArea))) {
					arrChartAreaWith3D.Add(s.ChartArea);
				}
			}

			foreach (Series s in this.Series) {
				if (s.Visible && (s.ChartArea != null) && ((!IsFunnelType(s.Type)) && arrChartAreaWith3D.Contains(s.ChartArea))) {
					arrChartAreaWith3D.Remove(s.ChartArea);
				}
			}


			// Special case!!!!!
			if (ChartAreas.Count == 0) {
				titleContainer.Group = new ElementGroup(ElementGroup.Orientation.Vertical);
				AlignedTextLabel textLabel = new AlignedTextLabel();
				textLabel.Text = GrapeCity.ActiveReports.Chart.Globalization.strings.dummy_text_to_use_as_fake_chart_area;
				textLabel.Vertical = false;
				textLabel.Enabled = true;
				textLabel.Alignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center;
				titleContainer.Group.Add(new ScaledElement(),
					ElementGroup.Alignment.Near
					);
				titleContainer.Group.Add(textLabel,
					ElementGroup.Alignment.Near
					);
				titleContainer.Group.Add(new ScaledElement(),
					ElementGroup.Alignment.Near);
				return;
			}

			// Columns run horizontally, each holding Rows cells, and areas fill them column by
			// column: n = i * Rows + j, so with 2 columns and 3 rows, column 0 holds areas 0 to 2
			// and column 1 areas 3 to 5. Cells past the last area stay empty spacers, and areas
			// past Columns * Rows are not placed.
			titleContainer.Group = new ElementGroup(ElementGroup.Orientation.Horizontal);

			for (int i = 0; i < this.GridLayout.Columns; i++) {
				LayoutElement combined = new ScaledElement();
				titleContainer.Group.Add(combined,
					ElementGroup.Alignment.Near
					);
				combined.Group = new ElementGroup(ElementGroup.Orientation.Vertical);
				for (int j = 0; j < this.GridLayout.Rows; j++) {
					LayoutElement outer = new ScaledElement();

					int n = (i * this.GridLayout.Rows) + j;
					if (n < ChartAreas.Count) {
						ChartArea area = ChartAreas[n];

						outer.Group = new ElementGroup(ElementGroup.Orientation.Vertical);

						LayoutElement inner = (LayoutElement)area.CreateUsingValueBinding(refreshLevel);


						ChartPlotArea grArea = inner as ChartPlotArea;
						grArea.SkipLayout = arrChartAreaWith3D.Contains(area);

						ChartType type;
						// With no visible series in the area this still returns true, with the
						// type set to (ChartType)(-1), which matches no case below.
						bool hasTypes = SharpGraphGetSingleSeriesType(area, out type);

						// Raw bounds apply only when every visible series in the area is a
						// doughnut of the same kind.
						grArea.UseRawBounds = hasTypes && (type == ChartType.Doughnut || type == ChartType.Doughnut3D);
						if (hasTypes && IsFunnelType(type)) {
							// Funnel and pyramid areas get depth ratio 1, doughnut areas 0;
							// OffsetX2 is negated when its sign equals that of the vertical
							// rotation, so the two end up with opposite signs.
							grArea.DepthRatio = !grArea.UseRawBounds ? 1 : 0;

							if (Math.Sign(grArea.OffsetX2) == Math.Sign(area.Projection.VerticalRotation))
								grArea.OffsetX2 *= -1f;
						}

						LayoutElement wrapper = new LayoutElement();
						LayoutElement notMergedWithChartArea = null;
						// Area-docked titles nest from wrapper and legends inside what titles
						// leave; notMergedWithChartArea ends as the innermost container, or as
						// wrapper itself when nothing is docked to the area.
						CollectDockedItems(Titles, area, wrapper, out notMergedWithChartArea);
						CollectDockedItems(Legends, area, notMergedWithChartArea, out notMergedWithChartArea);

						// if legend or title need to be inside inner, it is - otherwise we must wrap it
						if (wrapper == notMergedWithChartArea && !HasInsideLegend(area)) {
							outer.Group.Add(inner,
								ElementGroup.Alignment.Near
								);
						}
						else {
							// Otherwise the plot area sits in the innermost container, whose group
							// AddDockedLegends can then extend with legends docked inside.
							notMergedWithChartArea.Group = new ElementGroup(ElementGroup.Orientation.Vertical);
							notMergedWithChartArea.Group.Add(inner,
								ElementGroup.Alignment.Near
								);
							outer.Group.Add(wrapper,
								ElementGroup.Alignment.Near
								);
						}

						AddDockedLegends(area, notMergedWithChartArea);
					}

					combined.Group.Add(outer,
						ElementGroup.Alignment.Near
						);
				}
			}
		}

		internal StyledElementBase CreateLegendItem(Legend lge, LayoutElement most, bool horizontal) {
			// The legend element is expected to hold a LegendContent as a direct child.
			LegendContent lg = FindItemOfType(most, typeof(LegendContent)) as LegendContent;
			lg.FlowHorizontally = horizontal;

			// An explicit column count wins over a row count; with neither, a horizontal flow gets
			// 2 rows and a vertical one 2 columns, leaving the other dimension 0.
			if (lge.GridLayout.Columns > 0) {
				lg.Columns = lge.GridLayout.Columns;
				lg.Rows = 0;
			}
			else if (lge.GridLayout.Rows > 0) {
				lg.Rows = lge.GridLayout.Rows;
				lg.Columns = 0;
			}
			else {
				lg.Rows = lg.FlowHorizontally ? 2 : 0;
				lg.Columns = lg.FlowHorizontally ? 0 : 2;
			}

			// Inside-docked legends are placed by AddDockedLegends with their own alignment, so no
			// spacers are added.
			if (lge.DockInsideArea)
				return most;

			LayoutElement grgm = new LayoutElement();
			grgm.Group = new ElementGroup(horizontal ? ElementGroup.Orientation.Horizontal : ElementGroup.Orientation.Vertical);

			// not to do this for top right / left as its look is different
			if (lge.Alignment != Alignment.TopRight && lge.Alignment != Alignment.TopLeft) {
				grgm.Group.Add(new ScaledElement(50f), ElementGroup.Alignment.Near);
			}
			grgm.Group.Add(most, ElementGroup.Alignment.Near);

			if (lge.Alignment != Alignment.BottomRight && lge.Alignment != Alignment.BottomLeft)
				grgm.Group.Add(new ScaledElement(50f), ElementGroup.Alignment.Near);

			// Only this wrapper takes the legend's visibility; an inside-docked legend is returned
			// before this line.
			grgm.Enabled = lge.Visible;

			return grgm;
		}

		/// <summary>
		/// True when any legend docked inside the area targets the given area.
		/// </summary>
		internal bool HasInsideLegend(ChartArea forChart) {
			foreach (Legend lg in this.Legends) {
				if (lg.DockInsideArea) {
					if (lg.DockArea == forChart) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Adds only the inside-docked legends of forArea (null for chart-level ones); Top or
		/// Bottom docking flows items horizontally. The target's group must already exist when any
		/// such legend is found.
		/// </summary>
		internal void AddDockedLegends(ChartArea forArea, LayoutElement target) {
			foreach (Legend lg in this.Legends) {
				if (!lg.DockInsideArea)
					continue;

				if (lg.DockArea != forArea)
					continue;

				StyledElementBase cell = (StyledElementBase)lg.CreateUsingValueBinding(refreshLevel);
				IDockable dockable = lg;
				cell = CreateLegendItem(lg, cell as LayoutElement, (dockable.Docking == DockType.Top || dockable.Docking == DockType.Bottom));

				// The placement carries the legend's alignment, cast to the rendering enum, and
				// its X and Y margins.
				target.Group.Add(cell as LayoutElement,
					new LegendPlacement((GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment)lg.Alignment, lg.MarginX, lg.MarginY)
					);
			}
		}

		internal void CollectDockedItems(ICollection titles, ChartArea area, LayoutElement container, out LayoutElement most) {
			// The -1 orientation matches neither real orientation, so the first docked item always
			// opens a new group.
			ElementGroup.Orientation currentOrient = (ElementGroup.Orientation)(-1);

			LayoutElement currentContainer = container;
			// The container's previous group is discarded; it ends with null when nothing is
			// docked to the area.
			currentContainer.Group = null;

			ArrayList arr = new ArrayList();
			Hashtable hashTab = new Hashtable();

			// Items that share an orientation go into one group; on each change a new
			// LayoutElement becomes the middle slot of the old group and nesting continues inside
			// it. For Title Top, Legend Right, Title Bottom: the container gets [title, c1], c1
			// gets [c2, legend] and c2 gets [c3, title], and c3 is returned as most.
			foreach (IDockable da in titles) {
				if (da.DockArea != area) {
					continue;
				}

				if (da is Legend) {
					if (((Legend)da).DockInsideArea) {
						continue;
					}
				}

				ElementGroup.Orientation newOrient = (
					da.Docking == DockType.Top ||
					da.Docking == DockType.Bottom) ?

						ElementGroup.Orientation.Vertical : ElementGroup.Orientation.Horizontal;

				StyledElementBase item = (StyledElementBase)((DrawCustomizableItem)da).CreateUsingValueBinding(refreshLevel);

				// Titles docked left or right get vertical text.
				if (item is AlignedTextLabel) {
					((AlignedTextLabel)item).Vertical = (newOrient == ElementGroup.Orientation.Horizontal);
				}
				else if (da is Legend) {
					// A legend docked top or bottom flows its items horizontally.
					item = CreateLegendItem((da as Legend), item as LayoutElement, newOrient == ElementGroup.Orientation.Vertical);
				}

				if (currentOrient != newOrient) {
					if (currentContainer.Group != null) {
						LayoutElement lc = new LayoutElement();

						arr.Add(lc);
						hashTab[lc] = 1;
						AddSortedItems(currentContainer.Group, arr, hashTab);
						arr.Clear();
						hashTab.Clear();

						currentContainer = lc;
					}
					currentContainer.Group = new ElementGroup(newOrient);

					currentOrient = newOrient;
				}

				arr.Add(item);

				// Rank 0 puts top and left items before the nested slot (rank 1), rank 2 puts
				// bottom and right items after it; AddSortedItems orders them by rank.
				hashTab[item] = ((da.Docking == DockType.Top || da.Docking == DockType.Left) ?
					(int)(0) : (int)(2));
			}

			// A last empty slot is added after the final group so the caller always receives an
			// element with no group yet to fill.
			if (currentContainer.Group != null) {
				LayoutElement lc = new LayoutElement();

				arr.Add(lc);
				hashTab[lc] = 1;
				AddSortedItems(currentContainer.Group, arr, hashTab);
				arr.Clear();
				hashTab.Clear();

				currentContainer = lc;
			}

			most = currentContainer;
		}

		internal void ApplySeriesItems(ChartArea chartArea) {
			ChartPlotArea grCA = (ChartPlotArea)chartArea.CreateUsingValueBinding(refreshLevel);

			Hashtable ht = new Hashtable();
			ChartType chartType;
			bool hasSingleType = SharpGraphGetSingleSeriesType(chartArea, out chartType);
			{
				// Dropping the formatter lets the first series bound to a numeric X axis below set
				// it again from its own descriptor.
				NumericAxis x = grCA.XAxis as NumericAxis;
				if (x != null && x.LabelFormatter != null) {
					x.LabelFormatter = null;
				}
			}
			// Axis directions flip when exactly one of the area's swap flag and an
			// all-horizontal-bar or Gantt area is true; with both true they cancel.
			chartArea.ApplyAxisDirections(chartArea.SwapAxesDirection ^ SharpGraphIsSwapSeries(chartArea));
			for (int so = 0; so < this.Series.Count; so++) {
				Series series = this.Series[so];
				if (!series.Visible) {
					((IGraphItem)series).IsDirty = false;
					continue;
				}

				if (series.ChartArea != chartArea) {
					continue;
				}

				ChartType serType = series.Type;
				// In an area with mixed types, horizontal bars are grouped as ordinary bars, since
				// axes are swapped only when every series is horizontal.
				if (!hasSingleType && (serType == ChartType.HorizontalBar || serType == ChartType.HorizontalBar3D)) {
					switch (serType) {
						case ChartType.HorizontalBar:
							serType = ChartType.Bar2D;
							break;
						case ChartType.HorizontalBar3D:
							serType = ChartType.Bar3D;
							break;
					}
				}

				// Areas that skip layout put every series at 0.5, so their series share a renderer
				// whatever their ZOrder.
				float dist = (grCA.SkipLayout ? .5f : (float)series.ZOrder);
				var key = new SeriesKey(series.AxisX, series.AxisY, serType, dist);
				LabelLayer m = (LabelLayer)ht[key];
				// Series with the same axes, grouping type and position share one renderer; a
				// ClusteredBar series always creates its own, and the table then points to the
				// newest.
				if (m == null || series.Type == ChartType.ClusteredBar) {
					m = series.CreateRenderer(this, refreshLevel, chartArea.SeriesLine);

					m.Position = dist;
					grCA.SeriesList.Add(m);
					ht[key] = m;
				}


				series.SubscribeCustomDraw(m);

				if (series.Annotations != null) {
					ChartItemLayout iah = series.Annotations.BuildLayout(refreshLevel);
					if (iah != null) {
						// The first series' annotation layout becomes the renderer's, and layouts
						// of later series sharing it are appended to its items.
						if (m.LabelRenderer == null) {
							m.LabelRenderer = iah;
						}
						else {
							m.LabelRenderer.Items.AddRange(iah.Items.ToArray());
						}
					}
				}


				// The series index so is passed in, so each descriptor is tied to its position in
				// the collection.
				SeriesDescriptor mdata = series.CreateSeriesState(refreshLevel, so, m);

				m.Series.Add(mdata);

				NumericAxis a = series.AxisX.CreateUsingValueBinding(refreshLevel) as NumericAxis;

				// Only the first series bound to a numeric X axis sets its formatter.
				if ((a != null) && (a.LabelFormatter == null)) {
					a.LabelFormatter = mdata.Interaction;
				}


				RenderElementBase renderElement = (RenderElementBase)m;
				// Graphics plus Text becomes Both; otherwise the series mode replaces the
				// renderer's only when its enum value is greater.
				if (renderElement.AntiAlias == AntiAliasMode.Graphics && series.AntiAliasMode == AntiAliasMode.Text)
					renderElement.AntiAlias = AntiAliasMode.Both;
				else if (series.AntiAliasMode > renderElement.AntiAlias)
					renderElement.AntiAlias = series.AntiAliasMode;
			}
			// Called once all of the area's series are added, before the legend pass reads the
			// list.
			grCA.SeriesList.FinalizeList();

			for (int j = 0; j < grCA.SeriesList.Count; j++) {
				LabelLayer mcell = grCA.SeriesList.GetAt(j);

				// Each descriptor is matched back to its series by comparing it with
				// CreateSeriesState for every series index; when none matches, bIntegrated stays
				// false and the last series tried is ignored.
				foreach (SeriesDescriptor data in mcell.SeriesIndexMap.IterateList()) {
					Series targetSeries = null;
					bool bIntegrated = false;

					for (int i = 0; i < this.Series.Count; i++) {
						targetSeries = this.Series[i];
						SeriesDescriptor tdata = targetSeries.CreateSeriesState(refreshLevel, i, mcell);
						if (data == tdata) {
							bIntegrated = true;
							break;
						}
					}

					// A matched series with a legend adds its descriptor to that legend's
					// LegendContent, so legend items follow renderer order.
					if (bIntegrated && targetSeries.Legend != null) {
						LegendContent legendContent = (LegendContent)FindItemOfType(targetSeries.Legend.CreateUsingValueBinding(refreshLevel) as LayoutElement, typeof(LegendContent));
						legendContent.LegendItems.Add(data);
					}
				}
			}
		}

		/// <summary>
		/// Three passes add ranks 0, 1 and 2 in turn, keeping collection order within a rank. Every
		/// item needs an entry in ht, and an item of any other rank is never added.
		/// </summary>
		internal void AddSortedItems(ElementGroup first, ArrayList col, Hashtable ht) {
			for (int ps = 0; ps < 3; ps++) {
				foreach (LayoutElement post in col) {
					if ((int)ht[post] != ps) {
						continue;
					}
					first.Add(post,
						ElementGroup.Alignment.Near
						);
				}
			}
		}

		/// <summary>
		/// Matches the exact runtime type only, not subclasses, and looks only at direct children
		/// of the group.
		/// </summary>
		internal object FindItemOfType(LayoutElement container, Type type) {
			if (container.Group == null)
				return null;

			foreach (object o in container.Group.Items) {
				if (o.GetType() == type)
					return o;
			}
			return null;
		}

		private bool SharpGraphIsSwapSeries(ChartArea ch) {
			// False when the types are mixed; an area with no visible series returns false through
			// the default case, as -1 matches no type.
			bool ChartTypeDef = SharpGraphGetSingleSeriesType(ch, out ChartType sercht);
			if (!ChartTypeDef)
				return false;
			switch (sercht) {
				case ChartType.HorizontalBar:
				case ChartType.HorizontalBar3D:
				case ChartType.Gantt:
				case ChartType.Gantt3D:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Scans only visible series of the area and stops at the first type that differs from the
		/// first one found.
		/// </summary>
		private bool SharpGraphGetSingleSeriesType(ChartArea ch, out ChartType chtype) {
			bool isSingleType = true;
			int ser = -1;
			for (int i = 0; i < this.Series.Count; i++) {
				Series s = this.Series[i];

				if (!s.Visible)
					continue;

				if (s.ChartArea != ch)
					continue;

				if (ser < 0)
					ser = (int)s.Type;
				else if (ser != (int)s.Type) {
					isSingleType = false;
					break;
				}
			}

			// With no matching series ser is still -1, so the result is (ChartType)(-1) with true.
			chtype = (ChartType)ser;
			return isSingleType;
		}

		#endregion

		#region ISharpGraph Properties

		/// <nodoc/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(BackdropItem), "(Default)")]
		public BackdropItem Backdrop {
			get { return this.owner.Backdrop; }
			set { this.owner.Backdrop = value; }
		}

		/// <nodoc/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Border), "(Default)")]
		public Border Border {
			get { return this.owner.Border; }
			set { this.owner.Border = value; }
		}

		/// <nodoc/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitlesCollection Titles {
			get { return this.owner.Titles; }
		}

		/// <nodoc/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesCollection Series {
			get { return this.owner.Series; }
		}

		/// <nodoc/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(null)]
		[TypeConverter(typeof(DataSourceConverter))]
		[GraphXmlNonSerializable]
		public object DataSource {
			get {
				return this.SqlCommandClone ?? this.dataSource;
			}
			set {
				if (this.dataSource != value) {
					// Between BeginInit and EndInit the value is stored without validation, so a
					// deserialized source can be assigned before its series are complete.
					if (this.owner.isLocked) {
						this.dataSource = value;
					}
					else {
						// If any series rejects the new source with ArgumentException, the old
						// source is restored and the exception thrown again.
						BindingUtil.CheckDataSource(value);
						object old_ = this.dataSource;
						try {
							this.dataSource = value;
							foreach (Series seri in this.Series) {
								seri.CheckPropertiesValidity();
							}
						}
						catch (ArgumentException e) {
							this.dataSource = old_;
							throw e;
						}

						// Tooltip and marker label formats that no longer validate against the new
						// source are replaced by a resource text instead of failing the
						// assignment.
						foreach (Series seri in this.Series) {
							if (seri.Tooltip != null) {
								try {
									seri.Tooltip.CheckPropertiesValidity();
								}
								catch (ArgumentException) {
									seri.Tooltip.Format = ResourceStringTable.GetResourceString(22592);
								}
							}

							if (seri.Marker != null && seri.Marker.Label != null) {
								try {
									seri.Marker.Label.CheckPropertiesValidity();
								}
								catch (ArgumentException) {
									seri.Marker.Label.Format = ResourceStringTable.GetResourceString(22592);
								}
							}
						}
					}
					// Runs in both branches, so even a locked assignment marks the chart dirty and
					// drops saved credentials.
					RefreshData();
					this.dataSourceCredentials.ClearCredentials();
				}
			}
		}

		/// <nodoc/>
		[Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SaveCredentials(string username, string password) {
			// Must follow any DataSource assignment, since changing the source clears these.
			this.dataSourceCredentials = new Credentials(username, password);
		}

		/// <nodoc/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ChartAreasCollection ChartAreas {
			get { return this.owner.ChartAreas; }
		}

		/// <nodoc/>
		[DefaultValue(typeof(GridLayout), "1; 1")]
		public GridLayout GridLayout {
			get { return this.owner.GridLayout; }
			set { this.owner.GridLayout = value; }
		}

		/// <nodoc/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendsCollection Legends {
			get { return this.owner.Legends; }
		}

		/// <nodoc/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool AutoRefresh {
			get { return this.owner.AutoRefresh; }
			set { this.owner.AutoRefresh = value; }
		}

		/// <nodoc/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(UIOptions.None)]
		public UIOptions UIOptions {
			get {
				return this.owner.UIOptions;
			}
			set {
				if (this.owner.UIOptions != value) {
					// Only a real change increments the level, so setting the same value does not
					// force new bindings.
					this.refreshLevel++;
				}

				this.owner.UIOptions = value;
			}
		}

		/// <nodoc/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(DeviceModes.None)]
		public DeviceModes DeviceMode {
			get {
				return this.owner.DeviceMode;
			}
			set {
				// Read at each draw, where it chooses the color mapper.
				this.owner.DeviceMode = value;
			}
		}

		/// <nodoc/>
		[Browsable(false)]
		[DefaultValue(null)]
		[GraphXmlNonSerializable]
		public ICustomBorderDrawer ChartCustomBorderDrawer {
			get { return this.customChartBorderDrawer; }
			set { ((IGraphItem)this.owner).IsDirty = true; this.customChartBorderDrawer = value; }
		}

		/// <nodoc/>
		[Browsable(false)]
		[DefaultValue(null)]
		[GraphXmlNonSerializable]
		public ICustomBorderDrawer AreaCustomBorderDrawer {
			get { return this.customAreaBorderDrawer; }
			set { ((IGraphItem)this.owner).IsDirty = true; this.customAreaBorderDrawer = value; }
		}

		/// <nodoc/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(ColorPalette), "Default")]
		[TypeConverter(typeof(ColorPaletteTypeConverter))]
		public ColorPalette ColorPalette {
			get { return this.owner.ColorPalette; }
			set {
				if (this.owner.ColorPalette != value) {
					this.refreshLevel++;
				}
				this.owner.ColorPalette = value;
			}
		}

		/// <nodoc/>
		[Browsable(false)]
		public bool IsDesignMode {
			get { return this.owner.InDesignMode; }
			set { this.owner.InDesignMode = value; }
		}

		/// <nodoc/>
		public void WriteXml(XmlElement controlNode) {
			Persistence.ToXml(this, controlNode, true);
		}

		/// <nodoc/>
		public void ReadXml(XmlElement controlNode) {
			Persistence.FromXml(this, controlNode);
		}

		/// <nodoc/>
		public void QuickSave(BinaryWriter binWriter) {
			XmlDocument doc = new XmlDocument();
			XmlElement element = doc.CreateElement(ResourceStringTable.GetResourceString(22616));
			doc.AppendChild(element);

			Persistence.ToXml(this, element, true);

			// The stream buffer can be larger than the data, so only Length bytes are written
			// after an Int32 length prefix, which QuickLoad reads back.
			MemoryStream stream = new MemoryStream();
			doc.Save(stream);
			byte[] buffer = stream.GetBuffer();
			int length = (int)stream.Length;
			binWriter.Write(length);
			binWriter.Write(buffer, 0, length);
		}

		/// <nodoc/>
		public void QuickLoad(BinaryReader binReader) {
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading does not fetch external entities or DTDs.
			doc.XmlResolver = null;
			// Reads the Int32 length written by QuickSave and then exactly that many bytes.
			int idl = binReader.ReadInt32();
			MemoryStream stream = new MemoryStream(binReader.ReadBytes(idl));
			doc.Load(stream);

			XmlElement element = doc.FirstChild as XmlElement;

			Persistence.FromXml(this, element);
		}
		#endregion

		#region Clear Invalid Bindings
		/// <nodoc/>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void ClearInvalidBindings() {
			foreach (Series series in this.Series) {
				try {
					// Binding with level 0 checks the series' value members against the current
					// source; on ArgumentException they are reset instead of kept.
					series.BindData(this, 0);
				}
				catch (ArgumentException) {
					series.ResetValueMembers();
				}

				if (series.Tooltip != null) {
					try {
						series.Tooltip.CheckPropertiesValidity();
					}
					catch (ArgumentException) {
						// Uses a different resource text than the DataSource setter uses for the
						// same case.
						series.Tooltip.Format = ResourceStringTable.GetResourceString(22615);
					}
				}

				if (series.Marker != null && series.Marker.Label != null) {
					try {
						series.Marker.Label.CheckPropertiesValidity();
					}
					catch (ArgumentException) {
						series.Marker.Label.Format = ResourceStringTable.GetResourceString(22615);
					}
				}
			}
		}
		#endregion

		/// <nodoc/>
		internal bool DesignTimeFlag {
			get {
				return designTimeFlag;
			}
			set {
				designTimeFlag = value;
			}
		}

		/// <nodoc/>
		private object SqlCommandClone {
			get {
				SqlCommand sq = this.dataSource as SqlCommand;
				// A copy is built only for an SqlCommand with a connection and saved credentials;
				// each read creates a new command and connection that keep only the command text
				// and the connection string with the saved user and password.
				if (sq != null && sq.Connection != null && !this.dataSourceCredentials.HasNoCredentials) {
					SqlConnectionStringBuilder bu = new SqlConnectionStringBuilder(sq.Connection.ConnectionString);
					bu.UserID = this.dataSourceCredentials.UserName;
					bu.Password = this.dataSourceCredentials.Password;
					return new SqlCommand(sq.CommandText, new SqlConnection(bu.ConnectionString));
				}
				return null;
			}
		}

		/// <nodoc/>
		public bool IsDirty {
			get {
				return ((IGraphItem)this.owner).IsDirty;
			}
			set {
				((IGraphItem)this.owner).IsDirty = value;
			}
		}

		/// <nodoc/>
		private class SeriesKey {
			private AxisBase axisX;
			private AxisBase axisY;
			private ChartType chartType;
			/// <summary>
			/// Position of the series group: the series ZOrder, or 0.5 when the area skips layout.
			/// </summary>
			private float zOrder;

			private SeriesKey() {
			}

			/// <nodoc/>
			public SeriesKey(AxisBase axisX, AxisBase axisY, ChartType chartType, float zOrder) {
				this.axisX = axisX;
				this.axisY = axisY;
				this.chartType = chartType;
				this.zOrder = zOrder;
			}

			/// <nodoc/>
			public override bool Equals(object obj) {
				SeriesKey other = obj as SeriesKey;
				if (other != null) {
					// NaN positions compare equal to each other, so keys with NaN ZOrder still
					// find the shared renderer; a non-SeriesKey falls back to reference equality.
					return axisX == other.axisX
						&& axisY == other.axisY
						&& chartType == other.chartType
						&& (zOrder == other.zOrder || float.IsNaN(zOrder) && float.IsNaN(other.zOrder))
						;
				}
				return base.Equals(obj);
			}

			/// <nodoc/>
			public override int GetHashCode() {
				int rv = chartType.GetHashCode() ^ zOrder.GetHashCode();
				if (axisY != null) {
					rv ^= axisY.GetHashCode();
				}
				if (axisY != null) {
					rv ^= axisY.GetHashCode();
				}
				return rv;
			}
		}

		/// <nodoc/>
		public sealed class DataSourceConverter : TypeConverter {
			/// <nodoc/>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
				if (sourceType == typeof(String)) {
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}
			/// <nodoc/>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
				if (destinationType == typeof(string)) {
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}
			/// <nodoc/>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
				// An empty string and a fixed resource text (compared ignoring case) both yield
				// null; otherwise the text names a component in the designer container, or a data
				// set and table split at a separator.
				string str = value as String;
				if (str != null) {
					string v = (string)value;
					int len = v.Length;
					if (len != 0) {
						if (String.Compare(v, ResourceStringTable.GetResourceString(18278), true, culture) != 0) {
							int x = v.IndexOf(ResourceStringTable.GetResourceString(18303));
							if (x == -1) {
								string dsName = v.Trim();

								// The name must belong to a component in the container, and that
								// component must pass the data source check.
								IComponent cdr = context.Container.Components[dsName];
								if (cdr == null) {
									throw new ArgumentException(ResourceStringTable.GetResourceString(18301) + dsName);
								}

								BindingUtil.CheckDataSource(cdr);
								return cdr;
							}
							else {
								// The character just before the separator is dropped as well, and
								// both names are trimmed.
								string dsName = v.Substring(0, x - 1).Trim();
								string cdt = v.Substring(x + 1).Trim();

								DataSet cdu = context.Container.Components[dsName] as DataSet;
								if (cdu == null) {
									throw new ArgumentException(ResourceStringTable.GetResourceString(18206) + dsName);
								}

								DataTable cdv = cdu.Tables[cdt];
								if (cdv == null) {
									throw new ArgumentException(ResourceStringTable.GetResourceString(18210) + cdt);
								}

								return cdv;
							}
						}
						return null;
					}
					return null;
				}

				return base.ConvertFrom(context, culture, value);
			}
			/// <nodoc/>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
				// Null shows a resource text, a table in a sited data set shows the data set name,
				// a separator and the table name, another sited component shows its site name, and
				// anything else shows an empty string.
				if (destinationType == typeof(string)) {
					if (value == null) {
						return ResourceStringTable.GetResourceString(18114);
					}

					DataTable dt = value as DataTable;
					if (dt != null && dt.DataSet != null && dt.DataSet.Site != null) {
						return dt.DataSet.Site.Name + ResourceStringTable.GetResourceString(18142) + dt.TableName;
					}

					if (value is IComponent && ((IComponent)value).Site != null) {
						return ((IComponent)value).Site.Name;
					}
					return "";
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		// Keep track of connection credentials given.
		private struct Credentials {
			private string userName;
			private string password;

			public string UserName {
				get { return this.userName; }
				private set { this.userName = value; }
			}
			public string Password {
				get { return this.password; }
				private set { this.password = value; }
			}
			public Credentials(string userName, string password) {
				// Assigning the whole struct first lets the constructor call the property setters
				// before the fields are assigned.
				this = new Credentials();
				this.UserName = userName;
				this.Password = password;
			}

			/// <summary>
			/// True only when both user name and password are null or empty.
			/// </summary>
			public bool HasNoCredentials {
				get {
					return (string.IsNullOrEmpty(this.UserName) &&
						string.IsNullOrEmpty(this.Password));
				}
			}

			public void ClearCredentials() {
				this.UserName = string.Empty;
				this.Password = string.Empty;
			}
		}



		/// <nodoc/>
		public interface IChartDesigner : IDesigner, IDisposable {
			/// <nodoc/>
			void RaiseChanging();
			/// <nodoc/>
			void RaiseChanged();
		}

		/// <nodoc/>
		[Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public event EventHandler SetDirtyFired {
			add {
				EventHandler d = SetDirty_;
				EventHandler e;

				// Retries until no other thread changed the delegate between the read and the
				// compare-exchange, so concurrent subscriptions are not lost.
				do {
					e = d;
					EventHandler f = (EventHandler)Delegate.Combine(e, value);
					d = System.Threading.Interlocked.CompareExchange(ref SetDirty_, f, e);
				} while (d != e);
			}
			remove {
				EventHandler d = SetDirty_;
				EventHandler e;

				do {
					e = d;
					EventHandler f = (EventHandler)Delegate.Remove(e, value);
					d = System.Threading.Interlocked.CompareExchange(ref SetDirty_, f, e);
				} while (d != e);
			}
		}

		/// <nodoc/>
		public void SetDirty(bool f) {
			// Raises the event only when f is true and there is a subscriber.
			if (f && this.SetDirty_ != null) {
				this.SetDirty_(this, EventArgs.Empty);
			}
		}

		/// <nodoc/>
		public void BeginInit() {
			// While locked, DataSource assignments skip validation; EndInit unlocks and marks the
			// chart dirty so the next draw resyncs.
			this.owner.isLocked = true;
		}

		/// <nodoc/>
		public void EndInit() {
			this.owner.isLocked = false;
			((IGraphItem)this.owner).IsDirty = true;
		}

		/// <nodoc/>
		public void FixReferences() {
			// References to areas, legends and axes that are not members of the current
			// collections are replaced by the members of the same name, so they point at the
			// objects this chart owns.
			foreach (Legend legend in Legends) {
				if (legend.DockArea != null && (!ChartAreas.Contains(legend.DockArea))) {
					legend.DockArea = ChartAreas[legend.DockArea.Name];
				}
			}

			foreach (Title title in Titles) {
				if (title.DockArea != null && (!ChartAreas.Contains(title.DockArea))) {
					title.DockArea = ChartAreas[title.DockArea.Name];
				}
			}

			foreach (Series s in this.Series) {
				if (s.ChartArea != null && (!ChartAreas.Contains(s.ChartArea))) {
					AxisBase x = s.AxisX;
					AxisBase y = s.AxisY;
					// When no area of that name exists the series loses both axes; otherwise each
					// axis is looked up by name in the new area.
					s.ChartArea = ChartAreas[s.ChartArea.Name];
					if (s.ChartArea != null) {
						if (!s.ChartArea.Axes.Contains(x)) {
							s.AxisX = s.ChartArea.Axes[x.Name];
						}
						if (!s.ChartArea.Axes.Contains(y)) {
							s.AxisY = s.ChartArea.Axes[y.Name];
						}
					}
					else {
						s.AxisY = s.AxisX = null;
					}
				}
				if (s.Legend != null && !Legends.Contains(s.Legend)) {
					s.Legend = Legends[s.Legend.Name];
				}
			}

			foreach (ChartArea cha in ChartAreas) {
				foreach (WallRange wr in cha.WallRanges) {
					AxisBase ax = wr.PrimaryAxis;
					if (wr.PrimaryAxis != null && !cha.Axes.Contains(ax)) {
						wr.PrimaryAxis = cha.Axes[ax.Name];
					}

					// Walking backward keeps indexes valid when an adjacent axis with no
					// same-named match is removed.
					int i = wr.AdjacentAxes.Count;
					while (--i >= 0) {
						ax = wr.AdjacentAxes[i];
						if (!cha.Axes.Contains(ax)) {
							if (cha.Axes[ax.Name] != null) {
								wr.AdjacentAxes[i] = cha.Axes[ax.Name];
							}
							else {
								wr.AdjacentAxes.RemoveAt(i);
							}
						}
					}
				}
			}
		}

		/// <nodoc/>
		public void TransferToCore(object engine) {
			// A null argument or one that is not a ChartRenderer2 syncs the chart's own engine;
			// the dirty flag is left as it is.
			this.SyncEngine(engine as ChartRenderer2 ?? coreEngine);
		}

		/// <nodoc/>
		public void Invalidate() {
			// Unlike SetDirty, raises the event without a flag, whenever there is a subscriber.
			if (SetDirty_ != null) {
				SetDirty_(this, EventArgs.Empty);
			}
		}

		/// <nodoc/>
		public void SetTooltipText(string tooltipText) {
		}

		/// <summary>
		/// Null when the collection is empty, otherwise its first item.
		/// </summary>
		internal ChartArea GetFirstChartArea() {
			if (this.ChartAreas.Count <= 0)
				return null;
			else
				return this.ChartAreas[0];
		}

		internal Legend GetFirstLegend() {
			if (this.Legends.Count <= 0)
				return null;
			else
				return this.Legends[0];
		}
	}
}
