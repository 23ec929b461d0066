/*
 * Pairs the matched route with the parameter values captured from the request path. RouteHandler
 * reads through to the route. RouteValues looks up captured values by the exact, case-sensitive
 * name used in the template, and throws KeyNotFoundException for a name the route did not declare.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal class RouteData
    {
        private readonly Route _route;

        public RouteData(
            Route route,
            Dictionary<string, object> data)
        {
            _route = route;
            Values = new RouteValues(data);
        }

        public Action<IRequestContext> RouteHandler => _route.RouteHandler;

        public RouteValues Values { get; }
    }

    internal class RouteValues
    {
        private readonly Dictionary<string, object> _data;

        public RouteValues(Dictionary<string, object> data)
        {
            _data = data;
        }

        public object this[string name]
        {
            get { return _data[name]; }
        }
    }
}
