/*
 * Evaluates report expressions, builds the evaluation contexts they run against, and rewrites data
 * set command text by substituting evaluated query parameter values. Evaluate compiles an
 * expression and invokes it against a wrapped context. MakeContext builds a root EvaluationContext
 * that serves named values (Parameters, Globals, User, ReportItems, Code, Theme, DataSources,
 * DataSets) and built-in functions. Fork derives per-render contexts that replace Globals,
 * ReportItems, Theme and cumulative totals and pass everything else to the root. Reading DataSets
 * evaluates each query's parameters through that same context and hands them to a
 * provider-specific CommandTextProcessor chosen by GenerateRewrittenCommandText.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Layout;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using Remote = GrapeCity.ActiveReports.Expressions.Remote;

namespace GrapeCity.ActiveReports.Core.Rendering
{
	public static class ReportEval
	{
		/// <summary>
		/// The returned delegate captures the context, so every call compiles and evaluates the
		/// expression again through Evaluate.
		/// </summary>
		public static Func<ExpressionInfo, object> MakeEvalFunc(IExpressionContext context)
		{
			return expr => Evaluate(expr, context);
		}

		public static object Evaluate(ExpressionInfo expr, IExpressionContext context)
		{
			// A null expression yields null without compiling anything.
			if (expr == null)
			{
				return null;
			}

			// Wraps the context for the engine, runs the compiled expression, then turns the
			// resulting variant into a plain object.
			return Eval.Compile(expr, null).Invoke(Eval.CreateContext(context)).ToObject();
		}

		public static IExpressionEvaluatorService MakeEvaluator(IExpressionContext appContext)
		{
			// Each Evaluate call on the returned service builds a fresh engine context from
			// appContext.
			return new ExpressionEvaluator(appContext);
		}

		/// <summary>
		/// Builds a context with no report. The Theme value then always resolves to null, and the
		/// DataSources and DataSets values resolve to null. reportInfo must be non-null here,
		/// because UserID and Language are read from it without a check.
		/// </summary>
		public static IEvaluationContext MakeContext(
			IReportInformationService reportInfo, IPageInformationService pageInfo, IReadOnlyDictionary<string, object> customContext = null, Lazy<Remote.GlobalDataTypes.Parameters> parameters = null)
		{
			Lazy<Remote.GlobalDataTypes.Parameters> paramWhenNull = parameters;
			int theme = 0;
			var globals = new Globals(reportInfo, pageInfo);
			var user = new User(reportInfo.UserID, reportInfo.Language);
			var reportItem = new ReportItems(pageInfo, null, null);
			var culture = CultureFromLanguage(reportInfo.Language);

			return new EvaluationContext(null, paramWhenNull, null, theme, null, null, null, culture, globals, user, reportItem, customContext);
		}

		public static IEvaluationContext MakeContext(Report report, ThemeService themeService, IReportInformationService reportInfo, ResourceLocator resourceLocator, Lazy<Remote.GlobalDataTypes.Parameters> parameters = null, int themeIndex = 0, IReadOnlyDictionary<string, object> customContext = null)
		{
			if (report == null)
			{
				throw new ArgumentNullException(nameof(report));
			}

			var pageInfo = new PageInformationService(report);
			// The culture comes from the report's constant Language. reportInfo may be null, in
			// which case User gets a null ID and language.
			var culture = CultureFromLanguage(report.Language.EvalConstString());
			var globals = new Globals(reportInfo, pageInfo);
			var user = new User(reportInfo?.UserID, reportInfo?.Language);
			var reportItem = new ReportItems(pageInfo, null, null);

			// pageInfo is used only to build Globals and ReportItems. The context receives null
			// for its own page info, so CumulativeTotal and RunningValue return null until the
			// context is forked.
			return new EvaluationContext(report, parameters, themeService, themeIndex, null, null, null, culture, globals, user, reportItem, customContext);
		}

		private static CultureInfo CultureFromLanguage(string language)
		{
			CultureInfo culture;
			// A null or empty language falls back to the thread's current culture.
			if (!string.IsNullOrEmpty(language))
			{
				try
				{
					culture = new CultureInfo(language);
				}
				catch (ArgumentException ane)
				{
					// An unknown culture name is rethrown as an ArgumentException with a localized
					// message, keeping the original exception as the inner one.
					throw new ArgumentException(string.Format(Resources.CurrentCultureNamedNotSupported,language), ane);
				}
			}
			else
			{
				culture = CultureInfo.CurrentCulture;
			}

			if (culture.IsNeutralCulture)
			{
				//Culture type should not be a neutral culture, e.g. en
				culture = CultureInfo.CreateSpecificCulture(culture.Name);
			}

			return culture;
		}

		internal static string GenerateRewrittenCommandText(string dataProvider, string commandText, QueryParameterCollection parameters, IEvaluationContext context)
		{
			// A null or empty provider, or one without a registered processor, leaves the command
			// text unchanged.
			if (string.IsNullOrEmpty(dataProvider))
			{
				return commandText;
			}

			if (_commandTextProcessors.TryGetValue(dataProvider, out var processor))
			{
				return processor.GenerateRewrittenCommandText(commandText, parameters, context);
			}
			return commandText;
		}

		/// <summary>
		/// Keys are compared ignoring case, so "sql" and "Oracle" both match. Only these four
		/// providers get parameter values substituted.
		/// </summary>
		private static readonly IDictionary<string, CommandTextProcessor> _commandTextProcessors =
			new Dictionary<string, CommandTextProcessor>(StringComparer.InvariantCultureIgnoreCase)
			{
				{ "SQL", new SqlCommandTextProcessor() },
				{ "ORACLE", new OracleCommandTextProcessor() },
				{ "ODBC", new OdbcCommandTextProcessor() },
				{ "OLEDB", new OleDbCommandTextProcessor() }
			};

		/// <summary>
		/// Same compile-and-invoke path as ReportEval.Evaluate, bound to the context given at
		/// construction.
		/// </summary>
		private class ExpressionEvaluator : IExpressionEvaluatorService
		{
			private readonly IExpressionContext _appContext;

			public ExpressionEvaluator(IExpressionContext appContext)
			{
				_appContext = appContext;
			}

			public object Evaluate(ExpressionInfo expression)
			{
				return Eval.Compile(expression, null).Invoke(Eval.CreateContext(_appContext)).ToObject();
			}

			public bool IsValid(ExpressionInfo expression)
			{
				return expression.IsValid();
			}
		}

		/// <summary>
		/// Root context. Named values live in a case-insensitive dictionary whose lazy entries are
		/// unwrapped on read. Names and functions it does not know go to the custom Code object
		/// when that object implements IDynamicObject.
		/// </summary>
		private sealed class EvaluationContext : IEvaluationContext, IExpressionContext, IDynamicObject, IThemeIndexed
		{
			/// <summary>
			/// Null unless the custom fields contain an exact "Code" key.
			/// </summary>
			private readonly Lazy<object> _customCode;
			private readonly IPageInformationService _pageInfo;
			private readonly IDictionary<string, object> _contextValues;
			/// <summary>
			/// Captures report and themeService so that a fork can build a Theme value for its own
			/// theme index and context.
			/// </summary>
			private readonly Func<int, IEvaluationContext, Lazy<object>> _forkTheme;

			public int ThemeIndex { get; }

			public CultureInfo Culture { get; }

			//creates a lazy value for the Theme context item, evaluates the report's Theme expression when the lazy value is used
			private static  Lazy<object> CreateTheme(Report report, ThemeService themeService, int themeIndex, IEvaluationContext context)
			{
				//calculates theme
				return new Lazy<object>(() =>
				{
					// With no report, no theme service, or an index at or beyond the theme count,
					// the Theme value is null. Otherwise the indexed Themes expression is
					// evaluated to a theme name.
					if (report == null || themeService == null || themeIndex >= report.Themes.Count)
					{
						return null;
					}

					string name = (string)Evaluate(report.Themes[themeIndex],context);

					var actTheme = themeService.LoadTheme(name);//could be null;
					return new ThemeAccessor(actTheme);
				});
			}

			public EvaluationContext(
				Report report = null,
				Lazy<Remote.GlobalDataTypes.Parameters> parameters = null,
				ThemeService themeService = null,
				int themeIndex = 0,
				DataSources dataSources = null,
				DataSets dataSets = null,
				IPageInformationService pageInfo = null,
				CultureInfo culture = null,
				Globals globals = null,
				User user = null,
				ReportItems reportItems = null,
				IReadOnlyDictionary<string, object> customContextFields = null)
			{
				ThemeIndex = themeIndex;

				if (customContextFields != null)
				{
					if (customContextFields.ContainsKey("Code"))
					{
						// An existing Lazy<object> is reused, so the Code object is created once
						// and shared. Any other value is wrapped in a new lazy.
						_customCode = customContextFields["Code"] is Lazy<object> lazy ? lazy : new Lazy<object>(() => customContextFields["Code"]);
					}
				}
				_pageInfo = pageInfo;
				Culture = culture;
				
				//calculates the theme function
				_forkTheme = (a, context) => CreateTheme(report, themeService, a, context);
				// Explicit dataSources take precedence. Otherwise, when a report is present, one
				// entry is built per report data source with its name, provider and reference.
				var dataSourcesValue = new Lazy<object>(() =>
				{
					if (dataSources != null || report == null)
					{
						return dataSources;
					}
					return new DataSources()
					{
						AllDataSources = report.DataSources.Select(ds => new Remote.GlobalDataTypes.DataSource()
						{
							Name = ds.Name,
							DataProvider = ds.ConnectionProperties.DataProvider,
							DataSourceReference = ds.DataSourceReference
						}).ToList()
					};
				});

				// Each data set is built with this context, so its query parameter expressions are
				// evaluated here when the value is first read. The lazy caches the result after
				// that first read.
				var dataSetsValue = new Lazy<object>(() =>
				{
					if (dataSets != null || report == null)
					{
						return dataSets;
					}

					var reportDataSources = report.DataSources.ToArray();
					return new DataSets()
					{
						AllDataSets = report.DataSets.Select(ds => CreateDataSet(ds, reportDataSources, this)).ToList()
					};
				});


				// The "Parameters" value falls back to an empty collection when no parameters were
				// supplied or their lazy yields null.
				_contextValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
				{
					{"Parameters", new Lazy<object>(() => parameters?.Value ?? new Remote.GlobalDataTypes.Parameters(new ParameterCollection()))},
					{"Globals", globals},
					{"User", user},
					{"ReportItems", reportItems},
					{"Code", _customCode},
					{"Theme", CreateTheme(report, themeService, themeIndex, this)},
					{"DataSources", dataSourcesValue},
					{"DataSets", dataSetsValue},
				};

				if (customContextFields != null)
				{
					// Dictionary.Add throws on a key that already exists, compared ignoring case.
					// A custom field named like a built-in entry, such as "Globals", therefore
					// throws. Only the exact key "Code" is skipped, so "code" collides with the
					// Code entry and throws as well.
					foreach (var pair in customContextFields)
					{
						if (pair.Key != "Code")
						{
							//we already handled the Code context field
							_contextValues.Add(pair);
						}
					}
				}
			}

			public IEvaluationContext Fork(RenderingContext renderingContext)
			{
				// A null rendering context throws ArgumentNullException.
				return new ForkEvaluationContext(this, renderingContext ?? throw new ArgumentNullException(nameof(renderingContext)));
			}

			public object GetValue(string name)
			{
				// A "Code" entry whose custom code is absent holds null, so asking for "Code" then
				// returns null rather than falling through.
				if (_contextValues.TryGetValue(name, out var value))
				{
					return value is Lazy<object> lazy ? lazy.Value : value;
				}
				// Unknown names are resolved by the custom code object, or yield null when there
				// is none.
				return _customCode?.Value is IDynamicObject dyn ? dyn.GetValue(name) : null;
			}

			public object Invoke(string name, object[] args)
			{
				//NOTE: handle error before functions that may abort evaluation.
				if (args.FirstOrDefault(x => x is VariantError) is VariantError error)
				{
					return error;
				}

				if (string.Equals(name, "CumulativeTotal", StringComparison.OrdinalIgnoreCase) || 
					string.Equals(name, "RunningValue", StringComparison.OrdinalIgnoreCase)) //No need to check for RUNNINGVALUE
				{
					// These need page info that implements ICumulativeTotalsProvider. The root
					// context built by MakeContext has none, so they return null here.
					return _pageInfo is ICumulativeTotalsProvider provider ? CumulativeAggregates.Calculate(provider, args) : null;
				}
				else if (string.Equals(name, "IconSet", StringComparison.OrdinalIgnoreCase))
				{
					// The visualizer functions return a DataVisualizerInfo holding the raw
					// arguments, not a Variant.
					return new DataVisualizerInfo(DataVisualizerType.IconSet, args);
				}
				else if (string.Equals(name, "RangeBar", StringComparison.OrdinalIgnoreCase))
				{
					return new DataVisualizerInfo(DataVisualizerType.RangeBar, args);
				}
				else if (string.Equals(name, "RangeBarProgress", StringComparison.OrdinalIgnoreCase))
				{
					return new DataVisualizerInfo(DataVisualizerType.RangeBarProgress, args);
				}
				else if (string.Equals(name, "DataBar", StringComparison.OrdinalIgnoreCase))
				{
					return new DataVisualizerInfo(DataVisualizerType.DataBar, args);
				}
				else if (string.Equals(name, "Gradient", StringComparison.OrdinalIgnoreCase))
				{
					return new DataVisualizerInfo(DataVisualizerType.Gradient, args);
				}
				else if (string.Equals(name, "Hatch", StringComparison.OrdinalIgnoreCase))
				{
					return new DataVisualizerInfo(DataVisualizerType.Hatch, args);
				}
				else if (string.Equals(name, "ColorScale3", StringComparison.OrdinalIgnoreCase))
				{
					// Exactly seven arguments are required; any other count gives "Transparent".
					// The last three arguments are cast to string, so a non-string value there
					// throws InvalidCastException.
					return Variant.FromObject(args.Length == 7 ?
						ColorScaleRenderer.GetColorScale3(ConvertToDoubleOrDefault(args[0]), ConvertToDoubleOrDefault(args[1]), ConvertToDoubleOrDefault(args[2]), ConvertToDoubleOrDefault(args[3]),
							(string)args[4], (string)args[5], (string)args[6]) : "Transparent");
				}
				else if (string.Equals(name, "ColorScale2", StringComparison.OrdinalIgnoreCase))
				{
					// Exactly five arguments are required, otherwise the result is "Transparent".
					// For example, ColorScale2 called with four arguments returns "Transparent".
					return Variant.FromObject(args.Length == 5 ?
						ColorScaleRenderer.GetColorScale2(ConvertToDoubleOrDefault(args[0]), ConvertToDoubleOrDefault(args[1]), ConvertToDoubleOrDefault(args[2]),
							(string)args[3], (string)args[4]) : "Transparent");
				}
				else if (string.Equals(name, "GetFields", StringComparison.OrdinalIgnoreCase))
				{
					// Every argument must be an engine Field; Cast throws InvalidCastException on
					// anything else when ToArray runs. Only the name and value of each field are
					// copied.
					var fields = 
						new Remote.GlobalDataTypes.Fields()
						{
							AllFields = args.Cast<GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Field>().Select(f =>
								new Remote.GlobalDataTypes.Field()
								{
									Name = f.Name,
									Value = f.Value
								}).ToArray()
						};
					return Variant.FromObject(fields);
				}

				else if (string.Equals(name, "MapPoint", StringComparison.OrdinalIgnoreCase))
				{
					//NOTE: could NOT use Convert.ToDouble(value) because for example Convert.ToDouble("-45.2154") returned -45215400000000.004, but Double.Parse returned correct value.
					double.TryParse(args[0].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude);
					// A value that fails to parse leaves 0. GeoPoint takes longitude first, so the
					// first argument is the latitude.
					double.TryParse(args[1].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude);

					return Variant.FromObject(new GeoPoint(longitude, latitude));
				}
				else if (string.Equals(name, "Quarter", StringComparison.OrdinalIgnoreCase) && args.Length == 1)
				{
					// Only matches with exactly one argument; other counts fall through to the
					// custom code. The date is parsed with the current culture, and an unparseable
					// value gives Variant.Null.
					if (!DateTime.TryParse(args[0].ToString(), out var value))
					{
						return Variant.Null;
					}
					return Variant.FromObject(value.GetQuarter());
				}
				else if (string.Equals(name, "QuarterName", StringComparison.OrdinalIgnoreCase) && args.Length == 1)
				{
					// The quarter name is formatted with this context's Culture, not the current
					// thread's culture.
					return DateTime.TryParse(args[0].ToString(), out var value) ? Variant.FromObject(value.GetQuarterName(Culture)) : Variant.Null;
				}

				// Any other function goes to the custom code object; without one the result is
				// null.
				return _customCode?.Value is IDynamicObject dyn ? dyn.Invoke(name, args) : null;
			}

			private static double ConvertToDoubleOrDefault(object value)
			{
				// Parses with the current culture. Null or unparseable input gives 0; for example,
				// "abc" gives 0.
				return value != null && double.TryParse(value.ToString(), out var d) ? d : 0;
			}

			private static Remote.GlobalDataTypes.DataSet CreateDataSet(IDataSet ds, PageReportModel.DataSource[] dataSources, IEvaluationContext context)
			{
				var dataSet = new Remote.GlobalDataTypes.DataSet()
				{
					Name = ds.Name,
					CommandText = (string)ds.Query.CommandText
				};

				// The query's data source is matched by name ignoring case. When there is no
				// match, RewrittenCommandText stays unset and only Name and CommandText are
				// filled.
				var dataSource = dataSources.FirstOrDefault(dSrc => string.Equals(dSrc.Name, ds.Query.DataSourceName, StringComparison.OrdinalIgnoreCase));

				if (dataSource == null)
				{
					return dataSet;
				}

				dataSet.RewrittenCommandText = GenerateRewrittenCommandText(dataSource.ConnectionProperties?.DataProvider,
					(string)ds.Query.CommandText.EvalConst(false), ds.Query.QueryParameters, context);
				return dataSet;
			}

			/// <summary>
			/// Per-render child context. It replaces Globals, ReportItems, Theme and the cumulative
			/// functions using the rendering context's page info, and delegates everything else to
			/// its root parent.
			/// </summary>
			private class ForkEvaluationContext : IEvaluationContext, IExpressionContext, IDynamicObject, IThemeIndexed
			{
				private readonly EvaluationContext _parent;
				private readonly object _globals;
				private readonly object _reportItems;
				private readonly Lazy<object> _theme;	//lazy evaulation, may evaluate report.Theme expression
				private readonly IPageInformationService _pageInfo;

				public ForkEvaluationContext(
					EvaluationContext parent,
					RenderingContext renderingContext)
				{
					_parent = parent;
					// The parent's "Globals" entry must be a non-null Globals, or this cast and
					// Fork call fail. Both MakeContext overloads supply one.
					_globals = ((Globals)parent._contextValues["Globals"]).Fork(renderingContext.PageInfo);
					_reportItems = new ReportItems(renderingContext.PageInfo, renderingContext.LayoutArea, renderingContext.ColumnItems);
					// The theme is built for this fork's theme index, with the fork as its
					// evaluation context, and is evaluated only on first read.
					_theme = parent._forkTheme(renderingContext.ThemeIndex, this);
					ThemeIndex = renderingContext.ThemeIndex;

					_pageInfo = renderingContext.PageInfo;
				}

				public IEvaluationContext Fork(RenderingContext renderingContext)
				{
					// Forking a fork starts again from the root parent, so forks never nest and a
					// new fork does not inherit this fork's overrides.
					return _parent.Fork(renderingContext);
				}

				public int ThemeIndex { get; }

				public object GetValue(string name)
				{
					// The name is lowercased invariantly, so only these three names are
					// overridden, in any casing.
					object result = name.ToLowerInvariant() switch
					{
						"globals" => _globals,
						"reportitems" => _reportItems,
						"theme" => _theme.Value,
						_ => _parent.GetValue(name)
					};
					return result;
				}
				public object Invoke(string name, object[] args)
				{
					// Cumulative functions are answered from this fork's page info before the
					// parent's VariantError check runs. Every other name goes to the parent.
					if (string.Equals(name, "CumulativeTotal", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(name, "RunningValue", StringComparison.OrdinalIgnoreCase)) //No need to check for RUNNINGVALUE
					{
						return _pageInfo is ICumulativeTotalsProvider provider ? CumulativeAggregates.Calculate(provider, args) : null;
					}
					return _parent.Invoke(name, args);
				}

				public CultureInfo Culture => _parent.Culture;
			}
		}

		/// <summary>
		/// The base processor returns the command text unchanged and supplies the helpers used by
		/// the provider subclasses.
		/// </summary>
		private class CommandTextProcessor
		{
			protected CommandTextProcessor()
			{
			}

			public virtual string GenerateRewrittenCommandText(string commandText, QueryParameterCollection parameters, IEvaluationContext context)
			{
				return commandText;
			}

			protected static string ParameterValueToString(object parameterValue)
			{
				// Array elements are joined with commas using the invariant culture; for example,
				// {1, 2, 3} gives "1,2,3" and an empty array gives "".
				if (parameterValue is Array array)
				{
					var output = new StringBuilder();
					foreach (var obj in array)
					{
						output.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
						output.Append(",");
					}
					if (output.Length > 0)
					{
						// Drops the trailing comma left by the loop.
						output.Remove(output.Length - 1, 1);
					}
					return output.ToString();
				}

				return Convert.ToString(parameterValue, CultureInfo.InvariantCulture);
			}

			protected static string CreateParameterNamePattern(string name, string prefix)
			{
				// The prefix is added only when the name does not already start with it, so "@Id"
				// and "Id" with prefix "@" both become "@Id".
				if (!string.IsNullOrEmpty(prefix) && !name.StartsWith(prefix))
				{
					name = prefix + name;
				}

				var pattern = new StringBuilder("(");

				// Word runs starting with a letter or digit get \b on both sides so they match
				// whole words only. For example, "@Id" gives "(@\bId\b)", which does not match
				// "@Identity". A run that starts with '_' gets no \b.
				foreach (var text in DisectString(name))
				{
					if (char.IsLetterOrDigit(text, 0))
					{
						pattern.Append(@"\b");
						pattern.Append(text);
						pattern.Append(@"\b");
					}
					else
					{
						pattern.Append(text);
					}
				}

				pattern.Append(")");

				return pattern.ToString();
			}

			private static IEnumerable<string> DisectString(string text)
			{
				var result = new List<string>();

				var nextNonCharacterIndex = NextNonCharacterIndex(text, 0);
				var nextCharacterIndex = NextCharacterIndex(text, 0);

				while (text.Length > 0)
				{
					var nextIndex = Math.Max(nextNonCharacterIndex, nextCharacterIndex);
					if (nextIndex >= text.Length)
					{
						result.Add(Regex.Escape(text));
						break;
					}

					result.Add(Regex.Escape(text.Substring(0, nextIndex)));
					text = text.Remove(0, nextIndex);

					nextNonCharacterIndex = NextNonCharacterIndex(text, 0);
					nextCharacterIndex = NextCharacterIndex(text, 0);
				}

				return result;
			}

			private static int NextNonCharacterIndex(string text, int index)
			{
				for (int i = index ; i < text.Length ; i++)
				{
					if (!char.IsLetterOrDigit(text, i) && (text[i] != '_'))
					{
						return i;
					}
				}

				// Returns the length when no such character exists, which ends the current run at
				// the end of the text.
				return text.Length;
			}

			private static int NextCharacterIndex(string text, int index)
			{
				for (int i = index ; i < text.Length ; i++)
				{
					if (char.IsLetterOrDigit(text, i) || (text[i] == '_'))
					{
						return i;
					}
				}

				return text.Length;
			}
		}

		private sealed class SqlCommandTextProcessor : CommandTextProcessor
		{
			public override string GenerateRewrittenCommandText(string commandText, QueryParameterCollection parameters, IEvaluationContext context)
			{
				// Parameters are applied in collection order, and every case-insensitive
				// whole-word match of "@name" is replaced. For example, value O'Brien becomes
				// N'O''Brien' and null becomes NULL.
				foreach (var parameter in parameters)
				{
					var parameterValue = ReportEval.Evaluate(parameter.Value, context);
					var parameterValueText = parameterValue == null
						? "NULL"
						: ("N'" + ParameterValueToString(parameterValue).Replace("'", "''") + "'");

					var pattern = CreateParameterNamePattern(parameter.Name, "@");
					var regex = new Regex(pattern, RegexOptions.IgnoreCase);

					commandText = regex.Replace(commandText, parameterValueText);
				}

				return commandText;
			}
		}

		private sealed class OracleCommandTextProcessor : CommandTextProcessor
		{
			public override string GenerateRewrittenCommandText(string commandText, QueryParameterCollection parameters, IEvaluationContext context)
			{
				// Same as the SQL processor, but names take a ':' prefix and literals have no N
				// prefix; for example, O'Brien becomes 'O''Brien'.
				foreach (var parameter in parameters)
				{
					var parameterValue = ReportEval.Evaluate(parameter.Value, context);
					var parameterValueText = parameterValue == null
						? "NULL"
						: ("'" + ParameterValueToString(parameterValue).Replace("'", "''") + "'");

					var pattern = CreateParameterNamePattern(parameter.Name, ":");
					var regex = new Regex(pattern, RegexOptions.IgnoreCase);

					commandText = regex.Replace(commandText, parameterValueText);
				}

				return commandText;
			}
		}

		private sealed class OdbcCommandTextProcessor : CommandTextProcessor
		{
			public override string GenerateRewrittenCommandText(string commandText, QueryParameterCollection parameters, IEvaluationContext context)
			{
				// No prefix and no quoting: the bare parameter name is matched as a whole word and
				// replaced with the unquoted value text.
				foreach (var parameter in parameters)
				{
					var parameterValue = ReportEval.Evaluate(parameter.Value, context);
					var parameterValueText = parameterValue == null
						? "NULL"
						: ParameterValueToString(parameterValue);

					var pattern = CreateParameterNamePattern(parameter.Name, string.Empty);
					var regex = new Regex(pattern, RegexOptions.IgnoreCase);

					commandText = regex.Replace(commandText, parameterValueText);
				}

				return commandText;
			}
		}

		private sealed class OleDbCommandTextProcessor : CommandTextProcessor
		{
			public override string GenerateRewrittenCommandText(string commandText, QueryParameterCollection parameters, IEvaluationContext context)
			{
				// Positional: each parameter, in collection order, replaces only the first
				// remaining "?". Parameter order must therefore match placeholder order, and a
				// parameter with no "?" left changes nothing.
				foreach (var parameter in parameters)
				{
					var parameterValue = ReportEval.Evaluate(parameter.Value, context);
					var parameterValueText = parameterValue == null
						? "NULL"
						: (ParameterValueToOleDbString(parameterValue));

					var pattern = @"(\?)";
					var regex = new Regex(pattern, RegexOptions.IgnoreCase);

					commandText = regex.Replace(commandText, parameterValueText, 1);
				}

				return commandText;
			}

			private static string ParameterValueToOleDbString(object parameterValue)
			{
				// Only int stays bare; a long such as 5L falls through and becomes '5'.
				if (parameterValue is int)
				{
					return Convert.ToString(parameterValue, CultureInfo.InvariantCulture);
				}

				if (parameterValue is DateTime)
				{
					// DateTime is wrapped in '#' using the invariant format. Other values, arrays
					// included, are quoted with single quotes doubled; for example, {1, 2} becomes
					// '1,2'.
					return "#" + Convert.ToString(parameterValue, CultureInfo.InvariantCulture) + "#";
				}

				return "'" + ParameterValueToString(parameterValue).Replace("'", "''") + "'";
			}
		}
	}
}
