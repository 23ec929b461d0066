/*
 * Designer for one tablix member: it builds child designers for the nested members, the grouping,
 * the header and the sorting. It registers the member's properties with categories, display names
 * and browsability that depend on whether the member is a row, lies in a dashboard and is dynamic
 * (has a grouping). Value-changed handlers on Grouping and TablixHeader rebuild the group or
 * header designer when the model changes. A grouping change also removes and re-adds the
 * group-dependent properties, so their browsability follows the new state.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal sealed class TxMemberDesigner : ItemDesignerBase<TablixMember>
    {
        private readonly bool _isRow;
        private readonly bool _isInDashboard;

        /// <summary>
        /// These descriptors are kept so UpdateDynamicProperties can remove them by name; the last
        /// two stay null for dashboard members.
        /// </summary>
        private PropertyDescriptor _groupProperty;
        private PropertyDescriptor _sortExpressionsProperty;
        private PropertyDescriptor _keepWithGroupProperty;
        private PropertyDescriptor _repeatOnNewPageProperty;

        public TxMemberDesigner(TablixMember member, bool isRow, bool isInDashboard) : base(member)
        {
            _isRow = isRow;
            _isInDashboard = isInDashboard;
            if (member == null)
                throw new ArgumentNullException(nameof(member));
            // Nested members get their own collection with the same flags, sited under the name
            // ChildMembers.
            ChildMembers = new TxMemberCollection(member.TablixMembers,
                new ItemSite(() => Site, member, "ChildMembers"), isRow, isInDashboard);
            // IsFpl is passed as a lambda, so the group designer reads its current value each time
            // it is used.
            Group = member.Grouping != null ? new GroupDesigner(member.Grouping, isRow, () => IsFpl) : null;
            Header = member.TablixHeader != null ? new TxHeaderDesigner(member.TablixHeader) : null;
            SortExpressions = new SortingCollection(member.Sorting);
            // Must follow the Group assignment, because AddDynamicProperties decides browsability
            // from whether Group is null.
            AddDynamicProperties();
            AddProperty(member, x => x.DataElementName, new Attribute[]
            {
                Categories.Data, new DisplayNameAttribute(CommonResources.PropertyDataElementName),
                new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription)
            });
            AddProperty(member, x => x.DataElementOutput, new Attribute[]
            {
                Categories.Data, new DisplayNameAttribute(CommonResources.PropertyDataElementOutput),
                new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription)
            });

            // KeepTogether is not offered for dashboard members, and for columns it is registered
            // but hidden.
            if (isInDashboard == false)
            {
                AddProperty(member, m => m.KeepTogether, new Attribute[]
                {
                    Categories.Layout, isRow ? BrowsableAttribute.Yes : BrowsableAttribute.No,
                    new DisplayNameAttribute(CommonResources.PropertyKeepTogether),
                    new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription)
                });
            }

            // Created when missing so the Hidden and ToggleItem descriptors have an object to bind
            // to.
            if (member.Visibility == null)
                member.Visibility = new Visibility();
            AddProperty(member.Visibility, x => x.Hidden, new Attribute[]
            {
                Categories.Appearance, new ExpressionBaseTypeAttribute(typeof(bool)), new DefaultValueAttribute(false),
                new DisplayNameAttribute(CommonResources.PropertyHidden), new DescriptionAttribute(CommonResources.MemberHiddenDescription)
            });
            AddProperty(member.Visibility, x => x.ToggleItem, new Attribute[]
            {
                Categories.Appearance, new TypeConverterAttribute(typeof(ToggleItemConverter)),
                new DisplayNameAttribute(CommonResources.PropertyToggleItem),
                new DescriptionAttribute(CommonResources.MemberToggleItemDescription)
            });
            AddProperty(this, x => x.ChildMembers, new Attribute[] { BrowsableAttribute.No });
            AddProperty(this, x => x.Header, new Attribute[] { BrowsableAttribute.No });
            
            // Listening to Grouping and TablixHeader keeps Group and Header in step when the
            // model's values are replaced.
            ComponentGroupingProperty = AddProperty(Component, x => x.Grouping, new Attribute[] { BrowsableAttribute.No });
            ComponentGroupingProperty.AddValueChanged(Component, ComponentGroupingPropertyChanged);

            ComponentTablixHeaderProperty = AddProperty(Component, x => x.TablixHeader, new Attribute[] { BrowsableAttribute.No });
            ComponentTablixHeaderProperty.AddValueChanged(Component, ComponentTablixHeaderPropertyChanged);
        }

        public TxMemberCollection ChildMembers { get; private set; }

        public GroupDesigner Group { get; private set; }

        public TxHeaderDesigner Header { get; private set; }

        public SortingCollection SortExpressions { get; private set; }

        public PropertyDescriptor ComponentGroupingProperty { get; private set; }

        public PropertyDescriptor ComponentTablixHeaderProperty { get; private set; }

        /// <summary>
        /// Reads the model's Grouping directly rather than the Group designer.
        /// </summary>
        public bool IsDynamic => Component.Grouping != null;

        public bool IsStatic => !IsDynamic;

        public string Label
        {
            get
            {
                if (IsDynamic)
                {
                    // A dynamic member shows its group name, in parentheses when it has no header:
                    // a grouping named Group1 without a header gives (Group1).
                    return Component.TablixHeader == null ? $"({Component.Grouping.Name})" : Component.Grouping.Name;
                }
                // Static members use one of two resource labels, chosen by whether a header
                // exists.
                return Component.TablixHeader == null ? CommonResources.LeafStaticMemberLabel : CommonResources.StaticMemberLabel;
            }
        }

        private void AddDynamicProperties()
        {
            // Group and SortExpressions are browsable only for dynamic members, while
            // KeepWithGroup and RepeatOnNewPage are browsable only for static ones.
            var isDynamic = Group != null;
            _groupProperty = AddProperty(this, t => t.Group, new Attribute[]
            {
                Categories.Data, isDynamic ? BrowsableAttribute.Yes : BrowsableAttribute.No
            });
            _sortExpressionsProperty = AddProperty(this, t => t.SortExpressions, new Attribute[]
            {
                Categories.Data, isDynamic ? BrowsableAttribute.Yes : BrowsableAttribute.No
            });

            // Dashboard members skip the two layout properties, leaving their fields null.
            if (_isInDashboard == false)
            {
                _keepWithGroupProperty = AddProperty(Component, m => m.KeepWithGroup, new Attribute[]
                {
                    Categories.Layout, isDynamic ? BrowsableAttribute.No : BrowsableAttribute.Yes,
                    new DisplayNameAttribute(CommonResources.TablixMemberKeepWithGroup),
                    new DescriptionAttribute(CommonResources.TablixMemberKeepWithGroupDescription)
                });
                _repeatOnNewPageProperty = AddProperty(Component, m => m.RepeatOnNewPage, new Attribute[]
                {
                    Categories.Layout, isDynamic ? BrowsableAttribute.No : BrowsableAttribute.Yes,
                    new DisplayNameAttribute(CommonResources.PropertyRepeatOnNewPage),
                    new DescriptionAttribute(CommonResources.TablixMemberRepeatOnNewPageDescription)
                });
            }
        }

        private void UpdateDynamicProperties()
        {
            // The previously registered descriptors are removed and then added again, so their
            // attribute sets are rebuilt for the new dynamic state; the null checks cover
            // dashboard members.
            RemoveProperty(_groupProperty.Name);
            RemoveProperty(_sortExpressionsProperty.Name);
            if (_keepWithGroupProperty != null)
                RemoveProperty(_keepWithGroupProperty.Name);
            if (_repeatOnNewPageProperty != null)
                RemoveProperty(_repeatOnNewPageProperty.Name);
            AddDynamicProperties();
        }

        public override bool SkipComponentChanged => true;

        private void ComponentGroupingPropertyChanged(object sender, EventArgs e)
        {
            // Group is replaced before UpdateDynamicProperties so the re-added properties see the
            // new dynamic state.
            Group = Component.Grouping != null ? new GroupDesigner(Component.Grouping, _isRow, () => IsFpl) : null;
            UpdateDynamicProperties();
        }

        private void ComponentTablixHeaderPropertyChanged(object sender, EventArgs e)
        {
            // A header change rebuilds only the header designer; the registered properties stay as
            // they are.
            Header = Component.TablixHeader != null ? new TxHeaderDesigner(Component.TablixHeader) : null;
        }
    }
}
