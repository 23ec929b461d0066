/*
 * Holds the settings of a chart data-point marker and draws it at a given point. CreatePrimitive
 * builds the drawable lazily and caches it in primitive. The Type, Backdrop, Line and Is3D setters
 * clear that cache when their value changes, so the next Draw rebuilds it, while the flat shape's
 * Size and position are refreshed on every call. Draw does nothing unless Visible is set. It draws
 * an optional label after the shape, with the device's PreserveColor2 turned off and then
 * restored.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class Marker2 : ChartElement
    {
        private bool visible;

        /// <summary>
        /// Defaults to 5; the setter clamps negative values to 0, and a size of 0 draws nothing.
        /// </summary>
        private float size = 5.0f;

        private MarkerType type;

        private ChartBackdrop backdrop;

        private Pen2 line;

        private MarkerLabel label;
        private bool is3D;

        /// <summary>
        /// Cached drawable, reused across Draw calls until a setter clears it.
        /// </summary>
        private ChartDrawable primitive;

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public float Size
        {
            get { return size; }
            set
            {
                // A negative size becomes 0, which makes CreatePrimitive return null.
                if (value < 0f)
                {
                    value = 0f;
                }
                size = value;
            }
        }

        public MarkerType Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    type = value;
                    primitive = null;
                }
            }
        }

        public ChartBackdrop Backdrop
        {
            get { return backdrop; }
            set
            {
                if (backdrop != value)
                {
                    backdrop = value;
                    primitive = null;
                }
            }
        }

        public Pen2 Line
        {
            get { return line; }
            set
            {
                if (line != value)
                {
                    line = value;
                    primitive = null;
                }
            }
        }

        public MarkerLabel Label
        {
            get { return label; }
            set { label = value; }
        }

        public bool Is3D
        {
            get { return is3D; }
            set
            {
                if (is3D != value)
                {
                    is3D = value;
                    primitive = null;
                }
            }
        }

        private ChartDrawable CreatePrimitive(PointF point)
        {
            // Nothing is drawn for type None, a zero size, or a marker with neither fill nor
            // outline.
            if (type == MarkerType.None || Size == 0 || (Backdrop == null && Line == null))
            {
                return null;
            }

            RectangleF rect = new RectangleF(point, SizeF.Empty);
            // A square with side equal to size, centred on the point; size 10 at (50,50) spans 45
            // to 55 on both axes.
            rect.Inflate(size / 2, size / 2);

            if (Backdrop != null)
            {
                // The fill is refitted on every call because the point moves.
                Backdrop.FitToRectangle(rect);
            }

            // In 3D, squares become boxes and triangles become three-sided pyramids; every other
            // type uses the flat shape below.
            if (is3D)
            {
                if (type == MarkerType.Square)
                {
                    // Any change of type or Is3D clears the cache, so a cached primitive here is
                    // always the Box3D built for this type.
                    Box3D box = primitive == null ? new Box3D(line, Backdrop, RectangleF.Empty) : primitive as Box3D;
                    // Box depth equals the marker width, so a size-10 marker gives a 10×10×10 box
                    // offset by 5 in z.
                    box.Depth = size;
                    box.OffsetZ = box.Depth / 2;
                    box.Bounds = rect;
                    this.primitive = box;
                }
                else if (type == MarkerType.Triangle)
                {
                    Pyramid2 pyramid = primitive == null ? new Pyramid2(line, Backdrop, RectangleF.Empty) : primitive as Pyramid2;
                    pyramid.Bounds = rect;

                    // Vertex count and top radius are set only when the pyramid is first created;
                    // later calls only move its bounds.
                    if (primitive == null)
                    {
                        pyramid.VertexCount = 3;
                        pyramid.TopRadiusFactor = 0; //minimal radius
                        this.primitive = pyramid;
                    }
                }
            }

            // The flat MarkerShape2 is built once, then only its position and size are updated.
            // For a cached 3D shape the cast gives null, and this branch changes nothing.
            if (primitive == null)
            {
                MarkerShape2 shape = new MarkerShape2(type, point, Size);
                shape.LineStyle = line;
                shape.FillStyle = Backdrop;
                this.primitive = shape;
            }
            else
            {
                MarkerShape2 shape = this.primitive as MarkerShape2;
                if (shape != null)
                {
                    shape.Position = point;
                    shape.Size = Size;
                }
            }
            return primitive;
        }

        public void Draw(Graphics3DBase device, PointF point, string labelText, DrawContext context)
        {
            if (Visible)
            {
                // The marker's anti-alias mode applies only to this draw and is restored at the
                // end.
                device.ApplyAAMode(AntiAliasMode);
                ChartDrawable drawable = CreatePrimitive(point);
                if (drawable != null)
                {
                    device.Draw(drawable);
                }
                if (label != null)
                {
                    bool previous = device.PreserveColor2;
                    device.PreserveColor2 = false;
                    // The label receives the marker size, or 0 when the type is None.
                    label.Draw(device, point, labelText, Type != MarkerType.None ? size : 0f, context);
                    device.PreserveColor2 = previous;
                }
                device.RestoreAAMode(AntiAliasMode);
            }
        }

        /// <summary>
        /// Marker shapes. None draws nothing; flat drawing renders Pyramid as a triangle and Point
        /// as a solid disc.
        /// </summary>
        internal enum MarkerType
        {
            None,

            /// <summary>
            /// A point
            /// </summary>
            Point,

            /// <summary>
            /// A square
            /// </summary>
            Square,

            /// <summary>
            /// A circle.
            /// </summary>
            Circle,

            /// <summary>
            /// A triangle
            /// </summary>
            Triangle,

            /// <summary>
            /// An inverted triangle.
            /// </summary>
            InvTriangle,

            /// <summary>
            /// A diamond.
            /// </summary>
            Diamond,

            /// <summary>
            /// A pyramid.
            /// </summary>
            Pyramid,

            /// <summary>
            /// A special marker: cross.
            /// </summary>
            Cross,

            /// <summary>
            /// A special marker: plus sign.
            /// </summary>
            Plus
        }
    }
}
