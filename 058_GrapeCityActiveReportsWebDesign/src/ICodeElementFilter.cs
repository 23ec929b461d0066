/*
 * Defines a predicate that decides whether a Visual Studio code model element passes a filter.
 */
namespace GrapeCity.ActiveReports.Web.Design
{
    internal interface ICodeElementFilter
    {
        bool MatchFilter(EnvDTE.CodeElement codeElement);
    }
}
