/*
 * Builds the named-value contexts that report expressions are evaluated against, compiles and runs
 * those expressions, and rewrites dataset query text by putting evaluated parameter values into
 * it. MakeContext creates an EvaluationContext that holds the report globals, mostly as lazily
 * built values. The same context resolves built-in functions such as ColorScale3 or MapPoint and
 * hands unknown names and functions to an optional custom "Code" object. Fork copies a context and
 * swaps in page-specific Globals, ReportItems and Theme. When DataSets is first read, each
 * dataset's command text goes through a provider-specific CommandTextProcessor chosen by the data
 * source's provider name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Layout;
using GlobalDataTypes = GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
using Expr=GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using IExpressionContext = global::GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.IExpressionContext;

namespace GrapeCity.ActiveReports.Core.Rendering
{
    using ParameterCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection;
    // Static helper methods for evaluation of expressions and report element properties.
    public static class ReportEval
    {
        /// <summary>
        /// Service wrapper that holds only the application context; every Evaluate call builds a
        /// fresh evaluation context from it.
        /// </summary>
        private sealed class ExpressionEvaluator : IExpressionEvaluatorService
        {
            private readonly IExpressionContext _appContext;
            public ExpressionEvaluator(IExpressionContext appContext)
            {
                _appContext = appContext;
            }

            public object Evaluate(ExpressionInfo exInfo)
            {
                // The expression is compiled on each call into a function of an evaluation
                // context, and its result is converted to a CLR object with ToObject.
                return GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.Compile(exInfo)(Eval.CreateContext(_appContext)).ToObject();
            }

            public bool IsValid(ExpressionInfo exInfo)
            {
                return exInfo.IsValid();
            }
        }

        /// <summary>
        /// Creates function that performs expression info evaluation with the provided context and returns the result as CLR object
        /// </summary>
        public static Func<ExpressionInfo, object> MakeEvalFunc(IExpressionContext context)
        {
            // The closure captures the context, and every call goes through Evaluate, so a null
            // expression yields null here as well.
            return a => Evaluate(a, context);
        }
        
        /// <summary>
        /// evaluates expression info with the provided context and returns the result as CLR object
        /// </summary>
        public static object Evaluate(ExpressionInfo expr, IExpressionContext context)
        {
            // A missing expression gives null without compiling anything; for example,
            // CreateTheme's cast then gives a null URI.
            if (expr == null)
            {
                return null;
            }

            return Eval.Compile(expr)(Eval.CreateContext(context)).ToObject();
        }

        public static IExpressionEvaluatorService MakeEvaluator(IExpressionContext appContext)
        {
            return new ExpressionEvaluator(appContext);
        }

        /// <summary>
        /// Resolves the report's global names (Parameters, Globals, User, ReportItems, Code, Theme,
        /// DataSources, DataSets) and built-in functions; any name or function it does not know
        /// goes to the custom code object, if there is one.
        /// </summary>
        private sealed class EvaluationContext : IEvaluationContext, IExpressionContext, IDynamicObject, IThemeIndexed
        {
            /// <summary>
            /// Stays null unless the custom fields include a "Code" entry; GetValue and Invoke then
            /// return null for unknown names.
            /// </summary>
            private readonly Lazy<Object> _customCode;
            private readonly IPageInformationService _pageInfo;
            private readonly IDictionary<string, object> _contextValues;
            /// <summary>
            /// Keeps the report and theme service from construction, so Fork can build a Theme for
            /// another theme index without holding them as fields.
            /// </summary>
            private readonly Func<int, IEvaluationContext, Lazy<object>> _forkTheme;

            public EvaluationContext(
                Report report = null,
                Lazy<GlobalDataTypes.Parameters> parameters = null,
                ThemeService themeService = null,
                int themeIndex = 0,
                GlobalDataTypes.DataSources dataSources = null,
                GlobalDataTypes.DataSets dataSets = null,
                IPageInformationService pageInfo = null,
                CultureInfo culture = null,
                GlobalDataTypes.Globals globals = null,
                GlobalDataTypes.User user = null,
                GlobalDataTypes.ReportItems reportItems = null,
                IReadOnlyDictionary<string, object> customContextFields = null)
            {
                ThemeIndex = themeIndex;
                if (customContextFields != null)
                {
                    if (customContextFields.ContainsKey("Code"))
                    {
                        // An existing Lazy<object> is reused so the code object is still built on
                        // demand; any other value is wrapped, and the dictionary is read again on
                        // first access.
                        _customCode = customContextFields["Code"] as Lazy<object> ?? new Lazy<object>(() => customContextFields["Code"]);
                    }
                }
                _pageInfo = pageInfo;
                Culture = culture;

                _forkTheme = (t, newC) => CreateTheme(report, themeService, t, newC);
                // The theme is given this context so that the theme URI expression can refer to
                // the other context values.
                var theme = CreateTheme(report, themeService, themeIndex, this);
                var ds = new Lazy<object>(() =>
                {
                    // Data sources that are passed in take precedence; with neither these nor a
                    // report, the result is null.
                    if (dataSources != null || report == null) return dataSources;

                    return new GlobalDataTypes.DataSources
                    {
                        AllDataSources = report.DataSources.Select(d =>
                            new GlobalDataTypes.DataSource {
                                Name = d.Name,
                                DataProvider = d.ConnectionProperties?.DataProvider,
                                DataSourceReference = d.DataSourceReference
                            }).ToList()
                    };
                });
                var defs = new Lazy<object>(() =>
                {
                    // As with DataSources, datasets that are passed in win, and without a report
                    // the value is null.
                    if (dataSets != null || report == null) return dataSets;

                    // Copied to an array once, so the data-source lookup for each dataset does not
                    // enumerate the report again.
                    var reportDataSources = report.DataSources.ToArray();

                    return new GlobalDataTypes.DataSets
                    {
                        AllDataSets = report.DataSets.Select(
                            dataSet => CreateDataSet(dataSet, reportDataSources, this)
                        ).ToList()
                    };
                });

                // Keys are case-insensitive, so "parameters" resolves the same entry. With
                // PublicationOnly, concurrent first reads may each run the factory, but only one
                // result is kept. Missing parameters become an empty collection.
                _contextValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    { "Parameters", new Lazy<object>(() => parameters?.Value ?? new GlobalDataTypes.Parameters(new ParameterCollection()), System.Threading.LazyThreadSafetyMode.PublicationOnly) },
                    { "Globals", globals },
                    { "User", user },
                    { "ReportItems", reportItems },
                    { "Code", _customCode },
                    { "Theme", theme },
                    { "DataSources", ds },
                    { "DataSets", defs },
                };
                // Custom fields are added after the built-ins, so a custom key equal to a built-in
                // name (compared case-insensitively, for example "globals") makes Add throw.
                // "Code" is skipped because the constructor already stored it in _customCode.
                if (customContextFields != null)
                {
                    foreach (var data in customContextFields)
                    {
                        if (data.Key == "Code")
                        {
                            continue;
                        }
                        _contextValues.Add(data);
                    }
                }
            }

            private static Lazy<object> CreateTheme(Report report, ThemeService themeService, int themeIndex, IEvaluationContext context)
            {
                return new Lazy<object>(() =>
                {
                    // A missing report or theme service, or an index at or past the theme count,
                    // gives a null Theme. For example, with 2 themes, index 2 gives null.
                    if (report == null || themeService == null || themeIndex >= report.Themes.Count)
                    {
                        return null;
                    }

                    // Each theme entry is an expression whose string result is the URI that the
                    // theme service loads.
                    var uri = (string)Evaluate(report.Themes[themeIndex], context);
                    return new ThemeAccessor(themeService.LoadTheme(uri));
                });
            }

            public CultureInfo Culture { get; }

            private EvaluationContext(EvaluationContext template, RenderingContext renderingContext)
            {
                // Copies every entry and then replaces only the page-dependent ones. The Lazy
                // instances for Parameters, DataSources, DataSets and Code are shared, so they are
                // built once for the template and all its forks.
                _contextValues = new Dictionary<string, object>(template._contextValues, StringComparer.OrdinalIgnoreCase)
                {
                    ["Globals"] = ((GlobalDataTypes.Globals)template._contextValues["Globals"]).Fork(renderingContext.PageInfo),
                    ["ReportItems"] = new GlobalDataTypes.ReportItems(renderingContext.PageInfo, renderingContext.LayoutArea, renderingContext.ColumnItems),
                    ["Theme"] = template._forkTheme(renderingContext.ThemeIndex, this)
                };

                _pageInfo = renderingContext.PageInfo;
                _customCode = template._customCode;
                _forkTheme = template._forkTheme;
                Culture = template.Culture;
                ThemeIndex = renderingContext.ThemeIndex;
            }

            public IEvaluationContext Fork(RenderingContext renderingContext)
            {
                // A null rendering context is rejected before the copy starts, because the copy
                // constructor reads from it straight away.
                return new EvaluationContext(this, renderingContext ?? throw new ArgumentNullException(nameof(renderingContext)));
            }

            public object GetValue(string name)
            {
                object value;
                if (_contextValues.TryGetValue(name, out value))
                {
                    // Lazy entries are unwrapped on read, so callers get the value, and the first
                    // read runs the factory.
                    return value is Lazy<object> lazy ? lazy.Value : value;
                }
                else
                {
                    // Unknown names go to the custom code only if that object implements
                    // IDynamicObject; otherwise the result is null.
                    return ((_customCode?.Value) as IDynamicObject)?.GetValue(name);
                }
            }

            public object Invoke(string method, object[] args)
            {
                // Built-in names are compared case-insensitively. Both running aggregates need the
                // concrete PageInformationProvider; with any other page service they return null.
                if (string.Equals(method, "CumulativeTotal", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(method, "RunningValue", StringComparison.OrdinalIgnoreCase))
                {
                    var pageInformationProvider = _pageInfo as PageInformationProvider;
                    return pageInformationProvider == null ? null : AggregateCalculator.Calculate(pageInformationProvider, args);
                }
                else if (string.Equals(method, "IconSet", StringComparison.OrdinalIgnoreCase))
                {
                    // The visualizer functions return a DataVisualizerInfo that holds the raw
                    // arguments, without wrapping it in a Variant.
                    return new DataVisualizerInfo(DataVisualizerType.IconSet, args);
                }
                else if (string.Equals(method, "RangeBar", StringComparison.OrdinalIgnoreCase))
                {
                    return new DataVisualizerInfo(DataVisualizerType.RangeBar, args);
                }
                else if (string.Equals(method, "RangeBarProgress", StringComparison.OrdinalIgnoreCase))
                {
                    return new DataVisualizerInfo(DataVisualizerType.RangeBarProgress, args);
                }
                else if (string.Equals(method, "DataBar", StringComparison.OrdinalIgnoreCase))
                {
                    return new DataVisualizerInfo(DataVisualizerType.DataBar, args);
                }
                else if (string.Equals(method, "Gradient", StringComparison.OrdinalIgnoreCase))
                {
                    return new DataVisualizerInfo(DataVisualizerType.Gradient, args);
                }
                else if (string.Equals(method, "Hatch", StringComparison.OrdinalIgnoreCase))
                {
                    return new DataVisualizerInfo(DataVisualizerType.Hatch, args);
                }
                else if (string.Equals(method, "ColorScale3", StringComparison.OrdinalIgnoreCase))
                {
                    // Needs exactly 7 arguments: three numbers, then three color strings. Any
                    // other count gives "Transparent". Numbers that cannot be parsed count as 0,
                    // while a non-string color argument makes the cast throw.
                    return Variant.FromObject(args.Length == 7
                        ? ColorScaleBuilder.GetColorScale3(ConvertToDoubleOrDefault(args[0]), ConvertToDoubleOrDefault(args[1]), ConvertToDoubleOrDefault(args[2]),
                            ConvertToDoubleOrDefault(args[3]), (string)args[4], (string)args[5], (string)args[6])
                        : "Transparent");
                }
                else if (string.Equals(method, "ColorScale2", StringComparison.OrdinalIgnoreCase))
                {
                    // Two-color form: exactly 5 arguments (three numbers, two colors); otherwise
                    // "Transparent".
                    return Variant.FromObject(args.Length == 5
                        ? ColorScaleBuilder.GetColorScale2(ConvertToDoubleOrDefault(args[0]), ConvertToDoubleOrDefault(args[1]), ConvertToDoubleOrDefault(args[2]),
                            (string)args[3], (string)args[4])
                        : "Transparent");
                }
                else if (string.Equals(method, "GetFields", StringComparison.OrdinalIgnoreCase))
                {
                    // Each argument must be a data-engine Field; its name and value are copied
                    // into the report's Fields type.
                    return Variant.FromObject(new GlobalDataTypes.Fields() {
                        AllFields = ((IEnumerable)args).Cast<global::GrapeCity.Data.DataEngine.Functions2.Field>().Select(ch => new GlobalDataTypes.Field {
                            Name = ch.Name,
                            Value = ch.Value
                        } ).ToArray()
                    });
                }
                else if (string.Equals(method, "MapPoint", StringComparison.OrdinalIgnoreCase))
                {
                    double doubleLat, doubleLong;
                    // Parsed from the text form with the invariant culture; a failed parse leaves
                    // 0, so "12.5" gives 12.5 and "abc" gives 0.
                    double.TryParse(args[0].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out doubleLat);
                    double.TryParse(args[1].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out doubleLong);
                    // The arguments arrive as latitude then longitude, but GeoPoint is built with
                    // longitude first.
                    return Variant.FromObject(new GeoPoint(doubleLong, doubleLat));
                }
                else if (string.Equals(method, "Quarter", StringComparison.OrdinalIgnoreCase) && args.Length == 1)
                {                    
                    // The date is parsed from the argument's string form with the current culture;
                    // text that cannot be parsed gives Variant.Null.
                    if (!DateTime.TryParse(args[0].ToString(), out var date))
                    {
                        return Variant.Null;
                    }

                    return Variant.FromObject(date.GetQuarter());                    
                }
                else if (string.Equals(method, "QuarterName", StringComparison.OrdinalIgnoreCase) && args.Length == 1)
                {
                    // Parsed in the same way as Quarter, but the name is formatted with this
                    // context's report culture.
                    return DateTime.TryParse(args[0].ToString(), out var date) ?
                        Variant.FromObject(date.GetQuarterName(Culture)) : Variant.Null;                    
                }
                else
                {
                    // Every other function goes to the custom code; without a dynamic code object
                    // the result is null.
                    return (_customCode?.Value as IDynamicObject)?.Invoke(method, args);
                }
            }

            private static double ConvertToDoubleOrDefault(object o)
            {
                // Null or text that cannot be parsed gives 0.0. Unlike MapPoint, parsing uses the
                // current culture, so "1,5" may read differently depending on the machine.
                return (o != null && double.TryParse(o.ToString(), out var res)) ? res : 0.0;
            }

            /// <summary>
            /// The rewritten command text is set only when the query's data source name matches a
            /// report data source, compared case-insensitively; otherwise only the name and raw
            /// text are filled in.
            /// </summary>
            private static GlobalDataTypes.DataSet CreateDataSet(IDataSet ds, DataSource[] reportDataSources, IEvaluationContext context)
            {
                var set = new GlobalDataTypes.DataSet {
                    Name = ds.Name,
                    CommandText = (string)ds.Query.CommandText
                };
                var reportDataSource = reportDataSources.FirstOrDefault(by => string.Equals(by.Name, ds.Query.DataSourceName, StringComparison.OrdinalIgnoreCase));
                if (reportDataSource == null)
                {
                    return set;
                }

                // The command text is reduced to a constant string first, then rewritten by the
                // processor for that source's provider.
                set.RewrittenCommandText = ReportEval.GenerateRewrittenCommandText(reportDataSource.ConnectionProperties?.DataProvider, (string)ds.Query.CommandText.EvalConst(false), ds.Query.QueryParameters, context);
                return set;
            }

            public int ThemeIndex { get; }
        }

        /// <summary>
        /// Context without a report: there is no theme service or report, so Theme, DataSources and
        /// DataSets resolve to null. reportInfo must not be null, because its members are read
        /// directly.
        /// </summary>
        public static IEvaluationContext MakeContext(IReportInformationService reportInfo, IPageInformationService pageInfo,
            IReadOnlyDictionary<string, object> customContext = null, Lazy<GlobalDataTypes.Parameters> parameters = null)
        {
            Lazy<GlobalDataTypes.Parameters> _parameters = parameters;
            int _themeIndex = 0;
            GlobalDataTypes.Globals _globals = new GlobalDataTypes.Globals(reportInfo, pageInfo);
            GlobalDataTypes.User _user = new GlobalDataTypes.User(reportInfo.UserID, reportInfo.Language);
            // ReportItems here has page info only, with no layout area or column items; Fork
            // supplies those per page.
            GlobalDataTypes.ReportItems _reportItems = new GlobalDataTypes.ReportItems(pageInfo, null, null);

            return new EvaluationContext(
                parameters: _parameters,
                themeIndex: _themeIndex,
                culture: CultureFromLanguage(reportInfo.Language),
                globals: _globals,
                user: _user,
                reportItems: _reportItems,
                customContextFields: customContext);
        }

        /// <summary>
        /// Report-bound overload. The culture comes from the report's constant Language, and
        /// reportInfo may be null for User because of the null-conditional reads.
        /// </summary>
        public static IEvaluationContext MakeContext(Report report, ThemeService themeService, IReportInformationService reportInfo,
            ResourceLocator resourceLocator, Lazy<GlobalDataTypes.Parameters> parameters = null, int themeIndex = 0,
            IReadOnlyDictionary<string, object> customContext = null)
        {
            if (report == null) throw new ArgumentNullException(nameof(report));

            // A single page-info service built from the report is shared by Globals and
            // ReportItems, so both see the same page state.
            var airs_pi = new PageInfoService(report);

            return new EvaluationContext(
                report: report,
                parameters: parameters,
                themeService: themeService,
                themeIndex: themeIndex,
                culture: CultureFromLanguage(report.Language.EvalConstString()),
                globals: new GlobalDataTypes.Globals(reportInfo, airs_pi),
                user: new GlobalDataTypes.User(reportInfo?.UserID, reportInfo?.Language),
                reportItems: new GlobalDataTypes.ReportItems(airs_pi, null, null),
                customContextFields: customContext);
        }

        /// <summary>
        /// An empty language gives the current culture; an unknown tag is rethrown as
        /// ArgumentException with a formatted message, keeping the original exception as the inner
        /// one.
        /// </summary>
        private static CultureInfo CultureFromLanguage(string langid)
        {
            CultureInfo culture;
            if (!string.IsNullOrEmpty(langid))
            {
                try
                {
                    culture = new CultureInfo(langid);
                }
                catch (ArgumentException e)
                {
                    throw new ArgumentException(string.Format(global::GrapeCity.ActiveReports.Rendering.Properties.Resources.InvalidReportLanguageFormat, langid), e);
                }
            }
            else
            {
                culture = CultureInfo.CurrentCulture;
            }

            if (culture.IsNeutralCulture)
            {
                // For neutral culture TO_CURRENCY and other functions
                // that produce strings will not work
                culture = CultureInfo.CreateSpecificCulture(culture.Name);
            }
            return culture;
        }
        
        /// <summary>
        /// Keyed by data provider name without regard to case; providers not listed here keep their
        /// command text unchanged.
        /// </summary>
        private static readonly IDictionary<string, CommandTextProcessor> _commandTextProcessors = new Dictionary<string, CommandTextProcessor>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "SQL", new SqlCommandTextProcessor() },
            { "ORACLE", new OracleCommandTextProcessor() },
            { "ODBC", new OdbcCommandTextProcessor() },
            { "OLEDB", new OleDbCommandTextProcessor() },
        };

        internal static string GenerateRewrittenCommandText(string datasourceProcessor, string commandText, QueryParameterCollection queryParameters, IEvaluationContext context)
        {
            if (string.IsNullOrEmpty(datasourceProcessor)) return commandText;

            CommandTextProcessor processor;
            if (_commandTextProcessors.TryGetValue(datasourceProcessor, out processor))
            {
                return processor.GenerateRewrittenCommandText(commandText, queryParameters, context);
            }

            return commandText;
        }

        /// <summary>
        /// The base processor returns the text unchanged; each subclass substitutes the evaluated
        /// parameter values into the text.
        /// </summary>
        private class CommandTextProcessor
        {
            protected CommandTextProcessor() { }

            public virtual string GenerateRewrittenCommandText(string commandText, QueryParameterCollection queryParameters, IEvaluationContext context)
            {
                return commandText;
            }

            protected static string ParameterValueToString(object value)
            {
                // Array items are joined with commas using invariant formatting: {1, 2, 3} becomes
                // "1,2,3" and an empty array gives "". The trailing comma is removed afterwards.
                if (value is Array)
                {
                    StringBuilder result = new StringBuilder();
                    foreach (object o in (Array)value)
                    {
                        result.Append(Convert.ToString(o, CultureInfo.InvariantCulture));
                        result.Append(",");
                    }
                    if (result.Length > 0)
                        result.Remove(result.Length - 1, 1);
                    return result.ToString();
                }
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            protected static string CreateParameterNamePattern(string definitionName, string prefix)
            {
                //If the parameter name already has a charcter with an @ in the beginning,
                //do not add another one.
                if ((!string.IsNullOrEmpty(prefix)) && (!definitionName.StartsWith(prefix)))
                {
                    definitionName = prefix + definitionName;
                }

                StringBuilder builder = new StringBuilder("(");
                foreach (string fragment in DisectString(definitionName))
                {
                    // Word fragments get \b anchors so that a name does not match inside a longer
                    // one. "@Id" splits into "@" and "Id", giving "(@\bId\b)", which does not
                    // match "@Identity".
                    if (char.IsLetterOrDigit(fragment, 0))
                    {
                        builder.Append(@"\b");
                        builder.Append(fragment);
                        builder.Append(@"\b");
                    }
                    else
                    {
                        builder.Append(fragment);
                    }
                }

                builder.Append(")");

                return builder.ToString();
            }

            /// <summary>
            /// Splits a definition name string into its components, where non-word characters
            /// such as '[', '.', and '_' are their own component, while things in between are
            /// treated like a single character.
            /// </summary>
            /// <param name="definitionName">The definition name to parse.</param>
            /// <returns>The computer definition name parts, Regex::Escape()-ed.</returns>
            private static IEnumerable<string> DisectString(string definitionName)
            {
                List<string> result = new List<string>();
                int nextNonCharacterIndex = NextNonCharacterIndex(definitionName, 0);
                int nextCharacterIndex = NextCharacterIndex(definitionName, 0);
                while (definitionName.Length > 0)
                {
                    // The string always starts with either a word or a non-word character, so one
                    // of the two indices is 0 and the maximum marks the end of the current run.
                    // For "a.b", the runs are "a", "\.", "b".
                    int afterIndex = Math.Max(nextNonCharacterIndex, nextCharacterIndex);
                    if (afterIndex >= definitionName.Length)
                    {
                        // The last run takes the rest of the string; an empty name never enters
                        // the loop and gives no fragments.
                        result.Add(Regex.Escape(definitionName));
                        break;
                    }

                    result.Add(Regex.Escape(definitionName.Substring(0, afterIndex)));
                    definitionName = definitionName.Remove(0, afterIndex);
                    nextNonCharacterIndex = NextNonCharacterIndex(definitionName, 0);
                    nextCharacterIndex = NextCharacterIndex(definitionName, 0);
                }

                return result;
            }

            private static int NextNonCharacterIndex(string definitionName, int start)
            {
                for (int i = start; i < definitionName.Length; i++)
                {
                    if ((!char.IsLetterOrDigit(definitionName, i)) && (definitionName[i] != '_'))
                        return i;
                }

                // If no such character is found, the length is returned, which lets DisectString
                // treat the remaining text as the final run.
                return definitionName.Length;
            }

            private static int NextCharacterIndex(string definitionName, int start)
            {
                for (int i = start; i < definitionName.Length; i++)
                {
                    if ((char.IsLetterOrDigit(definitionName, i)) || (definitionName[i] == '_'))
                        return i;
                }

                return definitionName.Length;
            }
        }
        /// <summary>
        /// Values become N'...' Unicode literals with single quotes doubled, so O'Brien becomes
        /// N'O''Brien'. Null becomes NULL. Parameters are applied in collection order, and every
        /// case-insensitive match of an @-prefixed name is replaced.
        /// </summary>
        private sealed class SqlCommandTextProcessor : CommandTextProcessor
        {
            public override string GenerateRewrittenCommandText(string commandText, QueryParameterCollection queryParameters, IEvaluationContext context)
            {
                string result = commandText;

                foreach (QueryParameter parameter in queryParameters)
                {
                    object tmp = Evaluate(parameter.Value, context);
                    string parameterValue = tmp == null
                        ? "NULL"
                        : "N'" + ParameterValueToString(tmp).Replace("'", "''") + "'";
                    Regex regex = new Regex(CreateParameterNamePattern(parameter.Name, "@"), RegexOptions.IgnoreCase);
                    result = regex.Replace(result, parameterValue);
                }

                return result;
            }
        }

        /// <summary>
        /// Same as SQL, but names are matched with a ':' prefix and the literal has no N marker.
        /// </summary>
        private sealed class OracleCommandTextProcessor : CommandTextProcessor
        {
            public override string GenerateRewrittenCommandText(string commandText, QueryParameterCollection queryParameters, IEvaluationContext context)
            {
                string result = commandText;

                foreach (QueryParameter parameter in queryParameters)
                {
                    object tmp = Evaluate(parameter.Value, context);
                    string parameterValue = tmp == null
                        ? "NULL"
                        : "'" + ParameterValueToString(tmp).Replace("'", "''") + "'";
                    Regex regex = new Regex(CreateParameterNamePattern(parameter.Name, ":"), RegexOptions.IgnoreCase);
                    result = regex.Replace(result, parameterValue);
                }

                return result;
            }
        }

        /// <summary>
        /// Names are matched with no prefix, and values are inserted unquoted.
        /// </summary>
        private sealed class OdbcCommandTextProcessor : CommandTextProcessor
        {
            public override string GenerateRewrittenCommandText(string commandText, QueryParameterCollection queryParameters, IEvaluationContext context)
            {
                string result = commandText;

                foreach (QueryParameter parameter in queryParameters)
                {
                    object tmp = Evaluate(parameter.Value, context);
                    string parameterValue = tmp == null
                        ? "NULL"
                        : ParameterValueToString(tmp);

                    Regex regex = new Regex(CreateParameterNamePattern(parameter.Name, string.Empty), RegexOptions.IgnoreCase);
                    result = regex.Replace(result, parameterValue);
                }

                return result;
            }
        }

        /// <summary>
        /// Positional: each parameter replaces only the first remaining '?', so collection order
        /// decides placement. "a=? and b=?" with 5 and "x" becomes "a=5 and b='x'".
        /// </summary>
        private sealed class OleDbCommandTextProcessor : CommandTextProcessor
        {
            public override string GenerateRewrittenCommandText(string commandText, QueryParameterCollection queryParameters, IEvaluationContext context)
            {
                string result = commandText;

                foreach (QueryParameter parameter in queryParameters)
                {
                    object tmp = Evaluate(parameter.Value, context);
                    string parameterValue = (tmp == null)
                        ? "NULL"
                        : ParameterValueToOleDbString(tmp);

                    Regex regex = new Regex(@"(\?)", RegexOptions.IgnoreCase);
                    result = regex.Replace(result, parameterValue, 1);
                }

                return result;
            }

            private static string ParameterValueToOleDbString(object value)
            {
                // Ints are inserted bare and DateTimes go between '#' marks in invariant format.
                // Everything else, including arrays, becomes one quoted literal, so {1, 2} becomes
                // '1,2'.
                if (value is int)
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                else if (value is DateTime)
                {
                    return "#" + Convert.ToString(value, CultureInfo.InvariantCulture) + "#";
                }
                else
                {
                    return "'" + ParameterValueToString(value).Replace("'", "''") + "'";
                }
            }
        }
    }
}
