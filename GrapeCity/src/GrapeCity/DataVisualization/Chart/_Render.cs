/*
 * Wraps a possibly null render engine so that chart code can draw shapes and text and set styles
 * without checking for the engine first; most calls do nothing or return an empty or default value
 * when there is no engine. The constructor picks six text and shape render APIs once, asking the
 * built-in builder collection for a plugin implementation by name and falling back to a built-in
 * one. Style properties read and write straight through to the engine. beginTransform pushes a
 * snapshot of those properties onto a stack and restoreTransform pops it and writes it back, so
 * the two calls (and beginRender/endRender, which use them) must be balanced. Text measuring and
 * text, donut and multi-line drawing go through the chosen APIs, each call receiving the engine as
 * its first argument.
 */
using GrapeCity.DataVisualization.Options;
using System;
using System.Collections.Generic;
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;

namespace GrapeCity.DataVisualization.Chart {

    /// <summary>
    /// Serves as the drawing facade, the style holder cloned by the style stack, and the source of
    /// the wrap policy; queryInterface exposes only two of these roles by name.
    /// </summary>
    public class _Render : IRender, IQueryInterface, IStyle, IRenderPolicies {

        /// <summary>
        /// Chosen in the constructor, either a plugin object of the right interface or the shared
        /// built-in instance, and not reassigned afterwards.
        /// </summary>
        private readonly IMeasureSingleLineStringRenderApi measureSingleLineStringApi;

        /// <summary>
        /// Besides measuring, this object supplies the wordWrapPolicy property, so drawing and
        /// measuring share whichever policy it holds.
        /// </summary>
        private readonly IMeasureMultiLineStringRenderApi measureMultiLineStringApi;

        private readonly IDrawSingleLineStringRenderApi drawSingleLineStringApi;

        private readonly IDrawMultiLineStringRenderApi drawMultiLineStringApi;

        /// <summary>
        /// Draws lines that have already been measured and split, as opposed to
        /// drawMultiLineStringApi which is handed the raw string.
        /// </summary>
        private readonly IDrawMultiLinesRenderApi drawMultiLinesApi;

        private readonly IDrawDonutRenderApi drawDonutApi;

        /// <summary>
        /// The setter is private and only the constructor assigns it; a null engine is allowed, and
        /// it turns drawing calls into no-ops and style reads into defaults.
        /// </summary>
        public IRenderEngine renderEngine {
            get {
                return this._renderEngine;
            }
            private set {
                this._renderEngine = value;
            }
        }

        private IRenderEngine _renderEngine;

        /// <summary>
        /// Holds style snapshots in last-in, first-out order; each beginTransform adds one and each
        /// restoreTransform removes the newest.
        /// </summary>
        private readonly List<IStyle> styleStack = new List<IStyle>();


        /// <summary>
        /// All optional arguments may be null; pluginOptions and pluginCollection are only
        /// forwarded to the builders that choose the wrap policy and the render APIs.
        /// </summary>
        public _Render(IRenderEngine renderEngine, IStringWrapPolicy wordWrapPolicy = null, List<IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null) {
            this.renderEngine = renderEngine;

            // The resolved policy reaches only the built-in multi-line measurer; when a plugin
            // supplies measureMultiLineString, this policy is not passed to it.
            if (wordWrapPolicy == null) wordWrapPolicy = _BuildInStringWrapPolicyBuilderCollection._buildInStringWrapPolicyBuilders()._stringWrapPolicy(pluginOptions, pluginCollection);
            // Each API is looked up by its name string; a null result, or an object that does not
            // implement the expected interface, falls back to the built-in. For example, a plugin
            // registered as "drawDonut" that is not an IDrawDonutRenderApi leaves the built-in
            // donut drawer in use.
            IRenderApi msls = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("measureSingleLineString", pluginOptions, pluginCollection);
            if (msls != null && msls is IMeasureSingleLineStringRenderApi) this.measureSingleLineStringApi = (IMeasureSingleLineStringRenderApi)msls;
            else this.measureSingleLineStringApi = _MeasureSingleLineStringRenderApi._measureSingleLineStringRenderApi;
            // The built-in fallback here is created per renderer with the wrap policy chosen
            // above, unlike the single-line measurer, which reuses one shared instance.
            IRenderApi mmls = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("measureMultiLineString", pluginOptions, pluginCollection);
            if (mmls != null && mmls is IMeasureMultiLineStringRenderApi) this.measureMultiLineStringApi = (IMeasureMultiLineStringRenderApi)mmls;
            else this.measureMultiLineStringApi = new _MeasureMultiLineStringRenderApi(wordWrapPolicy);
            IRenderApi dsls = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("drawSingleLineString", pluginOptions, pluginCollection);
            if (dsls != null && dsls is IDrawSingleLineStringRenderApi) this.drawSingleLineStringApi = (IDrawSingleLineStringRenderApi)dsls;
            else this.drawSingleLineStringApi = _DrawSingleLineStringRenderApi._drawSingleLineStringRenderApi;
            // The built-in fallback for multi-line drawing is created per renderer and given the
            // plugin collection rather than the wrap policy; the policy is supplied on each draw
            // call instead.
            IRenderApi dmls = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("drawMultiLineString", pluginOptions, pluginCollection);
            if (dmls != null && dmls is IDrawMultiLineStringRenderApi) this.drawMultiLineStringApi = (IDrawMultiLineStringRenderApi)dmls;
            else this.drawMultiLineStringApi = new _DrawMultiLineStringRenderApi(pluginCollection);
            IRenderApi dmlis = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("drawMultiLines", pluginOptions, pluginCollection);
            if (dmlis != null && dmlis is IDrawMultiLinesRenderApi) this.drawMultiLinesApi = (IDrawMultiLinesRenderApi)dmlis;
            else this.drawMultiLinesApi = _DrawMultiLinesRenderApi._drawMultiLinesRenderApi;
            IRenderApi dd = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("drawDonut", pluginOptions, pluginCollection);
            if (dd != null && dd is IDrawDonutRenderApi) this.drawDonutApi = (IDrawDonutRenderApi)dd;
            else this.drawDonutApi = _DrawDonutRenderApi._drawDonutRenderApi;
        }

