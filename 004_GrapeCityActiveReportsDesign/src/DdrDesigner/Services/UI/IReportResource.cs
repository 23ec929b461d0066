/*
 * A report resource's name and path.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    internal interface IReportResource
    {
        string Name { get; }

        string Path { get; }
    }
}
