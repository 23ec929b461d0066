/*
 * Holds a report's parameters and implements ICloneable explicitly, so a clone is a new collection
 * filled with each parameter's own Clone result.
 */
using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A collection of <see cref="ReportParameter"/>.
	/// </summary>
	[Serializable]
	public sealed class ReportParameterCollection: System.Collections.ObjectModel.Collection<ReportParameter>, ICloneable
	{
		object ICloneable.Clone()
		{
			var clone = new ReportParameterCollection();

			foreach(var parameter in this)
			{
				clone.Add((ReportParameter)parameter.Clone());
			}

			return clone;
		}
	}
}
