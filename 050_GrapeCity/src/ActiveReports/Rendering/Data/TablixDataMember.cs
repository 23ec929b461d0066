/*
 * Represents one row or column member instance of a tablix as a data scope, pairing its definition
 * with its data-tree member. When the header definition or header data is missing, the base scope
 * gets Content.Empty or Scope.Null and Header stays null. Child members come from a callback
 * supplied by TablixData, so one type serves both group instances and static members.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using TablixMember = GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.TablixMember;

namespace GrapeCity.ActiveReports.Rendering.Data;

public sealed class TablixDataMember : DataScopeBase
{
	public override string Name
	{
		get
		{
			// Grouped members report the group's name; collection members and members without a
			// group fall back to the base name.
			if (Definition.Group == null || IsCollection)
			{
				return base.Name;
			}
			return Definition.Group.Name;
		}
	}

	public int DefIndex { get; private set; }

	public GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember Definition { get; private set; }

	public GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.TablixMember Data { get; private set; }

	public int Index => Data.Id;

	public bool IsCollection => Data.IsCollection;

	public IDataScopeInternal Header { get; private set; }

	public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<TablixDataMember> Members { get; private set; }

	public TablixDataMember(GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember def, TablixMember data, int defIndex, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope parent, GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext evalContext, Func<TablixDataMember, IEnumerable<TablixDataMember>> createChildren)
		: base(def.Header ?? GrapeCity.Enterprise.Data.DataEngine.Definitions.Content.Empty, data.Header ?? GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope.Null, evalContext, new GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope[1] { parent })
	{
		Definition = def;
		Data = data;
		DefIndex = defIndex;
		// Definition, Data and DefIndex are assigned before this call because the child-building
		// callback reads them from this instance.
		Members = createChildren(this).ToLazyItemCollection();
		// A separate header scope, with this member as its only parent, exists only when both the
		// header definition and the header data are present.
		Header = ((Definition.Header != null && Data.Header != null) ? new GrapeCity.ActiveReports.Core.Rendering.Internal.RegionScope(Definition.Header, Data.Header, evalContext, new TablixDataMember[1] { this }) : null);
	}
}