        /// <summary>
        /// The style snapshot is taken before the engine begins, and endRender restores it after
        /// the engine ends, so any style changes made during the render are undone at the end.
        /// </summary>
        public void beginRender() {
            this.beginTransform();
            if (this.renderEngine != null) {
                this.renderEngine.beginRender();
            }
        }

        /// <summary>
        /// Calling this without a matching beginRender or beginTransform makes restoreTransform
        /// throw on the empty stack.
        /// </summary>
        public void endRender() {
            if (this.renderEngine != null) {
                this.renderEngine.endRender();
            }
            this.restoreTransform();
        }

        /// <summary>
        /// Does nothing when there is no engine; the size is passed on unchecked.
        /// </summary>
        public void setViewportSize(double width, double height) {
            if (this.renderEngine != null) {
                this.renderEngine.setViewportSize(width, height);
            }
        }

        /// <summary>
        /// The clone reads every style property through this object's getters, that is, from the
        /// engine; with no engine it captures the defaults those getters return.
        /// </summary>
        public void beginTransform() {
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(this.styleStack, _StyleCloneMaker._styleCloneMaker._cloneOf(this));
        }

        /// <summary>
        /// An empty stack means more restores than begins, which is reported as an AssertError
        /// carrying the stack.
        /// </summary>
        public void restoreTransform() {
            if (this.styleStack.Count <= 0) {
                throw new AssertError(ErrorCode.UnexpectedEmptyArray, this.styleStack);
            }

            var style = GrapeCity.DataVisualization.TypeScript.ArrayExtension.pop(this.styleStack);
            // Copying onto this goes through the property setters, so the restored values are
            // written back into the engine.
            _StyleUtility._copyAllStyle(this, style);
        }

        /// <summary>
        /// Without an engine every string measures as 0 by 0, so layout code still gets a usable
        /// size.
        /// </summary>
        public ISize measureSingleLineString(string s) {
            if (this.renderEngine == null) {
                return new Size(0, 0);
            }
            return this.measureSingleLineStringApi.measureSingleLineString(this.renderEngine, s);
        }

        /// <summary>
        /// Without an engine the result has no lines and a zero size; limit, overflow and
        /// separators go to the chosen measurer unchanged.
        /// </summary>
        public IMultiLineStringMetricsResult measureMultiLineString(string s, double limit, TextOverflow overflow, List<string> separators = null) {
            if (this.renderEngine == null) {
                return new _MultiLineStringMetricsResult(new List<ILineStringMetricsResult>(), new Size(0, 0));
            }
            return this.measureMultiLineStringApi.measureMultiLineString(this.renderEngine, s, limit, overflow, separators);
        }

