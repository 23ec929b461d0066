/*
 * Builds expression evaluation contexts for a report and turns report parameter definitions into a
 * Parameters collection. The first Build wraps parameter creation in a Lazy, so parameters are
 * made only when first read. The second wraps each custom-context factory in a Lazy that calls it
 * with a shared CustomContextArgs. CreateParameters makes one Parameter per definition, and
 * SetValue fills its values: a matching data parameter is preferred over the definition's
 * defaults, and expression values are evaluated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.ActiveReports.Core.Data.ExpressionInfo;
using GrapeCity.ActiveReports.Core.Layout.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Expressions.Remote.Common;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Interfaces.Data;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Rendering.RenderingTree;

public static class ExpressionContextBuilder
{
	public static IExpressionContext Build(string reportName, EngineDataProcessor.DataExecutionContext context, DataParameter[] dataParameters, IReadOnlyDictionary<string, object> customContext = null)
	{
		// The report information service gets an empty string and the report name, and the page
		// information service is built from null.
		Lazy<Parameters> parameters = new Lazy<Parameters>(() => CreateParameters(context.ReportParameters, dataParameters, null));
		return GrapeCity.ActiveReports.Core.Rendering.ReportEval.MakeContext(new GrapeCity.ActiveReports.Core.Rendering.ReportInformationService("", reportName), new PageInformationService(null), customContext, parameters);
	}

	public static GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext Build(GrapeCity.ActiveReports.PageReportModel.Report reportDef, Lazy<Parameters> parameters, ResourceLocator resourceLocator, IReportInformationService ris, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
	{
		// The args object is created only when a custom context is given, and every factory shares
		// it.
		CustomContextArgs customContextArgs = ((customContext != null) ? new CustomContextArgs(reportDef, parameters) : null);
		// Each entry becomes a Lazy<object>, so its factory runs once, on first read; a null
		// factory yields null.
		return GrapeCity.ActiveReports.Core.Rendering.ReportEval.MakeContext(reportDef, new GrapeCity.ActiveReports.Core.Rendering.ThemeService(reportDef, resourceLocator), ris, resourceLocator, parameters, 0, customContext?.ToDictionary((KeyValuePair<string, Func<CustomContextArgs, object>> p) => p.Key, (KeyValuePair<string, Func<CustomContextArgs, object>> p) => (object)new Lazy<object>(() => p.Value?.Invoke(customContextArgs))));
	}

	/// <summary>
	/// A null parameter list gives an empty collection. Every parameter is created with String
	/// type, Ok state and allowCustom false. Missing ValidValues or OrderBy fall back to the enum
	/// defaults.
	/// </summary>
	internal static Parameters CreateParameters(IEnumerable<ReportParameter> parameters, DataParameter[] dataParameters, Lazy<GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext> evaluationContext = null)
	{
		ParameterCollection parameterCollection = new ParameterCollection();
		if (parameters == null)
		{
			return new Parameters(parameterCollection);
		}
		foreach (ReportParameter item in parameters)
		{
			string name = item.Name;
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo prompt = item.Prompt;
			ParameterType type = ParameterType.String;
			ParameterState state = ParameterState.Ok;
			bool nullable = item.Nullable;
			bool allowBlank = item.AllowBlank;
			bool hidden = item.Hidden;
			bool multiValue = item.MultiValue;
			bool allowCustom = false;
			bool multiline = item.Multiline;
			bool dateOnly = item.DateOnly;
			OrderByCondition valuesOrderBy = (item.ValidValues?.OrderBy?.Condition).GetValueOrDefault();
			OrderByDirection valuesOrderDirection = (item.ValidValues?.OrderBy?.Direction).GetValueOrDefault();
			Parameter parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter.Create(name, prompt, type, state, nullable, allowBlank, hidden, multiValue, allowCustom, multiline, dateOnly, valuesOrderBy, valuesOrderDirection, item.DisplayFormat, null, item.EnableEmptyArray);
			SetValue(parameter, item.DefaultValue, dataParameters, evaluationContext);
			parameterCollection.Add(parameter);
		}
		return new Parameters(parameterCollection);
	}

	private static void SetValue(Parameter reportParameter, DefaultValue defaultValue, DataParameter[] dataParameters, Lazy<GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext> evaluationContext)
	{
		// Only the first data parameter with a matching name is used, and its Value is taken
		// unchanged. Without one, a single-value parameter takes the first default value (null if
		// there is none), and a multi-value parameter takes all default values as an array.
		DataParameter[] array = (from p in dataParameters ?? Enumerable.Empty<DataParameter>()
			where p.Name == reportParameter.Name
			select p).ToArray();
		object obj = ((array.Length != 0) ? ((object)array[0].Value) : ((!reportParameter.MultiValue) ? (object)defaultValue.Values.FirstOrDefault() : defaultValue.Values.Select((GrapeCity.Enterprise.Data.Expressions.ExpressionInfo v) => v).ToArray()));
		// For a multi-value parameter, a value that is an IEnumerable<object> is spread into
		// several entries. Example: object[] {1, 2} gives two entries, but a string or an int[]
		// stays one entry, because neither is an IEnumerable<object>.
		List<object> list = ((!reportParameter.MultiValue) ? new List<object>(new object[1] { obj })
			: new List<object>(obj as IEnumerable<object> ?? new object[1] { obj }));
		// When no evaluation context is passed, or the passed one yields null, a context without
		// report information is built for evaluating default expressions.
		GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext emptyContext = evaluationContext?.Value ?? GrapeCity.ActiveReports.Core.Rendering.ReportEval.MakeContext(new GrapeCity.ActiveReports.Core.Rendering.ReportInformationService((IReportInformationService)null), new PageInformationService(null));
		// Expression values are evaluated in that context; every other value, including data
		// parameter values, is stored as is.
		reportParameter.Values.AddRange(list.Select(delegate(object v)
		{
			var pv = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue
			{
				Value = ((v is GrapeCity.Enterprise.Data.Expressions.ExpressionInfo o)
					? GrapeCity.ActiveReports.Core.Rendering.ReportEval.Evaluate(o, emptyContext)
					: v)
			};
			return pv;
		}).ToArray());
	}
}
