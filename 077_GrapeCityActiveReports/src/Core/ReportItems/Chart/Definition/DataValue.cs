using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// A value of a data series: an expression and its caption (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class DataValue
	{
		public ExpressionInfo Value { get; set; } = ExpressionInfo.EmptyString;
		public ExpressionInfo Caption { get; set; } = ExpressionInfo.EmptyString;
	}
}
