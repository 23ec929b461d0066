/*
 * Represents one group instance as a data scope. The base class gets the group content, the data
 * tree scope and a one-element parent array holding the enclosing scope, which may be null. The
 * name and an optional parent level are stored here.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine;
using IDataScopeInternal = GrapeCity.ActiveReports.Rendering.IDataScopeInternal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class GroupMemberScope : DataScopeBase
    {
        private readonly string name;

        public IDataScopeInternal ParentLevel
        {
            get;
            private set;
        }

        /// <summary>
        /// The parent level is kept only so hierarchy walks can reach the enclosing member; a flat
        /// walk passes null.
        /// </summary>
        public GroupMemberScope(string name, Content groupContent, DataTree<object>.Scope scope, IEvaluationContext evaluationContext, IDataScope parentDataScope = null, IDataScopeInternal parentLevel = null, FieldIndexMap itemEvaluatorInternal = null)
            : base(groupContent, scope, evaluationContext, new IDataScope[1] { parentDataScope }, itemEvaluatorInternal)
        {
            this.name = name;
            ParentLevel = parentLevel;
        }

        /// <summary>
        /// Returns the stored name unchanged, so an empty name passed in stays empty.
        /// </summary>
        public override string Name => name;
    }
}
