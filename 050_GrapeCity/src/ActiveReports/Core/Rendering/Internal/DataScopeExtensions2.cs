/*
 * Makes a copy of a data scope that evaluates through an evaluation context forked for the given
 * rendering context, so the copy can be used apart from the original. The scope's concrete type
 * picks the constructor, and the first type that matches wins. Each copy reuses the original's
 * definition, data and keys, and scope types not listed here are handed back unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.Rendering.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class DataScopeExtensions2
	{
		internal static IDataScopeInternal ForkScope(this IDataScopeInternal scope, RenderingContext context)
		{
			IEvaluationContext evaluationContext = scope.EvaluationContext.Fork(context);
			// Most copies get only this first parent, which is null when Parents is empty.
			// DataScope2 and RegionScope instead keep the whole Parents sequence.
			IDataScope parent = ((IEnumerable<IDataScope>)scope.Parents).FirstOrDefault();
			if (!(scope is ListDataScope listDataScope))
			{
				if (!(scope is TablixData tablixData))
				{
					if (!(scope is TablixDataMember tablixDataMember))
					{
						if (!(scope is RegionScope regionScope))
						{
							if (!(scope is SubreportScope subreportScope))
							{
								if (!(scope is GroupDataScope groupDataScope))
								{
									if (!(scope is DataScope2 dataScope))
									{
										if (!(scope is GrapeCity.ActiveReports.Rendering.Components.Table.Table.HollowScope))
										{
											return scope;
										}
										return new GrapeCity.ActiveReports.Rendering.Components.Table.Table.HollowScope(evaluationContext);
									}
									return new DataScope2(dataScope.Name, dataScope.Parents, evaluationContext, dataScope.DataContent, dataScope.Scope);
								}
								return new GroupDataScope(scope.Name, groupDataScope.DataContent, groupDataScope.Scope, evaluationContext, parent, null, null, null);
							}
							return new SubreportScope(subreportScope.Definition, subreportScope.Region, evaluationContext, parent);
						}
						return new RegionScope(regionScope.DataContent, regionScope.Scope, evaluationContext, regionScope.Parents);
					}
					// The members callback reads the original member's Members each time it is
					// invoked, so the copy shares the original's child members.
					return new TablixDataMember(tablixDataMember.Definition, tablixDataMember.Data, tablixDataMember.DefIndex, parent, evaluationContext, (TablixDataMember _) => tablixDataMember.Members);
				}
				return new TablixData(tablixData.Definition, tablixData.Data, evaluationContext, parent, new ScopeKey?(tablixData.ScopeKey));
			}
			return new ListDataScope(listDataScope.Definition, listDataScope.Region, evaluationContext, parent, new ScopeKey?(listDataScope.ScopeKey));
		}
	}
}
