/*
 * Shows a modal new-report dialog on a service container built over the caller's provider, then
 * turns the dialog's outcome into a report object. CreateReport registers default services through
 * AddServices, and Run builds the wizard view model from the configured data providers, the
 * optional image analyzer and the sample-report setting. Run then shows the form and reads the
 * outcome back through DataBindingProcessor. A new section report gets a detail section and a
 * follow-up data source dialog, while a generated or sample page report is loaded from a stream.
 * Cancel and any other outcome give null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.AI.Contracts;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
    /// <summary>
    /// New report wizard.
    /// </summary>
    public static class ReportWizard
    {
        /// <summary>
        /// Configuration key read in Run; the sample-report option is offered only when this
        /// setting parses as true and an ISampleReportsProvider is registered.
        /// </summary>
        private const string EnableSampleReportOptionForReportWizardKey = "EnableSampleReportsForReportWizard";

        /// <summary>
        /// Runs new report wizard.
        /// </summary>
        [Browsable(false)]
        public static object CreateReport(IServiceProvider serviceProvider, string projectType)
        {
            // Lookups this container can't answer fall back to serviceProvider. Because
            // AddServices passes promote as true, the added services are pushed up to that parent
            // whenever it is itself a service container.
            var serviceContainer = new ServiceContainer(serviceProvider);
            AddServices(serviceContainer);
            // Design.Tools and Win.Internal both hold these helpers (the same code): the call names one.
            Win.Internal.ServiceProviderExtensions.EnsureService<GrapeCity.ActiveReports.ResourceLocator>(serviceContainer, () => new DefaultResourceLocator());
            serviceContainer.EnsureDataServices();

            // Run returns Cancel when there is no IUIService or the dialog isn't confirmed; no
            // case below matches Cancel, so CreateReport returns null.
            var reportResult = Run(serviceContainer, projectType);
            switch (reportResult)
            {
                case DataBindingProcessor.WizardResult.NewSectionReport:
                    {
                        // The section report starts with one named detail section, and
                        // InsertPageHF is then applied to the section list before the user is
                        // asked for a data source.
                        var sectionReport = new SectionReport { CompatibilityMode = CompatibilityModes.CrossPlatform };
                        sectionReport.Sections.Add(new Detail { Name = CommonResources.DefaultSectionReportDetailName });
                        sectionReport.Sections.InsertPageHF();
                        // The report is returned even when the data source dialog is cancelled; it
                        // is then left without a new data source.
                        RunDataWizard(sectionReport, serviceContainer);
                        return sectionReport;
                    }
                case DataBindingProcessor.WizardResult.NewPageReport pageReportData:
                    {
                        // GetData supplies the report definition as bytes. The reader decodes them
                        // with its default UTF-8 encoding unless a byte order mark says otherwise,
                        // and the usings dispose both streams once Load has run.
                        using var memstrm = new MemoryStream(pageReportData.GetData());
                        using var reader = new StreamReader(memstrm);
                        var report = new PageReport();
                        report.Load(reader);
                        return report;
                    }
                case DataBindingProcessor.WizardResult.SampleReport result:
                    {
                        var report = new PageReport();
                        // The sample's stream is owned by the reader, so the using disposes it
                        // after Load.
                        using var reader = new StreamReader(result.GetReportStream());
                        report.Load(reader);
                        return report;
                    }
            }

            // Reached for Cancel and for any result type not matched above.
            return null;
        }

        /// <summary>
        /// Runs new report wizard.
        /// </summary>
        private static DataBindingProcessor.WizardResult Run(IServiceProvider serviceProvider, string projectType)
        {
            // Without a UI service no dialog can be shown, so the wizard reports Cancel.
            if (!(serviceProvider.GetService(typeof(IUIService)) is IUIService uiService))
            {
                return DataBindingProcessor.WizardResult.Cancel.Instance;
            }
            // A registered IPackageService marks the host as the report application. Page-report
            // mode needs that host and a non-null projectType together.
            var isReportApp = Win.Internal.ServiceProviderExtensions.FindService<IPackageService>(serviceProvider) != null;
            // Design configuration is preferred; when it isn't an IConfigurationManager, the
            // general configuration manager is used instead.
            var defConfig = GlobalServices.Instance.EnsureDesignConfiguration(null) as GrapeCity.ActiveReports.Configuration.IConfigurationManager ?? GlobalServices.Instance.EnsureConfigurationManager(null);

            var services = new ReportWizardService(serviceProvider, defConfig.DataProviders, false);
            // True only when an OCR analyzer was registered, which AddServices does only if one
            // could be loaded.
            var imgService = serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.IOcrReportImageAnalyzer)) is GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.IOcrReportImageAnalyzer;
            var forPageReport = isReportApp && projectType != null;
            // allowCustom is always true here, and programmatic is the inverse of page-report
            // mode. Example: in the report app with projectType set, forPageReport is true, so
            // programmatic is false and the Object source is filtered out.
            var dataSources = DescribeDataSources(defConfig.DataProviders, services, true, !forPageReport);
            // A missing or non-boolean value leaves sampleReportSettingExists false, which turns
            // samples off whatever the parsed value is.
            var sampleReportSettingExists = bool.TryParse(defConfig.Settings[EnableSampleReportOptionForReportWizardKey], out var isSampleReportSettingEnabled);
            var isSampleReportEnabled = sampleReportSettingExists && isSampleReportSettingEnabled &&
                                        serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ISampleReportsProvider)) != null;

            var newReportVm = WizardViewModelFactory.CreateNewReportWizardViewModel(services, dataSources, !forPageReport, imgService, isSampleReportEnabled);

            var manager = services.WizardManager;
            // The form is given this same manager, and GetResult reads the final wizard state back
            // from it after the dialog closes.
            manager.AddViewModel(newReportVm);

            var form = new Views.DataBindingWizard(manager, new Views.DataWizardUiFactory(serviceProvider))
            {
                StartPosition = FormStartPosition.CenterParent,
            };
            // Any dialog result other than OK, including closing the window, yields Cancel.
            if (uiService.ShowDialog(form) != DialogResult.OK)
            {
                return DataBindingProcessor.WizardResult.Cancel.Instance;
            }

            return DataBindingProcessor.GetResult(manager, services);
        }

        private static void RunDataWizard(SectionReport sectionReport, IServiceProvider serviceProvider)
        {
            // Requires serviceProvider to expose an IServiceContainer. The DI container inside it
            // may be absent, in which case the credentials service is null.
            var credentialsService = ((serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer)
               .GetService(typeof(IDIContainer)) as IDIContainer)
               ?.GetRequiredService<CredentialsService>();

            // Used below without a check; CreateReport only reaches here after Run has found an
            // IUIService on the same container.
            var uiService = serviceProvider.GetService(typeof(IUIService)) as IUIService;

            using (var dialog = new DatasourceDialog(sectionReport, uiService, false, credentialsService, serviceProvider))
            {
                dialog.Text = CommonResources.REPORTDATASOURCETITLE;
                dialog.DataSource = sectionReport.DataSource;
                if (uiService.ShowDialog(dialog) == DialogResult.OK)
                {
                    // DataMember is cleared before the new DataSource is set, so a member name
                    // from the previous source is not left in place.
                    TypeDescriptor.GetProperties(sectionReport)["DataMember"].SetValue(sectionReport, null);
                    TypeDescriptor.GetProperties(sectionReport)["DataSource"].SetValue(sectionReport, dialog.DataSource);
                }
            }
        }

        /// <summary>
        /// Keeps a known provider only when some configured provider has the same invariant name
        /// and the entry is Custom, Object or has a factory that GetFactory returns without error.
        /// A Custom-category entry also needs allowCustom, and the Object type also needs
        /// programmatic. The kept entries stay in KnownProviders order; for example, a configured
        /// MYSQL provider whose factory lookup throws is dropped.
        /// </summary>
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "<Pending>")]
        internal static DataBindingWizard.DataSourceDescriptor[] DescribeDataSources(IList<GrapeCity.ActiveReports.Configuration.DataProviderInfo> providers, IReportWizardService services, bool allowCustom, bool programmatic)
        {
            return DataBindingWizard.DataSourceDescriptor.KnownProviders
                .Where(x => providers.Any(dp => dp.InvariantName == x.Provider) &&
                            ((x.Type == DataBindingWizard.DataSources.Custom ||
                              x.Type == DataBindingWizard.DataSources.Object ||
                              HasFactory(services, x.Provider)) &&
                             (allowCustom ||
                              x.Category != Configuration.DataSourceType.Custom) &&
                             (programmatic ||
                              !(x.Type == DataBindingWizard.DataSources.Object))))
                .ToArray();
        }

        /// <summary>
        /// Any exception from the factory lookup counts as no factory, so one failing lookup hides
        /// that source instead of failing the whole list.
        /// </summary>
        private static bool HasFactory(IReportWizardService services, string providerName)
        {
            try
            {
                return services.GetFactory(providerName) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Registers default sample reports, a colors provider, an AI data regions cache and, when
        /// one loads, the OCR analyzer, each with promote set to true.
        /// </summary>
        internal static void AddServices(IServiceContainer hostingServiceContainer)
        {
            // A registered report colors provider is taken as proof this ran before on the
            // container, so services are not added twice.
            if (hostingServiceContainer.GetService(typeof(IReportColorsProvider)) != null)
            {
                return;
            }

            // Sample reports are looked up in a resource-named folder next to the executing
            // assembly's file.
            var defaultSampleReportsProvider = new DefaultSampleReportsProvider(Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                CommonResources.SampleReportsFolderName));
            hostingServiceContainer.AddService(typeof(ISampleReportsProvider), defaultSampleReportsProvider, true);

            var themeCatalog = new DefaultReportColorsProvider();
            hostingServiceContainer.AddService(typeof(IReportColorsProvider), themeCatalog, true);

            var dataRegionsCache = new Services.Caches.AIDataRegionsCache();
            hostingServiceContainer.AddService(typeof(Services.Caches.IAIDataRegionsCache), dataRegionsCache, true);

            //Add AI service
            var analyzer = OcrAnalyzerLoader.LoadAnalyzer();
            // LoadAnalyzer may return null; no analyzer is registered then, and Run passes false
            // for image support.
            if (analyzer != null)
            {
                hostingServiceContainer.AddService(typeof(GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.IOcrReportImageAnalyzer), analyzer, true);
            }
        }
    }
}
