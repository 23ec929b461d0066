/*
 * Turns report parameters into plain anonymous objects for the web viewer and applies values sent
 * back by the client onto runtime parameters. ConvertParameters describes each declared parameter.
 * ParameterValues builds a ReportParametersManager, orders parameters by dependency, applies
 * submitted values through ApplyParameters, then returns valid, current and default values keyed
 * by parameter name. Raw incoming values pass through ConvertToNativeType, and a JSON object
 * carrying the SelectAllValue marker stands for every valid value. Data source lookup and
 * credentials resolve first through the PageReport document's callbacks, then through ReportHooks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	using Parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;
	using ParameterValue = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue;
	using ParameterState = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterState;
	using ParameterCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection;
	using ParameterValueCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection;

	internal static class ParameterConverter
	{
		/// <summary>
		/// Marker sent to clients inside selectAllValue and matched again by IsSelectAll. Because
		/// it is a writable static field, reassigning it changes both the outgoing marker and the
		/// incoming check for every caller.
		/// </summary>
		public static string SelectAllValue = "$selectAll";

		/// <summary>
		/// Maps the model data type to the runtime ParameterType. Any unmapped value falls to the
		/// default branch and throws ArgumentException.
		/// </summary>
		private static ParameterType ToParameterType(this ReportParameterDataType e)
		{
			switch (e)
			{
				case PageReportModel.ReportParameterDataType.String: 
					return ParameterType.String;
				case PageReportModel.ReportParameterDataType.DateTime: 
					return ParameterType.DateTime;
				case PageReportModel.ReportParameterDataType.Integer: 
					return ParameterType.Integer;
				case PageReportModel.ReportParameterDataType.Float: 
					return ParameterType.Float;
				case PageReportModel.ReportParameterDataType.Boolean:
					return ParameterType.Boolean;
				default:
					throw new ArgumentException("dt");
			}
		}

		/// <summary>
		/// Runs as a lazy iterator, so nothing executes until the result is enumerated. A null
		/// model collection yields no items.
		/// </summary>
		public static IEnumerable<object> ConvertParameters(ReportParameterCollection parameters, IEnumerable<Parameter> runtimeParameters)
		{
			if (parameters == null)
			{
				yield break;
			}

			// Built on the first enumeration. Duplicate runtime names make ToDictionary throw.
			var runtimeParametersDictionary = runtimeParameters.ToDictionary(p => p.Name);

			foreach (PageReportModel.ReportParameter param in parameters)
			{
				var p = runtimeParametersDictionary.ContainsKey(param.Name) ? runtimeParametersDictionary[param.Name] : null;

				// Collects the names of runtime parameters whose own DependentParameters list
				// contains this parameter, which is the reverse of that list.
				var dependentParameters = runtimeParameters.Where(item => item.DependentParameters.Any(dependent => dependent.Name == param.Name))
					.Select(item => item.Name);

				var validValues = new ExpandoObject();
				// A data set reference takes precedence over static values. With neither,
				// validValues stays an empty expando object.
				if (!string.IsNullOrEmpty(param.ValidValues?.DataSetReference?.DataSetName))
				{
					((dynamic)validValues).dataSet = param.ValidValues.DataSetReference;
				}
				else
				{
					if (param.ValidValues?.ParameterValues.Count > 0)
						((dynamic)validValues).values = param.ValidValues.ParameterValues.Select(v => new { label = v.Label.EvalConst(false), value = ConvertToNativeType(param.DataType.ToParameterType(), param.DateOnly, v.Value.EvalConst(false)) });
				}

				// Null when no runtime parameter has this name. Otherwise a multi-value parameter
				// gets an array of defaults and a single-value one gets the first default or null,
				// with DBNull reported as null.
				var defaultValues = p != null
					? new
					{
						values = param.MultiValue
							? (object)p.DefaultValues.OfType<ParameterValue>().Select(v => v.Value != System.DBNull.Value ? v.Value : null).ToArray()
							: p.DefaultValues.OfType<ParameterValue>().Select(v => v.Value != System.DBNull.Value ? v.Value : null).FirstOrDefault()
					}
					: null;

				// When the select-all expression yields null or an empty string, it is replaced by
				// an object { selectAll = marker }, which IsSelectAll recognises when the client
				// sends it back.
				var value = ConvertToNativeType(param.DataType.ToParameterType(), param.DateOnly, param.SelectAllValue?.EvalConst(false));
				if (string.IsNullOrEmpty(value?.ToString()))
				{
					value = new { selectAll = SelectAllValue };
				}

				// The runtime prompt wins, then the model prompt, then an empty string. The
				// display format below follows the same order.
				string prompt = p?.Prompt;
				if (string.IsNullOrEmpty(prompt))
				{
					prompt = !param.Prompt.IsNullOrEmpty() ? (string)param.Prompt : string.Empty;
				}

				string displayFormat = p?.DisplayFormat;
				if (string.IsNullOrEmpty(displayFormat))
				{
					displayFormat = !string.IsNullOrEmpty(param.DisplayFormat) ? param.DisplayFormat : string.Empty;
				}

				// State defaults to HasValidValue when there is no runtime counterpart.
				yield return new
				{
					name = param.Name,
					prompt,
					enableEmptyArray = param.EnableEmptyArray == PageReportModel.EnableEmptyArray.SelectAllValue,
					dataType = param.DataType.ToString(),
					allowBlank = param.AllowBlank,
					nullable = param.Nullable,
					multiValue = param.MultiValue,
					multiline = param.Multiline,
					hidden = param.Hidden,
					usedInQuery = param.UsedInQuery == PageReportModel.ReportParameterUsedInQuery.True,
					dependentParameters = dependentParameters.ToArray(),
					selectAllValue = value,
					validValues = (object)validValues,
					defaultValues,
					state = p?.State ?? GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterState.HasValidValue,
					dateOnly = param.DateOnly,
					displayFormat
				};
			}
		}

		/// <summary>
		/// Same as the overload below with no field lookups.
		/// </summary>
		public static object ParameterValues(
			object report,
			ResourceLocator resourceLocator,
			string[] parametersNames,
			Dictionary<string, object[]> parametersValues,
			ReportHooks config,
			bool skipValidValues)
		{
			return ParameterValues(report, resourceLocator, parametersNames, null, parametersValues, config, skipValidValues);
		}

		/// <summary>
		/// For a PageReport, config.Config is copied into an unset ConfigurationProvider and the
		/// document's parameters are used. For a Report model, the manager's own parameters are
		/// used.
		/// </summary>
		public static object ParameterValues(
			object report,
			ResourceLocator resourceLocator,
			string[] parametersNames,
			Dictionary<string, string[]> parametersFields,
			Dictionary<string, object[]> parametersValues,
			ReportHooks config,
			bool skipValidValues)
		{
			IEnumerable<Parameter> reportParameters = null;

			var rpm = GetReportParametersManager(report, resourceLocator, config, skipValidValues);
			PageReport pageReport = report as PageReport;
			if (pageReport != null)
			{
				if (pageReport.ConfigurationProvider is null && !(config.Config is null))
				{
					pageReport.ConfigurationProvider = config.Config;
				}
				reportParameters = pageReport.Document.Parameters;
			}
			else if (report is PageReportModel.Report)
			{
				reportParameters = rpm.Parameters.Cast<Parameter>();
			}

			return ParameterValues(reportParameters, parametersNames, parametersFields, parametersValues, rpm, skipValidValues);
		}

		private static object ParameterValues(
			IEnumerable<Parameter> parameters,
			string[] parametersNames,
			Dictionary<string, string[]> parametersFields,
			Dictionary<string, object[]> parametersValues,
			ReportParametersManager parametersManager,
			bool skipValidValues)
		{
			// Keeps the original sequence by name, so a parameter with no submitted value still
			// reports the values it held before ordering.
			var parametersDictionary = parameters.ToDictionary(p => p.Name);

			var prts = OrderParametersByDependency(parameters);

			// Values are applied in dependency order, so a parameter's valid values are refreshed
			// against values already applied to the ones ahead of it.
			ApplyParameters(prts, parametersValues, skipValidValues);

			// A null parametersNames means every parameter is returned.
			return prts.Where(parameter =>
				(parametersNames == null || parametersNames.Contains(parameter.Name)))
					.Select(parameter =>
					{
						var values = parameter.Values;
						var myParamFound = parametersValues.ContainsKey(parameter.Name);
						var curParamFound = parametersDictionary.ContainsKey(parameter.Name);

						if (!myParamFound && curParamFound)
						{
							values = parametersDictionary[parameter.Name].Values;
						}

						// Recomputes ValidValues after ApplyParameters has set values, so
						// cascading lists reflect the new selections.
						if (!skipValidValues)
						{
							// recalculate ValidValues
							parameter.RefreshParameterValues();
						}

						// empty parameters
						if (!parameter.MultiValue && parameter.Values.Count == 1)
						{
							// A single-value, non-nullable parameter whose only value is null or
							// DBNull is reported with an empty values list rather than a null
							// entry.
							if (parameter.Values[0].Value == null || parameter.Values[0].Value == System.DBNull.Value)
							{
								if (!parameter.Nullable)
								{
									values = new ParameterValueCollection();
								}
							}
						}

						// fields
						object[][] fieldsValues = null;

						// Only requested field names are looked up, and an empty name array skips
						// the data query.
						if (parametersFields != null && parametersFields.ContainsKey(parameter.Name))
						{
							var parameterFields = parametersFields[parameter.Name].ToArray();
							if (parameterFields.Length > 0)
							{
								// Each field name becomes an expression, with quotes doubled for
								// escaping. For example, a"b becomes =Fields.Item("a""b").Value.
								var expressions =
									parameterFields
										.Select(expression => ExpressionInfo.FromString("=Fields.Item(\"" + expression.Replace("\"", "\"\"") + "\").Value"))
										.ToArray();
								// Row i of the returned data is later paired by index with the
								// i-th valid value.
								fieldsValues = parametersManager?.GetData(parameter, expressions)?.ToArray();
							}
						}


						// Valid values are sorted ascending or descending using OrderByCondition
						// over label and value. An entry with both an empty label and a null value
						// is labelled "(null)". Single-value defaults are cut to at most one item.
						return new
						{
							parameterName = parameter.Name,
							data = new
							{
								validValues = ConditionalOrdering.IfThenElse(
									parameter.ValidValues.Cast<ParameterValue>().Select((v, i) =>
										new
										{
											fields = fieldsValues?.ElementAt(i),
											value = v.Value == System.DBNull.Value ? null : v.Value,
											label = string.IsNullOrEmpty(v.Label) && (v.Value == null || v.Value == System.DBNull.Value) ? "(null)" : v.Label
										}
									),
									() => parameter.OrderByDirection == PageReportModel.OrderByDirection.Asc,
									pairs =>
										ConditionalOrdering.OrderBy(pairs, parameter.OrderByCondition, k => k.label, v => v.value),
									pairs =>
										ConditionalOrdering.OrderByDescending(pairs, parameter.OrderByCondition, k => k.label, v => v.value)),

								values = values.Cast<ParameterValue>().Select(v => v.Value == System.DBNull.Value ? null : v.Value),

								defaultValues = parameter.MultiValue ? parameter.DefaultValues.Cast<ParameterValue>().Select(v => v.Value == System.DBNull.Value ? null : v.Value).ToArray() : parameter.DefaultValues.Cast<ParameterValue>().Select(v => v.Value == System.DBNull.Value ? null : v.Value).Take(1).ToArray()
							}
						};
					}).ToDictionary(t => t.parameterName, t => t.data);
		}

		/// <summary>
		/// Sorts by QueryParameter first, then pushes depth-first. Enumerating the stack yields
		/// each parameter before the entries of its DependentParameters list. For example, if A
		/// lists B, B is pushed, then A, and enumeration gives A then B.
		/// </summary>
		internal static IReadOnlyCollection<Parameter> OrderParametersByDependency(IEnumerable<Parameter> parameters)
		{
			var stack = new Stack<Parameter>();
			CalculateDependentParameters(parameters.OrderBy(p => p.QueryParameter), stack, new HashSet<string>());
			return stack;
		}

		/// <summary>
		/// processedNames stops a parameter reached through several paths from being pushed twice.
		/// The name is recorded only after its dependents have been pushed.
		/// </summary>
		private static void CalculateDependentParameters(
			IEnumerable<Parameter> parameters,
			Stack<Parameter> stack,
			HashSet<string> processedNames)
		{
			foreach (var p in parameters)
			{
				if (processedNames.Contains(p.Name))
				{
					continue;
				}

				CalculateDependentParameters(p.DependentParameters, stack, processedNames);

				stack.Push(p);
				processedNames.Add(p.Name);
			}

		}

		/// <summary>
		/// Replaces the values of every parameter that has an entry in parameterValues and leaves
		/// the rest unchanged. A null or empty dictionary changes nothing. The result is true only
		/// when every parameter, touched or not, has state HasValidValue.
		/// </summary>
		public static bool ApplyParameters(IReadOnlyCollection<Parameter> reportParameters, IDictionary<string, object[]> parameterValues, bool skipValidValues)
		{
			if (parameterValues != null && parameterValues.Count > 0)
			{
				foreach (var p in reportParameters)
				{
					object[] paramValues;
					if (parameterValues.TryGetValue(p.Name, out paramValues))
					{
						p.Values.Clear();
						// An empty array on a blank-allowed parameter becomes one empty-string
						// value, because ConvertToNativeType returns "" unchanged.
						if (p.AllowBlank && paramValues.Length == 0)
						{
							p.Values.Add(new ParameterValue { Value = ConvertToNativeType(ParameterType.String, p.DateOnly, String.Empty) });
						}
						else
						{
							// Only the first submitted value is checked for the select-all marker.
							var selectAll = IsSelectAll(paramValues.FirstOrDefault());
							// Valid values are refreshed unless skipped or marked unavailable.
							// Values is cleared again after the refresh so that only the submitted
							// or select-all values remain.
							if (!skipValidValues && p.State != GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterState.MissingValidValue && p.State != GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterState.DynamicValuesUnavailable)
							{
								p.RefreshParameterValues();
								p.Values.Clear();
							}
							// Select-all copies the current valid values. Otherwise each raw value
							// is converted to the parameter's data type.
							if (selectAll)
							{
								p.Values.AddRange(p.ValidValues.Cast<ParameterValue>().ToArray());
							}
							else
							{
								p.Values.AddRange(Array.ConvertAll(paramValues, e => new ParameterValue { Value = ConvertToNativeType(p.DataType, p.DateOnly, e) }));
							}
						}
					}
				}
			}

			return reportParameters.All(p => p.State == ParameterState.HasValidValue);
		}

		/// <summary>
		/// True only for a JsonElement object whose selectAll string equals SelectAllValue. Plain
		/// strings or other types never match.
		/// </summary>
		private static bool IsSelectAll(object val)
		{
			if (val is JsonElement)
			{
				var jv = (JsonElement)val;
				if (jv.ValueKind == JsonValueKind.Object)
				{
					return jv.GetProperty("selectAll").GetString() == SelectAllValue;
				}
			}
			return false;
		}

		/// <summary>
		/// Null stays null. Other values are formatted with the invariant culture and an empty
		/// result is returned as "". On a FormatException the string is returned unchanged, so the
		/// Integer input "4.5" comes back as "4.5" while "42" becomes 42L. String has no case and
		/// always returns the text.
		/// </summary>
		private static object ConvertToNativeType(ParameterType type, bool dateOnly, object value)
		{
			if (value == null)
			{
				return null;
			}

			var sv = string.Format(CultureInfo.InvariantCulture, "{0}", value);
			if (string.IsNullOrEmpty(sv))
			{
				return sv;
			}

			try
			{
				switch (type)
				{
					case ParameterType.Boolean:
						return Convert.ToBoolean(sv, CultureInfo.InvariantCulture);
					case ParameterType.DateTime:
						var dt = ParseDateTimeISO(sv);
						// dateOnly drops the time part, so 2020-01-02T10:30 becomes midnight of
						// that day.
						return dateOnly ? dt.Date : dt;
					case ParameterType.Integer:
						return Convert.ToInt64(sv, CultureInfo.InvariantCulture);
					case ParameterType.Float:
						return Convert.ToDouble(sv, CultureInfo.InvariantCulture);
				}
			}
			catch (FormatException)
			{
			}

			return sv;
		}

		/// <summary>
		/// RoundtripKind keeps the Utc or Local kind implied by a trailing Z or offset. When that
		/// parse fails, Convert.ToDateTime either parses the text or throws a FormatException,
		/// which ConvertToNativeType catches.
		/// </summary>
		private static DateTime ParseDateTimeISO(string value)
		{
			if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var res))
			{
				return res;
			}
			return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Builds a separate parameters manager from the hook callbacks and returns its parameters.
		/// It is called anew on each LocateDataSourceEx lookup.
		/// </summary>
		public static ParameterCollection GetDocumentParameters(Report report, ReportHooks config, bool skipValidValues)
		{
			return DataTreeBuilder.CreateReportParametersManager(report, null, skipValidValues, new DataTreeBuilderConfig()
			{
				LocateDataSource = config.LocateDataSource,
				ResolveCredentials = config.ResolveCredentials,
				DataProviders = config.DataProvidersFactory
			}, null, null).Parameters;
		}

		/// <summary>
		/// Returns null unless the object is a PageReport or a Report model.
		/// </summary>
		public static ReportParametersManager GetReportParametersManager(object reportObj, ResourceLocator resourceLocator, ReportHooks config, bool skipValidValues)
		{
			var pageReport = reportObj as PageReport;
			Report report = null;

			if (pageReport != null)
			{
				report = pageReport?.Report ?? (Report)reportObj;
			}
			else
			{
				if (reportObj is Report reportModel)
				{
					report = reportModel;
				}
			}

			if (report == null)
			{
				return null;
			}

			// Each callback tries the PageReport document's own function first, then the hooks.
			// Data sources fall back to null, and credentials fall back to an empty
			// LoginPasswordCredentials.
			return ParametersManagerBuilder.CreateForReport(report, new DataTreeBuilderConfig
			{
				DataProviders = config.DataProvidersFactory,
				LocateDataSource = args =>
				{
					if (pageReport?.Document.LocateDataSourceFn != null)
					{
						return pageReport.Document.LocateDataSourceFn(args);
					}
					else if (config.LocateDataSourceEx != null)
					{
						var info = new LocateDataSourceArgs(ConvertToDataParameter((IEnumerable<Parameter>)GetDocumentParameters(report, config, skipValidValues)), args.Parameters, args.Report, args.DataSet);
						return config.LocateDataSourceEx(info);
					}
					else if (config.LocateDataSource != null)
					{
						return config.LocateDataSource(args);
					}
					else
					{
						return null;
					}
				},
				ResolveCredentials = (source, dataSetName) =>
				{
					if (pageReport?.Document.ResolveCredentialsFn != null)
					{
						return pageReport.Document.ResolveCredentialsFn(source, dataSetName);
					}
					else if (config.ResolveCredentials != null)
					{
						return config.ResolveCredentials(source, dataSetName);
					}
					else
					{
						return new LoginPasswordCredentials();
					}
				},
			}, null, true);
		}

		/// <summary>
		/// No values gives null, a multi-value parameter gives the whole array, and any other
		/// parameter gives its first value.
		/// </summary>
		public static DataParameter[] ConvertToDataParameter(IEnumerable<Parameter> parameters) => 
			parameters.Select(p => new DataParameter(p.Name, ((object[])p.ValuesArray).Length == 0 ? null : (p.MultiValue ? (object[])p.ValuesArray : ((object[])p.ValuesArray)[0]))).ToArray();

		/// <summary>
		/// Chooses by count, not by a multi-value flag. Two or more entries give an array, exactly
		/// one gives a scalar, and none gives null.
		/// </summary>
		public static DataParameter[] ConvertToDataParameter(Dictionary<string, List<ReportParameterInfo<Variant>>> parameters) =>
			parameters.Select(p => new DataParameter(p.Key, p.Value.Count == 0 ? null : (p.Value.Count > 1 ? p.Value.Select(v => v.Value.ToObject()).ToArray() : p.Value[0].Value.ToObject()))).ToArray();
	}
}
