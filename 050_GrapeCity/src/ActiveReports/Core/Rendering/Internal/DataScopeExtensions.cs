/*
 * Extension methods over data scopes. One walks the parent graph, and the others locate the scope
 * that owns a toggle so its state can be checked. GetToggleItemKey reads a scope depth and a
 * parent index from the rendering context's toggle map. It walks up from the given scope and
 * builds a key from the scope it reaches. IsToggleStateChanged passes that key to the context's
 * toggle-state store.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class DataScopeExtensions
    {
        /// <summary>
        /// Yields each parent, then that parent's ancestors, before moving to the next parent. A
        /// scope reachable through two parents is yielded once per path. Because this is an
        /// iterator, the null check only throws when enumeration starts.
        /// </summary>
        public static IEnumerable<IDataScope> Ancestors(this IDataScope scope)
        {
            if (scope == null)
            {
                throw new ArgumentNullException(nameof(scope));
            }
            foreach (var parent in scope.Parents)
            {
                yield return parent;
                foreach (var ancestor in parent.Ancestors())
                {
                    yield return ancestor;
                }
            }
        }

        public static bool IsToggleStateChanged(this IDataScopeInternal dataScope, IReportRenderingContext renderingContext, object itemDef, string toggleItem)
        {
            var key = GetToggleItemKey(dataScope, renderingContext, itemDef, toggleItem);
            return renderingContext.Interactivity.ToggleStates.IsToggleStateChanged(key);
        }

        public static ReportItemKey GetToggleItemKey(this IDataScopeInternal dataScope, IReportRenderingContext renderingContext, object itemDef, string toggleItem)
        {
            if (renderingContext.ToggleMap.TryGetValue(itemDef, out var toggleScopeIndex, out var parentIndex))
            {
                // Each step up takes Parents[parentIndex], clamped to the last parent, so
                // parentIndex 2 on a scope with one parent takes Parents[0]. Collection tablix
                // members are dropped before skipping toggleScopeIndex scopes.
                dataScope = dataScope.Flatten<IDataScope>(a => a.Parents[Math.Min(a.Parents.Length - 1, parentIndex)])
                    .Where(a => !(a is TablixDataMember member) || !member.IsCollection)
                    .Skip(toggleScopeIndex)
                    .FirstOrDefault() as IDataScopeInternal;
                // If there are fewer matching scopes than the toggle depth, the null key is
                // returned.
                if (dataScope == null)
                {
                    return ReportItemKey.Null;
                }
                return new ReportItemKey(dataScope.Id, toggleItem, renderingContext.ReportInternalName);
            }

            return ReportItemKey.Null;
        }
    }
}