        /// <summary>
        /// Works only when the engine also implements IPrimitivesRenderEngine; otherwise it returns
        /// null and draws nothing. On success it sets the offsets, lets the callback draw into the
        /// new group while it is open, and then closes it with endGroup. If the engine returns no
        /// group, the callback is not run and endGroup is not called.
        /// </summary>
        public IReferenceGroupRenderEngineElement createGroup(string className, IRegion clipping, IMatrix transform, IRectangle viewport, double width, double height, double offsetX, double offsetY, CallbackGroupContentDraw callbackDrawContent = null) {
            if (this.renderEngine == null || !(this.renderEngine is IPrimitivesRenderEngine)) {
                return null;
            }
            IReferenceGroupRenderEngineElement referenceGroupElement = ((IPrimitivesRenderEngine)this.renderEngine).createGroup(
                className, clipping, transform, viewport, width, height);
            if (referenceGroupElement != null) {
                referenceGroupElement.offsetX = offsetX;
                referenceGroupElement.offsetY = offsetY;
                if (callbackDrawContent != null) {
                    callbackDrawContent(this);
                }
                this.renderEngine.endGroup();
            }
            return referenceGroupElement;
        }

        /// <summary>
        /// A group is opened only when there is a class name, a clipping region or a transform;
        /// otherwise the callback draws straight into the current context. For example,
        /// drawGroup(null, null, null, cb) just runs cb, while drawGroup("axis") wraps cb's output
        /// in startGroup/endGroup.
        /// </summary>
        public void drawGroup(string className = null, IRegion clipping = null, IMatrix transform = null, CallbackGroupContentDraw callbackDrawContent = null) {
            if (this.renderEngine == null) {
                return;
            }
            if (!_NativeExtension._isNullOrEmptyString(className) || clipping != null || transform != null) {
                this.renderEngine.startGroup(className, clipping, transform);
                callbackDrawContent(this);
                this.renderEngine.endGroup();
            }
            else {
                callbackDrawContent(this);
            }
        }

        public void drawPath(IPath path, PathFillType fillType, LineCap lineCap, LineJoin lineJoin, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            this.renderEngine.drawPath(path, fillType, lineCap, lineJoin, clipping, transform);
        }

        /// <summary>
        /// Rectangles with zero or negative width or height are skipped; for example, w = 0 and h =
        /// 5 draws nothing.
        /// </summary>
        public void drawRect(double x, double y, double w, double h, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            if ((w > 0) && (h > 0)) {
                this.renderEngine.drawRect(x, y, w, h, clipping, transform);
            }
        }

        /// <summary>
        /// A line whose two end points are identical has no length and is not sent to the engine;
        /// any other pair is drawn.
        /// </summary>
        public void drawLine(double x1, double y1, double x2, double y2, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            if ((x1 != x2) || (y1 != y2)) {
                this.renderEngine.drawLine(x1, y1, x2, y2, clipping, transform);
            }
        }

        /// <summary>
        /// Unlike drawRect and drawLine, the point lists are forwarded without checking their
        /// lengths or contents.
        /// </summary>
        public void drawLines(List<double> xs, List<double> ys, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            this.renderEngine.drawLines(xs, ys, clipping, transform);
        }

        public void drawPolygon(List<double> xs, List<double> ys, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            this.renderEngine.drawPolygon(xs, ys, clipping, transform);
        }

        public void drawEllipse(double cx, double cy, double rx, double ry, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            this.renderEngine.drawEllipse(cx, cy, rx, ry, clipping, transform);
        }

        public void drawImage(IImageInfo image, double x, double y, double w, double h, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            this.renderEngine.drawImage(image, x, y, w, h, clipping, transform);
        }

        /// <summary>
        /// Positioning of the text at x and y is left to the chosen single-line API.
        /// </summary>
        public void drawSingleLineString(string s, double x, double y, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }

            this.drawSingleLineStringApi.drawSingleLineString(this.renderEngine, s, x, y, clipping, transform);
        }

        /// <summary>
        /// The wrap policy is taken from the measuring API, so a string is wrapped for drawing
        /// under the same policy that measureMultiLineString uses.
        /// </summary>
        public void drawMultiLineString(string s, IRectangle rectangle, TextOverflow overflow, HAlign alignment, IRegion clipping = null, IMatrix transform = null, List<string> separators = null) {
            if (this.renderEngine == null) {
                return;
            }
            this.drawMultiLineStringApi.drawMultiLineString(this.renderEngine,
                this.wordWrapPolicy, s, rectangle, overflow, alignment, clipping, transform, separators);
        }

        /// <summary>
        /// Takes lines already produced by a measurer, for example the line list in a
        /// measureMultiLineString result, and lays them out within the rectangle.
        /// </summary>
        public void drawMultiLines(List<ILineStringMetricsResult> lines, IRectangle rectangle, HAlign alignment, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            this.drawMultiLinesApi.drawMultiLines(this.renderEngine, lines, rectangle, alignment, clipping, transform);
        }

        /// <summary>
        /// The radii and angles go to the chosen donut API unchanged.
        /// </summary>
        public void drawDonut(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, IRegion clipping = null, IMatrix transform = null) {
            if (this.renderEngine == null) {
                return;
            }
            this.drawDonutApi.drawDonut(this.renderEngine, cx, cy, radius, innerRadius, startAngle, sweepAngle, clipping, transform);
        }

