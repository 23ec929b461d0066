using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Each AppendPattern method returns a bool that callers need to check. Labels are appended one
    /// char at a time through their own two methods, separate from the patterns.
    /// </summary>
    interface IBarPatternWriter
    {
        bool AppendPattern505(string data505);
        bool AppendPattern93(string data93);
        void GuardBar(bool startEnd);
        bool AppendPatternS2(string dataS2);
        bool AppendPatternS(string dataS);
        bool AppendPatternS4(string dataS4);
        bool AppendPattern412(string data412);
        IEnumerable<BarPatternBuffer.BufferItem> Items { get; }

        void AppendLabel(char ch);
        void AppendChecksumLabel(char ch);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// The null defaults for dataSource and parameters are supplied at the call site from the
    /// delegate type. Methods or lambdas bound to the delegate must still handle null for both.
    /// </summary>
    delegate System.Data.IDbCommand DbCommandFactory(GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource = null, GrapeCity.Enterprise.Data.DataEngine.DataParameter[] parameters = null);
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IReportPartResolver
    {
        GrapeCity.ActiveReports.PageReportModel.ReportItem GetReportPartItem(GrapeCity.ActiveReports.PageReportModel.PartItem reportPartName);
        ResourceLocator ResourceLocator { get; }
        GrapeCity.ActiveReports.PageReportModel.Report Report { get; }
        GrapeCity.ActiveReports.PageReportModel.ReportPart GetReportPart(string reportPartName);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// IsValid, ValidationState and ErrorMessage are read-only, so Validate is the only member of
    /// this interface that can change them.
    /// </summary>
    interface IParameterValidator
    {
        void Validate(GrapeCity.ActiveReports.Core.Rendering.Internal.ValidationContext ctx);
        bool IsValid { get; }
        GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValidationError ValidationState { get; }
        string ErrorMessage { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IThemeIndexed
    {
        int ThemeIndex { get; }
    }
}
