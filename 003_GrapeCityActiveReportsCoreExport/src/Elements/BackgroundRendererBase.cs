/*
 * Renders a report item's image as the background of an HTML container for one layout area.
 * RenderArea returns early unless the area's content owner is an IImage with non-null data and,
 * for a valid image, a non-empty key from the shared image manager. It then opens the container
 * through the subclass, writes document map and TOC bookmark links, and hands a callback to
 * LinkRenderer so the image output can sit inside a link. That callback reads its inputs from an
 * ImageRenderState filled at the start, and writes either an invalid image's message or the
 * subclass's background image with the source and size looked up by key.
 */
using System;
using System.Buffers;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    using LengthConverter = GrapeCity.ActiveReports.Core.Export.Html.Page.HtmlFormatter;
    internal abstract class BackgroundRendererBase : AreaRendererBase
    {
        /// <summary>
        /// One point equals 20 twips, so a 9 point value is 180 twips.
        /// </summary>
        public const float TWIPSPERPOINT = 20f;

        /// <summary>
        /// isPartialImage is true when this area is only one piece of an image split horizontally
        /// or vertically, and inTable reflects the InTable bit of the original render flags.
        /// </summary>
        protected abstract void WriteBackgroundImage(RenderContext context, ILayoutArea layoutArea, IImage image, ImageSizing sizing, System.Drawing.SizeF imageSize, string imageSource, bool isPartialImage, bool insideLink, bool inTable);

        protected abstract void OpenContainer(ILayoutArea layoutArea, RenderContext context, RenderFlags renderInfo, NameValueCollection attributes);

        protected abstract void CloseContainer(RenderContext context);

        /// <summary>
        /// Writes nothing when the area has no content range, the owner is not an IImage, its data
        /// is null, or a valid image's key comes back null or empty; InvalidImage data skips the
        /// key lookup and is rendered as its message.
        /// </summary>
        internal override void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags renderInfo)
        {
            // Values are collected in one object so the bound methods passed to LinkRenderer as
            // Action<bool> have everything they need without extra parameters.
            GrapeCity.ActiveReports.Core.Export.Html.Page.Elements.BackgroundRendererBase.ImageRenderState state = new GrapeCity.ActiveReports.Core.Export.Html.Page.Elements.BackgroundRendererBase.ImageRenderState();
            state.owner = this;
            state.context = context;
            state.layoutArea = layoutArea;
            state.renderInfo = renderInfo;
            if (state.layoutArea.ContentRange == null)
            {
                return;
            }
            IReportItem reportItem = state.layoutArea.ContentRange.Owner;
            state.image = reportItem as IImage;
            if (state.image == null)
            {
                return;
            }
            object data = GrapeCity.ActiveReports.Core.Rendering.Components.ImageExtensions.GetData(state.image, false);
            if (data == null)
            {
                return;
            }
            state.key = null;
            state.invalidImage = data as InvalidImage;
            if (state.invalidImage == null)
            {
                state.invalidImage = null;
                state.key = state.context.MainContext.ImageManager.GetImageKey(data, state.layoutArea, state.context);
                if (string.IsNullOrEmpty(state.key))
                {
                    return;
                }
            }
            // Partial means the area is not both first and last in some direction; for example an
            // area that is first but not last vertically counts as partial even if it is whole
            // horizontally.
            state.isPartialImage = !state.layoutArea.IsFirstVertically || !state.layoutArea.IsLastVertically || !state.layoutArea.IsFirstHorizontally || !state.layoutArea.IsLastHorizontally;
            // Every container gets HideOverflowStyle, and partial pieces also get ForceRelative.
            RenderOptions options = RenderOptions.HideOverflowStyle;
            if (state.isPartialImage)
            {
                options |= RenderOptions.ForceRelative;
            }
            NameValueCollection attributes = new NameValueCollection();
            // An id attribute is added only for an HtmlPage with deferred contents when the image
            // is delayed-hidden or its action type has the value 3; the id is whatever
            // DeferredContents.Add returns for this area, flags and page number.
            if (state.context is HtmlPage && state.context.MainContext.DeferredContents != null)
            {
                if (GrapeCity.ActiveReports.Rendering.GraphicalRenderers.ReportItemExtensions.IsDelayedHidded(state.image) || ((IReportItem)state.image).Action.ActionType == (ActionType)3)
                {
                    attributes.Add("id", state.context.MainContext.DeferredContents.Add(state.layoutArea, state.renderInfo, state.context.PageNumber));
                }
            }
            // AddFlags returns a new value, so state.renderInfo keeps the original flags and
            // RenderImage's InTable test sees them unchanged.
            OpenContainer(state.layoutArea, state.context, state.renderInfo.AddFlags(options), attributes);
            AreaRendererBase.WriteDocumentMapLinks(state.context, state.layoutArea, null);
            AreaRendererBase.WriteTocBookmarkLinks(state.context, state.layoutArea, null);
            LinkRenderer.RenderLink(state.context, (state.invalidImage != null) ? new System.Action<bool>(state.RenderInvalidImage) : new System.Action<bool>(state.RenderImage), state.layoutArea.GetAction(), reportItem.Bookmark);
            // Must follow the link rendering so the container opened above is closed after all of
            // its content.
            CloseContainer(state.context);
        }

        private void WriteInvalidImage(RenderContext context, InvalidImage invalidImage)
        {
            context.BodyWriter.ib("div");
            context.BodyWriter.ih(invalidImage.Message);
            context.BodyWriter.ic();
        }

        /// <summary>
        /// Reads each padding in twips, or 0 when there is no style, then clears the sides where
        /// the area continues into another piece; for a piece in the middle of a vertical split,
        /// top and bottom become 0 while left and right keep their style values if the area is
        /// whole horizontally.
        /// </summary>
        protected static void GetPadding(ILayoutArea layoutArea, out float left, out float top, out float right, out float bottom)
        {
            IStyle style = layoutArea.GetStyle();
            left = ((style == null) ? 0f : style.PaddingLeft.ToTwips());
            top = ((style == null) ? 0f : style.PaddingTop.ToTwips());
            right = ((style == null) ? 0f : style.PaddingRight.ToTwips());
            bottom = ((style == null) ? 0f : style.PaddingBottom.ToTwips());
            if (!layoutArea.IsFirstHorizontally)
            {
                left = 0f;
            }
            if (!layoutArea.IsLastHorizontally)
            {
                right = 0f;
            }
            if (!layoutArea.IsFirstVertically)
            {
                top = 0f;
            }
            if (!layoutArea.IsLastVertically)
            {
                bottom = 0f;
            }
        }

        /// <summary>
        /// Shifts the background by the negated start of this piece within the content so each
        /// piece shows its own part; with StartHorzRange 0 and StartVertRange 720 only
        /// background-position-y is written, as the translated length of -720, and when both are 0
        /// both positions are written as 0. InvariantCulture keeps the number format independent of
        /// the current culture.
        /// </summary>
        protected static string GetBackgroundPositionStyle(IStaticContentRange range, PageReportModel.Length.Unit unit)
        {
            if (range.StartHorzRange == 0f && range.StartVertRange == 0f)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "position:relative;background-position-x:{0};background-position-y:{1};", LengthConverter.GetTranslatedLength(range.StartHorzRange, unit), LengthConverter.GetTranslatedLength(range.StartVertRange, unit));
            }
            if (range.StartHorzRange == 0f)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "position:relative;background-position-y:{0};", LengthConverter.GetTranslatedLength(-range.StartVertRange, unit));
            }
            if (range.StartVertRange == 0f)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "position:relative;background-position-x:{0};", LengthConverter.GetTranslatedLength(-range.StartHorzRange, unit));
            }
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "position:relative;background-position-x:{0};background-position-y:{1};", LengthConverter.GetTranslatedLength(-range.StartHorzRange, unit), LengthConverter.GetTranslatedLength(-range.StartVertRange, unit));
        }

        /// <summary>
        /// Per-call state for RenderArea; owner is needed so the nested callbacks can reach the
        /// renderer's WriteInvalidImage and WriteBackgroundImage.
        /// </summary>
        private sealed class ImageRenderState
        {
            public BackgroundRendererBase owner;

            public RenderContext context;

            public InvalidImage invalidImage;

            public string key;

            public ILayoutArea layoutArea;

            public IImage image;

            public bool isPartialImage;

            public RenderFlags renderInfo;

            internal void RenderInvalidImage(bool insideLink)
            {
                owner.WriteInvalidImage(context, invalidImage);
            }

            internal void RenderImage(bool insideLink)
            {
                string source = context.MainContext.ImageManager.GetImageSrc(key);
                System.Drawing.SizeF size = context.MainContext.ImageManager.GetImageSize(key);
                // Source and size both come from the image manager by the key obtained in
                // RenderArea, and insideLink is passed through unchanged from LinkRenderer.
                owner.WriteBackgroundImage(context, layoutArea, image, image.Sizing, size, source, isPartialImage, insideLink, (renderInfo.Flags & RenderOptions.InTable) != 0);
            }
        }
    }
}
