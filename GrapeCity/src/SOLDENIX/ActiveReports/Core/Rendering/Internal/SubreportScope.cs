/*
 * Wraps a subreport definition and its data region as a data scope whose only parent is the given
 * scope, evaluating against the region's own scope.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using System.Collections.Generic;
using System.Linq;
using IDataScopeInternal = GrapeCity.ActiveReports.Rendering.IDataScopeInternal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class SubreportScope : DataScopeBase
    {
        public Subreport Definition
        {
            get;
            private set;
        }

        public DataTree<object>.List Region
        {
            get;
            private set;
        }

        /// <summary>
        /// The region's first group node, or null when the region has no groups.
        /// </summary>
        public DataTree<object>.Scope ReportData => Region.Groups.FirstOrDefault();

        /// <summary>
        /// Both def and region are dereferenced in the base call, so neither may be null.
        /// </summary>
        public SubreportScope(Subreport def, DataTree<object>.List region, IEvaluationContext evaluationContext, IDataScope parentDataScope)
            : base(def.Content, region.Scope, evaluationContext, new IDataScope[1] { parentDataScope })
        {
            Definition = def;
            Region = region;
        }
    }
}
