/*
 * Wraps a subreport's data-tree list as a data scope with exactly one parent. The constructor
 * hands the base class the subreport's Content and the list's Scope, reached by casting to the
 * Region and DataRegion base types. It then keeps the definition and the list so callers can read
 * them back.
 */
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class SubreportScope : GrapeCity.ActiveReports.Rendering.Data.DataScopeBase
{
	private GrapeCity.Enterprise.Data.DataEngine.Definitions.Subreport definition;

	private GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.List region;

	public GrapeCity.Enterprise.Data.DataEngine.Definitions.Subreport Definition
	{
		get
		{
			return this.definition;
		}
		private set
		{
			this.definition = value;
		}
	}

	public GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.List Region
	{
		get
		{
			return this.region;
		}
		private set
		{
			this.region = value;
		}
	}

	/// <summary>
	/// Takes the first group of the list as the subreport's report data, or null when the list has
	/// no groups.
	/// </summary>
	public GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope ReportData => Region.Groups.FirstOrDefault();

	/// <summary>
	/// Definition and Region are assigned only after the base constructor has run, so they are
	/// still null while the base class is being built.
	/// </summary>
	public SubreportScope(GrapeCity.Enterprise.Data.DataEngine.Definitions.Subreport def, GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.List region, IEvaluationContext evaluationContext, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope parent)
		: base(((GrapeCity.Enterprise.Data.DataEngine.Definitions.Region)def).Content, ((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.DataRegion)region).Scope, evaluationContext, new GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope[1] { parent })
	{
		Definition = def;
		Region = region;
	}
}
