/*
 * Models chart annotations and draws them through the ProjectionRenderer. Each annotation first
 * converts data coordinates to world coordinates in UpdateWorldPoints. It is then drawn by
 * DrawAll, which wraps Draw in pre- and post-draw events, and AnnotationContainer updates every
 * annotation before drawing any. Anchored annotations such as TextAnnotation place a box around
 * one anchor with alignment and rotation, and push their anchor positions into attached
 * StickyPoint objects held by weak reference. Point annotations such as LineAnnotation convert
 * their own StickyPoint objects unless those are stuck to an anchor, and AnnotationCollection2
 * order sets drawing order.
 */
using System.Drawing;
using System.Collections;
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Annotations;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using S = System;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using TextAnchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor;
    internal abstract class Annotation2 : InteractiveElement
    {
        #region IAnnotation implementation

        private BackdropElement backdrop;

        private GrapeCity.ActiveReports.Chart.Graphics.Line borderLine;

        /// <summary>
        /// Emits the shapes; callers go through DrawAll so the draw events fire around it.
        /// </summary>
        public abstract void Draw(ProjectionRenderer d);

        /// <summary>
        /// Converts stored data coordinates to world coordinates; it must run before Draw, which
        /// reads only world values.
        /// </summary>
        internal abstract void UpdateWorldPoints(ChartAxis axisX, ChartAxis axisY);

        public virtual BackdropElement Backdrop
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

        public virtual GrapeCity.ActiveReports.Chart.Graphics.Line BorderLine
        {
            get
            {
                return borderLine;
            }
            set
            {
                borderLine = value;
            }
        }

        #endregion // IAnnotation implementation

        public void DrawAll(ProjectionRenderer device)
        {
            RaisePreDraw(device);
            Draw(device);
            RaisePostDraw(device);
        }
    }

    internal abstract class AnchoredAnnotation : Annotation2
    {
        #region Point properties

        /// <summary>
        /// Anchor in data units; UpdateWorldPoints maps it to worldAnchorX and worldAnchorY, which
        /// GetPlacedPoint uses as the origin.
        /// </summary>
        private float anchorPointX;

        private float anchorPointY;

        private float worldAnchorX;

        private float worldAnchorY;

        private float width;

        private float height;

        private float rotationAngle;

        private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Annotations.AnchorPlacementType anchorPlacement;

        /// <summary>
        /// Cached cosine and sine of RotationAngle; the defaults 1 and 0 form the identity,
        /// matching an angle of zero.
        /// </summary>
        private double rotationCos = 1;

        private double rotationSin;
        #endregion

        /// <summary>
        /// Returns the world position of the anchor point with the given index; AnchorPointsCount
        /// gives how many indices exist.
        /// </summary>
        internal abstract PointF GetAnchorPoint(int index);

        public abstract int AnchorPointsCount
        {
            get;
        }

        public float AnchorPointX
        {
            get
            {
                return this.anchorPointX;
            }
            set
            {
                anchorPointX = value;
            }
        }

        public float AnchorPointY
        {
            get
            {
                return anchorPointY;
            }
            set
            {
                anchorPointY = value;
            }
        }

        public float Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        public float RotationAngle
        {
            get
            {
                return rotationAngle;
            }
            set
            {
                rotationAngle = value;
                // Degrees are converted to radians before the sine and cosine are cached.
                // GetPlacedPoint reads only the cache, so the angle must change through this
                // setter.
                double angle = rotationAngle / 180 * S.Math.PI;

                //calculate rotation matrix
                rotationSin = S.Math.Sin(angle);
                rotationCos = S.Math.Cos(angle);
            }
        }

        public AnchorPlacementType AnchorPlacement
        {
            get
            {
                return anchorPlacement;
            }
            set
            {
                anchorPlacement = value;
            }
        }

        /// <summary>
        /// Maps a point in the annotation's own box, with (0, 0) at bottom-left and (Width, Height)
        /// at top-right, to world coordinates. The AnchorPlacement offset is subtracted, the result
        /// is rotated by the cached matrix, and it is shifted to the world anchor. Example: Width
        /// 40, Height 20, Center, anchor at (100, 50): local (0, 0) aligns to (-20, -10) and lands
        /// at (80, 40). With RotationAngle 90 it becomes (-10, 20) and lands at (90, 70).
        /// </summary>
        internal Point2d2 GetPlacedPoint(Point2d2 p)
        {
            Point2d2 align = Point2d2.Zero;
            // A placement with no matching case keeps align at zero, which places it like
            // BottomLeft.
            switch (AnchorPlacement)
            {
                case AnchorPlacementType.Center:
                    align = new Point2d2(Width / 2, Height / 2);
                    // Center
                    break;
                case AnchorPlacementType.TopLeft:
                    align = new Point2d2(0, Height);
                    //TopLeft
                    break;
                case AnchorPlacementType.Top:
                    align = new Point2d2(Width / 2, Height);
                    //Top
                    break;
                case AnchorPlacementType.TopRight:
                    align = new Point2d2(Width, Height);
                    //TopRight
                    break;
                case AnchorPlacementType.Left:
                    align = new Point2d2(0, Height / 2);
                    //Left					
                    break;
                case AnchorPlacementType.Right:
                    align = new Point2d2(Width, Height / 2);
                    //Right
                    break;
                case AnchorPlacementType.BottomLeft:
                    align = new Point2d2(0, 0);
                    //BottomLeft					
                    break;
                case AnchorPlacementType.Bottom:
                    align = new Point2d2(Width / 2, 0);
                    //Bottom
                    break;
                case AnchorPlacementType.BottomRight:
                    align = new Point2d2(Width, 0);
                    //BottomRight
                    break;
            }
            Point2d2 ptAligned = p - align;

            Point2d2 ret = ptAligned;
            // A zero angle skips the matrix; any other angle uses the cached sine and cosine.
            if (RotationAngle != 0)
            {
                //apply matrix
                ret.X = (float)(this.rotationCos * ptAligned.X + rotationSin * ptAligned.Y);
                ret.Y = (float)(-rotationSin * ptAligned.X + rotationCos * ptAligned.Y);
            }

            return new Point2d2(worldAnchorX, worldAnchorY) + ret;
        }

        public AnchoredAnnotation()
        {
            AnchorPlacement = AnchorPlacementType.Center;
        }

        /// <summary>
        /// One slot per anchor point index, each null until something is attached. A subclass must
        /// allocate this array, with at least AnchorPointsCount slots, before points are attached
        /// or world points are updated.
        /// </summary>
        internal ArrayList[] stickyPoints;

        /// <summary>
        /// Holds the point by WeakReference, so attaching does not keep it alive. The slot's list
        /// is created on first use, and IsSticked is set so PointAnnotation stops converting the
        /// point itself.
        /// </summary>
        public void attachStickyPoint(StickyPoint stickyPoint, int anchorPointIndex)
        {
            System.WeakReference wrsp = new System.WeakReference(stickyPoint);
            if (stickyPoints[anchorPointIndex] == null)
            {
                stickyPoints[anchorPointIndex] = new ArrayList();
            }
            stickyPoints[anchorPointIndex].Add(wrsp);
            stickyPoint.IsSticked = true;
        }

        public bool detachStickyPoint(StickyPoint stickyPoint, int anchorPointIndex)
        {
            // A slot that never had a point attached has no list and detaches nothing; a Target
            // collected to null is skipped.
            if (stickyPoints[anchorPointIndex] == null)
            {
                return false;
            }
            foreach (System.WeakReference wr in stickyPoints[anchorPointIndex])
            {
                object target = wr.Target;
                if (target != null && target.Equals(stickyPoint))
                {
                    // The removal inside foreach is followed at once by return, so the enumerator
                    // is never advanced over the changed list.
                    stickyPoints[anchorPointIndex].Remove(wr);
                    stickyPoint.IsSticked = false;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches every anchor slot and stops at the first match, so a point attached more than
        /// once is removed once per call; it returns false if no slot holds the point.
        /// </summary>
        public bool detachStickyPoint(StickyPoint stickyPoint)
        {
            for (int i = 0; i < AnchorPointsCount; i++)
            {
                if (stickyPoints[i] != null)
                {
                    foreach (System.WeakReference wr in stickyPoints[i])
                    {
                        object target = wr.Target;
                        if (target != null && target.Equals(stickyPoint))
                        {
                            stickyPoints[i].Remove(wr);
                            stickyPoint.IsSticked = false;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        internal override void UpdateWorldPoints(ChartAxis axisX, ChartAxis axisY)
        {
            // A null axis means the anchor value is already in world units and is used as is.
            worldAnchorX = axisX != null ? axisX.ToWorldFromValue(AnchorPointX) : AnchorPointX;
            worldAnchorY = axisY != null ? axisY.ToWorldFromValue(AnchorPointY) : AnchorPointY;

            //Binding to Sticky Points
            for (int anchorPointIndex = 0; anchorPointIndex < stickyPoints.Length; anchorPointIndex++)
            {
                ArrayList currentStickyPointList = stickyPoints[anchorPointIndex];
                if (currentStickyPointList != null)
                {
                    // Removing a dead reference invalidates the foreach, so the pass breaks and
                    // restarts from the start of the list, and live points updated earlier are set
                    // again. Passes repeat until one finds no collected target, which leaves only
                    // live references in the list.
                    bool redoForEachLoop = true;
                    while (redoForEachLoop)
                    {
                        redoForEachLoop = false;
                        foreach (System.WeakReference wr in currentStickyPointList)
                        {
                            StickyPoint sp = (StickyPoint)wr.Target;
                            if (sp != null)
                            {
                                // A live point takes the current world position of its anchor, so
                                // anything using that StickyPoint follows the annotation.
                                sp.WorldPoint = this.GetAnchorPoint(anchorPointIndex);
                            }
                            else
                            {
                                currentStickyPointList.Remove(wr);
                                redoForEachLoop = true;
                                break;
                            }
                        }
                    }

                }
            }
        }
    }

    internal abstract class PointAnnotation : Annotation2
    {
        #region Point properties

        internal abstract StickyPoint GetStickyPoint(int index);

        internal abstract int PointCount
        {
            get;
        }

        #endregion

        /// <summary>
        /// Only points not stuck to an anchor are converted here; stuck ones receive WorldPoint
        /// from the anchored annotation's UpdateWorldPoints.
        /// </summary>
        internal override void UpdateWorldPoints(ChartAxis axisX, ChartAxis axisY)
        {
            for (int i = 0; i < PointCount; i++)
            {
                StickyPoint p = GetStickyPoint(i);
                if (!p.IsSticked)
                {
                    float xWorld;
                    float yWorld;

                    // check values are available for corresponding 3D axis,
                    // if not - leave original values
                    xWorld = axisX.ToWorldFromValue(p.X);
                    if (float.IsNaN(xWorld))
                    {
                        xWorld = p.X;
                    }
                    yWorld = axisY.ToWorldFromValue(p.Y);
                    if (float.IsNaN(yWorld))
                    {
                        yWorld = p.Y;
                    }

                    p.WorldPoint = new PointF(xWorld, yWorld);
                }
            }
        }
    }

    /// <summary>
    /// Typed list of annotations; index order is the drawing order used by
    /// AnnotationContainer.Draw.
    /// </summary>
    internal sealed class AnnotationCollection2 : System.Collections.CollectionBase
    {
        /// <summary>
        /// Type-specific indexer property
        /// </summary>
        public Annotation2 this[int index]
        {
            get
            {
                // The appropriate item is retrieved from the List object and
                // explicitly cast to the Item type, then returned to the 
                // caller.
                return (Annotation2)List[index];
            }
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        public int Add(Annotation2 value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// A null or empty array adds nothing; otherwise items are appended in array order.
        /// </summary>
        public void AddRange(Annotation2[] value)
        {
            if (value != null)
            {
                if (value.Length == 0)
                {
                    return;
                }

                foreach (Annotation2 _annotation in value)
                {
                    Add(_annotation);
                }
            }
        }

        /// <summary>
        /// Determines whether a specified value is in the collection.
        /// </summary>
        public bool Contains(Annotation2 value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Copies the entire Array to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public void CopyTo(Annotation2[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary> 
        /// Returns the index of a specified value in the collection. 
        /// </summary>
        public int IndexOf(Annotation2 value)
        {
            // Find the 0 based index of the requested entry.
            return List.IndexOf(value);
        }

        /// <summary>
        /// Inserts an item to the collection at the specified index.
        /// </summary>
        public void Insert(int index, Annotation2 value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        public void Remove(Annotation2 value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Moving the annotation to the end makes it draw last, over the others; an annotation not
        /// in the collection raises ArgumentException.
        /// </summary>
        public void BringToFront(Annotation2 objectToMove)
        {
            if (!Contains(objectToMove))
            {
                throw new ArgumentException("Only objects belonging to AnnotationsCollection can be moved.");
            }

            Remove(objectToMove);
            Add(objectToMove);
        }

        /// <summary>
        /// Inserting at index 0 makes the annotation draw first, under the others.
        /// </summary>
        public void BringToBottom(Annotation2 objectToMove)
        {
            if (!Contains(objectToMove))
            {
                throw new ArgumentException("Only objects belonging to AnnotationsCollection can be moved.");
            }

            Remove(objectToMove);
            Insert(0, objectToMove);
        }

        /// <summary>
        /// Stops after the first AnchoredAnnotation that releases the point; other annotation types
        /// fail the as check and are passed over.
        /// </summary>
        public void DetachPoint(StickyPoint stickyPoint)
        {
            foreach (Annotation2 _annotation in this)
            {
                if (_annotation as AnchoredAnnotation != null && ((AnchoredAnnotation)_annotation).detachStickyPoint(stickyPoint))
                    break;
            }
        }

        #region ToArray()

        public Annotation2[] ToArray()
        {
            int count = Count;
            Annotation2[] annotations = new Annotation2[count];
            for (int i = 0; i < count; i++)
            {
                annotations[i] = this[i];
            }
            return annotations;
        }

        #endregion // ToArray()
    }

    /// <summary>
    /// Point with data coordinates fixed at construction and a changeable world position; IsSticked
    /// marks it as driven by an anchored annotation.
    /// </summary>
    internal sealed class StickyPoint
    {
        private PointF point;

        private PointF worldPoint;

        private bool isSticked;

        public PointF WorldPoint
        {
            get
            {
                return this.worldPoint;
            }
            set
            {
                worldPoint = value;
            }
        }

        public float X
        {
            get
            {
                return this.point.X;
            }
        }

        public float Y
        {
            get
            {
                return this.point.Y;
            }
        }

        public bool IsSticked
        {
            get
            {
                return this.isSticked;
            }
            set
            {
                isSticked = value;
            }
        }

        public StickyPoint(float x, float y) : this(new PointF(x, y))
        {
        }

        public StickyPoint(PointF p)
        {
            // WorldPoint starts equal to the data point, so it holds a value before any update.
            worldPoint = point = p;
        }
    }

    internal class LineAnnotation : PointAnnotation
    {
        #region Point properties

        private StickyPoint startPoint;

        private StickyPoint endPoint;

        public LineAnnotation()
        {
            startPoint = new StickyPoint(0, 0);
            endPoint = new StickyPoint(0, 0);
        }

        public StickyPoint StartPoint
        {
            get
            {
                return this.startPoint;
            }
            set
            {
                startPoint = value;
            }
        }

        public StickyPoint EndPoint
        {
            get
            {
                return endPoint;
            }
            set
            {
                endPoint = value;
            }
        }
        #endregion

        /// <summary>
        /// Index 0 is StartPoint and 1 is EndPoint, matching PointCount of 2; any other index
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal override StickyPoint GetStickyPoint(int index)
        {
            switch (index)
            {
                case 0:
                    return startPoint;
                case 1:
                    return endPoint;
                default:
                    throw new System.ArgumentOutOfRangeException("pointIndex");
            }
        }

        internal override int PointCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Draws one polyline between the two world points using BorderLine. When
        /// ControlMouseHandler is set, EndRender runs before the line is added and the handler is
        /// registered after; without a handler the line is only added.
        /// </summary>
        public override void Draw(ProjectionRenderer d)
        {
            if (ControlMouseHandler != null)
            {
                //Cleanup previous annotation data
                d.EndRender();
            }

            Polyline l = new Polyline(this.BorderLine,
            this.StartPoint.WorldPoint, this.EndPoint.WorldPoint);
            d.AddItem(l);

            if (ControlMouseHandler != null)
            {
                d.RegisterMouseHandler(ControlMouseHandler);
            }
        }
    }

    internal class AnnotationContainer
    {
        private AnnotationCollection2 annotations = new AnnotationCollection2();

        public AnnotationContainer()
        {
        }

        public AnnotationCollection2 Annotations
        {
            get
            {
                return annotations;
            }
        }

        /// <summary>
        /// Every annotation is updated before any is drawn, so an anchor moved by an annotation
        /// later in the list has already reached its sticky points when an earlier annotation
        /// draws.
        /// </summary>
        public void Draw(ProjectionRenderer d, ChartAxis axisX, ChartAxis axisY)
        {
            foreach (Annotation2 atn in this.Annotations)
            {
                atn.UpdateWorldPoints(axisX, axisY);
            }
            foreach (Annotation2 atn in this.Annotations)
            {
                atn.DrawAll(d);
            }
        }

    }

    internal class TextAnnotation : AnchoredAnnotation
    {
        private LabelFont font;

        private string text;

        #region Public instance constructors
        public TextAnnotation()
        {
            // Nine sticky slots, one for each anchor index GetAnchorPoint accepts.
            stickyPoints = new System.Collections.ArrayList[9];
            Font = new LabelFont();
            Text = string.Empty;
        }
        #endregion // Public instance constructors

        #region Properties

        public LabelFont Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
        #endregion

        /// <summary>
        /// Indexes run row by row from the top: 0 to 2 are top-left, top and top-right; 3 to 5 are
        /// left, center and right; 6 to 8 are bottom-left, bottom and bottom-right. Local y grows
        /// upward, so top is Height. Each point passes through GetPlacedPoint, so it follows
        /// placement and rotation.
        /// </summary>
        internal override PointF GetAnchorPoint(int pointIndex)
        {
            PointF p;
            switch (pointIndex)
            {
                case 7:
                    p = new PointF(Width / 2.0f, 0);//bottom
                    break;
                case 6:
                    p = new PointF(0, 0);//bottomLeft
                    break;
                case 8:
                    p = new PointF(Width, 0);//bottomRight
                    break;
                case 4:
                    p = new PointF(Width / 2.0f, Height / 2.0f);//center
                    break;
                case 3:
                    p = new PointF(0, Height / 2.0f);//left
                    break;
                case 5:
                    p = new PointF(Width, Height / 2.0f);//right
                    break;
                case 1:
                    p = new PointF(Width / 2.0f, Height);//top
                    break;
                case 0:
                    p = new PointF(0, Height);//topLeft
                    break;
                case 2:
                    p = new PointF(Width, Height);//topRight
                    break;
                default:
                    throw new ArgumentOutOfRangeException("pointIndex");
            }
            return (PointF)this.GetPlacedPoint((Point2d2)p);
        }

        public override int AnchorPointsCount
        {
            get
            {
                return 9;
            }
        }

        public override void Draw(ProjectionRenderer d)
        {
            if (ControlMouseHandler != null)
            {
                //Cleanup previous annotation data
                d.EndRender();
            }
            
            // Bottom-left, bottom-right, top-right and top-left form the closed box; since these
            // are placed points, the box rotates with the annotation.
            PointF[] points = new PointF[]{
					GetAnchorPoint(6),
                    GetAnchorPoint(8),
                    GetAnchorPoint(2),
                    GetAnchorPoint(0)
			    };

            // Backdrop must be set before Draw; its fill is fitted to the placed corners.
            Backdrop.GraphicsBackdrop.IsInvertedY = true;
            Backdrop.GraphicsBackdrop.FitToRectangle(points);

            Polyline l = new Polyline(points);
            l.IsClosed = true;
            l.LineStyle = BorderLine;
            l.FillStyle = Backdrop.GraphicsBackdrop;
            d.AddItem(l);

            TextStyle ts = Font.ToGraphicsTextStyle();
            ts.Align = TextAlign.Center;
            ts.Anchor = TextAnchor.Center;

            // The text is centred on the placed box centre, the same spot as anchor index 4.
            TextLabel textShape = new TextLabel
            (
                ts, //TextStyle
                (PointF)this.GetPlacedPoint(new Point2d2(Width / 2, Height / 2)), //PointF
                Text//Text
            );
            d.AddItem(textShape);
            if (ControlMouseHandler != null)
            {
                d.RegisterMouseHandler(ControlMouseHandler);
            }
        }
    }
}
