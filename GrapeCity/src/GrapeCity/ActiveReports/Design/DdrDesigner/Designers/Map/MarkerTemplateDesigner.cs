/*
 * Shows a marker template's marker, label placement, size and style on one designer. The marker
 * designer may start with no marker; when it creates one, the handler stores it on the template so
 * later edits reach the report model.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class MarkerTemplateDesigner : SpatialElementTemplateDesigner
	{
		public readonly PropertyDescriptor LabelPlacementProperty;
		public readonly PropertyDescriptor SizeProperty;

		public MarkerTemplateDesigner(MapMarkerTemplate markerTemplate)
			: base(markerTemplate)
		{
			Marker = new MarkerDesigner(markerTemplate.MapMarker);
			// Without this handler a marker created by a style edit would exist only in the
			// designer.
			Marker.MarkerCreated += m => markerTemplate.MapMarker = m;

			this.AddProperty(this, t => t.Marker);

			LabelPlacementProperty = this.AddProperty(markerTemplate, t => t.LabelPlacement);
			SizeProperty = this.AddProperty(markerTemplate, t => t.Size);

			// Style settings are adjusted before RegisterStyles exposes them.
			Style.SetBordersNotExpandableTypeConverters();
			Style.SetRdl2008();
			RegisterStyles(this, Style, CommonStyles);
		}

		public MarkerDesigner Marker { get; private set; }
	}
}
