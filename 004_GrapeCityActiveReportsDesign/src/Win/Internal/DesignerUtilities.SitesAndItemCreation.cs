/*
 * Renames component sites, removes report parts, reads the design paper size, rebuilds designers
 * and creates report items for the report designer. Each helper reaches the designer host, its
 * services or the report's designers, and they keep no state of their own. A rename changes the
 * site through reflection and then re-keys the host's name table. Part removal and item creation
 * go through the host, so changes are announced through the component change service or the items
 * are sited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class DesignerUtilities
	{
		/// <summary>
		/// Renames through a public SetName method found by reflection on the concrete site type.
		/// It then moves the entry in the host's private "sites" Hashtable so a lookup by the new
		/// name finds the site. If the site, name, host, method or table is missing, the step that
		/// needs it is skipped without error.
		/// </summary>
		public static void HackSiteName(this ISite site, string newName)
		{
			bool nothingToRename = site == null || newName == null || site.Name == null;
			if (!nothingToRename)
			{
				IDesignerHost designerHost = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				bool noHost = designerHost == null;
				if (!noHost)
				{
					// The old name is read before SetName runs, because afterwards site.Name
					// returns the new name and the old table key could no longer be removed.
					string name = site.Name;
					MethodInfo method = site.GetType().GetMethod("SetName");
					bool noSetName = method == null;
					if (!noSetName)
					{
						method.Invoke(site, new object[]
						{
							newName
						});
						// If the host has no such field, the site still carries the new name but
						// the table keeps its old key.
						FieldInfo field = designerHost.GetType().GetField("sites", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
						bool noSitesField = field == null;
						if (!noSitesField)
						{
							Hashtable hashtable = field.GetValue(designerHost) as Hashtable;
							bool hasSitesTable = hashtable != null;
							if (hasSitesTable)
							{
								hashtable.Remove(name);
								hashtable[newName] = site;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes at most one report part per call, the one at the highest index whose
		/// ReportItemName matches, because the loop breaks after the first hit.
		/// </summary>
		private static void CleanReportParts(string reportItemName, IDesignerHost host)
		{
			Report reportFromServiceProvider = DesignerUtilities.GetReportFromServiceProvider(host);
			bool noReport = reportFromServiceProvider == null;
			if (!noReport)
			{
				ReportDesigner dataSourcesDesigner = host.GetDesigner(reportFromServiceProvider) as ReportDesigner;
				PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(reportFromServiceProvider)["ReportParts"];
				for (int i = dataSourcesDesigner.DesignerProperties.ReportParts.Count - 1; i >= 0; i--)
				{
					bool referencesItem = dataSourcesDesigner.DesignerProperties.ReportParts[i].Component.ReportItemName == reportItemName;
					if (referencesItem)
					{
						// The array snapshots before and after the removal go to
						// OnComponentChanged, so listeners such as undo see both states. For
						// example, with three parts and a match at index 1, the before array has
						// three entries and the after array has two.
						DesignReportPart[] partsBefore = new DesignReportPart[dataSourcesDesigner.DesignerProperties.ReportParts.Count];
						dataSourcesDesigner.DesignerProperties.ReportParts.CopyTo(partsBefore, 0);
						((IComponentChangeService)host).OnComponentChanging(dataSourcesDesigner.Component, propertyDescriptor);
						dataSourcesDesigner.DesignerProperties.ReportParts.RemoveAt(i);
						DesignReportPart[] partsAfter = new DesignReportPart[dataSourcesDesigner.DesignerProperties.ReportParts.Count];
						dataSourcesDesigner.DesignerProperties.ReportParts.CopyTo(partsAfter, 0);
						((IComponentChangeService)host).OnComponentChanged(dataSourcesDesigner.Component, propertyDescriptor, partsBefore, partsAfter);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty string when either argument is null or the report's designer is not a
		/// ReportDesigner.
		/// </summary>
		internal static string GetDesignPaperSizeName(IDesignerHost designerHost, Report report)
		{
			bool missingArgument = designerHost == null || report == null;
			string result;
			if (missingArgument)
			{
				result = string.Empty;
			}
			else
			{
				ReportDesigner reportDesigner = designerHost.GetDesigner(report) as ReportDesigner;
				bool isReportDesigner = reportDesigner != null;
				if (isReportDesigner)
				{
					result = reportDesigner.DesignPaperSizeName;
				}
				else
				{
					result = string.Empty;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false only when cancelled or the component is null. Otherwise it returns true
		/// even when the designer is neither a tablix nor a chart designer and nothing was rebuilt.
		/// </summary>
		public static bool ReinitializeComponentDesigner(ReportItemDesigner itemDesigner, ReportItem component, bool cancelled)
		{
			bool cancelledOrNoComponent = cancelled || component == null;
			bool result;
			if (cancelledOrNoComponent)
			{
				result = false;
			}
			else
			{
				TablixDesigner tablixDesigner = itemDesigner as TablixDesigner;
				bool isTablix = tablixDesigner != null;
				if (isTablix)
				{
					// The cast yields null when the component is not a Tablix, and that null is
					// passed on as is.
					DesignerUtilities.ReinitializeTablixDesigner(component as Tablix, tablixDesigner);
				}
				else
				{
					DvChartDesigner dvChartDesigner = itemDesigner as DvChartDesigner;
					bool isDvChart = dvChartDesigner != null;
					if (isDvChart)
					{
						DesignerUtilities.ReinitializeChartDesigner(component, dvChartDesigner);
					}
				}
				result = true;
			}
			return result;
		}

		private static void ReinitializeChartDesigner(ReportItem chart, DvChartDesigner dvChartDesigner)
		{
			// Initialize releases the parts (header, footer, legends, axes, plots) made before, so
			// the chart's rebuild does not leave the old ones sited next to the new ones.
			dvChartDesigner.Initialize(chart);
			// Runs after Initialize, so the freshly built designer parts take the component's
			// current values.
			dvChartDesigner.SynchronizeWithComponent();
		}

		private static void ReinitializeTablixDesigner(Tablix tablix, TablixDesigner tablixDesigner)
		{
			tablixDesigner.Reinitialize(tablix);
		}

		/// <summary>
		/// Intrinsic types are created and sited by the host itself. Any other type becomes a
		/// CustomReportItem that is configured here and then sited. Returns null if either argument
		/// is null.
		/// </summary>
		public static ReportItem CreateReportItem(this IDesignerHost designerHost, Type reportItemType)
		{
			bool missingArgument = designerHost == null || reportItemType == null;
			ReportItem result;
			if (missingArgument)
			{
				result = null;
			}
			else
			{
				bool isIntrinsic = DesignerUtilities.IsIntrinsicReportItem(reportItemType);
				if (isIntrinsic)
				{
					ReportItem reportItem = designerHost.CreateComponent(reportItemType) as ReportItem;
					reportItem.Style.FontFamily = (ExpressionInfo)CommonResources.DefaultFontFamily;
					result = reportItem;
				}
				else
				{
					CustomReportItem customReportItem = new CustomReportItem();
					customReportItem.Type = DesignerUtilities.GetCustomItemTypeName(reportItemType);
					DisplayNameAttribute displayNameAttribute = (DisplayNameAttribute)reportItemType.GetCustomAttribute(typeof(DisplayNameAttribute));
					string displayName = displayNameAttribute?.DisplayName;
					bool hasDisplayName = !string.IsNullOrEmpty(displayName);
					if (hasDisplayName)
					{
						// The display name is stored as a custom property only when the type's
						// DisplayNameAttribute gives a non-empty value.
						customReportItem.CustomProperties.Add(new CustomPropertyDefinition(DisplayName, ExpressionInfo.FromString(displayName)));
					}
					// The default font is set before the style defaults, so a default keyed
					// "FontFamily" replaces it.
					customReportItem.Style.FontFamily = (ExpressionInfo)CommonResources.DefaultFontFamily;
					IEnumerable<KeyValuePair<string, ExpressionInfo>> customItemStyleDefaults = DesignerUtilities.GetCustomItemStyleDefaults(reportItemType);
					bool hasStyleDefaults = customItemStyleDefaults != null;
					if (hasStyleDefaults)
					{
						Style style = customReportItem.Style;
						PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(style);
						foreach (KeyValuePair<string, ExpressionInfo> keyValuePair in customItemStyleDefaults)
						{
							// Keys are matched against Style property names through
							// TypeDescriptor. A key with no matching property is skipped.
							PropertyDescriptor propertyDescriptor = properties[keyValuePair.Key];
							bool isStyleProperty = propertyDescriptor != null;
							if (isStyleProperty)
							{
								propertyDescriptor.SetValue(style, keyValuePair.Value);
							}
						}
					}
					// Siting happens only after the item is fully configured.
					DesignerUtilities.SiteReportComponent(designerHost, customReportItem);
					result = customReportItem;
				}
			}
			return result;
		}
	}
}
