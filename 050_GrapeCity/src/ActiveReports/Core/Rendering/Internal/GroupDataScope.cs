/*
 * Data scope wrapping one data-tree scope, with a name given by the caller and a single parent. It
 * also keeps an optional ParentLevel link. ListDataScope uses that link to record hierarchy
 * parentage separately from Parents.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents a list member.
    /// </summary>
    internal sealed class GroupDataScope : GrapeCity.ActiveReports.Rendering.Data.DataScopeBase
    {
        private readonly string m_name;

        /// <summary>
        /// Creates an instance of a <see cref="GroupDataScope"/> class.
        /// </summary>
        public GroupDataScope(
            string name,
            Enterprise.Data.DataEngine.Definitions.Content content,
            Enterprise.Data.DataEngine.DataTree<object>.Scope scope,
            IEvaluationContext evaluationContext,
            IDataScope parent = null,
            IDataScopeInternal parentLevel = null,
            FieldIndexLookup contentInfo = null,
            Extensibility.Rendering.Components.ScopeKey? scopeKey = null)
            : base(
                content,
                scope,
                evaluationContext,
                new[] { parent },
                contentInfo,
                scopeKey
            )
        {
            // Parents always holds exactly one entry, because the base receives new[] { parent }.
            // That entry is null when no parent is passed.
            m_name = name;
            ParentLevel = parentLevel;
        }

        /// <summary>
        /// Set only by the constructor. It is null for top-level hierarchy members and for members
        /// created without hierarchy.
        /// </summary>
        public IDataScopeInternal ParentLevel { get; private set; }

        /// <inheritdoc/>
        public override string Name { get { return m_name; } }
    }
}
