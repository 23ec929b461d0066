/*
 * Lays out and draws a three-dimensional chart scene made of five axes (a category X axis plus
 * value axes X2, Y, Y2 and Z), three walls, a layer collection and wall ranges. Prepare pushes the
 * view and lighting settings into the DrawDevice, gives every axis a provisional 0..1000 world
 * range, autoscales axis ranges from the visible layers' series, and then prepares the axes, walls
 * and ranges. DrawScene fits the projected world box into the padded bounds, repeating the axis
 * layout until the box size settles. It then draws each wall either before or after the layers
 * depending on whether it faces the observer, draws the layers in Z order, and finishes with the
 * primary axes and the marker layers. The axis and wall property setters keep each wall's primary
 * and secondary axis references pointing at the scene's current axes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Axes
{
    /// <summary>
    /// The scene owns its axes and walls; walls hold references to the axes, so replacing either
    /// through the properties rewires the other side.
    /// </summary>
    internal sealed class Scene3D : ChartElement2
    {
        #region Fields (46)

        /// <summary>
        /// Upper clamp for the height-to-width ratio of the world box in CalcPlotArea; the lower
        /// clamp there is 0.05.
        /// </summary>
        private const float HeightRatioLimit = 20f;
        /// <summary>
        /// Smallest usable width or height, in device units, of the plot area; CalcHeightRatio also
        /// uses it as the growth step per pass.
        /// </summary>
        private const float MinPlotAreaSize = 10f;
        /// <summary>
        /// Fraction of the data span added as margin during autoscaling; for data 10..110 the
        /// margin is 1, giving 9..111 before tick snapping.
        /// </summary>
        private const double AutoScaleMarginRatio = 0.01;
        private float rotationAngleX;
        private float rotationAngleY;
        private ProjectionType projection;
        private float perspectiveRatio = 0.5f;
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
        private WallRangeCollection wallRanges;
        /// <summary>
        /// World box set by CalcPlotArea: width in device units, height from the clamped ratio,
        /// depth from zDepthRatio.
        /// </summary>
        private Bar worldBox = Bar.Empty;
        private bool hideWallsAndAxes;
        private bool noFeetWorld;
        private bool isInvertedXY;
        private Padding padding;
        private Line seriesLine;
        /// <summary>
        /// Screen rectangle the world box is projected into; CalcPlotArea rescales and shifts it so
        /// the projected box fits the bounds.
        /// </summary>
        private RectangleF plotRect = RectangleF.Empty;

        /// <summary>
        /// Depth of the world box as a fraction of the smaller of its width and height; ignored,
        /// giving zero depth, when Projection is the default value.
        /// </summary>
        private float zDepthRatio = 0.4f;

        /// <summary>
        /// Copied to device.DX by ApplyViewSettings; OrthoDY below likewise goes to device.DY.
        /// </summary>
        private float orthoDX = 0.1f;

        private float orthoDY = 0.2f;

        private bool infiniteLightSource = true;

        /// <summary>
        /// Default light position, handed to the device together with InfiniteLightSource.
        /// </summary>
        private AxisVector lightSource = new AxisVector(1f, -1f, 100f);

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// The axes are created before the walls because the Wall property setters read AxisX2 and
        /// AxisY2 to wire the secondary axes.
        /// </summary>
        public Scene3D(IFormatProvider formatProvider)
        {
            layers = new LayerCollection(this);
            // Only the primary X axis is a CategoryAxis; autoscaling treats it as a 0..item-count
            // range instead of a data range.
            axisX = new CategoryAxis(this, AxisDirection.X, formatProvider);
            axisX2 = new ValueAxis(this, AxisDirection.X, formatProvider);
            axisY = new ValueAxis(this, AxisDirection.Y, formatProvider);
            axisY2 = new ValueAxis(this, AxisDirection.Y, formatProvider);
            axisZ = new ValueAxis(this, AxisDirection.Z, formatProvider);
            WallXY = new Wall(AxisX, AxisY);
            WallYZ = new Wall(AxisY, AxisZ);
            WallZX = new Wall(AxisZ, AxisX);
            // Secondary axes start hidden, so SubtractAxesSpace reserves no room for them until
            // they are made visible.
            axisX2.Visible = axisY2.Visible = false;
            wallRanges = new WallRangeCollection();
        }

        #endregion Constructors

        #region Properties (20)

        public Padding Padding
        {
            get { return padding; }
            set { padding = value; }
        }

        public bool IsInvertedXY
        {
            get { return isInvertedXY; }
            set { isInvertedXY = value; }
        }

        public LayerCollection Layers
        {
            get { return layers; }
        }

        public ProjectionType Projection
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

        public float OrthoDX
        {
            get { return orthoDX; }
            set { orthoDX = value; }
        }

        public float OrthoDY
        {
            get { return orthoDY; }
            set { orthoDY = value; }
        }

        public float PerspectiveRatio
        {
            get { return perspectiveRatio; }
            set { perspectiveRatio = value; }
        }

        public float ZDepthRatio
        {
            get { return zDepthRatio; }
            set { zDepthRatio = value; }
        }

        /// <summary>
        /// Each primary axis belongs to two walls; X is Axis1 of the XY wall and Axis2 of the ZX
        /// wall, so both are updated here.
        /// </summary>
        public ChartAxis AxisX
        {
            get { return axisX; }
            set
            {
                axisX = value;
                SetWallAxes(WallXY, axisX, axisY);
                SetWallAxes(WallZX, axisZ, axisX);
            }
        }

        public ChartAxis AxisY
        {
            get { return axisY; }
            set
            {
                axisY = value;
                SetWallAxes(WallXY, axisX, axisY);
                SetWallAxes(WallYZ, axisY, axisZ);
            }
        }

        /// <summary>
        /// X2 is the first secondary axis of the XY wall and the second secondary axis of the ZX
        /// wall.
        /// </summary>
        public ChartAxis AxisX2
        {
            get { return axisX2; }
            set
            {
                axisX2 = value;

                if (WallXY.SecAxis1 != axisX2)
                {
                    WallXY.SecAxis1 = axisX2;
                }

                if (WallZX.SecAxis2 != axisX2)
                {
                    WallZX.SecAxis2 = axisX2;
                }
            }
        }

        /// <summary>
        /// Y2 is the second secondary axis of the XY wall and the first secondary axis of the YZ
        /// wall.
        /// </summary>
        public ChartAxis AxisY2
        {
            get { return axisY2; }
            set
            {
                axisY2 = value;

                if (WallXY.SecAxis2 != axisY2)
                {
                    WallXY.SecAxis2 = axisY2;
                }

                if (WallYZ.SecAxis1 != axisY2)
                {
                    WallYZ.SecAxis1 = axisY2;
                }
            }
        }

        public ChartAxis AxisZ
        {
            get { return axisZ; }
            set
            {
                axisZ = value;
                SetWallAxes(WallZX, axisZ, axisX);
                SetWallAxes(WallYZ, axisY, axisZ);
            }
        }

        public bool HideWallsAndAxes
        {
            get { return hideWallsAndAxes; }
            set { hideWallsAndAxes = value; }
        }

        public bool NoFeetWorld
        {
            get { return noFeetWorld; }
            set { noFeetWorld = value; }
        }

        /// <summary>
        /// A null wall is ignored, and each axis reference is assigned only when it differs from
        /// the one the wall already holds.
        /// </summary>
        private void SetWallAxes(Wall wall, ChartAxis axis1, ChartAxis axis2)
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

        /// <summary>
        /// Pairs the wall with X and Y as primary axes, and with X2 as SecAxis1 and Y2 as SecAxis2.
        /// </summary>
        public Wall WallXY
        {
            get { return wallXY; }
            set
            {
                wallXY = value;
                SetWallAxes(wallXY, AxisX, AxisY);

                if (wallXY != null)
                {
                    if (wallXY.SecAxis2 != AxisY2)
                    {
                        wallXY.SecAxis2 = AxisY2;
                    }
                }

                if (wallXY != null)
                {
                    if (wallXY.SecAxis1 != AxisX2)
                    {
                        wallXY.SecAxis1 = AxisX2;
                    }
                }
            }
        }

        /// <summary>
        /// The YZ wall gets Y2 as SecAxis1 and no SecAxis2.
        /// </summary>
        public Wall WallYZ
        {
            get { return wallYZ; }
            set
            {
                wallYZ = value;
                SetWallAxes(wallYZ, AxisY, AxisZ);

                if (wallYZ != null)
                {
                    if (wallYZ.SecAxis1 != AxisY2)
                    {
                        wallYZ.SecAxis1 = AxisY2;
                    }
                }
            }
        }

        /// <summary>
        /// The ZX wall gets X2 as SecAxis2 and no SecAxis1.
        /// </summary>
        public Wall WallZX
        {
            get { return wallZX; }
            set
            {
                wallZX = value;
                SetWallAxes(wallZX, AxisZ, AxisX);

                if (wallZX != null)
                {
                    if (wallZX.SecAxis2 != AxisX2)
                    {
                        wallZX.SecAxis2 = AxisX2;
                    }
                }
            }
        }

        public Line SeriesLine
        {
            get { return seriesLine; }
            set { seriesLine = value; }
        }

        public WallRangeCollection WallRanges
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


        public AxisVector LightSource
        {
            get { return lightSource; }
            set { lightSource = value; }
        }

        #endregion Properties

        #region Methods (17)

        /// <summary>
        /// Runs the same autoscaling as Prepare without touching the device or preparing the axes
        /// and walls.
        /// </summary>
        public void CalcAxesMinMax()
        {
            CalculateAxesMinMax();
        }

        /// <summary>
        /// Everything inside the render scope works on a provisional device setup; base.Prepare
        /// runs only after the scope is disposed.
        /// </summary>
        public override void Prepare(DrawDevice device)
        {
            using (new DrawDevice.RenderScope(device))
            {
                ApplyViewSettings(device);
                // A fixed 100-unit cube mapped to a 100x100 output gives the axes a projection to
                // prepare against before the real plot area is known.
                device.InputRegion = new Bar(100, 100, 100);
                device.OutputRegion = new Rectangle(0, 0, 100, 100);

                // Each primary axis is offset by the width of the wall perpendicular to it when
                // that wall is visible, and by zero otherwise.
                axisX.PrimaryOffset = wallZX.Visible ? wallZX.Width : 0;
                axisY.PrimaryOffset = wallYZ.Visible ? wallYZ.Width : 0;

                // Provisional world range; DrawScene replaces it with the world box dimensions
                // once the plot area is known.
                axisZ.SetWorldCoords(0f, 1000f);
                axisX.SetWorldCoords(0f, 1000f);
                axisY.SetWorldCoords(0f, 1000f);
                axisX2.SetWorldCoords(0f, 1000f);
                axisY2.SetWorldCoords(0f, 1000f);

                // Ranges must be computed first because the secondary-offset checks below read the
                // axes' Min and Max.
                CalculateAxesMinMax();

                // X crosses Y at Position only when Position lies within Y's range and is not Y's
                // Min; with Y at 0..100, Position 50 enables the offset and Position 0 does not.
                axisX.UseSecondaryOffset = !double.IsNaN(axisX.Position) && gh.IsValueBetween(axisX.Position, axisY.Min, axisY.Max) &&
                          axisX.Position != axisY.Min;
                axisY.UseSecondaryOffset = !double.IsNaN(axisY.Position) && gh.IsValueBetween(axisY.Position, axisX.Min, axisX.Max) &&
                          axisY.Position != axisX.Min;
                // X2 uses the local inclusive check with no excluded end; Y2 is excluded when its
                // Position equals X2's Max.
                axisX2.UseSecondaryOffset = !double.IsNaN(axisX2.Position) && IsBetween(axisX2.Position, axisY2.Min, axisY2.Max);
                axisY2.UseSecondaryOffset = !double.IsNaN(axisY2.Position) && IsBetween(axisY2.Position, axisX2.Min, axisX2.Max) &&
                          axisY2.Position != axisX2.Max;

                axisX2.AlignLabelsInside = true;
                axisY2.AlignLabelsInside = true;

                // Axes are prepared before the walls, and the walls before the wall ranges.
                axisX.Prepare(device);
                axisX2.Prepare(device);
                axisY.Prepare(device);
                axisY2.Prepare(device);
                axisZ.Prepare(device);
                wallXY.Prepare(device);
                wallYZ.Prepare(device);
                wallZX.Prepare(device);

                foreach (WallRange range in wallRanges)
                {
                    range.Prepare(device);
                }
            }

            base.Prepare(device);
        }

        /// <summary>
        /// Inclusive range test that accepts the bounds in either order; IsBetween(5, 10, 0) is
        /// true.
        /// </summary>
        private bool IsBetween(double value, double bound1, double bound2)
        {
            return Math.Min(bound1, bound2) <= value && value <= Math.Max(bound1, bound2);
        }

        /// <summary>
        /// Called from both Prepare and DrawScene so the device carries the scene's rotation,
        /// projection, offsets and lighting before any projection is done.
        /// </summary>
        private void ApplyViewSettings(DrawDevice device)
        {
            device.RotationAngleX = RotationAngleX;
            device.RotationAngleY = RotationAngleY;
            device.DX = orthoDX;
            device.DY = orthoDY;
            device.PerspectiveRatio = PerspectiveRatio;
            device.Projection = projection;
            device.DirectionalLightRatio = DirectionalLightRatio;
            device.InfiniteLightSource = InfiniteLightSource;
            device.LightSource = LightSource;
            device.buz = IsInvertedXY;
        }

        /// <summary>
        /// Builds one buffer per autoscaled axis from visible layers whose X or Y axis has a
        /// nonzero AutoScale. Layers sharing an axis share a buffer, so their series are pooled.
        /// </summary>
        private void CollectAutoScaleAxes(Dictionary<ChartAxis, AxisDataBuffer> axisBuffers)
        {
            foreach (ChartLayer layer in layers)
            {
                if (!layer.Visible)
                {
                    continue;
                }

                if (layer.AxisX.AutoScale == 0 && layer.AxisY.AutoScale == 0)
                {
                    continue;
                }

                List<ChartAxis> axes = new List<ChartAxis>(2);

                if (layer.AxisX.AutoScale != 0)
                {
                    axes.Add(layer.AxisX);
                }

                if (layer.AxisY.AutoScale != 0)
                {
                    axes.Add(layer.AxisY);
                }

                foreach (ChartAxis axis in axes)
                {
                    // An axis that is the layer's X axis reads the renderer's X value indexes; any
                    // other axis reads the Y indexes.
                    SeriesIndexes valueIndex = axis == layer.AxisX ? SeriesIndexes.X : SeriesIndexes.Y;

                    if (!axisBuffers.ContainsKey(axis))
                    {
                        axisBuffers.Add(axis, new AxisDataBuffer());
                    }

                    AxisDataBuffer buffer = axisBuffers[axis];

                    foreach (SeriesGroup group in layer.Renderer.GetFilteredSeriesColl())
                    {
                        // Groups holding fewer series than the renderer's required count are
                        // skipped.
                        if (group.SeriesSet.Count < layer.Renderer.SeriesIndex(SeriesIndexes.Count))
                        {
                            continue;
                        }

                        int[] seriesIndexes = layer.Renderer.SeriesIndexA(valueIndex);

                        // A renderer with no index list for this value contributes nothing to a
                        // value axis, but a category axis still takes series 0.
                        if (seriesIndexes == null)
                        {
                            if (!(axis is CategoryAxis))
                            {
                                continue;
                            }

                            seriesIndexes = new int[1];
                        }

                        foreach (int seriesIndex in seriesIndexes)
                        {
                            SeriesData series = group.SeriesSet[seriesIndex];
                            // A series already in the buffer is not added again; the layer map is
                            // overwritten, so the last layer that references the series owns it.
                            int proxyIndex = buffer.DataProxies.IndexOf(series);

                            if (proxyIndex < 0)
                            {
                                proxyIndex = buffer.DataProxies.Add(series);
                            }

                            buffer.ProxyIndexToLayerMap[proxyIndex] = layer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a composite format string with the divisor labels are scaled by.
        /// </summary>
        private struct LabelFormatInfo
        {

            #region Fields (2)

            public readonly string Format;
            public readonly double Scale;

            #endregion Fields

            #region Constructors (1)

            public LabelFormatInfo(string format, double scale)
            {
                Format = format;
                Scale = scale;
            }

            #endregion Constructors
        }

        /// <summary>
        /// Rounds a positive value to 1, 2, 5 or 10 times a power of ten and returns that leading
        /// factor in multiplier. Ceiling picks the smallest factor not below the mantissa; Nearest
        /// uses the cut points 1.5, 3 and 7. For 370, Ceiling gives 500 (factor 5); for 0.27,
        /// Nearest gives mantissa 2.7 and so 0.2 (factor 2). Zero or negative input returns 1 with
        /// factor 1.
        /// </summary>
        internal double NiceNumber(double value, NiceNumberMode mode, out int multiplier)
        {
            if (value <= 0)
            {
                multiplier = 1;
                return 1;
            }

            int exp = (int)Math.Floor(Math.Log10(value));
            double mant = value / Math.Pow(10, exp);
            double result;

            if (mode == NiceNumberMode.Ceiling)
            {
                if (mant <= 1)
                {
                    result = 1;
                }
                else if (mant <= 2)
                {
                    result = 2;
                }
                else if (mant <= 5)
                {
                    result = 5;
                }
                else
                {
                    result = 10;
                }
            }
            else
            {
                if (mant < 1.5)
                {
                    result = 1;
                }
                else if (mant < 3)
                {
                    result = 2;
                }
                else if (mant < 7)
                {
                    result = 5;
                }
                else
                {
                    result = 10;
                }
            }

            multiplier = (int)result;
            return result * Math.Pow(10, exp);
        }

        /// <summary>
        /// The span is rounded up and divided into NTicks-1 intervals, and each interval is rounded
        /// to the nearest nice step. The minor step divides that step by its leading factor. For
        /// data 3..97 with NTicks 5, the span 94 becomes 100, 100/4 = 25 rounds to 20 (factor 2),
        /// the minor step is 10 and the range snaps to 0..100.
        /// </summary>
        internal void ApplyNiceScale(ValueAxis axis, double minValue, double maxValue)
        {
            int mult;
            int smallTicksPerLargeTick = axis.NTicks;
            double axisspan = NiceNumber(maxValue - minValue, NiceNumberMode.Ceiling, out mult);
            double step = NiceNumber(axisspan / (smallTicksPerLargeTick - 1), NiceNumberMode.Nearest, out mult);

            if (axis.MajorTick != null)
            {
                axis.MajorTick.Step = step;
            }

            if (axis.MinorTick != null)
            {
                axis.MinorTick.Step = step / mult;
            }

            // Both ends snap outward to multiples of the step, so the data always stays inside the
            // axis range.
            axis.ActualMin = Math.Floor(minValue / step) * step;
            axis.ActualMax = Math.Ceiling(maxValue / step) * step;

            LabelFormatInfo labelData = GetLabelFormat(step);
            axis.LabelFormat = labelData.Format;
            axis.LabelScale = labelData.Scale;
        }

        /// <summary>
        /// For steps outside 0.01..100 (|log10| above 2), labels are divided by 10 raised to the
        /// ceiling of log10(step). The decimal count is then minus the floor of log10(step/scale),
        /// capped at 9. Step 0.05 gives scale 1 and "{0:0.##}". Step 5000 gives scale 10000, 0.5
        /// after scaling, and "{0:0.#}".
        /// </summary>
        private static LabelFormatInfo GetLabelFormat(double step)
        {
            double c = 1;

            if (Math.Abs(Math.Log10(step)) > 2)
            {
                c = Math.Pow(10, Math.Ceiling(Math.Log10(step)));
            }

            int prec = (int)Math.Max(-Math.Floor(Math.Log10(step / c)), 0);
            StringBuilder sb = new StringBuilder("0");

            if (prec > 0)
            {
                sb.Append('.');
                sb.Append('#', Math.Min(prec, 9));
            }

            return new LabelFormatInfo("{0:" + sb.ToString() + "}", c);
        }

        /// <summary>
        /// Pie and label renderers have no data range; autoscaling treats them as a fixed 0..1
        /// range.
        /// </summary>
        private static bool IsNonCartesianRenderer(ChartRenderer renderer)
        {
            return renderer is PieRenderer || renderer is LabelRenderer;
        }

        /// <summary>
        /// Computes ActualMin and ActualMax for every axis collected by CollectAutoScaleAxes.
        /// Category axes take 0..largest series count, and value axes take the combined data range
        /// plus margin snapped to ticks. Axes without the Min or Max AutoScale flag keep their
        /// existing ActualMin or ActualMax.
        /// </summary>
        private void CalculateAxesMinMax()
        {
            Dictionary<ChartAxis, AxisDataBuffer> axisToAutoScale = new Dictionary<ChartAxis, AxisDataBuffer>(4);
            CollectAutoScaleAxes(axisToAutoScale);

            foreach (ChartAxis axis in axisToAutoScale.Keys)
            {
                AxisDataBuffer values = axisToAutoScale[axis];
                double min = double.MaxValue;
                double max = double.MinValue;

                if (axis is CategoryAxis)
                {
                    // x-axis autoscaling of Category chart: There is no nice rule to determine
                    // the exact min & max values, so we simply use [0; nMaxCount].

                    bool isscatter = false;
                    // Layers are checked in order: a non-Cartesian layer sets 0..1, and the first
                    // Cartesian layer stops the loop and switches to counting items.
                    min = max = 0;

                    foreach (ChartLayer o in Layers)
                    {
                        if (IsNonCartesianRenderer(o.Renderer))
                        {
                            min = 0;
                            max = 1;
                        }
                        else
                        {
                            isscatter = true;
                            break;
                        }
                    }

                    if (isscatter)
                    {
                        // The maximum is the longest collected series; series of 7 and 12 points
                        // give 0..12.
                        foreach (SeriesData proxy in values.DataProxies)
                        {
                            max = Math.Max(max, proxy.Count);
                        }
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
                    // The stored maximum never falls below the minimum, even when the fixed ends
                    // cross.
                    axis.ActualMax = Math.Max(min, max);
                    continue;
                }

                // Y-axis autoscaling: check data from all layers.
                // Supported: Area, bar, line, pie.

                Dictionary<ChartLayer, double> dicMinValues = new Dictionary<ChartLayer, double>(Layers.Count);
                Dictionary<ChartLayer, double> dicMaxValues = new Dictionary<ChartLayer, double>(Layers.Count);

                bool hasonevalue = false;
                double absoluteMin = 0.0;
                double absoluteMax = 0.0;

                // If no data present.
                foreach (ChartLayer layer in Layers)
                {
                    if (IsNonCartesianRenderer(layer.Renderer))
                    {
                        absoluteMin = 0;
                        absoluteMax = 1;
                    }
                    else
                    {
                        // Bar, area and stacked bar layers that are not line renderers start at
                        // 0..0, so their range always includes zero. Other layers start from
                        // sentinels that any real value replaces.
                        if ((layer.Renderer is BarRenderer || layer.Renderer is AreaRenderer || layer.Renderer is StackedBarRenderer) && !(layer.Renderer is LineRenderer))
                        {
                            dicMinValues[layer] = dicMaxValues[layer] = 0;
                        }
                        else
                        {
                            dicMinValues[layer] = double.MaxValue;
                            dicMaxValues[layer] = double.MinValue;
                        }

                        // Set once any Cartesian layer exists; otherwise the 0..1 fallback from
                        // non-Cartesian layers is used.
                        hasonevalue = true;
                    }
                }

                for (int i = 0; i < values.DataProxies.Count; i++)
                {
                    double minvalue, maxvalue;
                    ChartLayer owner = values.ProxyIndexToLayerMap[i];

                    // Series owned by non-Cartesian layers have no dictionary entry and are
                    // skipped.
                    if (!dicMinValues.ContainsKey(owner))
                    {
                        continue;
                    }
                    
                    // A renderer implementing IMinMaxCalculator computes the range itself;
                    // otherwise the series' own CalcMinMaxValue is used.
                    IMinMaxCalculator calculator = owner.Renderer as IMinMaxCalculator;

                    if (calculator != null)
                    {
                        // Custom auto scaling if renderer has IMinMaxCalculator implemented
                        calculator.CalcMinMaxValue(values.DataProxies[i], out minvalue, out maxvalue);
                    }
                    else
                    {
                        values.DataProxies[i].CalcMinMaxValue(out minvalue, out maxvalue);
                    }

                    // Stacked bars add negative minima together and positive maxima together;
                    // series with ranges -2..5 and -3..4 stack to -5..9.
                    if (owner.Renderer is StackedBarRenderer)
                    {
                        if (minvalue < 0)
                        {
                            dicMinValues[owner] = dicMinValues[owner] + minvalue;
                        }

                        if (maxvalue > 0)
                        {
                            dicMaxValues[owner] = dicMaxValues[owner] + maxvalue;
                        }
                    }
                    else
                    {
                        dicMinValues[owner] = Math.Min(dicMinValues[owner], minvalue);
                        dicMaxValues[owner] = Math.Max(dicMaxValues[owner], maxvalue);
                    }
                }

                // With no Cartesian layer, the range starts from 0..1 if a non-Cartesian layer
                // exists and from 0..0 if there are no layers.
                if (!hasonevalue)
                {
                    min = absoluteMin;
                    max = absoluteMax;
                }

                foreach (double minvalue in dicMinValues.Values)
                {
                    min = Math.Min(min, minvalue);
                }

                foreach (double maxvalue in dicMaxValues.Values)
                {
                    max = Math.Max(max, maxvalue);
                }

                // Sentinels left untouched, meaning no data, collapse the range to 0..0.
                if (min > max)
                {
                    min = max = 0;
                }

                {
                    double dif = Math.Abs(max - min) * AutoScaleMarginRatio;

                    // A minimum of exactly 0 gets no margin, so zero-based charts stay anchored at
                    // zero; the maximum always gets it.
                    if (min != 0)
                    {
                        min = min - dif;
                    }

                    max = max + dif;

                    if ((axis.AutoScale & AutoScaleType.Min) == 0)
                    {
                        min = axis.ActualMin;
                    }

                    if ((axis.AutoScale & AutoScaleType.Max) == 0)
                    {
                        max = axis.ActualMax;
                    }

                    if ((axis.AutoScale & AutoScaleType.SmartLabels) != 0)
                    {
                        ApplyNiceScale(axis as ValueAxis, min, max);
                    }
                    else
                    {
                        // Without smart labels, the range snaps outward to the major tick step, or
                        // to 1 when no positive step is set; 9..111 with step 25 becomes 0..125.
                        double step = 1;

                        if (axis.MajorTick != null && axis.MajorTick.Step > 0)
                        {
                            step = axis.MajorTick.Step;
                        }

                        axis.ActualMin = Math.Floor(min / step) * step;
                        axis.ActualMax = Math.Ceiling(max / step) * step;
                    }
                }
            }

            axisToAutoScale.Clear();
        }

        /// <summary>
        /// Fixed preferred size regardless of content.
        /// </summary>
        protected override SizeF GetPreferredSize(DrawDevice device)
        {
            return new SizeF(50, 50);
        }

        /// <summary>
        /// Two refinement passes: each projects a box the size of r and one 10 units larger in
        /// width and height. The leftover space in bounds is divided by how much the projection
        /// grew, and that ratio times MinPlotAreaSize is added to r. The result is r's
        /// height-to-width ratio, or 1 when the width is 0.
        /// </summary>
        private float CalcHeightRatio(DrawDevice device, RectangleF bounds)
        {
            RectangleF r = bounds;

            for (int i = 0; i < 2; i++)
            {
                int iw = (int)r.Width;
                int ih = (int)r.Height;
                // Depth is zDepthRatio of the smaller side only for a non-default projection,
                // matching CalcPlotArea.
                Bar box = new Bar(iw, ih, (int)(Math.Min(iw, ih) * (Projection != default(ProjectionType) ? zDepthRatio : 0)));
                device.InputRegion = box;
                device.OutputRegion = Rectangle.Ceiling(r);
                RectangleF rt1 = GetProjectedBounds(device, box);
                double b1 = 10;
                double h1 = 10 + Math.Min(iw, ih);
                double d1 = (Projection != default(ProjectionType)) ? zDepthRatio : 0;
                Bar largerBox = new Bar((int)(b1 + iw), (int)(b1 + ih), (int)(h1 * d1));
                RectangleF rt2 = GetProjectedBounds(device, largerBox);
                // The 0.001 keeps the division finite when both boxes project to the same width or
                // height.
                r.Width += (int)(((bounds.Width - rt1.Width) / (rt2.Width - rt1.Width + 0.001f)) * MinPlotAreaSize);
                r.Height += (int)(((bounds.Height - rt1.Height) / (rt2.Height - rt1.Height + 0.001f)) * MinPlotAreaSize);
            }

            if (r.Width == 0)
            {
                return 1.0f;
            }

            return r.Height / r.Width;
        }

        /// <summary>
        /// Returns false when the area left after axis space, or the projected world box, is under
        /// MinPlotAreaSize. Otherwise it builds worldBox with the clamped height ratio and scales
        /// plotRect uniformly so the projection fits bounds. For bounds 400x300 and a projection of
        /// 500x250, the scales are 0.8 and 1.2. The smaller, 0.8, is applied, and the fitted area
        /// is trimmed to a centered 400x200 band.
        /// </summary>
        private bool CalcPlotArea(DrawDevice device, RectangleF bounds)
        {
            SubtractAxesSpace(device, ref bounds);

            if (bounds.Width < MinPlotAreaSize || bounds.Height < MinPlotAreaSize)
            {
                return false;
            }

            float depthRatio = (Projection != default(ProjectionType)) ? zDepthRatio : 0;
            float height = CalcHeightRatio(device, bounds);
            // Ratio clamped to 0.05..20 so extreme projections cannot produce a degenerate world
            // box.
            height = Math.Min(Math.Max(height, 0.05f), HeightRatioLimit);

            using (new DrawDevice.RenderScope(device))
            {
                float bwidth = bounds.Width;
                worldBox = new Bar((int)bwidth, (int)(bwidth * height), (int)(Math.Min(bwidth, bwidth * height) * depthRatio));
                plotRect = bounds;
                device.InputRegion = worldBox;
                device.OutputRegion = Rectangle.Ceiling(plotRect);

                RectangleF rect = GetProjectedBounds(device, worldBox);

                if (rect.Width < MinPlotAreaSize || rect.Height < MinPlotAreaSize)
                {
                    return false;
                }

                float xScale = bounds.Width / rect.Width;
                float yScale = bounds.Height / rect.Height;
                RectangleF rt2 = bounds;

                // Only the direction with the larger scale has slack; it is inflated inward to
                // center the fitted area.
                if (xScale > yScale)
                {
                    float xScaled = (rt2.Width * yScale) / xScale;
                    rt2.Inflate(-(rt2.Width - xScaled) / 2, 0);
                }
                else
                {
                    float yScaled = (rt2.Height * xScale) / yScale;
                    rt2.Inflate(0, -(rt2.Height - yScaled) / 2);
                }

                // Shifts plotRect so that the projected box's offset from plotRect, scaled by the
                // same factor, starts at the centered rectangle.
                plotRect.X = rt2.X - Math.Min(xScale, yScale) * (rect.X - plotRect.X);
                plotRect.Y = rt2.Y - Math.Min(xScale, yScale) * (rect.Y - plotRect.Y);
                plotRect.Width *= Math.Min(xScale, yScale);
                plotRect.Height *= Math.Min(xScale, yScale);
            }

            return plotRect.Width > MinPlotAreaSize && plotRect.Height > MinPlotAreaSize;
        }

        /// <summary>
        /// Screen bounding box of the world box: the front face at z = 0 and the back face at z =
        /// Depth are each projected through the device and the extremes of the eight corners are
        /// taken. NoFeetWorld returns the output region unchanged, and an output region of 1 unit
        /// or less yields an empty rectangle.
        /// </summary>
        private RectangleF GetProjectedBounds(DrawDevice device, Bar box)
        {
            if (NoFeetWorld)
            {
                return device.OutputRegion;
            }

            AxisVector origin = AxisVector.Zero;
            if (device.OutputRegion.Width <= 1 || device.OutputRegion.Height <= 1)
            {
                return RectangleF.Empty;
            }
            PointF[] points1 = new PointF[]
			{
				new PointF(origin.X, origin.Y),
				new PointF(origin.X + box.Width, origin.Y),
				new PointF(origin.X + box.Width, origin.Y + box.Height),
				new PointF(origin.X, origin.Y + box.Height)
			};
            // The back face starts from a copy of the same four corners because each array is
            // projected on its own plane.
            PointF[] points2 = points1.Clone() as PointF[];
            device.SetPlane(AxisVector.OrtZ * origin.Z, AxisVector.OrtX, AxisVector.OrtY);
            points1 = device.__n63af4b98098c7671d356ce63(points1);
            device.SetPlane(AxisVector.OrtZ * (origin.Z + box.Depth), AxisVector.OrtX, AxisVector.OrtY);
            points2 = device.__n63af4b98098c7671d356ce63(points2);
            PointF[] points = new PointF[8];
            points1.CopyTo(points, 0);
            points2.CopyTo(points, 4);
            float minx = float.MaxValue;
            float maxx = float.MinValue;
            float miny = float.MaxValue;
            float maxy = float.MinValue;

            foreach (PointF point in points)
            {
                minx = Math.Min(minx, point.X);
                maxx = Math.Max(maxx, point.X);
                miny = Math.Min(miny, point.Y);
                maxy = Math.Max(maxy, point.Y);
            }

            return new RectangleF(minx, miny, maxx - minx, maxy - miny);
        }

        /// <summary>
        /// Shrinks bounds by the room needed for visible axes, ticks and label margins. s and t are
        /// removed from the left and right of the width, and l and r from the top and bottom of the
        /// height. Hidden walls and axes, or a degenerate output region, leave bounds unchanged.
        /// </summary>
        private void SubtractAxesSpace(DrawDevice device, ref RectangleF bounds)
        {
            if (device.OutputRegion.Width <= 1 || device.OutputRegion.Height <= 1)
            {
                return;
            }

            float l = 0, t = 0, r = 0, s = 0;

            if (!hideWallsAndAxes)
            {
                float bt = 0, rt = 0, ls = 0, rs = 0;
                ChartAxis[] axes = new ChartAxis[] { AxisX, AxisY, AxisX2, AxisY2 };

                foreach (ChartAxis axis in axes)
                {
                    if (axis.Visible == false) continue;
                    // Each axis is paired with its crossing axis: X with Y, X2 with Y2, and the
                    // reverse.
                    ChartAxis axis2 = (axis == AxisX) ? AxisY :
                              ((axis == AxisX2) ? AxisY2 :
                              ((axis == AxisY) ? AxisX :
                              ((axis == AxisY2) ? AxisX2 : null)));

                    bool secAxis = (axis == AxisX2 || axis == AxisY2);

                    if (axis.AxisWorldVector == AxisVector.OrtX)
                    {
                        // The side taking the axis extent depends on whether the crossing axis is
                        // reversed, and the secondary flag flips that choice.
                        if (axis2.Reversed != secAxis)
                        {
                            l += axis.AxisExtent;
                        }
                        else
                        {
                            r += axis.AxisExtent;
                        }

                        if (axis.Reversed == true)
                        {
                            s += GetTickSpace(axis);
                        }
                        else
                        {
                            t += GetTickSpace(axis);
                        }
                    }
                    else if (axis.AxisWorldVector == AxisVector.OrtY)
                    {
                        if (axis2.Reversed != secAxis)
                        {
                            t += axis.AxisExtent;
                        }
                        else
                        {
                            s += axis.AxisExtent;
                        }

                        if (axis.Reversed == false)
                        {
                            l += (int)(GetTickSpace(axis));
                        }
                        else
                        {
                            r += (int)(GetTickSpace(axis));
                        }
                    }

                    ls = Math.Max(ls, axis.LabelMargins.Left);
                    rs = Math.Max(rs, axis.LabelMargins.Right);
                    rt = Math.Max(rt, axis.LabelMargins.Top);
                    bt = Math.Max(bt, axis.LabelMargins.Bottom);
                }

                // Each side keeps the larger of its accumulated axis space and the largest label
                // margin asked for on that side.
                s = Math.Max(s, ls);
                t = Math.Max(t, rs);
                l = Math.Max(l, rt);
                r = Math.Max(r, bt);
                bounds.Offset(s, l);
                bounds.Width -= s + t;
                bounds.Height -= l + r;
            }
        }

        /// <summary>
        /// Only primary axes reserve tick space: 3 times the line weight (at least 2), times 1.9.
        /// Weight 1 gives 11.4, and a secondary axis gives 0.
        /// </summary>
        private float GetTickSpace(ChartAxis axis)
        {
            float result = 0;

            if (axis.IsPrimary)
            {
                result = 3 * Math.Max((float)axis.Line.Weight, 2f);
            }

            return result * 1.9f;
        }

        protected override void DrawScene(DrawDevice device)
        {
            base.DrawScene(device);
            // The device value saved here is restored in finally even when drawing stops early.
            object old = device.bvc;
            bool hasEntered = false;

            try
            {
                ApplyViewSettings(device);
                RectangleF bounds = new RectangleF(bat.Left + Padding.Left, bat.Top + Padding.Top,
                                                   bat.Width - Padding.Horizontal, bat.Height - Padding.Vertical);

                // Nothing is drawn when the padded area is too small for a plot.
                if (!CalcPlotArea(device, bounds))
                {
                    return;
                }

                axisX2.AlignLabelsInside = true;
                axisY2.AlignLabelsInside = true;

                // With inverted XY, the X axis spans the world box height and Y its width.
                float oldWidth = isInvertedXY ? worldBox.Height : worldBox.Width;
                float oldHeight = isInvertedXY ? worldBox.Width : worldBox.Height;
                float newWidth, newHeight;

                // Preparing axes against a new world size changes their extent, which changes the
                // plot area and thus the world size again. The loop repeats until width and height
                // each move by 1 unit or less.
                do
                {
                    newWidth = oldWidth;
                    newHeight = oldHeight;
                    axisX.SetWorldCoords(0f, oldWidth);
                    axisY.SetWorldCoords(0f, oldHeight);
                    axisX2.SetWorldCoords(0f, oldWidth);
                    axisY2.SetWorldCoords(0f, oldHeight);
                    axisZ.SetWorldCoords(0f, worldBox.Depth);
                    axisX.Prepare(device);
                    axisY.Prepare(device);
                    axisX2.Prepare(device);
                    axisY2.Prepare(device);
                    axisZ.Prepare(device);
                    CalcPlotArea(device, bounds);
                    oldWidth = isInvertedXY ? worldBox.Height : worldBox.Width;
                    oldHeight = isInvertedXY ? worldBox.Width : worldBox.Height;
                }
                while (Math.Abs(newWidth - oldWidth) > 1 || Math.Abs(newHeight - oldHeight) > 1);

                // Crossing positions are mapped to world units only after the loop, when the
                // crossing axis has its final world range.
                if (axisX.UseSecondaryOffset)
                {
                    axisX.SecondaryOffset = axisY.ToWorldFromValue(axisX.Position);
                }

                if (axisY.UseSecondaryOffset)
                {
                    axisY.SecondaryOffset = axisX.ToWorldFromValue(axisY.Position);
                }

                if (axisX2.UseSecondaryOffset)
                {
                    axisX2.SecondaryOffset = axisY2.ToWorldFromValueForSecondAxis(axisX2.Position);
                }

                if (axisY2.UseSecondaryOffset)
                {
                    axisY2.SecondaryOffset = axisX2.ToWorldFromValueForSecondAxis(axisY2.Position);
                }

                device.InputRegion = worldBox;
                device.OutputRegion = Rectangle.Ceiling(plotRect);

                // A wall for which IsPlaneOrientedToFace is true is drawn before the layers and
                // any other wall after them. Wall ranges are attached only for this first pass and
                // cleared afterwards.
                if (!hideWallsAndAxes)
                {
                    wallYZ.bii = wallXY.bii = wallZX.bii = wallRanges;
                    if (IsPlaneOrientedToFace(device, wallXY))
                    {
                        wallXY.DrawAll(device);
                        // The secondary axes are drawn with the XY wall, on the opposite side via
                        // flipSide.
                        DrawAxisOnPlane(device, axisX2, axisY, true);
                        DrawAxisOnPlane(device, axisY2, axisX, true);
                    }

                    if (IsPlaneOrientedToFace(device, wallZX))
                    {
                        wallZX.DrawAll(device);
                    }

                    if (IsPlaneOrientedToFace(device, wallYZ))
                    {
                        wallYZ.DrawAll(device);
                    }

                    wallYZ.bii = wallXY.bii = wallZX.bii = null;
                }

                device.__n42bd1dde214cb91c1c829313(NoFeetWorld ? bat : bounds);
                // Records that the call above ran, so the paired call in finally runs only in that
                // case.
                hasEntered = true;

                ArrayList visibleLayers = new ArrayList();

                foreach (ChartLayer candidate in layers)
                {
                    if (candidate.Visible)
                    {
                        visibleLayers.Add(candidate);
                    }
                }

                // Layers are drawn in the order given by the Z comparer.
                visibleLayers.Sort(new ChartLayer.LayerZComparer(true));

                float previousZ = 0;
                RenderState state = new RenderState();
                state.device = device;
                state.zScale = worldBox.Depth;

                foreach (ChartLayer layer in visibleLayers)
                {
                    // Each layer receives its Z relative to the previous one; layers at Z 0, 10
                    // and 25 receive 0, 10 and 15.
                    state.zPos = layer.Z - previousZ;
                    layer.Draw(ref state);
                    previousZ = layer.Z;
                }

                // With padding and a normal world, the earlier call is closed and reopened with
                // the element's full bounds before the remaining walls and axes are drawn.
                if (!NoFeetWorld && ( Padding.Horizontal > 0 || Padding.Vertical > 0 ) )
                {
                    device.__n71394a12a41de5bfdcc1a7e6();
                    device.__n42bd1dde214cb91c1c829313(bat);
                }

                if (!hideWallsAndAxes)
                {
                    if (!IsPlaneOrientedToFace(device, wallXY))
                    {
                        wallXY.DrawAll(device);
                        DrawAxisOnPlane(device, axisX2, axisY, true);
                        DrawAxisOnPlane(device, axisY2, axisX, true);
                    }

                    if (!IsPlaneOrientedToFace(device, wallZX))
                    {
                        wallZX.DrawAll(device);
                    }

                    if (!IsPlaneOrientedToFace(device, wallYZ))
                    {
                        wallYZ.DrawAll(device);
                    }
                }

                // Primary axes are drawn after the layers and walls, on their own side.
                DrawAxisOnPlane(device, axisX, axisY, false);
                DrawAxisOnPlane(device, axisY, axisX, false);

                // Markers collected while the layers were drawn are painted last, so they sit over
                // the axes, and their stored positions are released.
                foreach (MarkerLayer ml in state.MarkerLayers)
                {
                    ml.Draw(state.device);
                    ml.ReleaseMarkerPositions();
                }
            }
            catch (Exception e)
            {
                // Lack of space ends drawing quietly; every other exception propagates.
                if (!(e is NotEnoughSpaceException))
                {
                    throw;
                }
            }
            finally
            {
                if (hasEntered)
                {
                    device.__n71394a12a41de5bfdcc1a7e6();
                }

                device.bvc = old;
            }
        }

        /// <summary>
        /// Draws an axis on the plane spanned by its own direction and its crossing axis's
        /// direction, which is negated when the axis is not inside. Primary axes sit at z = Depth.
        /// X2 sits at y = Height and Y2 at x = Width, swapped when XY is inverted. flipSide toggles
        /// IsAxisInside only for this draw and restores it afterwards.
        /// </summary>
        private void DrawAxisOnPlane(DrawDevice device, ChartAxis axis, ChartAxis crossAxis, bool flipSide)
        {
            if (hideWallsAndAxes)
            {
                return;
            }

            if (axis == null || crossAxis == null)
            {
                return;
            }

            if (flipSide)
            {
                axis.IsAxisInside = !axis.IsAxisInside;
            }

            AxisVector origin;

            if (axis != axisX2 && axis != axisY2)
            {
                origin = AxisVector.OrtZ * (float)worldBox.Depth;
            }
            else
            {
                if (axis == axisX2 ^ isInvertedXY)
                {
                    origin = AxisVector.OrtY * (float)worldBox.Height;
                }
                else
                {
                    origin = AxisVector.OrtX * (float)worldBox.Width;
                }
            }

            device.SetPlane(origin, axis.AxisWorldVector, crossAxis.AxisWorldVector * (float)((axis.IsAxisInside) ? 1 : -1));

            axis.DrawAll(device);

            if (flipSide)
            {
                axis.IsAxisInside = !axis.IsAxisInside;
            }
        }

        /// <summary>
        /// Asks the device whether the plane through the origin spanned by the wall's two axis
        /// directions faces the observer; DrawScene uses this to decide when the wall is drawn.
        /// </summary>
        public static bool IsPlaneOrientedToFace(DrawDevice device, Wall wall)
        {
            return device.IsPlaneOrientedToObserver(AxisVector.Zero, wall.Axis1.AxisWorldVector, wall.Axis2.AxisWorldVector);
        }

        /// <inheritdoc />
        public override float VerticalElasticity => 1f;

        /// <inheritdoc />
        public override float HorizontalElasticity => 2f;

        #endregion Methods

        #region Nested Classes (1)

        /// <summary>
        /// Series pooled for one autoscaled axis, each listed once, with the owning layer of each
        /// series stored by its index in the list.
        /// </summary>
        private class AxisDataBuffer
        {
            public DataProxyList DataProxies = new DataProxyList();
            public Dictionary<int, ChartLayer> ProxyIndexToLayerMap = new Dictionary<int, ChartLayer>();
        }

        /// <summary>
        /// Rounding rule for NiceNumber: Ceiling never rounds below the input, while Nearest may
        /// round either way.
        /// </summary>
        internal enum NiceNumberMode
        {
            Nearest,
            Ceiling
        }
        #endregion Nested Classes

    }
}