        /// <summary>
        /// The type test is false for a null engine as well as for one without primitives support,
        /// so in both cases this does nothing; it pairs with endReferenceGroup.
        /// </summary>
        public void startReferenceGroup(IReferenceGroupRenderEngineElement referenceGroupElement) {
            if (this.renderEngine is IPrimitivesRenderEngine) {
                ((IPrimitivesRenderEngine)this.renderEngine).startReferenceGroup(referenceGroupElement);
            }
        }

        public void endReferenceGroup() {
            if (this.renderEngine is IPrimitivesRenderEngine) {
                ((IPrimitivesRenderEngine)this.renderEngine).endReferenceGroup();
            }
        }

        /// <summary>
        /// Every style property below follows this pattern: with no engine the getter returns null
        /// (or a default) and the setter drops the value. These are the values that beginTransform
        /// clones and restoreTransform writes back.
        /// </summary>
        public double? fillOpacity {
            get {
                return (this.renderEngine == null) ? default(double?) : this.renderEngine.fillOpacity;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.fillOpacity = value;
                }
            }
        }

        public IColor fill {
            get {
                return (this.renderEngine == null) ? null : this.renderEngine.fill;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.fill = value;
                }
            }
        }

        public double? strokeOpacity {
            get {
                return (this.renderEngine == null) ? default(double?) : this.renderEngine.strokeOpacity;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.strokeOpacity = value;
                }
            }
        }

        public IColor stroke {
            get {
                return (this.renderEngine == null) ? null : this.renderEngine.stroke;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.stroke = value;
                }
            }
        }

        public double? strokeWidth {
            get {
                return (this.renderEngine == null) ? default(double?) : this.renderEngine.strokeWidth;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.strokeWidth = value;
                }
            }
        }

        public string strokeDasharray {
            get {
                return (this.renderEngine == null) ? null : this.renderEngine.strokeDasharray;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.strokeDasharray = value;
                }
            }
        }

        public bool? scalingStroke {
            get {
                return this.renderEngine == null ? default(bool?) : this.renderEngine.scalingStroke;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.scalingStroke = value;
                }
            }
        }

        public string fontFamily {
            get {
                return this.renderEngine == null ? null : this.renderEngine.fontFamily;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.fontFamily = value;
                }
            }
        }

        public string fontSize {
            get {
                return this.renderEngine == null ? null : this.renderEngine.fontSize;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.fontSize = value;
                }
            }
        }

        /// <summary>
        /// Unlike the other style getters, this one returns FontStyle.Normal instead of null when
        /// there is no engine.
        /// </summary>
        public FontStyle? fontStyle {
            get {
                return this.renderEngine == null ? FontStyle.Normal : this.renderEngine.fontStyle;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.fontStyle = value;
                }
            }
        }

        public string fontWeight {
            get {
                return this.renderEngine == null ? null : this.renderEngine.fontWeight;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.fontWeight = value;
                }
            }
        }

        public double? textOpacity {
            get {
                return this.renderEngine == null ? default(double?) : this.renderEngine.textOpacity;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.textOpacity = value;
                }
            }
        }

        public string textFill {
            get {
                return this.renderEngine == null ? null : this.renderEngine.textFill;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.textFill = value;
                }
            }
        }

        public bool? textOverline {
            get {
                return this.renderEngine == null ? default(bool?) : this.renderEngine.textOverline;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.textOverline = value;
                }
            }
        }

        public bool? textLineThrough {
            get {
                return this.renderEngine == null ? default(bool?) : this.renderEngine.textLineThrough;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.textLineThrough = value;
                }
            }
        }

        public bool? textUnderline {
            get {
                return this.renderEngine == null ? default(bool?) : this.renderEngine.textUnderline;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.textUnderline = value;
                }
            }
        }

        public TextWritingMode? textWritingMode {
            get {
                return this.renderEngine == null ? default(TextWritingMode?) : this.renderEngine.textWritingMode;
            }
            set {
                if (this.renderEngine != null) {
                    this.renderEngine.textWritingMode = value;
                }
            }
        }

        /// <summary>
        /// Read-only and not guarded by an engine check; it returns whatever policy the chosen
        /// multi-line measuring API holds, whether built-in or from a plugin.
        /// </summary>
        public IStringWrapPolicy wordWrapPolicy {
            get {
                return this.measureMultiLineStringApi.wordWrapPolicy;
            }
        }

        /// <summary>
        /// Matches only the exact strings "IRender" and "IRenderPolicies"; any other name,
        /// including "IStyle", gets null even though the class implements it.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if (name == "IRender" || name == "IRenderPolicies") {
                return this;
            }
            return null;
        }
    }
}
