/*
 * Hides the Visible property of a data series marker in the property grid when the marker's plot
 * is Scatter, RadarScatter, Bubble or RadarBubble. Any other plot type, or a component that is not
 * a DataSeriesMarkerDesigner, gets the base property set with nothing removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class DataSeriesMarkerVisibilityConverter : GrapeCity.ActiveReports.Design.Win.Internal.ExcludablePropertiesConverter
	{
		//DataSeriesMarker "Visible" Visiblity actions are stored here.
        private static readonly List<string> UnsupportedProperties = new List<string>
        {
            "Visible"
        };
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object component, Attribute[] attributes)
		{
			DataSeriesMarkerDesigner designer = component as DataSeriesMarkerDesigner;
			PropertyDescriptorCollection pdc = ExcludeProperties(base.GetProperties(context, component, attributes), new string[0]);
			if(designer != null)
			{
				// The test reads the type of the plot the marker belongs to, not a type stored on
				// the marker itself.
				if(designer.Plot.Type == PlotType.Scatter ||
					designer.Plot.Type == PlotType.RadarScatter ||
					designer.Plot.Type == PlotType.Bubble ||
					designer.Plot.Type == PlotType.RadarBubble)
				{
					return ExcludeProperties(pdc, UnsupportedProperties);
				}
			}
			return pdc;
		}
	}
}
