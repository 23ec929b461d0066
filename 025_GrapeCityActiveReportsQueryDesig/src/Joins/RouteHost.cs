using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// The request router the socket server hands each request to: routes are kept per HTTP
    /// method in the order they are added, and the first whose path matches handles the request.
    /// Update is PATCH, so a property's update never meets the PUT (add) or POST (method) of the
    /// same URL.
    /// </summary>
    internal class RouteHost : Expressions.IRequestHandler
    {
        private readonly Dictionary<string, RouteCollection> routes = new Dictionary<string, RouteCollection>(StringComparer.OrdinalIgnoreCase);

        public void Get(string url, Action<IRequestContext> handler)
        {
            Map("GET", url, handler);
        }

        public void Post(string url, Action<IRequestContext> handler)
        {
            Map("POST", url, handler);
        }

        public void Put(string url, Action<IRequestContext> handler)
        {
            Map("PUT", url, handler);
        }

        public void Delete(string url, Action<IRequestContext> handler)
        {
            Map("DELETE", url, handler);
        }

        public void Update(string url, Action<IRequestContext> handler)
        {
            Map("PATCH", url, handler);
        }

        public bool ProcessRequest(HttpContextAdapter context)
        {
            if (!routes.TryGetValue(context.Request.HttpMethod, out var methodRoutes))
            {
                return false;
            }
            RouteData data = methodRoutes.GetRouteData(context);
            if (data == null)
            {
                return false;
            }
            data.RouteHandler(new IRequestContext(context, data));
            return true;
        }

        private void Map(string method, string url, Action<IRequestContext> handler)
        {
            if (!routes.TryGetValue(method, out var methodRoutes))
            {
                routes.Add(method, methodRoutes = new RouteCollection());
            }
            methodRoutes.Add(new Route(url, handler));
        }
    }
}
