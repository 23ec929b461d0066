/*
 * Registers a Visual Studio command-group handler for CPS projects that uses the shared code-based
 * command handling with the "ArSectionReport" designer category.
 */
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common;
using Microsoft.VisualStudio.ProjectSystem;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
    [ExportCommandGroup("{5EFC7975-14BC-11CF-9B2B-00AA00573819}")]
    [AppliesTo("CPS")]
    public class ArCodeBasedCommandHandler : CodeBasedCommandHandler
    {
        protected override string DesignerCategory => "ArSectionReport";
    }
}
