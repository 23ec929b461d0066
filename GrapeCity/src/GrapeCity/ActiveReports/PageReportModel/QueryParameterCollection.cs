/*
 * A serializable collection of QueryParameter objects that adds nothing to the standard Collection
 * behavior.
 */
using System.Collections.ObjectModel;
using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Collection of QueryParameter
	/// </summary>
	[Serializable]
	public sealed  class QueryParameterCollection:Collection<QueryParameter>
	{
		/// <summary>
		/// Being internal, only code in this assembly can create instances.
		/// </summary>
		internal QueryParameterCollection()
		{
		}
	}
}
