/*
 * Keeps routes in insertion order and does not check for duplicates. Matching returns the first
 * route that fits, so earlier Add calls take priority over later, overlapping ones.
 */
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal class RouteCollection : IEnumerable<Route>
    {
        public void Add(Route route)
        {
            _routes.Add(route);
        }

        public IEnumerator<Route> GetEnumerator()
        {
            return _routes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private readonly IList<Route> _routes = new List<Route>();
    }
}
