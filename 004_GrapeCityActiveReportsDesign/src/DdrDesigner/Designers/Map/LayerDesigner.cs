/*
 * Abstract base for the designers of single map layers. The constructor stores the layer as
 * Component and exposes five of its settings as property descriptors, grouped into appearance,
 * behavior and general categories. Each subclass must supply a wizard through CreateWizard.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal abstract class LayerDesigner : ItemDesignerBase, IItemDesigner<MapLayer>, IWizardProvider
	{
		protected LayerDesigner(MapLayer layer)
		{
			Component = layer;
			// Each descriptor comes from AddProperty, given the layer, a lambda that names the
			// layer property and a category. The results are kept in the public properties below.
			TransparencyProperty = AddProperty(layer, x => x.Transparency, Categories.Appearance);
			MaximumZoomProperty = AddProperty(layer, x => x.MaximumZoom, Categories.Behavior);
			MinimumZoomProperty = AddProperty(layer, x => x.MinimumZoom, Categories.Behavior);
			VisibilityProperty = AddProperty(layer, x => x.VisibilityMode, Categories.Behavior);
			LayerNameProperty = AddProperty(layer, x => x.Name, Categories.General);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor TransparencyProperty { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor MaximumZoomProperty { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor MinimumZoomProperty { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor VisibilityProperty { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PropertyDescriptor LayerNameProperty { get; private set; }

		/// <summary>
		/// Hidden from browsing and from designer serialization, unlike the descriptors above,
		/// which are marked visible.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MapLayer Component { get; private set; }
		public abstract IWizardNavigator CreateWizard();
	}
}
