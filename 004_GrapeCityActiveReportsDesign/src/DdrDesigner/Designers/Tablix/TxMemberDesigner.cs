/*
 * Wraps a tablix member for the property grid. At construction it builds designers for the child
 * members (recursively), the grouping, the header and the sorting, then registers properties. Some
 * of those properties are shown or hidden depending on whether the member is a row member, whether
 * it is grouped and whether it sits in a dashboard. Value-changed handlers on Grouping and
 * TablixHeader rebuild the matching designers; a grouping change also rebuilds the group-dependent
 * properties.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <summary>Represents the Tablix member.</summary>
	internal sealed class TxMemberDesigner : ItemDesignerBase<TablixMember>
	{
		private readonly bool _isRow;
		private readonly bool _isInDashboard;

		#region Properties
		/// <summary>
		/// These descriptors are kept so that UpdateDynamicProperties can remove them by name
		/// before re-adding them.
		/// </summary>
		private PropertyDescriptor _groupProperty;
		private PropertyDescriptor _sortExpressionsProperty;
		private PropertyDescriptor _keepWithGroupProperty;
		private PropertyDescriptor _repeatOnNewPageProperty;

		public TxMemberDesigner(TablixMember member, bool isRow, bool isInDashboard)
			:base(member)
		{
			_isRow = isRow;
			_isInDashboard = isInDashboard;

			if (member == null)
			{
				throw new ArgumentNullException(nameof(member));
			}

			// Each child member gets its own TxMemberDesigner, which in turn builds its own
			// ChildMembers, so the whole member subtree is created here.
			ChildMembers = new TxMemberCollection(
				member.TablixMembers,
				new ItemSite(() => Site, member, nameof(ChildMembers)),
				isRow,
				isInDashboard);

			// Group exists only for grouped members. IsFpl is passed as a lambda, so GroupDesigner
			// reads its current value whenever it needs it, not the value at construction.
			Group = member.Grouping != null
				? new GroupDesigner(member.Grouping, isRow, () => IsFpl)
				: null;
			Header = member.TablixHeader != null ? new TxHeaderDesigner(member.TablixHeader) : null;
			// SortExpressions is created even for static members, but it is browsable only when
			// the member is grouped.
			SortExpressions = new SortingCollection(member.Sorting);

			// This call must come after Group is set, because browsability is decided by whether
			// Group is null.
			AddDynamicProperties();

			AddProperty(member, x => x.DataElementName, Categories.Data, new DisplayNameAttribute(CommonResources.PropertyDataElementName),
				new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription));
			AddProperty(member, x => x.DataElementOutput, Categories.Data, new DisplayNameAttribute(CommonResources.PropertyDataElementOutput),
				new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription));

			// In a dashboard, KeepTogether is not registered at all. Elsewhere it is browsable
			// only for row members.
			if (!_isInDashboard)
			{
				AddProperty(member, m => m.KeepTogether, Categories.Layout,
					isRow ? BrowsableAttribute.Yes : BrowsableAttribute.No,
					new DisplayNameAttribute(CommonResources.PropertyKeepTogether),
					new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription));
			}

			// A missing Visibility is created on the model itself, so that the Hidden and
			// ToggleItem descriptors have an object to bind to.
			if (member.Visibility == null)
			{
				member.Visibility = new Visibility();
			}
			AddProperty(member.Visibility, x => x.Hidden, Categories.Appearance,
				new ExpressionBaseTypeAttribute(typeof(bool)),
				new DefaultValueAttribute(false),
				new DisplayNameAttribute(CommonResources.PropertyHidden),
				new DescriptionAttribute(CommonResources.MemberHiddenDescription));
			AddProperty(member.Visibility, x => x.ToggleItem, Categories.Appearance,
				new TypeConverterAttribute(typeof(ToggleItemConverter)),
				new DisplayNameAttribute(CommonResources.PropertyToggleItem),
				new DescriptionAttribute(CommonResources.MemberToggleItemDescription));

			AddProperty(this, x => x.ChildMembers, BrowsableAttribute.No);
			AddProperty(this, x => x.Header, BrowsableAttribute.No);

			// Replacing Grouping rebuilds Group and the group-dependent properties. Replacing
			// TablixHeader rebuilds Header.
			ComponentGroupingProperty = AddProperty(Component, x => x.Grouping, BrowsableAttribute.No);
			ComponentGroupingProperty.AddValueChanged(Component, ComponentGroupingPropertyChanged);
			ComponentTablixHeaderProperty = AddProperty(Component, x => x.TablixHeader, BrowsableAttribute.No);
			ComponentTablixHeaderProperty.AddValueChanged(Component, ComponentTablixHeaderPropertyChanged);

		}
		/// <summary>
		/// Grouped members show Group and SortExpressions and hide KeepWithGroup and
		/// RepeatOnNewPage. Static members show the reverse. For example, a member with a City
		/// grouping shows Group but not KeepWithGroup.
		/// </summary>
		private void AddDynamicProperties()
		{
			var isGroupMember = this.Group != null;

			_groupProperty = AddProperty(this, x => x.Group, Categories.Data,
				isGroupMember ? BrowsableAttribute.Yes : BrowsableAttribute.No);

			_sortExpressionsProperty = AddProperty(this, x => x.SortExpressions, Categories.Data,
				isGroupMember ? BrowsableAttribute.Yes : BrowsableAttribute.No);

			// In a dashboard, KeepWithGroup and RepeatOnNewPage are never created and their fields
			// stay null.
			if (!_isInDashboard)
			{
				_keepWithGroupProperty = AddProperty(Component, m => m.KeepWithGroup, Categories.Layout,
					isGroupMember ? BrowsableAttribute.No : BrowsableAttribute.Yes,
					new DisplayNameAttribute(CommonResources.TablixMemberKeepWithGroup),
					new DescriptionAttribute(CommonResources.TablixMemberKeepWithGroupDescription));
				_repeatOnNewPageProperty = AddProperty(Component, m => m.RepeatOnNewPage, Categories.Layout,
					isGroupMember ? BrowsableAttribute.No : BrowsableAttribute.Yes,
					new DisplayNameAttribute(CommonResources.PropertyRepeatOnNewPage),
					new DescriptionAttribute(CommonResources.TablixMemberRepeatOnNewPageDescription));
			}
		}

		/// <summary>
		/// Removes the current set by name and then re-adds it, so browsability follows the new
		/// grouping state. The null checks cover the dashboard case, where two of the descriptors
		/// are never created.
		/// </summary>
		private void UpdateDynamicProperties()
		{
			RemoveProperty(_groupProperty.Name);
			RemoveProperty(_sortExpressionsProperty.Name);
			if (_keepWithGroupProperty != null)
			{
				RemoveProperty(_keepWithGroupProperty.Name);
			}
			if (_repeatOnNewPageProperty != null)
			{
				RemoveProperty(_repeatOnNewPageProperty.Name);
			}
			AddDynamicProperties();
		}

		/// <summary>Gets a value indicating whether skip component changed.</summary>
		/// <value>Skip component changed.</value>
		public override bool SkipComponentChanged => true;

		/// <summary>Gets the member collection.</summary>
		/// <value>The collection of members.</value>
		public TxMemberCollection ChildMembers { get; private set; }

		/// <summary>Gets the group.</summary>
		/// <value>The group.</value>
		public GroupDesigner Group { get; private set; }

		/// <summary>Gets the header.</summary>
		/// <value>The header.</value>
		public TxHeaderDesigner Header { get; private set; }

		/// <summary>Gets the sort collection.</summary>
		/// <value>The sort collection.</value>
		public SortingCollection SortExpressions { get; private set; }

		/// <summary>Gets or sets the property descriptor for the grouping property of Component.</summary>
		/// <value>The property descriptor.</value>
		public PropertyDescriptor ComponentGroupingProperty { get; private set; }

		/// <summary>Gets or sets the property descriptor for the tablix header property of Component.</summary>
		/// <value>The property descriptor.</value>
		public PropertyDescriptor ComponentTablixHeaderProperty { get; private set; }
		#endregion Properties

		#region Computed properties

		/// <summary>Gets a value indicating whether this instance is dynamic.</summary>
		/// <value>The is dynamic.</value>
		public bool IsDynamic => this.Component.Grouping != null;

		/// <summary>Gets a value indicating whether this instance is static.</summary>
		/// <value>The is static.</value>
		public bool IsStatic => !IsDynamic;

		/// <summary>
		/// A dynamic member is labelled with its grouping name, wrapped in parentheses when it has
		/// no header: grouping "City" gives "City" with a header and "(City)" without one. Static
		/// members get one of two resource labels, depending on whether they have a header.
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

		#endregion Computed properties

		#region Event handlers

		/// <summary>
		/// The previous GroupDesigner is replaced, not updated, and the dynamic properties are then
		/// rebuilt to match.
		/// </summary>
		private void ComponentGroupingPropertyChanged(object sender, EventArgs e)
		{
			Group = Component.Grouping != null ? new GroupDesigner(Component.Grouping, _isRow, () => IsFpl) : null;
			UpdateDynamicProperties();
		}

		/// <summary>
		/// Only Header is replaced here. The registered property set is left unchanged.
		/// </summary>
		private void ComponentTablixHeaderPropertyChanged(object sender, EventArgs e)
		{
			Header = Component.TablixHeader != null ? new TxHeaderDesigner(Component.TablixHeader) : null;
		}

		#endregion Event handlers
	}
}
