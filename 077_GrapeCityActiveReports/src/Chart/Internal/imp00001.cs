/*
 * Draws the back plane of a 3D plot as a wall spanned by two primary axes: its backdrop face,
 * optional side faces with depth, grid lines for both axes and any shaded axis ranges. DrawContent
 * sets a drawing plane on the ProjectionRenderer from the two axis world vectors and draws the
 * backdrop. It then draws grid lines on the side faces that are turned toward the viewer. Finally,
 * if the face is turned toward the viewer, it draws range regions below the grid lines, the grid
 * lines themselves, and range regions on top. Ranges are read from axisRanges, and each one
 * depends on the rootAxis that AxisRange.Prepare fills in.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Design;

using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    ///     Represents the internal Wall object, which participates in rendering a 3D diagram.
    /// </summary>
    internal class Wall : TextElement
    {
        #region Wall

        /// <summary>
        /// First of the two primary axes spanning the wall; its world vector is the face plane's X
        /// direction, and its grid lines are drawn as vertical lines on the face.
        /// </summary>
        private ChartAxis primaryAxis1;

        private ChartAxis primaryAxis2;

        /// <summary>
        /// Optional extra axes whose grid lines are drawn on the face next to the primary ones;
        /// null means none. A range rooted at one of them is laid out like a range rooted at the
        /// matching primary axis.
        /// </summary>
        private ChartAxis secondaryAxis1;

        private ChartAxis secondaryAxis2;

        /// <summary>
        /// Depth exposed through Width; it becomes the box depth of the backdrop face and the
        /// length of the grid lines on the side faces. Zero or less keeps the face flat.
        /// </summary>
        private float depth = 10.0f;

        private BackdropElement backdrop;

        /// <summary>
        /// Ranges shaded on this wall; null or empty makes RenderAxesRegions return at once.
        /// </summary>
        internal AxisRangeCollection axisRanges;

        public BackdropElement Backdrop
        {
            get
            {
                return backdrop;
            }
            set
            {
                backdrop = value;
            }
        }

        /// <summary>
        /// Accepts only axes whose IsPrimary is true and throws ArgumentException otherwise.
        /// </summary>
        public ChartAxis Axis1
        {
            get
            {
                return primaryAxis1;
            }
            set
            {
                if (!value.IsPrimary)
                {
                    throw new ArgumentException("Wall.Axis should be primary axis");
                }
                primaryAxis1 = value;
            }
        }

        public ChartAxis Axis2
        {
            get
            {
                return primaryAxis2;
            }
            set
            {
                if (!value.IsPrimary)
                {
                    throw new ArgumentException("Wall.Axis should be primary axis");
                }
                primaryAxis2 = value;
            }
        }

        /// <summary>
        /// Null clears the secondary axis; a non-null value must report IsPrimary as true or
        /// ArgumentException is thrown.
        /// </summary>
        public ChartAxis SecAxis1
        {
            get
            {
                return secondaryAxis1;
            }
            set
            {
                if (value != null)
                {
                    if (!value.IsPrimary)
                    {
                        throw new ArgumentException("Wall.Axis should be primary axis");
                    }
                }
                secondaryAxis1 = value;
            }
        }

        public ChartAxis SecAxis2
        {
            get
            {
                return secondaryAxis2;
            }
            set
            {
                if (value != null)
                {
                    if (!value.IsPrimary)
                    {
                        throw new ArgumentException("Wall.Axis should be primary axis");
                    }
                }
                secondaryAxis2 = value;
            }
        }

        /// <summary>
        /// Reads and writes the depth field rather than a planar size.
        /// </summary>
        public float Width
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
            }
        }

        /// <summary>
        /// Goes through the Axis1 and Axis2 setters so both axes pass the IsPrimary check at
        /// construction.
        /// </summary>
        public Wall(ChartAxis axis1, ChartAxis axis2)
        {
            Axis1 = axis1;
            Axis2 = axis2;
        }

        #endregion //Wall

        #region IRenderedObject Support

        /// <summary>
        /// Nothing to prepare; the plane is set in PreTransform and DrawContent.
        /// </summary>
        public override void Prepare(ProjectionRenderer device)
        {
        }

        protected override void DrawContent(ProjectionRenderer device)
        {
            if (!Visible)
            {
                return;
            }
            // isInterwall below is true when this ^ product, flipped for a left-handed world, has
            // a nonzero Z, or when the projection is anything but Identical; only then are the
            // flat face and the face contents drawn.
            Vector3d worldNormal = primaryAxis1.AxisWorldVector ^ primaryAxis2.AxisWorldVector;
            if (device.LeftHandWorld)
            {
                worldNormal = -worldNormal;
            }
            bool isInterwall = worldNormal.Z != 0.0f ||
                // must always render the back face in report because of the lack of depth buffer
                device.Projection != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Identical;
            using (new ChartUtilities.MouseHandlerScope(this, device))
            {
                if (backdrop != null)
                {
                    // graphic data is already in chart coordinates, so no need to invert it separately
                    backdrop.GraphicsBackdrop.IsInvertedY = true;
                }
                // adepth stays zero unless a Box3d face is built, so side-face grid lines appear
                // only when a backdrop exists, depth is positive and the projection is not
                // Identical.
                float adepth = 0.0f;
                // Face plane: origin at world zero, X along Axis1, Y along Axis2, so face
                // coordinates are axis world positions.
                device.SetPlane(Vector3d.Zero, primaryAxis1.AxisWorldVector, primaryAxis2.AxisWorldVector);
                if (backdrop != null)
                {
                    // rendering of side face is implemented via the separate rendering of an image, not via level shifting
                    // because the depth is very small comparing to the pixel size
                    //
                    // level shifting of the primary face seems to decrease the perceived depth because of the pixelation
                    RectangleF rect = new RectangleF(0, 0, primaryAxis1.WorldWidth, primaryAxis2.WorldWidth);
                    // The cloned backdrop is fitted to a rectangle covering both full axis lengths
                    // in face coordinates.
                    GrapeCity.ActiveReports.Chart.Graphics.Backdrop fitBackdrop = (GrapeCity.ActiveReports.Chart.Graphics.Backdrop)
                        backdrop.GraphicsBackdrop.Clone();
                    fitBackdrop.FitToRectangle(rect);
                    SceneItem primRen = null;
                    if (depth > 0 && device.Projection != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Identical)
                    {
                        Box3d r = new Box3d(null, fitBackdrop, rect);
                        adepth = depth;
                        bool isProjectionForShortening = !((primaryAxis1.AxisWorldVector ^ primaryAxis2.AxisWorldVector) * Vector3d.UnitZ == 0);
                        // Example of the orthogonal compensation: DX 0.3 and DY 0.4 give a root of
                        // 0.5, so a depth of 10 becomes 10 / 1.5, about 6.67.
                        if (device.Projection == ProjectionType.Orthogonal && isProjectionForShortening)
                        {
                            // compensate the depth shortening to reduce the effect of 3D-on-2D-plane rendering by the graphic library
                            adepth /= (1 + (float)Math.Sqrt(device.DX * device.DX + device.DY * device.DY));
                        }
                        r.Depth = adepth;
                        primRen = r;
                    }
                    else if (isInterwall)
                    {
                        // With no positive depth, or under Identical projection, a flat
                        // RectangleShape is drawn only when isInterwall holds.
                        primRen = new RectangleShape((GrapeCity.ActiveReports.Chart.Graphics.Line)null, fitBackdrop, rect);
                    }
                    if (primRen != null)
                    {
                        primRen.Draw2(device);
                    }
                }
                if (adepth > 0.0f && device.Projection != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Identical)
                {
                    // The operands are swapped relative to worldNormal; the result, flipped for a
                    // left-handed world, is the plane axis the side faces extend along.
                    Vector3d movableByDepth = primaryAxis2.AxisWorldVector ^ primaryAxis1.AxisWorldVector;
                    if (device.LeftHandWorld)
                    {
                        movableByDepth = -movableByDepth;
                    }

                    // p1 is the far end of Axis1. The side face there is spanned by Axis2 and the
                    // depth direction. It receives Axis2 grid lines of length adepth, but only if
                    // that face is turned toward the viewer.
                    Vector3d p1 = primaryAxis1.AxisWorldVector * primaryAxis1.WorldWidth;
                    if (device.IsPlaneOrientedToObserver(p1, primaryAxis2.AxisWorldVector, -movableByDepth))
                    {
                        device.SetPlane(p1, primaryAxis2.AxisWorldVector, movableByDepth);
                        RenderGridLines(device, primaryAxis2, adepth, true);
                    }

                    // The same step for the far end of Axis2, which carries Axis1 grid lines; the
                    // orientation test uses +movableByDepth here and -movableByDepth above.
                    p1 = primaryAxis2.AxisWorldVector * primaryAxis2.WorldWidth;
                    if (device.IsPlaneOrientedToObserver(p1, primaryAxis1.AxisWorldVector, movableByDepth))
                    {
                        device.SetPlane(p1, primaryAxis1.AxisWorldVector, movableByDepth);
                        RenderGridLines(device, primaryAxis1, adepth, true);
                    }
                }
            }
            // Regions are split around the grid lines, so each region's DrawOnTopOfGridLines
            // decides whether it lies under or over them.
            if (isInterwall && PlotArea3D.IsPlaneOrientedToFace(device, this))
            {
                device.SetPlane(Vector3d.Zero, primaryAxis1.AxisWorldVector, primaryAxis2.AxisWorldVector);
                RenderAxesRegions(device, false);
                if (primaryAxis1 != null && primaryAxis2 != null)
                {
                    // Axis1 lines run up to Axis2's WorldX2 and Axis2 lines run across to Axis1's
                    // WorldX2, with isMain choosing vertical or horizontal lines.
                    RenderGridLines(device, primaryAxis1, primaryAxis2.WorldX2, true);
                    if (secondaryAxis1 != null)
                    {
                        RenderGridLines(device, secondaryAxis1, primaryAxis2.WorldX2, true);
                    }
                    RenderGridLines(device, primaryAxis2, primaryAxis1.WorldX2, false);
                    if (secondaryAxis2 != null)
                    {
                        RenderGridLines(device, secondaryAxis2, primaryAxis1.WorldX2, false);
                    }
                }
                RenderAxesRegions(device, true);
            }
        }

        /// <summary>
        /// Draws each visible range whose DrawOnTopOfGridLines equals drawOnTop. Each range is a
        /// rectangle covering its value interval on PrimaryAxis and the full extent of each
        /// crossing axis. Ranges without PrimaryAxis or rootAxis are skipped. So are ranges whose
        /// rootAxis gives IsParallelToPlane true against both wall axes.
        /// </summary>
        private void RenderAxesRegions(ProjectionRenderer device, bool drawOnTop)
        {
            if (axisRanges == null || axisRanges.Count == 0)
            {
                return;
            }

            foreach (AxisRange region in axisRanges)
            {
                if (!region.Visible)
                {
                    continue;
                }

                if (drawOnTop != region.DrawOnTopOfGridLines)
                {
                    continue;
                }

                if (region.PrimaryAxis == null)
                {
                    continue;
                }

                if (region.rootAxis == null)
                {
                    continue;
                }

                if (IsParallelToPlane(primaryAxis1, region.rootAxis) && IsParallelToPlane(primaryAxis2, region.rootAxis))
                {
                    continue;
                }

                HamCollection axesToDraw = new HamCollection();
                // A range rooted at Axis1 or its secondary stretches across Axis2, and the
                // reverse; a range rooted at any other axis is drawn against both wall axes.
                if (region.rootAxis == primaryAxis1 || region.rootAxis == secondaryAxis1)
                {
                    axesToDraw.Add(primaryAxis2);
                }
                else if (region.rootAxis == primaryAxis2 || region.rootAxis == secondaryAxis2)
                {
                    axesToDraw.Add(primaryAxis1);
                }
                else
                {
                    axesToDraw.Add(primaryAxis1);
                    axesToDraw.Add(primaryAxis2);
                }

                HamCollection aa = new HamCollection();
                // With AdjacentAxes set, only adjacent axes sharing an AxisDirection with some
                // axis in axesToDraw are kept, each at most once because of the break. If none
                // match, nothing is drawn for this range.
                if (region.AdjacentAxes.Count > 0)
                {
                    foreach (ChartAxis axis1 in region.AdjacentAxes)
                    {
                        GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection direction1 = axis1.AxisDirection;
                        foreach (object o in axesToDraw)
                        {
                            ChartAxis axis2 = (ChartAxis)o;
                            if (axis2.AxisDirection == direction1)
                            {
                                aa.Add(axis1);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    aa = axesToDraw;
                }


                // Both ends are rounded to whole world units and then ordered, so StartValue may
                // be larger than EndValue.
                float a1 = (float)Math.Round(region.PrimaryAxis.ToWorldFromValue(region.StartValue), 0);
                float a2 = (float)Math.Round(region.PrimaryAxis.ToWorldFromValue(region.EndValue), 0);
                float startCoord = Math.Min(a1, a2);
                float length = Math.Abs(a2 - a1);

                // Adding 1 makes the rectangle cover both end pixels: ends at 10 and 20 give start
                // 10 and length 11. The crossing extent gets the same +1 below.
                length += 1;

                bool regionParallelToAxisA1 = IsParallelToPlane(region.rootAxis, primaryAxis2);
                // A NaN end, from a value the axis cannot map, skips the range.
                if (!float.IsNaN(startCoord) && !float.IsNaN(length))
                {
                    using (new ChartUtilities.MouseHandlerScope(region, device))
                    {
                        foreach (ChartAxis axis in aa)
                        {
                            RectangleF r;
                            // When rootAxis and Axis2 give IsParallelToPlane true, the range runs
                            // along plane X and spans the crossing axis vertically; otherwise the
                            // roles swap.
                            if (regionParallelToAxisA1)
                            {
                                r = new RectangleF(startCoord, axis.WorldX1, length, axis.WorldWidth + 1);
                            }
                            else
                            {
                                r = new RectangleF(axis.WorldX1, startCoord, axis.WorldWidth + 1, length);
                            }
                            // The same region object is given new bounds and drawn once per
                            // crossing axis.
                            region.SetBoundRect(device, r);
                            region.DrawAll(device);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recurses into childAxes first, then draws minor before major ticks; a hidden axis also
        /// hides its children.
        /// </summary>
        private void RenderGridLines(ProjectionRenderer device, ChartAxis axis, float depth, bool isMain)
        {
            if (!axis.Visible)
            {
                return;
            }
            if (axis.childAxes != null)
            {
                foreach (ChartAxis axis2 in axis.childAxes)
                {
                    RenderGridLines(device, axis2, depth, isMain);
                }
            }
            RenderGrid(device, axis.MinorTick, axis, depth, isMain);
            RenderGrid(device, axis.MajorTick, axis, depth, isMain);
        }

        private void RenderGrid(ProjectionRenderer device, TickSettings info, ChartAxis axis, float depth, bool isMain)
        {
            // Nothing is drawn for a hidden tick, for a non-positive Step that would never advance
            // the loop, or for a grid line that is missing, weightless, styled None or
            // transparent.
            if (!info.Visible || info.Step <= 0)
            {
                return;
            }
            if (info.GridLine == null || info.GridLine.Weight <= 0 || info.GridLine.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None || info.GridLine.Color == Color.Transparent)
            {
                return;
            }

            // One Polyline is reused; its Points are replaced before each AddItem.
            Polyline vector = new Polyline(info.GridLine, (PointF[])null);

            int digits;
            double val;
            axis.GetFirstTick(info, out val, out digits);

            // Starting at float.MinValue lets the first tick always be drawn.
            float prevGrPos = float.MinValue;
            while (val <= axis.Max)
            {
                float coord = (float)Math.Round(axis.ToWorldFromValue(val), 0); ;
                // Lines closer than 2 units to the last drawn one are skipped while val still
                // advances. Example: ticks mapping to 10, 11 and 13 draw at 10 and 13, because 11
                // is within 2 of 10 and 13 is 3 away.
                if (!(Math.Abs(coord - prevGrPos) < 2) /*minimal gap between two gridlines - pixels*/)
                {
                    prevGrPos = coord;
                    // With isMain, the line sits at x = coord and runs from y 0 to depth;
                    // otherwise it sits at y = coord and runs from x 0 to depth.
                    vector.Points = isMain ?
                        new PointF[] { new PointF(coord, 0), new PointF(coord, depth) } :
                        new PointF[] { new PointF(0, coord), new PointF(depth, coord) };
                    device.AddItem(vector);
                }

                val += info.Step;
            }
        }

        /// <summary>
        /// Sets the same face plane that DrawContent uses.
        /// </summary>
        protected override void PreTransform(ProjectionRenderer device)
        {
            device.SetPlane(Vector3d.Zero, primaryAxis1.AxisWorldVector, primaryAxis2.AxisWorldVector);
        }

        /// <summary>
        /// True only when the * product of the two world vectors has a magnitude of at most
        /// float.Epsilon, the smallest positive float, so in effect exactly zero.
        /// </summary>
        private bool IsParallelToPlane(ChartAxis axis1, ChartAxis axis2)
        {
            return Math.Abs(axis1.AxisWorldVector * axis2.AxisWorldVector) <= float.Epsilon;
        }

        #endregion // IRenderedObject Support
    }

    /// <summary>
    ///     Represents the shaded area on a chart as in the default chart view.
    /// </summary>
    internal class AxisRange : LayoutElement
    {
        /// <summary>
        /// Axis on which StartValue and EndValue are measured.
        /// </summary>
        private ChartAxis primaryAxis;

        private bool drawOnTopOfGridLines;

        private double startValue;

        private double endValue;

        /// <summary>
        /// Topmost axis of PrimaryAxis's PlacementAxis chain, set by Prepare; Wall uses it to pick
        /// the crossing axes and skips the range while it is null.
        /// </summary>
        internal ChartAxis rootAxis;

        private HamCollection adjacentAxes = new HamCollection();

        public AxisRange()
        {
        }

        public ChartAxis PrimaryAxis
        {
            get
            {
                return primaryAxis;
            }
            set
            {
                primaryAxis = value;
            }
        }

        public double StartValue
        {
            get
            {
                return startValue;
            }
            set
            {
                startValue = value;
            }
        }

        public double EndValue
        {
            get
            {
                return endValue;
            }
            set
            {
                endValue = value;
            }
        }

        public HamCollection AdjacentAxes
        {
            get
            {
                return adjacentAxes;
            }
            set
            {
                adjacentAxes = value;
            }
        }

        public bool DrawOnTopOfGridLines
        {
            get
            {
                return drawOnTopOfGridLines;
            }
            set
            {
                drawOnTopOfGridLines = value;
            }
        }

        /// <summary>
        /// Resets rootAxis on each pass, so a cleared PrimaryAxis leaves it null; otherwise it
        /// follows PlacementAxis until the chain ends. Example: an axis placed on B, where B is
        /// placed on A and A has no placement, yields A.
        /// </summary>
        public override void Prepare(ProjectionRenderer device)
        {
            base.Prepare(device);
            rootAxis = null;

            if (primaryAxis != null)
            {
                ChartAxis currentAxis = primaryAxis;
                while (currentAxis.PlacementAxis != null)
                {
                    currentAxis = currentAxis.PlacementAxis;
                }
                rootAxis = currentAxis;
            }

            if (this.Backdrop != null)
            {
                // graphic data is already in chart coordinates, so no need to invert it separately
                this.Backdrop.GraphicsBackdrop.IsInvertedY = true;
            }
        }

        protected override void DrawContent(ProjectionRenderer device)
        {
            base.DrawContent(device);
        }
    }

    /// <summary>
    /// Typed CollectionBase wrapper for the ranges Wall.axisRanges holds; Item is a method, not an
    /// indexer.
    /// </summary>
    internal class AxisRangeCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        public int Add(AxisRange anObject)
        {
            return List.Add(anObject);
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        public void Remove(AxisRange anObject)
        {
            List.Remove(anObject);
        }

        /// <summary>
        /// Type-specific indexer property
        /// </summary>
        public AxisRange Item(int index)
        {
            return (AxisRange)List[index];
        }

        /// <summary> 
        /// Returns the index of a specified value in the collection.
        /// </summary>
        public int IndexOf(AxisRange value)
        {
            // Find the 0 based index of the requested entry.
            return List.IndexOf(value);
        }
    }
}
