/*
 * Declares one request-processing call that takes an adapted HTTP context and returns a boolean.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal interface IRequestHandler
    {
        bool ProcessRequest(HttpContextAdapter context);
    }
}
