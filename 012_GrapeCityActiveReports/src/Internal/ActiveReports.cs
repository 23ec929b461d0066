/*
 * Supports report expression evaluation with four pieces: a locale check that picks a blank report
 * definition template in inches or centimetres, a factory that wraps a page report in an
 * evaluation context, a provider of report facts for that context, and a lookup of resource text
 * by name. The context built by MakeContext answers the name "Parameters" itself through a
 * callback and forwards every other value lookup, call and fork to a core context. That core
 * context is built once, in the wrapper's constructor, from the report's theme service, resource
 * locator and a new information provider.
 */
namespace GrapeCity.ActiveReports.Internal {
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Rendering;
    using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
    using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;

    /// <summary>
    /// The metric choice is made once, in the constructor. When the platform is not Windows NT, or
    /// the native check throws, it falls back to metric.
    /// </summary>
    internal sealed class MetricLocaleFormat {
	    private readonly bool _isMetric;

	    internal MetricLocaleFormat()
	    {
		    // The kernel32 imports exist only on Windows, so other platforms skip the native call
		    // altogether.
		    if (!(Environment.OSVersion.Platform == PlatformID.Win32NT))
		    {
			    _isMetric = true;
			    return;
		    }
		    try
		    {
			    _isMetric = IsMetricSystem();
		    }
		    catch
		    {
			    _isMetric = true;
		    }
	    }

	    [DllImport("kernel32.dll", EntryPoint = "GetLocaleInfo")]
	    public static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);

	    [DllImport("kernel32.dll", EntryPoint = "GetUserDefaultLCID")]
	    public static extern uint GetUserDefaultLCID();

	    /// <summary>
	    /// Keeping this a separate, non-inlined call means errors from the native calls are raised
	    /// inside the constructor's try block.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private static bool IsMetricSystem()
	    {
		    uint LCType = GetUserDefaultLCID();
		    StringBuilder stringBuilder = new StringBuilder(10);
		    // A return of 0 means the call failed, so the managed RegionInfo answer is used
		    // instead. Under LOCALE_IMEASURE, Windows reports "0" for metric and "1" for U.S.
		    // measurement.
		    if (GetLocaleInfo(LCType, 13u, stringBuilder, stringBuilder.Capacity) == 0)
		    {
			    return RegionInfo.CurrentRegion.IsMetric;
		    }
		    return stringBuilder.ToString() == "0";
	    }

	    internal string DefaultRdlFormat
	    {
		    get
		    {
			    // Both templates have one {0} slot just before the closing Report tag, where
			    // callers can insert extra elements with string.Format.
			    if (!_isMetric)
			    {
				    return defaultRdlFormatInch;
			    }
			    return defaultRdlFormatCm;
		    }
	    }

	    /// <summary>
	    /// The same value is passed as the literal 13u in IsMetricSystem.
	    /// </summary>
	    private const int LOCALE_IMEASURE = 13;

	    private const string defaultRdlFormatInch = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n\t<Width>6.5in</Width>\r\n\t<Body>\r\n\t\t<Height>2in</Height>\r\n\t</Body>\r\n{0}</Report>";

