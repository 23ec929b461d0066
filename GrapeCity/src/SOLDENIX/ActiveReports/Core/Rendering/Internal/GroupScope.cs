/*
 * Exposes a grouped data region as a data scope and turns each of the region's group nodes into a
 * GroupMemberScope. Every member shares this scope's evaluation context and one field index map
 * built from the group content. Members come either flat, with no parent level, or in hierarchy
 * order. In hierarchy order a stack walk over the groups, in stored order, links each member to
 * the nearest earlier member whose Level() value is lower.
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
    internal sealed class GroupScope : DataScopeBase, IDataScopeState, IDataScopeInternal, IDataScope, IExpressionEvaluatorService
    {
        private static readonly ExpressionInfo LevelExpr = (ExpressionInfo)"=Level()";

        /// <summary>
        /// Built once from the group content and handed to every member, so no member rebuilds it.
        /// </summary>
        private readonly FieldIndexMap groupFieldIndexMap;

        public List Definition
        {
            get;
            private set;
        }

        public DataTree<object>.List Region
        {
            get;
            private set;
        }

        public GroupScope(List def, DataTree<object>.List region, IEvaluationContext evaluationContext, IDataScope parentDataScope = null)
            : base(def.Content, region.Scope, evaluationContext, new IDataScope[1] { parentDataScope })
        {
            Definition = def ?? throw new System.ArgumentNullException("def");
            Region = region ?? throw new System.ArgumentNullException("region");
            groupFieldIndexMap = new FieldIndexMap(Definition.GroupContent);
        }

        public override string Name => Definition.Name;

        public int MemberCount => Region.Groups.Count;

        /// <summary>
        /// Deferred: each enumeration creates fresh member scopes, none linked to a parent level.
        /// </summary>
        public IEnumerable<GroupMemberScope> GetMembers()
        {
            return Enumerable.Select(Region.Groups, scope => CreateMember(scope));
        }

        public GroupMemberScope CreateMember(DataTree<object>.Scope scope, IDataScopeInternal parentLevel = null)
        {
            return new GroupMemberScope(Definition.Group?.Name ?? string.Empty, Definition.GroupContent, scope, EvaluationContext, this, parentLevel, groupFieldIndexMap);
        }

        public bool NoRows => !Enumerable.Any(Region.Groups);

        public IEnumerable<GroupMemberScope> GetHierarchyMembers()
        {
            return EnumerateHierarchyMembers();
        }

        /// <summary>
        /// Runs as an iterator with a fresh stack on each enumeration. Each member is pushed after
        /// it is yielded, so later groups can find it as their parent.
        /// </summary>
        private IEnumerable<GroupMemberScope> EnumerateHierarchyMembers()
        {
            int levelIdx = groupFieldIndexMap.GetFieldIndex(LevelExpr);
            Stack<IDataScopeInternal> stack = new Stack<IDataScopeInternal>();
            foreach (DataTree<object>.Scope current in Region.Groups)
            {
                // Convert.ToInt32 turns a null level value into 0, and the invariant culture makes
                // string values parse the same under any current culture.
                int level = System.Convert.ToInt32(current.Values[levelIdx], System.Globalization.CultureInfo.InvariantCulture);
                IDataScopeInternal parentLevel = FindParentLevel(stack, level, levelIdx);
                GroupMemberScope member = CreateMember(current, parentLevel);
                yield return member;
                stack.Push(member);
            }
        }

        /// <summary>
        /// Pops every stacked member whose level is at least the current one, then returns the new
        /// top, or null once the stack is empty. With levels 0, 1, 2, 1, the fourth group pops the
        /// level 2 and level 1 members and gets the level 0 member as its parent.
        /// </summary>
        private static IDataScopeInternal FindParentLevel(Stack<IDataScopeInternal> stack, int level, int levelValueIdx)
        {
            while (stack.Count > 0)
            {
                IDataScopeInternal dataScopeInternal = stack.Peek();
                if (GetLevel(dataScopeInternal, levelValueIdx) >= level)
                {
                    stack.Pop();
                    continue;
                }
                return dataScopeInternal;
            }
            return null;
        }

        private static int GetLevel(IDataScopeInternal scope, int levelIdx)
        {
            return System.Convert.ToInt32(scope.Scope.Values[levelIdx], System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
