using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.ActiveReports.Rdl.Tools
{
	public static class ParameterCollectionExtensions
	{
		/// <summary>
		/// Sorts the report parameters cascadingly for the correct evaluation, as a parametr can be dependent on other parameter.
		/// </summary>
		/// <param name="initialParameters">The report parameters to be sorted.</param>
		/// <returns>Checks for cyclic references in an Ordered Dictionary and throws an exception if any are found.</returns>
		public static IOrderedDictionary Sort(this ReportParameterCollection initialParameters)
		{
			var cascadParameters = BuildGraph(initialParameters);

			CheckCyclicParameters(cascadParameters);

			return SortCascadParam(cascadParameters);
		}

		/// <param name="parameters">this is the source report parameter collection</param>
		/// <returns>Returns a dictionary, where key is a source parameter (like: 1stParameter, Query_Param.Label) and
		/// value is a list of that dependent parameters (in this case it is country_id and 2ndformulaparam)</returns>
		private static IOrderedDictionary BuildGraph(ReportParameterCollection parameters)
		{
			OrderedDictionary cascadingParameters = new OrderedDictionary();
			foreach (ReportParameter parameter in parameters)
			{
				List<ReportParameter> DependentParameters = new List<ReportParameter>();
				foreach (ParameterValue parameterValue in parameter.ValidValues.ParameterValues)
				{
					// Every parameter referenced by each valid-value expression is recorded.
					foreach (ReportParameter DependentParameter in FindAll(parameterValue.Value, parameters))
					{
						if (!DependentParameters.Contains(DependentParameter))
						{
							DependentParameters.Add(DependentParameter);
						}
					}
				}
				foreach (ExpressionInfo Exp in parameter.DefaultValue.Values)
				{
					// Default value expressions add dependencies the same way, and duplicates are
					// skipped.
					foreach (ReportParameter DependentParameter in FindAll(Exp, parameters))
					{
						if (!DependentParameters.Contains(DependentParameter))
						{
							DependentParameters.Add(DependentParameter);
						}
					}
				}
				// The key is the parameter itself and the value is the list of parameters it
				// depends on, in collection order.
				cascadingParameters.Add(parameter, DependentParameters);
			}
			return cascadingParameters;
		}

		/// <summary>
		/// Returns every parameter of the collection that the expression references.
		/// </summary>
		private static IEnumerable<ReportParameter> FindAll(ExpressionInfo expParam, ReportParameterCollection parameters)
		{
			foreach (var refparam in expParam.GetReferencedParameters())
			{
				var param = parameters.FirstOrDefault(n => n.Name == refparam);
				if (param != null)
				{
					yield return param;
				}
			}
		}

		private static void CheckCyclicParameters(IOrderedDictionary cascadParameters)
		{
			foreach (DictionaryEntry parameter in cascadParameters)
			{
				if (IsDependentParameter((ReportParameter)parameter.Key, (List<ReportParameter>)parameter.Value, cascadParameters))
				{
					// The message names the parameter's prompt, or its name when the prompt is
					// empty, and is joined with no separator.
					throw new Exception("Cyclic report parameter references." + (((ReportParameter)parameter.Key).Prompt.IsNullOrEmpty() ? ((ReportParameter)parameter.Key).Name : (string)((ReportParameter)parameter.Key).Prompt));
				}
			}
		}

		/// <summary>
		/// The visited set ensures each dependency is expanded once, which stops the recursion on
		/// cycles that do not include the parameter being checked. Those cycles are reported when
		/// their own members are checked.
		/// </summary>
		private static bool IsDependentParameter(ReportParameter parameterToMatch, IList<ReportParameter> dependencies, IOrderedDictionary cascadParameters, HashSet<ReportParameter> visited = null)
		{
			visited = visited ?? new HashSet<ReportParameter>();
			foreach (var item in dependencies)
			{
				var dependency = FindDependentParam(item, cascadParameters);
				//If param indirectly dependent on same param, its cylcic
				if (item == parameterToMatch || (visited.Add(item) && IsDependentParameter(parameterToMatch, dependency, cascadParameters, visited)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each parameter's dependencies are placed before the parameter itself. If the resulting
		/// order differs from the input order, the method runs again on its own output, until a
		/// pass leaves the order unchanged. This only ends reliably because cycles have already
		/// been rejected.
		/// </summary>
		private static IOrderedDictionary SortCascadParam(IOrderedDictionary cascadParameters)
		{
			IOrderedDictionary SortedParameters = new OrderedDictionary();
			foreach (DictionaryEntry parameters in cascadParameters)
			{
				foreach (ReportParameter key in (IEnumerable)parameters.Value)
				{
					var dependentParameters = FindDependentParam(key, cascadParameters);
					if (!SortedParameters.Contains(key))
					{
						SortedParameters.Add(key, dependentParameters);
					}
				}
				if (!SortedParameters.Contains(parameters.Key))
				{
					SortedParameters.Add(parameters.Key, parameters.Value);
				}
			}

			for (int i = 0; i < SortedParameters.Count; i++)
			{
				if (cascadParameters[i] != SortedParameters[i])
				{
					SortedParameters = SortCascadParam(SortedParameters);
					break;
				}
			}

			return SortedParameters;
		}

		private static IList<ReportParameter> FindDependentParam(ReportParameter parameter, IOrderedDictionary cascadParameters)
		{
			foreach (DictionaryEntry CascadParameter in cascadParameters)
			{
				if (CascadParameter.Key == parameter)
				{
					return (List<ReportParameter>)CascadParameter.Value;
				}
			}
			return null;
		}
	}
}
