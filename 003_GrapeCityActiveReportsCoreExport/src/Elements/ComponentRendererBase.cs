/*
 * Provides the HTML layout shared by check box renderers on top of the global
 * ComponentRendererBase. The inherited padding is widened by LengthConverter's check box extra
 * padding, with GetBasePadding still giving the unwidened value. A check box's CheckAlignment is
 * mapped to the horizontal keywords "left", "center" and "right" and to the vertical keywords
 * "top", "middle" and "bottom", and GetCheckPosition places a square check of a given size inside
 * bounds. GetCheckImageSource loads the SVG resource for the checked or unchecked state, recolors
 * it to the item's style color and returns it as a base64 data URI.
 */
using System;
using System.Buffers;
using System.Drawing;
using System.IO;
using System.Text;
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
    internal abstract class ComponentRendererBase : global::ComponentRendererBase
    {
        /// <summary>
        /// 180 twips is 9 points at 20 twips per point.
        /// </summary>
        public const int CheckSizeTwips = 180;

        /// <summary>
        /// 36 twips is 1.8 points at 20 twips per point.
        /// </summary>
        public const int CheckSpacingTwips = 36;

        private const string CheckedImageName = "CheckBoxChecked.svg";

        private const string UncheckedImageName = "CheckBoxUnchecked.svg";

        /// <summary>
        /// The base padding is computed first and then adjusted in place through ref parameters, so
        /// callers of this override get the padding including the check box extra.
        /// </summary>
        protected override void __nbc07fdc0d074166add6118ab(ILayoutArea layoutArea, out float left, out float top, out float right, out float bottom)
        {
            base.__nbc07fdc0d074166add6118ab(layoutArea, out left, out top, out right, out bottom);
            LengthConverter.GetCheckBoxExtraPadding(layoutArea, ref left, ref top, ref right, ref bottom);
        }

        /// <summary>
        /// Bypasses the override above and returns only the inherited padding.
        /// </summary>
        protected void GetBasePadding(ILayoutArea layoutArea, out float left, out float top, out float right, out float bottom)
        {
            base.__nbc07fdc0d074166add6118ab(layoutArea, out left, out top, out right, out bottom);
        }

        /// <summary>
        /// The cast assumes textItem is an ICheckBox; the three left alignments and any other value
        /// all yield "left".
        /// </summary>
        protected override string __nac604c3ff41ee254e6d5d064(IStyle style, ITextItem textItem)
        {
            switch (((ICheckBox)textItem).CheckAlignment)
            {
                case CheckAlignment.BottomRight:
                case CheckAlignment.MiddleRight:
                case CheckAlignment.TopRight:
                    return "right";
                case CheckAlignment.BottomCenter:
                case CheckAlignment.MiddleCenter:
                case CheckAlignment.TopCenter:
                    return "center";
                default:
                    return "left";
            }
        }

        /// <summary>
        /// Any alignment outside the nine named values falls back to "top", the same as the top
        /// row.
        /// </summary>
        protected override string __n3750e03a0135a49769112a84(IStyle style, ITextItem textItem)
        {
            CheckAlignment alignment = ((ICheckBox)textItem).CheckAlignment;
            switch (alignment)
            {
                case CheckAlignment.BottomCenter:
                case CheckAlignment.BottomLeft:
                case CheckAlignment.BottomRight:
                    return "bottom";
                case CheckAlignment.MiddleCenter:
                case CheckAlignment.MiddleLeft:
                case CheckAlignment.MiddleRight:
                    return "middle";
                case CheckAlignment.TopCenter:
                case CheckAlignment.TopLeft:
                case CheckAlignment.TopRight:
                    return "top";
                default:
                    return "top";
            }
        }

        /// <summary>
        /// Returns the top-left corner of the check; with bounds Left 0, Width 1000 and size 180,
        /// MiddleCenter gives X = 0 + 500 - 90 = 410, and Y is centered the same way. An alignment
        /// outside the nine values leaves that coordinate at 0.
        /// </summary>
        protected static System.Drawing.PointF GetCheckPosition(CheckAlignment alignment, System.Drawing.RectangleF bounds, float size)
        {
            System.Drawing.PointF position = default(System.Drawing.PointF);
            switch (alignment)
            {
                case CheckAlignment.BottomLeft:
                case CheckAlignment.MiddleLeft:
                case CheckAlignment.TopLeft:
                    position.X = bounds.Left;
                    break;
                case CheckAlignment.BottomCenter:
                case CheckAlignment.MiddleCenter:
                case CheckAlignment.TopCenter:
                    position.X = bounds.Left + bounds.Width / 2f - size / 2f;
                    break;
                case CheckAlignment.BottomRight:
                case CheckAlignment.MiddleRight:
                case CheckAlignment.TopRight:
                    position.X = bounds.Right - size;
                    break;
            }
            switch (alignment)
            {
                case CheckAlignment.TopCenter:
                case CheckAlignment.TopLeft:
                case CheckAlignment.TopRight:
                    position.Y = bounds.Top;
                    break;
                case CheckAlignment.MiddleCenter:
                case CheckAlignment.MiddleLeft:
                case CheckAlignment.MiddleRight:
                    position.Y = bounds.Top + bounds.Height / 2f - size / 2f;
                    break;
                case CheckAlignment.BottomCenter:
                case CheckAlignment.BottomLeft:
                case CheckAlignment.BottomRight:
                    position.Y = bounds.Bottom - size;
                    break;
            }
            return position;
        }

        protected string GetCheckImageSource(ICheckBox checkBox)
        {
            // Both the resource stream and its reader are disposed when the SVG text has been
            // read.
            using (Stream stream = ResourceLoader.GetResource(checkBox.Checked ? "CheckBoxChecked.svg" : "CheckBoxUnchecked.svg"))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                {
                    string svg = reader.ReadToEnd();
                    // Replace swaps every occurrence of the text "black" in the SVG for the CSS
                    // color; with no style color the SVG is used as loaded.
                    if (!string.IsNullOrEmpty(((IReportItem)checkBox).Style.Color))
                    {
                        svg = svg.Replace("black", GrapeCity.ActiveReports.Core.Export.Html.Page.Elements.CssColor.Color(((IReportItem)checkBox).Style.Color));
                    }
                    return GrapeCity.ActiveReports.Core.Export.Html.Page.Elements.ComponentRendererBase.ToSvgDataUri(svg);
                }
            }
        }

        /// <summary>
        /// Encodes the SVG text as UTF-8 bytes and base64 so it can be embedded directly in an
        /// attribute value.
        /// </summary>
        private static string ToSvgDataUri(string svg)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(svg);
            return "data:image/svg+xml;base64," + System.Convert.ToBase64String(bytes);
        }
    }
}
