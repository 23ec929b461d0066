/*
 * Limits a string property to the layer names of the report that contains the currently selected
 * component. The component is the primary selection from the selection service. If there is no
 * service or selection, the selection is not an IReportComponent, or no definition or report is
 * found, the list is empty. The values are exclusive, so only listed names can be chosen.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	public sealed class LayerNameConverter : StringConverter
	{
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var component = GetComponent(context);
			if (component != null)
			{
				// A new collection is built on every request, so layers added or renamed since the
				// last request appear.
				return new TypeConverter.StandardValuesCollection(LayerNameResolver.GetLayerNames(component));
			}
			return new TypeConverter.StandardValuesCollection(new StringCollection());
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		private static IReportComponent GetComponent(ITypeDescriptorContext context)
		{
			// The selection service is taken from the context rather than from the edited
			// instance.
			var selectionService = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
			if (selectionService == null) return null;
			return selectionService.PrimarySelection as IReportComponent;
		}

		private static class LayerNameResolver
		{
			public static StringCollection GetLayerNames(IReportComponent component)
			{
				// The same empty collection is returned when the definition or report is missing,
				// and names keep the report's layer order.
				var names = new StringCollection();
				PageReport definition;
				if ((definition = ReportDesignHelpers.GetReportDefinition(component)) != null)
				{
					PageReportModel.Report report;
					if ((report = definition.Report) != null)
					{
						foreach (PageReportModel.Layer layer in report.Layers)
						{
							names.Add(layer.Name);
						}
					}
				}
				return names;
			}
		}
	}
}
