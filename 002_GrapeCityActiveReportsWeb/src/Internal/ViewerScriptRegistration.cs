/*
 * Adds the viewer's script, stylesheet and icon tags to the server-side head of a Web Forms page,
 * choosing the assets by viewer type. Each asset is a web resource of this assembly, named by the
 * same string that becomes the control's ID. That ID doubles as the duplicate check, so
 * registering again on the same head adds nothing twice. Icon registration runs last, after the
 * viewer assets.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace GrapeCity.ActiveReports.Web.Internal
{
    internal static class ViewerScriptRegistration
    {
        public static void RegisterJsViewer(this Page page, ViewerType viewerType, bool registerChart)
        {
            var header = page.Header;
            // Page.Header is null when the head element is not a server control, and nothing can
            // be added then.
            if (header == null)
            {
                throw new System.InvalidOperationException("Cannot add web control to page without <head> tag. Maybe miss 'runat=\"server\"' attribute?");
            }

            switch (viewerType)
            {
                case ViewerType.HtmlViewer:
                    {
                        // The full viewer replaces the headless script, so any head control with
                        // the headless script's ID is removed first and only the full viewer
                        // script remains.
                        if (header.Controls.SearchForControl(ViewerAssets.JsViewerHeadlessJsName, out var templatesRenderer))
                        {
                            header.Controls.Remove(templatesRenderer);
                        }

                        if (registerChart)
                        {
                            // Controls.Add appends, so the chart script and stylesheet land before
                            // the viewer's own files in the head.
                            header.RegisterJsScript<ScriptElement>(ViewerAssets.JsViewerChartJsName);
                            header.RegisterJsScript<StylesheetLink>(ViewerAssets.JsViewerChartCssName);
                        }

                        header.RegisterJsScript<ScriptElement>(ViewerAssets.JsViewerJsName);
                        header.RegisterJsScript<StylesheetLink>(ViewerAssets.JsViewerCssName);
                    }
                    break;
                case ViewerType.RawHtml:
                case ViewerType.AcrobatReader:
                    {
                        // The headless script is added only when the full viewer script is not
                        // already present. Viewer types not named here add no scripts, only the
                        // icon.
                        if (!header.Controls.Contains(ViewerAssets.JsViewerJsName))
                        {
                            header.RegisterJsScript<ScriptElement>(ViewerAssets.JsViewerHeadlessJsName);
                        }
                    }
                    break;
            }

            header.RegisterFavIcon();
        }

        private static void RegisterFavIcon(this HtmlHead header)
        {
            // Any server control without a rel attribute is skipped.
            foreach (var control in header.Controls.OfType<HtmlControl>())
            {
                if (control.Attributes.Count == 0 || string.IsNullOrEmpty(control.Attributes["rel"]))
                {
                    continue;
                }

                // rel is matched as a whitespace-separated token: "icon" and "shortcut icon"
                // match, but "apple-touch-icon" does not. One match keeps the page's own icon.
                if (Regex.IsMatch(control.Attributes["rel"], @"(?:\s+|^)icon(?:\s+|$)"))
                {
                    return;
                }
            }

            header.RegisterJsScript<FavIconLink>(ViewerAssets.FavIconEn);
        }

        private static void RegisterJsScript<TScript>(this HtmlHead header, string id)
            where TScript : HtmlControl
        {
            // An existing control whose UniqueID matches the resource name, ignoring case, makes
            // this call a no-op.
            if (header.Controls.Contains(id))
            {
                return;
            }

            var url = header.Page.ClientScript.GetWebResourceUrl(typeof(ViewerScriptRegistration), id);
            // Each control type has a (string id, string url) constructor, so Activator passes the
            // resource name and the URL in that order.
            if (Activator.CreateInstance(typeof(TScript), id, url) is TScript control)
            {
                header.Controls.Add(control);
            }
        }

        private static bool SearchForControl(this ControlCollection controls, string id, out Control control)
        {
            // Only the direct children of the collection are searched, not nested controls.
            control = controls.OfType<Control>().FirstOrDefault(c => string.Equals(c.UniqueID, id, System.StringComparison.OrdinalIgnoreCase));
            return !ReferenceEquals(control, null);
        }

        private static bool Contains(this ControlCollection controls, string id)
        {
            return controls.OfType<Control>().Any(c => string.Equals(c.UniqueID, id, System.StringComparison.OrdinalIgnoreCase));
        }

        private sealed class FavIconLink : HtmlLink
        {
            public FavIconLink(string id, string href)
            {
                ID = id;
                Attributes["rel"] = "icon";
                Attributes["type"] = "image/vnd.microsoft.icon";
                Attributes["href"] = href;
            }
        }

        private sealed class StylesheetLink : HtmlLink
        {
            public StylesheetLink(string id, string href)
            {
                ID = id;
                Attributes["rel"] = "stylesheet";
                Attributes["type"] = "text/css";
                Attributes["href"] = href;
            }
        }

        private sealed class ScriptElement : HtmlGenericControl
        {
            public ScriptElement(string id, string src)
                : base("script")
            {
                ID = id;
                Attributes["type"] = "text/javascript";
                Attributes["src"] = src;
            }
        }
    }
}
