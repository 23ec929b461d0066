/*
 * Builds a designer on the package's services and uses it only to run the designer's wizard-based
 * report creation.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;

using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    internal class ReportWizardService : Design.Designer
    {
        public ReportWizardService(IPackageService packageService)
            : base(packageService)
        {
        }

        /// <summary>
        /// The call goes through IARDesignerService. Settings are null from the item wizard and
        /// hold $projecttype$ from the project wizard.
        /// </summary>
        public object CreateReportWizard(NameValueCollection settings)
            => ((IARDesignerService)this).CreateReportviaWizard(settings);
    }
}
