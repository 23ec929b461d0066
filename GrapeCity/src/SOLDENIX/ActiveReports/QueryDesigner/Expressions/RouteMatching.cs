/*
 * Finds the first route whose template fits the request path, checking routes lazily in collection
 * order and returning null when none fits. A fit needs the same number of segments, literal
 * segments that are equal ignoring case, and each {name} segment captures the request's segment as
 * a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class RouteMatching
    {
        public static RouteData GetRouteData(this RouteCollection routes, IHttpContext context)
        {
            return routes
                .Select(x => GetRouteData(x, context))
                .FirstOrDefault(x => x != null);
        }

        private static RouteData GetRouteData(Route route, IHttpContext context)
        {
            // Empty request segments are dropped but empty template segments are not. So
            // "/api/42/" gives ["api","42"] and fits "api/{id}" with id "42", while a template
            // written "/api/{id}" has a leading empty segment and never fits. AbsolutePath
            // excludes the query and keeps percent escapes, so captured values are not unescaped.
            var paths = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var parts = route.Path.Split('/');

            if (paths.Length != parts.Length) return null;

            var data = new Dictionary<string, object>();

            for (var index = 0; index < paths.Length; index++)
            {
                var pathPart = paths[index];
                var routePart = parts[index];
                var paramName = GetParamName(routePart);

                if (paramName != null)
                {
                    data[paramName] = pathPart;
                }
                else if (!string.Equals(pathPart, routePart, StringComparison.InvariantCultureIgnoreCase))
                {
                    return null;
                }
            }

            return new RouteData(route, data);
        }

        /// <summary>
        /// Needs at least one character between the braces: "{id}" yields "id", while "{}" and "id"
        /// return null and are compared as literals.
        /// </summary>
        private static string GetParamName(string routePart)
        {
            var length = routePart.Length;

            if (length > 2 && routePart[0] == '{' && (routePart.Last() == '}'))
                return routePart.Substring(1, routePart.Length - 2);

            return null;
        }
    }
}
