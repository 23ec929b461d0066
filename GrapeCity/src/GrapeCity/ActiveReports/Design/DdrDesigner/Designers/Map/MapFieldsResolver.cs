/*
 * Collects the field names that a map layer's property editors can offer, as a StringCollection
 * that the caller fills a list from. Both public overloads find a designer host, the Map and a
 * designer, then share one private method. That method asks for an IMapSpatialDataProvider and
 * gathers names from the spatial data, the layer's data region and its dataset, depending on the
 * LayerFieldType asked for. Any missing piece yields an empty collection rather than an exception.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	internal static class MapFieldsResolver
	{
		/// <summary>
		/// For property-grid callers: the host comes from the context's services, the Map from the
		/// primary selection, and the designer from context.Instance.
		/// </summary>
		public static StringCollection GetMapLayerFields(ITypeDescriptorContext context, LayerFieldType fieldType, Func<string, string> getFieldName)
		{
			var host = GetHost(context);
			var component = GetComponent(context) as GrapeCity.ActiveReports.PageReportModel.Map;
			return GetMapLayerFields(context.Instance as ItemDesignerBase, component, host, fieldType, getFieldName, false);
		}

		/// <summary>
		/// For callers holding a VectorLayerDesigner: the host is its site's container, and
		/// isService is true so the provider is asked of the designer itself.
		/// </summary>
		public static StringCollection GetMapLayerFields(VectorLayerDesigner layerDesigner, LayerFieldType fieldType, Func<string, string> getFieldName = null)
		{
			var host = layerDesigner.Site.Container as IDesignerHost;
			var component = layerDesigner.Map;
			return GetMapLayerFields(layerDesigner, component, host, fieldType, getFieldName, true);
		}

		private static IDesignerHost GetHost(ITypeDescriptorContext context)
		{
			return GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
		}

		private static IReportComponent GetComponent(ITypeDescriptorContext context)
		{
			if (GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) is ISelectionService selectionService)
				return selectionService.PrimarySelection as IReportComponent;
			return null;
		}

		private static StringCollection GetMapLayerFields(ItemDesignerBase designer, GrapeCity.ActiveReports.PageReportModel.Map component, IDesignerHost host, LayerFieldType fieldType, Func<string, string> getFieldName, bool isService)
		{
			var result = new StringCollection();
			// A missing Map, designer or site ends the lookup early with an empty collection.
			if (component == null) return result;
			if (designer == null || designer.Site == null) return result;

			// With isService set and a designer that is an IServiceProvider, the designer answers
			// the request; otherwise its site does.
			var provider = isService && designer is IServiceProvider ?
				((IServiceProvider)designer).GetService(typeof(IMapSpatialDataProvider)) as IMapSpatialDataProvider :
				designer.Site.GetService(typeof(IMapSpatialDataProvider)) as IMapSpatialDataProvider;
			if (provider != null)
			{
				// Dataset is matched only on its own value, not by All; each name has leading '='
				// characters removed before GetFieldNameFromExpression is applied.
				if (fieldType == LayerFieldType.Dataset)
				{
					foreach (var fieldName in GetFieldsFromDataSet(host, provider.SpatialData.DataSetName))
					{
						result.Add(fieldName.TrimStart('=').GetFieldNameFromExpression());
					}
				}
				// Only these spatial names pass through getFieldName when it is given.
				if ((fieldType == LayerFieldType.Spatial || fieldType == LayerFieldType.All) && provider.SpatialData != null)
				{
					foreach (var fieldName in GetFieldsFromSpatialData(provider.SpatialData, host))
					{
						result.Add(getFieldName != null ? getFieldName(fieldName) : fieldName);
					}
				}
				// Analytical names need a data region name on the provider; results are appended
				// after spatial ones, and duplicates are kept.
				if ((fieldType == LayerFieldType.Analytical || fieldType == LayerFieldType.All) && !string.IsNullOrEmpty(provider.DataRegionName))
				{
					foreach (var fieldName in GetFieldsFromLayerDataRegion(host, component, provider.DataRegionName))
					{
						result.Add(fieldName);
					}
				}
			}
			return result;
		}

		private static StringCollection GetFieldsFromLayerDataRegion(IDesignerHost host, GrapeCity.ActiveReports.PageReportModel.Map component, string dataRegionName)
		{
			// The first data region with a matching name is used; if none matches, no names are
			// returned.
			var dataregion = component.MapDataRegions.FirstOrDefault(by => by.Name == dataRegionName);
			if (dataregion == null) return new StringCollection();
			return GetFieldsFromDataSet(host, dataregion.DataSetName);
		}

		private static StringCollection GetFieldsFromDataSet(IDesignerHost host, string dataSetName)
		{
			return ReportDesignHelpers.GetFieldsForSectionRootControl(host, dataSetName);
		}

		private static IEnumerable<string> GetFieldsFromSpatialData(VectorLayerDesigner.SpatialDataDesigner designer, IDesignerHost host)
		{
			if (designer == null) return Enumerable.Empty<string>();
			// With embedded spatial data, the names come straight from the spatial data's own field
			// definitions and need no evaluation.
			if (designer.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.Embedded)
			{
				// Embedded spatial data needs no host or evaluator, so it works even when host is
				// null.
				return designer.FieldDefinitions.Select(by => by.Name).ToArray();
			}

			// With no evaluator service, no names are returned for file or dataset sources.
			var evaluator = host.GetService<GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService>();
			if (evaluator != null)
			{
				// File sources evaluate the shapefile field name expressions, and every other type
				// uses the dataset ones; results that are not strings are dropped.
				var result = designer.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.File ?
				designer.ShapeFileFieldNames.Select(cc => evaluator.Evaluate(cc.FieldName.Expression) as string).Where(cd => cd != null).ToList() :
				designer.DataSetFieldNames.Select(ce => evaluator.Evaluate(ce.FieldName.Expression) as string).Where(cg => cg != null).ToList();
				return result;
			}
			return Enumerable.Empty<string>();
		}
	}
}
