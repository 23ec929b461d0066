/*
 * Copies a library item's dependencies (data sources, data sets, embedded images, stylesheets and
 * report parameters) into a target page report. Each dependency is deserialized from its stored
 * data, given a name that does not clash with the report's existing entries, and added to the
 * report. Every old/new name pair is logged in one shared list. Dependencies added later, and the
 * inserted report item tree, read this list to rewrite references to the names that actually
 * changed.
 */
using SerializerFactory = GrapeCity.ActiveReports.Design.Win.Internal.ComponentSerializationExtensions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;
using PageReport = GrapeCity.ActiveReports.PageReport;
using ReportsLibraryItemDependencyType = GrapeCity.ActiveReports.Design.ReportsLibrary.ReportsLibraryItemDependencyType;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DependencyRenamingExtensions
	{
		/// <summary>
		/// Does nothing when the report, its definition or its site is missing, because the
		/// serializers are found through the site's services. Dependencies are handled in the order
		/// of entry.Dependencies. A reference can only be remapped to a dependency that was
		/// processed earlier in that order.
		/// </summary>
		internal static void AddDependencies(this PageReport report, ReportItemEntry entry, ReportItem reportItem)
		{
			if (report == null || report.Report == null || report.Report.Site == null)
			{
				return;
			}
			// Shared log of old/new names. It is filled by the Add* helpers, read by later
			// helpers, and finally applied to the report item.
			var renamed = new List<RenamedDependency>();
			foreach (ReportDependency dependency in entry.Dependencies)
			{
				switch (dependency.Type)
				{
					case ReportsLibraryItemDependencyType.DataSource:
						AddDataSource(report, dependency, renamed);
						break;
					case ReportsLibraryItemDependencyType.DataSet:
						AddDataSet(report, dependency, renamed);
						break;
					case ReportsLibraryItemDependencyType.EmbeddedImage:
						AddEmbeddedImage(report, dependency, renamed);
						break;
					case ReportsLibraryItemDependencyType.EmbeddedStylesheet:
						AddEmbeddedStylesheet(report, dependency, renamed);
						break;
					case ReportsLibraryItemDependencyType.ReportParameter:
						AddReportParameter(report, dependency, renamed);
						break;
				}
			}
			// Runs after every dependency has been added, so the item tree sees all renames.
			DependenciesRenaming(renamed, reportItem);
		}

		/// <summary>
		/// If no serializer can be found, the parameter is skipped without being added or logged.
		/// </summary>
		private static void AddReportParameter(this PageReport report, ReportDependency dependency, List<RenamedDependency> renamed)
		{
			var serializer = SerializerFactory.GetSerializer<ReportParameter>(report.Report.Site.FindService<IComponentSerializationProvider>());
			if (serializer == null) return;
			ReportParameter parameter;
			using (var stream = ReportItemRenamer.ToStream(dependency.Data))
			{
				parameter = (ReportParameter)serializer.Deserialize(stream);
				// GetNewName receives a check that returns true when a candidate is unused by any
				// existing parameter. If the name is already free, it is kept, NewName equals
				// OldName, and WasRenamed is false.
				var newName = ReportItemRenamer.GetNewName(parameter.Name, s => report.Report.ReportParameters.OfType<ReportParameter>().All(existing => existing.Name != s));
				renamed.Add(new RenamedDependency(dependency.Type, newName, parameter.Name));
				parameter.Name = newName;

				// Check the report parameter's valid values, which may depend on a child dataset
				if (parameter.ValidValues != null && parameter.ValidValues.DataSetReference != null && !String.IsNullOrEmpty(parameter.ValidValues.DataSetReference.DataSetName))
				{
					// Only data sets that were logged earlier and actually renamed are matched. An
					// unchanged name needs no rewrite.
					var t = renamed.FirstOrDefault(r => r.Type == ReportsLibraryItemDependencyType.DataSet && r.WasRenamed == true && r.OldName == parameter.ValidValues.DataSetReference.DataSetName);
					if (t != null)
						parameter.ValidValues.DataSetReference.DataSetName = t.NewName;
				}

				// Check the report parameter's valid values, which may depend on other report parameters	
				if (parameter.ValidValues != null && parameter.ValidValues.ParameterValues != null)
				{
					// Labels and values are checked separately. Either one that names a renamed
					// parameter is replaced with a fresh "=Parameters!<new>.Value" expression.
					foreach (var pv in parameter.ValidValues.ParameterValues.Cast<ParameterValue>())
					{
						string parameterName;
						RenamedDependency t;

						// check label value
						parameterName = ReportLibrary.GetParameterName(pv.Label);
						if (!String.IsNullOrEmpty(parameterName))
						{
							t = renamed.FirstOrDefault(r => r.Type == ReportsLibraryItemDependencyType.ReportParameter && r.WasRenamed == true && r.OldName == parameterName);
							if (t != null)
								pv.Label = "=Parameters!" + t.NewName + ".Value";
						}

						// check value
						parameterName = ReportLibrary.GetParameterName(pv.Value);
						if (!String.IsNullOrEmpty(parameterName))
						{
							t = renamed.FirstOrDefault(r => r.Type == ReportsLibraryItemDependencyType.ReportParameter && r.WasRenamed == true && r.OldName == parameterName);
							if (t != null)
								pv.Value = "=Parameters!" + t.NewName + ".Value";
						}
					}
				}

				// Check the report parameter's default value, which may depend on other report parameters
				if (parameter.DefaultValue != null && parameter.DefaultValue.Values != null)
				{
					// The loop runs over a copy, because matching entries are replaced in the live
					// list while it is being walked.
					foreach (var dv in parameter.DefaultValue.Values.ToArray())
					{
						var parameterName = ReportLibrary.GetParameterName(dv);
						if (!String.IsNullOrEmpty(parameterName))
						{
							var t = renamed.FirstOrDefault(r => r.Type == ReportsLibraryItemDependencyType.ReportParameter && r.WasRenamed == true && r.OldName == parameterName);
							if (t != null)
							{
								// Removing and then inserting at the same index keeps the order of
								// the default values.
								var iIndex = parameter.DefaultValue.Values.IndexOf(dv);
								parameter.DefaultValue.Values.RemoveAt(iIndex);
								parameter.DefaultValue.Values.Insert(iIndex, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=Parameters!" + t.NewName + ".Value"));
							}
						}
					}
				}

				// The add is made inside a ComponentUpdate scope tied to the Report's
				// ReportParameters property descriptor. The other helpers use the same pattern for
				// their own collections.
				using (new ComponentUpdate(report.Report, System.ComponentModel.TypeDescriptor.GetProperties(typeof(Report))["ReportParameters"]))
				{ 
					report.Report.ReportParameters.Add(parameter);
				}
			}
		}

		private static void AddEmbeddedStylesheet(this PageReport report, ReportDependency dependency, List<RenamedDependency> renamed)
		{
			var serializer = SerializerFactory.GetSerializer<EmbeddedStyleSheet>(report.Report.Site.FindService<IComponentSerializationProvider>());
			if (serializer == null) return;
			using (var stream = ReportItemRenamer.ToStream(dependency.Data))
			{
				var styleSheet = (EmbeddedStyleSheet)serializer.Deserialize(stream);
				// Works the same way as the parameter case, with no references to fix. A clash is
				// checked only against the names of stylesheets already in the report.
				var newName = ReportItemRenamer.GetNewName(styleSheet.Name, s => report.Report.EmbeddedStyleSheets.All(existing => existing.Name != s));
				renamed.Add(new RenamedDependency(dependency.Type, newName, styleSheet.Name));
				styleSheet.Name = newName;
				using(new ComponentUpdate(report.Report, System.ComponentModel.TypeDescriptor.GetProperties(typeof(Report))["EmbeddedStyleSheets"]))
				{
					report.Report.EmbeddedStyleSheets.Add(styleSheet);
				}
			}
		}

		private static void AddEmbeddedImage(this PageReport report, ReportDependency dependency, List<RenamedDependency> renamed)
		{
			var serializer = SerializerFactory.GetSerializer<EmbeddedImage>(report.Report.Site.FindService<IComponentSerializationProvider>());
			if (serializer == null)
			{
				return;
			}
			using (var stream = ReportItemRenamer.ToStream(dependency.Data))
			{
				var image = (EmbeddedImage)serializer.Deserialize(stream);
				var newName = ReportItemRenamer.GetNewName(image.Name, s => report.Report.EmbeddedImages.OfType<EmbeddedImage>().All(existing => existing.Name != s));
				renamed.Add(new RenamedDependency(dependency.Type, newName, image.Name));
				image.Name = newName;
				using (new ComponentUpdate(report.Report, System.ComponentModel.TypeDescriptor.GetProperties(typeof(Report))["EmbeddedImages"]))
				{
					report.Report.EmbeddedImages.Add(image);
				}
			}
		}

		private static void AddDataSet(this PageReport report, ReportDependency dependency, List<RenamedDependency> renamed)
		{
			var serializer = SerializerFactory.GetSerializer<DataSet>(report.Report.Site.FindService<IComponentSerializationProvider>());
			if (serializer == null)
			{
				return;
			}
			using (var stream = ReportItemRenamer.ToStream(dependency.Data))
			{
				DataSet DS = (DataSet)serializer.Deserialize(stream);
				var newName = ReportItemRenamer.GetNewName(DS.Name, s => report.Report.DataSets.OfType<DataSet>().All(existing => existing.Name != s));
				renamed.Add(new RenamedDependency(dependency.Type, newName, DS.Name));
				DS.Name = newName;

				// check data set's data source
				var renamedDependency = renamed.FirstOrDefault(r => r.Type == ReportsLibraryItemDependencyType.DataSource && r.WasRenamed == true && r.OldName == DS.Query.DataSourceName);
				if (renamedDependency != null)
					DS.Query.DataSourceName = renamedDependency.NewName;

				// check query parameters
				foreach (var queryParam in DS.Query.QueryParameters.OfType<QueryParameter>())
				{
					// Each query parameter whose value refers to a renamed report parameter is
					// rewritten to the new name.
					var parameterName = ReportLibrary.GetParameterName(queryParam.Value);
					if (parameterName != null)
					{
						renamedDependency = renamed.FirstOrDefault(r => r.Type == ReportsLibraryItemDependencyType.ReportParameter && r.WasRenamed == true && r.OldName == parameterName);
						if (renamedDependency != null)
							queryParam.Value = "=Parameters!" + renamedDependency.NewName + ".Value";
					}
				}

				using(new ComponentUpdate(report.Report, System.ComponentModel.TypeDescriptor.GetProperties(typeof(Report))["DataSets"]))
				{
					report.Report.DataSets.Add(DS);
				}
			}
		}
		
		private static void AddDataSource(this PageReport report, ReportDependency dependency, List<RenamedDependency> renamed)
		{
			var serializer = SerializerFactory.GetSerializer<DataSource>(report.Report.Site.FindService<IComponentSerializationProvider>());
			if (serializer == null)
			{
				return;
			}
			using (var stream = ReportItemRenamer.ToStream(dependency.Data))
			{
				var dataSource = (DataSource)serializer.Deserialize(stream);
				var newName = ReportItemRenamer.GetNewName(dataSource.Name, s => report.Report.DataSources.OfType<DataSource>().All(existing => existing.Name != s));
				renamed.Add(new RenamedDependency(dependency.Type, newName, dataSource.Name));
				dataSource.Name = newName;
				using(new ComponentUpdate(report.Report, System.ComponentModel.TypeDescriptor.GetProperties(typeof(Report))["DataSources"]))
				{
					report.Report.DataSources.Add(dataSource);
				}
			}
		}

		/// <summary>
		/// Applies each actual rename to this item. Data set names are applied to data regions,
		/// custom data regions and every map data region. Image names are applied to an Image value
		/// and to an embedded background image. Parameter names are applied to a TextItem value.
		/// The method then recurses into the item's children.
		/// </summary>
		private static void DependenciesRenaming(List<RenamedDependency> renamed, ReportItem reportItem)
		{
			foreach (var dependency in renamed.Where(d => d.WasRenamed))
			{
				switch (dependency.Type)
				{
					case ReportsLibraryItemDependencyType.DataSet:
						{
							if (reportItem is DataRegion dr && dr.DataSetName == dependency.OldName)
							{
								dr.DataSetName = dependency.NewName;
							}
							if (reportItem is CustomReportItem cri && cri.IsDataRegion && cri.CustomData != null && cri.CustomData.DataSetName == dependency.OldName)
							{
								cri.CustomData.DataSetName = dependency.NewName;
							}
							if (reportItem is Map map)
							{
								foreach (var mapDataRegion in map.MapDataRegions)
								{
									if (mapDataRegion.DataSetName == dependency.OldName)
										mapDataRegion.DataSetName = dependency.NewName;
								}
							}
						}
						break;
					case ReportsLibraryItemDependencyType.EmbeddedImage:
						{
							if (reportItem is Image i && i.Value == dependency.OldName)
							{
								i.Value = dependency.NewName;
							}
							// The background image is checked for every item type, not just
							// images. Only an embedded source whose value matches the old name is
							// changed.
							var backgroundImage = reportItem.Style.BackgroundImage;
							if (backgroundImage.Source != ImageSource.Embedded || backgroundImage.Value != dependency.OldName)
								continue;
							backgroundImage.Value = dependency.NewName;
						}
						break;
					case ReportsLibraryItemDependencyType.ReportParameter:
						{
							// Only a TextItem whose whole value is parsed as a reference to the
							// old parameter name is rewritten.
							if (!(reportItem is TextItem t))
								continue;
							var parameterName = ReportLibrary.GetParameterName(t.Value);
							if (parameterName == null || parameterName != dependency.OldName)
								continue;
							t.Value = "=Parameters!" + dependency.NewName + ".Value";
						}
						break;
					// Data source renames were already applied to data sets in AddDataSet, so
					// there is nothing to do on report items.
					case ReportsLibraryItemDependencyType.DataSource:
						continue;
					default:
						continue;
				}
			}
			// Items that are not containers become null here, and the container overload returns
			// at once.
			DependenciesRenaming(renamed, reportItem as IReportComponentContainer);
		}

		/// <summary>
		/// Walks the components. Report items get the full rename pass, which in turn recurses.
		/// Other components are only searched as nested containers.
		/// </summary>
		private static void DependenciesRenaming(List<RenamedDependency> renamed, IReportComponentContainer container)
		{
			if (container == null)
				return;
			foreach (var component in container.Components)
			{
				if (component is ReportItem)
				{
					DependenciesRenaming(renamed, component as ReportItem);
				}
				else
				{
					DependenciesRenaming(renamed, component as IReportComponentContainer);
				}
			}
		}

		private class RenamedDependency
		{
			public RenamedDependency(ReportsLibraryItemDependencyType type, string newName, string oldName)
			{
				Type = type;
				NewName = newName;
				OldName = oldName;
			}

			public ReportsLibraryItemDependencyType Type { get; private set; }

			/// <summary>
			/// Derived from the names. It is false when GetNewName kept the original, and such
			/// entries are ignored by every lookup.
			/// </summary>
			public bool WasRenamed { get => NewName != OldName; }

			public string NewName { get; private set; }

			public string OldName { get; private set; }
		}
	}
}
