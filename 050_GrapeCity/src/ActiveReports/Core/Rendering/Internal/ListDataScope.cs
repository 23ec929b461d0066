/*
 * Wraps a list data region and exposes its groups as GroupDataScope members. Members can be
 * returned flat or with hierarchy parents derived from each group's Level() value. Every member
 * shares the list's evaluation context and one field lookup built from the group content. The list
 * itself is the Parents entry of each member.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ListDataScope : GrapeCity.ActiveReports.Rendering.Data.DataScopeBase, IDataScopeEvaluator, IDataScopeInternal
    {
        /// <summary>
        /// Built once from GroupContent and passed to every member, so members skip building their
        /// own lookup. GetHierarchyMembers also uses it to find the Level() column.
        /// </summary>
        private readonly FieldIndexLookup m_contentInfo;

        /// <summary>
        /// The list definition.
        /// </summary>
        public Enterprise.Data.DataEngine.Definitions.List Definition { get; private set; }

        /// <summary>
        /// The list region.
        /// </summary>
        public Enterprise.Data.DataEngine.DataTree<object>.List Region { get; private set; }

        /// <summary>
        /// Creates an instance of a <see cref="ListDataScope"/> class.
        /// </summary>
        public ListDataScope(
            Enterprise.Data.DataEngine.Definitions.List def,
            Enterprise.Data.DataEngine.DataTree<object>.List region,
            IEvaluationContext evaluationContext,
            IDataScope parent = null,
            Extensibility.Rendering.Components.ScopeKey? scopeKey = null)
            : base(def.Content, region.Scope, evaluationContext, new[] { parent }, null, scopeKey)
        {
            Definition = def ?? throw new ArgumentNullException(nameof(def));
            Region = region ?? throw new ArgumentNullException(nameof(region));
            m_contentInfo = new FieldIndexLookup(Definition.GroupContent);
        }

        /// <inheritdoc/>
        public override string Name { get { return Definition.Name; } }

        /// <summary>
        /// Calculates the count of the members of the list.
        /// </summary>
        public int MemberCount
        {
            get
            {
                return Region.Groups.Count;
            }
        }

        public IEnumerable<GroupDataScope> GetMembers()
        {
            // Lazy, so each enumeration creates fresh GroupDataScope objects with no ParentLevel.
            return Region.Groups.Select(scope => CreateMember(scope));
        }

        public GroupDataScope CreateMember(Enterprise.Data.DataEngine.DataTree<object>.Scope scope, IDataScopeInternal parentLevel = null)
        {
            // The member name is an empty string when the list definition has no group.
            return new GroupDataScope(
                Definition.Group?.Name ?? string.Empty,
                Definition.GroupContent,
                scope,
                EvaluationContext,
                this,
                parentLevel,
                m_contentInfo);
        }

        /// <summary>
        /// Gets boolean value indicates if there are records in the data region.
        /// </summary>
        public bool NoRows
        {
            get
            {
                return !Region.Groups.Any();
            }
        }

        private static readonly ExpressionInfo LevelExpr = (ExpressionInfo)"=Level()";

        /// <summary>
        /// Groups are read in order, and the stack holds the chain of still-open ancestors. Levels
        /// 0, 1, 1, 0 give: the first has no parent and the second gets the first. For the third,
        /// the level-1 entry is popped and the first becomes its parent. The fourth empties the
        /// stack and gets null.
        /// </summary>
        public IEnumerable<GroupDataScope> GetHierarchyMembers()
        {
            var levelIndex = m_contentInfo.GetFieldIndex(LevelExpr);
            var stack = new Stack<IDataScopeInternal>();
            foreach (var group in Region.Groups)
            {
                var level = Convert.ToInt32(group.Values[levelIndex], CultureInfo.InvariantCulture);
                var parentLevel = NextParent(stack, level, levelIndex);
                var child = CreateMember(group, parentLevel);
                // The child is pushed only after the caller resumes enumeration, so it becomes a
                // candidate parent for the following groups.
                yield return child;
                stack.Push(child);
            }
        }

        /// <summary>
        /// Pops entries whose level is greater than or equal to newLevel. It returns the nearest
        /// entry with a smaller level without popping it, or null once the stack is empty.
        /// </summary>
        private static IDataScopeInternal NextParent(Stack<IDataScopeInternal> stack, int newLevel, int levelIndex)
        {
            while (stack.Count > 0)
            {
                var parent = stack.Peek();
                if (GetScopeLevel(parent, levelIndex) >= newLevel)
                {
                    stack.Pop();
                }
                else
                {
                    return parent;
                }
            }

            return null;
        }

        private static int GetScopeLevel(IDataScopeInternal scope, int levelIndex)
        {
            // The level is re-read from the scope's stored values on each call rather than cached.
            return Convert.ToInt32(scope.Scope.Values[levelIndex], CultureInfo.InvariantCulture);
        }
    }
}
