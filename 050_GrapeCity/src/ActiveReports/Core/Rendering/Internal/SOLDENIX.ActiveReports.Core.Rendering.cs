/*
 * Defers drawing of text whose content is known only later, then fills it in on request, and lets
 * export code ask listeners whether to stop at a page. A caller takes an id from NewId, registers
 * a factory for the final text with AddStringPatch, and records where and how to draw it with
 * KeepInfoForPatch. ApplyPatches later matches each recorded context to its factory by id, builds
 * the patch with a bookmark service, and draws it or hands it to the canvas. LayoutTreeKeeper
 * holds a layout tree and raises PageReady from IsCancelled, reporting whether a handler set
 * Cancel.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Collects placeholders during drawing and resolves them in one pass; the id counter, the
    /// factory map and the context list are shared instance state, so the order is NewId, then
    /// registration, then ApplyPatches.
    /// </summary>
    internal sealed class DelayedContentRenderer : GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IPatchCollector
    {
        /// <summary>
        /// Dictionary.Add throws if the same id is registered twice, so each id may carry only one
        /// factory.
        /// </summary>
        public void AddStringPatch(GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId id, System.Func<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchContext, GrapeCity.ActiveReports.Drawing.Serialization.StringPatch> createPatch)
        {
            this.stringPatches.Add(id, createPatch);
        }
        /// <summary>
        /// Runs once the bookmark service can answer, building each patch's text at that point
        /// rather than when the placeholder was recorded.
        /// </summary>
        public void ApplyPatches(GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC.IBookmarkService bookmarkService)
        {
            foreach (DelayedContentRenderer.DelayedContext context in this.delayedContexts)
            {
                System.Func<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchContext, GrapeCity.ActiveReports.Drawing.Serialization.StringPatch> createPatch;
                // A recorded context with no factory for its id is passed over and is not drawn.
                if (!this.stringPatches.TryGetValue(context.PatchId, out createPatch))
                {
                    continue;
                }
                // The factory is called once per recorded context, so two contexts with the same
                // id each get a freshly built patch.
                GrapeCity.ActiveReports.Drawing.Serialization.StringPatch patch = createPatch(new GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchContext(bookmarkService));
                GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas = context.Canvas;
                // A canvas that can patch by id takes the patch directly; any other canvas gets
                // the text drawn here with the saved state.
                GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IPatchableCanvas patchableCanvas = canvas as GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IPatchableCanvas;
                // Saving state before either branch and restoring it after keeps the transform and
                // clip set below from leaking into later drawing on the shared canvas.
                canvas.PushState();
                if (patchableCanvas != null)
                {
                    patchableCanvas.ApplyPatchToString(context.PatchId, patch);
                }
                else
                {
                    // System.Numerics uses row vectors, so the patch transform is applied first
                    // and the saved canvas transform second, placing the patch inside the
                    // coordinate space that was active when the context was recorded.
                    canvas.Transform = patch.Transform * context.CanvasTransform;
                    System.Drawing.RectangleF clipBounds = context.ClipBounds;
                    // An empty clip rectangle means no clipping; for example a 0 by 0 or 100 by 0
                    // rectangle skips IntersectClip and the text is drawn unclipped.
                    if (clipBounds.Width > 0f && clipBounds.Height > 0f)
                    {
                        canvas.IntersectClip(context.ClipBounds);
                    }
                    canvas.DrawString(patch.Text, context.Font, context.Brush, patch.Bounds, patch.Format);
                }
                canvas.PopState();
                // The brush belongs to the context and is disposed once its text has been drawn or
                // handed to the canvas.
                context.Brush.Dispose();
            }
            // Contexts are dropped after one pass, including any that were skipped, while the
            // factories stay registered for later calls.
            this.delayedContexts.Clear();
        }
        public void KeepInfoForPatch(DelayedContentRenderer.DelayedContext context)
        {
            this.delayedContexts.Add(context);
        }
        /// <summary>
        /// Post-increment hands out ids 0, 1, 2 and so on in call order, so ids are unique per
        /// renderer instance only.
        /// </summary>
        public GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId NewId()
        {
            return new GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId(this.nextId++);
        }
        private int nextId;
        /// <summary>
        /// Kept in the order contexts were recorded, which is the order ApplyPatches draws them in.
        /// </summary>
        private readonly System.Collections.Generic.IList<DelayedContentRenderer.DelayedContext> delayedContexts = new System.Collections.Generic.List<DelayedContentRenderer.DelayedContext>();
        /// <summary>
        /// Maps each placeholder id to the function that builds its final text once a PatchContext
        /// is available.
        /// </summary>
        private System.Collections.Generic.IDictionary<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId, System.Func<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchContext, GrapeCity.ActiveReports.Drawing.Serialization.StringPatch>> stringPatches = new System.Collections.Generic.Dictionary<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId, System.Func<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchContext, GrapeCity.ActiveReports.Drawing.Serialization.StringPatch>>();
        /// <summary>
        /// Immutable snapshot of the canvas state at the placeholder: the canvas, its transform and
        /// clip, the id, and the font and brush needed to draw the text later.
        /// </summary>
        public readonly struct DelayedContext : System.IEquatable<DelayedContentRenderer.DelayedContext>
        {
            public DelayedContext(GrapeCity.ActiveReports.Drawing.IDrawingCanvas Canvas, System.Numerics.Matrix3x2 CanvasTransform, System.Drawing.RectangleF ClipBounds, GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId PatchId, GrapeCity.ActiveReports.Drawing.FontInfo Font, GrapeCity.ActiveReports.Drawing.BrushEx Brush)
            {
                this.canvas = Canvas;
                this.canvasTransform = CanvasTransform;
                this.clipBounds = ClipBounds;
                this.patchId = PatchId;
                this.font = Font;
                this.brush = Brush;
            }
            public GrapeCity.ActiveReports.Drawing.IDrawingCanvas Canvas
            {
                get
                {
                    return this.canvas;
                }
                init
                {
                    this.canvas = value;
                }
            }
            public System.Numerics.Matrix3x2 CanvasTransform
            {
                get
                {
                    return this.canvasTransform;
                }
                init
                {
                    this.canvasTransform = value;
                }
            }
            public System.Drawing.RectangleF ClipBounds
            {
                get
                {
                    return this.clipBounds;
                }
                init
                {
                    this.clipBounds = value;
                }
            }
            public GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId PatchId
            {
                get
                {
                    return this.patchId;
                }
                init
                {
                    this.patchId = value;
                }
            }
            public GrapeCity.ActiveReports.Drawing.FontInfo Font
            {
                get
                {
                    return this.font;
                }
                init
                {
                    this.font = value;
                }
            }
            public GrapeCity.ActiveReports.Drawing.BrushEx Brush
            {
                get
                {
                    return this.brush;
                }
                init
                {
                    this.brush = value;
                }
            }
            /// <summary>
            /// Produces text of the form "DelayedContext { Canvas = ..., ..., Brush = ... }", with
            /// PrintMembers writing the field list between the braces.
            /// </summary>
            public override string ToString()
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                stringBuilder.Append("DelayedContext");
                stringBuilder.Append(" { ");
                if (this.PrintMembers(stringBuilder))
                {
                    stringBuilder.Append(' ');
                }
                stringBuilder.Append('}');
                return stringBuilder.ToString();
            }
            /// <summary>
            /// Returning true tells ToString that members were written, so it adds a space before
            /// the closing brace.
            /// </summary>
            private bool PrintMembers(System.Text.StringBuilder builder)
            {
                builder.Append("Canvas = ");
                builder.Append((object)this.Canvas);
                builder.Append(", CanvasTransform = ");
                builder.Append(this.CanvasTransform.ToString());
                builder.Append(", ClipBounds = ");
                builder.Append(this.ClipBounds.ToString());
                builder.Append(", PatchId = ");
                builder.Append(this.PatchId.ToString());
                builder.Append(", Font = ");
                builder.Append((object)this.Font);
                builder.Append(", Brush = ");
                builder.Append((object)this.Brush);
                return true;
            }
            public static bool operator !=(DelayedContentRenderer.DelayedContext left, DelayedContentRenderer.DelayedContext right)
            {
                return !(left == right);
            }
            /// <summary>
            /// Value equality over all six fields via Equals, so two contexts are equal only when
            /// every field matches under its default comparer.
            /// </summary>
            public static bool operator ==(DelayedContentRenderer.DelayedContext left, DelayedContentRenderer.DelayedContext right)
            {
                return left.Equals(right);
            }
            /// <summary>
            /// Each field's hash is multiplied by a fixed constant and the next field's hash is
            /// added, so fields equal in value but differently placed give different results.
            /// </summary>
            public override int GetHashCode()
            {
                return ((((System.Collections.Generic.EqualityComparer<GrapeCity.ActiveReports.Drawing.IDrawingCanvas>.Default.GetHashCode(this.canvas) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Numerics.Matrix3x2>.Default.GetHashCode(this.canvasTransform)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Drawing.RectangleF>.Default.GetHashCode(this.clipBounds)) * -1521134295 + System.Collections.Generic.EqualityComparer<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId>.Default.GetHashCode(this.patchId)) * -1521134295 + System.Collections.Generic.EqualityComparer<GrapeCity.ActiveReports.Drawing.FontInfo>.Default.GetHashCode(this.font)) * -1521134295 + System.Collections.Generic.EqualityComparer<GrapeCity.ActiveReports.Drawing.BrushEx>.Default.GetHashCode(this.brush);
            }
            public override bool Equals(object obj)
            {
                return obj is DelayedContentRenderer.DelayedContext && this.Equals((DelayedContentRenderer.DelayedContext)obj);
            }
            /// <summary>
            /// Compares fields in declaration order and stops at the first mismatch; the brush is
            /// checked last and decides the result only when the other five match.
            /// </summary>
            public bool Equals(DelayedContentRenderer.DelayedContext other)
            {
                if (System.Collections.Generic.EqualityComparer<GrapeCity.ActiveReports.Drawing.IDrawingCanvas>.Default.Equals(this.canvas, other.canvas))
                {
                    if (System.Collections.Generic.EqualityComparer<System.Numerics.Matrix3x2>.Default.Equals(this.canvasTransform, other.canvasTransform))
                    {
                        if (System.Collections.Generic.EqualityComparer<System.Drawing.RectangleF>.Default.Equals(this.clipBounds, other.clipBounds))
                        {
                            if (System.Collections.Generic.EqualityComparer<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId>.Default.Equals(this.patchId, other.patchId))
                            {
                                if (System.Collections.Generic.EqualityComparer<GrapeCity.ActiveReports.Drawing.FontInfo>.Default.Equals(this.font, other.font))
                                {
                                    return System.Collections.Generic.EqualityComparer<GrapeCity.ActiveReports.Drawing.BrushEx>.Default.Equals(this.brush, other.brush);
                                }
                            }
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// Lets a context be split into its six parts in declaration order, as in tuple-style
            /// assignment.
            /// </summary>
            public void Deconstruct(out GrapeCity.ActiveReports.Drawing.IDrawingCanvas Canvas, out System.Numerics.Matrix3x2 CanvasTransform, out System.Drawing.RectangleF ClipBounds, out GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId PatchId, out GrapeCity.ActiveReports.Drawing.FontInfo Font, out GrapeCity.ActiveReports.Drawing.BrushEx Brush)
            {
                Canvas = this.Canvas;
                CanvasTransform = this.CanvasTransform;
                ClipBounds = this.ClipBounds;
                PatchId = this.PatchId;
                Font = this.Font;
                Brush = this.Brush;
            }
            private readonly GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas;
            private readonly System.Numerics.Matrix3x2 canvasTransform;
            private readonly System.Drawing.RectangleF clipBounds;
            private readonly GrapeCity.ActiveReports.Rendering.GraphicalRenderers.PatchTargetId patchId;
            private readonly GrapeCity.ActiveReports.Drawing.FontInfo font;
            private readonly GrapeCity.ActiveReports.Drawing.BrushEx brush;
        }
    }
}
namespace GrapeCity.ActiveReports.Rendering.Export
{
    /// <summary>
    /// Carries the layout tree, pagination flag and version string to export code, and lets
    /// listeners cancel rendering page by page through PageReady.
    /// </summary>
    public sealed class LayoutTreeKeeper
    {
        private LayoutTreeKeeper.RenderingPageEventHandler pageReady;
        public event LayoutTreeKeeper.RenderingPageEventHandler PageReady
        {
            // Lock-free subscription: the combined delegate is stored only if the field still
            // holds the value read, otherwise the loop retries with the newer value, so concurrent
            // adds are not lost.
            add
            {
                LayoutTreeKeeper.RenderingPageEventHandler renderingPageEventHandler = this.pageReady;
                LayoutTreeKeeper.RenderingPageEventHandler renderingPageEventHandler2;
                do
                {
                    renderingPageEventHandler2 = renderingPageEventHandler;
                    LayoutTreeKeeper.RenderingPageEventHandler value2 = (LayoutTreeKeeper.RenderingPageEventHandler)System.Delegate.Combine(renderingPageEventHandler2, value);
                    renderingPageEventHandler = System.Threading.Interlocked.CompareExchange<LayoutTreeKeeper.RenderingPageEventHandler>(ref this.pageReady, value2, renderingPageEventHandler2);
                }
                while (renderingPageEventHandler != renderingPageEventHandler2);
            }
            remove
            {
                // Same retry pattern as add, using Delegate.Remove so a concurrent change is not
                // overwritten.
                LayoutTreeKeeper.RenderingPageEventHandler renderingPageEventHandler = this.pageReady;
                LayoutTreeKeeper.RenderingPageEventHandler renderingPageEventHandler2;
                do
                {
                    renderingPageEventHandler2 = renderingPageEventHandler;
                    LayoutTreeKeeper.RenderingPageEventHandler value2 = (LayoutTreeKeeper.RenderingPageEventHandler)System.Delegate.Remove(renderingPageEventHandler2, value);
                    renderingPageEventHandler = System.Threading.Interlocked.CompareExchange<LayoutTreeKeeper.RenderingPageEventHandler>(ref this.pageReady, value2, renderingPageEventHandler2);
                }
                while (renderingPageEventHandler != renderingPageEventHandler2);
            }
        }
        public GrapeCity.ActiveReports.Extensibility.Layout.ILayoutTree LayoutTree
        {
            get;
            set;
        }
        public bool IsPaginated
        {
            get;
            set;
        }
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// Fires PageReady for the given page with the layout tree as sender and returns true only
        /// when a handler asked to cancel; with no subscribers it returns false.
        /// </summary>
        internal bool IsCancelled(int currentPage)
        {
            // Reading the field once into a local keeps a concurrent unsubscribe from nulling it
            // between the null check and the call.
            LayoutTreeKeeper.RenderingPageEventHandler renderingPageEventHandler = this.pageReady;
            if (renderingPageEventHandler != null)
            {
                GrapeCity.ActiveReports.Extensibility.Rendering.RenderingPageEventArgs renderingPageEventArgs = new GrapeCity.ActiveReports.Extensibility.Rendering.RenderingPageEventArgs(currentPage);
                renderingPageEventHandler(this.LayoutTree, renderingPageEventArgs);
                // All subscribed handlers share one args object, so the Cancel value seen here is
                // whatever the last handler to touch it left.
                if (renderingPageEventArgs.Cancel)
                {
                    return true;
                }
            }
            return false;
        }
        public delegate void RenderingPageEventHandler(object sender, GrapeCity.ActiveReports.Extensibility.Rendering.RenderingPageEventArgs e);
    }
}
