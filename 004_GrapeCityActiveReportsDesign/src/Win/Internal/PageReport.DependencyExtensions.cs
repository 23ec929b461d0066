/*
 * Copies the dependencies carried by a report library item (data sources, data sets, embedded
 * images, embedded stylesheets and report parameters) into a page report. Each one gets a name
 * that is unique within the report, and references to renamed dependencies are then rewritten.
 * AddDependencies walks the dependency list in order and hands each entry to its Add method. That
 * method deserializes the entry with a serializer from the report site's
 * IComponentSerializationProvider, renames it, records a RenameInfo and adds it to the report
 * inside a ComponentUpdate scope. The shared RenameInfo list lets later dependencies follow
 * earlier renames, and DependenciesRenaming applies it to the inserted item tree.
 */
using ParameterNameParser = GrapeCity.ActiveReports.Design.Win.Internal.ReportLibrary;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.ReportsLibrary;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	static class DependencyExtensions
	{
		/// <summary>
		/// Adds dependencies
		/// </summary>
		/// <param name="pageReport">Report instance</param>
		/// <param name="pageReportItem">Page report item</param>
		/// <param name="reportItem">Report item that will be added to pagereport</param>
		internal static void AddDependencies(this PageReport pageReport, PageReportItem pageReportItem, ReportItem reportItem)
		{
			// Without a site there is no service provider to obtain serializers from, so nothing
			// is added and the report item keeps its original references.
			if (pageReport == null || pageReport.Report == null || pageReport.Report.Site == null)
				return;
			// Holds one entry per dependency actually added, in list order; later Add calls and
			// the final renaming pass both read it.
			var renameInfos = new List<RenameInfo>();
			// Order matters: each Add method only sees renames recorded before it. A data set
			// therefore follows its data source's rename only if that data source appears earlier
			// in this list.
			foreach (ReportItemDependency item in pageReportItem.Dependencies)
			{
				switch (item.Type)
				{
					case ReportsLibraryItemDependencyType.DataSource:
						AddDataSource(pageReport, item, renameInfos);
						break;
					case ReportsLibraryItemDependencyType.DataSet:
						AddDataSet(pageReport, item, renameInfos);
						break;
					case ReportsLibraryItemDependencyType.EmbeddedImage:
						AddEmbeddedImage(pageReport, item, renameInfos);
						break;
					case ReportsLibraryItemDependencyType.EmbeddedStylesheet:
						AddEmbeddedStylesheet(pageReport, item, renameInfos);
						break;
					case ReportsLibraryItemDependencyType.ReportParameter:
						AddReportParameter(pageReport, item, renameInfos);
						break;
					default:
						break;
				}
			}
			// Runs once, after every dependency is in the report, so the item tree sees all
			// recorded renames.
			DependenciesRenaming(renameInfos, reportItem);
		}

		private static void AddReportParameter(this PageReport pageReport, ReportItemDependency dependency, List<RenameInfo> renameInfos)
		{
			// If the provider has no serializer for ReportParameter, the dependency is skipped and
			// no RenameInfo is recorded for it.
			var reportParameterSerializer = ServiceProviderExtensions.GetService<IComponentSerializationProvider>(pageReport.Report.Site).GetSerializer<ReportParameter>();
			if (reportParameterSerializer == null) return;

			using (var stream = dependency.Data.ToStream())
			{
				var reportParameter = (ReportParameter)reportParameterSerializer.Deserialize(stream);

				// The predicate is true when no existing report parameter uses the candidate name.
				// If the original name is free it comes back unchanged, and WasRenamed is false
				// for that entry.
				var newName = NameUtilities.GetNewName(reportParameter.Name, s => pageReport.Report.ReportParameters.OfType<ReportParameter>().All(rp => rp.Name != s));
				// Recorded before the name is overwritten, so OldName keeps the library name that
				// other expressions refer to.
				renameInfos.Add(new RenameInfo(dependency.Type, newName, reportParameter.Name));
				reportParameter.Name = newName;
				if (reportParameter.ValidValues != null && reportParameter.ValidValues.DataSetReference != null &&
					!string.IsNullOrEmpty(reportParameter.ValidValues.DataSetReference.DataSetName))
				{
					// Valid values drawn from a data set follow that data set's rename, provided
					// the data set dependency was processed earlier.
					var d = renameInfos.FirstOrDefault(i => i.Type == ReportsLibraryItemDependencyType.DataSet && i.WasRenamed &&
						i.OldName == reportParameter.ValidValues.DataSetReference.DataSetName);
					if (d != null)
						reportParameter.ValidValues.DataSetReference.DataSetName = d.NewName;
				}
				if (reportParameter.ValidValues != null && reportParameter.ValidValues.ParameterValues != null)
				{
					// Label and Value are each parsed for a parameter name. If it matches an
					// earlier renamed parameter, or this parameter itself (its entry was just
					// added), the whole expression is replaced by "=Parameters!<new name>.Value".
					foreach (ParameterValue parameterValue in reportParameter.ValidValues.ParameterValues.Cast<ParameterValue>())
					{
						var labelParamName = ParameterNameParser.GetParameterName(parameterValue.Label);
						RenameInfo paramInfo;
						if (!String.IsNullOrEmpty(labelParamName))
						{
							paramInfo = renameInfos.FirstOrDefault(i => i.Type == ReportsLibraryItemDependencyType.ReportParameter &&
																		i.WasRenamed && i.OldName == labelParamName);
							if (paramInfo != null)
								parameterValue.Label = "=Parameters!" + paramInfo.NewName + ".Value";
						}
						var valueParamName = ParameterNameParser.GetParameterName(parameterValue.Value);
						if (!String.IsNullOrEmpty(valueParamName))
						{
							paramInfo = renameInfos.FirstOrDefault(i => i.Type == ReportsLibraryItemDependencyType.ReportParameter &&
																		i.WasRenamed && i.OldName == valueParamName);
							if (paramInfo != null)
								parameterValue.Value = "=Parameters!" + paramInfo.NewName + ".Value";
						}
					}
				}
				if (reportParameter.DefaultValue != null && reportParameter.DefaultValue.Values != null)
				{
					// Iterates over a snapshot because matching entries are replaced in the live
					// list during the loop.
					foreach (var parameterValue in reportParameter.DefaultValue.Values.ToArray())
					{
						var paramName = ParameterNameParser.GetParameterName(parameterValue);
						if (!String.IsNullOrEmpty(paramName))
						{
							var paramInfo = renameInfos.FirstOrDefault(i => i.Type == ReportsLibraryItemDependencyType.ReportParameter &&
																		i.WasRenamed && i.OldName == paramName);
							if (paramInfo != null)
							{
								// Removing and inserting at the same index keeps the default
								// values in their original order.
								var index = reportParameter.DefaultValue.Values.IndexOf(parameterValue);
								reportParameter.DefaultValue.Values.RemoveAt(index);
								reportParameter.DefaultValue.Values.Insert(index, ExpressionInfo.FromString("=Parameters!" + paramInfo.NewName + ".Value"));
							}
						}
					}
				}

				// The add is wrapped in a ComponentUpdate for the Report's ReportParameters
				// property, not done as a bare collection change.
				using (new ComponentUpdate(pageReport.Report, TypeDescriptor.GetProperties(typeof(Report))["ReportParameters"]))
				{
					pageReport.Report.ReportParameters.Add(reportParameter);
				}
			}
		}

		private static void AddEmbeddedStylesheet(this PageReport pageReport, ReportItemDependency dependency, List<RenameInfo> renameInfos)
		{
			var styleSheetSerializer = ServiceProviderExtensions.GetService<IComponentSerializationProvider>(pageReport.Report.Site).GetSerializer<EmbeddedStyleSheet>();
			if (styleSheetSerializer == null) return;

			using (var stream = dependency.Data.ToStream())
			{
				var styleSheet = (EmbeddedStyleSheet)styleSheetSerializer.Deserialize(stream);

				// Unlike the other collections, EmbeddedStyleSheets is enumerated directly,
				// without OfType filtering.
				var newName = NameUtilities.GetNewName(styleSheet.Name, s => pageReport.Report.EmbeddedStyleSheets.All(es => es.Name != s));
				// The stylesheet rename is recorded, but DependenciesRenaming has no stylesheet
				// case, so the entry matters only through the shared list.
				renameInfos.Add(new RenameInfo(dependency.Type, newName, styleSheet.Name));
				styleSheet.Name = newName;

				using (new ComponentUpdate(pageReport.Report, TypeDescriptor.GetProperties(typeof(Report))["EmbeddedStyleSheets"]))
				{
					pageReport.Report.EmbeddedStyleSheets.Add(styleSheet);
				}
			}
		}

		private static void AddEmbeddedImage(this PageReport pageReport, ReportItemDependency dependency, List<RenameInfo> renameInfos)
		{
			var embeddedImageSerializer = ServiceProviderExtensions.GetService<IComponentSerializationProvider>(pageReport.Report.Site).GetSerializer<EmbeddedImage>();
			if (embeddedImageSerializer == null) return;

			using (var stream = dependency.Data.ToStream())
			{
				var embeddedImage = (EmbeddedImage)embeddedImageSerializer.Deserialize(stream);

				// Uniqueness is checked against the names of the report's existing embedded
				// images; the renaming pass later matches image values against OldName.
				var newName = NameUtilities.GetNewName(embeddedImage.Name, s => pageReport.Report.EmbeddedImages.OfType<EmbeddedImage>().All(ei => ei.Name != s));
				renameInfos.Add(new RenameInfo(dependency.Type, newName, embeddedImage.Name));
				embeddedImage.Name = newName;

				using (new ComponentUpdate(pageReport.Report, TypeDescriptor.GetProperties(typeof(Report))["EmbeddedImages"]))
				{
					pageReport.Report.EmbeddedImages.Add(embeddedImage);
				}
			}
		}

		private static void AddDataSet(this PageReport pageReport, ReportItemDependency dependency, List<RenameInfo> renameInfos)
		{
			var dataSetSerializer = ServiceProviderExtensions.GetService<IComponentSerializationProvider>(pageReport.Report.Site).GetSerializer<DataSet>();
			if (dataSetSerializer == null) return;

			using (var stream = dependency.Data.ToStream())
			{
				var dataSet = (DataSet)dataSetSerializer.Deserialize(stream);

				var newName = NameUtilities.GetNewName(dataSet.Name, s => pageReport.Report.DataSets.OfType<DataSet>().All(ds => ds.Name != s));
				renameInfos.Add(new RenameInfo(dependency.Type, newName, dataSet.Name));
				dataSet.Name = newName;

				// A data set points at its data source by name, so a data source renamed earlier
				// in this call is followed here.
				var i = renameInfos.FirstOrDefault(s => s.Type == ReportsLibraryItemDependencyType.DataSource && s.WasRenamed && s.OldName == dataSet.Query.DataSourceName);
				if (i != null)
					dataSet.Query.DataSourceName = i.NewName;
				foreach (QueryParameter queryParameter in dataSet.Query.QueryParameters.OfType<QueryParameter>())
				{
					// A query parameter value that names an earlier renamed report parameter is
					// replaced as a whole. For example, "=Parameters!Year.Value" with Year renamed
					// becomes the same expression using the new name.
					var paramName = ParameterNameParser.GetParameterName(queryParameter.Value);
					if (paramName != null)
					{
						i = renameInfos.FirstOrDefault(s => s.Type == ReportsLibraryItemDependencyType.ReportParameter && s.WasRenamed && s.OldName == paramName);
						if (i != null)
						{
							queryParameter.Value = "=Parameters!" + i.NewName + ".Value";
						}
					}
				}
				using (new ComponentUpdate(pageReport.Report, TypeDescriptor.GetProperties(typeof(Report))["DataSets"]))
				{
					pageReport.Report.DataSets.Add(dataSet);
				}
			}
		}

		private static void AddDataSource(this PageReport pageReport, ReportItemDependency dependency, List<RenameInfo> renameInfos)
		{
			var dataSourceSerializer = ServiceProviderExtensions.GetService<IComponentSerializationProvider>(pageReport.Report.Site).GetSerializer<DataSource>();
			if (dataSourceSerializer == null) return;

			using (var stream = dependency.Data.ToStream())
			{
				var dataSource = (DataSource)dataSourceSerializer.Deserialize(stream);

				// Data sources have no references to rewrite themselves; their renames are
				// consumed by AddDataSet.
				var newName = NameUtilities.GetNewName(dataSource.Name, s => pageReport.Report.DataSources.OfType<DataSource>().All(ds => ds.Name != s));
				renameInfos.Add(new RenameInfo(dependency.Type, newName, dataSource.Name));
				dataSource.Name = newName;

				using (new ComponentUpdate(pageReport.Report, TypeDescriptor.GetProperties(typeof(Report))["DataSources"]))
				{
					pageReport.Report.DataSources.Add(dataSource);
				}
			}
		}

		/// <summary>
		/// Applies every recorded rename to one report item, then descends into its children if the
		/// item is also a component container.
		/// </summary>
		private static void DependenciesRenaming(List<RenameInfo> renameInfos, ReportItem reportItem)
		{
			// Entries whose name did not change are skipped, so only real renames touch the item
			// tree.
			foreach (var renameInfo in from renameInfo in renameInfos
									   where renameInfo.WasRenamed
									   select renameInfo)
			{
				switch (renameInfo.Type)
				{
					case ReportsLibraryItemDependencyType.DataSet:
						// A data set name can be referenced in three places: a DataRegion's
						// DataSetName, a custom report item acting as a data region, and each of a
						// map's data regions. All three are checked independently.
						var dataRegion = reportItem as DataRegion;
						if (dataRegion != null && dataRegion.DataSetName == renameInfo.OldName)
							dataRegion.DataSetName = renameInfo.NewName;
						var aux = reportItem as CustomReportItem;
						if (aux != null && aux.IsDataRegion &&
							aux.CustomData != null && aux.CustomData.DataSetName == renameInfo.OldName)
							aux.CustomData.DataSetName = renameInfo.NewName;
						var map = reportItem as Map;
						if (map != null)
						{
							foreach (var mdr in map.MapDataRegions)
							{
								if (mdr.DataSetName == renameInfo.OldName)
									mdr.DataSetName = renameInfo.NewName;
							}
						}
						break;
					case ReportsLibraryItemDependencyType.EmbeddedImage:
						// An Image is updated when its Value equals the old name. The item's
						// background image is updated too, but only when its source is Embedded.
						var image = reportItem as Image;
						if (image != null && image.Value == renameInfo.OldName)
						{
							image.Value = renameInfo.NewName;
						}
						var bi = reportItem.Style.BackgroundImage;
						if (bi.Source == ImageSource.Embedded && bi.Value == renameInfo.OldName)
						{
							bi.Value = renameInfo.NewName;
						}
						break;
					case ReportsLibraryItemDependencyType.ReportParameter:
						var textItem = reportItem as TextItem;
						if (textItem != null)
						{
							// Only a text value that parses to exactly the old parameter name is
							// rewritten. The whole value becomes "=Parameters!<new name>.Value".
							var paramName = ParameterNameParser.GetParameterName(textItem.Value);
							if (paramName != null && paramName == renameInfo.OldName)
							{
								textItem.Value = "=Parameters!" + renameInfo.NewName + ".Value";
							}
						}
						break;
					// Data source renames were already applied to data sets, and report items are
					// not checked for them here.
					case ReportsLibraryItemDependencyType.DataSource:
						break;
					default:
						break;
				}
			}
			// The as-cast yields null for items that are not containers, and the overload then
			// returns immediately.
			DependenciesRenaming(renameInfos, reportItem as IReportComponentContainer);
		}

		/// <summary>
		/// Walks a container's components. ReportItems go back through the item overload, which
		/// also recurses into them, and other containers are descended directly. Items nested under
		/// non-item containers are therefore reached as well.
		/// </summary>
		private static void DependenciesRenaming(List<RenameInfo> renameInfos, IReportComponentContainer reportComponentContainer)
		{
			if (reportComponentContainer == null)
				return;
			foreach (var component in reportComponentContainer.Components)
			{
				// A component that is neither a ReportItem nor a container becomes null through
				// the as-cast and is ignored.
				if (component is ReportItem)
					DependenciesRenaming(renameInfos, component as ReportItem);
				else
					DependenciesRenaming(renameInfos, component as IReportComponentContainer);
			}
		}

		/// <summary>
		/// Immutable record of one dependency's type and its name before and after uniquing.
		/// </summary>
		private class RenameInfo
		{
			public RenameInfo(ReportsLibraryItemDependencyType type, string newName, string oldName)
			{
				this.Type = type;
				this.NewName = newName;
				this.OldName = oldName;
			}

			public ReportsLibraryItemDependencyType Type { get; private set; }
			/// <summary>
			/// Derived rather than stored, so an entry whose name came back unchanged never counts
			/// as a rename in any lookup.
			/// </summary>
			public bool WasRenamed { get { return NewName != OldName; } }
			public string NewName { get; private set; }
			public string OldName { get; private set; }
		}
	}
}
