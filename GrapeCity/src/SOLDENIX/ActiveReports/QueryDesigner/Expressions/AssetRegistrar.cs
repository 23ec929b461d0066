/*
 * Serves files embedded in an assembly through the route module. Embedded hands app.Get one
 * handler per manifest resource under a prefix, and that handler streams the resource with a
 * content type chosen from its name. IndexFull hands app.Get a single handler that, on each
 * request, loads an HTML resource, inlines each referenced .min.js and .min.css resource as a
 * script or style element, and writes the result as UTF-8. Combine builds the URL paths, and
 * GetResource turns routes into resource names for IndexFull.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class AssetRegistrar
    {
        /// <summary>
        /// Names are matched with a plain StartsWith, so with prefix "Web." the resource
        /// "Web.app.js" is served at Combine(urlPrefix, "app.js"). The resource list is read once,
        /// at registration. Each request opens a fresh stream and disposes it after sending.
        /// </summary>
        public static RouteModuleBase Embedded(this RouteModuleBase app, string urlPrefix, Assembly assembly, string resourcePrefix)
        {
            if (app == null)
                throw new ArgumentNullException(nameof(app));
            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));

            var names = assembly
                .GetManifestResourceNames()
                .Where(s => s.StartsWith(resourcePrefix))
                .GetEnumerator();

            using (names)
            {
                while (names.MoveNext())
                {
                    var name = names.Current;
                    var relativeResourcePath = name.Substring(resourcePrefix.Length);

                    // name is declared inside the loop, so each handler captures its own resource
                    // name rather than the last one enumerated.
                    app.Get(Combine(urlPrefix, relativeResourcePath), req =>
                    {
                        using (var s = assembly.GetManifestResourceStream(name))
                        {
                            req.ContentTypeByPath(name);
                            req.SendStream(s);
                        }
                    });
                }
            }

            return app;
        }

        /// <summary>
        /// Matches #VIRTUALDIR#/path.min.js together with any non-word characters just before it,
        /// such as a quote, and group 1 holds the path. '.' does not cross line breaks, and the
        /// greedy '.+' runs to the last .min.js on a line.
        /// </summary>
        private static readonly Regex JsRegex = new Regex(@"\W*#VIRTUALDIR#/(.+\.min\.js)", RegexOptions.Compiled);
        private static readonly Regex CssRegex = new Regex(@"\W*#VIRTUALDIR#/(.+\.min\.css)", RegexOptions.Compiled);

        /// <summary>
        /// The names pairs are rewrite rules passed to every GetResource call, and prefix is
        /// prepended to each captured asset path. All of the work runs inside the handler, so the
        /// resources are read again on every request.
        /// </summary>
        public static RouteModuleBase IndexFull(
            this RouteModuleBase app,
            string route,
            string resource,
            string prefix,
            Assembly assembly,
            List<string[]> names)
        {
            if (app == null)
                throw new ArgumentNullException(nameof(app));
            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));

            app.Get(route, req =>
            {
                var index = GetResource(assembly, resource, names);

                // Example: with prefix "web/", the match #VIRTUALDIR#/lib/a.min.js loads
                // "web/lib/a.min.js" through GetResource, and the whole match becomes
                // <script>…</script>. A missing asset throws inside the handler.
                index = JsRegex.Replace(index, m => AsScript(GetResource(assembly, prefix + m.Groups[1].Value, names)));
                index = CssRegex.Replace(index, m => AsStyle(GetResource(assembly, prefix + m.Groups[1].Value, names)));
                req.HttpContext.Response.ContentType = StringResolver.GetString(20502);

                req.HttpContext.Response.StatusCode = 200;
                var data = Encoding.UTF8.GetBytes(index);
                req.HttpContext.Response.OutputStream.Write(data, 0, data.Length);
            });

            return app;
        }

        private static string AsScript(string script) => @"<script>" + script + "</script>";

        private static string AsStyle(string style) => @"<style>" + style + "</style>";

        /// <summary>
        /// Builds a manifest name from a route. It lowercases the route, applies each names pair in
        /// list order as a substring replacement (the pattern is lowercased, the replacement is
        /// kept as given), then turns '/' into '.'. Example: "Web/Index.html" with the pair ["web",
        /// "App.Web"] becomes "App.Web/index.html", then "App.Web.index.html", which is matched
        /// ignoring case. Replacements hit every occurrence, and later pairs see the results of
        /// earlier ones. It throws when no resource matches, and otherwise returns the whole stream
        /// read as text.
        /// </summary>
        private static string GetResource(Assembly assembly, string route, List<string[]> names)
        {
            var resourceName = route.ToLower();
            foreach (var item in names)
            {
                var actualName = item[0].ToLower();
                var replaceName = item[1];
                resourceName = resourceName.Replace(actualName, replaceName);
            }

            resourceName = resourceName.Replace(@"/", @".");

            var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Compare(n, resourceName, true) == 0);

            if (resource == null)
            {
                throw new Exception(resourceName + @" not found in resources");
            }

            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Sets status 200 and copies the stream, from its current position, into the response
        /// output stream. Headers and the final send are left to the response.
        /// </summary>
        public static void SendStream(this IRequestContext req, Stream stream)
        {
            if (req is null)
            {
                throw new ArgumentNullException(nameof(req));
            }

            var res = req.HttpContext.Response;

            res.StatusCode = 200;

            stream.CopyTo(res.OutputStream);
        }

        /// <summary>
        /// Adds exactly one slash when it is missing: ("static", "a.js") and ("static/", "a.js")
        /// both give "static/a.js". A null or empty prefix returns the suffix unchanged.
        /// </summary>
        private static string Combine(string prefix, string suffix)
        {
            return string.IsNullOrEmpty(prefix) ? suffix :
                   prefix.EndsWith(@"/") ? prefix + suffix :
                   prefix + @"/" + suffix;
        }
    }
}
