/*
 * Carries what a route handler receives: the request's context adapter and the route data found
 * for it, including the captured parameter values.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal class IRequestContext
    {
        public IRequestContext(
            HttpContextAdapter context,
            RouteData data)
        {
            HttpContext = context;
            RouteData = data;
        }

        public HttpContextAdapter HttpContext { get; }

        public RouteData RouteData { get; }
    }
}
