/*
 * Assigns a sequence of values to a report parameter found by name.
 */
namespace GrapeCity.Viewer.Common.Model
{
	public static class ParameterizedReportExtensions
	{
		public static void SetParameter(this global::GrapeCity.Viewer.Common.Model.IParameterizedReport parameterizedReport, string name, global::System.Collections.Generic.IEnumerable<object> values)
		{
			// Names match case-insensitively under the invariant culture; an unknown name throws
			// ArgumentException.
			IReportParameter parameter = global::System.Linq.Enumerable.FirstOrDefault(parameterizedReport.Parameters, (IReportParameter p) => string.Equals(p.Name, name, global::System.StringComparison.InvariantCultureIgnoreCase));
			if (parameter == null)
			{
				throw new global::System.ArgumentException(string.Format("Report parameter '{0}' does not exist", name));
			}
			// Values is cleared first, then each input is mapped to an AvailableValues entry. The
			// first unmatched input throws, and entries added before it remain.
			if (parameter.MultiValue)
			{
				parameter.Values.Clear();
				foreach (object value in values)
				{
					IReportParameterValue parameterValue = global::System.Linq.Enumerable.FirstOrDefault(parameter.AvailableValues, (IReportParameterValue p) => CompareValues(p.Value, value));
					if (parameterValue == null)
					{
						throw new global::System.ArgumentException(string.Format("Report parameter '{0}' has invalid value.", name));
					}
					parameter.Values.Add(parameterValue);
				}
			}
			else
			{
				// Only the first item is kept, or null when the sequence is empty. AvailableValues
				// is not checked here.
				parameter.Value = global::System.Linq.Enumerable.FirstOrDefault(values);
			}
		}

		/// <summary>
		/// Converts the target to the source's runtime type before comparing, so the int 5 matches
		/// the string "5". A conversion failure counts as no match, and a null source matches only
		/// a null target.
		/// </summary>
		private static bool CompareValues(object source, object target)
		{
			if (source == null)
			{
				return target == null;
			}
			global::System.Type sourceType = source.GetType();
			try
			{
				object converted = global::System.Convert.ChangeType(target, sourceType);
				return source.Equals(converted);
			}
			catch (global::System.InvalidCastException)
			{
				return false;
			}
			catch (global::System.FormatException)
			{
				return false;
			}
			catch (global::System.OverflowException)
			{
				return false;
			}
		}
	}
}
