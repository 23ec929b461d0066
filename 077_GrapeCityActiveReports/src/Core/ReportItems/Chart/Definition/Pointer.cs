using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// A gauge pointer of a plot (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class Pointer
	{
		public ExpressionInfo End { get; set; } = ExpressionInfo.EmptyString;
	}
}
