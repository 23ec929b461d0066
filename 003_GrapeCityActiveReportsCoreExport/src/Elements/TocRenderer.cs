using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    /// <internalonly/>
    /// <summary>
    /// Represents the html writer for toc renderer.
    /// </summary>
    internal sealed class TocRenderer
    {
        private static readonly string PlusImagePath;
        private static readonly string MinusImagePath;

        private readonly HtmlRenderingContext _context;
        private HtmlWriter _writer;

        /// <summary>
        /// Initializes static members of the <see cref="TocRenderer"/> class.
        /// </summary>
        static TocRenderer()
        {
            var stream = ResourceLoader.GetResource("minus.png");
            MinusImagePath = "data:image/png;base64," + System.Convert.ToBase64String(
                                 new System.IO.BinaryReader(stream).ReadBytes((int)stream.Length));
            var plStream = ResourceLoader.GetResource("plus.png");
            PlusImagePath = "data:image/png;base64," + System.Convert.ToBase64String(
                               new System.IO.BinaryReader(plStream).ReadBytes((int)plStream.Length));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocRenderer"/> class with the specified context.
        /// </summary>
        /// <param name="context">The <see cref="HtmlRenderingContext"/> to use.</param>
        public TocRenderer(HtmlRenderingContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Renders links for document map.
        /// </summary>
        /// <param name="bookmarkMap">The documents mapping.</param>
        /// <param name="writer">The text stream to write to.</param>
        public void Render(IMetadataDictionary bookmarkMap, HtmlWriter writer)
        {
            if (bookmarkMap == null)
            {
                return;
            }

            if (writer == null)
            {
                return;
            }

            _writer = writer;

            _writer.OpenDivWithAttribute("id", "toc");
            WriteCustomUlTag("class", "toc");
            RenderDocumentMap(bookmarkMap);
            _writer.CloseElement();
            _writer.CloseElement();
        }

        /// <summary>
        /// Writes the custom ul tag.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="attributeValue">The attribute value.</param>
        public void WriteCustomUlTag(string attributeName, string attributeValue)
        {
            _writer.OpenElement("ul");
            _writer.AddAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// Checks if entry has sub tree or not.
        /// </summary>
        /// <param name="entry">The metadata dictionary entry.</param>
        /// <returns>Returns True/False.</returns>
        public static bool HasSubTrees(IMetadataDictionaryEntry entry)
        {
            var dictionary = entry as IMetadataDictionary;
            return dictionary != null && dictionary.OfType<IMetadataDictionary>().Any(x => x.Any());
        }

        private void RenderDocumentMap(IMetadataDictionaryEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            var dictionary = entry as IMetadataDictionary;
            if (dictionary == null)
            {
                return;
            }

            foreach (IMetadataDictionaryEntry dicEntry in (IEnumerable<IMetadataDictionaryEntry>)dictionary)
            {
                IMetadataDictionary subTree = dicEntry as IMetadataDictionary;
                _context.AddDocumentMapArea(dicEntry.LayoutArea, dicEntry.Name);
                if (subTree != null && subTree.Any())
                {
                    _writer.OpenElement("li");
                    _writer.AddHyperlink(
                        System.Uri.EscapeUriString(_context.LinkProvider.DocumentMapLink(dicEntry)),
                        string.Empty,
                        dicEntry.Name,
                        "parent");
                    _writer.StartInline();
                    _writer.OpenElement("ul");
                    _writer.StartInline();
                    RenderDocumentMap(subTree);
                    _writer.CloseElement();
                    _writer.StartInline();
                    _writer.CloseElement();
                }
                else
                {
                    _writer.OpenElement("li");
                    _writer.AddHyperlink(
                        System.Uri.EscapeUriString(_context.LinkProvider.DocumentMapLink(dicEntry)),
                        string.Empty,
                        dicEntry.Name);
                    _writer.CloseElement();
                    _writer.StartInline();
                }
            }
        }

        /// <summary>
        /// Get the client side toc script.
        /// </summary>
        /// <returns>The TocScript string.</returns>
        public string GetTocScript()
        {
            var script = "\n" +
                         "<script type=\"text/javascript\">\n" +
                         "<!--" +
                         ResourceLoader.GetTextFromResource("tocScript.js") +
                         "\r\n\t//-->" +
                         "\r\n\t\r\n\t</script>\r\n";
            return script.Replace("<%minusImage%>", MinusImagePath).Replace("<%plusImage%>", PlusImagePath);
        }

        /// <summary>
        /// Get the client side toc styles.
        /// </summary>
        /// <returns>The TocStyles string.</returns>
        public static string GetTocStyles()
        {
            return ResourceLoader.GetTextFromResource("tocStyles.txt");
        }
    }
}
