// Written for the build: the find of the page HTML export (HtmlRenderingExtension with a find string), declared in no
// version of the tree (Core.Document.Support.TextSearcher is the section document's). It writes the matches as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal static class TextSearcher
    {
        /// <summary>
        /// Looks for the find string in the text items of the pages StartFind to EndFind (one-based; zero or less leaves
        /// that end open) and writes an array of { page, item, text } for each text item that holds it.
        /// </summary>
        public static void FindString(ILayoutTree layoutTree, SearchSettings settings, HtmlWriter writer)
        {
            var pattern = settings.MatchExact ? "^" + Regex.Escape(settings.FindString) + "$"
                : settings.MatchWholeWord ? @"\b" + Regex.Escape(settings.FindString) + @"\b" : Regex.Escape(settings.FindString);
            var regex = new Regex(pattern, settings.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            var matches = new List<Dictionary<string, object>>();
            foreach (var page in layoutTree.Pages)
            {
                if (settings.StartFind > 0 && page.PageNumber < settings.StartFind)
                    continue;
                if (settings.EndFind > 0 && page.PageNumber > settings.EndFind)
                    break;
                foreach (var area in new[] { page.Header, page.BodyArea, page.Footer })
                    Find(area, page.PageNumber, regex, matches);
            }
            writer.Write(JsonSerializer.Serialize(matches));
        }

        private static void Find(ILayoutArea area, int pageNumber, Regex regex, List<Dictionary<string, object>> matches)
        {
            if (area == null)
                return;
            if (area.ReportItem is ITextItem && area.ContentRange != null)
            {
                using (var writer = new StringWriter(CultureInfo.InvariantCulture))
                {
                    GrapeCity.ActiveReports.Rendering.TextRenderer.Instance.Render(writer, area);
                    var text = writer.ToString();
                    if (regex.IsMatch(text))
                        matches.Add(new Dictionary<string, object> { { "page", pageNumber }, { "item", area.ReportItem.Name }, { "text", text } });
                }
            }
            if (area.Children != null)
                foreach (var child in area.Children)
                    Find(child, pageNumber, regex, matches);
        }
    }
}
