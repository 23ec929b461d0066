/*
 * Base designer for dockable map sub-items. Its constructor builds nested location and action
 * designers for the item. It then creates property descriptors for the item's visibility, z-order,
 * tooltip, action and location, each under a category. All of these are set once in the
 * constructor and are read-only afterwards.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using System.ComponentModel;
	using GrapeCity.ActiveReports.PageReportModel;

	internal abstract class DockableSubItemDesigner : SubItemDesigner
	{
		/// <summary>
		/// The cast throws if base.RomObject is not a MapDockableSubItem; both constructors pass
		/// such an item to the base.
		/// </summary>
		internal new MapDockableSubItem RomObject => (MapDockableSubItem)base.RomObject;

		/// <summary>
		/// Chains with a null SizeDesigner for sub-items that take no size editing.
		/// </summary>
		protected DockableSubItemDesigner(MapDockableSubItem item) : this(item, null) {}

		protected DockableSubItemDesigner(MapDockableSubItem item, SizeDesigner sizeDesigner) : base(item, sizeDesigner)
		{
			Location = new MapLocationDesigner(item);
			Action = new ActionDesigner(item, nameof(MapDockableSubItem.ActionInfo));
			HiddenProperty = AddProperty(item, d => d.Hidden, Categories.Appearance);
			ZIndexProperty = AddProperty(item, d => d.ZIndex, Categories.Layout);
			TooltipProperty = AddProperty(item, d => d.ToolTip, Categories.Misc);
			// Action and Location are bound to this designer, not the item, so their descriptors
			// expose the nested designer objects.
			ActionProperty = AddProperty(this, p => p.Action, Categories.Misc, new TypeConverterAttribute(typeof(TypeConverter)));
			LocationProperty = AddProperty(this, d => d.Location, Categories.Layout);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public MapLocationDesigner Location { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ActionDesigner Action { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor HiddenProperty { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor ZIndexProperty { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor TooltipProperty { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor ActionProperty { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor LocationProperty { get; private set; }
	}
}