	    private const string defaultRdlFormatCm = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n\t<Width>16cm</Width>\r\n\t<Body>\r\n\t\t<Height>5cm</Height>\r\n\t</Body>\r\n{0}</Report>";
    }

    internal class EvaluationContextFactory {
	    /// <summary>
	    /// The closure allows a null report, but the constructor throws ArgumentException for one,
	    /// so a null report fails at once.
	    /// </summary>
	    public static IEvaluationContext MakeContext(PageReport pageReport)
	    {
		    Func<GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters> getParameters = () =>
		    {
			    if (pageReport == null)
			    {
				    return new GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters();
			    }
			    return ReportsCore.Tools.ParametersHelper.CreateParameters(pageReport.Report.ReportParameters, pageReport.Report.DataSets);
		    };
		    return new ReportEvaluationContext(pageReport, getParameters);
	    }

	    internal sealed class ReportEvaluationContext : IEvaluationContext, IExpressionContext, IDynamicObject {
		    public ReportEvaluationContext(PageReport pageReport, Func<GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters> getParameters)
		    {
			    if (pageReport == null)
			    {
				    throw new ArgumentException("pageReport");
			    }
			    _getParameters = getParameters ?? throw new ArgumentException("getParameters");
			    // Built once per wrapper. The new information provider records its ExecutionTime
			    // at this moment, so every evaluation through this context shares that timestamp.
			    _coreEvaluationContext = ReportEval.MakeContext(pageReport.Report, pageReport.ThemeService, new ReportInformationProvider(pageReport), pageReport.ResourceLocator, null, 0, null);
		    }

		    public global::System.Globalization.CultureInfo Culture {
			    get {
				    return ((IExpressionContext)_coreEvaluationContext).Culture;
			    }
		    }

		    public IEvaluationContext Fork(RenderingContext renderingContext)
		    {
			    if (_coreEvaluationContext == null)
			    {
				    throw new ArgumentException("_coreEvaluationContext");
			    }
			    return _coreEvaluationContext.Fork(renderingContext);
		    }

		    public object GetValue(string name)
		    {
			    // The comparison is exact and case-sensitive: "Parameters" is answered here, while
			    // "parameters" is passed to the core context.
			    if (name != ParametersKey)
			    {
				    if (_coreEvaluationContext == null)
				    {
					    throw new ArgumentException("_coreEvaluationContext");
				    }
				    return ((IDynamicObject)_coreEvaluationContext).GetValue(name);
			    }
			    // The callback runs on every read, so parameters are rebuilt from the report each
			    // time. A null result is replaced by an empty collection, so callers never get
			    // null.
			    GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters parameters = _getParameters?.Invoke();
			    if (parameters == null)
			    {
				    parameters = new GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters(new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection());
			    }
			    return parameters;
		    }

		    public object Invoke(string name, object[] args)
		    {
			    if (_coreEvaluationContext == null)
			    {
				    throw new ArgumentException("_coreEvaluationContext");
			    }
			    return ((IDynamicObject)_coreEvaluationContext).Invoke(name, args);
		    }
		    private IEvaluationContext _coreEvaluationContext;

		    private Func<GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters> _getParameters;

		    private const string ParametersKey = "Parameters";
	    }

	    private class ReportInformationProvider : IReportInformationService {
		    public ReportInformationProvider(PageReport pageReport) {
			    _pageReport = pageReport;
			    ExecutionTime = DateTime.Now;
		    }

		    private PageReport _pageReport;

		    public DateTime ExecutionTime { get; set; }

		    /// <summary>
		    /// No user identity is available here, so UserID is always the empty string.
		    /// </summary>
		    public string UserID { get { return ""; } }

		    public string Language { get { return (string) _pageReport.Report.Language; } }

		    public string ReportFolder { get { return _pageReport.ReportFolder; } }

		    public string ReportName { get { return _pageReport.ReportName; } }
	    }
    }

		internal class LocalizedTextProvider : ILocalizedTextService {
			public LocalizedTextProvider(ErrorsRenderingMode errorsRenderingMode)
			{
				_errorsRenderingMode = errorsRenderingMode;
			}

			public string GetLocalizedText(string resourceName)
			{
				// When the errors mode is the enum's default value, the expression-error message
				// becomes empty text. Every other name is read by reflection from a static
				// non-public property of CoreResources.
				if (resourceName == "ExpressionEvaluationErrorMessage" && _errorsRenderingMode == default(ErrorsRenderingMode))
				{
					return string.Empty;
				}
				object value = typeof(CoreResources).GetProperty(resourceName, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null, null);
				if (value == null)
				{
					// Null is returned when the property's value itself is null.
					return null;
				}
				return value.ToString();
			}
			private readonly ErrorsRenderingMode _errorsRenderingMode;
		}
}
