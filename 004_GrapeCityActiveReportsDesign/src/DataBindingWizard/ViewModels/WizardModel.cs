/*
 * Models the main report wizard's collected answers. ReportFromImageSettings carries the target
 * type, image path, single-row table option and OCR result for reports built from an image.
 * WizardModel adds a nested sub-model plus data source, connection, parameter, data set and sample
 * report choices as public fields. Its data region type always reads null, because the override
 * supplies only a getter.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class ReportFromImageSettings
    {
        public ReportFromImageReportType TargetReportType { get; set; }

        public string ImagePath { get; set; }

        public bool TableAsSingleRow { get; set; }

        public GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.ReportImageOcrResult ReportFromImageResult { get; set; }
    }

    internal class WizardModel
        : WizardBaseModel, IWizardModelContainer
    {
        public IWizardModel SubModel { get; set; }

        public DataSourceModel DataSource;
        public string ConnectionString;
        public bool IsIntegratedSecurity;
        public IEnumerable<ParameterViewModel> Parameters;
        public DataSetModel[] DataSets;

        public SampleReportDescriptor? SampleReport;
        public string ConnectionName;
        public ReportFromImageSettings ReportFromImageSettings;

        public override DataRegionType? DataRegionType => null;
    }
}
