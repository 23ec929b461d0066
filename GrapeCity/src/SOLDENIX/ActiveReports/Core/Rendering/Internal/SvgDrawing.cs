/*
 * Turns a small SVG document into drawing calls on an IDrawingCanvas. Only direct children of the
 * root named path or circle become drawing commands, and elements in defs are kept by id so a fill
 * can refer to a radial gradient. Each shape is parsed into a closure that already holds its
 * scaled geometry, stroke colour and width. These closures are built on the first Draw and reused
 * after that. DrawSvg places a drawing at an offset by translating the canvas inside a pushed
 * state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using static System.Math;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    // Draws the shapes (paths and circles) described by SVG markup received as input param.
    internal class SvgDrawing {
        private readonly string markup;
        private readonly float scaleFactor;
        private IEnumerable<Action<IDrawingCanvas>> commands;
        public static SvgDrawing FromString(string svg, float scale = 1f) {
            return new SvgDrawing(svg, scale);
        }

        private SvgDrawing(string svg, float scale = 1f) {
            markup = svg;
            scaleFactor = scale;
        }

        public void Draw(IDrawingCanvas canvas) {
            // ParseCommands is a lazy iterator; ToList runs it once and caches the closures, so
            // the markup is parsed only on the first Draw and later calls replay the same list.
            foreach (Action<IDrawingCanvas> command in commands ??
                                                  (commands = ParseCommands().ToList())) {
                command(canvas);
            }
        }

        // Parse the markup and convert it to commands for drawing on canvas (IDrawingCanvas)
        private IEnumerable<Action<IDrawingCanvas>> ParseCommands() {
            var reader = XmlReader.Create(new StringReader(markup));
            // The reader is advanced off its initial state before XDocument.Load reads from it.
            if (reader.ReadState == ReadState.Initial) {
                reader.Read();
            }

            XDocument document = XDocument.Load(reader);
            reader.Close();
            var resources = new Dictionary<string, XElement>();
            var defs = document.Root.Elements("defs");
            if (defs != null) {
                // Only direct children of defs elements are indexed. If two share an id, the later
                // one replaces the earlier in the dictionary.
                foreach (XElement resource in defs.Elements()) {
                    if (resource.Attribute("id") != null) {
                        resources[resource.Attribute("id").Value] = resource;
                    }
                }
            }

            foreach (XElement element in document.Root.Elements()) {
                if (element.Name == "path") {
                    PathEx path = SvgPathParser.FromString(element.Attribute("d").Value);
                    XAttribute strokeAttr = element.Attribute("stroke");
                    // A missing stroke attribute becomes Transparent, which later means no pen is
                    // created and no outline is drawn.
                    Color stroke = strokeAttr != null ? strokeAttr.Value.ToColor() : Color.Transparent;
                    XAttribute fillAttr = element.Attribute("fill");
                    XAttribute strokeWidthAttr = element.Attribute("stroke-width");
                    float strokeWidth = strokeWidthAttr != null ? float.Parse(strokeWidthAttr.Value, CultureInfo.InvariantCulture) : 1f;
                    // Scaling is done here, once per parse, and the path is transformed in place,
                    // so the cached command draws already-scaled geometry. For example, scale 2
                    // and stroke-width 1.5 give a 3-unit pen.
                    if (scaleFactor != 1f) {
                        strokeWidth *= scaleFactor;
                        path.Transform(Matrix3x2.CreateScale(scaleFactor));
                    }

                    yield return canvas => {
                        using (PenEx pen = stroke != Color.Transparent ? canvas.CreatePen(stroke, strokeWidth) : null) {
                            // GetBounds runs on the scaled path, so CreateBrush receives scaled
                            // bounds; the pen or brush may be null, which means no outline or no
                            // fill.
                            using (BrushEx brush = CreateBrush(canvas, fillAttr?.Value, path.GetBounds(), resources)) {
                                canvas.DrawAndFillPath(pen, brush, path);
                            }
                        }
                    }; 
                }
                else if (element.Name == "circle") {
                    float cx = float.Parse(element.Attribute("cx").Value, CultureInfo.InvariantCulture);
                    float cy = float.Parse(element.Attribute("cy").Value, CultureInfo.InvariantCulture);
                    float r = float.Parse(element.Attribute("r").Value, CultureInfo.InvariantCulture);
                    XAttribute strokeAttr = element.Attribute("stroke");
                    Color stroke = strokeAttr != null ? strokeAttr.Value.ToColor() : Color.Transparent;
                    XAttribute fillAttr = element.Attribute("fill");
                    XAttribute strokeWidthAttr = element.Attribute("stroke-width");
                    float strokeWidth = strokeWidthAttr != null ? float.Parse(strokeWidthAttr.Value, CultureInfo.InvariantCulture) : 1f;
                    if (scaleFactor != 1f) {
                        strokeWidth *= scaleFactor;
                        cx *= scaleFactor;
                        cy *= scaleFactor;
                        r *= scaleFactor;
                    }

                    yield return canvas => {
                        // For cx=10, cy=10, r=5 at scale 2 the values become 20, 20, 10, giving
                        // the rectangle (10, 10, 20, 20). The fill is painted first so the outline
                        // is drawn over it.
                        var bounds = new RectangleF(cx - r, cy - r, r * 2f, r * 2f);
                        using (BrushEx brush = CreateBrush(canvas, fillAttr?.Value, bounds, resources)) {
                            if (brush != null) {
                                canvas.FillEllipse(brush, bounds);
                            } 
                        }
                        
                        using (PenEx pen = stroke != Color.Transparent ? canvas.CreatePen(stroke, strokeWidth) : null) {
                            if (pen != null) {
                                canvas.DrawEllipse(pen, bounds);
                            }
                        }
                    };
                        
                }
            }
        }

        private BrushEx CreateBrush(IDrawingCanvas canvas, string fill, RectangleF bounds, IDictionary<string, XElement> resources) { // fill is a color or a reference to a gradient, bounds is the rectangle of the shape, resources are the defs
            // No fill attribute means the shape gets no fill brush.
            if (fill == null) {
                return null;
            }

            if (!fill.StartsWith("url(#")) {
                Color color = fill.ToColor();
                // A colour with zero alpha yields no brush rather than an invisible one.
                return color.A != 0 ? canvas.CreateSolidBrush(color) : null;
            }

            // Drops the leading "url(#" and any trailing ')', so "url(#g1)" becomes "g1". An
            // unknown id or a non-radial gradient falls through to a null brush.
            string id = fill.Substring(5).TrimEnd(')'); // gradient id, trim from url(#* to *)
            if (resources.TryGetValue(id, out XElement gradient) && gradient.Name == "radialGradient") {// we need only RadialGradient
                // The bounds arrive already scaled; they are brought back to markup units so that
                // the single scaling below applies to all values alike.
                if (scaleFactor != 1f) {
                    // Bounds of (10, 10, 20, 20) at scale 2 become (5, 5, 10, 10).
                    bounds = new RectangleF(bounds.X / scaleFactor, bounds.Y / scaleFactor, bounds.Width / scaleFactor, bounds.Height / scaleFactor);
                }
                var standardGradientOffset = bounds.Location;
                // With userSpaceOnUse, cx and cy are absolute coordinates; otherwise they are
                // offsets from the shape's top-left corner.
                var gradientOffset = gradient.Attribute("gradientUnits")?.Value == "userSpaceOnUse" ? Point.Empty : standardGradientOffset;
                // Without cx, cy or r, the gradient is centred on the shape, with radii of half
                // its width and half its height, so it can be elliptical.
                float gradientCenterX = bounds.X + bounds.Width / 2f;
                float gradientCenterY = bounds.Y + bounds.Height / 2f;
                float gradientR1 = bounds.Width / 2f;
                float gradientR2 = bounds.Height / 2f;
                if (gradient.Attribute("cx") != null) {
                    // For bounds (5, 5, 10, 10) without userSpaceOnUse, cx=3 gives a centre X of
                    // 8, which becomes 16 after scaling by 2.
                    gradientCenterX = gradientOffset.X + float.Parse(gradient.Attribute("cx").Value, CultureInfo.InvariantCulture);
                }

                if (gradient.Attribute("cy") != null) {
                    gradientCenterY = gradientOffset.Y + float.Parse(gradient.Attribute("cy").Value, CultureInfo.InvariantCulture);
                }

                if (gradient.Attribute("r") != null) {
                    // An explicit r gives both radii the same value, so the gradient is circular.
                    gradientR1 = gradientR2 = float.Parse(gradient.Attribute("r").Value, CultureInfo.InvariantCulture);
                }
                var color1 = Color.Empty; // first stop
                var color2 = Color.Empty; // last stop
                                          // children are stops
                foreach (XElement stop in gradient.Elements()) {
                    if (stop.Name != "stop") {
                        continue;
                    }

                    Color stopColor = stop.Attribute("stop-color").Value.ToColor();
                    if (color1.IsEmpty) {
                        color1 = stopColor;
                    }

                    color2 = stopColor;
                }

                // The bounds were brought back to markup units above and the gradient attributes
                // are raw markup values, so the whole computed geometry is scaled once here.
                if (scaleFactor != 1f) {
                    gradientCenterX *= scaleFactor;
                    gradientCenterY *= scaleFactor;
                    gradientR1 *= scaleFactor;
                    gradientR2 *= scaleFactor;
                }

                // The brush blends from the first stop colour at the centre to the last stop
                // colour at the given radii.
                return canvas.CreateRadialGradientBrush(new PointF(gradientCenterX, gradientCenterY), gradientR1, gradientR2, color1, color2);
            }

            return null;
        }
    }

    // Extension method that performs all the operations on canvas
    internal static class SvgCanvasExtensions {
        public static void DrawSvg(this IDrawingCanvas canvas, float x, float y, SvgDrawing drawing) {
            // PushState and PopState bracket the translation so it does not leak into anything
            // drawn on the canvas afterwards.
            canvas.PushState();

            // Translation matrix. Used to move (paint) 
            // our object in defined coordinates (x, y)
            // as we do not want to paint always into (0, 0)
            canvas.Transform = MatrixEx.Translate(canvas.Transform, x, y, MatrixOrderEx.Prepend);
            drawing.Draw(canvas);
            canvas.PopState();
        }
    }
}
