/*
 * Loads one of the bundled sample reports into the designer. The descriptor chooses the sample and
 * the provider supplies its stream, which is closed once the designer has loaded it.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class SampleReportLoader : ReportLoaderBase
    {
        private SampleReportDescriptor? sampleReport;

        private ISampleReportsProvider sampleReportsProvider;

        public SampleReportLoader(SampleReportDescriptor? descriptor, ISampleReportsProvider provider, DataSourceWizardModel wizardModel) : base(wizardModel)
        {
            sampleReport = descriptor;
            sampleReportsProvider = provider;
        }

        internal override void Load(Designer designer)
        {
            // A missing descriptor or provider throws NullReferenceException with a resource
            // message instead of failing later.
            if (!sampleReport.HasValue || sampleReportsProvider == null)
            {
                throw new NullReferenceException(CommonResources.SampleReportNotSet);
            }

            using (Stream reportStream0 = sampleReportsProvider.GetReportStream(sampleReport.Value))
            {
                // The sample's Name goes with the stream and names the report in the designer.
                designer.LoadSampleReport(reportStream0, sampleReport.Value.Name);
            }
        }
    }
}
