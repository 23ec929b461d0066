/*
 * Copies a data scope so that expressions evaluate in a forked evaluation context tied to the
 * given RenderingContext. The copy keeps the scope's definition, data and parent links. ForkScope
 * forks the context first, then builds a new instance of the scope's concrete type around it.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class DataScopeExtensions
    {
        internal static IDataScopeInternal ForkScope(this IDataScopeInternal scope, RenderingContext context)
        {
            var evaluationContext = scope.EvaluationContext.Fork(context);
            // Most cases keep only the first parent, and an empty Parents gives null.
            // TablixHeaderScope and DataScope2 pass the whole Parents sequence instead.
            var parent = scope.Parents.FirstOrDefault();

            // Type patterns are tested in order, so a type deriving from an earlier listed type is
            // rebuilt as that earlier type.
            switch (scope)
            {
                case GroupScope groupScope:
                    return new GroupScope(groupScope.Definition,
                                     groupScope.Region,
                                     evaluationContext,
                                     parent);
                case TablixScope tablixScope:
                    return new TablixScope(tablixScope.Definition,
                                     tablixScope.Data,
                                     evaluationContext,
                                     parent);
                case TablixMemberScope memberScope:
                    return new TablixMemberScope(memberScope.Definition,
                                        memberScope.Data,
                                        memberScope.DefIndex,
                                        parent,
                                        evaluationContext,
                                        m => memberScope.Members);
                case TablixHeaderScope headerScope:
                    return new TablixHeaderScope(headerScope.DataContent,
                                         headerScope.Scope,
                                         evaluationContext,
                                         headerScope.Parents);
                case SubreportScope subreportScope:
                    return new SubreportScope(subreportScope.Definition,
                                        subreportScope.Region,
                                        evaluationContext,
                                        parent);
                case GroupMemberScope groupMemberScope:
                    return new GroupMemberScope(scope.Name, groupMemberScope.DataContent, groupMemberScope.Scope, evaluationContext, parent, null, null);
                case DataScope2 dataScope:
                    return new DataScope2(dataScope.Name,
                                        dataScope.Parents,
                                        evaluationContext,
                                        dataScope.DataContent,
                                        dataScope.Scope);
                case GrapeCity.ActiveReports.Rendering.Components.Table.Table.HollowScope _:
                    return new GrapeCity.ActiveReports.Rendering.Components.Table.Table.HollowScope(evaluationContext);
                default:
                    // Unknown scope types come back unchanged. The forked context is then
                    // discarded, and the original context stays in use.
                    return scope;
            }
        }
    }
}
