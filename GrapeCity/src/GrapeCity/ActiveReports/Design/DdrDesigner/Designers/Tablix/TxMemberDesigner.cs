/*
 * Wraps a TablixMember for the designer, exposing a chosen set of its properties plus child
 * designers for its nested members, grouping, header and sorting. The constructor builds
 * ChildMembers through TxMemberCollection, which creates a TxMemberDesigner for each nested member
 * with the same row flag, so the member tree gets designers recursively. Whether the member has a
 * Grouping decides which properties are browsable: Group and SortExpressions show only for dynamic
 * members, and KeepWithGroup and RepeatOnNewPage only for static ones. Value-changed handlers on
 * Grouping and TablixHeader rebuild the matching child designer, and a grouping change also
 * re-registers the properties that depend on it.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Provides a designer which encapsulates <see cref="TablixMember"/>.
    /// </summary>
    internal sealed class TxMemberDesigner : ItemDesignerBase<TablixMember>
    {
        /// <summary>
        /// Orientation flag passed to child collections and group designers, and used to decide
        /// KeepTogether browsability; it is kept so a replacement GroupDesigner gets the same
        /// value.
        /// </summary>
        private readonly bool _isRow;
        /// <summary>
        /// The four descriptors are kept so UpdateDynamicProperties can remove them by name before
        /// registering them again.
        /// </summary>
        private PropertyDescriptor _groupProperty;
        private PropertyDescriptor _sortExpressionsProperty;
        private PropertyDescriptor _keepWithGroupProperty;
        private PropertyDescriptor _repeatOnNewPageProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="TxMemberDesigner"/> class.
        /// </summary>
        /// <param name="member">The <see cref="TablixMember"/> instance that will be encapsulated.</param>
        /// <param name="isRow">The flag that represents the orientation of underlaying Tablix.</param>
        /// <exception cref="ArgumentNullException"><paramref name="member"/> is <see langword="null"/>.</exception>
        public TxMemberDesigner(TablixMember member, bool isRow) : base(member)
        {
            _isRow = isRow;
            if (member == null)
                throw new ArgumentNullException(nameof(member));
            // Site and IsFpl are passed as lambdas, so their current values are read when used
            // rather than captured now; TxMemberCollection throws if member.TablixMembers is null.
            ChildMembers = new TxMemberCollection(member.TablixMembers, new ItemSite(() => Site, member, "ChildMembers"), isRow);
            // A group designer exists only when the model has a Grouping, and Group being non-null
            // is what later marks the member as dynamic.
            Group = member.Grouping != null ? new GroupDesigner(member.Grouping, isRow, () => IsFpl) : null;
            Header = member.TablixHeader != null ? new TxHeaderDesigner(member.TablixHeader) : null;
            SortExpressions = new SortingCollection(member.Sorting);

            // Must run after Group is assigned, because AddDynamicProperties reads Group to choose
            // each property's browsability.
            AddDynamicProperties();

            AddProperty(member,
                x => x.DataElementName,
                Categories.Data,
                new DisplayNameAttribute(CommonResources.PropertyDataElementName),
                new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription));


            AddProperty(member,
                x => x.DataElementOutput,
                Categories.Data,
                new DisplayNameAttribute(CommonResources.PropertyDataElementOutput),
                new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription));

            // KeepTogether is shown only for row members and hidden for column members.
            AddProperty(member,
                       m => m.KeepTogether,
                Categories.Layout,
                isRow ? BrowsableAttribute.Yes : BrowsableAttribute.No,
                new DisplayNameAttribute(CommonResources.PropertyKeepTogether),
                new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription));


            // Creates an empty Visibility in the model itself when it is missing, so the Hidden
            // and ToggleItem descriptors below have an object to bind to.
            if (member.Visibility == null)
            {
                member.Visibility = new Visibility();
            }

            AddProperty<Visibility>(member.Visibility,
                x => x.Hidden,
                Categories.Appearance,
                new ExpressionBaseTypeAttribute(typeof(bool)),
                new DefaultValueAttribute(false),
                new DisplayNameAttribute(CommonResources.PropertyHidden),
                new DescriptionAttribute(CommonResources.MemberHiddenDescription));


            AddProperty<Visibility>(member.Visibility,
                x => x.ToggleItem,
                Categories.Appearance,
                new TypeConverterAttribute(typeof(ToggleItemConverter)),
                new DisplayNameAttribute(CommonResources.PropertyToggleItem),
                new DescriptionAttribute(CommonResources.MemberToggleItemDescription));

            // ChildMembers and Header are registered but hidden from the property grid.
            AddProperty(this, x => x.ChildMembers, BrowsableAttribute.No);
            
            AddProperty(this, x => x.Header, BrowsableAttribute.No);
            
            // Grouping and TablixHeader are registered hidden, and their descriptors are kept so
            // value-changed callbacks keep the Group and Header designers in step with the model.
            ComponentGroupingProperty = AddProperty(Component, x => x.Grouping, BrowsableAttribute.No);
            ComponentGroupingProperty.AddValueChanged(Component, ComponentGroupingPropertyChanged);
            ComponentTablixHeaderProperty = AddProperty(Component, x => x.TablixHeader, BrowsableAttribute.No);
            ComponentTablixHeaderProperty.AddValueChanged(Component, ComponentTablixHeaderPropertyChanged);
            
        }

        /// <summary>
        /// Gets the collection of <see cref="TablixMember"/> objects.
        /// </summary>
        public TxMemberCollection ChildMembers { get; private set; }

        /// <summary>
        /// Gets the <see cref="Group"/> instance.
        /// </summary>
        public GroupDesigner Group { get; private set; }

        /// <summary>
        /// Gets the <see cref="TxHeaderDesigner"/> instance.
        /// </summary>
        public TxHeaderDesigner Header { get; private set; }

        /// <summary>
        /// Gets the collection of <see cref="SortingCollection"/>  objects.
        /// </summary>
        public SortingCollection SortExpressions { get; private set; }

        public PropertyDescriptor ComponentGroupingProperty { get; private set; }
        public PropertyDescriptor ComponentTablixHeaderProperty { get; private set; }
        /// <summary>
        /// Reads the model's Grouping directly, so it can differ from whether Group is set until
        /// the grouping-changed handler has run.
        /// </summary>
        public bool IsDynamic => Component.Grouping != null;

        public bool IsStatic => !IsDynamic;

        /// <summary>
        /// With a group named Group1, a member with a header gives Group1 and one without a header
        /// gives (Group1); static members use one resource label with a header and another without.
        /// </summary>
        public string Label
        {
            get
            {
                if (IsDynamic)
                {
                    if (Component.TablixHeader != null)
                    {
                        return Component.Grouping.Name;
                    }
                    return $"({Component.Grouping.Name})";
                }
                if (Component.TablixHeader != null)
                {
                    return CommonResources.StaticMemberLabel;
                }
                return CommonResources.LeafStaticMemberLabel;
            }
        }

        /// <summary>
        /// Browsability is fixed when a descriptor is added, so this runs in the constructor and
        /// again after each grouping change, reading Group rather than the model.
        /// </summary>
        private void AddDynamicProperties()
        {
            var isDynamic = Group != null;

            _groupProperty = AddProperty(this, t => t.Group, 
                Categories.Data,
                isDynamic ? BrowsableAttribute.Yes : BrowsableAttribute.No);
            _sortExpressionsProperty = AddProperty(this, t => t.SortExpressions, 
                Categories.Data,
                isDynamic ? BrowsableAttribute.Yes : BrowsableAttribute.No);

            _keepWithGroupProperty = AddProperty(Component, m => m.KeepWithGroup,
                Categories.Layout,
                isDynamic ? BrowsableAttribute.No : BrowsableAttribute.Yes,
                new DisplayNameAttribute(CommonResources.TablixMemberKeepWithGroup),
                new DescriptionAttribute(CommonResources.TablixMemberKeepWithGroupDescription));

            _repeatOnNewPageProperty = AddProperty(Component, m => m.RepeatOnNewPage,
                Categories.Layout,
                isDynamic ? BrowsableAttribute.No : BrowsableAttribute.Yes,
                new DisplayNameAttribute(CommonResources.PropertyRepeatOnNewPage),
                new DescriptionAttribute(CommonResources.TablixMemberRepeatOnNewPageDescription));
        }

        /// <summary>
        /// Removes the four grouping-dependent descriptors by name and adds them again, so their
        /// browsability follows the new Group value.
        /// </summary>
        private void UpdateDynamicProperties()
        {
            RemoveProperty(_groupProperty.Name);
            RemoveProperty(_sortExpressionsProperty.Name);
            RemoveProperty(_keepWithGroupProperty.Name);
            RemoveProperty(_repeatOnNewPageProperty.Name);
            AddDynamicProperties();
        }

        public override bool SkipComponentChanged => true;
        private void ComponentGroupingPropertyChanged(object sender, EventArgs e)
        {
            // Replaces the group designer, or sets it to null when the grouping is removed, before
            // the properties are rebuilt, because AddDynamicProperties reads Group.
            Group = Component.Grouping != null ? new GroupDesigner(Component.Grouping, _isRow, () => IsFpl) : null;
            UpdateDynamicProperties();
        }
        private void ComponentTablixHeaderPropertyChanged(object sender, EventArgs e)
        {
            // Only the Header designer is replaced here; no properties depend on the header, so
            // none are rebuilt.
            Header = Component.TablixHeader != null ? new TxHeaderDesigner(Component.TablixHeader) : null;
        }
    }
}
