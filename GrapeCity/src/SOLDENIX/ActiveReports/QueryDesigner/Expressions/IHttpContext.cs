/*
 * Pairs a request abstraction with a response abstraction for one HTTP exchange.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal interface IHttpContext
    {
        IHttpRequest Request { get; }
        IHttpResponse Response { get; }
    }
}
