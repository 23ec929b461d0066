/*
 * Data scope for tablix header content: it passes the content, data scope, evaluation context and
 * parents to DataScopeBase, with null as the last base argument, and adds no members.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using Definitions = GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TablixHeaderScope : DataScopeBase
    {
        public TablixHeaderScope(Definitions.Content content, DataTree<object>.Scope scope, IEvaluationContext context, IDataScope[] parents) : base(content, scope, context, parents, null)
        {
        }
    }
}
