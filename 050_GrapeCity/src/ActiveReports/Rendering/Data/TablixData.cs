/*
 * Exposes a tablix region's definition and its computed data tree as a tree of data scopes. The
 * constructor pairs the definition's row and column members with their data members, wraps each
 * axis in a lazily built collection of TablixDataMember, and creates a Corner scope over the
 * region's own content. GetCell locates a body cell from one row member and one column member: the
 * definition cell by each member's DefIndex and the data cell by each data member's Id. NoRows
 * reports whether no member header, corner value or body cell holds data.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using ScopeKey = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ScopeKey;
using TablixMember = GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.TablixMember;

namespace GrapeCity.ActiveReports.Rendering.Data;

public sealed class TablixData : DataScopeBase, GrapeCity.ActiveReports.Core.Rendering.Internal.IDataScopeEvaluator, IDataScopeInternal, IDataScope, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService
{
	/// <summary>
	/// Maps a definition member to its leaf position in the body definition, or to -1 when the
	/// member is not a leaf.
	/// </summary>
	private delegate int IndexFn(GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember member);

	public GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix Definition { get; private set; }

	public GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Tablix Data { get; private set; }

	public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<TablixDataMember> RowMembers { get; private set; }

	public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<TablixDataMember> ColumnMembers { get; private set; }

	public IDataScopeInternal Corner { get; private set; }

	public override string Name => Definition.Name;

	public bool NoRows
	{
		get
		{
			// True only when all four checks find nothing: the row members' first-member chain,
			// the column members' first-member chain, any non-null corner value, and any non-null
			// value in any body cell.
			if (!IsMemberValuesExist(RowMembers) && !IsMemberValuesExist(ColumnMembers) && !Corner.Scope.Values.Any((object val) => val != null) && !Data.Body.Any((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.TablixRow row) => row.Cells.Any((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope cell) => cell.Values.Any((object value) => value != null))))
			{
				return true;
			}
			return false;
		}
	}

	public TablixData(GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix def, GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Tablix data, GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext evaluationContext, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope parent)
		: this(def, data, evaluationContext, parent, null)
	{
	}

	/// <summary>
	/// The base scope and Corner are built over the same region content and data scope. Corner
	/// takes this tablix as its single parent.
	/// </summary>
	public TablixData(GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix def, GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Tablix data, GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext evaluationContext, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope parent, ScopeKey? scopeKey)
		: base(((GrapeCity.Enterprise.Data.DataEngine.Definitions.Region)def).Content, ((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.DataRegion)data).Scope, evaluationContext, new GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope[1] { parent }, null, scopeKey)
	{
		Definition = def;
		Data = data;
		// Each index function is built from its own axis's top-level definitions, so row leaves
		// and column leaves are numbered independently, each starting at 0.
		RowMembers = CreateMembers(Definition.RowMembers, Data.RowMembers, MakeIndexFn(Definition.RowMembers)).ToLazyItemCollection();
		ColumnMembers = CreateMembers(Definition.ColumnMembers, Data.ColumnMembers, MakeIndexFn(Definition.ColumnMembers)).ToLazyItemCollection();
		Corner = new GrapeCity.ActiveReports.Core.Rendering.Internal.RegionScope(((GrapeCity.Enterprise.Data.DataEngine.Definitions.Region)Definition).Content, ((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.DataRegion)data).Scope, evaluationContext, new GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope[1] { this });
	}

	/// <summary>
	/// Looks only at the first member at each level. It returns true when a deeper first member has
	/// values, when this first member's header scope has any value (nulls count, since Any has no
	/// predicate), or when a tablix nested in the header data holds a non-null body cell value. An
	/// empty collection gives false.
	/// </summary>
	private bool IsMemberValuesExist(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<TablixDataMember> tablixDataMembers)
	{
		if (tablixDataMembers.Count == 0)
		{
			return false;
		}
		TablixDataMember firstMember = tablixDataMembers.First();
		if (firstMember.Members.Any() && IsMemberValuesExist(firstMember.Members))
		{
			return true;
		}
		if (firstMember.Header.Scope.Values.Any())
		{
			return true;
		}
		return firstMember.Data.Header.Regions.OfType<GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Tablix>().Any((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Tablix r) => r.Body.Any((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.TablixRow row) => row.Cells.Any((GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope cell) => cell.Values.Any((object value) => value != null))));
	}

	/// <summary>
	/// Example: a row member with DefIndex 1 and data Id 3, and a column member with DefIndex 0 and
	/// data Id 2, give definition cell Body[1].Cells[0] and data cell Body[3].Cells[2]. The new
	/// cell scope uses the row member's evaluation context.
	/// </summary>
	public IDataScopeInternal GetCell(TablixDataMember rowMember, TablixDataMember columnMember)
	{
		GrapeCity.Enterprise.Data.DataEngine.Definitions.Content content = Definition.Body[rowMember.DefIndex].Cells[columnMember.DefIndex];
		GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope scope = Data.Body[rowMember.Data.Id].Cells[columnMember.Data.Id];
		GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope[] parents = new IDataScope[2] { rowMember, columnMember };
		return new GrapeCity.ActiveReports.Core.Rendering.Internal.RegionScope(content, scope, rowMember.EvaluationContext, parents);
	}

	/// <summary>
	/// Pairs definitions with data members through ZipEx. Each new member gets a callback that
	/// builds its own children with the same index function. The member's constructor wraps that
	/// sequence with ToLazyItemCollection.
	/// </summary>
	private IEnumerable<TablixDataMember> CreateMembers(IEnumerable<GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember> defs, IEnumerable<TablixMember> members, IndexFn idx)
	{
		return defs.ZipEx(members, (GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember t, TablixMember m) => new TablixDataMember(t, m, idx(t), this, base.EvaluationContext, (TablixDataMember p) => CreateMembers(p, idx)));
	}

	/// <summary>
	/// For a collection member, every data instance keeps the parent's definition and DefIndex, so
	/// repeated group instances map to the same body row or column. Otherwise the definition's
	/// child members are paired with the data children and numbered by leafIdx.
	/// </summary>
	private IEnumerable<TablixDataMember> CreateMembers(TablixDataMember parent, IndexFn leafIdx)
	{
		GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember memberDef = parent.Definition;
		if (parent.IsCollection)
		{
			return parent.Data.Members.Select((TablixMember m) => new TablixDataMember(memberDef, m, parent.DefIndex, parent, base.EvaluationContext, (TablixDataMember p) => CreateMembers(p, leafIdx)));
		}
		return memberDef.Members.ZipEx(parent.Data.Members, (GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember t, TablixMember m) => new TablixDataMember(t, m, leafIdx(t), parent, base.EvaluationContext, (TablixDataMember p) => CreateMembers(p, leafIdx)));
	}

	/// <summary>
	/// Numbers leaf definitions in the order CollectLeafNodes returns them, keyed by reference
	/// through ObjectRefComparer. Example: if top member A has children A1 and A2, B is a leaf, and
	/// the leaves come back as A1, A2, B, they map to 0, 1 and 2, while A maps to -1. Looking up a
	/// leaf outside these members throws KeyNotFoundException.
	/// </summary>
	private static IndexFn MakeIndexFn(GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember[] members)
	{
		Dictionary<GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember, int> map = members.CollectLeafNodes((GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember member) => TablixExtensions2.IsLeaf(member), (GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember member) => member.Members, false).Select((GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember member, int i) => new
			{
				member,
				i
			}).ToDictionary(x => x.member, x => x.i, new ObjectRefComparer<GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember>());
		return (GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember member) => (!TablixExtensions2.IsLeaf(member)) ? (-1) : map[member];
	}
}
