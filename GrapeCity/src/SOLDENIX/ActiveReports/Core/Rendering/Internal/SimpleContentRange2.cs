/*
 * Describes which part of a report item's content a rendered piece shows. TextContentRange2 holds
 * a start/end character window over a text item's ContentValue, together with size, offset and
 * horizontal scale. SingleLineContentRange always covers the whole text and clamps its scale. Text
 * is resolved through the shared GetText rule, where an end of -1 means "to the end of the text".
 * The extension methods build a new range instead of changing one, because every setter is private
 * and ranges are immutable after construction.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A range that only names its owner item and carries no positions or text.
    /// </summary>
    internal class SimpleContentRange2 : ContentRange
    {
        private readonly IReportItem owner;

        public SimpleContentRange2(IReportItem owner)
        {
            this.owner = owner;
        }

        public override IReportItem Owner
        {
            get => this.owner;
        }

        public override string ToString()
        {
            if (this.owner != null)
                return string.Format("SimpleContentRange({0})", (object)this.owner);
            return "SimpleContentRange(null)";
        }

        /// <summary>
        /// A single shared instance with no owner; its ToString gives "SimpleContentRange(null)".
        /// </summary>
        public static readonly IContentRange Null = new SimpleContentRange2(null);
    }

    internal sealed class TextContentRange2 : ContentRange, ITextContentRange, IContentRange
    {
        private ITextItem item;
        private int startPosition;
        private int endPosition;
        private bool isSingleLine;
        private float scaleX;
        private int horizontalOffset;
        private int width;
        private int height;

        /// <summary>
        /// Values are stored as given. EndPosition defaults to -1, meaning the range runs to the
        /// end of the text, and scaleX is not clamped here.
        /// </summary>
        public TextContentRange2(ITextItem textItem, int width, int height, int horizontalOffset, int startPosition,
            int endPosition = -1, bool isSingleLine = false, float scaleX = 1f)
        {
            if (textItem == null)
                throw new ArgumentNullException(nameof(textItem));
            this.Item = textItem;
            this.Width = width;
            this.Height = height;
            this.HorizontalOffset = horizontalOffset;
            this.StartPosition = startPosition;
            this.EndPosition = endPosition;
            this.IsSingleLine = isSingleLine;
            this.ScaleX = scaleX;
        }

        /// <summary>
        /// Copies owner, width and height from an existing range but takes a new offset, window,
        /// single-line flag and scale. The owner is cast to ITextItem, so a range owned by any
        /// other item type throws on the cast.
        /// </summary>
        public TextContentRange2(ITextContentRange range, int horizontalOffset, int startPosition,
            int endPosition = -1, bool isSingleLine = false, float scaleX = 1f)
            : this((ITextItem)range.Owner, range.Width, range.Height, horizontalOffset, startPosition, endPosition, isSingleLine, scaleX)
        {
        }

        public override IReportItem Owner
        {
            get => this.Item;
        }

        public ITextItem Item
        {
            get => this.item;
            private set => this.item = value;
        }

        public int StartPosition
        {
            get => this.startPosition;
            private set => this.startPosition = value;
        }

        public int EndPosition
        {
            get => this.endPosition;
            private set => this.endPosition = value;
        }

        public bool IsSingleLine
        {
            get => this.isSingleLine;
            private set => this.isSingleLine = value;
        }

        public float ScaleX
        {
            get => this.scaleX;
            private set => this.scaleX = value;
        }

        public string Text
        {
            get => GetText(this);
        }

        /// <summary>
        /// Slices the owner's ContentValue by StartPosition and EndPosition. A null ContentValue is
        /// treated as an empty string, and a non-text owner yields an empty string.
        /// </summary>
        public static string GetText(ITextContentRange range)
        {
            ITextItem textItem = range.Owner as ITextItem;
            if (textItem == null)
                return string.Empty;
            string content = textItem.ContentValue ?? string.Empty;
            int start = range.StartPosition;
            int end = range.EndPosition;
            // Equal positions give an empty string, including start 0 with end 0.
            if (start == end)
                return string.Empty;
            // With start 0 and end 0 or negative, such as the default -1, the whole content is
            // returned without slicing.
            if (start > 0 || end > 0)
            {
                if (start >= content.Length)
                    return string.Empty;
                // EndPosition is exclusive and is turned into a length. On "abcdefg", start 2 with
                // end 5 gives length 3 and returns "cde". An end of -1 or past the text, with
                // start 3, gives length 4 and returns "defg".
                if (end > 0 && end <= content.Length)
                    end -= start;
                else
                    end = content.Length - start;
                return content.Substring(start, end);
            }
            return content;
        }

        public int HorizontalOffset
        {
            get => this.horizontalOffset;
            private set => this.horizontalOffset = value;
        }

        public int Width
        {
            get => this.width;
            private set => this.width = value;
        }

        public int Height
        {
            get => this.height;
            private set => this.height = value;
        }

        /// <summary>
        /// Formats the range for debugging, for example {text:"cde", start:2, end:5 left:4}. The
        /// left part appears only when the offset is non-zero and uses the invariant culture.
        /// </summary>
        public override string ToString()
        {
            int offset = this.HorizontalOffset;
            string left = "";
            if (offset != 0)
                left = string.Format(CultureInfo.InvariantCulture,
                    " left:{0}", offset);
            return string.Format("{{text:\"{0}\", start:{1}, end:{2}{3}}}", this.Text,
                this.StartPosition, this.EndPosition, left);
        }
    }

    /// <summary>
    /// A text range that always spans the whole ContentValue, with start 0, end -1 and offset 0, so
    /// only size, the single-line flag and scale vary.
    /// </summary>
    internal sealed class SingleLineContentRange : ContentRange, ITextContentRange, IContentRange
    {
        private ITextItem item;
        private int width;
        private int height;
        private bool isSingleLine;
        private float scaleX;

        public SingleLineContentRange(ITextItem textItem, int width, int height,
            bool isSingleLine = false, float scaleX = 1f)
        {
            this.Item = textItem;
            this.Width = width;
            this.Height = height;
            this.IsSingleLine = isSingleLine;
            // Scale is clamped to the range 0.1 to 1. For example, 0.05 becomes 0.1, 1.5 becomes
            // 1, and 0.6 is kept.
            if (scaleX < 0.1f)
            {
                this.ScaleX = 0.1f;
            }
            else
            {
                if (scaleX > 1f)
                {
                    this.ScaleX = 1f;
                }
                else
                {
                    this.ScaleX = scaleX;
                }
            }
        }

        public ITextItem Item
        {
            get => this.item;
            private set => this.item = value;
        }

        public override IReportItem Owner
        {
            get => this.Item;
        }

        public int StartPosition
        {
            get => 0;
        }

        public int EndPosition
        {
            get => -1;
        }

        public string Text
        {
            // Returns ContentValue directly, so unlike GetText a null value stays null and a null
            // Item throws.
            get => this.Item.ContentValue;
        }

        public int HorizontalOffset
        {
            get => 0;
        }

        public int Width
        {
            get => this.width;
            private set => this.width = value;
        }

        public int Height
        {
            get => this.height;
            private set => this.height = value;
        }

        public bool IsSingleLine
        {
            get => this.isSingleLine;
            private set => this.isSingleLine = value;
        }

        public float ScaleX
        {
            get => this.scaleX;
            private set => this.scaleX = value;
        }
    }

    internal static class ContentRangeExtensions
    {
        /// <summary>
        /// Returns a copy marked single-line. A SingleLineContentRange copy takes the default scale
        /// of 1. A TextContentRange2 copy keeps its start and end but resets the offset to 0 and
        /// the scale to 1.
        /// </summary>
        public static ITextContentRange AsSingleLine(this ITextContentRange range)
        {
            if (range is SingleLineContentRange)
                return new SingleLineContentRange((ITextItem)range.Owner,
                    range.Width, range.Height, true);
            return new TextContentRange2(range, 0, range.StartPosition,
                range.EndPosition, true);
        }

        /// <summary>
        /// Returns a copy with the given scale and the original single-line flag. Only the
        /// SingleLineContentRange path clamps the scale to the range 0.1 to 1. The
        /// TextContentRange2 path resets the horizontal offset to 0.
        /// </summary>
        public static ITextContentRange Scale(this ITextContentRange range, float scale)
        {
            if (range is SingleLineContentRange)
                return new SingleLineContentRange((ITextItem)range.Owner,
                    range.Width, range.Height, range.IsSingleLine, scale);
            return new TextContentRange2(range, 0, range.StartPosition,
                range.EndPosition, range.IsSingleLine, scale);
        }
    }
}
