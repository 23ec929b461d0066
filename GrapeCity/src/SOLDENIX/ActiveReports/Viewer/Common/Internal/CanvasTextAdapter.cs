/*
 * Wraps the text-bearing canvas items of a section page behind one text-and-link shape, so callers
 * can read text, bounds and hyperlink data without knowing which drawing record produced them.
 * Each concrete adapter is created empty through its parameterless constructor and then bound to
 * one item through Attach. Only the link adapter reports a hyperlink; the others keep the base
 * defaults of false and null.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal abstract class CanvasTextAdapter<T> : ITextLinkItem where T : CanvasItem
    {
        /// <summary>
        /// Null until Attach runs, and every overridden getter reads it, so an adapter must be
        /// attached before any property is used.
        /// </summary>
        protected T _canvasItem;

        public abstract string Text { get; }

        public abstract RectangleF BoundsF { get; }

        public virtual bool IsHyperLink
        {
            get { return false; }
        }

        public virtual string Link
        {
            get { return null; }
        }

        public Rect Bounds
        {
            // Derived from BoundsF, so subclasses only supply the float rectangle and the
            // conversion lives in one place.
            get { return GraphicsConversionExtensions.ToRect(BoundsF); }
        }

        public void Attach(T canvasItem)
        {
            // A null item fails here at attach time rather than later inside a getter.
            if (canvasItem == null)
                throw new ArgumentNullException("canvasItem");
            _canvasItem = canvasItem;
        }

        protected CanvasTextAdapter()
        {
        }
    }

    internal sealed class DrawTextAdapter : CanvasTextAdapter<DrawText>
    {
        public override RectangleF BoundsF
        {
            get { return _canvasItem.Bounds; }
        }

        public override string Text
        {
            get { return _canvasItem.Text; }
        }
    }

    internal sealed class DrawText2Adapter : CanvasTextAdapter<DrawText2>
    {
        public override RectangleF BoundsF
        {
            get { return _canvasItem.Bounds; }
        }

        public override string Text
        {
            get { return _canvasItem.Text; }
        }
    }

    internal sealed class DrawTextLinkAdapter : CanvasTextAdapter<DrawTextLink>
    {
        public override RectangleF BoundsF
        {
            get { return _canvasItem.Bounds; }
        }

        public override string Text
        {
            get { return _canvasItem.Text; }
        }

        public override bool IsHyperLink
        {
            get { return true; }
        }

        public override string Link
        {
            get { return _canvasItem.Link; }
        }
    }

    internal sealed class TextOutAdapter : CanvasTextAdapter<TextOut>
    {
        public override RectangleF BoundsF
        {
            // This item carries only a start point, so width and height are set to NaN to mark
            // them as unknown; the rectangle keeps the location but has no usable size.
            get { return new RectangleF(_canvasItem.Location, new SizeF(float.NaN, float.NaN)); }
        }

        public override string Text
        {
            get { return _canvasItem.Text; }
        }
    }
}
