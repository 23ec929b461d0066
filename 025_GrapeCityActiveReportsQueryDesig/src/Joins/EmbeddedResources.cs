using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

/// <summary>
/// Serves the designer's web interface from the manifest resources of an assembly: one GET route
/// per resource under a URL prefix, and the index page with its scripts and styles inlined.
/// </summary>
internal static class EmbeddedResources
{
    private static readonly Regex ScriptRegex = new Regex(@"\W*#VIRTUALDIR#/(.+\.min\.js)", RegexOptions.Compiled);

    private static readonly Regex StyleRegex = new Regex(@"\W*#VIRTUALDIR#/(.+\.min\.css)", RegexOptions.Compiled);

    private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { ".html", "text/html" }, { ".htm", "text/html" }, { ".js", "application/javascript" }, { ".css", "text/css" },
        { ".json", "application/json" }, { ".png", "image/png" }, { ".gif", "image/gif" }, { ".jpg", "image/jpeg" },
        { ".svg", "image/svg+xml" }, { ".ico", "image/x-icon" }, { ".woff", "font/woff" }, { ".woff2", "font/woff2" },
        { ".ttf", "font/ttf" }, { ".eot", "application/vnd.ms-fontobject" }
    };

    /// <summary>
    /// Adds a GET route for each manifest resource whose name starts with resourcePrefix: the URL is
    /// urlPrefix joined with the rest of the name, its dots kept ("vqd/" and "...QueryDesigner.src.app.js"
    /// give "vqd/src.app.js"). Routes match in the order they are added.
    /// </summary>
    public static RouteHost Embedded(this RouteHost host, string urlPrefix, Assembly assembly, string resourcePrefix)
    {
        if (host == null)
        {
            throw new ArgumentNullException(nameof(host));
        }
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }
        foreach (string name in assembly.GetManifestResourceNames().Where(n => n.StartsWith(resourcePrefix, StringComparison.Ordinal)))
        {
            string resourceName = name;
            string relative = name.Substring(resourcePrefix.Length);
            string url = string.IsNullOrEmpty(urlPrefix) ? relative : urlPrefix.EndsWith("/") ? urlPrefix + relative : urlPrefix + "/" + relative;
            host.Get(url, context =>
            {
                using Stream stream = assembly.GetManifestResourceStream(resourceName);
                IHttpResponse response = context.HttpContext.Response;
                response.StatusCode = 200;
                response.ContentType = ContentTypes.TryGetValue(Path.GetExtension(resourceName), out string type) ? type : "application/octet-stream";
                stream.CopyTo(response.OutputStream);
            });
        }
        return host;
    }

    /// <summary>
    /// Adds a GET route that builds the index page on each request from the resource at the route-like
    /// path resource (mapped to a resource name by names): each #VIRTUALDIR# reference to a .min.js or
    /// .min.css file under prefix is replaced by that file's content in a script or style element.
    /// </summary>
    public static RouteHost IndexFull(this RouteHost host, string route, string resource, string prefix, Assembly assembly, List<string[]> names)
    {
        if (host == null)
        {
            throw new ArgumentNullException(nameof(host));
        }
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }
        host.Get(route, context =>
        {
            string index = ReadResource(assembly, resource, names);
            index = ScriptRegex.Replace(index, m => "<script>" + ReadResource(assembly, prefix + m.Groups[1].Value, names) + "</script>");
            index = StyleRegex.Replace(index, m => "<style>" + ReadResource(assembly, prefix + m.Groups[1].Value, names) + "</style>");
            IHttpResponse response = context.HttpContext.Response;
            response.StatusCode = 200;
            response.ContentType = "text/html";
            byte[] data = Encoding.UTF8.GetBytes(index);
            response.OutputStream.Write(data, 0, data.Length);
        });
        return host;
    }

    /// <summary>
    /// Maps a route-like path to a resource name: lower-cased, each pair's URL prefix replaced by its
    /// resource prefix in list order, '/' turned into '.'; the name is looked up ignoring case, and a
    /// missing resource throws.
    /// </summary>
    private static string ReadResource(Assembly assembly, string path, List<string[]> names)
    {
        string resourceName = path.ToLowerInvariant();
        foreach (string[] pair in names)
        {
            resourceName = resourceName.Replace(pair[0].ToLowerInvariant(), pair[1]);
        }
        resourceName = resourceName.Replace('/', '.');
        string found = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, resourceName, StringComparison.OrdinalIgnoreCase))
            ?? throw new FileNotFoundException(resourceName + " not found in resources");
        using StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(found));
        return reader.ReadToEnd();
    }
}
