/*
 * Exports a project editor provider for .NET projects that offers the ActiveReports code-based
 * designer. It plugs a designer category, a localized display name and a target type into the
 * shared code-based provider logic. The Order(20) attribute sets its ordering among the exported
 * editor providers.
 */
using System.ComponentModel.Composition;
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common;
using Microsoft.VisualStudio.ProjectSystem;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
    [Export(typeof(IProjectSpecificEditorProvider))]
    [AppliesTo(".NET")]
    [Order(20)]
    public class ArCodeBasedEditorProvider : CodeBasedEditorProvider
    {
        protected override string DesignerCategory => "ArSectionReport";
        protected override string DesignerDisplayName => Resources.CodeBasedDesignerDisplayName;
        /// <summary>
        /// The full name of SectionReport identifies the report type this designer handles.
        /// </summary>
        protected override string TypeName => typeof(GrapeCity.ActiveReports.SectionReport).FullName;
    }
}
