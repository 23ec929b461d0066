/*
 * Wraps an optional render engine behind one drawing and style interface, so chart code can draw,
 * measure text and set styles without checking whether an engine exists. Every drawing and
 * measuring call first checks for a null engine and then does nothing or returns an empty result.
 * Text measuring, text drawing, multi-line drawing and donut drawing go through render APIs picked
 * once in the constructor: a plugin-supplied API when one matches, otherwise a built-in one. Style
 * properties are read and written straight on the engine. A stack of style snapshots lets callers
 * save and restore the style state, and beginRender and endRender must be called as a pair.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    /// <summary>
    /// Implements drawing, style access and interface lookup over one engine. The engine and the
    /// six render APIs are set in the constructor. The style stack is the only state that changes
    /// while rendering.
    /// </summary>
    public class _Render : IRender, IQueryInterface, IStyle, IRenderPolicies {

        /// <summary>
        /// Backing field for renderEngine. It may be null, and each member below checks for that
        /// case.
        /// </summary>
        private IRenderEngine engine;

        /// <summary>
        /// The engine that all drawing is sent to. It can only be set inside this class, so it
        /// stays fixed after construction.
        /// </summary>
        public IRenderEngine renderEngine {
            get {
                return this.engine;
            }
            private set {
                this.engine = value;
            }
        }

        /// <summary>
        /// This field and the five after it hold the render APIs picked in the constructor. Each
        /// one is either an API returned by the builder collection or a built-in fallback, so none
        /// of them is left null.
        /// </summary>
        private readonly IMeasureSingleLineStringRenderApi measureSingleLineStringApi;

        private readonly IMeasureMultiLineStringRenderApi measureMultiLineStringApi;

        private readonly IDrawSingleLineStringRenderApi drawSingleLineStringApi;

        private readonly IDrawMultiLineStringRenderApi drawMultiLineStringApi;

        private readonly IDrawMultiLinesRenderApi drawMultiLinesApi;

        private readonly IDrawDonutRenderApi drawDonutApi;

        /// <summary>
        /// Saved style snapshots. beginTransform pushes one and restoreTransform pops one, so the
        /// two calls must be paired.
        /// </summary>
        private readonly List<IStyle> styleStack = new List<IStyle>();

        /// <summary>
        /// For each API, the builder collection is asked by a fixed name. The returned object is
        /// used only if it implements the expected interface. A null result or an object of another
        /// type falls back to the built-in API.
        /// </summary>
        public _Render(IRenderEngine renderEngine, IStringWrapPolicy wordWrapPolicy = null, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null) : base() {
            this.renderEngine = renderEngine;

            // A wrap policy is resolved from the plugins only when the caller gives none. It
            // reaches only the built-in multi-line measuring API below, so it has no effect when a
            // plugin supplies that API.
            if(wordWrapPolicy == null) {
                wordWrapPolicy = _BuildInStringWrapPolicyBuilderCollection._buildInStringWrapPolicyBuilders()._stringWrapPolicy(pluginOptions, pluginCollection);
            }

            var measureSingleLine = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("measureSingleLineString", pluginOptions, pluginCollection);
            if(measureSingleLine is IMeasureSingleLineStringRenderApi) {
                this.measureSingleLineStringApi = measureSingleLine as IMeasureSingleLineStringRenderApi;
            }
            else {
                this.measureSingleLineStringApi = _MeasureSingleLineStringRenderApi._measureSingleLineStringRenderApi;
            }

            var measureMultiLine = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("measureMultiLineString", pluginOptions, pluginCollection);
            if(measureMultiLine is IMeasureMultiLineStringRenderApi) {
                this.measureMultiLineStringApi = measureMultiLine as IMeasureMultiLineStringRenderApi;
            }
            else {
                // The multi-line measure fallback is built with the wrap policy. The
                // wordWrapPolicy property reads the policy back from this API, so measuring and
                // drawing use the same policy.
                this.measureMultiLineStringApi = new _MeasureMultiLineStringRenderApi(wordWrapPolicy);
            }

            var drawSingleLineString = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("drawSingleLineString", pluginOptions, pluginCollection);
            if(drawSingleLineString is IDrawSingleLineStringRenderApi) {
                this.drawSingleLineStringApi = drawSingleLineString as IDrawSingleLineStringRenderApi;
            }
            else {
                this.drawSingleLineStringApi = _DrawSingleLineStringRenderApi._drawSingleLineStringRenderApi;
            }

            var drawMultiLinesString = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("drawMultiLineString", pluginOptions, pluginCollection);
            if(drawMultiLinesString is IDrawMultiLineStringRenderApi) {
                this.drawMultiLineStringApi = drawMultiLinesString as IDrawMultiLineStringRenderApi;
            }
            else {
                // The multi-line drawing fallback gets the plugin collection rather than a wrap
                // policy. drawMultiLineString passes the wrap policy to it on each call.
                this.drawMultiLineStringApi = new _DrawMultiLineStringRenderApi(pluginCollection);
            }

            var drawMultiLines = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("drawMultiLines", pluginOptions, pluginCollection);
            if(drawMultiLines is IDrawMultiLinesRenderApi) {
                this.drawMultiLinesApi = drawMultiLines as IDrawMultiLinesRenderApi;
            }
            else {
                this.drawMultiLinesApi = _DrawMultiLinesRenderApi._drawMultiLinesRenderApi;
            }

            var drawDonut = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("drawDonut", pluginOptions, pluginCollection);
            if(drawDonut is IDrawDonutRenderApi) {
                this.drawDonutApi = drawDonut as IDrawDonutRenderApi;
            }
            else {
                this.drawDonutApi = _DrawDonutRenderApi._drawDonutRenderApi;
            }
        }

        /// <summary>
        /// The snapshot is pushed before the engine starts, and endRender restores it after the
        /// engine ends. Styles changed during a render pass are therefore undone when the pass
        /// finishes.
        /// </summary>
        public void beginRender() {
            this.beginTransform();

            if(this.renderEngine != null) {
                this.renderEngine.beginRender();
            }
        }

        /// <summary>
        /// Runs in the reverse order of beginRender. It throws AssertError if the stack is empty,
        /// for example when endRender is called without a matching beginRender.
        /// </summary>
        public void endRender() {
            if(this.renderEngine != null) {
                this.renderEngine.endRender();
            }

            this.restoreTransform();
        }

        public void setViewportSize(double width, double height) {
            if(this.renderEngine != null) {
                this.renderEngine.setViewportSize(width, height);
            }
        }

        /// <summary>
        /// Pushes a clone of this object's current style. The clone's values come from the engine
        /// through the style properties below.
        /// </summary>
        public void beginTransform() {
            ArrayExtension.push(this.styleStack, _StyleCloneMaker._styleCloneMaker._cloneOf(this));
        }

        /// <summary>
        /// An empty stack means more restores than saves, which is reported as an assertion error
        /// instead of being ignored.
        /// </summary>
        public void restoreTransform() {
            if(this.styleStack.Count <= 0) {
                throw new AssertError(ErrorCode.UnexpectedEmptyArray, this.styleStack);
            }

            var lastStyle = ArrayExtension.pop(this.styleStack);
            // Writes every saved style value back through this object's setters, which forward
            // each value to the engine.
            _StyleUtility._copyAllStyle(this, lastStyle);
        }

        /// <summary>
        /// With no engine the size is 0 by 0, so layout code still gets a usable size.
        /// </summary>
        public ISize measureSingleLineString(string s) {
            if(this.renderEngine == null) {
                return new Size(0.0, 0.0);
            }

            return this.measureSingleLineStringApi.measureSingleLineString(this.renderEngine, s);
        }

        /// <summary>
        /// With no engine the result has no lines and a zero size. Otherwise the resolved API wraps
        /// the text to the given width limit, applies the overflow mode and uses any separators
        /// given.
        /// </summary>
        public IMultiLineStringMetricsResult measureMultiLineString(string s, double limit, TextOverflow overflow, List<string> separators = default(List<string>)) {
            if(this.renderEngine == null) {
                return new _MultiLineStringMetricsResult(new List<ILineStringMetricsResult>(), new Size(0.0, 0.0));
            }

            return this.measureMultiLineStringApi.measureMultiLineString(this.renderEngine, s, limit, overflow, separators);
        }

        /// <summary>
        /// Creates a group, sets its offsets, lets the callback draw its content and closes the
        /// group with endGroup. It returns null when there is no engine, when the engine does not
        /// support primitives, or when the engine creates no group. In the last case endGroup is
        /// not called, because no group was opened.
        /// </summary>
        public IReferenceGroupRenderEngineElement createGroup(string className, IRegion clipping, IMatrix transform, IRectangle viewport, double width, double height, double offsetX, double offsetY, CallbackGroupContentDraw callbackDrawContent = default(CallbackGroupContentDraw)) {
            IReferenceGroupRenderEngineElement referenceGroupElement = default(IReferenceGroupRenderEngineElement);

            if(this.renderEngine == null) {
                return null;
            }

            if(!(this.renderEngine is IPrimitivesRenderEngine)) {
                return null;
            }

            referenceGroupElement = (this.renderEngine as IPrimitivesRenderEngine).createGroup(className, clipping, transform, viewport, width, height);
            if(referenceGroupElement == null) {
                return referenceGroupElement;
            }

            // Offsets are set on the element before any content is drawn into it.
            referenceGroupElement.offsetX = offsetX;
            referenceGroupElement.offsetY = offsetY;

            // The callback gets this object, not the engine, so its drawing goes through the same
            // null checks and APIs.
            if(callbackDrawContent != null) {
                callbackDrawContent(this);
            }

            this.renderEngine.endGroup();
            return referenceGroupElement;
        }

        /// <summary>
        /// A group is opened only if there is something to apply: a non-empty class name, a
        /// clipping region or a transform. Otherwise the content is drawn straight into the current
        /// context. For example, a call with only a callback creates no group element.
        /// </summary>
        public void drawGroup(string className = default(string), IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix), CallbackGroupContentDraw callbackDrawContent = default(CallbackGroupContentDraw)) {
            if(this.renderEngine == null) {
                return;
            }

            if(!_NativeExtension._isNullOrEmptyString(className) || clipping != null || transform != null) {
                this.renderEngine.startGroup(className, clipping, transform);
                callbackDrawContent(this);
                this.renderEngine.endGroup();
                return;
            }

            // No grouping was needed, so the callback draws at the current level.
            callbackDrawContent(this);
        }

        /// <summary>
        /// Passes the path and its fill, cap and join settings straight to the engine.
        /// </summary>
        public void drawPath(IPath path, PathFillType fillType, LineCap lineCap, LineJoin lineJoin, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            if(this.renderEngine == null) {
                return;
            }

            this.renderEngine.drawPath(path, fillType, lineCap, lineJoin, clipping, transform);
        }

        public void drawRect(double x, double y, double w, double h, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            // Written as !(w > 0.0) so that zero, negative and NaN sizes are all skipped. For
            // example, w = 0 or h = -5 draws nothing, and since any comparison with NaN is false,
            // a NaN size is skipped too.
            if(!(w > 0.0) || !(h > 0.0)) {
                return;
            }

            if(this.renderEngine != null) {
                this.renderEngine.drawRect(x, y, w, h, clipping, transform);
                return;
            }
            else {
                return;
            }
        }

        /// <summary>
        /// Skips lines of zero length. For example, (3, 4) to (3, 4) draws nothing, while (3, 4) to
        /// (3, 5) is drawn.
        /// </summary>
        public void drawLine(double x1, double y1, double x2, double y2, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            if(x1 == x2 && y1 == y2) {
                return;
            }

            if(this.renderEngine != null) {
                this.renderEngine.drawLine(x1, y1, x2, y2, clipping, transform);
                return;
            }
            else {
                return;
            }
        }

        /// <summary>
        /// Passes the x and y lists as given, so any matching of their lengths is left to the
        /// engine.
        /// </summary>
        public void drawLines(List<double> xs, List<double> ys, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            if(this.renderEngine == null) {
                return;
            }

            this.renderEngine.drawLines(xs, ys, clipping, transform);
        }

        /// <summary>
        /// Sends the polygon points to the engine unchanged.
        /// </summary>
        public void drawPolygon(List<double> xs, List<double> ys, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            if(this.renderEngine == null) {
                return;
            }

            this.renderEngine.drawPolygon(xs, ys, clipping, transform);
        }

        /// <summary>
        /// Sends the centre and the two radii to the engine unchanged.
        /// </summary>
        public void drawEllipse(double cx, double cy, double rx, double ry, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            if(this.renderEngine == null) {
                return;
            }

            this.renderEngine.drawEllipse(cx, cy, rx, ry, clipping, transform);
        }

        /// <summary>
        /// Sends the image to the engine at the given size.
        /// </summary>
        public void drawImage(IImageInfo image, double x, double y, double w, double h, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            if(this.renderEngine == null) {
                return;
            }

            this.renderEngine.drawImage(image, x, y, w, h, clipping, transform);
        }

        /// <summary>
        /// Drawing goes through the resolved API, which gets the engine to work with.
        /// </summary>
        public void drawSingleLineString(string s, double x, double y, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            if(this.renderEngine == null) {
                return;
            }

            this.drawSingleLineStringApi.drawSingleLineString(this.renderEngine, s, x, y, clipping, transform);
        }

        /// <summary>
        /// The wrap policy comes from the measuring API, so text is broken the same way it was
        /// measured.
        /// </summary>
        public void drawMultiLineString(string s, IRectangle rectangle, TextOverflow overflow, HAlign alignment, IRegion clipping = null, IMatrix transform = null, List<string> separators = default(List<string>)) {
            if(this.renderEngine == null) {
                return;
            }

            this.drawMultiLineStringApi.drawMultiLineString(this.renderEngine, this.wordWrapPolicy, s, rectangle, overflow, alignment, clipping, transform, separators);
        }

        /// <summary>
        /// Draws lines that were already measured. They have the same element type as the lines
        /// held in measureMultiLineString's result, so those lines can be drawn without measuring
        /// them again.
        /// </summary>
        public void drawMultiLines(List<ILineStringMetricsResult> lines, IRectangle rectangle, HAlign alignment, IRegion clipping = null, IMatrix transform = null) {
            if(this.renderEngine == null) {
                return;
            }

            this.drawMultiLinesApi.drawMultiLines(this.renderEngine, lines, rectangle, alignment, clipping, transform);
        }

        /// <summary>
        /// The radii and angles reach the donut API unchanged. Any checks on them happen in that
        /// API.
        /// </summary>
        public void drawDonut(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, IRegion clipping = default(IRegion), IMatrix transform = default(IMatrix)) {
            if(this.renderEngine == null) {
                return;
            }

            this.drawDonutApi.drawDonut(this.renderEngine, cx, cy, radius, innerRadius, startAngle, sweepAngle, clipping, transform);
        }

        /// <summary>
        /// Does nothing when the engine does not support primitives. This matches createGroup,
        /// which returns null in that case.
        /// </summary>
        public void startReferenceGroup(IReferenceGroupRenderEngineElement referenceGroupElement) {
            if(this.renderEngine == null) {
                return;
            }

            if(this.renderEngine is IPrimitivesRenderEngine) {
                (this.renderEngine as IPrimitivesRenderEngine).startReferenceGroup(referenceGroupElement);
            }
        }

        /// <summary>
        /// Closes a group opened by startReferenceGroup. It also does nothing when the engine does
        /// not support primitives.
        /// </summary>
        public void endReferenceGroup() {
            if(this.renderEngine == null) {
                return;
            }

            if(this.renderEngine is IPrimitivesRenderEngine) {
                (this.renderEngine as IPrimitivesRenderEngine).endReferenceGroup();
            }
        }

        /// <summary>
        /// Each style property below reads and writes the engine value of the same name. Getters
        /// return null when there is no engine, and setters drop the value.
        /// </summary>
        public double? fillOpacity {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.fillOpacity;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.fillOpacity = value;
                }
            }
        }

        public IColor fill {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.fill;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.fill = value;
                }
            }
        }

        public double? strokeOpacity {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.strokeOpacity;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.strokeOpacity = value;
                }
            }
        }

        public IColor stroke {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.stroke;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.stroke = value;
                }
            }
        }

        public double? strokeWidth {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.strokeWidth;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.strokeWidth = value;
                }
            }
        }

        public string strokeDasharray {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.strokeDasharray;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.strokeDasharray = value;
                }
            }
        }

        public bool? scalingStroke {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.scalingStroke;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.scalingStroke = value;
                }
            }
        }

        public string fontFamily {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.fontFamily;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.fontFamily = value;
                }
            }
        }

        public string fontSize {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.fontSize;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.fontSize = value;
                }
            }
        }

        public string fontWeight {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.fontWeight;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.fontWeight = value;
                }
            }
        }

        /// <summary>
        /// Unlike the other getters, this one returns FontStyle.Normal rather than null when there
        /// is no engine.
        /// </summary>
        public FontStyle? fontStyle {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.fontStyle;
                }
                else {
                    return FontStyle.Normal;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.fontStyle = value;
                }
            }
        }

        public double? textOpacity {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.textOpacity;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.textOpacity = value;
                }
            }
        }

        public string textFill {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.textFill;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.textFill = value;
                }
            }
        }

        public bool? textOverline {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.textOverline;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.textOverline = value;
                }
            }
        }

        public bool? textLineThrough {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.textLineThrough;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.textLineThrough = value;
                }
            }
        }

        public bool? textUnderline {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.textUnderline;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.textUnderline = value;
                }
            }
        }

        public TextWritingMode? textWritingMode {
            get {
                if(this.renderEngine != null) {
                    return this.renderEngine.textWritingMode;
                }
                else {
                    return null;
                }
            }
            set {
                if(this.renderEngine != null) {
                    this.renderEngine.textWritingMode = value;
                }
            }
        }

        /// <summary>
        /// Read from the measuring API rather than stored here. Because it reads a field the
        /// constructor always sets, this works even when the engine is null.
        /// </summary>
        public IStringWrapPolicy wordWrapPolicy {
            get {
                return this.measureMultiLineStringApi.wordWrapPolicy;
            }
        }

        /// <summary>
        /// Matches only the exact, case-sensitive names "IRender" and "IRenderPolicies", returning
        /// this object for both. Any other name returns null, including "IStyle", even though the
        /// class implements that interface.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if(name == "IRender") {
                return this;
            }

            if(name == "IRenderPolicies") {
                return this;
            }

            return null;
        }
    }
}
