using System;
using System.Data;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Data;
using Xunit;
using ParameterValue = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue;

namespace GrapeCity.Tests
{
    /// <summary>
    /// A page report's parameters as the engine resolves them: ParametersManagerBuilder builds the manager over the
    /// report's expression context (ExpressionContextBuilder, ReportEval), each parameter's default and valid values
    /// are evaluated or read from its data set (ParameterValueResolver, the data set's filter taking the value of the
    /// parameter it depends on) and checked (ParameterValidator); and the configuration chain (ReportingConfiguration,
    /// GlobalFonts, SettingsExtensions) and the report's theme (ThemeService) that the engine reads.
    /// </summary>
    public class EngparTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static ReportParametersManager Parameters(Action<Report> change = null)
        {
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null,
                new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar))).DeserializeRoot(new FileInfo(Path.Combine(DataFolder, "params.rdlx")));
            change?.Invoke(report);
            var cars = new DataTable();
            cars.Columns.Add("model");
            cars.Columns.Add("type");
            cars.Columns.Add("seats", typeof(int));
            cars.Rows.Add("A001", "Sedan", 5);
            cars.Rows.Add("A002", "Pickup truck", 2);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return ParametersManagerBuilder.CreateForReport(report, config, null);
        }

        [Fact]
        public void PageReportParameters_ResolveDefaultsAndValidValues()
        {
            var parameters = Parameters().Parameters;

            var seats = parameters["Seats"];
            Assert.Equal(2L, seats.CurrentValue);
            Assert.Equal(new[] { "Two", "Five" }, seats.ValidValues.Cast<ParameterValue>().Select(v => v.Label));
            Assert.Equal(ParameterValidationError.NoErrors, seats.ValidationState);

            var model = parameters["Model"];
            Assert.Equal("Car model", model.Prompt);
            Assert.Equal(new[] { "A001", "A002" }, model.ValidValues.Cast<ParameterValue>().Select(v => v.Value));
            Assert.Equal(new[] { "Sedan", "Pickup truck" }, model.ValidValues.Cast<ParameterValue>().Select(v => v.Label));
            Assert.Equal("A001", model.CurrentValue);
        }

        /// <summary>
        /// A value outside the valid values, or null for a non-nullable parameter, fails validation; a new value of
        /// the parameter that a data set's filter reads refreshes the valid values of the parameter built on it.
        /// </summary>
        [Fact]
        public void ParameterValues_AreValidatedAndRefreshDependents()
        {
            var parameters = Parameters().Parameters;
            var seats = parameters["Seats"];
            var model = parameters["Model"];

            seats.CurrentValue = 3L;
            Assert.Equal(ParameterValidationError.ParameterValueIsNotValid, seats.ValidationState);
            seats.CurrentValue = null;
            Assert.Equal(ParameterValidationError.NullValueAssignedToNonNullableParameter, seats.ValidationState);

            seats.CurrentValue = 5L;
            Assert.Equal(ParameterValidationError.NoErrors, seats.ValidationState);
            Assert.Equal(new[] { "A001" }, model.ValidValues.Cast<ParameterValue>().Select(v => v.Value));
            model.CurrentValue = "A002";
            Assert.Equal(ParameterValidationError.ParameterValueIsNotValid, model.ValidationState);
        }

        /// <summary>
        /// An integer too large for the 64-bit integer of an Integer parameter (ulong.MaxValue) is reported as not valid, for a
        /// single-value and for a multi-value parameter, rather than ending validation in an exception.
        /// </summary>
        [Fact]
        public void IntegerValueTooLargeForInt64_IsReportedNotValid()
        {
            var seats = Parameters().Parameters["Seats"];
            seats.CurrentValue = ulong.MaxValue;
            Assert.Equal(ParameterValidationError.ParameterValueIsNotValid, seats.ValidationState);

            var many = Parameters(report => report.ReportParameters.First(p => p.Name == "Seats").MultiValue = true).Parameters["Seats"];
            many.CurrentValue = new object[] { ulong.MaxValue };
            Assert.Equal(ParameterValidationError.ParameterValueIsNotValid, many.ValidationState);
        }

        /// <summary>
        /// Refreshing a nullable multi-value parameter's values keeps the values the caller has set instead of
        /// replacing them with an empty placeholder.
        /// </summary>
        [Fact]
        public void RefreshParameterValues_KeepsTheValuesTheCallerSet()
        {
            var seats = Parameters(report =>
            {
                var definition = report.ReportParameters.First(p => p.Name == "Seats");
                definition.MultiValue = true;
                definition.Nullable = true;
            }).Parameters["Seats"];
            seats.CurrentValue = new object[] { 5L };
            seats.RefreshParameterValues();
            Assert.Equal(new object[] { 5L }, seats.CurrentValue);
        }

        /// <summary>
        /// The configuration file beside the library reaches its users: its font folder and substitutes through
        /// GlobalFonts, its settings through SettingsExtensions (the line breaking that text layout reads).
        /// </summary>
        [Fact]
        public void ConfigurationFile_GivesGlobalFontsAndSettings()
        {
            Assert.Equal("DejaVu Serif", GlobalFonts.Fonts.GetFonts(new FontInfo("Report Font", 10))[0].FontFamilyName);
            Assert.Equal(GrapeCity.ActiveReports.Drawing.Core.LineBreakingAlgorithm.Legacy, SettingsExtensions.LineBreaking);
        }

        /// <summary>
        /// ThemeService evaluates a report's theme expression (ReportEval) and loads that theme through the report's
        /// resource locator.
        /// </summary>
        [Fact]
        public void ThemeService_LoadsTheThemeThatTheReportsExpressionNames()
        {
            var locator = new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator).DeserializeRoot(new FileInfo(Path.Combine(DataFolder, "params.rdlx")));
            report.ThemeUri = "=\"blue\" & \".rdlx-theme\"";

            ITheme theme = new ThemeService(report, locator);
            Assert.Equal("blue.rdlx-theme", theme.ThemeUri);
            Assert.Equal("#4F81BD", theme.Theme.Colors.Accent1);
        }

        /// <summary>
        /// ReportingConfiguration reads each setting from the ActiveReportsConfig sections, else from the older
        /// Extensions/appSettings sections, else from its defaults.
        /// </summary>
        [Fact]
        public void ReportingConfiguration_FallsBackToTheLegacySectionsThenToTheDefaults()
        {
            var legacy = new ReportingConfiguration(new Content("<Configuration><appSettings><add key='Key' value='Legacy' /></appSettings>"
                + "<Extensions><Data><Extension Name='OLD' Type='Old.Factory, Old' DisplayName='Old data' /></Data></Extensions></Configuration>"));
            Assert.Equal("Old data", legacy.DataProviders.Single(p => p.InvariantName == "OLD").HumanReadableName);
            Assert.Equal("Legacy", legacy.Settings["Key"]);
            Assert.Null(legacy.FontFactory);

            var none = new ReportingConfiguration(new Content(""));
            Assert.Contains(none.DataProviders, p => p.InvariantName == "CSV");
            Assert.Empty(none.Settings);
        }

        private sealed class Content : IConfigurationProvider
        {
            public Content(string xml) => Xml = xml;
            public string Xml { get; }
            string IConfigurationProvider.Content => Xml;
        }

        /// <summary>
        /// A prompt that names another parameter is evaluated while the manager is still being built, before the
        /// Parameters global has a manager to read; a default value that reads that global afterwards still gets it.
        /// </summary>
        [Fact]
        public void PromptNamingAnotherParameter_LeavesTheParametersGlobalWorking()
        {
            var title = new ReportParameter { Name = "Title", DataType = ReportParameterDataType.String, Prompt = "=\"Title for \" & Parameters!Seats.Value & \" seats\"", DefaultValue = new DefaultValue() };
            title.DefaultValue.Values.Add("=Parameters!Seats.Value & \" seats\"");

            var parameters = Parameters(report => report.ReportParameters.Add(title)).Parameters;

            Assert.Equal("2 seats", parameters["Title"].CurrentValue);
        }

        /// <summary>
        /// The evaluation context's parameters are built for a parameter with no default values and for one whose
        /// defaults have no valid-values list.
        /// </summary>
        [Fact]
        public void ParametersWithoutDefaultsOrValidValues_AreCreated()
        {
            var plain = new ReportParameter { Name = "Plain", DataType = ReportParameterDataType.String };
            var open = new ReportParameter { Name = "Open", DataType = ReportParameterDataType.String, DefaultValue = new DefaultValue(), ValidValues = null };
            open.DefaultValue.Values.Add("=\"x\"");

            var created = GrapeCity.ActiveReports.ReportsCore.Tools.ParametersHelper.CreateParameters(new[] { plain, open }, null);

            Assert.Equal(2, created.Count);
        }
    }
}
