/*
 * A sealed data scope that adds nothing to DataScopeBase: it passes a content definition, a
 * data-tree scope, an evaluation context and its parent scopes straight to the base constructor.
 * TablixData and TablixDataMember use it for tablix corners, body cells and member headers.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class RegionScope : GrapeCity.ActiveReports.Rendering.Data.DataScopeBase
{
	public RegionScope(GrapeCity.Enterprise.Data.DataEngine.Definitions.Content def, GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope scope, IEvaluationContext evaluationContext, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope[] parents)
		: base(def, scope, evaluationContext, parents)
	{
	}
}
