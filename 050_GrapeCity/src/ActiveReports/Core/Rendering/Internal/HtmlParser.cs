/*
 * Turns HTML text into an HtmlDocument ready for styling. FromString and FromFile both hand a
 * TextReader to FromStreamReader, which loads it through an SGML reader that lower-cases names,
 * knows which elements have no end tag, and resolves external content through ContentResolver.
 * EmbeddedEntityResolver answers DTD and XHTML entity requests from resources in the assembly and
 * returns an empty stream for every other URI. After loading, the DefaultStyles stylesheet is
 * attached, and the root element's name is stored in a static shared by all documents.
 */
using System;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class HtmlParser
    {
        /// <summary>
        /// User-agent stylesheet. Every element is inline by default, and later rules set block,
        /// list, table and hidden display, heading sizes and margins, emphasis, list markers and
        /// bidirectional text. For equal specificity the later rule wins under the CSS cascade. The
        /// dir attribute selectors are repeated in upper case.
        /// </summary>
        public const string DefaultStyles = "*         { display: inline }" +
            "html, address," +
            "blockquote,body, dd, div," +
            "dl, dt, fieldset, form," +
            "frame, frameset," +
            "h1, h2, h3, h4," +
            "h5, h6, noframes," +
            "ol, p, ul, center," +
            "dir, hr, menu, pre   { display: block }" +
            "li              { display: list-item }" +
            "head, style, script," +
            "title, param, meta, base                 { display: none }" +
            "table           { display: table }" +
            "tr              { display: table-row }" +
            "thead           { display: table-header-group }" +
            "tbody           { display: table-row-group }" +
            "tfoot           { display: table-footer-group }" +
            "col             { display: table-column }" +
            "colgroup        { display: table-column-group }" +
            "td, th          { display: table-cell; }" +
            "caption         { display: table-caption }" +
            "th              { font-weight: bold; text-align: center }" +
            "caption         { text-align: center }" +
            "body            { margin: 8px; line-height: 1.12em }" +
            "h1              { font-size: 2em; margin: .67em 0 }" +
            "h2              { font-size: 1.5em; margin: .75em 0 }" +
            "h3              { font-size: 1.17em; margin: .83em 0 }" +
            "h4, p," +
            "blockquote, ul," +
            "fieldset, form," +
            "ol, dl, dir," +
            "menu, pre       { margin: 1.12em 0 }" +
            "h5              { font-size: .83em; margin: 1.5em 0 }" +
            "h6              { font-size: .75em; margin: 1.67em 0 }" +
            "h1, h2, h3, h4," +
            "h5, h6," +
            "strong          { font-weight: bold }" +
            "b               { font-weight: bold }" +
            "blockquote      { margin-left: 40px; margin-right: 40px }" +
            "i, cite, em, dfn," +
            "var, address    { font-style: italic }" +
            "pre, tt, code," +
            "kbd, samp       { font-family: monospace }" +
            "pre             { white-space: pre }" +
            "button, textarea," +
            "input, object, select          { display:inline-block; }" +
            "big             { font-size: 1.5em }" +
            "small, sub, sup { font-size: .83em }" +
            "sub             { vertical-align: sub }" +
            "sup             { vertical-align: super }" +
            "table           { border-spacing: 2px; }" +
            "thead, tbody," +
            "tfoot           { vertical-align: middle }" +
            "td, th          { vertical-align: inherit }" +
            "s, strike, del  { text-decoration: line-through }" +
            "hr              { border: 1px inset }" +
            "ol, ul          { padding-left: 40px }" +
            "dir, menu, dd   { margin-left: 40px }" +
            "ol              { list-style-type: decimal }" +
            "ul              { list-style-type: disc }" +
            "ol ul, ul ol," +
            "ul ul, ol ol    { margin-top: 0; margin-bottom: 0 }" +
            "u, ins," +
            "a          { text-decoration: underline }" +
            "q:before        {content:\"\"\"}" +
            "q:after        {content:\"\"\"}" +
            "q q:before        {content:\"'\"}" +
            "q q:after        {content:\"'\"}" +
            ":before, :after { white-space: pre-line }" +
            "center          { text-align: center }" +
            "abbr, acronym   { font-variant: small-caps; letter-spacing: 0.1em }" +
            ":link, :visited { text-decoration: underline }" +
            ":focus          { outline: thin dotted invert }" +
            "/* Begin bidirectionality settings (do not change) */" +
            "bdo[dir=\"ltr\"]  { direction: ltr; unicode-bidi: bidi-override }" +
            "bdo[dir=\"rtl\"]  { direction: rtl; unicode-bidi: bidi-override }" +
            "*[dir=\"ltr\"]    { direction: ltr; unicode-bidi: embed }" +
            "*[dir=\"rtl\"]    { direction: rtl; unicode-bidi: embed }" +
            "BDO[DIR=\"ltr\"]  { direction: ltr; unicode-bidi: bidi-override }" +
            "BDO[DIR=\"rtl\"]  { direction: rtl; unicode-bidi: bidi-override }" +
            "*[DIR=\"ltr\"]    { direction: ltr; unicode-bidi: embed }" +
            "*[DIR=\"rtl\"]    { direction: rtl; unicode-bidi: embed }";

        public static HtmlDocument FromString(string data)
        {
            // Only the exact lower-case '<br>' is rewritten. Spellings such as '<BR>' or '<br >'
            // reach the reader unchanged.
            data = data.Replace("<br>", "<br />");
            return FromStreamReader(new StringReader(data));
        }

        public static HtmlDocument FromFile(string fileName)
        {
            // The reader is disposed as soon as FromStreamReader returns, so loading must finish
            // inside that call.
            using (var reader = File.OpenText(fileName))
            {
                return FromStreamReader(reader);
            }
        }

        /// <summary>
        /// The caller keeps ownership of the TextReader, which is not disposed here. Input that
        /// yields no root element throws FormattedTextException.
        /// </summary>
        public static HtmlDocument FromStreamReader(TextReader stream)
        {
            var document = new HtmlDocument();
            document.XmlResolver = EmbeddedEntityResolver.Instance;
            // Static is switched on while the document is loaded and given its default stylesheet,
            // then put back to its earlier value before return.
            var oldValue = document.Static;
            document.Static = true;

            document.AddStyleElement("style");

            var reader = new HtmlReaderSettings
            {
                InputStream = stream,
                CaseFolding = GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader.CaseFolding.ToLower,
                Resolver = new ContentResolver(),
                IsVoidElement = ELT =>
                {
                    switch (ELT)
                    {
                        case "img":
                        case "br":
                        case "hr":
                        case "input":
                        case "link":
                        case "source":
                        case "col":
                        case "area":
                        case "base":
                        case "meta":
                        case "embed":
                        case "param":
                        case "track":
                        case "wbr":
                        case "keygen":
                            return true;
                    }
                    return false;
                }
            };

            document.Load(reader);

            // Attached as a UserAgent sheet, the lowest cascade origin, so styles inside the HTML
            // override it.
            document.m_defaultStylesString = new UserAgentStyleSheet(DefaultStyles, CssStyleSheetType.UserAgent);

            if (document.DocumentElement == null)
                throw new FormattedTextException();

            // BaseNodeName is static, so every parse overwrites it for all HtmlDocument instances
            // with the latest root name.
            HtmlDocument.BaseNodeName = document.DocumentElement.Name;

            document.Static = oldValue;

            return document;
        }

        /// <summary>
        /// Wraps each requested URI in a ContentSource, which opens nothing until Open is called.
        /// </summary>
        private class ContentResolver : IUriContentLoader
        {
            public IContentResource GetContent(Uri uri)
            {
                return new ContentSource(uri);
            }

            internal class ContentSource : IContentResource
            {
                private readonly Uri _requestUri;
                private readonly System.Text.Encoding _encoding;
                private readonly string _mimeType;

                public ContentSource(Uri uri)
                {
                    _requestUri = uri;

                    if (!_requestUri.IsAbsoluteUri)
                    {
                        _requestUri = new Uri(new Uri("file://local"), _requestUri);
                    }
                }

                /// <summary>
                /// Content comes only from EmbeddedEntityResolver: a DTD or entity file yields an
                /// embedded resource, and any other URI an empty stream.
                /// </summary>
                public Stream Open()
                {
                    return (Stream)EmbeddedEntityResolver.Instance.GetEntity(_requestUri, "", typeof(Stream));
                }

                public System.Text.Encoding Encoding => _encoding;

                public string MimeType => _mimeType;

                /// <summary>
                /// Reports the absolutized URI as the final location.
                /// </summary>
                public Uri Redirect => _requestUri;
            }
        }

        /// <summary>
        /// Matches on the end of the URI's local path, and the first match wins in the order DTD,
        /// Latin, special, symbol.
        /// </summary>
        internal class EmbeddedEntityResolver : XmlUrlResolver
        {
            public static readonly EmbeddedEntityResolver Instance = new EmbeddedEntityResolver();

            private const string DTD = ".dtd";
            private const string LatinEntities = "xhtml-lat1.ent";
            private const string SpecialEntities = "xhtml-special.ent";
            private const string SymbolEntites = "xhtml-symbol.ent";

            /// <summary>
            /// Any path ending in .dtd gets the strict XHTML DTD, whatever its name. Every other
            /// URI, including web addresses, gets an empty MemoryStream rather than being fetched,
            /// whatever the role or requested type.
            /// </summary>
            public override Object GetEntity(Uri absoluteUri, String role, Type ofObjectToReturn)
            {
                if (absoluteUri.LocalPath.EndsWith(DTD))
                {
                    return this.GetType().Module.Assembly.GetManifestResourceStream(@"GrapeCity.ActiveReports.Rendering.Res.xhtml1-strict.dtd");
                }
                else if (absoluteUri.LocalPath.EndsWith(LatinEntities))
                {
                    return this.GetType().Module.Assembly.GetManifestResourceStream(@"GrapeCity.ActiveReports.Rendering.Res.xhtml-lat1.ent");
                }
                else if (absoluteUri.LocalPath.EndsWith(SpecialEntities))
                {
                    return this.GetType().Module.Assembly.GetManifestResourceStream(@"GrapeCity.ActiveReports.Rendering.Res.xhtml-special.ent");
                }
                else if (absoluteUri.LocalPath.EndsWith(SymbolEntites))
                {
                    return this.GetType().Module.Assembly.GetManifestResourceStream(@"GrapeCity.ActiveReports.Rendering.Res.xhtml-symbol.ent");
                }
                return new MemoryStream();
            }
        }
    }
}
