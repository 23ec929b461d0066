/*
 * Walks a page report and turns each supported report item into a library entry. Each entry holds
 * the serialized item plus the data sets, data sources, embedded images, stylesheets and report
 * parameters it needs. The report's headers, bodies and footers are descended, supported items are
 * nested under their containing entry, and dependencies are gathered from each item and everything
 * inside it. Each dependency is serialized through the provider's serializer and stored as UTF-8
 * text. Data sets, images, stylesheets and parameters already listed for an entry are skipped. A
 * report that yields at least one entry is added to Root under a lock, and ReportAdded is raised.
 */
using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportLibrary
	{
		/// <summary>
		/// Anchored at both ends, so only a whole expression matches: "=Parameters!Region.Value"
		/// gives "Region", while "=Parameters!Region.Value &amp; x" does not match.
		/// </summary>
		private static readonly Regex SimpleParameterExpressionRegexForPageReport = new Regex(
			@"^=Parameters!(?<name>(\p{L}|_)(\p{L}|_|\d)*)\.Value$",
			RegexOptions.Compiled);

		/// <summary>
		/// Section report form, where a DataField of "param:Region" gives "Region". Only the
		/// ARControl overload of GetParameterName uses this pattern.
		/// </summary>
		private static readonly Regex SimpleParameterExpressionRegexForSectionReport = new Regex(
			@"^param:(?<name>(\p{L}|_)(\p{L}|_|\d)*)$",
			RegexOptions.Compiled);

	 	/// <summary>
	 	/// Not anchored, so it finds the first field reference anywhere in the text:
	 	/// "=Sum(Fields!Amount.Value)" gives "Amount".
	 	/// </summary>
	 	private static readonly Regex SimpleFieldExpressionRegexForPageReport = new Regex(
			@"Fields!(?<name>(\p{L}|_)(\p{L}|_|\d)*)\.Value",
			RegexOptions.Compiled);

		/// <summary>
		/// Guards Root.Children for adding, clearing, deleting and snapshotting.
		/// </summary>
		private readonly object _syncObj = new object();

		/// <summary>
		/// For each entry, holds the parameter names whose processing has started but not finished.
		/// This breaks cycles between parameters. ConditionalWeakTable does not keep its keys
		/// alive, so entries vanish along with their nodes.
		/// </summary>
		private readonly ConditionalWeakTable<DependentNode, HashSet<string>> _parametersInProgress = new ConditionalWeakTable<DependentNode, HashSet<string>>();

		public LibraryNode Root { get; }

		public ReportLibrary()
		{
			Root = new LibraryRootNode("Root");
		}

		public void AddReport(GrapeCity.ActiveReports.PageReport report, string displayName)
		{
			ProcessPageReport(report, displayName);
		}

		/// <summary>
		/// Raised while _syncObj is held, right after the entry joins Root.
		/// </summary>
		public event Action<ReportLibrary, ReportEntry> ReportAdded;

		private void OnReportAdded(ReportEntry report)
		{
			ReportAdded?.Invoke(this, report);
		}

		private void ProcessPageReport(GrapeCity.ActiveReports.PageReport pageReport, string displayName)
		{
			if (pageReport == null)
				return;
			// Done before any component is read, so the traversal sees the merged report.
			pageReport.MergeWithMaster();
			// The provider reads pageReport.Report through the delegate on demand.
			var serializationProvider = new DesignerSerializationProvider(() => pageReport.Report);
			var report = pageReport.Report;
			var item = new ReportEntry(displayName, ReportsLibraryReportType.Page);
			// A report without sections uses its top-level header, body and footer. Otherwise each
			// section's header, body and footer are visited in that order, and the loop below does
			// nothing when there are no sections.
			if (report.ReportSections.Count == 0)
			{
				ProcessReportComponentContainer(report.PageHeader, item, serializationProvider, report);
				ProcessReportComponentContainer(report.Body, item, serializationProvider, report);
				ProcessReportComponentContainer(report.PageFooter, item, serializationProvider, report);
			}
			foreach (var section in report.ReportSections)
			{
				ProcessReportComponentContainer(section.Page.PageHeader, item, serializationProvider, report);
				ProcessReportComponentContainer(section.Body, item, serializationProvider, report);
				ProcessReportComponentContainer(section.Page.PageFooter, item, serializationProvider, report);
			}

			// A report with no supported items is dropped, and no event is raised for it.
			if (item.Children.Count == 0)
				return;
			// The add and the event happen under one lock, so Clear, DeleteItem and GetReports on
			// other threads wait until the handlers finish.
			lock (_syncObj)
			{
				Root.Children.Add(item);
				OnReportAdded(item);
			}
		}

		/// <summary>
		/// Components that are neither report items nor containers turn into null through the
		/// as-cast and end at the null check.
		/// </summary>
		private void ProcessReportComponentContainer(IReportComponentContainer container, LibraryNode parent, IComponentSerializationProvider provider, Report report)
		{
			if (container == null)
				return;
			foreach (var component in container.Components)
			{
				if (component is ReportItem reportItem)
					ProcessReportItem(reportItem, parent, provider, report);
				else
					ProcessReportComponentContainer(component as IReportComponentContainer, parent, provider, report);
			}
		}

		private void ProcessReportItem(ReportItem item, LibraryNode parent, IComponentSerializationProvider provider, Report report)
		{
			// A supported item becomes its own entry. An unsupported item adds no entry, but its
			// contents are still searched, so supported items inside it attach to the same parent.
			if (IsSupported(item))
			{
				// A null URI makes the entry local. Only server reports supply one.
				string reportServerUri = ReportServerHelper.IsServerReport(report) ? ReportServerHelper.GetReportServerUri(report) : null;
				var data = new SerializedReportItem(item, provider);
				// Custom report items are labelled by their own Type string, and all other items
				// by their CLR class name, for example "TextBox".
				string type = ((item as CustomReportItem)?.Type) ?? item.GetType().Name;
				var typeFullName = item.GetType().FullName;
				var componentItem = new ReportItemEntry(type, typeFullName, item is CustomReportItem, item.Name, data, reportServerUri);
				parent.Children.Add(componentItem);
				// The container overload of ProcessDependencies reaches every descendant, so this
				// entry also lists what its nested items need.
				ProcessDependencies(item, componentItem, provider, report);
				// Child entries are created only when the item is a Container. For other items the
				// as-cast gives null and nothing is added here.
				ProcessReportComponentContainer(item as Container, componentItem, provider, report);
			}
			else
				ProcessReportComponentContainer(item as IReportComponentContainer, parent, provider, report);
		}

		private void ProcessDependencies(ReportItem item, ReportItemEntry parent, IComponentSerializationProvider provider, Report report)
		{
			if (item is DataRegion dataRegion)
			{
				if (!string.IsNullOrEmpty(dataRegion.DataSetName))
					ProcessDataSetDependency(dataRegion.DataSetName, parent, provider, report);
			}

			if (item is CustomReportItem customReportItem)
			{
				if (customReportItem.CustomData != null && customReportItem.IsDataRegion && !string.IsNullOrEmpty(customReportItem.CustomData.DataSetName))
					ProcessDataSetDependency(customReportItem.CustomData.DataSetName, parent, provider, report);

				if (customReportItem.CustomProperties != null)
				{
					foreach (var customProperty in customReportItem.CustomProperties)
					{
						// Each custom property value is checked for a field reference, which pulls
						// in the data set that declares that field.
						ProcessDataSetWithFieldDependency(customProperty.Value, parent, provider, report);
					}
				}		
			}

			if (item is Map map)
			{
				foreach (var mapDataRegion in map.MapDataRegions)
				{
					ProcessDataSetDependency(mapDataRegion.DataSetName, parent, provider, report);
				}
			}

			if (item is Image image)
			{
				// For an embedded image the value is the image name, or an expression. For a
				// database image the value is an expression whose field reference locates the data
				// set.
				if (IsNotNullOrEmpty(image.Value))
				{
					if (image.Source == ImageSource.Embedded)
						ProcessEmbeddedImageDependency(image.Value.ToString(), parent, provider, report);
					else if (image.Source == ImageSource.Database)
						ProcessDataSetWithFieldDependency(image.Value, parent, provider, report);

				}
				
			}

			var backgroundImage = item.Style.BackgroundImage;
			if (IsNotNullOrEmpty(backgroundImage.Value))
			{
				if (backgroundImage.Source == ImageSource.Embedded)
					ProcessEmbeddedImageDependency(backgroundImage.Value.ToString(), parent, provider, report);
				else if (backgroundImage.Source == ImageSource.Database)
					ProcessDataSetWithFieldDependency(backgroundImage.Value, parent, provider, report);
			}

			// A stylesheet dependency is added only when the item names a style and the report's
			// stylesheet is embedded with a value set.
			if (IsNotNullOrEmpty(item.Style.StyleName) && report.StyleSheetSource == StyleSheetSource.Embedded && IsNotNullOrEmpty(report.StyleSheetValue))
			{
				ProcessEmbeddedStylesheetDependency(report.StyleSheetValue.ToString(), parent, provider, report);
			}

			if (item is TextItem textItem)
			{
				// A value that is exactly a parameter reference adds that parameter. Any other
				// value is searched for a field reference instead.
				var parameterName = GetParameterName(textItem.Value);
				if (parameterName != null)
					ProcessReportParameterDependency(parameterName, parent, provider, report);
				else
					ProcessDataSetWithFieldDependency(textItem.Value, parent, provider, report);
			}

			// Child components add their dependencies to this same entry, not to entries of their
			// own.
			ProcessDependencies(item as IReportComponentContainer, parent, provider, report);
		}

		private void ProcessDependencies(IReportComponentContainer container, ReportItemEntry parent, IComponentSerializationProvider provider, Report report)
		{
			if (container == null)
				return;
			foreach (var component in container.Components)
			{
				if (component is ReportItem reportItem)
					ProcessDependencies(reportItem, parent, provider, report);
				else
					ProcessDependencies(component as IReportComponentContainer, parent, provider, report);
			}
		}

		private static bool IsSupported(ReportItem item)
		{
			// Both Chart types are listed because they come from different namespaces.
			return item is CustomReportItem
						|| item is GrapeCity.ActiveReports.PageReportModel.Chart
						|| item is Container
						|| item is Image
						|| item is List
						|| item is Map
						|| item is Matrix
						|| item is Table
						|| item is TableOfContents
						|| item is TextBox
						|| item is Tablix
						|| item is GrapeCity.ActiveReports.PageReportModel.DV.Chart;
		}

		internal void ProcessDataSetDependency(string dataSetName, DependentNode parent, IComponentSerializationProvider provider, Report report)
		{
			// A data set already listed for this entry ends the call at once. This also stops data
			// sets from repeating when nested items share them.
			if (parent.Dependencies.Any(dependency => dependency.Type == ReportsLibraryItemDependencyType.DataSet && dependency.Name == dataSetName))
				return;

			var dataSet = report.DataSets.Cast<IDataSet>().FirstOrDefault(dt => dt.Name == dataSetName);

			// Nothing in this class catches the exception. It escapes AddReport before
			// Root.Children.Add, so the report is not added.
			if (dataSet == null)
				throw new DependencyNotFoundException(ReportsLibraryItemDependencyType.DataSet, dataSetName);

			// A shared data set gets no data source entry. A local one adds its data source first,
			// looked up by the query's data source name.
			if (dataSet.SharedDataSet == null)
			{
				var dataSource = report.DataSources.Cast<DataSource>().FirstOrDefault(source => source.Name == dataSet.Query.DataSourceName);
				if (dataSource == null)
					throw new DependencyNotFoundException(ReportsLibraryItemDependencyType.DataSource, dataSet.Query.DataSourceName);

				IComponentSerializationService serializer = provider.GetSerializer(dataSource.GetType()) as IComponentSerializationService;
				// With no serializer for the data source, the method returns before the data set
				// itself or its parameters are processed.
				if (serializer == null)
					return;

				using var stream = new MemoryStream();
				serializer.Serialize(dataSource, stream);
				string xml = Encoding.UTF8.GetString(stream.ToArray());
				parent.Dependencies.Add(new ReportDependency(ReportsLibraryItemDependencyType.DataSource, dataSource.Name, xml));
			}

			// A query parameter whose value is exactly "=Parameters!X.Value" pulls in report
			// parameter X.
			foreach (var parameter in dataSet.Query.QueryParameters.OfType<QueryParameter>())
			{
				var parameterName = GetParameterName(parameter.Value);
				if (parameterName != null)
					ProcessReportParameterDependency(parameterName, parent, provider, report);
			}

			// Both the filter expression and each of its filter values may name a parameter.
			foreach (var filter in dataSet.Filters)
			{
				var parameterName = GetParameterName(filter.FilterExpression);
				if (parameterName != null)
					ProcessReportParameterDependency(parameterName, parent, provider, report);
				foreach (var value in filter.FilterValues)
				{
					parameterName = GetParameterName(value);
					if (parameterName != null)
						ProcessReportParameterDependency(parameterName, parent, provider, report);
				}
			}

			// The data set is appended last, so its data source and parameters come before it in
			// Dependencies.
			var dataSerializer = provider.GetSerializer(dataSet.GetType()) as IComponentSerializationService;

			if (dataSerializer == null)
				return;
			using var stream2 = new MemoryStream();
			dataSerializer.Serialize(dataSet, stream2);
			string dataSetXml = Encoding.UTF8.GetString(stream2.ToArray());
			parent.Dependencies.Add(new ReportDependency(ReportsLibraryItemDependencyType.DataSet, dataSet.Name, dataSetXml));
		}

		/// <summary>
		/// Takes the first field name in the expression, such as "Amount" from
		/// "=Fields!Amount.Value". The data set used is the first one, in report order, that
		/// declares a field with that name. If no field or data set matches, nothing is added.
		/// </summary>
		internal void ProcessDataSetWithFieldDependency(ExpressionInfo expression, DependentNode parent, IComponentSerializationProvider provider, Report report)
		{
			var fieldName = GetFieldName(expression);
			if (!string.IsNullOrEmpty(fieldName))
			{
				var dataSet = report.DataSets.FirstOrDefault(ds => ds.Fields.FirstOrDefault(field => field.Name == fieldName) != null);

				if (dataSet != null)
					ProcessDataSetDependency(dataSet.Name, parent, provider, report);
			}
		}

		internal void ProcessEmbeddedImageDependency(string embeddedImageName, DependentNode parent, IComponentSerializationProvider provider, Report report)
		{
			// Each image is then passed through the recursive call, so the duplicate check and the
			// lookup below still apply to every one of them.
			if (DesignExtensions.IsExpression(embeddedImageName))
			{
				// All embedded images present in the report are added
				// to make sure that everything used in the report is added.
				foreach (var embeddedImage in report.EmbeddedImages)
				{
					ProcessEmbeddedImageDependency(embeddedImage.Name, parent, provider, report);
				}

				return;
			}

			if (parent.Dependencies.Any(dependency => dependency.Type == ReportsLibraryItemDependencyType.EmbeddedImage && dependency.Name == embeddedImageName))
				return;

			var image = report.EmbeddedImages.OfType<EmbeddedImage>().FirstOrDefault(candidate => candidate.Name == embeddedImageName);

			// Unlike a report parameter, a missing image stops processing with an exception.
			if (image == null)
				throw new DependencyNotFoundException(ReportsLibraryItemDependencyType.EmbeddedImage, embeddedImageName);

			IComponentSerializationService serializer = provider.GetSerializer(image.GetType()) as IComponentSerializationService;
			if (serializer == null)
				return;
			var stream = new MemoryStream();
			serializer.Serialize(image, stream);
			string xml = Encoding.UTF8.GetString(stream.ToArray());
			parent.Dependencies.Add(new ReportDependency(ReportsLibraryItemDependencyType.EmbeddedImage, image.Name, xml));
		}

		internal void ProcessEmbeddedStylesheetDependency(string styleSheetName, DependentNode parent, IComponentSerializationProvider provider, Report report)
		{
			// A stylesheet already listed for this entry is skipped, and one missing from
			// EmbeddedStyleSheets throws.
			if (parent.Dependencies.Any(dependency => dependency.Type == ReportsLibraryItemDependencyType.EmbeddedStylesheet && dependency.Name == styleSheetName))
				return;

			var stylesheet = report.EmbeddedStyleSheets.FirstOrDefault(sheet => sheet.Name == styleSheetName);

			if (stylesheet == null)
				throw new DependencyNotFoundException(ReportsLibraryItemDependencyType.EmbeddedStylesheet, styleSheetName);

			IComponentSerializationService serializer = provider.GetSerializer(stylesheet.GetType()) as IComponentSerializationService;
			if (serializer == null)
				return;
			var stream = new MemoryStream();
			serializer.Serialize(stylesheet, stream);
			string xml = Encoding.UTF8.GetString(stream.ToArray());
			parent.Dependencies.Add(new ReportDependency(ReportsLibraryItemDependencyType.EmbeddedStylesheet, stylesheet.Name, xml));
		}

		internal void ProcessReportParameterDependency(string reportParameterName, DependentNode parent, IComponentSerializationProvider provider, Report report)
		{
			// Parameters listed earlier for this entry are skipped.
			if (parent.Dependencies.Any(dependency => dependency.Type == ReportsLibraryItemDependencyType.ReportParameter && dependency.Name == reportParameterName))
				return;
			var parameter = report.ReportParameters.OfType<ReportParameter>().FirstOrDefault(p => p.Name == reportParameterName);

			// An unknown parameter name adds nothing and does not throw.
			if (parameter == null)
				return;

			var inProgress = _parametersInProgress.GetOrCreateValue(parent);
			// Add returns false when this name is already being processed for this entry. A cycle
			// such as A referring to B and B referring to A ends here instead of recursing without
			// end.
			if (!inProgress.Add(reportParameterName))
				return;

			// Data sets feeding the valid values and the default values are added before the
			// parameter itself.
			if (parameter.ValidValues != null
				&& parameter.ValidValues.DataSetReference != null
				&& !string.IsNullOrEmpty(parameter.ValidValues.DataSetReference.DataSetName))
			{
				ProcessDataSetDependency(parameter.ValidValues.DataSetReference.DataSetName, parent, provider, report);
			}

			if (parameter.ValidValues != null && parameter.ValidValues.ParameterValues != null)
			{
				foreach (var value in parameter.ValidValues.ParameterValues.Cast<ParameterValue>())
				{
					// Each valid value's label and value may each reference another parameter. The
					// duplicate check at the top stops a parameter seen again from being processed
					// twice, and a parameter already in progress for this entry is skipped, so a
					// parameter that refers back to itself does not recurse again.
					var parameterName = GetParameterName(value.Label);
					if (!string.IsNullOrEmpty(parameterName))
						ProcessReportParameterDependency(parameterName, parent, provider, report);

					var expParameterName = GetParameterName(value.Value);
					if (!string.IsNullOrEmpty(expParameterName))
						ProcessReportParameterDependency(expParameterName, parent, provider, report);
				}
			}

			if (parameter.DefaultValue != null
				&& parameter.DefaultValue.DataSetReference != null
				&& !string.IsNullOrEmpty(parameter.DefaultValue.DataSetReference.DataSetName))
			{
				ProcessDataSetDependency(parameter.DefaultValue.DataSetReference.DataSetName, parent, provider, report);
			}

			if (parameter.DefaultValue != null && parameter.DefaultValue.Values != null)
			{
				foreach (var values in parameter.DefaultValue.Values)
				{
					var parameterName = GetParameterName(values);
					if (!string.IsNullOrEmpty(parameterName))
						ProcessReportParameterDependency(parameterName, parent, provider, report);
				}
			}

			// The name leaves the in-progress set once all its references have been followed. The
			// parameter is appended after everything it refers to, so those entries precede it.
			inProgress.Remove(reportParameterName);
			IComponentSerializationService serializer = provider.GetSerializer(parameter.GetType()) as IComponentSerializationService;
			if (serializer == null)
				return;
			var stream = new MemoryStream();
			serializer.Serialize(parameter, stream);
			string xml = Encoding.UTF8.GetString(stream.ToArray());
			parent.Dependencies.Add(new ReportDependency(ReportsLibraryItemDependencyType.ReportParameter, parameter.Name, xml));
		}

		/// <summary>
		/// An expression counts as empty when it is null or its text is exactly =\"\".
		/// </summary>
		private static bool IsNotNullOrEmpty(ExpressionInfo exp) => exp != null && exp.ToString() != "=\"\"";

		private static string GetFieldName(ExpressionInfo expression)
		{
			var match = SimpleFieldExpressionRegexForPageReport.Match(expression.ToString());
			if (!match.Success)
				return null;
			return match.Groups["name"].Value;
		}

		/// <summary>
		/// Used for text item values, query parameters, filters, and parameter valid and default
		/// values.
		/// </summary>
		public static string GetParameterName(ExpressionInfo expression)
		{
			var match = SimpleParameterExpressionRegexForPageReport.Match(expression.ToString());
			if (!match.Success)
				return null;
			return match.Groups["name"].Value;
		}

		private static string GetParameterName(GrapeCity.ActiveReports.SectionReportModel.ARControl control)
		{
			// Checks the DataField property of section report controls, which use the "param:"
			// form.
			if (string.IsNullOrEmpty(control.DataField))
				return null;
			var match = SimpleParameterExpressionRegexForSectionReport.Match(control.DataField);
			if (!match.Success)
				return null;
			return match.Groups["name"].Value;
		}

		public void Clear()
		{
			lock (_syncObj)
			{
				Root.Children.Clear();
			}
		}

		public void DeleteItem(LibraryNode parent, LibraryNode child)
		{
			lock (_syncObj)
			{
				// Removes the child by reference from whichever parent is given. Nested entries go
				// with it, because they live in its Children.
				parent.Children.Remove(child);
			}
		}

		public ReportEntry[] GetReports()
		{
			lock (_syncObj)
			{
				// Returns an array copied under the lock, so callers can enumerate it while other
				// threads add reports. The Cast expects every root child to be a ReportEntry.
				return Root.Children.Cast<ReportEntry>().ToArray();
			}
		}

	}
}
