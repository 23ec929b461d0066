/*
 * Carries the state that rendering code shares while one OpenXml part is written: export settings,
 * the target part, license text, renderer factory, cancellation token, section label, bookmark
 * link, font name resolver and font tracker. Next to these read-only inputs it holds per-part
 * working state: a map from CellProperties to strings, a string-to-string picture cache and two
 * flags. Fork moves rendering to another part by passing the same inputs to the constructor. The
 * new context therefore starts with empty maps and both flags false.
 */
using DocumentFormat.OpenXml.Packaging;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.Threading;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
    internal sealed class PageRenderContext
    {
        /// <summary>
        /// Flags start false and the cell-property map starts empty. PicturesCache is created by
        /// its field initializer, so each context gets its own.
        /// </summary>
        public PageRenderContext(WordExportSettings wordSettings, OpenXmlPart currentPart, string licenseMessage, IRenderersFactory renderersFactory, CancellationToken cancel, string currentSectionLabel = null, string bookmarkLink = null, IFontNameResolver fontNameResolver = null, IFontTracker fontsTracker = null)
        {
            CurrentPart = currentPart;
            WordSettings = wordSettings;
            _licenseMessage = licenseMessage;
            _renderersFactory = renderersFactory;
            PropertiesDictionary = new Dictionary<CellProperties, string>();
            Cancel = cancel;
            IsFirstItemRendered = false;
            CurrentSectionLabel = currentSectionLabel;
            HasTocChild = false;
            BookmarkLink = bookmarkLink;
            _fontNameResolver = fontNameResolver;
            _fontsTracker = fontsTracker;
        }

        /// <summary>
        /// Shorthand with no cancellation, section label, bookmark link or font tracker.
        /// </summary>
        public PageRenderContext(WordExportSettings wordSettings, OpenXmlPart currentPart, string licenseMessage, IRenderersFactory renderersFactory = null, IFontNameResolver fontNameResolver = null) 
            : this (wordSettings, currentPart, licenseMessage, renderersFactory, CancellationToken.None, null, null, fontNameResolver, null)
        {
        }

        private readonly IFontNameResolver _fontNameResolver;

        private readonly string _licenseMessage;

        private readonly IRenderersFactory _renderersFactory;

        private readonly IFontTracker _fontsTracker;

        public IFontNameResolver FontNameResolver => _fontNameResolver;

        public WordExportSettings WordSettings { get; private set; }

        public OpenXmlPart CurrentPart { get; private set; }

        public string LicenseMessage => _licenseMessage;

        public IRenderersFactory RenderersFactory => _renderersFactory;

        public Dictionary<CellProperties, string> PropertiesDictionary { get; private set; }

        public readonly Dictionary<string, string> PicturesCache = new Dictionary<string, string>();

        public readonly CancellationToken Cancel;

        public readonly string CurrentSectionLabel;

        public readonly string BookmarkLink;

        public bool IsFirstItemRendered;

        public bool HasTocChild;

        public IFontTracker FontsTracker => _fontsTracker;

        /// <summary>
        /// Shares settings, factory, token, label, link, resolver and tracker with this context, so
        /// fonts reported in any fork reach the same tracker. PropertiesDictionary, PicturesCache
        /// and the flags start fresh.
        /// </summary>
        public PageRenderContext Fork(OpenXmlPart currentPart)
        {
            return new PageRenderContext(WordSettings, currentPart, LicenseMessage, RenderersFactory, Cancel, CurrentSectionLabel, BookmarkLink, FontNameResolver, FontsTracker);
        }

        /// <summary>
        /// Value type used as the key of PropertiesDictionary, so equality and hashing must agree.
        /// </summary>
        public struct CellProperties
        {
            public readonly string BgColor;

            /// <summary>
            /// Null, true and false are three distinct values for Equals, though the hash ignores
            /// this field.
            /// </summary>
            public readonly bool? VerticalMerge;

            public readonly int ColumnSpan;

            public readonly Length Width;

            public readonly string VerticalAlign;

            public readonly CellBorder TopBorder;

            public readonly CellBorder BottomBorder;

            public readonly CellBorder LeftBorder;

            public readonly CellBorder RightBorder;

            public CellProperties(string bgColor, bool? verticalMerge, int columnSpan, Length width, string verticalAlign,
            CellBorder topBorder, CellBorder bottomBorder, CellBorder leftBorder, CellBorder rightBorder)
            {
                this.BgColor = bgColor;
                this.VerticalMerge = verticalMerge;
                this.ColumnSpan = columnSpan;
                this.Width = width;
                this.VerticalAlign = verticalAlign;
                this.TopBorder = topBorder;
                this.BottomBorder = bottomBorder;
                this.LeftBorder = leftBorder;
                this.RightBorder = rightBorder;
            }

            public override int GetHashCode()
            {
                // Hashes only a subset of the fields that Equals compares, so equal values hash
                // alike. A null BgColor hashes as the empty string.
                return (BgColor ?? string.Empty).GetHashCode() ^ ColumnSpan ^ Width.GetHashCode()
                       ^ TopBorder.Width ^ BottomBorder.Width ^ LeftBorder.Width ^ RightBorder.Width;
            }

            /// <summary>
            /// Two cells match only when color, merge flag, span, width, vertical alignment and
            /// every border's width, color and style all agree.
            /// </summary>
            public override bool Equals(object obj)
            {
                CellProperties cp = (CellProperties) obj;
                return cp.BgColor == this.BgColor && cp.VerticalMerge == this.VerticalMerge && cp.ColumnSpan == this.ColumnSpan &&
                       cp.Width == this.Width && cp.VerticalAlign == this.VerticalAlign &&
                       cp.TopBorder.Width == this.TopBorder.Width && cp.TopBorder.BorderColor == this.TopBorder.BorderColor && cp.TopBorder.BorderStyle == this.TopBorder.BorderStyle&&
                       cp.BottomBorder.Width == this.BottomBorder.Width && cp.BottomBorder.BorderColor == this.BottomBorder.BorderColor && cp.BottomBorder.BorderStyle == this.BottomBorder.BorderStyle &&
                       cp.LeftBorder.Width == this.LeftBorder.Width && cp.LeftBorder.BorderColor == this.LeftBorder.BorderColor && cp.LeftBorder.BorderStyle == this.LeftBorder.BorderStyle &&
                       cp.RightBorder.Width == this.RightBorder.Width && cp.RightBorder.BorderColor == this.RightBorder.BorderColor && cp.RightBorder.BorderStyle == this.RightBorder.BorderStyle;
            }
        }
    }
}
