/*
 * Decides whether a report data snapshot holds any data by walking its result tree recursively. A
 * scope has data if any of its data regions does, or, when value checking is on, if it holds
 * values.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore
{
	static class ReportDataSnapshotExtensions
	{
		public static bool HasData(this ReportDataSnapshot data)
		{
			return HasData(((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Snapshot)data.ResultTree).Data);
		}

		private static bool HasData(GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope data, bool checkValue = false)
		{
			return data.Regions.Any(x => HasData(x, checkValue)) || (checkValue && data.Values.Length > 0);
		}

		private static bool HasData(GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.DataRegion x, bool checkValue)
		{
			if (x is GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.List l)
			{
				// With exactly one group, that group counts only if it holds values or nested
				// data. With two or more groups, the list counts as having data.
				if (l.Groups.Count == 1)
					return HasData(x.Scope, checkValue) || HasData(l.Groups.FirstOrDefault(), true);

				else
					return HasData(x.Scope, checkValue) || l.Groups.Count > 0;
			}

			if (x is GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Tablix t)
			{
				// A tablix whose body is a single row without cells counts as empty.
				if (t.Body != null && t.Body.Count == 1 && t.Body[0].Cells.Length == 0)
					return false;
				else
					return t.Body != null && t.Body.Count > 0;
			}

			return false;
		}
	}
}
