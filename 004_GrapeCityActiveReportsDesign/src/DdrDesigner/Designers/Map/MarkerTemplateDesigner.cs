/*
 * Designs a map marker template by wrapping its marker in a MarkerDesigner and exposing the
 * Marker, LabelPlacement and Size properties. It then configures the template's style
 * registration.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class MarkerTemplateDesigner : SpatialElementTemplateDesigner
	{
		public readonly PropertyDescriptor LabelPlacementProperty;
		public readonly PropertyDescriptor SizeProperty;

		public MarkerTemplateDesigner(MapMarkerTemplate markerTemplate) : base(markerTemplate)
		{
			Marker = new MarkerDesigner(markerTemplate.MapMarker);
			// Without this handler, a marker created when MarkerStyle is first set would stay in
			// the designer and never reach the template.
			Marker.MarkerCreated += (m => markerTemplate.MapMarker = m);
			// The returned descriptor is not kept, unlike LabelPlacement and Size.
			this.AddProperty(this, t => t.Marker);
			LabelPlacementProperty = this.AddProperty(markerTemplate, t => t.LabelPlacement);
			SizeProperty = this.AddProperty(markerTemplate, t => t.Size);

			Style.SetBordersNotExpandableTypeConverters();
			Style.SetRdl2008();
			RegisterStyles(this, Style, CommonStyles);
		}

		public MarkerDesigner Marker { get; private set; }
	}
}
