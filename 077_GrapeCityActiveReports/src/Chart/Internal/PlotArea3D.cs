/*
 * Lays out and draws a three-dimensional plot area: a world box with three walls, five axes and
 * the series layers, projected onto a 2D rectangle. Prepare runs first on a fixed 100-unit
 * projection. It computes axis ranges from the visible layers' data and prepares the axes, walls
 * and wall ranges. DrawContent then fits the world box into the padded bounds. It repeats axis
 * preparation and layout until the box size settles, then draws in order: observer-facing walls,
 * layers sorted by Z, the remaining walls, the primary axes and the collected markers. The axis
 * and wall properties keep each wall's axis references matched to the current axes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;

using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal {
	internal sealed class PlotArea3D : LayoutElement {
		/// <summary>
		/// Upper bound for the height-to-width ratio of the world box in LayoutWorld; the lower
		/// bound there is 0.05.
		/// </summary>
		private const float HeightRatioLimit = 20f;
		/// <summary>
		/// Smallest width or height LayoutWorld accepts. CalcHeightRatio also uses it as its growth
		/// step when it estimates how projection scales with size.
		/// </summary>
		private const float MinPlotAreaSize = 10f;

		private float rotationAngleX;
		private float rotationAngleY;
		private ProjectionType projection;
		private Wall wallXY;
		private Wall wallYZ;
		private Wall wallZX;
		private ChartAxis axisX;
		private ChartAxis axisY;
		private ChartAxis axisZ;
		private ChartAxis axisX2;
		private ChartAxis axisY2;
		private float directionalLightRatio;
		private LayerCollection layers;
		private AxisRangeCollection wallRanges;
		private bool hideWallsAndAxes;
		private bool noFeetWorld;
		private bool isInvertedXY;
		private Padding padding;
		private Line seriesLine;

		public Padding Padding { get { return this.padding; } set { this.padding = value; } }

		public bool IsInvertedXY { get { return this.isInvertedXY; } set { this.isInvertedXY = value; } }

		public LayerCollection Layers { get { return this.layers; } }

		public ProjectionType Projection { get { return this.projection; } set { this.projection = value; } }

		public float RotationAngleX { get { return this.rotationAngleX; } set { this.rotationAngleX = value; } }

		public float RotationAngleY { get { return this.rotationAngleY; } set { this.rotationAngleY = value; } }

		public float OrthoDX { get { return this.orthoDX; } set { this.orthoDX = value; } }

		public float OrthoDY { get { return this.orthoDY; } set { this.orthoDY = value; } }

		public float PerspectiveRatio { get { return this.perspectiveRatio; } set { this.perspectiveRatio = value; } }

		public float ZDepthRatio { get { return this.zDepthRatio; } set { this.zDepthRatio = value; } }

		public ChartAxis AxisX {
			get {
				return this.axisX;
			}

			set {
				this.axisX = value;
				// Keeps the walls in step: X is Axis1 of the XY wall and Axis2 of the ZX wall,
				// matching how the constructor builds them.
				this.SetWallAxes(this.WallXY, this.axisX, this.axisY);
				this.SetWallAxes(this.WallZX, this.axisZ, this.axisX);
			}
		}

		public ChartAxis AxisY {
			get {
				return this.axisY;
			}

			set {
				this.axisY = value;
				this.SetWallAxes(this.WallXY, this.axisX, this.axisY);
				this.SetWallAxes(this.WallYZ, this.axisY, this.axisZ);
			}
		}

		public ChartAxis AxisX2 {
			get {
				return this.axisX2;
			}

			set {
				this.axisX2 = value;
				// The secondary X axis is SecAxis1 of the XY wall and SecAxis2 of the ZX wall.
				// Each is assigned only when it differs.
				if (this.WallXY.SecAxis1 != this.axisX2) {
					this.WallXY.SecAxis1 = this.axisX2;
				}
				if (this.WallZX.SecAxis2 != this.axisX2) {
					this.WallZX.SecAxis2 = this.axisX2;
				}
			}
		}

		public ChartAxis AxisY2 {
			get {
				return this.axisY2;
			}

			set {
				this.axisY2 = value;
				// The secondary Y axis is SecAxis2 of the XY wall and SecAxis1 of the YZ wall.
				if (this.WallXY.SecAxis2 != this.axisY2) {
					this.WallXY.SecAxis2 = this.axisY2;
				}
				if (this.WallYZ.SecAxis1 != this.axisY2) {
					this.WallYZ.SecAxis1 = this.axisY2;
				}
			}
		}

		public ChartAxis AxisZ {
			get {
				return this.axisZ;
			}

			set {
				this.axisZ = value;
				this.SetWallAxes(this.WallZX, this.axisZ, this.axisX);
				this.SetWallAxes(this.WallYZ, this.axisY, this.axisZ);
			}
		}

		public bool HideWallsAndAxes { get { return this.hideWallsAndAxes; } set { this.hideWallsAndAxes = value; } }

		public bool NoFeetWorld { get { return this.noFeetWorld; } set { this.noFeetWorld = value; } }

		/// <summary>
		/// A null wall is ignored, and each axis is assigned only when it differs from the wall's
		/// current one.
		/// </summary>
		private void SetWallAxes(Wall wall, ChartAxis axis1, ChartAxis axis2) {
			if (wall != null) {
				if (wall.Axis1 != axis1) {
					wall.Axis1 = axis1;
				}
				if (wall.Axis2 != axis2) {
					wall.Axis2 = axis2;
				}
			}
		}

		public Wall WallXY {
			get {
				return this.wallXY;
			}

			set {
				this.wallXY = value;
				// A newly assigned XY wall takes the current X and Y axes as its primaries, and
				// X2/Y2 as SecAxis1/SecAxis2.
				this.SetWallAxes(this.wallXY, this.AxisX, this.AxisY);
				if (this.wallXY != null) {
					if (this.wallXY.SecAxis2 != this.AxisY2) {
						this.wallXY.SecAxis2 = this.AxisY2;
					}
				}
				if (this.wallXY != null && this.wallXY.SecAxis1 != this.AxisX2) {
					this.wallXY.SecAxis1 = this.AxisX2;
				}
			}
		}

		public Wall WallYZ {
			get {
				return this.wallYZ;
			}

			set {
				this.wallYZ = value;
				// A newly assigned YZ wall takes Y and Z, plus Y2 as SecAxis1; its SecAxis2 is
				// left as the wall has it.
				this.SetWallAxes(this.wallYZ, this.AxisY, this.AxisZ);
				if (this.wallYZ != null) {
					if (this.wallYZ.SecAxis1 != this.AxisY2) {
						this.wallYZ.SecAxis1 = this.AxisY2;
					}
				}
			}
		}

		public Wall WallZX {
			get {
				return this.wallZX;
			}

			set {
				this.wallZX = value;
				// A newly assigned ZX wall takes Z and X, plus X2 as SecAxis2; its SecAxis1 is
				// left as the wall has it.
				this.SetWallAxes(this.wallZX, this.AxisZ, this.AxisX);
				if (this.wallZX != null) {
					if (this.wallZX.SecAxis2 != this.AxisX2) {
						this.wallZX.SecAxis2 = this.AxisX2;
					}
				}
			}
		}

		public Line SeriesLine { get { return this.seriesLine; } set { this.seriesLine = value; } }

		/// <summary>
		/// Depth of the world box as a fraction of the smaller of its width and height.
		/// CalcHeightRatio and LayoutWorld use 0 instead when the projection is Orthogonal.
		/// </summary>
		private float zDepthRatio = 0.4f;
		private float perspectiveRatio = 0.5f;
		/// <summary>
		/// Passed to the device as DX and DY in ApplyProjectionSettings.
		/// </summary>
		private float orthoDX = 0.1f;
		private float orthoDY = 0.2f;

		public AxisRangeCollection WallRanges { get { return this.wallRanges; } set { this.wallRanges = value; } }

		public float DirectionalLightRatio { get { return this.directionalLightRatio; } set { this.directionalLightRatio = value; } }

		public bool InfiniteLightSource { get { return this.infiniteLightSource; } set { this.infiniteLightSource = value; } }

		private bool infiniteLightSource = true;

		public Vector3d LightSource { get { return this.lightSource; } set { this.lightSource = value; } }

		private Vector3d lightSource = new Vector3d(1, -1, 100);
		/// <summary>
		/// Both are set by LayoutWorld. DrawContent and DrawAxis read them to place axes, walls and
		/// layers.
		/// </summary>
		private Bar worldBar = Bar.Empty;
		private RectangleF plotRect = RectangleF.Empty;

		public PlotArea3D(IFormatProvider formatProvider) {
			this.layers = new LayerCollection(this);
			// X starts as a category axis; Y, Z and both secondary axes start as LogarithmicAxis
			// instances.
			this.axisX = new CategoryAxis(this, AxisDirection.X, formatProvider);
			this.axisX2 = new LogarithmicAxis(this, AxisDirection.X, formatProvider);
			this.axisY = new LogarithmicAxis(this, AxisDirection.Y, formatProvider);
			this.axisY2 = new LogarithmicAxis(this, AxisDirection.Y, formatProvider);
			this.axisZ = new LogarithmicAxis(this, AxisDirection.Z, formatProvider);

			// Walls are built only after all five axes exist, so their setters can link the
			// secondary axes as well.
			this.WallXY = new Wall(this.AxisX, this.AxisY);
			this.WallYZ = new Wall(this.AxisY, this.AxisZ);
			this.WallZX = new Wall(this.AxisZ, this.AxisX);

			// Secondary axes start hidden, so ReserveAxesSpace reserves nothing for them until
			// they are made visible.
			this.axisX2.Visible = this.axisY2.Visible = false;

			this.wallRanges = new AxisRangeCollection();
		}

		/// <summary>
		/// Recomputes the axis ranges from the layers' data without the projection setup that
		/// Prepare does.
		/// </summary>
		public void CalcAxesMinMax() {
			this.UpdateAxesMinMax();
		}

		public override void Prepare(ProjectionRenderer device) {
			using (new ProjectionRenderer.StateScope(device)) {
				this.ApplyProjectionSettings(device);

				// Fixed 100-unit input and output regions inside the state scope, so preparation
				// does not depend on the layout that DrawContent computes later.
				device.InputRegion = new Bar(100, 100, 100);
				device.OutputRegion = new Rectangle(0, 0, 100, 100);

				// Each primary axis is padded by the width of the visible wall at its start.
				this.axisX.primaryPadding = this.wallZX.Visible ? this.wallZX.Width : 0;
				this.axisY.primaryPadding = this.wallYZ.Visible ? this.wallYZ.Width : 0;
				// Every axis gets a 0 to 1000 world span here; DrawContent resets the spans to the
				// world box dimensions.
				this.axisZ.SetWorldCoords(0, 1000);
				this.axisX.SetWorldCoords(0, 1000);
				this.axisY.SetWorldCoords(0, 1000);
				this.axisX2.SetWorldCoords(0, 1000);
				this.axisY2.SetWorldCoords(0, 1000);

				// Ranges must be known before the outer-label flags below, which compare positions
				// against the cross axis Min and Max.
				this.UpdateAxesMinMax();

				// An axis gets outer labels when its Position is set, lies within the cross axis
				// range, and differs from the cross axis Min.
				this.axisX.hasOuterLabels = !double.IsNaN(this.axisX.Position)
					&& ChartUtilities.IsValueBetween(this.axisX.Position, this.axisY.Min, this.axisY.Max)
					&& this.axisX.Position != this.axisY.Min;
				this.axisY.hasOuterLabels = !double.IsNaN(this.axisY.Position)
					&& ChartUtilities.IsValueBetween(this.axisY.Position, this.axisX.Min, this.axisX.Max)
					&& this.axisY.Position != this.axisX.Min;
				// Secondary axes use IsBetween, which accepts bounds in either order, and exclude
				// the cross axis Max instead of its Min.
				this.axisX2.hasOuterLabels = !double.IsNaN(this.axisX2.Position)
					&& this.IsBetween(this.axisX2.Position, this.axisY2.Min, this.axisY2.Max)
					&& this.axisX2.Position != this.axisY2.Max;
				this.axisY2.hasOuterLabels = !double.IsNaN(this.axisY2.Position)
					&& this.IsBetween(this.axisY2.Position, this.axisX2.Min, this.axisX2.Max)
					&& this.axisY2.Position != this.axisX2.Max;

				this.axisX2.flipAnchorOnMeasure = true;
				this.axisY2.flipAnchorOnMeasure = true;

				this.axisX.Prepare(device);
				this.axisX2.Prepare(device);
				this.axisY.Prepare(device);
				this.axisY2.Prepare(device);
				this.axisZ.Prepare(device);

				this.wallXY.Prepare(device);
				this.wallYZ.Prepare(device);
				this.wallZX.Prepare(device);

				// Each wall range is prepared against the same 100-unit projection as the walls.
				foreach (AxisRange wallRange in this.wallRanges) {
					wallRange.Prepare(device);
				}
			}

			// Runs after the state scope has closed, so the base sees the device settings as they
			// were before this call.
			base.Prepare(device);
		}

		/// <summary>
		/// Inclusive and order-agnostic: IsBetween(5, 10, 0) is true, and so is IsBetween(0, 10,
		/// 0).
		/// </summary>
		private bool IsBetween(double value, double bound1, double bound2) {
			return Math.Min(bound1, bound2) <= value && value <= Math.Max(bound1, bound2);
		}

		private void ApplyProjectionSettings(ProjectionRenderer device) {
			device.RotationAngleX = this.RotationAngleX;
			device.RotationAngleY = this.RotationAngleY;
			device.DX = this.orthoDX;
			device.DY = this.orthoDY;
			device.PerspectiveRatio = this.PerspectiveRatio;
			device.Projection = this.projection;
			device.DirectionalLightRatio = this.directionalLightRatio;
			device.InfiniteLightSource = this.infiniteLightSource;
			device.LightSource = this.lightSource;
			// Inverting XY switches the device to a left-handed world.
			device.LeftHandWorld = this.isInvertedXY;
		}

		/// <summary>
		/// Per-axis gathering result. DataProxies holds distinct series data objects, and
		/// ProxyIndexToLayerMap maps a proxy's index to a layer that supplied it.
		/// </summary>
		private class AxisSeriesData {
			public SeriesDataCollection DataProxies = new SeriesDataCollection();
			public Hashtable ProxyIndexToLayerMap = new Hashtable();
		}

		/// <summary>
		/// Fills axisData with one AxisSeriesData per auto-scaled axis of each visible layer.
		/// Layers whose two axes are both fixed are skipped entirely.
		/// </summary>
		private void CollectAxisData(Hashtable axisData) {
			foreach (SeriesView layer in this.Layers) {
				if (!layer.Visible) {
					continue;
				}
				if (layer.AxisX.AutoScale == AutoScaleType.None && layer.AxisY.AutoScale == AutoScaleType.None) {
					continue;
				}

				ArrayList axes = new ArrayList(2);
				if (layer.AxisX.AutoScale != AutoScaleType.None) {
					axes.Add(layer.AxisX);
				}

				if (layer.AxisY.AutoScale != AutoScaleType.None) {
					axes.Add(layer.AxisY);
				}

				foreach (ChartAxis axis in axes) {
					// The X axis reads the renderer's X value indexes and every other axis its Y
					// value indexes.
					SeriesIndexes seriesIndex = (axis == layer.AxisX) ? SeriesIndexes.XValue : SeriesIndexes.YValue;
					if (!axisData.Contains(axis)) {
						axisData.Add(axis, new AxisSeriesData());
					}

					AxisSeriesData dataInfo = axisData[axis] as AxisSeriesData;
					foreach (ChartSeries2 series in layer.Renderer.GetFilteredSeriesColl()) {
						// A series with fewer data sets than the renderer's Count index is
						// skipped.
						if (series.SeriesSet.Count < layer.Renderer.SeriesIndex(SeriesIndexes.Count)) {
							continue;
						}

						int[] xyIndexes = layer.Renderer.SeriesIndexA(seriesIndex);
						// Without value indexes only a category axis proceeds, using a one-element
						// array whose index is 0, so it reads the first data set.
						if (xyIndexes == null) {
							if (!(axis is CategoryAxis)) {
								continue;
							}
							xyIndexes = new int[1];
						}

						foreach (int index in xyIndexes) {
							AggregatableSeriesData seriesData = series.SeriesSet[index];
							// Deduplicates by IndexOf, so data shared by several layers is
							// measured once.
							int proxyIndex = dataInfo.DataProxies.IndexOf(seriesData);
							if (proxyIndex < 0) {
								proxyIndex = dataInfo.DataProxies.Add(seriesData);
							}

							// When several layers share a proxy, the last one visited owns it;
							// UpdateAxesMinMax measures the proxy with that layer's renderer.
							dataInfo.ProxyIndexToLayerMap[proxyIndex] = layer;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rounds a positive value to 1, 2, 5 or 10 times a power of ten and returns that factor in
		/// multiplier. Non-positive input yields 1 with multiplier 1.
		/// </summary>
		private double NiceNumber(double value, bool round, out int multiplier) {
			if (value <= 0.0) {
				multiplier = 1;
				return 1;
			}
			// For 37: exponent 1 and fraction 3.7. Rounding gives 5, while the ceiling mode (round
			// false) also gives 5, so the result is 50 with multiplier 5. For 84, round false
			// gives 10, so 100.
			int exponent = (int)Math.Floor(Math.Log10(value));
			double fraction = value / Math.Pow(10.0, exponent);

			double nice;

			if (round) {
				if (fraction < 1.5) {
					nice = 1.0;
				} else if (fraction < 3.0) {
					nice = 2.0;
				} else if (fraction < 7.0) {
					nice = 5.0;
				} else {
					nice = 10.0;
				}
			} else {
				if (fraction <= 1) {
					nice = 1.0;
				} else if (fraction <= 2) {
					nice = 2.0;
				} else if (fraction <= 5) {
					nice = 5.0;
				} else {
					nice = 10.0;
				}
			}

			multiplier = (int)nice;
			return nice * Math.Pow(10.0, exponent);
		}

		/// <summary>
		/// Picks a nice step from the data span and the axis tick count, snaps the range outward to
		/// that step, and derives a label format and scale.
		/// </summary>
		private void ApplySmartLabels(LogarithmicAxis axis, double min, double max) {
			int rangeMultiplier;
			int nTicks = axis.NTicks;

			var range = NiceNumber(max - min, false, out rangeMultiplier);
			// With min 3, max 87 and 5 ticks: the range NiceNumber(84) is 100, and the step
			// NiceNumber(25, round) is 20 with multiplier 2. So the minor step is 10 and the axis
			// runs 0 to 100.
			var step = NiceNumber(range / (nTicks - 1), true, out int stepMultiplier);
			if (axis.MajorTick != null) {
				axis.MajorTick.Step = step;
			}

			if (axis.MinorTick != null) {
				axis.MinorTick.Step = step / stepMultiplier;
			}

			axis.ActualMin = Math.Floor(min / step) * step;
			axis.ActualMax = Math.Ceiling(max / step) * step;

			double scale = 1.0;
			// Steps below 0.01 or above 100 are labelled in units of a power of ten. For a step of
			// 0.0002 the scale is 0.001.
			if (Math.Abs(Math.Log10(step)) > 2) {
				scale = Math.Pow(10, Math.Ceiling(Math.Log10(step)));
			}

			// Counts the decimals needed for step/scale: a step of 0.05 gives 2 ("0.##"), 0.0002
			// scaled gives 0.2 and 1 ("0.#"), and 20 gives 0 ("0"). At most 9 '#' are appended.
			int decimals = (int)(Math.Max(-Math.Floor(Math.Log10(step / scale)), 0));
			StringBuilder sb = new StringBuilder("0");
			if (decimals > 0) {
				sb.Append('.');
				sb.Append('#', Math.Min(decimals, 9));
			}

			axis.LabelFormat = "{0:" + sb.ToString() + "}";
			axis.LabelScale = scale;
		}

		/// <summary>
		/// Computes ActualMin and ActualMax for every auto-scaled axis from the data
		/// CollectAxisData gathers. Ends whose AutoScale flag is off keep their current values.
		/// </summary>
		private void UpdateAxesMinMax() {
			Hashtable hashTable = new Hashtable(4);
			this.CollectAxisData(hashTable);
			foreach (ChartAxis axis in hashTable.Keys) {
				AxisSeriesData dataInfo = hashTable[axis] as AxisSeriesData;
				double min = double.MaxValue;
				double max = double.MinValue;
				// A category axis spans 0 to the largest data count. If Fill or Funnel renderers
				// precede every other layer, it spans 0 to 1 instead.
				if (axis is CategoryAxis) {
					bool hasCategoryData = false;
					max = (min = 0.0);
					// Stops at the first layer that is not a Fill or Funnel renderer; layer
					// visibility is not checked here.
					foreach (SeriesView axisLayer in this.Layers) {
						if (axisLayer.Renderer is FillRenderer || axisLayer.Renderer is FunnelLayerBase) {
							min = 0.0;
							max = 1.0;
						} else {
							hasCategoryData = true;
							break;
						}
					}

					if (hasCategoryData) {
						foreach (AggregatableSeriesData current in dataInfo.DataProxies) {
							max = Math.Max(max, current.Count);
						}
					}

					if ((axis.AutoScale & AutoScaleType.Min) == AutoScaleType.None) {
						min = axis.ActualMin;
					}

					if ((axis.AutoScale & AutoScaleType.Max) == AutoScaleType.None) {
						max = axis.ActualMax;
					}

					axis.ActualMin = min;
					// Max never falls below min, so a fixed Min above the data still gives a valid
					// range.
					axis.ActualMax = Math.Max(min, max);
				} else {
					// A value axis tracks extremes per layer so that stacked layers can sum their
					// data while other layers take plain minima and maxima.
					Hashtable minByLayer = new Hashtable(this.Layers.Count);
					Hashtable maxByLayer = new Hashtable(this.Layers.Count);
					bool hasValueLayers = false;
					double defaultMin = 0.0;
					double defaultMax = 0.0;
					foreach (SeriesView axisLayer in this.Layers) {
						if (axisLayer.Renderer is FillRenderer || axisLayer.Renderer is FunnelLayerBase) {
							defaultMin = 0.0;
							defaultMax = 1.0;
						} else if (!(axisLayer.Renderer is AreaSeries) && !(axisLayer.Renderer is BarSeriesViewBase) && !(axisLayer.Renderer is StackedChartRenderer) || axisLayer.Renderer is FunnelRangeLayer) {
							minByLayer[axisLayer] = double.MaxValue;
							maxByLayer[axisLayer] = double.MinValue;
							hasValueLayers = true;
						} else {
							// Area, bar and stacked layers start at zero, so their axis includes
							// the baseline.
							minByLayer[axisLayer] = (maxByLayer[axisLayer] = 0.0);
							hasValueLayers = true;
						}
					}

					for (int i = 0; i < dataInfo.DataProxies.Count; i++) {
						double proxyMin;
						double proxyMax;
						SeriesView axisLayer = dataInfo.ProxyIndexToLayerMap[i] as SeriesView;
						// Proxies owned by Fill or Funnel layers have no entry here and are
						// skipped.
						if (!minByLayer.ContainsKey(axisLayer)) {
							continue;
						}
						IMinMaxCalculator minMaxCalculator = axisLayer.Renderer as IMinMaxCalculator;
						if (minMaxCalculator != null) {
							minMaxCalculator.CalcMinMaxValue(dataInfo.DataProxies[i], out proxyMin, out proxyMax);
						} else {
							dataInfo.DataProxies[i].CalcMinMaxValue(out proxyMin, out proxyMax);
						}
						// A stacked layer adds negative minima and positive maxima. Proxies (-2,
						// 5) and (-1, 3) give a range of -3 to 8.
						if (axisLayer.Renderer is StackedChartRenderer) {
							if (proxyMin < 0) {
								minByLayer[axisLayer] = (double)minByLayer[axisLayer] + (double)proxyMin;
							}
							if (proxyMax > 0) {
								maxByLayer[axisLayer] = (double)maxByLayer[axisLayer] + (double)proxyMax;
							}
						} else {
							minByLayer[axisLayer] = Math.Min((double)minByLayer[axisLayer], proxyMin);
							maxByLayer[axisLayer] = Math.Max((double)maxByLayer[axisLayer], proxyMax);
						}
					}

					// With only Fill or Funnel layers, the range starts from their 0 to 1 default.
					if (!hasValueLayers) {
						min = defaultMin;
						max = defaultMax;
					}

					foreach (double value in minByLayer.Values) {
						min = Math.Min(min, value);
					}

					foreach (double value2 in maxByLayer.Values) {
						max = Math.Max(max, value2);
					}

					// A layer with no measured data leaves its extremes in place, which can make
					// min exceed max; both then become 0.
					if (min > max) {
						min = (max = 0.0);
					}

					// Pads the range by 1% on each side, but a zero minimum stays at zero. For 0
					// to 200: margin 2, giving 0 to 202.
					double margin = Math.Abs(max - min) * 0.01;
					if (min != 0.0) {
						min -= margin;
					}

					max += margin;

					if ((axis.AutoScale & AutoScaleType.Min) == AutoScaleType.None) {
						min = axis.ActualMin;
					}

					if ((axis.AutoScale & AutoScaleType.Max) == AutoScaleType.None) {
						max = axis.ActualMax;
					}

					if ((axis.AutoScale & AutoScaleType.SmartLabels) != AutoScaleType.None) {
						this.ApplySmartLabels(axis as LogarithmicAxis, min, max);
					} else {
						double step = 1.0;

						// Without smart labels the ends snap outward to the major step, or to 1
						// when it is unset. For 202 with step 50, the max becomes 250.
						if (axis.MajorTick != null && axis.MajorTick.Step > 0.0) {
							step = axis.MajorTick.Step;
						}

						axis.ActualMin = Math.Floor(min / step) * step;
						axis.ActualMax = Math.Ceiling(max / step) * step;
					}
				}
			}

			hashTable.Clear();
		}

		/// <summary>
		/// Requests a fixed 50 by 50 regardless of content; the layout base sizes the area from
		/// there.
		/// </summary>
		protected override SizeF MeasureContent(ProjectionRenderer device) {
			return new SizeF(50f, 50f);
		}

		/// <summary>
		/// Estimates the width-to-height proportion at which the projected box fills bounds. It
		/// makes two correction passes that compare the projection at the current size with one 10
		/// units larger.
		/// </summary>
		private float CalcHeightRatio(ProjectionRenderer device, RectangleF bounds) {
			RectangleF rect = bounds;
			for (int i = 0; i < 2; ++i) {
				int width = (int)rect.Width;
				int height = (int)rect.Height;
				// Depth is a fraction of the smaller side except in Orthogonal projection, where
				// it is zero.
				float depth = this.Projection != ProjectionType.Orthogonal ? this.ZDepthRatio : 0f;

				Bar bar = new Bar(width, height, (int)(depth * Math.Min(width, height)));
				device.InputRegion = bar;
				device.OutputRegion = Rectangle.Ceiling(rect);
				RectangleF projected = this.GetProjectedBounds(device, bar);

				Bar grownBar = new Bar(width + 10, height + 10, (int)(depth * (10 + Math.Min(width, height))));
				RectangleF grown = this.GetProjectedBounds(device, grownBar);

				// For a bounds width of 200, a projected width of 150 and a grown projected width
				// of 160: (200-150)/10.001*10 gives 49, so the width becomes 249. The 0.001 keeps
				// the divisor nonzero.
				rect.Width += (int)((bounds.Width - projected.Width) / (grown.Width - projected.Width + 0.001f) * MinPlotAreaSize);
				rect.Height += (int)((bounds.Height - projected.Height) / (grown.Height - projected.Height + 0.001f) * MinPlotAreaSize);
			}

			// A zero width gives a ratio of 1 instead of dividing by it.
			if (rect.Width == 0) {
				return 1f;
			}

			return rect.Height / rect.Width;
		}

		/// <summary>
		/// Sizes the world box for bounds after axis space is reserved. It scales the output
		/// rectangle uniformly so the projected box fits and is centred on the tighter axis. It
		/// returns false when any stage is under MinPlotAreaSize.
		/// </summary>
		private bool LayoutWorld(ProjectionRenderer device, RectangleF bounds) {
			this.ReserveAxesSpace(device, ref bounds);
			if (bounds.Width < MinPlotAreaSize || bounds.Height < MinPlotAreaSize) {
				return false;
			}

			float depthRatio = this.Projection != ProjectionType.Orthogonal ? this.ZDepthRatio : 0f;
			float heightRatio = this.CalcHeightRatio(device, bounds);

			// The ratio is clamped to 0.05 through 20 before it sets the box height.
			heightRatio = Math.Min(Math.Max(heightRatio, 0.05f), HeightRatioLimit);
			using (new ProjectionRenderer.StateScope(device)) {
				float width2 = bounds.Width;

				// For a width of 400 and a ratio of 0.75, the box is 400 by 300 by 300 times the
				// depth ratio.
				this.worldBar = new Bar((int)width2, (int)(width2 * heightRatio), (int)(Math.Min(width2, width2 * heightRatio) * depthRatio));

				this.plotRect = bounds;
				device.InputRegion = this.worldBar;
				device.OutputRegion = Rectangle.Ceiling(this.plotRect);

				RectangleF projected = this.GetProjectedBounds(device, this.worldBar);
				if (projected.Width < MinPlotAreaSize || projected.Height < MinPlotAreaSize) {
					return false;
				}

				// For bounds 400 by 300 and a projection 500 by 300: s is 0.8 and t is 1. The
				// height shrinks to 240, centred, and the rectangle scales by 0.8.
				float s = bounds.Width / projected.Width;
				float t = bounds.Height / projected.Height;

				RectangleF fitted = bounds;
				if (s > t) {
					float width3 = fitted.Width * t / s;
					fitted.Inflate((0f - (fitted.Width - width3)) / 2f, 0);
				} else {
					float height = fitted.Height * s / t;
					fitted.Inflate(0, (0f - (fitted.Height - height)) / 2f);
				}

				// Shifts the output rectangle so the projected box's top-left corner lands on the
				// fitted rectangle's corner. The projection is scaled uniformly by the smaller of
				// s and t about the rectangle's corner, so the box's offset from it scales too.
				this.plotRect.X = fitted.X - Math.Min(s, t) * (projected.X - this.plotRect.X);
				this.plotRect.Y = fitted.Y - Math.Min(s, t) * (projected.Y - this.plotRect.Y);
				this.plotRect.Width *= Math.Min(s, t);
				this.plotRect.Height *= Math.Min(s, t);
			}

			// Success requires the final rectangle to exceed the minimum in both dimensions.
			if (this.plotRect.Width > MinPlotAreaSize) {
				return this.plotRect.Height > MinPlotAreaSize;
			}

			return false;
		}

		/// <summary>
		/// Projects the front face at z 0 and the back face at the box depth, then returns the 2D
		/// bounding box of the eight corners. It leaves the device plane at the back face.
		/// </summary>
		private RectangleF GetProjectedBounds(ProjectionRenderer device, Bar bar) {
			// With NoFeetWorld, the output region itself counts as the projected bounds, so
			// LayoutWorld applies no scaling.
			if (this.NoFeetWorld) {
				return device.OutputRegion;
			}

			Vector3d origin = Vector3d.Zero;
			// A degenerate output region yields an empty rectangle, which LayoutWorld rejects as
			// too small.
			if (device.OutputRegion.Width <= 1 || device.OutputRegion.Height <= 1) {
				return RectangleF.Empty;
			}

			PointF[] front = new PointF[4] {
				new PointF(origin.X, origin.Y),
				new PointF(origin.X + bar.Width, origin.Y),
				new PointF(origin.X + bar.Width, origin.Y + bar.Height),
				new PointF(origin.X, origin.Y + bar.Height)
			};

			PointF[] back = front.Clone() as PointF[];
			device.SetPlane(Vector3d.UnitZ * origin.Z, Vector3d.UnitX, Vector3d.UnitY);
			front = device.TransformPoints(front);
			device.SetPlane(Vector3d.UnitZ * (origin.Z + bar.Depth), Vector3d.UnitX, Vector3d.UnitY);
			back = device.TransformPoints(back);

			PointF[] corners = new PointF[8];
			front.CopyTo(corners, 0);
			back.CopyTo(corners, 4);

			float minX = float.MaxValue;
			float maxX = float.MinValue;
			float minY = float.MaxValue;
			float maxY = float.MinValue;
			foreach (PointF pointF in corners) {
				minX = Math.Min(minX, pointF.X);
				maxX = Math.Max(maxX, pointF.X);
				minY = Math.Min(minY, pointF.Y);
				maxY = Math.Max(maxY, pointF.Y);
			}

			return new RectangleF(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Shrinks bounds by the space each visible axis needs for labels and ticks. Each side also
		/// gets at least the largest label margin of any visible axis.
		/// </summary>
		private void ReserveAxesSpace(ProjectionRenderer device, ref RectangleF bounds) {
			// A degenerate output region leaves bounds unchanged.
			if (device.OutputRegion.Width <= 1 || device.OutputRegion.Height <= 1) {
				return;
			}

			float top = 0f;
			float bottom = 0f;
			float left = 0f;
			float right = 0f;

			if (!this.hideWallsAndAxes) {
				float marginTop = 0f;
				float marginBottom = 0f;
				float marginLeft = 0f;
				float marginRight = 0f;

				ChartAxis[] axes = new ChartAxis[4] {
					this.AxisX,
					this.AxisY,
					this.AxisX2,
					this.AxisY2
				};

				foreach (ChartAxis axis in axes) {
					if (!axis.Visible) {
						continue;
					}

					// Pairs each axis with its cross axis: X with Y, X2 with Y2, and the reverse.
					ChartAxis crossAxis = (axis == this.AxisX) ? this.AxisY : ((axis == this.AxisX2) ? this.AxisY2 : ((axis == this.AxisY) ? this.AxisX : ((axis != this.AxisY2) ? null : this.AxisX2)));
					bool isSecondary = axis == this.AxisX2 || axis == this.axisY2;
					if (axis.AxisWorldVector == Vector3d.UnitX) {
						// A reversed cross axis or a secondary axis moves labels to the opposite
						// side. A primary X axis with an unreversed Y reserves at the bottom, and
						// X2 in the same case at the top.
						if (crossAxis.Reversed ^ isSecondary) {
							top += axis.reservedExtent;
						} else {
							bottom += axis.reservedExtent;
						}

						if (axis.Reversed) {
							left += this.GetTickSpace(axis);
						} else {
							right += this.GetTickSpace(axis);
						}
					} else if (axis.AxisWorldVector == Vector3d.UnitY) {
						if (crossAxis.Reversed ^ isSecondary) {
							right += axis.reservedExtent;
						} else {
							left += axis.reservedExtent;
						}

						if (!axis.Reversed) {
							// For vertical axes, tick space is truncated to whole units before it
							// is added.
							top += (int)this.GetTickSpace(axis);
						} else {
							bottom += (int)this.GetTickSpace(axis);
						}
					}

					marginLeft = Math.Max(marginLeft, axis.labelMargins.Left);
					marginRight = Math.Max(marginRight, axis.labelMargins.Right);
					marginTop = Math.Max(marginTop, axis.labelMargins.Top);
					marginBottom = Math.Max(marginBottom, axis.labelMargins.Bottom);
				}

				// Margins are combined by maximum, not added to the reserved extents.
				left = Math.Max(left, marginLeft);
				right = Math.Max(right, marginRight);
				top = Math.Max(top, marginTop);
				bottom = Math.Max(bottom, marginBottom);

				// Moves the origin by the left and top reserves and shrinks the size by both sides
				// of each.
				bounds.Offset(left, top);
				bounds.Width -= left + right;
				bounds.Height -= top + bottom;
			}
		}

		/// <summary>
		/// Only primary axes get tick space: 5.7 times the larger of the line weight and 2. A
		/// weight of 1 gives 11.4.
		/// </summary>
		private float GetTickSpace(ChartAxis axis) {
			float space = 0f;
			if (axis.IsPrimary) {
				space = 3f * Math.Max(axis.Line.Weight, 2);
			}

			return space * 1.9f;
		}

		protected override void DrawContent(ProjectionRenderer device) {
			base.DrawContent(device);
			// The device state is captured here and restored in finally, however the method exits.
			object savedState = device.SavedState;
			bool viewportSet = false;
			try {
				this.ApplyProjectionSettings(device);

				// Plot rectangle: the element bounds inset by the padding.
				RectangleF pr = new RectangleF(this.boundRect.Left + this.Padding.Left, this.boundRect.Top + this.Padding.Top, this.boundRect.Width - this.Padding.Horizontal, this.boundRect.Height - this.Padding.Vertical);
				if (!this.LayoutWorld(device, pr)) {
					return;
				}

				this.axisX2.flipAnchorOnMeasure = true;
				this.axisY2.flipAnchorOnMeasure = true;

				// With XY inverted, the X axis runs along the box height and Y along its width.
				float old_width = (!this.isInvertedXY) ? this.worldBar.Width : this.worldBar.Height;
				float old_height = (!this.isInvertedXY) ? this.worldBar.Height : this.worldBar.Width;
				float new_width;
				float new_height;

				// Label sizes depend on axis length, and reserved space depends on label sizes. So
				// each pass lays the axes out over the current box and re-lays the world, until
				// neither side changes by more than 1 unit.
				do {
					new_width = old_width;
					new_height = old_height;

					this.axisX.SetWorldCoords(0, old_width);
					this.axisY.SetWorldCoords(0, old_height);
					this.axisX2.SetWorldCoords(0, old_width);
					this.axisY2.SetWorldCoords(0, old_height);
					this.axisZ.SetWorldCoords(0, this.worldBar.Depth);
					this.axisX.Prepare(device);
					this.axisY.Prepare(device);
					this.axisX2.Prepare(device);
					this.axisY2.Prepare(device);
					this.axisZ.Prepare(device);
					this.LayoutWorld(device, pr);

					old_width = (!this.isInvertedXY) ? this.worldBar.Width : this.worldBar.Height;
					old_height = (!this.isInvertedXY) ? this.worldBar.Height : this.worldBar.Width;
				} while (Math.Abs(new_width - old_width) > 1f || Math.Abs(new_height - old_height) > 1f);

				// Axes with outer labels are offset to where their Position falls on the cross
				// axis in world units.
				if (this.axisX.hasOuterLabels) {
					this.axisX._axisOffset = this.axisY.ToWorldFromValue(this.axisX.Position);
				}

				if (this.axisY.hasOuterLabels) {
					this.axisY._axisOffset = this.axisX.ToWorldFromValue(this.axisY.Position);
				}

				if (this.axisX2.hasOuterLabels) {
					this.axisX2._axisOffset = this.axisY2.ToWorldFromValueForSecondAxis(this.axisX2.Position);
				}

				if (this.axisY2.hasOuterLabels) {
					this.axisY2._axisOffset = this.axisX2.ToWorldFromValueForSecondAxis(this.axisY2.Position);
				}

				device.InputRegion = this.worldBar;
				device.OutputRegion = Rectangle.Ceiling(this.plotRect);

				if (!this.hideWallsAndAxes) {
					// The wall ranges are attached to all three walls only for the first wall
					// pass, then detached below, so they are drawn once.
					this.wallYZ.axisRanges = this.wallXY.axisRanges = this.wallZX.axisRanges = this.wallRanges;
					// Walls whose plane faces the observer are drawn before the layers, so the
					// layers paint over them. The XY wall also brings the secondary axes, drawn
					// reversed.
					if (PlotArea3D.IsPlaneOrientedToFace(device, this.wallXY)) {
						this.wallXY.DrawAll(device);
						this.DrawAxis(device, this.axisX2, this.axisY, reverse: true);
						this.DrawAxis(device, this.axisY2, this.axisX, reverse: true);
					}

					if (PlotArea3D.IsPlaneOrientedToFace(device, this.wallZX)) {
						this.wallZX.DrawAll(device);
					}

					if (PlotArea3D.IsPlaneOrientedToFace(device, this.wallYZ)) {
						this.wallYZ.DrawAll(device);
					}

					Wall yzWall = this.wallYZ;
					Wall xyWall = this.wallXY;
					Wall zxWall = this.wallZX;
					AxisRangeCollection noRanges = null;
					zxWall.axisRanges = null;
					yzWall.axisRanges = xyWall.axisRanges = noRanges;
				}

				// Layers are clipped to the padded plot rectangle, or to the full bounds with
				// NoFeetWorld.
				device.SetViewport(this.NoFeetWorld ? this.boundRect : pr);
				viewportSet = true;
				ArrayList visibleLayers = new ArrayList();
				foreach (SeriesView layer in this.layers) {
					if (layer.Visible) {
						visibleLayers.Add(layer);
					}
				}

				// Layers draw in ascending Z, so nearer layers paint over farther ones.
				visibleLayers.Sort(new SeriesView.SeriesZComparer(accending: true));
				float lastZ = 0f;
				RenderContext context = new RenderContext
				{
					device = device,
					zScale = this.worldBar.Depth
				};

				foreach (SeriesView layer in visibleLayers) {
					// zPos is the Z step from the previous layer. Layers at 0.2 and 0.5 get 0.2
					// and then 0.3, in units scaled by the box depth.
					context.zPos = layer.Z - lastZ;
					layer.Draw(ref context);
					lastZ = layer.Z;
				}

				// With padding, the remaining walls and axes are drawn across the whole bounds
				// rather than the padded rectangle.
				if (!this.NoFeetWorld && (this.Padding.Horizontal > 0 || this.Padding.Vertical > 0)) {
					device.BeginRender();
					device.SetViewport(this.boundRect);
				}

				// Walls not facing the observer are drawn after the layers, over them.
				if (!this.hideWallsAndAxes) {
					if (!PlotArea3D.IsPlaneOrientedToFace(device, this.wallXY)) {
						this.wallXY.DrawAll(device);
						this.DrawAxis(device, this.axisX2, this.axisY, reverse: true);
						this.DrawAxis(device, this.axisY2, this.axisX, reverse: true);
					}

					if (!PlotArea3D.IsPlaneOrientedToFace(device, this.wallZX)) {
						this.wallZX.DrawAll(device);
					}

					if (!PlotArea3D.IsPlaneOrientedToFace(device, this.wallYZ)) {
						this.wallYZ.DrawAll(device);
					}
				}

				// Primary axes draw last among walls and axes, above everything except markers.
				this.DrawAxis(device, this.axisX, this.axisY, reverse: false);
				this.DrawAxis(device, this.axisY, this.axisX, reverse: false);

				// Markers gathered by the layers draw on top of everything, and their stored
				// positions are then released.
				foreach (MarkerLayer markerLayer in context.MarkerLayers) {
					markerLayer.Draw(context.device);
					markerLayer.ReleaseMarkerPositions();
				}
			} catch (Exception ex) {
				// A NotEnoughSpaceException ends drawing quietly, leaving whatever has been drawn
				// so far; any other exception propagates.
				if (!(ex is NotEnoughSpaceException)) {
					throw;
				}
			} finally {
				// BeginRender runs only when a viewport was set above, and the saved state is then
				// restored.
				if (viewportSet) {
					device.BeginRender();
				}

				device.SavedState = savedState;
			}
		}

		/// <summary>
		/// Draws one axis on a plane spanned by its own world vector and its cross axis vector.
		/// With reverse, IsAxisInside is flipped for this draw only and restored after.
		/// </summary>
		private void DrawAxis(ProjectionRenderer device, ChartAxis axis, ChartAxis crossAxis, bool reverse) {
			if (this.hideWallsAndAxes) {
				return;
			}

			if (axis == null || crossAxis == null) {
				return;
			}

			if (reverse) {
				axis.IsAxisInside = !axis.IsAxisInside;
			}

			// Primary axes sit on the plane at the box's back depth. Unless XY is inverted, X2 is
			// offset by the box height and Y2 by the box width; inversion swaps the two.
			Vector3d origin = axis != this.axisX2 && axis != this.axisY2 ? Vector3d.UnitZ * this.worldBar.Depth : ((axis == this.axisX2 ^ this.isInvertedXY) ? (Vector3d.UnitY * this.worldBar.Height) : (Vector3d.UnitX * this.worldBar.Width));
			// The cross vector is negated when the axis is not inside, which turns its labels and
			// ticks to the other side.
			device.SetPlane(origin, axis.AxisWorldVector, crossAxis.AxisWorldVector * ((!axis.IsAxisInside) ? (-1) : 1));
			axis.DrawAll(device);
			if (reverse) {
				axis.IsAxisInside = !axis.IsAxisInside;
			}
		}

		/// <summary>
		/// Tests whether the plane through the origin, spanned by the wall's two axis vectors,
		/// faces the observer in the current projection.
		/// </summary>
		public static bool IsPlaneOrientedToFace(ProjectionRenderer device, Wall wall) {
			return device.IsPlaneOrientedToObserver(Vector3d.Zero, wall.Axis1.AxisWorldVector, wall.Axis2.AxisWorldVector);
		}

		/// <summary>
		/// Fixed stretch factors for the layout base; horizontally the area is twice as elastic as
		/// vertically.
		/// </summary>
		public override float VerticalElasticity {
			get { return 1f; }
		}

		public override float HorizontalElasticity {
			get { return 2f; }
		}
	}
}
