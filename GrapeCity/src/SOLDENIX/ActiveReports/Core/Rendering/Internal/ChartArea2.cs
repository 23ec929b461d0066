/*
 * Lays out and draws a 3D chart's plot area. It holds the camera and lighting settings, the X,
 * secondary X, Z and Y axes, three walls, reference lines and the series layers. Prepare computes
 * axis ranges from the data of the visible layers, places each axis origin against its opposite
 * axis, and then prepares axes, reference lines, walls, layers and wall ranges. SetBoundRect
 * reserves room for axis labels, fits a world-space bounding cube whose projection fills the
 * remaining rectangle, and lays the axes out along that cube. Draw relies on the cube and inner
 * rectangle that SetBoundRect stores, and renders walls, layers in Z order, then axes, under
 * changing clip regions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
// ReSharper disable PossibleMultipleEnumeration
// ReSharper disable LoopCanBeConvertedToQuery

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ChartArea2 : LayoutElement2
	{
		/// <summary>
		/// Gets the render area void of borders.
		/// </summary>
		internal RectangleF PlotBounds
		{
			// Holds the projected data area that CalcBoundaries computes. It is empty until
			// SetBoundRect has run.
			get { return _innerBoundRect; }
		}

		/// <summary>
		/// Gets the <see cref="ChartElement"/> object containing this 
		/// <see cref="ChartArea2"/> instance.
		/// </summary>
		internal ChartElement Owner
		{
			get { return _chart; }
		}

		#region Public interface
						
		/// <summary>
		/// Gets the collection of 3d chart layers.
		/// </summary>
		public SeriesCollection3 Layers => _layers;

		/// <summary>
		/// Gets/sets the type of current chart projection.
		/// </summary>
		public ProjectionType Projection
		{
			get { return projection; }
			set { projection = value; }
		}

		/// <summary>
		/// Gets/sets the X rotation of current chart view.
		/// </summary>
		public float RotationAngleX
		{
			get { return angleX; }
			set { angleX = value; }
		}

		/// <summary>
		/// Gets/sets the Y rotation angle of current chart view.
		/// </summary>
		public float RotationAngleY
		{
			get { return angleY; }
			set { angleY = value; }
		}

		/// <summary>
		/// Gets/sets horizontal shift of the chart in orthogonal projection.
		/// </summary>
		public float OrthoDX
		{
			get { return orthoDX; }
			set { orthoDX = value; }
		}

		/// <summary>
		/// Gets/sets vertical shift of the chart in orthogonal projection.
		/// </summary>
		public float OrthoDY
		{
			get { return orthoDY; }
			set { orthoDY = value; }
		}

		/// <summary>
		/// Gets/sets the level of the chart perspective in projection mode.
		/// </summary>
		public float PerspectiveRatio
		{
			get { return perspectiveRatio; }
			set { perspectiveRatio = value; }
		}

		/// <summary>
		/// Gets/sets the depth to height ratio of data area.
		/// </summary>
		public float ZDepthRatio
		{
			get { return depthRatio; }
			set { depthRatio = value; }
		}

		/// <summary>
		/// Gets/sets primary X axis.
		/// </summary>
		public Axis2 AxisX
		{
			get { return _axisX; }
			set
			{
				_axisX = value;
				// The XY wall pairs X with the first Y axis. It is only rewired when a Y axis
				// exists, so AxesY[0] is never read from an empty list.
				if (AxesY.Count > 0)
				{
					AssignAxisToContour(_wallXY, _axisX, AxesY[0]);
				}

				AssignAxisToContour(_wallZX, _axisX, _axisZ);
			}
		}

		/// <summary>
		/// Gets/sets X axis for top chart layers.
		/// </summary>
		public Axis2 AxisX2
		{
			get { return _axisX2; }
			set
			{
				_axisX2 = value;
				// The wall is assigned only when the value differs, so the wall's setter runs only
				// on a real change.
				if (_wallXY.SecAxis1 != _axisX2)
				{
					_wallXY.SecAxis1 = _axisX2;
				}
			}
		}

		/// <summary>
		/// Gets/sets Z axis.
		/// </summary>
		public Axis2 AxisZ
		{
			get { return _axisZ; }
			set
			{
				_axisZ = value;
				AssignAxisToContour(_wallZX, _axisX, _axisZ);
				if (AxesY.Count > 0)
				{
					AssignAxisToContour(_wallYZ, AxesY[0], _axisZ);
				}
			}
		}

		/// <summary>
		/// Gets/sets value that controls the displaying of axes and panes.
		/// </summary>
		public bool HideWallsAndAxes
		{
			get { return _hideWallsAndAxes; }
			set { _hideWallsAndAxes = value; }
		}

		/// <summary>
		/// Gets/sets value that controls the displaying of axes and panes.
		/// </summary>
		public bool NoFeetWorld
		{
			get { return _noFeetWorld; }
			set { _noFeetWorld = value; }
		}

		/// <summary>
		/// A null wall is ignored. Each axis is written only when it differs from the wall's
		/// current axis, which keeps repeated setter calls from reassigning the same value.
		/// </summary>
		private void AssignAxisToContour(ChartWall contour, Axis2 axis1, Axis2 axis2)
		{
			if (contour != null)
			{
				if (contour.Axis1 != axis1)
				{
					contour.Axis1 = axis1;
				}

				if (contour.Axis2 != axis2)
				{
					contour.Axis2 = axis2;
				}
			}
		}

		/// <summary>
		/// Gets/sets the XY wall of the chart.
		/// </summary>
		public ChartWall WallXY
		{
			get { return _wallXY; }
			set
			{
				_wallXY = value;
				if (AxesY.Count > 0)
				{
					AssignAxisToContour(_wallXY, _axisX, AxesY[0]);
				}

				// The second entry of AxesY, when present, becomes the XY wall's secondary
				// vertical axis. AxisX2 becomes its secondary horizontal axis on the next lines.
				if (AxesY.Count > 1 && _wallXY.SecAxis2 != AxesY[1])
				{
					_wallXY.SecAxis2 = AxesY[1];
				}

				if (_wallXY.SecAxis1 != _axisX2)
				{
					_wallXY.SecAxis1 = _axisX2;
				}
			}
		}

		/// <summary>
		/// Gets/sets the YZ wall of the chart.
		/// </summary>
		public ChartWall WallYZ
		{
			get { return _wallYZ; }
			set
			{
				_wallYZ = value;
				// The YZ wall pairs the first Y axis with Z, and the X axis setter never touches
				// this wall.
				if (AxesY.Count > 0)
				{
					AssignAxisToContour(_wallYZ, AxesY[0], _axisZ);
				}
			}
		}

		/// <summary>
		/// Gets/sets the ZX wall of the chart.
		/// </summary>
		public ChartWall WallZX
		{
			get { return _wallZX; }
			set
			{
				_wallZX = value;
				AssignAxisToContour(_wallZX, _axisZ, _axisX);
			}
		}

		/// <summary>
		/// Gets the collection of highlight ranges.
		/// </summary>
		public WallRangeCollection WallRanges
		{
			get { return _wallRanges; }
			set { _wallRanges = value; }
		}

		/// <summary>
		/// Gets/sets the directional light ratio.
		/// </summary>
		public float DirectionalLightRatio
		{
			get { return _dirLightRatio; }
			set { _dirLightRatio = value; }
		}

		/// <summary>
		/// Gets/sets value of light source type.
		/// </summary>
		public bool InfiniteLightSource
		{
			get { return _lightSourceFlag; }
			set { _lightSourceFlag = value; }
		}

		/// <summary>
		/// Gets/sets the 3d vector of the light source to modify directional light.
		/// </summary>
		public Vector3d LightSource
		{
			get { return _lightSource; }
			set { _lightSource = value; }
		}

		/// <summary>
		/// Gets if axes in data area are positioned by side and up. (Left-Back instead of Back-Left 
		/// or Right-Forward instead of Forward-Right)
		/// </summary>
		public bool SwappedAxes => AxisX != null && AxisX.AxisDirection != AxisDirection.X;

		/// <summary>
		/// These lines are prepared in Prepare, laid out in SetBoundRect with the cube's width and
		/// height, and drawn in Draw on the X axis plane right after the X axis.
		/// </summary>
		public List<ReferenceLinePart> ReferenceLines { get; private set; }

		/// <summary>
		/// Set during Draw to BoundRect shifted by the renderer's output origin. It is then used as
		/// the clip region while the axes are drawn.
		/// </summary>
		public RectangleF BoundRectWithOffset { get; private set; }
		#endregion


		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ChartArea2"/> class with specified 
		/// <see cref="ChartElement"/> object.
		/// </summary>
		/// <param name="chart"><see cref="ChartElement"/> object that is a parent of this instance.</param>
		public ChartArea2(ChartElement chart)
		{
			// Only the X, secondary X and Z axes and the ZX wall are created here. Y axes and the
			// XY and YZ walls come from outside. Prepare reads AxesY.First(), and
			// CalcExpandedPlotArea reads AxesY[0] and the XY wall, so these must be supplied
			// before layout.
			this._chart = chart;
			_layers = new SeriesCollection3(this);

			_axisX = new CategoryAxis2(this, AxisDirection.X);
			_axisX2 = new CategoryAxis2(this, AxisDirection.X);
			_axisZ = new LogarithmicAxis(this, AxisDirection.Z);
			_wallZX = new ChartWall(AxisZ, AxisX);

			// The secondary X axis starts hidden. It is still prepared and laid out with the
			// cube's width.
			_axisX2.Visible = false;
			_wallRanges = new WallRangeCollection();
			ReferenceLines = new List<ReferenceLinePart>();
		}

		#endregion

		ChartElement _chart;
		SeriesCollection3 _layers;

		/// <summary>
		/// Default depth-to-height ratio of the cube. CalcBoundaries ignores it for the Identical
		/// projection, which gets zero depth.
		/// </summary>
		float depthRatio = 0.4f;
		float orthoDX = 0.1f;
		float orthoDY = 0.2f;

		float angleX;
		float angleY;

		ProjectionType projection;

		float perspectiveRatio;

		Axis2 _axisX, _axisX2, _axisZ;
		ChartWall _wallXY, _wallYZ, _wallZX;
		/// <summary>
		/// Index 0 is the primary Y axis that the walls and layout use. Index 1, if present, is the
		/// XY wall's secondary axis. Every entry is prepared, laid out and drawn.
		/// </summary>
		public readonly List<Axis2> AxesY = new List<Axis2>();
		WallRangeCollection _wallRanges;

		bool _hideWallsAndAxes;
		bool _noFeetWorld;

		float _dirLightRatio;
		/// <summary>
		/// Defaults to an infinite light source. The direction vector below is passed to the
		/// renderer only through the Viewport3D overload of SetRenderingParams.
		/// </summary>
		bool _lightSourceFlag = true;
		Vector3d _lightSource = new Vector3d(1, -1, 100);

		/// <summary>
		/// World-space size of the plot cube, in whole units, produced by CalcBoundaries. It serves
		/// as the renderer's input region and as the length every axis is laid out over.
		/// </summary>
		Size3D _boundingCube = new Size3D(0, 0, 0);
		RectangleF _innerBoundRect = RectangleF.Empty;

        /// <summary>
        /// Calculates all axes limits.
        /// </summary>
        public void CalcAxesMinMax()
		{
			CalcAllMinMax();
		}
		#region Prepare regarding changes in Layers

		/// <summary>
		/// Cache of visible layers sorted by ZOrderComparer. It is rebuilt lazily after Prepare
		/// clears it, so visibility or Z-order changes made after Prepare are not seen until the
		/// next Prepare.
		/// </summary>
		ArrayList _sortedLayers;
		private ArrayList SortedLayers
		{
			get
			{
				if (_sortedLayers == null)
				{
					_sortedLayers = new ArrayList();
					foreach (Series2 layer in _layers)
					{
						if (layer.Visible)
						{
							_sortedLayers.Add(layer);
						}
					}
					_sortedLayers.Sort(new Series2.ZOrderComparer(true));
				}
				return _sortedLayers;
			}
		}
		#endregion
		

		#region IPreparable Members

		public override void Prepare(IRenderContext2 renderer)
		{
            // Clearing the cache makes the following SortedLayers read pick up the current layer
            // visibility and order.
            _sortedLayers = null;
			using (new Viewport3D.StateScope(renderer))
			{
				SetRenderingParams(renderer);
				// A fixed 100-unit cube is used as the world region while preparing, because the
				// real cube is only known after SetBoundRect.
				renderer.InputRegion = new Size3D(100, 100, 100);
				// Each axis records the thickness of the wall beside it, or 0 when that wall is
				// hidden or absent. CalcExpandedPlotArea later adds these weights to the cube
				// before projecting.
				_axisX.AdjacentWallWeight = _wallZX.Visible ? _wallZX.Width : 0f;
				foreach (Axis2 axis in AxesY)
				{
					axis.AdjacentWallWeight = _wallYZ != null && _wallYZ.Visible ? _wallYZ.Width : 0f;
				}
				// Ranges must be known first, because PrepareAxisOrigins converts an axis position
				// into a fraction of its opposite axis's Min to Max range.
				CalcAllMinMax();
				// X is placed against the first Y axis and each Y axis against X. First() throws
				// if no Y axis has been added.
				PrepareAxisOrigins(renderer, _axisX, AxesY.First());
				foreach (Axis2 axis in AxesY)
				{
					PrepareAxisOrigins(renderer, axis, _axisX);
				}

				_axisX.Prepare(renderer);
				_axisX2.Prepare(renderer);
				foreach (Axis2 axis in AxesY)
				{
					axis.Prepare(renderer);
				}
				_axisZ.Prepare(renderer);

				foreach (ReferenceLinePart line in ReferenceLines)
				{
					line.Prepare(renderer);
				}

				if (_wallXY != null)
				{
					_wallXY.Prepare(renderer);
				}

				if (_wallYZ != null)
				{
					_wallYZ.Prepare(renderer);
				}

				// The ZX wall is created in the constructor, so unlike the other two walls it is
				// prepared without a null check.
				_wallZX.Prepare(renderer);

				foreach (object layer in SortedLayers)
				{
					((Series2)layer).Prepare(renderer);
				}

				foreach (object range in _wallRanges)
				{
					((WallRange2)range).Prepare(renderer);
				}
			}

			base.Prepare(renderer);
		}

		/// <summary>
		/// Converts a user axis position from the opposite axis's data units to a 0 to 1 fraction,
		/// only once, guarded by IsAxisPositioned. For example, opposite Min 0, Max 200 and
		/// Position 50 gives 0.25. A NaN position, one outside the half-open range, one equal to
		/// Min, or a zero-width range leaves Position untouched. The method then sets the origin
		/// corner and the direction the axis extends from it.
		/// </summary>
		void PrepareAxisOrigins(IRenderContext2 renderer, Axis2 axis, Axis2 oppositeAxis)
		{
			if (!axis.IsAxisPositioned)
			{
				bool ithasPosition = !double.IsNaN(axis.Position) && InRange(axis.Position, oppositeAxis.Min, oppositeAxis.Max);
				axis.IsAxisPositioned = ithasPosition && axis.Position != oppositeAxis.Min && !(oppositeAxis.Min == oppositeAxis.Max);
				if (axis.IsAxisPositioned)
				{
					axis.Position = (axis.Position - oppositeAxis.Min) / (oppositeAxis.Max - oppositeAxis.Min);
				}
			}
			// The origin starts at the back face (Z = 1). For a reversed opposite axis it moves to
			// the front and to the far end of that axis; Z is then mirrored when the opposite axis
			// points away from the viewer.
			Vector3d axisOriginOrt = Vector3d.UnitZ;
			if (oppositeAxis.Reversed)
			{
				axisOriginOrt.Z = 0;
				axisOriginOrt += oppositeAxis.AxisWorldVector;
			}
			if (!renderer.IsVectorOrientedToObserver(Vector3d.Zero, oppositeAxis.AxisWorldVector)) axisOriginOrt.Z = 1f - axisOriginOrt.Z;
			// The extent defaults to pointing against the opposite axis. The Identical projection
			// only flips it for a reversed axis. Otherwise a front origin extends along -Z, and an
			// axis facing away from the observer flips it.
			var vectorFromOrigin = -oppositeAxis.AxisWorldVector;
			if (Projection == ProjectionType.Identical)
			{
				if (oppositeAxis.Reversed) vectorFromOrigin = -vectorFromOrigin;
			}
			else if (axisOriginOrt.Z == 0)
			{
				vectorFromOrigin = -Vector3d.UnitZ;
			}
			else if (!renderer.IsVectorOrientedToObserver(Vector3d.Zero, oppositeAxis.AxisWorldVector))
			{
				vectorFromOrigin = -vectorFromOrigin;
			}
			axis.AxisExtentVector = vectorFromOrigin;
			axis.AxisOriginOrt = axisOriginOrt;
		}

		/// <summary>
		/// Shrinks the given area for walls or labels, fits the cube, then lays out every axis and
		/// reference line over the cube's dimensions. Cube sizes above 1e9 units mean the fit
		/// degenerated, and a ScaleException is thrown.
		/// </summary>
		public override void SetBoundRect(IRenderContext2 renderer, RectangleF boundRect)
		{
			SetRenderingParams(renderer);
			RectangleF newBoundRect;
			if (HideWallsAndAxes)
			{
				// With walls and axes hidden, 2% of width and height is removed from each side. A
				// 1000-wide area becomes 960 wide.
				newBoundRect = RectangleF.Inflate(boundRect, -0.02f * boundRect.Width, -0.02f * boundRect.Height);
				base.SetBoundRect(renderer, newBoundRect);
				newBoundRect = BoundRect;
			}
			else
			{
				base.SetBoundRect(renderer, boundRect);
				// Otherwise a fixed inset of 240 units on every side leaves room around the plot.
				newBoundRect = RectangleF.Inflate(BoundRect, -240, -240);
			}

			CalcInnerBoundRect(renderer, ref newBoundRect);
			CalcBoundaries(renderer, newBoundRect);
			if (_boundingCube.Width > 1e9 || _boundingCube.Height > 1e9 || _boundingCube.Depth > 1e9)
			{
				throw new ScaleException("CalcBoundaries failed");
			}

			float width = _boundingCube.Width;
			float height = _boundingCube.Height;
			// With swapped axes the X axis runs along the cube's height. Swapping keeps the X axis
			// length tied to the X axis and the Y axis length tied to the Y axis.
			if (SwappedAxes)
			{
				float c = height;
				height = width;
				width = c;
			}
			_axisX.Layout(0, width);
			foreach (Axis2 axis in AxesY)
			{
				// Y axes also receive the width, in addition to their own length.
				axis.Layout(0, height, width);
			}

			_axisZ.Layout(0, _boundingCube.Depth);
			_axisX2.Layout(0, width);

			foreach (ReferenceLinePart line in ReferenceLines)
			{
				line.Layout(width, height);
			}
		}

		/// <summary>
		/// Copies rotation, orthogonal shift, projection type and perspective onto the camera. Draw
		/// passes a Viewport3D, which selects the overload below that also sets lighting.
		/// </summary>
		private void SetRenderingParams(IProjectionCamera renderer)
		{
			renderer.RotationAngleX = RotationAngleX;
			renderer.RotationAngleY = RotationAngleY;
			renderer.DX = OrthoDX;
			renderer.DY = OrthoDY;
			renderer.Projection = Projection;
			renderer.PerspectiveRatio = perspectiveRatio;
		}

		private void SetRenderingParams(Viewport3D renderer)
		{
			SetRenderingParams((IProjectionCamera)renderer);
			renderer.DirectionalLightRatio = _dirLightRatio;
			renderer.InfiniteLightSource = _lightSourceFlag;
			renderer.LightSource = _lightSource;
		}

		/// <summary>
		/// Builds, for each auto-scaled axis of each visible layer, the distinct data proxies that
		/// feed it. Proxies are deduplicated with IndexOf. Each proxy's index maps to the last
		/// layer that used it. Series views with fewer series sets than the renderer's count index
		/// are skipped.
		/// </summary>
		private void CalcSizeOfDataSrcFilled(Hashtable vars)
		{
			ArrayList axes = null;
			foreach (Series2 layer in SortedLayers)
			{
				axes = new ArrayList(2);
				if (layer.AxisX.AutoScale != 0) axes.Add(layer.AxisX);
				if (layer.AxisY.AutoScale != 0) axes.Add(layer.AxisY);
				foreach (Axis2 axis in axes)
				{
					// A layer's X axis reads the X value indexes and any other axis reads the Y
					// value indexes.
					SeriesIndexes seriesIndex = (layer.AxisX == axis) ? SeriesIndexes.XValue : SeriesIndexes.YValue;
					if (!vars.Contains(axis))
					{
						vars.Add(axis, new SeriesData());
					}
					SeriesData axisData = vars[axis] as SeriesData;
					foreach (SeriesView item in layer.Renderer.GetFilteredSeriesColl())
					{
						if (item.SeriesSet.Count >= layer.Renderer.SeriesIndex(SeriesIndexes.Count))
						{
							int[] indcs = layer.Renderer.SeriesIndexA(seriesIndex);
							// With no index array, value axes skip the view, while a category axis
							// falls back to a one-element array holding 0, the first series set.
							if (indcs == null)
							{
								if (!(axis is CategoryAxis2))
								{
									continue;
								}
								indcs = new int[1];
							}
							foreach (int setIndex in indcs)
							{
								WrappedSeries dataProxy = item.SeriesSet[setIndex];
								int proxyIndex = axisData.DataProxies.IndexOf(dataProxy);
								if (proxyIndex < 0)
								{
									proxyIndex = axisData.DataProxies.Add(dataProxy);
								}
								axisData.ProxyIndexToLayerMap[proxyIndex] = layer;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Per-axis bucket: DataProxies lists each proxy once, and ProxyIndexToLayerMap ties a
		/// proxy's position in that list to a layer.
		/// </summary>
		class SeriesData
		{
			public SeriesCollection2 DataProxies = new SeriesCollection2();
			public Hashtable ProxyIndexToLayerMap = new Hashtable();
		}

		/// <summary>
		/// Sets ActualMin and ActualMax for every axis found by CalcSizeOfDataSrcFilled. Category,
		/// ValueAxis, SeriesAxis and remaining axes each follow their own rule, and the remaining
		/// axes are cast to LogarithmicAxis.
		/// </summary>
		private void CalcAllMinMax()
		{
			var allA = new Hashtable(4);
			CalcSizeOfDataSrcFilled(allA);

			foreach (Axis2 axis in allA.Keys)
			{
				SeriesData _axisVars = allA[axis] as SeriesData;
				double min = double.MaxValue;
				double max = double.MinValue;
				if (axis is CategoryAxis2)
				{
					// Category range runs from 0 to the longest proxy's point count. Proxies with
					// 5 and 8 points give 0 to 8. A bound whose AutoScale flag is clear keeps the
					// user's value, and the max is raised to at least the min.
					max = min = 0;
					foreach (WrappedSeries dataProxy in _axisVars.DataProxies)
					{
						max = Math.Max(max, dataProxy.Count);
					}
					if ((axis.AutoScale & AutoScaleType.Min) == 0)
					{
						min = axis.ActualMin;
					}
					if ((axis.AutoScale & AutoScaleType.Max) == 0)
					{
						max = axis.ActualMax;
					}
					axis.ActualMin = min;
					axis.ActualMax = Math.Max(min, max);
				}
				else
				{
					if (axis is ValueAxis)
					{
						var y2 = axis as ValueAxis;
						y2.CalcMinMaxValue(out min, out max);
						y2.AdjustRange(min, max, true);
						// Min greater than max means no data was found, so the range collapses to
						// 0 to 0 before auto scaling.
						if (min > max)
						{
							min = max = 0;
						}
						y2.ApplyAutoScale(min, max, axis.AutoScale);
					}
					else
					{
						bool isClustered100 = false;
						if (axis is SeriesAxis)
						{
							(axis as SeriesAxis).CalcMinMaxValue(out min, out max);
						}
						else
						{
							// Every layer in Layers gets an entry, not only the layers on this
							// axis. Stacked layers start at 0 so they can accumulate, and so their
							// entries always include zero. Other layers start at sentinels that
							// any real value replaces.
							var minZeroDic = new Hashtable(Layers.Count);
							var maxZeroDic = new Hashtable(Layers.Count);
							foreach (Series2 _layer in Layers)
							{
								if (_layer.Renderer is StackedChartBase)
								{
									minZeroDic[_layer] = maxZeroDic[_layer] = 0.0;
								}
								else
								{
									minZeroDic[_layer] = double.MaxValue;
									maxZeroDic[_layer] = double.MinValue;
								}
							}
							for (int j = 0; j < _axisVars.DataProxies.Count; j++)
							{
								WrappedSeries dataProxy = _axisVars.DataProxies[j];
								// The proxy's layer is the last one recorded for it by
								// CalcSizeOfDataSrcFilled.
								var _layer = _axisVars.ProxyIndexToLayerMap[j] as Series2;
								var renderer = _layer.Renderer as StackedChartBase;
								if (renderer == null || !renderer.IsStacked100Pct)
								{
									_layer.Renderer.CalcMinMaxValue(dataProxy, out var _minLocal, out var _maxLocal);
									if (renderer is not null)
									{
										// For stacked renderers negatives add to the min and
										// positives add to the max. Proxies spanning -2 to 5 and
										// -1 to 3 give a layer range of -3 to 8.
										if (_minLocal < 0.0)
										{
											minZeroDic[_layer] = (double)minZeroDic[_layer] + _minLocal;
										}
										if (_maxLocal > 0.0)
										{
											maxZeroDic[_layer] = (double)maxZeroDic[_layer] + _maxLocal;
										}
									}
									else
									{
										minZeroDic[_layer] = Math.Min((double)minZeroDic[_layer], _minLocal);
										maxZeroDic[_layer] = Math.Max((double)maxZeroDic[_layer], _maxLocal);
									}
								}
							}
							// Assumed true until a layer is found that is not 100% stacked. Only
							// when every layer is 100% stacked are the totals replaced by
							// per-point percentages.
							isClustered100 = true;
							foreach (Series2 layer in Layers)
							{
								var _layerRenderer = (layer.Renderer as StackedChartBase);
								if (_layerRenderer == null || !_layerRenderer.IsStacked100Pct)
								{
									isClustered100 = false;
									continue;
								}
								int pointCount = 0;
								double _minZero, _maxZero;
								foreach (object view in layer.SeriesViews)
								{
									pointCount = Math.Max(((SeriesView)view).Series.Count, pointCount);
								}
								_minZero = 0.0;
								_maxZero = 0.0;
								for (int k = 0; k < pointCount; k++)
								{
									StackedChartBase.CalcPointMinMax(layer, k, out var minLocal, out var maxLocal);
									if (maxLocal != minLocal)
									{
										// Each point's stacked span is scaled to 100. A point from
										// -20 to 60 gets factor 1.25, giving -25 and 75. Points
										// with equal min and max are skipped, which avoids
										// dividing by zero.
										double debuglt100 = 100.0 / (maxLocal - minLocal);
										_maxZero = Math.Max(_maxZero, maxLocal * debuglt100);
										_minZero = Math.Min(_minZero, minLocal * debuglt100);
									}
								}
								maxZeroDic[layer] = _maxZero;
								minZeroDic[layer] = _minZero;
							}
							foreach (double value in minZeroDic.Values)
							{
								min = Math.Min(min, value);
							}
							foreach (double value in maxZeroDic.Values)
							{
								max = Math.Max(max, value);
							}
						}
						// When every entry kept its sentinel, as with no data, min exceeds max and
						// the range collapses to 0 to 0.
						if (min > max)
						{
							min = max = 0.0;
						}
						((LogarithmicAxis)axis).ApplySmartAutoScale(min, max);
						// After auto scaling, a 100% stacked axis is clamped to the -100 to 100
						// percentage range.
						if (isClustered100)
						{
							if (axis.ActualMax > 100.0)
							{
								axis.ActualMax = 100.0;
							}
							if (axis.ActualMin < -100.0)
							{
								axis.ActualMin = -100.0;
							}
						}
					}
				}
			}

			allA.Clear();
		}

		/// <summary>
		/// Fits the cube into location in two passes. Pass one starts at 1000 units wide, with
		/// height from the location's aspect ratio and depth from depthRatio. For a 2000 by 1000
		/// location that is 1000 by 500 by 400. Pass two restarts from the width the first pass
		/// produced, so the projection, which need not scale linearly under perspective, is
		/// measured near its final size.
		/// </summary>
		void CalcBoundaries(IProjectionCamera renderer, RectangleF location)
		{
			using (new Viewport3D.StateScope(renderer))
			{
				float aspectRatio = location.Width > 0f ? location.Height / location.Width : 1f;
				float relZDepth = (projection != ProjectionType.Identical) ? depthRatio : 0f;
				float cubeSize = 1000f;
				for (int pass = 0; pass < 2; pass++)
				{
					_boundingCube = new Size3D((int)cubeSize, (int)(cubeSize * aspectRatio), (int)(cubeSize * relZDepth));
					_innerBoundRect = location;
					RectangleF expandedPlotArea = CalcExpandedPlotArea(renderer);
					float xscale = location.Width / expandedPlotArea.Width;
					float yscale = location.Height / expandedPlotArea.Height;
					RectangleF rcContraction = location;
					// The side with more room is shrunk symmetrically so one scale, the smaller of
					// the two, fits both. With xscale 2 and yscale 1.5 the target width becomes
					// 75% of location, centred, and the rectangle is scaled by 1.5.
					if (xscale > yscale)
					{
						float ptGreaterFactor = rcContraction.Width * yscale / xscale;
						rcContraction.Inflate((0f - (rcContraction.Width - ptGreaterFactor)) / 2f, 0f);
					}
					else
					{
						float ptGreaterFactor2 = rcContraction.Height * xscale / yscale;
						rcContraction.Inflate(0f, (0f - (rcContraction.Height - ptGreaterFactor2)) / 2f);
					}
					float xscaleCorrection = Math.Min(xscale, yscale);
					// The inner rectangle is moved so that the projected area's corner lands on
					// the corner of the centred, contracted rectangle.
					_innerBoundRect.X += (xscale * (rcContraction.X - expandedPlotArea.X));
					_innerBoundRect.Y += (yscale * (rcContraction.Y - expandedPlotArea.Y));
					_innerBoundRect.Width *= xscaleCorrection;
					_innerBoundRect.Height *= xscaleCorrection;
					cubeSize = _innerBoundRect.Width;
				}
			}
		}

		/// <summary>
		/// Returns the screen bounds of the cube grown by the adjacent wall thicknesses. It
		/// projects the cube's front and back faces and takes the bounding box of all eight
		/// corners. An output region of 1 pixel or less yields Empty, and NoFeetWorld skips walls
		/// and returns the output region itself.
		/// </summary>
		RectangleF CalcExpandedPlotArea(IProjectionCamera renderer)
		{
			renderer.InputRegion = _boundingCube;
			renderer.OutputRegion = Rectangle.Ceiling(_innerBoundRect);
			if (renderer.OutputRegion.Width <= 1 || renderer.OutputRegion.Height <= 1)
			{
				return RectangleF.Empty;
			}
			if (NoFeetWorld)
			{
				return renderer.OutputRegion;
			}
			Size3D newCube = _boundingCube;
			Vector3d vector3d = Vector3d.Zero;
			Axis2[] axes = new Axis2[2] { _axisX, AxesY[0] };
			foreach (Axis2 axis in axes)
			{
				// The wall weight is truncated to whole units. It widens or heightens the cube
				// along each non-zero component of the axis direction, and shifts the origin back
				// so the wall sits before the data.
				int wallWeight = (int)axis.AdjacentWallWeight;
				if (wallWeight > 0)
				{
					if (axis.AxisWorldVector.X != 0f)
					{
						newCube.Width += wallWeight;
					}
					if (axis.AxisWorldVector.Y != 0f)
					{
						newCube.Height += wallWeight;
					}
					if (axis.AxisWorldVector.X != 0f && renderer.IsVectorOrientedToObserver(Vector3d.Zero, axis.AxisWorldVector))
					{
						vector3d.X -= wallWeight;
					}
					vector3d.Y -= wallWeight;
				}
			}
			// XY wall thickness extends the cube's depth and moves its front plane forward by the
			// same amount.
			if (_wallXY.Width > 0f)
			{
				vector3d.Z -= _wallXY.Width;
				newCube.Depth += (int)_wallXY.Width;
			}
			PointF[] wpoFront = new PointF[]
			{
				new PointF(vector3d.X, vector3d.Y),
				new PointF(vector3d.X + newCube.Width, vector3d.Y),
				new PointF(vector3d.X + newCube.Width, vector3d.Y + newCube.Height),
				new PointF(vector3d.X, vector3d.Y + newCube.Height)
			};
			PointF[] wpoBack = (PointF[])wpoFront.Clone();
			renderer.SetPlane(new Vector3d(0f, 0f, vector3d.Z), Vector3d.UnitX, Vector3d.UnitY);
			wpoFront = renderer.TransformPoints(wpoFront);
			renderer.SetPlane(new Vector3d(0f, 0f, vector3d.Z + newCube.Depth), Vector3d.UnitX, Vector3d.UnitY);
			wpoBack = renderer.TransformPoints(wpoBack);
			PointF[] allCorners = new PointF[8];
			wpoFront.CopyTo(allCorners, 0);
			wpoBack.CopyTo(allCorners, 4);
			return GeometryHelper.GetPolygonBounds(allCorners);
		}
		/// <summary>
		/// Narrows boundRectangle by the space that axis labels need. Left and right spans come
		/// from visible Y and X axes, and the top or bottom span from the axis with horizontal
		/// labels. Nothing changes when the output region or the rectangle is under about 10 units.
		/// </summary>
		void CalcInnerBoundRect(IRenderContext2 renderer, ref RectangleF boundRectangle)
		{
			if (renderer.OutputRegion.Width < 10 ||
				renderer.OutputRegion.Height <= 10 ||
				boundRectangle.Height < 10 ||
				boundRectangle.Width < 10)
			{
				return;
			}

			float hLabelsHSpan = 0f;
			float hLabelsLSpan = 0f;
			float vLabelsLSpan = 0f;
			float vLabelsRSpan = 0f;
			List<Axis2> lstAxes = new List<Axis2>();
			// When several axes have top or bottom labels, the last one in the list is the axis
			// used.
			Axis2 axesX = null; // Axes for make horizontal labels below. 
			bool extentNescessity = false;
			if (!_hideWallsAndAxes)
			{
				if (AxisX.Visible)
				{
					lstAxes.Add(AxisX);
				}
				lstAxes.AddRange(AxesY.Where(a => a.Visible));
			}
			foreach (Axis2 axis in lstAxes)
			{
				switch (axis.LabelsPosition)
				{
					case ElementsPosition.Bottom:
						axesX = axis;
						hLabelsLSpan += axis.Width;
						break;
					case ElementsPosition.Top:
						axesX = axis;
						hLabelsHSpan += axis.Width;
						break;
					case ElementsPosition.Left:
						// A second axis on the same side marks that the side is shared, so
						// compression below caps every axis there to the side's whole compressed
						// span.
						if (vLabelsLSpan > 0.0)
						{
							extentNescessity = true;
						}

						// A side's span is the widest axis plus its offset, not a sum, since axes
						// on one side overlap in this reservation.
						vLabelsLSpan = Math.Max(vLabelsLSpan, axis.Width + axis.Offset);
						break;
					case ElementsPosition.Right:
						if (vLabelsRSpan > 0)
						{
							extentNescessity = true;
						}

						vLabelsRSpan = Math.Max(vLabelsRSpan, axis.Width + axis.Offset);
						break;
				}
			}
			// Labels may take at most 80% of the width. With width 1000, left 600 and right 400,
			// the ratio is 0.8, so left axes are capped at 480 and right axes at 320 through
			// SetMaxExtent.
			if (vLabelsLSpan + vLabelsRSpan > boundRectangle.Width * 0.8F)
			{
				float compressRatio = boundRectangle.Width * 0.8F / (vLabelsLSpan + vLabelsRSpan);
				foreach (Axis2 axis in lstAxes)
				{
					if (axis.LabelsPosition == ElementsPosition.Left && vLabelsLSpan > 0)
					{
						if (extentNescessity)
						{
							axis.SetMaxExtent(vLabelsLSpan * compressRatio);
						}
						else
						{
							axis.SetMaxExtent(axis.Width * compressRatio);
						}
					}
					if (axis.LabelsPosition == ElementsPosition.Right && vLabelsRSpan > 0)
					{
						if (extentNescessity)
						{
							axis.SetMaxExtent(vLabelsRSpan * compressRatio);
						}
						else
						{
							axis.SetMaxExtent(axis.Width * compressRatio);
						}
					}
				}

				// After capping, spans are recomputed from the axes' new widths, without offsets.
				vLabelsLSpan = vLabelsRSpan = 0f;
				foreach (Axis2 axis in lstAxes)
				{
					switch (axis.LabelsPosition)
					{
						case ElementsPosition.Left:
							vLabelsLSpan = Math.Max(vLabelsLSpan, axis.Width);
							break;
						case ElementsPosition.Right:
							vLabelsRSpan = Math.Max(vLabelsRSpan, axis.Width);
							break;
					}
				}
			}
			boundRectangle.Offset(vLabelsLSpan, 0f);
			boundRectangle.Width -= vLabelsLSpan + vLabelsRSpan;
			if (axesX != null)
			{
				SetRenderingParams(renderer);
				// The cube is fitted to the narrowed rectangle so the projected length of the X
				// axis can be measured before its labels are laid out.
				CalcBoundaries(renderer, boundRectangle);
				RectangleF expandedPlotArea = CalcExpandedPlotArea(renderer);
				PointF[] pts = new PointF[2]
				{
					PointF.Empty,
					new PointF(_boundingCube.Width, 0f)
				};
				renderer.SetPlane(Vector3d.Zero, Vector3d.UnitX, Vector3d.UnitY);
				pts = renderer.TransformPoints(pts);
				float maxExtent = boundRectangle.Width;
				if (expandedPlotArea.Width > 0f)
				{
					// The allowed label extent is the rectangle width times the share of the
					// projected area that the X axis edge, from origin to cube width, covers.
					maxExtent *= Math.Abs(pts[0].X - pts[1].X) / expandedPlotArea.Width;
				}

				// Label height is capped at 80% of the rectangle height. The axis's resulting
				// width then replaces the top span if one was reserved, otherwise the bottom span.
				axesX.LayoutLabels(renderer, maxExtent, boundRectangle.Height * 0.8F);
				if (hLabelsHSpan > 0f)
				{
					hLabelsHSpan = axesX.Width;
				}
				else if (hLabelsLSpan > 0f)
				{
					hLabelsLSpan = axesX.Width;
				}

				boundRectangle.Offset(0f, hLabelsHSpan);
				boundRectangle.Height -= hLabelsHSpan + hLabelsLSpan;
			}
		}

		#endregion

		#region IDrawable Members

		/// <summary>
		/// Draws walls, layers and axes into the inner rectangle shifted by the output origin.
		/// Camera state and clip region are saved and restored in finally, also when a
		/// ScaleException ends drawing early. Pie-like chart types first call the base drawing and
		/// then continue.
		/// </summary>
		public override void Draw(Viewport3D renderer, IChartMeasureContext context)
		{
			if (_chart.Type == ChartType.Doughnut ||
				_chart.Type == ChartType.Funnel ||
				_chart.Type == ChartType.Pyramid ||
				_chart.Type == ChartType.Pie)
			{
				base.Draw(renderer, context);
			}

			// An X or Y axis 20 world units long or less means the plot is too small, and nothing
			// more is drawn.
			if (_axisX.WorldWidth <= 20 || AxesY.Any(a => a.WorldWidth <= 20))
			{
				return;
			}

			// Offset the context if necessary
			PointF outputOffset = new PointF(renderer.OutputRegion.X, renderer.OutputRegion.Y);
			RectangleF area3d = _innerBoundRect;
			area3d.Offset(outputOffset);

			RectangleF bounds = BoundRect;
			bounds.Offset(outputOffset);
			BoundRectWithOffset = bounds;

			object state = renderer.CurrentState;
			RectangleF? prevClipRectangle = renderer.ClipRegion;
			try
			{
				SetRenderingParams(renderer);
				renderer.InputRegion = _boundingCube;
				renderer.OutputRegion = Rectangle.Ceiling(area3d);
				renderer.IsLeftHanded = SwappedAxes;

				if (!_hideWallsAndAxes && AxesY.Any())
				{
					Axis2 axis = AxesY[0];
					if (!SwappedAxes)
					{
						if (_wallYZ != null)
						{
							// Without swapped axes, the YZ wall moves to the far end of the X
							// axis, past the wall's own thickness, when X points away from the
							// observer. With swapped axes the ZX wall is moved along the first Y
							// axis instead.
							_wallYZ.Offset = renderer.IsVectorOrientedToObserver(Vector3d.Zero, AxisX.AxisWorldVector) ? Vector3d.Zero : AxisX.AxisWorldVector * (AxisX.WorldWidth + _wallYZ.Width);
						}
					}
					else
					{
						_wallZX.Offset = !renderer.IsVectorOrientedToObserver(Vector3d.Zero, axis.AxisWorldVector) ? Vector3d.Zero : axis.AxisWorldVector * (axis.WorldWidth + _wallZX.Width);
					}

					// Highlight ranges are attached to all three walls only when a YZ wall exists.
					// They are detached after the YZ wall is drawn.
					if (_wallYZ != null)
					{
						_wallZX.WallRanges = _wallRanges;
						_wallXY.WallRanges = _wallRanges;
						_wallYZ.WallRanges = _wallRanges;
					}

					_wallXY.Draw(renderer, context);
					// The XY wall is always drawn. The ZX wall is drawn with swapped axes or when
					// it faces the viewer, and the YZ wall without swapped axes or when it faces
					// the viewer.
					if (SwappedAxes || _wallZX.IsPlaneOrientedToFace(renderer))
					{
						_wallZX.Draw(renderer, context);
					}

					if (_wallYZ != null)
					{
						if (!SwappedAxes || _wallYZ.IsPlaneOrientedToFace(renderer))
						{
							_wallYZ.Draw(renderer, context);
							_wallZX.WallRanges = null;
							_wallXY.WallRanges = null;
							_wallYZ.WallRanges = null;
						}
					}
				}

				// Layers are clipped to the projected plot unless NoFeetWorld, where the whole
				// output region is used.
				RectangleF clippingRectangle = _noFeetWorld ? renderer.OutputRegion : renderer.ComputeClipBounds();
				renderer.ClipRegion = clippingRectangle;
				float layerBoundsZ = 0;
				foreach (Series2 layer in SortedLayers)
				{
					// Each layer gets the Z slot between the previous layer's Z and its own, less
					// 10% on each side, centred. Previous Z 0 and layer Z 10 give depth 8 and
					// centre 5.
					float depth = layer.Z - layerBoundsZ;
					float margin = depth * 0.1f;
					depth -= 2f * margin;
					float zOffset = layer.Z - margin - depth / 2f;
					layer.Draw(renderer, zOffset, depth, _boundingCube.Depth);
					layerBoundsZ = layer.Z;
				}

				// Axes are clipped to the element bounds rather than the plot, so labels outside
				// the projected plot stay visible.
				renderer.ClipRegion = BoundRectWithOffset;

				if (!_hideWallsAndAxes)
				{
					foreach (Axis2 axis in new[] { _axisX }.Union(AxesY))
					{
						// The axis plane starts at the corner given by AxisOriginOrt, scaled by
						// the cube's size, and spans the axis direction and its extent direction.
						Vector3d axisOffset = new Vector3d(axis.AxisOriginOrt.X * _boundingCube.Width, axis.AxisOriginOrt.Y * _boundingCube.Height, axis.AxisOriginOrt.Z * _boundingCube.Depth);
						renderer.SetPlane(axisOffset, axis.AxisWorldVector, axis.AxisExtentVector);
						axis.Draw(renderer, context);

						if (axis == _axisX)
						{
							foreach (ReferenceLinePart line in ReferenceLines)
							{
								line.Draw(renderer, context);
							}
						}
					}
				}

				if (context is null) return;

				// calculate plot area using the context's twips per pixel ratios
				float xScale = context.TwipsPerPixelX;
				float yScale = context.TwipsPerPixelY;
				// BoundRect is divided by the context's twips-per-pixel ratios and reported as the
				// plot area measure.
				var plotRectTwips = new RectangleF(BoundRect.X / xScale, BoundRect.Y / yScale, BoundRect.Width / xScale, BoundRect.Height / yScale);
				context.AddMeasure(new ChartPartArea(ChartParts.PlotArea, plotRectTwips, 0));
				return;
			}
			catch (ScaleException)
			{
				// ignore ugly layouts for 3d charts
			}
			finally
			{
                renderer.ClipRegion = prevClipRectangle;
				renderer.CurrentState = state;
			}
		}
		#endregion

		#region IContainer Members

		public override float VerticalElasticity
		{
			get { return 2; }
		}

		public override float HorizontalElasticity
		{
			get { return 2; }
		}
		#endregion

		/// <summary>
		/// Half-open range test that ignores the order of the bounds. With bounds 10 and 0, the
		/// value 0 is in range and 10 is not.
		/// </summary>
		static bool InRange(double val, double a, double b)
		{
			return Math.Min(a, b) <= val && val < Math.Max(a, b);
		}
	}
}
