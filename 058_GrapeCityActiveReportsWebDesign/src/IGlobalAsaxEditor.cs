/*
 * Contract for editing a web project's Global.asax: reporting whether and where it and its
 * code-behind exist, inserting back-end initialization into a file's lines, or generating new
 * files for a namespace.
 */
namespace GrapeCity.ActiveReports.Web.Design
{
    internal interface IGlobalAsaxEditor
    {
        bool ExistsGlobalAsax { get; }
        string FullPathToGlobalAsax { get; }
        string FullPathToGlobalAsaxCodeBehind { get; }
        void AddBackEndInit(System.Collections.Generic.List<string> file);
        System.Collections.Generic.IEnumerable<string> GetNewGlobalAsaxCodeBehind(string projectNamespace);
        string GetNewGlobalAsax(string projectNamespace);
    }
}
