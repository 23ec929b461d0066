/*
 * A text range with no text that keeps its owner item and box size, so the item can still take up
 * its area. ToEmpty in TextContentRangeExtensions builds one from an existing range. The range
 * reports a start of 0, an end of -1, a single line and no horizontal scaling.
 */
using I = GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using E = GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    sealed class EmptyTextContentRange : E.ITextContentRange
    {
        private I.IReportItem owner;
        private int width;
        private int height;

        public I.IReportItem Owner { get { return owner; } private set { owner = value; } }
        public int StartPosition => 0;
        public int EndPosition => -1;
        public string Text => string.Empty;
        public int HorizontalOffset => 0;
        public int Width { get { return width; } private set { width = value; } }
        public int Height { get { return height; } private set { height = value; } }
        public bool IsSingleLine => true;
        public float ScaleX => 1;

        public EmptyTextContentRange(I.IReportItem item, int width, int height)
        {
            this.Owner = item;
            this.Width = width;
            this.Height = height;
        }
    }
}
