/*
 * Binds a path template, made of literal segments and {name} parameters, to the handler that
 * RouteData exposes for matching requests.
 */
using System;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal class Route
    {
        public Route(string route, Action<IRequestContext> routeHandler)
        {
            Path = route;
            RouteHandler = routeHandler;
        }

        public string Path { get; }

        public Action<IRequestContext> RouteHandler { get; }
    }
}
