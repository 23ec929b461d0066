/*
 * Models a 3D chart plot area: projection and lighting settings, an X axis, a hidden secondary X
 * axis, a Z axis and a list of Y axes, three walls, layers, wall ranges and reference lines, all
 * taken through measure, layout and draw. Prepare rebuilds the cached layer order, derives axis
 * ranges from the visible layers' series, places each axis against its partner axis, then prepares
 * every child element. SetBoundRect reserves label space and fits a world box into what is left by
 * projecting its corners, which fills worldSize and plotBounds, and then lays out each axis over
 * that world box. Draw reads worldSize and plotBounds, so it depends on SetBoundRect having run;
 * it draws walls, then layers from back to front, then axes, and restores the device clip and
 * state afterwards.
 */
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Several members index AxesY[0] or call AxesY.First(), so Prepare, SetBoundRect and
	/// GetProjectedBounds need at least one Y axis to have been added.
	/// </summary>
	internal sealed class ChartScene3D : ChartElement
	{
		/// <summary>
		/// Written by CalcPlotBounds in the coordinates of the rectangle given to SetBoundRect;
		/// Draw moves a copy by the device output origin and never changes this field.
		/// </summary>
		internal System.Drawing.RectangleF PlotBounds { get { return plotBounds; } }
		internal ChartModel Chart { get { return chart; } }

		#region Public Properties

		public ChartLayerCollection Layers { get { return layers; } }

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType Projection
		{
			get { return projection; }
			set { projection = value; }
		}

		public float RotationAngleX
		{
			get { return rotationAngleX; }
			set { rotationAngleX = value; }
		}

		public float RotationAngleY
		{
			get { return rotationAngleY; }
			set { rotationAngleY = value; }
		}

		/// <summary>
		/// ApplyProjection copies OrthoDX and OrthoDY to the device's DX and DY. They default to
		/// 0.1 and 0.2.
		/// </summary>
		public float OrthoDX { get { return orthoDX; } set { orthoDX = value; } }

		public float OrthoDY { get { return orthoDY; } set { orthoDY = value; } }

		public float PerspectiveRatio
		{
			get { return perspectiveRatio; }
			set { perspectiveRatio = value; }
		}

		/// <summary>
		/// CalcPlotBounds uses this as the world depth relative to the world width, but only for
		/// non-orthographic projections; orthographic projection gets zero depth.
		/// </summary>
		public float ZDepthRatio
		{
			get { return zDepthRatio; }
			set { zDepthRatio = value; }
		}

		public ChartAxis AxisX
		{
			get { return axisX; }
			// Rebinds the XY wall, when a first Y axis exists, and the ZX wall to the new X axis.
			set
			{
				axisX = value;
				if (AxesY.Count > 0)
				{
					AssignWallAxes(WallXY, axisX, AxesY[0]);
				}
				AssignWallAxes(WallZX, axisX, axisZ);
			}
		}

		public ChartAxis AxisX2
		{
			get { return axisX2; }
			// Reads WallXY unconditionally, so WallXY has to be set before this setter is used.
			set
			{
				axisX2 = value;
				if (WallXY.SecAxis1 != axisX2)
					WallXY.SecAxis1 = axisX2;
			}
		}

		public ChartAxis AxisZ
		{
			get { return axisZ; }
			// Rebinds the ZX wall and, when a first Y axis exists, the YZ wall to the new Z axis.
			set
			{
				axisZ = value;
				AssignWallAxes(WallZX, axisX, axisZ);
				if (AxesY.Count > 0)
				{
					AssignWallAxes(WallYZ, AxesY[0], axisZ);
				}
			}
		}

		public bool HideWallsAndAxes
		{
			get { return hideWallsAndAxes; }
			set { hideWallsAndAxes = value; }
		}

		/// <summary>
		/// When set, GetProjectedBounds returns the device output region unprojected and Draw clips
		/// layers to that region instead of the projected view bounds.
		/// </summary>
		public bool NoFeetWorld { get { return noFeetWorld; } set { noFeetWorld = value; } }

		/// <summary>
		/// A null wall is ignored. Each axis is assigned only when the reference differs from the
		/// one the wall already holds.
		/// </summary>
		private void AssignWallAxes(ChartWall wall, ChartAxis axis1, ChartAxis axis2)
		{
			if (wall != null)
			{
				if (wall.Axis1 != axis1)
				{
					wall.Axis1 = axis1;
				}
				if (wall.Axis2 != axis2)
				{
					wall.Axis2 = axis2;
				}
			}
		}

		public ChartWall WallXY
		{
			get { return wallXY; }
			// Binds the new wall to X and the first Y axis, the second Y axis as its SecAxis2 and
			// the secondary X axis as SecAxis1; SecAxis1 is read unconditionally, so the value
			// must not be null.
			set
			{
				wallXY = value;
				if (AxesY.Count > 0)
				{
					AssignWallAxes(wallXY, axisX, AxesY[0]);
				}
				if (AxesY.Count > 1 && wallXY.SecAxis2 != AxesY[1])
				{
					wallXY.SecAxis2 = AxesY[1];
				}
				if (WallXY.SecAxis1 != axisX2)
					WallXY.SecAxis1 = axisX2;
			}
		}

		public ChartWall WallYZ
		{
			get { return wallYZ; }
			// When no Y axis exists yet, the wall is stored without axes; a later WallYZ or AxisZ
			// assignment binds it.
			set
			{
				wallYZ = value;
				if (AxesY.Count > 0)
				{
					AssignWallAxes(wallYZ, AxesY[0], axisZ);
				}
			}
		}

		public ChartWall WallZX
		{
			get { return wallZX; }
			set
			{
				wallZX = value;
				AssignWallAxes(wallZX, axisZ, axisX);
			}
		}

		public AxisRangeCollection WallRanges
		{
			get { return wallRanges; }
			set { wallRanges = value; }
		}

		public float DirectionalLightRatio
		{
			get { return directionalLightRatio; }
			set { directionalLightRatio = value; }
		}

		public bool InfiniteLightSource
		{
			get { return infiniteLightSource; }
			set { infiniteLightSource = value; }
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d LightSource
		{
			get { return lightSource; }
			set { lightSource = value; }
		}

		/// <summary>
		/// True when the X axis runs along some other world direction; SetBoundRect then swaps
		/// width and height extents, and Draw uses a left-handed device.
		/// </summary>
		public bool SwappedAxes
		{
			get { return AxisX != null && AxisX.AxisDirection != GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X; }
		}

		public System.Collections.Generic.List<ReferenceLine2> ReferenceLines { get => referenceLines; private set => referenceLines = value; }

		public System.Drawing.RectangleF BoundRectWithOffset { get => offsetBoundRect; private set => offsetBoundRect = value; }

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Y axes in order; index 0 is the primary Y axis used for wall binding, axis positioning
		/// and world-box padding.
		/// </summary>
		public readonly System.Collections.Generic.List<ChartAxis> AxesY = new System.Collections.Generic.List<ChartAxis>();

		private ChartModel chart;

		private float rotationAngleX;

		private float rotationAngleY;

		private GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType projection;

		private float perspectiveRatio;

		private ChartWall wallXY;

		private ChartWall wallYZ;

		private ChartWall wallZX;

		private ChartAxis axisX;

		private ChartAxis axisZ;

		private ChartAxis axisX2;

		private float directionalLightRatio;

		private ChartLayerCollection layers;

		private AxisRangeCollection wallRanges;

		private bool hideWallsAndAxes;

		private bool noFeetWorld;

		private System.Collections.Generic.List<ReferenceLine2> referenceLines;

		private System.Drawing.RectangleF offsetBoundRect;

		/// <summary>
		/// Visible layers in depth order; null means it must be rebuilt, and Prepare resets it to
		/// null on every measure pass.
		/// </summary>
		private System.Collections.ArrayList sortedLayers;

		private float zDepthRatio = 0.4f;

		private float orthoDX = 0.1f;

		private float orthoDY = 0.2f;

		private bool infiniteLightSource = true;

		private GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d lightSource = new GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d(1f, -1f, 100f);

		private Size3D worldSize = new Size3D(0, 0, 0);

		private System.Drawing.RectangleF plotBounds = System.Drawing.RectangleF.Empty;

		/// <summary>
		/// The new scene has an empty AxesY and no XY or YZ walls; those come later from callers.
		/// Both X axes are category axes, and the secondary one starts hidden.
		/// </summary>
		public ChartScene3D(ChartModel chart)
		{
			this.chart = chart;
			layers = new ChartLayerCollection(this);
			axisX = new CategoryAxis2(this, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X);
			axisX2 = new CategoryAxis2(this, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X);
			axisZ = new ScaleAxis(this, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Z);
			wallZX = new ChartWall(AxisZ, AxisX);
			axisX2.Visible = false;

			wallRanges = new AxisRangeCollection();
			ReferenceLines = new System.Collections.Generic.List<ReferenceLine2>();
		}

		/// <summary>
		/// Public entry point for the same range calculation that Prepare runs.
		/// </summary>
		public void CalcAxesMinMax()
		{
			CalcAxesRanges();
		}

		/// <summary>
		/// Built on first use by keeping only Visible layers and sorting them with
		/// LayerDepthComparer(true). Draw walks this list in order and places each layer in the Z
		/// slot that ends at its Z.
		/// </summary>
		System.Collections.ArrayList SortedVisibleLayers
		{
			get
			{
				if (sortedLayers == null)
				{
					sortedLayers = new System.Collections.ArrayList();
					foreach (ChartLayer c in layers)
					{
						if (c.Visible)
						{
							sortedLayers.Add(c);
						}
					}
					sortedLayers.Sort(new ChartLayer.LayerDepthComparer(true));
				}
				return sortedLayers;
			}
		}

		public override void Prepare(ChartMeasureDevice device)
		{
			// Dropped so that visibility or depth changes since the last pass are picked up.
			sortedLayers = null;
			using (Graphics3DBase.StateScope stateScope = new Graphics3DBase.StateScope(device))
			{
				// Projection must be on the device before PositionAxis, which asks the device
				// whether axis vectors face the observer.
				ApplyProjection(device);
				device.InputRegion = new Size3D(100, 100, 100);
				// Wall thickness next to the X and Y axes is stored on the axes here because
				// GetProjectedBounds later pads the world box by it; a hidden wall contributes
				// zero.
				axisX.AdjacentWallWeight = wallZX.Visible ? wallZX.Width : 0;
				foreach (ChartAxis y in AxesY)
				{
					y.AdjacentWallWeight = wallYZ != null && wallYZ.Visible ? wallYZ.Width : 0;
				}
				// Ranges are computed before positioning, because PositionAxis turns a data-space
				// Position into a fraction of the partner axis's Min..Max.
				CalcAxesRanges();
				PositionAxis(device, axisX, AxesY.First());
				foreach (ChartAxis y in AxesY)
				{
					PositionAxis(device, y, axisX);
				}
				axisX.Prepare(device);
				axisX2.Prepare(device);
				foreach (ChartAxis y in AxesY)
				{
					y.Prepare(device);
				}
				axisZ.Prepare(device);
				foreach (ReferenceLine2 ee in ReferenceLines)
				{
					ee.Prepare(device);
				}
				if (wallXY != null)
				{
					wallXY.Prepare(device);
				}
				if (wallYZ != null)
				{
					wallYZ.Prepare(device);
				}
				wallZX.Prepare(device);
				foreach (ChartLayer c in SortedVisibleLayers)
				{
					c.Prepare(device);
				}
				foreach (AxisRange b in wallRanges)
				{
					b.Prepare(device);
				}
			}
			base.Prepare(device);
		}

		/// <summary>
		/// Sets where the axis sits and which way its labels extend, relative to the partner axis.
		/// A Position given as a data value is turned once into a fraction of the partner's range:
		/// with partner Min 0, Max 50 and Position 10 it becomes 0.2. A NaN Position, one outside
		/// [Min, Max), one equal to Min, or a zero-width range leaves the axis unpositioned and its
		/// Position unchanged.
		/// </summary>
		private void PositionAxis(ChartMeasureDevice device, ChartAxis axis, ChartAxis otherAxix)
		{
			if (!axis.IsAxisPositioned)
			{
				bool po = !double.IsNaN(axis.Position) && IsInRange(axis.Position, otherAxix.Min, otherAxix.Max);
				axis.IsAxisPositioned = po && axis.Position != otherAxix.Min && otherAxix.Min != otherAxix.Max;
				if (axis.IsAxisPositioned)
				{
					axis.Position = (axis.Position - otherAxix.Min) / (otherAxix.Max - otherAxix.Min);
				}
			}
			// The origin is a fractional point in the world box; Draw multiplies each component by
			// worldSize to get the plane origin.
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisOriginOrt = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtZ;
			if (otherAxix.Reversed)
			{
				// A reversed partner moves the origin to the far end of the partner's world vector
				// with Z set to zero.
				axisOriginOrt.Z = 0;
				axisOriginOrt += otherAxix.AxisWorldVector;
			}
			if (!device.IsVectorOrientedToObserver(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero, otherAxix.AxisWorldVector))
			{
				// When the partner axis points away from the viewer, the origin is mirrored in
				// depth (Z becomes 1 - Z).
				axisOriginOrt.Z = 1 - axisOriginOrt.Z;
			}
			// By default labels extend opposite to the partner axis direction.
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisExtentVector = -otherAxix.AxisWorldVector;
			if (Projection == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Orthographic)
			{
				if (otherAxix.Reversed)
				{
					axisExtentVector = -axisExtentVector;
				}
			}
			else
			{
				// In perspective an origin on the Z = 0 face extends along negative Z; otherwise
				// the direction is flipped when the partner faces away from the viewer.
				if (axisOriginOrt.Z == 0)
				{
					axisExtentVector = -GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtZ;
				}
				else if (!device.IsVectorOrientedToObserver(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero, otherAxix.AxisWorldVector))
				{
					axisExtentVector = -axisExtentVector;
				}
			}
			axis.AxisExtentVector = axisExtentVector;
			axis.AxisOriginOrt = axisOriginOrt;
		}

		/// <summary>
		/// Fits the plot into rc. With walls and axes hidden, the margin is 2% of each dimension
		/// per side: rc 1000 x 500 becomes 960 x 480. Otherwise the margin is a fixed 240 per side
		/// in BoundRect units, which Draw treats as twips. Label space is then taken off, the world
		/// box is fitted to the rest, and every axis is laid out over the world extents.
		/// </summary>
		public override void SetBoundRect(ChartMeasureDevice device, System.Drawing.RectangleF rc)
		{
			System.Drawing.RectangleF b;
			ApplyProjection(device);
			if (HideWallsAndAxes)
			{
				b = rc;
				b.Inflate(-0.02f * rc.Width, -0.02f * rc.Height);
				base.SetBoundRect(device, b);
				b = BoundRect;
			}
			else
			{
				base.SetBoundRect(device, rc);
				b = BoundRect;
				b.Inflate(-240, -240);
			}
			LayoutAxesLabels(device, ref b);
			CalcPlotBounds(device, b);
			// A world dimension beyond 1e9 makes the layout fail with NotEnoughSpaceException
			// instead of laying out axes over it.
			if (worldSize.Width > 1e+009F || worldSize.Height > 1e+009F || worldSize.Depth > 1e+009F)
			{
				throw new GrapeCity.ActiveReports.Rendering.Components.Chart.Items.NotEnoughSpaceException("CalcBoundaries failed");
			}
			float itx = worldSize.Width;
			float ity = worldSize.Height;
			// With swapped axes, the X axis spans the world height and the Y axes span the world
			// width.
			if (SwappedAxes)
			{
				float tmp = ity;
				ity = itx;
				itx = tmp;
			}
			axisX.Layout(0, itx);
			foreach (ChartAxis y in AxesY)
			{
				// Y axes get both their own extent and the X extent.
				y.Layout(0, ity, itx);
			}
			axisZ.Layout(0, worldSize.Depth);
			axisX2.Layout(0, itx);
			foreach (ReferenceLine2 ee in ReferenceLines)
			{
				ee.Layout(itx, ity);
			}
		}

		/// <summary>
		/// Sets the projection and then the light ratio, source type and position that Draw needs
		/// for shading.
		/// </summary>
		private void ApplyLighting(Graphics3DBase device)
		{
			ApplyProjection(device);
			device.DirectionalLightRatio = directionalLightRatio;
			device.InfiniteLightSource = infiniteLightSource;
			device.LightSource = lightSource;
		}

		private void ApplyProjection(IProjectionCamera device)
		{
			device.RotationAngleX = RotationAngleX;
			device.RotationAngleY = RotationAngleY;
			device.DX = OrthoDX;
			device.DY = OrthoDY;
			device.Projection = Projection;
			device.PerspectiveRatio = perspectiveRatio;
		}

		/// <summary>
		/// For each visible layer in depth order, gathers per auto-scaled axis the distinct data
		/// series that determine its range, together with the layer each series came from. Axes
		/// with AutoScale None are never entered in the map, so CalcAxesRanges leaves them
		/// unchanged.
		/// </summary>
		private void CollectAxisSeries(System.Collections.Hashtable seriesMap)
		{
			foreach (ChartLayer currView in SortedVisibleLayers)
			{
				System.Collections.ArrayList oi = new System.Collections.ArrayList(2);
				if (currView.AxisX.AutoScale != GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AutoScaleType.None)
				{
					oi.Add(currView.AxisX);
				}
				if (currView.AxisY.AutoScale != GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AutoScaleType.None)
				{
					oi.Add(currView.AxisY);
				}
				foreach (ChartAxis output in oi)
				{
					// The index kind depends on whether this axis is the layer's X axis.
					GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes indexes = (GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes)(output == currView.AxisX ? 2 : 3);
					if (!seriesMap.Contains(output))
					{
						seriesMap.Add(output, new AxisSeriesData());
					}
					AxisSeriesData seriesInfo = seriesMap[output] as AxisSeriesData;
					foreach (ChartSeries2 series in currView.Renderer.GetFilteredSeriesColl())
					{
						// Series with fewer sets than the renderer's Count index are skipped.
						if (series.SeriesSet.Count >= currView.Renderer.SeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count))
						{
							int[] suat = currView.Renderer.SeriesIndexA(indexes);
							// With no index array, value axes skip the series, while category axes
							// fall back to the first set.
							if (suat == null)
							{
								if (!(output is CategoryAxis2))
								{
									continue;
								}
								suat = new int[] { 0 };
							}
							foreach (int currSuat in suat)
							{
								DataSeriesWrapper data = series.SeriesSet[currSuat];
								// The same data wrapper is added only once per axis; when several
								// layers share it, the layer that reaches it last is recorded.
								int index = seriesInfo.DataProxies.IndexOf(data);
								if (index < 0)
								{
									index = seriesInfo.DataProxies.Add(data);
								}
								seriesInfo.ProxyIndexToLayerMap[index] = currView;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Per-axis accumulator: the distinct series and a map from their position in DataProxies
		/// to the owning layer.
		/// </summary>
		class AxisSeriesData
		{
			public DataSeriesCollection DataProxies = new DataSeriesCollection();
			public System.Collections.Hashtable ProxyIndexToLayerMap = new System.Collections.Hashtable();
		}

		/// <summary>
		/// Sets ActualMin and ActualMax for each auto-scaled axis, with a separate rule for
		/// category, value and scale axes.
		/// </summary>
		private void CalcAxesRanges()
		{
			System.Collections.Hashtable seriesMap = new System.Collections.Hashtable(4);
			CollectAxisSeries(seriesMap);
			foreach (ChartAxis axis in seriesMap.Keys)
			{
				AxisSeriesData seriesInfo = seriesMap[axis] as AxisSeriesData;
				double min = double.MaxValue;
				double max = double.MinValue;
				if (axis is CategoryAxis2)
				{
					// Category axes run from 0 to the longest series length; a bound without its
					// AutoScale flag keeps the current value. Example: series of 5 and 8 points
					// give 0..8; with a fixed min of 10, ActualMax is raised to 10.
					max = min = 0.0;
					foreach (DataSeriesWrapper data in seriesInfo.DataProxies)
					{
						max = System.Math.Max(max, data.Count);
					}
					if ((axis.AutoScale & GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AutoScaleType.Min) == 0)
					{
						min = axis.ActualMin;
					}
					if ((axis.AutoScale & GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AutoScaleType.Max) == 0)
					{
						max = axis.ActualMax;
					}
					axis.ActualMin = min;
					axis.ActualMax = System.Math.Max(min, max);
				}
				else if (axis is ValueAxis)
				{
					ValueAxis valueAxis = (ValueAxis)axis;
					valueAxis.CalcMinMaxValue(out min, out max);
					valueAxis.AdjustRange(min, max, true);
					// An inverted result, for example when nothing was found, collapses to 0..0.
					if (min > max)
					{
						min = max = 0;
					}
					valueAxis.ApplyAutoScale(min, max, axis.AutoScale);
				}
				else
				{
					bool isClusterStackedSkipSinglePoint = false;
					if (axis is CategoryAxis3)
					{
						((CategoryAxis3)axis).CalcMinMaxValue(out min, out max);
					}
					else
					{
						// Per-layer bounds over all layers, visible or not. Area layers start at
						// 0..0 so the range includes zero and stacked values can be summed; other
						// layers start at the sentinels so they add nothing until data arrives.
						System.Collections.Hashtable hashMin = new System.Collections.Hashtable(Layers.Count);
						System.Collections.Hashtable hashMax = new System.Collections.Hashtable(Layers.Count);
						foreach (ChartLayer layer in Layers)
						{
							if (layer.Renderer is AreaSeriesBase)
							{
								hashMin[layer] = hashMax[layer] = 0.0;
							}
							else
							{
								hashMin[layer] = double.MaxValue;
								hashMax[layer] = double.MinValue;
							}
						}
						for (int i = 0; i < seriesInfo.DataProxies.Count; ++i)
						{
							double cMin, cMax;
							ChartLayer layer = seriesInfo.ProxyIndexToLayerMap[i] as ChartLayer;
							AreaSeriesBase sbr = layer.Renderer as AreaSeriesBase;
							// Series from 100%-stacked area layers are skipped here; those layers
							// are sized by the point loop below.
							if (sbr == null || !sbr.IsStacked100Pct)
							{
								layer.Renderer.CalcMinMaxValue(seriesInfo.DataProxies[i], out cMin, out cMax);
								if (sbr != null)
								{
									// Stacked areas sum the negative minima and the positive
									// maxima: ranges -2..5 and -1..3 give -3..8.
									if (cMin < 0)
									{
										hashMin[layer] = (double)hashMin[layer] + cMin;
									}
									if (cMax > 0)
									{
										hashMax[layer] = (double)hashMax[layer] + cMax;
									}
								}
								else
								{
									hashMin[layer] = System.Math.Min((double)hashMin[layer], cMin);
									hashMax[layer] = System.Math.Max((double)hashMax[layer], cMax);
								}
							}
						}
						// Stays true only when every layer in Layers is a 100%-stacked area, and
						// also when Layers is empty.
						isClusterStackedSkipSinglePoint = true;
						foreach (ChartLayer layer in Layers)
						{
							AreaSeriesBase sbr = layer.Renderer as AreaSeriesBase;
							if (sbr == null || !sbr.IsStacked100Pct)
							{
								isClusterStackedSkipSinglePoint = false;
								continue;
							}
							int pointCount = 0;
							foreach (ChartSeries2 s in layer.SeriesViews)
							{
								pointCount = System.Math.Max(s.Series.Count, pointCount);
							}
							double cMax = 0, cMin = 0;
							for (int i = 0; i < pointCount; ++i)
							{
								double pmin, pmax;
								// Each point's span is scaled to 100: pmin -20 and pmax 60 give q
								// = 1.25, so -25 and 75. Points with zero span are ignored, and
								// the bounds start at 0.
								AreaSeriesBase.CalcPointMinMax(layer, i, out pmin, out pmax);
								if (pmax != pmin)
								{
									double q = 100 / (pmax - pmin);
									cMax = System.Math.Max(cMax, pmax * q);
									cMin = System.Math.Min(cMin, pmin * q);
								}
							}
							hashMax[layer] = cMax;
							hashMin[layer] = cMin;
						}
						// Layers that kept their sentinel values drop out of the min and max here.
						foreach (double n in hashMin.Values)
						{
							min = System.Math.Min(min, n);
						}
						foreach (double n in hashMax.Values)
						{
							max = System.Math.Max(max, n);
						}
					}
					// When no layer has data, the sentinel min is still greater than max and the
					// range collapses to 0..0.
					if (min > max)
					{
						min = max = 0;
					}
					((ScaleAxis)axis).ApplySmartAutoScale(min, max);
					// When every layer is a 100%-stacked area, the auto-scaled range is clamped to
					// -100..100.
					if (isClusterStackedSkipSinglePoint && axis.ActualMax > 100)
					{
						axis.ActualMax = 100;
					}
					if (isClusterStackedSkipSinglePoint && axis.ActualMin < -100)
					{
						axis.ActualMin = -100;
					}
				}
			}
			seriesMap.Clear();
		}

		/// <summary>
		/// Finds the largest plot rectangle whose projected world box fits rcBounds with the same
		/// aspect. A 1000-wide sample box is projected, both scale factors are measured, and the
		/// smaller one, f, shrinks plotBounds and moves it so the projected box lands in the
		/// centred fit. Example: rcBounds 800 x 400 and projected box 1000 x 450 give xScale 0.8
		/// and yScale 0.889; the height is centred down to 360 and f = 0.8. A second pass repeats
		/// the fit at the new width.
		/// </summary>
		private void CalcPlotBounds(IProjectionCamera device, System.Drawing.RectangleF rcBounds)
		{
			using (Graphics3DBase.StateScope stateScope = new Graphics3DBase.StateScope(device))
			{
				float aspect = rcBounds.Width > 0 ? rcBounds.Height / rcBounds.Width : 1;
				// Orthographic projection gets a flat world box.
				float depthRatio = projection != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Orthographic ? zDepthRatio : 0;
				float sampleSize = 1000;
				for (int i = 0; i < 2; ++i)
				{
					worldSize = new Size3D((int)(sampleSize), (int)(sampleSize * aspect), (int)(sampleSize * depthRatio));
					plotBounds = rcBounds;
					System.Drawing.RectangleF temp1 = GetProjectedBounds(device);
					float xScale = rcBounds.Width / temp1.Width;
					float yScale = rcBounds.Height / temp1.Height;
					System.Drawing.RectangleF temp2 = rcBounds;
					if (xScale > yScale)
					{
						float inflateX = temp2.Width * yScale / xScale;
						temp2.Inflate(-(temp2.Width - inflateX) / 2, 0);
					}
					else
					{
						float inflateY = temp2.Height * xScale / yScale;
						temp2.Inflate(0, -(temp2.Height - inflateY) / 2);
					}
					float f = System.Math.Min(xScale, yScale);
					plotBounds.X = temp2.X - f * (temp1.X - plotBounds.X);
					plotBounds.Y = temp2.Y - f * (temp1.Y - plotBounds.Y);
					plotBounds.Width *= f;
					plotBounds.Height *= f;
					sampleSize = plotBounds.Width;
				}
			}
		}

		/// <summary>
		/// Returns the screen bounding box of the world box at the current worldSize and
		/// plotBounds. Before projection the box is padded by the wall thickness next to the X and
		/// first Y axes and by the XY wall width behind it. The result is empty when the output
		/// region is one pixel or less in either dimension.
		/// </summary>
		private System.Drawing.RectangleF GetProjectedBounds(IProjectionCamera device)
		{
			device.InputRegion = worldSize;
			device.OutputRegion = System.Drawing.Rectangle.Ceiling(plotBounds);
			if (device.OutputRegion.Width <= 1 || device.OutputRegion.Height <= 1)
			{
				return System.Drawing.RectangleF.Empty;
			}
			if (noFeetWorld)
			{
				return device.OutputRegion;
			}
			Size3D size = worldSize;
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d origin = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero;
			foreach (ChartAxis axis in new ChartAxis[] { axisX, AxesY[0] })
			{
				int wallWeight = (int)axis.AdjacentWallWeight;
				if (wallWeight > 0)
				{
					if (axis.AxisWorldVector.X != 0)
					{
						size.Width += wallWeight;
					}
					if (axis.AxisWorldVector.Y != 0)
					{
						size.Height += wallWeight;
					}
					// The X origin is moved back only when the axis faces the viewer, while the Y
					// origin is moved back for every padded axis.
					if (axis.AxisWorldVector.X != 0 && device.IsVectorOrientedToObserver(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero, axis.AxisWorldVector))
					{
						origin.X -= wallWeight;
					}
					origin.Y -= wallWeight;
				}
			}
			if (WallXY.Width > 0)
			{
				// The XY wall is placed behind the Z = 0 plane, so the depth origin moves
				// negative.
				origin.Z -= WallXY.Width;
				size.Depth += (int)WallXY.Width;
			}
			System.Drawing.PointF[] frontPoints = new System.Drawing.PointF[]
			{
				new System.Drawing.PointF(origin.X, origin.Y),
				new System.Drawing.PointF(origin.X + size.Width, origin.Y),
				new System.Drawing.PointF(origin.X + size.Width, origin.Y + size.Height),
				new System.Drawing.PointF(origin.X, origin.Y + size.Height),
			};
			// Front and back faces share the same 2D corners and are projected on planes at the
			// near and far depth; the result is the bounds of all eight projected corners.
			System.Drawing.PointF[] backPoints = frontPoints.Clone() as System.Drawing.PointF[];
			device.SetPlane(new GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d(0, 0, origin.Z), GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtX, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtY);
			frontPoints = device.TransformPoints(frontPoints);
			device.SetPlane(new GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d(0, 0, origin.Z + size.Depth), GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtX, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtY);
			backPoints = device.TransformPoints(backPoints);
			System.Drawing.PointF[] allPoints = new System.Drawing.PointF[8];
			frontPoints.CopyTo(allPoints, 0);
			backPoints.CopyTo(allPoints, 4);
			return GraphicsHelper.GetPolygonBounds(allPoints);
		}

		/// <summary>
		/// Takes space for axis labels off rcBounds. Left and right axes reserve their widest Width
		/// + Offset per side, and top and bottom axes are then laid out against the projected X
		/// axis length. Nothing is reserved when the output region or rcBounds is under 10 in
		/// either dimension.
		/// </summary>
		private void LayoutAxesLabels(ChartMeasureDevice device, ref System.Drawing.RectangleF rcBounds)
		{
			if (device.OutputRegion.Width < 10 || device.OutputRegion.Height <= 10 || rcBounds.Height < 10 || rcBounds.Width < 10)
			{
				return;
			}
			float fTopLabelsSize = 0;
			float fBottomLabelsSize = 0;
			float fLeftLabelsSize = 0;
			float fRightLabelsSize = 0;
			System.Collections.Generic.List<ChartAxis> vecAxes = new System.Collections.Generic.List<ChartAxis>();
			ChartAxis bottom = null;
			bool leftRight = false;
			if (!hideWallsAndAxes)
			{
				if (AxisX.Visible)
				{
					vecAxes.Add(AxisX);
				}
				vecAxes.AddRange(AxesY.Where(a => a.Visible));
			}
			foreach (ChartAxis ax in vecAxes)
			{
				// The last top or bottom axis seen is the one whose labels are laid out below.
				switch (ax.LabelsPosition)
				{
					case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ElementsPosition.Bottom:
						bottom = ax;
						fBottomLabelsSize += ax.Width;
						break;
					case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ElementsPosition.Top:
						bottom = ax;
						fTopLabelsSize += ax.Width;
						break;
					case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ElementsPosition.Left:
						// A second axis on the same side sets leftRight, so that side's total, not
						// each axis's width, is scaled.
						if (fLeftLabelsSize > 0)
						{
							leftRight = true;
						}
						fLeftLabelsSize = System.Math.Max(fLeftLabelsSize, ax.Width + ax.Offset);
						break;
					case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ElementsPosition.Right:
						if (fRightLabelsSize > 0)
						{
							leftRight = true;
						}
						fRightLabelsSize = System.Math.Max(fRightLabelsSize, ax.Width + ax.Offset);
						break;
				}
			}
			// Normalizew widths
			if (((fLeftLabelsSize + fRightLabelsSize) > rcBounds.Width * 0.8))
			{
				// Side labels are limited to 80% of the width. Example: width 1000, left 500 and
				// right 400 give 900 > 800, so newScale = 800 / 900 ≈ 0.889.
				float newScale = rcBounds.Width * 0.8f / (fLeftLabelsSize + fRightLabelsSize);
				foreach (ChartAxis ax in vecAxes)
				{
					if (ax.LabelsPosition == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ElementsPosition.Left && fLeftLabelsSize > 0)
					{
						if (leftRight)
						{
							ax.SetMaxExtent(fLeftLabelsSize * newScale);
						}
						else
						{
							ax.SetMaxExtent(ax.Width * newScale);
						}
					}
					if (ax.LabelsPosition == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ElementsPosition.Right && fRightLabelsSize > 0)
					{
						if (leftRight)
						{
							ax.SetMaxExtent(fRightLabelsSize * newScale);
						}
						else
						{
							ax.SetMaxExtent(ax.Width * newScale);
						}
					}
				}
				// After scaling, side sizes are measured again from each axis's Width without
				// Offset.
				fLeftLabelsSize = fRightLabelsSize = 0;
				foreach (ChartAxis ax in vecAxes)
				{
                    switch (ax.LabelsPosition)
                    {
                        case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ElementsPosition.Left:
                            fLeftLabelsSize = System.Math.Max(fLeftLabelsSize, ax.Width);
                            break;
                        case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ElementsPosition.Right:
                            fRightLabelsSize = System.Math.Max(fRightLabelsSize, ax.Width);
                            break;
                    }
				}
			}
			rcBounds.Offset(fLeftLabelsSize, 0);
			rcBounds.Width -= (fLeftLabelsSize + fRightLabelsSize);
			if (bottom != null)
			{
				// A temporary plot fit is needed to measure how long the X axis appears on screen.
				ApplyProjection(device);
				CalcPlotBounds(device, rcBounds);
				System.Drawing.RectangleF box = GetProjectedBounds(device);
				System.Drawing.PointF[] arrAxisPoints = new System.Drawing.PointF[]
				{
					System.Drawing.PointF.Empty,
					new System.Drawing.PointF(worldSize.Width, 0)
				};
				device.SetPlane(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtX, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtY);
				arrAxisPoints = device.TransformPoints(arrAxisPoints);
				float maxLabelExtent = rcBounds.Width;
				if (box.Width > 0)
				{
					// The label extent is the rect width times the projected X axis length over
					// the projected box width.
					maxLabelExtent *= System.Math.Abs(arrAxisPoints[0].X - arrAxisPoints[1].X) / box.Width;
				}
				bottom.LayoutLabels(device, maxLabelExtent, rcBounds.Height * .8f);
				// Only one of the top and bottom sizes is replaced by the laid-out axis width; top
				// wins when both are set.
				if (fTopLabelsSize > 0)
				{
					fTopLabelsSize = bottom.Width;
				}
				else if (fBottomLabelsSize > 0)
				{
					fBottomLabelsSize = bottom.Width;
				}
				rcBounds.Offset(0, fTopLabelsSize);
				rcBounds.Height -= (fTopLabelsSize + fBottomLabelsSize);
			}
		}

		/// <summary>
		/// Pie, doughnut, funnel and pyramid types also run the base drawing before the 3D scene is
		/// drawn. Drawing stops when the X axis or any Y axis is 20 world units wide or less. A
		/// NotEnoughSpaceException ends drawing silently, and the clip and state saved here are
		/// restored in every case.
		/// </summary>
		public override void Draw(Graphics3DBase device, IChartMeasureContext measurementsContext)
		{
			if (Chart.Type == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.Doughnut || Chart.Type == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.Funnel || Chart.Type == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.Pyramid || Chart.Type == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.Pie)
				base.Draw(device, measurementsContext);

			if (axisX.WorldWidth <= 20 || AxesY.Any(a => a.WorldWidth <= 20))
			{
				return;
			}
			System.Drawing.PointF offset = new System.Drawing.PointF(device.OutputRegion.X, device.OutputRegion.Y);
			System.Drawing.RectangleF rcBounds = plotBounds;
			rcBounds.Offset(offset);
			System.Drawing.RectangleF boundRectWithOffset = BoundRect;
			boundRectWithOffset.Offset(offset);
			// Kept in a property so the axes pass below can clip to the full element bounds in
			// device coordinates.
			BoundRectWithOffset = boundRectWithOffset;

			// Backup device state
			object states = device.CurrentState;
			System.Drawing.RectangleF? clip = device.Clip;

			try
			{
				ApplyLighting(device);
				device.InputRegion = worldSize;
				device.OutputRegion = System.Drawing.Rectangle.Ceiling(rcBounds);
				device.IsLeftHanded = SwappedAxes;

				if (!hideWallsAndAxes && AxesY.Any())
				{
					ChartAxis axisY = AxesY[0];

					if (!SwappedAxes)
					{
						// The YZ wall stays at the origin when the X axis faces the viewer;
						// otherwise it moves past the far end of X, by the X world width plus the
						// wall thickness.
						if (wallYZ != null)
						{
							wallYZ.Offset = device.IsVectorOrientedToObserver(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero, AxisX.AxisWorldVector) ? GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero : AxisX.AxisWorldVector * (AxisX.WorldWidth + wallYZ.Width);
						}
					}
					else
					{
						// With swapped axes the ZX wall does the same along the first Y axis, with
						// the opposite facing test.
						wallZX.Offset = !device.IsVectorOrientedToObserver(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero, axisY.AxisWorldVector) ? GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero : axisY.AxisWorldVector * (axisY.WorldWidth + wallZX.Width);
					}

					if (wallYZ != null)
					{
						// Wall ranges are handed to all three walls only when a YZ wall exists;
						// WallXY must also be non-null here because it is drawn without a check.
						wallYZ.WallRanges = wallXY.WallRanges = wallZX.WallRanges = wallRanges;
					}

					wallXY.Draw(device, measurementsContext);
					// The side walls are skipped when they face away from the viewer, except the
					// ZX wall with swapped axes and the YZ wall without.
					if (SwappedAxes || wallZX.IsPlaneOrientedToFace(device))
					{
						wallZX.Draw(device, measurementsContext);
					}
					if (wallYZ != null)
					{
						if (!SwappedAxes || wallYZ.IsPlaneOrientedToFace(device))
						{
							wallYZ.Draw(device, measurementsContext);
							wallYZ.WallRanges = wallXY.WallRanges = wallZX.WallRanges = null;
						}
					}
				}

                // Layers are clipped to the projected view, or to the output region when
                // noFeetWorld is set.
                System.Drawing.RectangleF gdiBounds = noFeetWorld ? device.OutputRegion : device.GetViewBoundsCore();
                device.Clip = gdiBounds;

                float zOffsetPrevSeries = 0;
				foreach (ChartLayer series in SortedVisibleLayers)
				{
					// Each layer fills the depth slot from the previous layer's Z to its own,
					// minus a 10% margin at each end. Example: previous Z 0 and Z 50 give a slot
					// of 50, margins of 5, size 40 and centre 25.
					float dVirtSeriesSize = series.Z - zOffsetPrevSeries;
					float dVirtZMargin = dVirtSeriesSize * 0.1f;
					dVirtSeriesSize -= 2 * dVirtZMargin;
					float dVirtZPos = series.Z - dVirtZMargin - dVirtSeriesSize / 2;
					series.Draw(device, dVirtZPos, dVirtSeriesSize, worldSize.Depth);
					zOffsetPrevSeries = series.Z;
				}
                // Axes and reference lines draw outside the plot view, so the clip widens to the
                // full element bounds.
                device.Clip = BoundRectWithOffset;

                if (!hideWallsAndAxes)
				{
					// Union leaves out duplicates, so an axis that appears in both lists is drawn
					// once.
					foreach (ChartAxis axis in new ChartAxis[] { axisX }.Union(AxesY))
					{
						// The fractional origin from PositionAxis is scaled to world units for the
						// axis plane.
						GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisOriginOrt = new GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d(axis.AxisOriginOrt.X * worldSize.Width, axis.AxisOriginOrt.Y * worldSize.Height, axis.AxisOriginOrt.Z * worldSize.Depth);
						device.SetPlane(axisOriginOrt, axis.AxisWorldVector, axis.AxisExtentVector);
						axis.Draw(device, measurementsContext);
						if (axis == axisX)
						{
							// Reference lines draw on the X axis plane right after the X axis.
							foreach (ReferenceLine2 line in ReferenceLines)
							{
								line.Draw(device, measurementsContext);
							}
						}
					}
				}

				// store measurement information
				if (measurementsContext != null)
				{
					// BoundRect is converted from twips to pixels and recorded as the plot area
					// without the device offset.
					float twipsPerPixelX = measurementsContext.TwipsPerPixelX;
					float twipsPerPixelY = measurementsContext.TwipsPerPixelY;

					System.Drawing.RectangleF inPixels = new System.Drawing.RectangleF(
						BoundRect.X / twipsPerPixelX, BoundRect.Y / twipsPerPixelY,
						BoundRect.Width / twipsPerPixelX, BoundRect.Height / twipsPerPixelY);

					measurementsContext.AddMeasure(new GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics.ChartPartArea(
						GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ChartParts.PlotArea, inPixels, 0));
				}
			}
			catch (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.NotEnoughSpaceException)
			{
			}
			finally
			{
				device.Clip = clip;
				// Restore device state
				device.CurrentState = states;
			}
		}

		public override float VerticalElasticity
		{
			get { return 2f; }
		}

		public override float HorizontalElasticity
		{
			get { return 2f; }
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Checks the half-open interval between b and c, in either order: IsInRange(5, 10, 0) is
		/// true, while IsInRange(10, 0, 10) is false because the upper end is excluded.
		/// </summary>
		private static bool IsInRange(double a, double b, double c)
		{
			return System.Math.Min(b, c) <= a && a < System.Math.Max(b, c);
		}

		#endregion Private Methods
	}
}
