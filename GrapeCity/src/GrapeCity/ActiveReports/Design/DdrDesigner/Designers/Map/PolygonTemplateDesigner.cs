/*
 * Designer for a polygon template. It registers the label, center-point offset and scale
 * properties of the template model, and keeps their descriptors in public properties for other
 * code to use. It then configures the template's style and registers the style properties.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class PolygonTemplateDesigner : SpatialElementTemplateDesigner
	{
		public PolygonTemplateDesigner(MapPolygonTemplate model) : base(model)
		{
			ShowLabelProperty = AddProperty(model, t => t.ShowLabel, Categories.Appearance);
			LabelPlacementProperty = AddProperty(model, t => t.LabelPlacement, Categories.Appearance);
			CenterPointOffsetXProperty = AddProperty(model, t => t.CenterPointOffsetX, Categories.Appearance);
			CenterPointOffsetYProperty = AddProperty(model, t => t.CenterPointOffsetY, Categories.Appearance);
			ScaleFactorProperty = AddProperty(model, t => t.ScaleFactor, Categories.Appearance);

			// The style is configured first, and only then are its properties registered on this
			// designer together with CommonStyles.
			Style.SetBordersNotExpandableTypeConverters();
			Style.SetRdl2008();
			RegisterStyles(this, Style, CommonStyles);
		}

		public System.ComponentModel.PropertyDescriptor LabelPlacementProperty { get; private set; }
		public System.ComponentModel.PropertyDescriptor ShowLabelProperty { get; private set; }
		public System.ComponentModel.PropertyDescriptor CenterPointOffsetXProperty { get; private set; }
		public System.ComponentModel.PropertyDescriptor CenterPointOffsetYProperty { get; private set; }
		public System.ComponentModel.PropertyDescriptor ScaleFactorProperty { get; private set; }
	}
}
