/*
 * Builds the property-grid view of a tablix grouping. Scalar settings such as data element name,
 * label, new section and parent are bound directly to the model grouping. Group expressions,
 * filters and page break are first wrapped in their own designers and exposed as properties of
 * this designer, so the grid edits the wrappers. The isRow flag is passed on to the page break
 * designer and decides whether the footer-at-bottom option appears. isFpl goes to the base class.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Borders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ViewModel.Formatting;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class GroupDesigner : ItemDesignerBase<Grouping>
	{
		/// <summary>
		/// Descriptor for the grouping's name. It is held as a public field, while the descriptors
		/// returned by the other AddProperty calls here are not kept, and it is registered without
		/// a category or attributes.
		/// </summary>
		public readonly PropertyDescriptor NameProperty;

		public GroupDesigner(Grouping grouping, bool isRow, System.Func<bool> isFpl) : base(grouping, isFpl)
		{
			NameProperty = AddProperty(grouping, x => x.Name);
			GroupExpressions = new DesignExpressionCollection(grouping.GroupExpressions);
			PageBreak = new PageBreakDesigner(grouping.PageBreak, isRow);
			Filters = new FilterCollection(grouping.Filters);
			InteractiveFilters = new InteractiveFiltersCollectionDesigner(grouping.InteractiveFilters);

			// Data element name and output are bound against the grouping itself, with display
			// names and descriptions taken from CommonResources.
			AddProperty(grouping, x => x.DataElementName, Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyDataElementName),
				new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription));
			AddProperty(grouping, x => x.DataElementOutput, Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyDataElementOutput),
				new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription));
			// Only GroupExpressions is given an explicit editor here, GroupCollectionEditor.
			AddProperty<GroupDesigner>(this, x => x.GroupExpressions, Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyGroupExpressions),
				new EditorAttribute(typeof(GroupCollectionEditor), typeof(UITypeEditor)),
				new DescriptionAttribute(CommonResources.PropertyGroupExpressionsDescription));
			AddProperty<GroupDesigner>(this, x => x.Filters, Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyFilters),
				new DescriptionAttribute(CommonResources.PropertyFiltersDescription));
			// PageBreak goes in the Layout category, unlike the Data and Misc entries around it.
			AddProperty<GroupDesigner>(this, x => x.PageBreak, Categories.Layout,
				new DisplayNameAttribute(CommonResources.PropertyPageBreak),
				new DescriptionAttribute(CommonResources.PropertyPageBreakDescription));
			AddProperty(grouping, x => x.Label, Categories.Misc,
				new DisplayNameAttribute(CommonResources.PropertyLabel),
				new DescriptionAttribute(CommonResources.PropertyLabelDescription));
			AddProperty(grouping, x => x.NewSection, Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyNewSection),
				new DescriptionAttribute(CommonResources.PropertyNewSectionDescription));
			AddProperty(grouping, x => x.Parent, Categories.Misc,
				new DisplayNameAttribute(CommonResources.PropertyParent),
				new DescriptionAttribute(CommonResources.PropertyParentDescription));
			// Only row groupings get PrintFooterAtBottom, which is marked with FplOnlyAttribute,
			// so column groupings never show it.
			if (isRow)
			{
				AddProperty(grouping, x => x.PrintFooterAtBottom, Categories.Misc,
					new DisplayNameAttribute(CommonResources.PropertyPrintFooterAtBottom),
					new DescriptionAttribute(CommonResources.PropertyPrintAtBottomDescription),
					new FplOnlyAttribute());
			}
		}

		public DesignExpressionCollection GroupExpressions { get; private set; }
		public PageBreakDesigner PageBreak { get; private set; }
		public FilterCollection Filters { get; private set; }
		public InteractiveFiltersCollectionDesigner InteractiveFilters { get; private set; }
	}
}
