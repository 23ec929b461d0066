/*
 * Copies a list of report parameters by adding each parameter's own Clone result to a new
 * collection, in the same order.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// <para>
	/// Represents a collection of <see cref="GrapeCity.ActiveReports.PageReportModel.ReportParameter"/> objects.
	/// </para>
	/// </summary>
	[System.Serializable]
	public sealed class ReportParameterCollection : System.Collections.ObjectModel.Collection<GrapeCity.ActiveReports.PageReportModel.ReportParameter>, System.ICloneable
	{

		/// <summary>
		/// Explicit implementation, so callers reach it only through an ICloneable reference; an
		/// empty collection yields a new empty one.
		/// </summary>
		object System.ICloneable.Clone()
		{
			var result = new ReportParameterCollection();
			foreach (var parameter in this)
				result.Add((ReportParameter)parameter.Clone());
			return result;
		}
	}
}
