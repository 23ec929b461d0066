/*
 * Parses an SVG string into a list of drawing callbacks on the first draw and replays that list on
 * every later draw. Only the root's direct path and circle children become callbacks. Elements
 * with an id under any defs child are gathered first, so a fill of the form url(#id) can resolve
 * to a radial gradient. The scale given at construction is applied to geometry and stroke width
 * while parsing, and to gradient geometry when the brush is built. Pens and brushes are created
 * from the target canvas on each draw and disposed right after use.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Drawing;
using System.Globalization;
using System.Numerics;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal class SvgImage {
        private readonly string svgText;
        private readonly float scale;
        /// <summary>
        /// Null until the first Draw, then holds the materialized callbacks for reuse.
        /// </summary>
        private IEnumerable<System.Action<GrapeCity.ActiveReports.Drawing.IDrawingCanvas>> drawActions;

        /// <summary>
        /// Stores the text only; malformed markup or attributes surface as exceptions on the first
        /// Draw.
        /// </summary>
        public static SvgImage FromString(string svg, float scale = 1f) {
            return new SvgImage(svg, scale);
        }

        private SvgImage(string svg, float scale = 1f) {
            svgText = svg;
            this.scale = scale;
        }

        public void Draw(IDrawingCanvas canvas) {
            // ToList forces the lazy iterator once, so the XML is parsed a single time rather than
            // on every enumeration.
            foreach (System.Action<GrapeCity.ActiveReports.Drawing.IDrawingCanvas> draw in drawActions ??= CreateDrawActions().ToList()) {
                draw(canvas);
            }
        }

        private IEnumerable<System.Action<GrapeCity.ActiveReports.Drawing.IDrawingCanvas>> CreateDrawActions() {
            XmlReader reader = XmlReader.Create(new StringReader(svgText));
            if (reader.ReadState == ReadState.Initial) {
                reader.Read();
            }
            XDocument doc = XDocument.Load(reader);
            reader.Close();
            // Maps id to element; a later duplicate id overwrites an earlier one.
            Dictionary<string, XElement> resources = new Dictionary<string, XElement>();
            IEnumerable<XElement> defs = doc.Root.Elements("defs");
            if (defs != null) {
                // Elements() on the sequence flattens the children of every defs element into one
                // pass.
                foreach (XElement def in defs.Elements()) {
                    if (def.Attribute("id") != null) {
                        resources[def.Attribute("id").Value] = def;
                    }
                }
            }

            foreach (XElement node in doc.Root.Elements()) {
                if (node.Name == "path") {
                    XAttribute pathAttr = node.Attribute("d"); // path definition
                    // The path is parsed once here, and the same instance is captured and reused
                    // by every draw.
                    PathEx path = PathBuilder.FromString(pathAttr.Value);
                    // A missing stroke becomes Transparent, which the callback treats as no pen.
                    System.Drawing.Color stroke = node.Attribute("stroke") is {} strokeAttr ? strokeAttr.Value.ToColor() : System.Drawing.Color.Transparent;
                    XAttribute fillAttr = node.Attribute("fill");
                    // Defaults to 1 and is parsed with the invariant culture, so "1.5" reads the
                    // same under any locale.
                    float strokeWidth = node.Attribute("stroke-width") is {} strokeWidthAttr ? float.Parse(strokeWidthAttr.Value, CultureInfo.InvariantCulture) : 1f;

                    // Scaling is baked in at parse time: with scale 2 and stroke-width 1.5 the pen
                    // is 3 wide and every path coordinate is doubled.
                    if (scale != 1f) {
                        strokeWidth *= scale;
                        path.Transform(Matrix3x2.CreateScale(scale));
                    }

                    // The brush bounds come from the already scaled path, so CreateBrush has to
                    // undo the scale for gradients.
                    yield return (canvas) =>
                    {
                        using PenEx pen = stroke != System.Drawing.Color.Transparent ? canvas.CreatePen(stroke, strokeWidth) : null;
                        using BrushEx brush = CreateBrush(canvas, fillAttr?.Value, path.GetBounds(), resources);
                        // Either pen or brush may be null here, depending on whether stroke and
                        // fill were given.
                        canvas.DrawAndFillPath(pen, brush, path);
                    };
                    continue;
                }
                if (node.Name == "circle") {
                    // cx, cy and r must all be present and numeric.
                    float cx = float.Parse(node.Attribute("cx").Value, CultureInfo.InvariantCulture);
                    float cy = float.Parse(node.Attribute("cy").Value, CultureInfo.InvariantCulture);
                    float r = float.Parse(node.Attribute("r").Value, CultureInfo.InvariantCulture);
                    System.Drawing.Color stroke = node.Attribute("stroke") is {} strokeAttr ? strokeAttr.Value.ToColor() : System.Drawing.Color.Transparent;
                    XAttribute fillAttr = node.Attribute("fill");
                    float strokeWidth = node.Attribute("stroke-width") is {} strokeWidthAttr ? float.Parse(strokeWidthAttr.Value, CultureInfo.InvariantCulture) : 1f;

                    // With scale 2, cx 10 and r 5 become 20 and 10.
                    if (scale != 1f) {
                        strokeWidth *= scale;
                        cx *= scale;
                        cy *= scale;
                        r *= scale;
                    }

                    yield return (canvas) =>
                    {
                        // The circle's bounding square: cx 20, cy 20, r 10 gives (10, 10, 20, 20).
                        RectangleF bounds = new RectangleF(cx - r, cy - r, r * 2, r * 2);
                        // Fill is drawn before the outline so the stroke stays on top.
                        using (var brush = CreateBrush(canvas, fillAttr?.Value, bounds, resources)) {
                            if (brush is not null) {
                                canvas.FillEllipse(brush, bounds);
                            }
                        }
                        using (var pen = stroke != System.Drawing.Color.Transparent ? canvas.CreatePen(stroke, strokeWidth) : null) {
                            if (pen is not null) {
                                canvas.DrawEllipse(pen, bounds);
                            }
                        }
                    };
                    continue;
                }
            }
        }

        /// <summary>
        /// Returns null for a missing fill, an unresolved or non-radial reference, or a colour with
        /// zero alpha; each caller checks for or passes on that null.
        /// </summary>
        private BrushEx CreateBrush(IDrawingCanvas canvas, string fillInfo, RectangleF bounds, IDictionary<string, XElement> resources) {
            if (fillInfo == null) {
                return null;
            }
            if (fillInfo.StartsWith("url(#")) { // resource reference
                // Strips the leading "url(#" and the trailing ")", so "url(#g1)" yields "g1".
                string resName = fillInfo.Substring(5).TrimEnd(')');
                if (resources.TryGetValue(resName, out XElement resource) && resource.Name == "radialGradient") {
                    // By default gradient coordinates are offsets from the shape's top-left; with
                    // userSpaceOnUse they are absolute.
                    // The bounds arrive already scaled; they are brought back to unscaled
                    // coordinates so that the single scaling below applies to all values alike.
                    if (scale != 1f) {
                        // With scale 2, bounds (20, 20, 20, 20) become (10, 10, 10, 10).
                        bounds = new RectangleF(bounds.X / scale, bounds.Y / scale, bounds.Width / scale, bounds.Height / scale);
                    }
                    PointF origin = bounds.Location;
                    if (resource.Attribute("gradientUnits")?.Value == "userSpaceOnUse") {
                        origin = PointF.Empty;
                    }
                    // Without attributes the gradient's ellipse fills the shape: bounds (10, 10,
                    // 10, 10) give centre (15, 15) and radii 5 and 5.
                    float cx = bounds.X + bounds.Width / 2;
                    float cy = bounds.Y + bounds.Height / 2;
                    float rx = bounds.Width / 2;
                    float ry = bounds.Height / 2;
                    if (resource.Attribute("cx") != null) {
                        // cx is an offset from origin, so the same value moves with the shape
                        // unless userSpaceOnUse zeroed the origin.
                        cx = origin.X + float.Parse(resource.Attribute("cx").Value, CultureInfo.InvariantCulture);
                    }
                    if (resource.Attribute("cy") != null) {
                        cy = origin.Y + float.Parse(resource.Attribute("cy").Value, CultureInfo.InvariantCulture);
                    }
                    if (resource.Attribute("r") != null) {
                        // A single r makes the gradient circular even when the shape's bounds are
                        // not square.
                        rx = ry = float.Parse(resource.Attribute("r").Value, CultureInfo.InvariantCulture);
                    }
                    // Only the first and last stops are kept; middle stops and all offsets are
                    // ignored, and with no stops both colours stay Empty.
                    Color inner = Color.Empty;
                    Color outer = Color.Empty;
                    foreach (var stop in resource.Elements()) {
                        if (stop.Name != "stop") continue;
                        // Every stop must carry stop-color.
                        Color stopColor = stop.Attribute("stop-color").Value.ToColor();
                        if (inner.IsEmpty) {
                            inner = stopColor;
                        }
                        outer = stopColor;
                    }
                    // The bounds were unscaled above and the gradient attributes were read
                    // unscaled, so everything is scaled once here.
                    if (scale != 1f) {
                        cx *= scale;
                        cy *= scale;
                        rx *= scale;
                        ry *= scale;
                    }
                    return canvas.CreateRadialGradientBrush(new(cx, cy), rx, ry, inner, outer);
                }
                // resources for other brushes are not supported
                return null;
            }
            var color = fillInfo.ToColor();
            // A fully transparent fill gives no brush, so nothing is filled.
            return color.A == 0 ? null : canvas.CreateSolidBrush(color);
        }
    }
}
