/*
 * Starts the designer's wizard-based report creation, passing the "$projecttype$" value from the
 * given settings, or null when the collection or entry is absent.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class ReportWizardService : Design.Designer
    {
        public ReportWizardService(IPackageService packageService) : base(packageService) { }

        public object CreateReportWizard(NameValueCollection projectSettings)
        {
            var projectType = projectSettings?["$projecttype$"];
            
            return ((IARDesignerService)this).CreateReportviaWizard(projectType);
        }
    }
}
