/*
 * Wraps one tablix member definition and its data node as a data scope, with child member scopes
 * and an optional header scope. The base scope uses the member's header content and header data,
 * or Content.Empty and Scope.Null when either is missing, and the given parent is its only parent.
 * Children come from the createMembers callback and are wrapped by ToLazyItemCollection.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using Definitions = GrapeCity.Enterprise.Data.DataEngine.Definitions;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TablixMemberScope : DataScopeBase
    {
        private int defIndex;
        private Definitions.TablixMember definition;
        private DataTree<object>.TablixMember data;
        private IDataScopeInternal header;
        private IItemCollection<TablixMemberScope> members;

        public TablixMemberScope(Definitions.TablixMember memberDefinition, DataTree<object>.TablixMember memberData, int definitionIndex, IDataScope parentScope, IEvaluationContext context, Func<TablixMemberScope, IEnumerable<TablixMemberScope>> createMembers) : base(memberDefinition.Header ?? Definitions.Content.Empty, memberData.Header ?? DataTree<object>.Scope.Null, context, new IDataScope[] { parentScope }, null)
        {
            this.Definition = memberDefinition;
            this.Data = memberData;
            this.DefIndex = definitionIndex;
            // createMembers runs only after Definition, Data and DefIndex are set, so a callback
            // that reads them from the scope it receives sees their values.
            this.Members = createMembers(this).ToLazyItemCollection<TablixMemberScope>();
            // A header scope exists only when both the definition and the data have a header, and
            // this member scope is its only parent.
            this.Header = ((this.Definition.Header == null || this.Data.Header == null) ? null : new TablixHeaderScope(this.Definition.Header, this.Data.Header, context, new TablixMemberScope[] { this }));
        }

        public override string Name
        {
            get
            {
                // A grouped member that is not a collection takes its group's name. Collection
                // members and ungrouped members keep the base scope name.
                return (this.Definition.Group == null || this.IsCollection) ? base.Name : this.Definition.Group.Name;
            }
        }

        public int DefIndex
        {
            get
            {
                return this.defIndex;
            }
            private set
            {
                this.defIndex = value;
            }
        }

        public Definitions.TablixMember Definition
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

        public DataTree<object>.TablixMember Data
        {
            get
            {
                return this.data;
            }
            private set
            {
                this.data = value;
            }
        }

        public int Index
        {
            get
            {
                // Index comes from the data node's Id, not from DefIndex, which holds the
                // definitionIndex passed to the constructor.
                return this.Data.Id;
            }
        }

        public bool IsCollection
        {
            get
            {
                return this.Data.IsCollection;
            }
        }

        public IDataScopeInternal Header
        {
            get
            {
                return this.header;
            }
            private set
            {
                this.header = value;
            }
        }

        public IItemCollection<TablixMemberScope> Members
        {
            get
            {
                return this.members;
            }
            private set
            {
                this.members = value;
            }
        }
    }
}
