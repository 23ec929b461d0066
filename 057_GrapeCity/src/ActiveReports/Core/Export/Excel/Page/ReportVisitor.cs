using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page
{
	/// <summary>
	/// Walks a rendered report's data (the data members that the data exports read: DataElementName and
	/// DataElementOutput of its items) and hands its tables to the context's writer: the report's own fields as one
	/// table named after the report, then each data region (table, tablix, list ...) as a table of its records, with a
	/// column for each field name in the order the names first appear.
	/// </summary>
	internal static class ReportVisitor
	{
		public static void Visit(IReport report, VisitContext context, CancellationToken cancel)
		{
			var root = report.GetData(TargetDeviceKind.Export);
			var members = root.Children.ToList();
			var fields = members.Where(m => m.Type == DataType.Field).ToList();
			if (fields.Count > 0)
				context.Writer.WriteTable(root.Name ?? "Report", fields.Select(f => (object)f.Name).ToArray(), new[] { fields.Select(f => f.Value).ToArray() });
			foreach (var region in members.Where(m => m.Type != DataType.Field))
			{
				cancel.ThrowIfCancellationRequested();
				var records = DataMemberUngrouper.Ungroup(region)
					.SelectMany(m => m.Type == DataType.Collection ? m.Children : new[] { m })
					.Select(r => r.Children.Where(f => f.Type == DataType.Field).ToList())
					.Where(r => r.Count > 0)
					.ToList();
				var names = records.SelectMany(r => r.Select(f => f.Name)).Distinct().ToList();
				var rows = records.Select(r =>
				{
					cancel.ThrowIfCancellationRequested();
					return names.Select(n => r.FirstOrDefault(f => f.Name == n)?.Value).ToArray();
				});
				context.Writer.WriteTable(region.Name, names.Cast<object>().ToArray(), rows);
			}
		}
	}
}
