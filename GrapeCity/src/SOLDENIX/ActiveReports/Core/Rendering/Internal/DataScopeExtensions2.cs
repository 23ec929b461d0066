/*
 * Walks the data-scope hierarchy and resolves the key under which a report item's toggle state is
 * stored. Ancestors yields each parent in turn, each followed at once by that parent's own
 * ancestors, so the order is depth-first. GetToggleItemKey looks the item up in the context's
 * toggle map, climbs to the owning scope and builds a ReportItemKey from it. IsToggleStateChanged
 * passes that key to the interactivity toggle states.
 */
#region usings

using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.Expressions.Tools;

#endregion

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class DataScopeExtensions2
	{
		public static IEnumerable<IDataScope> Ancestors(this IDataScope scope)
		{
			if (scope == null)
			{
				throw new System.ArgumentNullException("scope");
			}

			for (int n = 0; n < scope.Parents.Length; n++)
			{
				var parent = scope.Parents[n];
				yield return parent;
				foreach (var s in parent.Ancestors())
				{
					yield return s;
				}
			}
		}

		public static bool IsToggleStateChanged(this IDataScopeInternal imp, IReportRenderingContext ctx, object textBoxObject, string textboxName)
		{
			ReportItemKey rik = GetToggleItemKey(imp, ctx, textBoxObject, textboxName);
			return ctx.Interactivity.ToggleStates.IsToggleStateChanged(rik);
		}

		public static ReportItemKey GetToggleItemKey(this IDataScopeInternal imp, IReportRenderingContext ctx, object reportItemDef, string textboxName)
		{
			// An item with no entry in the toggle map has no toggle scope, so the Null key is
			// returned.
			if (!ctx.ToggleMap.TryGetValue(reportItemDef, out var groupingLevel, out int parentIndex))
			{
				return ReportItemKey.Null;
			}

			// At each step the parent at parentIndex is taken, clamped to the last parent: with
			// parentIndex 2 and one parent, Parents[0] is used. Collection tablix members are
			// dropped, and groupingLevel of the remaining scopes are skipped.
			imp = imp.Flatten<IDataScope>(scope => scope.Parents[System.Math.Min(scope.Parents.Length - 1, parentIndex)])
				.Where(scope => !(scope is TablixMemberScope member) || !member.IsCollection).Skip(groupingLevel).FirstOrDefault() as IDataScopeInternal;
			return imp != null
			   ? new ReportItemKey(imp.Id, textboxName, ctx.ReportInternalName)
			   : ReportItemKey.Null;
		}
	}
}
