/*
 * Caches StyleProgram objects keyed by style and resolved external style name, and creates style
 * instances from them. GetProgram resolves any dynamic style-sheet name through the current
 * report's IStyleSheetService before building the key, so one Style can map to several programs.
 * On a miss, it builds the program from the merged base and external styles under a lock.
 * CreateStyle reuses one instance for a static program, or one per theme index when that program
 * has theme references. Fork copies the cache, keeping only some programs.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	internal class StyleProgramCache
	{
		private readonly Func<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport> _getReport;

		private readonly IProgramServices _services;

		/// <summary>
		/// The report is fetched through the delegate on every access, so the style sheet service
		/// follows whatever report the delegate currently returns.
		/// </summary>
		private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport CurrentReport => _getReport.Invoke();

		private readonly object _syncRoot = new object();

		private readonly IDictionary<StyleKey, GrapeCity.ActiveReports.Rendering.Components.StyleProgram> _programs = new Dictionary<StyleKey, GrapeCity.ActiveReports.Rendering.Components.StyleProgram>();

		public StyleProgramCache(IProgramServices services, Func<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport> report)
		{
			_services = services;
			_getReport = report;
		}

		private StyleProgramCache(StyleProgramCache other)
		{
			_services = other._services;
			_getReport = other._getReport;
			foreach (KeyValuePair<StyleKey, GrapeCity.ActiveReports.Rendering.Components.StyleProgram> pair in other._programs)
			{
				GrapeCity.ActiveReports.Rendering.Components.StyleProgram program = pair.Value;
				// Static programs that are not constant are left out, so the fork builds them
				// afresh; dynamic programs and constant ones are shared with the original.
				if (!program.IsStatic || program.IsConst)
				{
					_programs.Add(pair);
				}
			}
		}

		public StyleProgramCache Fork()
		{
			return new StyleProgramCache(this);
		}

		public GrapeCity.ActiveReports.Rendering.Components.StyleProgram GetProgram(GrapeCity.ActiveReports.PageReportModel.Style style, GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope, IExpressionEvaluatorService expressionEvaluator = null)
		{
			if (style == null)
			{
				throw new ArgumentNullException("style");
			}
			if (dataScope == null)
			{
				throw new ArgumentNullException("dataScope");
			}
			// When no evaluator is given, the data scope evaluates dynamic style names.
			if (expressionEvaluator == null)
			{
				expressionEvaluator = dataScope;
			}
			GrapeCity.ActiveReports.PageReportModel.Style externalStyle = null;
			GrapeCity.ActiveReports.PageReportModel.Style baseStyle = style;
			GrapeCity.ActiveReports.Rendering.IStyleSheetService styleSheetService = GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceProviderExtension.GetService<GrapeCity.ActiveReports.Rendering.IStyleSheetService>(CurrentReport);
			// A dynamic name must be resolved before the lookup because its evaluated value is
			// part of the key.
			if (styleSheetService != null && GrapeCity.ActiveReports.Rendering.StyleSheetServiceExtensions.StyleHasDynamicStyleName(styleSheetService, style))
			{
				externalStyle = ResolveExternalStyle(styleSheetService, ref baseStyle, expressionEvaluator);
			}
			StyleKey key = new StyleKey(style, externalStyle != null ? externalStyle.Name : string.Empty);
			GrapeCity.ActiveReports.Rendering.Components.StyleProgram program;
			if (!_programs.TryGetValue(key, out program))
			{
				lock (_syncRoot)
				{
					// Checked again under the lock so that two callers missing at the same time
					// build only one program.
					if (!_programs.TryGetValue(key, out program))
					{
						// When no external style was resolved before the lookup, the key used an
						// empty name, so resolution happens only here on a miss and its result is
						// kept inside the program.
						if (styleSheetService != null && externalStyle == null)
						{
							externalStyle = ResolveExternalStyle(styleSheetService, ref baseStyle, expressionEvaluator);
						}
						// The program keeps the DataContent of the scope that first missed. Any
						// change ResolveExternalStyle made to baseStyle through ref is used in the
						// merge.
						program = new GrapeCity.ActiveReports.Rendering.Components.StyleProgram(_services, GrapeCity.ActiveReports.PageReportModel.Style.Merge(baseStyle, externalStyle), dataScope.DataContent);
						_programs.Add(key, program);
					}
				}
			}
			return program;
		}

		private static GrapeCity.ActiveReports.PageReportModel.Style ResolveExternalStyle(GrapeCity.ActiveReports.Rendering.IStyleSheetService styleSheetService, ref GrapeCity.ActiveReports.PageReportModel.Style style, IExpressionEvaluatorService evaluator)
		{
			ExternalStyleContext context = new ExternalStyleContext();
			context.expressionEvaluator = evaluator;
			return GrapeCity.ActiveReports.Rendering.StyleSheetServiceExtensions.GetExternalStyle(styleSheetService, ref style, new Func<ExpressionInfo, string>(context.EvaluateExternalStyleName), true, false);
		}

		public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle CreateStyle(GrapeCity.ActiveReports.Rendering.Components.StyleProgram program, GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
		{
			// Static programs with theme references keep one instance per ThemeIndex in
			// StaticInstances. If the evaluation context is not a jco, nothing is cached and a new
			// instance is built on every call.
			if (program.IsStatic && program.HasThemeRefs)
			{
				jco themeContext = dataScope.EvaluationContext as jco;
				if (themeContext != null)
				{
					int themeIndex = themeContext.ThemeIndex;
					GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle result2;
					if (program.StaticInstances.TryGetValue(themeIndex, out result2))
					{
						return result2;
					}
					result2 = new jsw(program, dataScope);
					program.StaticInstances.TryAdd(themeIndex, result2);
					return result2;
				}
			}
			if (program.IsStatic && !program.HasThemeRefs && program.StaticInstance != null)
			{
				return program.StaticInstance;
			}
			jsw result = new jsw(program, dataScope);
			// Only static programs without theme references store their instance for reuse; a
			// dynamic program gets a fresh instance on every call.
			if (program.IsStatic && !program.HasThemeRefs)
			{
				lock (_syncRoot)
				{
					program.StaticInstance = result;
				}
			}
			return result;
		}

		/// <summary>
		/// Keys are equal only when both the style and the external style name are equal;
		/// GetProgram passes string.Empty when no external style was found.
		/// </summary>
		private sealed class StyleKey
		{
			private readonly Style _style;

			private readonly string _externalStyleName;

			public StyleKey(Style style, string externalStyleName)
			{
				_style = style;
				_externalStyleName = externalStyleName;
			}

			public override bool Equals(object obj)
			{
				StyleProgramCache.StyleKey other = obj as StyleProgramCache.StyleKey;
				if (other != null && _style.Equals(other._style))
				{
					return _externalStyleName.Equals(other._externalStyleName);
				}
				return false;
			}

			public override int GetHashCode()
			{
				return _style.GetHashCode() ^ _externalStyleName.GetHashCode();
			}
		}

		private sealed class ExternalStyleContext
		{
			public IExpressionEvaluatorService expressionEvaluator;

			internal string EvaluateExternalStyleName(ExpressionInfo expression)
			{
				return expressionEvaluator.Evaluate(expression).ToString();
			}
		}
	}
}
