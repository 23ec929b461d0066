/*
 * Settings collected by the data binding wizard. They extend the report wizard settings with the
 * data source, connection, parameters, data sets, sample report and report-from-image choices.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataBindingSettings : ReportWizardSettings, IDataBindingModel
	{
		public DataRegionModel? SubModel { get; set; }

		/// <summary>
		/// This getter-only override always reads null, whatever was assigned through the base
		/// setter.
		/// </summary>
		public override DataRegionType? DataRegionType => null;

		public DataSourceInfo DataSource;
		public string? ConnectionString;
		public bool IsIntegratedSecurity;
		public IEnumerable<ParameterItem>? Parameters;
		public DataSetDefinition[]? DataSets;
		public SampleReportDescriptor? SampleReport;
		public string? ConnectionName;
		public ReportFromImageOptions? ReportFromImageSettings;
	}

	/// <summary>
	/// Options for building a report from an image: the target type, the image path, whether tables
	/// use a single row, and the recognition result.
	/// </summary>
	internal class ReportFromImageOptions
	{
		public ReportFromImageReportType TargetReportType { get; set; }
		public string? ImagePath { get; set; }
		public bool TableAsSingleRow { get; set; }
		public ReportImageOcrResult? ReportFromImageResult { get; set; }
	}
}
