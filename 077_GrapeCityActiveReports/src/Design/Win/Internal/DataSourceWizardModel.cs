/*
 * Holds the results of a data source wizard in public fields that the wizard steps fill in.
 * SubModel holds a further wizard model alongside these settings.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataSourceWizardModel : WizardModelBase, IChainedReportWizardModel, IReportWizardModel
    {
        public DataSourceDescriptor DataSource;
        public string ConnectionString;
        public bool IsIntegratedSecurity;
        public IEnumerable<ParameterViewModel2> Parameters;
        public DataSetNode[] DataSets;
        public string ProjectType;
        public SampleReportDescriptor? SampleReport;
        public string ConnectionName;
        public IReportWizardModel SubModel { get; set; }
    }
}
