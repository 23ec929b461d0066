/*
 * Builds a tree of reusable report items from page reports, storing each supported item in
 * serialized form beside the serialized data sources, data sets, report parameters, embedded
 * images and stylesheets it relies on. AddReport merges the report with its master and walks every
 * page header, body and page footer, recursing through component containers. Only Container items
 * get child library items, while unsupported items are passed through so that their contents
 * attach to the current parent. Dependency lookups recurse into each other and skip any type and
 * name already recorded on the same library item. The finished report node reaches Root, and
 * ReportAdded fires, only when it holds at least one item; Clear, DeleteItem and GetReports share
 * the same lock.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ReportLibrary
  {
    /// <summary>
    /// Matches only a whole expression that is a single parameter reference:
    /// "=Parameters!Region.Value" yields "Region", but "=Parameters!Region.Value &amp; 1" fails
    /// because of the anchors. Names start with a letter or underscore, followed by letters,
    /// underscores or digits.
    /// </summary>
    private static readonly Regex SimpleParameterExpressionRegexForPageReport = new Regex("^=Parameters!(?<name>(?:\\p{L}|_)(?:\\p{L}|_|\\d)*)\\.Value$", RegexOptions.Compiled);

    /// <summary>
    /// Section report form of a parameter binding, anchored at both ends: "param:Region" yields
    /// "Region".
    /// </summary>
    private static readonly Regex SimpleParameterExpressionRegexForSectionReport = new Regex("^param:(?<name>(?:\\p{L}|_)(?:\\p{L}|_|\\d)*)$", RegexOptions.Compiled);

    /// <summary>
    /// Unanchored, so it finds the first field reference anywhere in an expression:
    /// "=Sum(Fields!Amount.Value)" yields "Amount".
    /// </summary>
    private static readonly Regex SimpleFieldExpressionRegexForPageReport = new Regex("Fields!(?<name>(?:\\p{L}|_)(?:\\p{L}|_|\\d)*)\\.Value", RegexOptions.Compiled);

    /// <summary>
    /// Guards Root.Children and every other children collection changed through DeleteItem;
    /// ReportAdded is also raised while this lock is held.
    /// </summary>
    private readonly object _syncObj = new object();

    /// <summary>
    /// Handlers run inside the lock taken in ProcessPageReport, so a handler that waits on another
    /// thread calling Clear, DeleteItem or GetReports would block.
    /// </summary>
    public event Action<ReportLibrary, ReportNode> ReportAdded;

    /// <summary>
    /// Its children are expected to be ReportNode instances, because GetReports casts every one of
    /// them.
    /// </summary>
    public LibraryItem Root { get; private set; }

    public ReportLibrary()
    {
      this.Root = new RootNode("Root");
    }

    /// <summary>
    /// A null report is ignored. A MissingDependencyException from the walk propagates to the
    /// caller, and because the report node is attached to Root only at the end, nothing from that
    /// report is added.
    /// </summary>
    public void AddReport(PageReport report, string name)
    {
      this.ProcessPageReport(report, name);
    }

    private void OnReportAdded(ReportNode reportNode)
    {
      if (this.ReportAdded != null)
      {
        this.ReportAdded(this, reportNode);
      }
    }

    private void ProcessPageReport(PageReport pageReport, string name)
    {
      if (pageReport == null)
      {
        return;
      }
      // The merge happens before anything is read, so the walk and the serialization provider
      // below both see the merged definition.
      pageReport.MergeWithMaster();
      // The lambda reads pageReport.Report on each call rather than capturing the current value.
      DesignerSerializationProvider serializationProvider = new DesignerSerializationProvider(() => pageReport.Report);
      Report report = pageReport.Report;
      ReportNode reportNode = new ReportNode(name, ReportsLibraryReportType.Page);
      // A report without sections is read from its top-level header, body and footer. Otherwise
      // the loop below reads each section's own, and with zero sections that loop does nothing.
      if (report.ReportSections.Count == 0)
      {
        this.ProcessReportComponentContainer(report.PageHeader, reportNode, serializationProvider, report);
        this.ProcessReportComponentContainer(report.Body, reportNode, serializationProvider, report);
        this.ProcessReportComponentContainer(report.PageFooter, reportNode, serializationProvider, report);
      }
      foreach (ReportSection reportSection in report.ReportSections)
      {
        this.ProcessReportComponentContainer(reportSection.Page.PageHeader, reportNode, serializationProvider, report);
        this.ProcessReportComponentContainer(reportSection.Body, reportNode, serializationProvider, report);
        this.ProcessReportComponentContainer(reportSection.Page.PageFooter, reportNode, serializationProvider, report);
      }
      // A report that yields no supported items is dropped silently, and no event is raised.
      if (reportNode.Children.Count == 0)
      {
        return;
      }
      lock (this._syncObj)
      {
        this.Root.Children.Add(reportNode);
        this.OnReportAdded(reportNode);
      }
    }

    /// <summary>
    /// Each ReportItem goes to ProcessReportItem. Any other component is recursed into if it is a
    /// container; a non-container becomes null and returns at the guard.
    /// </summary>
    private void ProcessReportComponentContainer(IReportComponentContainer container, LibraryItem reportLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      if (container == null)
      {
        return;
      }
      foreach (object component in container.Components)
      {
        ReportItem reportItem = component as ReportItem;
        if (reportItem != null)
        {
          this.ProcessReportItem(reportItem, reportLibraryItem, serializationProvider, report);
          continue;
        }
        this.ProcessReportComponentContainer(component as IReportComponentContainer, reportLibraryItem, serializationProvider, report);
      }
    }

    private void ProcessReportItem(ReportItem reportItem, LibraryItem reportLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      if (ReportLibrary.IsSupported(reportItem))
      {
        // The server address is recorded only for server reports and is null otherwise.
        string reportServerUri = ReportServerHelper.IsServerReport(report) ? ReportServerHelper.GetReportServerUri(report) : null;
        SerializedReportItem serializedReportItem = new SerializedReportItem(reportItem, serializationProvider);
        CustomReportItem customReportItem = reportItem as CustomReportItem;
        // A custom item is labelled with its own Type string and any other item with its class
        // name (a TextBox gives "TextBox"). fullName is always the CLR full name, and the flag
        // records whether the item is custom.
        string type = (customReportItem == null) ? reportItem.GetType().Name : customReportItem.Type;
        string fullName = reportItem.GetType().FullName;
        ReportItem2 reportItemElement = new ReportItem2(type, fullName, customReportItem != null, reportItem.Name, serializedReportItem, reportServerUri);
        // The library item is attached before its dependencies are gathered. A throw during
        // gathering leaves it inside a report node that never reaches Root.
        reportLibraryItem.Children.Add(reportItemElement);
        this.ProcessDependencies(reportItem, reportItemElement, serializationProvider, report);
        // Only Container items nest children. For other supported items such as a Table the cast
        // yields null, so their inner items are not listed separately, though their dependencies
        // are still gathered.
        this.ProcessReportComponentContainer(reportItem as Container, reportItemElement, serializationProvider, report);
      }
      else
      {
        // Unsupported items are transparent: their contents are attached to the same parent the
        // item would have used.
        this.ProcessReportComponentContainer(reportItem as IReportComponentContainer, reportLibraryItem, serializationProvider, report);
      }
    }

    /// <summary>
    /// Gathers every dependency of the item and records it on reportItemLibraryItem, covering data
    /// sets, field-referenced data sets, embedded images, the embedded stylesheet and parameters.
    /// The recursion at the end adds the dependencies of all nested items, so a Container's entry
    /// carries those of its whole subtree.
    /// </summary>
    private void ProcessDependencies(ReportItem reportItem, ReportItem2 reportItemLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      DataRegion dataRegion = reportItem as DataRegion;
      if (dataRegion != null && !string.IsNullOrEmpty(dataRegion.DataSetName))
      {
        this.ProcessDataSetDependency(dataRegion.DataSetName, reportItemLibraryItem, serializationProvider, report);
      }
      if (reportItem is CustomReportItem customReportItem)
      {
        // The data set of a custom item counts only when the item reports itself as a data region.
        if (customReportItem.CustomData != null && customReportItem.IsDataRegion && !string.IsNullOrEmpty(customReportItem.CustomData.DataSetName))
        {
          this.ProcessDataSetDependency(customReportItem.CustomData.DataSetName, reportItemLibraryItem, serializationProvider, report);
        }
        if (customReportItem.CustomProperties != null)
        {
          foreach (CustomPropertyDefinition current in customReportItem.CustomProperties)
          {
            // Each custom property value is checked for a field reference, which pulls in the data
            // set that declares that field.
            this.ProcessDataSetWithFieldDependency(current.Value, reportItemLibraryItem, serializationProvider, report);
          }
        }
      }
      Map map = reportItem as Map;
      if (map != null)
      {
        foreach (MapDataRegion current2 in map.MapDataRegions)
        {
          this.ProcessDataSetDependency(current2.DataSetName, reportItemLibraryItem, serializationProvider, report);
        }
      }
      Image image = reportItem as Image;
      if (image != null && ReportLibrary.IsNotNullOrEmpty(image.Value))
      {
        // For an embedded image the value is the image's name (or an expression). For a database
        // image it is a field expression, resolved to its data set.
        if (image.Source == ImageSource.Embedded)
        {
          this.ProcessEmbeddedImageDependency(image.Value.ToString(), reportItemLibraryItem, serializationProvider, report);
        }
        else if (image.Source == ImageSource.Database)
        {
          this.ProcessDataSetWithFieldDependency(image.Value, reportItemLibraryItem, serializationProvider, report);
        }
      }
      // The background image follows the same rules as the Image value above, for every item type.
      BackgroundImage backgroundImage = reportItem.Style.BackgroundImage;
      if (ReportLibrary.IsNotNullOrEmpty(backgroundImage.Value))
      {
        if (backgroundImage.Source == ImageSource.Embedded)
        {
          this.ProcessEmbeddedImageDependency(backgroundImage.Value.ToString(), reportItemLibraryItem, serializationProvider, report);
        }
        else if (backgroundImage.Source == ImageSource.Database)
        {
          this.ProcessDataSetWithFieldDependency(backgroundImage.Value, reportItemLibraryItem, serializationProvider, report);
        }
      }
      // Any item with a non-empty style name pulls in the report's embedded stylesheet, whatever
      // the style name is.
      if (ReportLibrary.IsNotNullOrEmpty(reportItem.Style.StyleName) && report.StyleSheetSource == StyleSheetSource.Embedded && ReportLibrary.IsNotNullOrEmpty(report.StyleSheetValue))
      {
        this.ProcessEmbeddedStylesheetDependency(report.StyleSheetValue.ToString(), reportItemLibraryItem, serializationProvider, report);
      }
      if (reportItem is TextItem textItem)
      {
        // A text value that is exactly one parameter reference pulls in that parameter. Otherwise
        // it is scanned for a field reference.
        string parameterName = ReportLibrary.GetParameterName(textItem.Value);
        if (parameterName != null)
        {
          this.ProcessReportParameterDependency(parameterName, reportItemLibraryItem, serializationProvider, report);
        }
        else
        {
          this.ProcessDataSetWithFieldDependency(textItem.Value, reportItemLibraryItem, serializationProvider, report);
        }
      }
      this.ProcessDependencies(reportItem as IReportComponentContainer, reportItemLibraryItem, serializationProvider, report);
    }

    /// <summary>
    /// Walks nested components and applies the item overload to each ReportItem, so every
    /// dependency lands on the one library item passed in rather than on the nested items' own
    /// entries.
    /// </summary>
    private void ProcessDependencies(IReportComponentContainer reportComponentContainer, ReportItem2 reportItemLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      if (reportComponentContainer == null)
      {
        return;
      }
      foreach (object component in reportComponentContainer.Components)
      {
        if (component is ReportItem)
        {
          this.ProcessDependencies((ReportItem)component, reportItemLibraryItem, serializationProvider, report);
        }
        else
        {
          this.ProcessDependencies(component as IReportComponentContainer, reportItemLibraryItem, serializationProvider, report);
        }
      }
    }

    /// <summary>
    /// Returns true for custom items, both chart models, Container, Image, List, Map, Matrix,
    /// Table, TableOfContents, TextBox and Tablix, and false for any other item.
    /// </summary>
    private static bool IsSupported(ReportItem reportItem)
    {
      if (!(reportItem is CustomReportItem) && !(reportItem is GrapeCity.ActiveReports.PageReportModel.Chart) && !(reportItem is Container) && !(reportItem is Image) && !(reportItem is List) && !(reportItem is Map) && !(reportItem is Matrix) && !(reportItem is Table) && !(reportItem is TableOfContents) && !(reportItem is TextBox) && !(reportItem is Tablix))
      {
        return reportItem is GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
      }
      return true;
    }

    /// <summary>
    /// For a data set without a shared definition, its data source is recorded first. The
    /// parameters referenced by its query parameters and filters come next, and the data set itself
    /// is recorded last. A data set or data source missing from the report throws
    /// MissingDependencyException.
    /// </summary>
    internal void ProcessDataSetDependency(string dataSetName, LibraryItem2 reportLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      // Once the data set is recorded, a repeated reference from another item in the same subtree
      // is a no-op.
      if (reportLibraryItem.Dependencies.Any((Dependency d) => d.Type == ReportsLibraryItemDependencyType.DataSet && d.Name == dataSetName))
      {
        return;
      }
      IDataSet dataSet = report.DataSets.Cast<IDataSet>().FirstOrDefault((IDataSet ds) => ds.Name == dataSetName);
      if (dataSet == null)
      {
        throw new MissingDependencyException(ReportsLibraryItemDependencyType.DataSet, dataSetName);
      }
      if (dataSet.SharedDataSet == null)
      {
        DataSource dataSource = report.DataSources.Cast<DataSource>().FirstOrDefault((DataSource ds) => ds.Name == dataSet.Query.DataSourceName);
        if (dataSource == null)
        {
          throw new MissingDependencyException(ReportsLibraryItemDependencyType.DataSource, dataSet.Query.DataSourceName);
        }
        IComponentSerializationService serializer = serializationProvider.GetSerializer(dataSource.GetType()) as IComponentSerializationService;
        if (serializer == null)
        {
          // Without a serializer for the data source, the method returns before its parameters or
          // the data set itself are recorded.
          return;
        }
        using (MemoryStream memoryStream = new MemoryStream())
        {
          serializer.Serialize(dataSource, memoryStream);
          // The serializer's output is stored as UTF-8 text in the dependency value.
          string value = Encoding.UTF8.GetString(memoryStream.ToArray());
          reportLibraryItem.Dependencies.Add(new Dependency(ReportsLibraryItemDependencyType.DataSource, dataSource.Name, value));
        }
      }
      // Only query parameter values that are exactly one parameter reference count; composite
      // expressions are ignored.
      foreach (QueryParameter current in dataSet.Query.QueryParameters.OfType<QueryParameter>())
      {
        string parameterName = ReportLibrary.GetParameterName(current.Value);
        if (parameterName != null)
        {
          this.ProcessReportParameterDependency(parameterName, reportLibraryItem, serializationProvider, report);
        }
      }
      foreach (Filter current2 in dataSet.Filters)
      {
        // Both the filter expression and each filter value are checked, each only as a
        // whole-expression parameter reference.
        string parameterName2 = ReportLibrary.GetParameterName(current2.FilterExpression);
        if (parameterName2 != null)
        {
          this.ProcessReportParameterDependency(parameterName2, reportLibraryItem, serializationProvider, report);
        }
        foreach (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo current3 in current2.FilterValues)
        {
          parameterName2 = ReportLibrary.GetParameterName(current3);
          if (parameterName2 != null)
          {
            this.ProcessReportParameterDependency(parameterName2, reportLibraryItem, serializationProvider, report);
          }
        }
      }
      IComponentSerializationService serializer2 = serializationProvider.GetSerializer(dataSet.GetType()) as IComponentSerializationService;
      if (serializer2 == null)
      {
        return;
      }
      using (MemoryStream memoryStream2 = new MemoryStream())
      {
        serializer2.Serialize(dataSet, memoryStream2);
        string value2 = Encoding.UTF8.GetString(memoryStream2.ToArray());
        reportLibraryItem.Dependencies.Add(new Dependency(ReportsLibraryItemDependencyType.DataSet, dataSet.Name, value2));
      }
    }

    /// <summary>
    /// Resolves a field reference to a data set by field name. For "=Fields!Amount.Value" the first
    /// data set declaring a field named Amount is recorded. If no field reference is found, or no
    /// data set declares the field, nothing is recorded.
    /// </summary>
    internal void ProcessDataSetWithFieldDependency(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo field, LibraryItem2 reportLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      string fieldName = ReportLibrary.GetFieldName(field);
      if (!string.IsNullOrEmpty(fieldName))
      {
        // If several data sets declare a field with the same name, the first in report order wins.
        IDataSet dataSet = report.DataSets.FirstOrDefault((IDataSet ds) => ds.Fields.FirstOrDefault((Field f) => f.Name == fieldName) != null);
        if (dataSet != null)
        {
          this.ProcessDataSetDependency(dataSet.Name, reportLibraryItem, serializationProvider, report);
        }
      }
    }

    internal void ProcessEmbeddedImageDependency(string embeddedImageName, LibraryItem2 reportLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      // When the name is an expression, the image it picks cannot be known here, so every embedded
      // image of the report is recorded instead.
      if (DesignerExtensions.IsExpression(embeddedImageName))
      {
        foreach (EmbeddedImage embeddedImage in report.EmbeddedImages)
        {
          this.ProcessEmbeddedImageDependency(embeddedImage.Name, reportLibraryItem, serializationProvider, report);
        }
        return;
      }
      // The duplicate check comes after the expression branch, so each recursive call checks its
      // own literal name.
      if (reportLibraryItem.Dependencies.Any((Dependency d) => d.Type == ReportsLibraryItemDependencyType.EmbeddedImage && d.Name == embeddedImageName))
      {
        return;
      }
      EmbeddedImage embeddedImage2 = report.EmbeddedImages.OfType<EmbeddedImage>().FirstOrDefault((EmbeddedImage ei) => ei.Name == embeddedImageName);
      if (embeddedImage2 == null)
      {
        throw new MissingDependencyException(ReportsLibraryItemDependencyType.EmbeddedImage, embeddedImageName);
      }
      // Without a serializer for the image type, nothing is recorded and no error is raised.
      IComponentSerializationService serializer = serializationProvider.GetSerializer(embeddedImage2.GetType()) as IComponentSerializationService;
      if (serializer == null)
      {
        return;
      }
      MemoryStream memoryStream = new MemoryStream();
      serializer.Serialize(embeddedImage2, memoryStream);
      string value = Encoding.UTF8.GetString(memoryStream.ToArray());
      reportLibraryItem.Dependencies.Add(new Dependency(ReportsLibraryItemDependencyType.EmbeddedImage, embeddedImage2.Name, value));
    }

    internal void ProcessEmbeddedStylesheetDependency(string styleSheetName, LibraryItem2 reportLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      // Same pattern as images, without the expression case: skip if already recorded, throw if
      // the report lacks the stylesheet, then serialize.
      if (reportLibraryItem.Dependencies.Any((Dependency d) => d.Type == ReportsLibraryItemDependencyType.EmbeddedStylesheet && d.Name == styleSheetName))
      {
        return;
      }
      EmbeddedStyleSheet embeddedStyleSheet = report.EmbeddedStyleSheets.FirstOrDefault((EmbeddedStyleSheet ess) => ess.Name == styleSheetName);
      if (embeddedStyleSheet == null)
      {
        throw new MissingDependencyException(ReportsLibraryItemDependencyType.EmbeddedStylesheet, styleSheetName);
      }
      IComponentSerializationService serializer = serializationProvider.GetSerializer(embeddedStyleSheet.GetType()) as IComponentSerializationService;
      if (serializer == null)
      {
        return;
      }
      MemoryStream memoryStream = new MemoryStream();
      serializer.Serialize(embeddedStyleSheet, memoryStream);
      string value = Encoding.UTF8.GetString(memoryStream.ToArray());
      reportLibraryItem.Dependencies.Add(new Dependency(ReportsLibraryItemDependencyType.EmbeddedStylesheet, embeddedStyleSheet.Name, value));
    }

    /// <summary>
    /// Unlike data sets, a parameter name missing from the report is ignored rather than raising an
    /// error. Before the parameter itself is recorded, the method records the data sets behind its
    /// valid and default values and any parameters those values reference.
    /// </summary>
    internal void ProcessReportParameterDependency(string reportParameterName, LibraryItem2 reportLibraryItem, IComponentSerializationProvider serializationProvider, Report report)
    {
      if (reportLibraryItem.Dependencies.Any((Dependency d) => d.Type == ReportsLibraryItemDependencyType.ReportParameter && d.Name == reportParameterName))
      {
        return;
      }
      ReportParameter reportParameter = report.ReportParameters.OfType<ReportParameter>().FirstOrDefault((ReportParameter rp) => rp.Name == reportParameterName);
      if (reportParameter == null)
      {
        return;
      }
      // A valid-values list taken from a data set pulls that data set in, along with its own data
      // source and parameter references.
      if (reportParameter.ValidValues != null && reportParameter.ValidValues.DataSetReference != null && !string.IsNullOrEmpty(reportParameter.ValidValues.DataSetReference.DataSetName))
      {
        this.ProcessDataSetDependency(reportParameter.ValidValues.DataSetReference.DataSetName, reportLibraryItem, serializationProvider, report);
      }
      if (reportParameter.ValidValues != null && reportParameter.ValidValues.ParameterValues != null)
      {
        foreach (ParameterValue parameterValue in reportParameter.ValidValues.ParameterValues.Cast<ParameterValue>())
        {
          // Labels and values of each fixed valid value are checked separately, and each may name
          // another parameter.
          string parameterName = ReportLibrary.GetParameterName(parameterValue.Label);
          if (!string.IsNullOrEmpty(parameterName))
          {
            this.ProcessReportParameterDependency(parameterName, reportLibraryItem, serializationProvider, report);
          }
          string parameterName2 = ReportLibrary.GetParameterName(parameterValue.Value);
          if (!string.IsNullOrEmpty(parameterName2))
          {
            this.ProcessReportParameterDependency(parameterName2, reportLibraryItem, serializationProvider, report);
          }
        }
      }
      if (reportParameter.DefaultValue != null && reportParameter.DefaultValue.DataSetReference != null && !string.IsNullOrEmpty(reportParameter.DefaultValue.DataSetReference.DataSetName))
      {
        this.ProcessDataSetDependency(reportParameter.DefaultValue.DataSetReference.DataSetName, reportLibraryItem, serializationProvider, report);
      }
      if (reportParameter.DefaultValue != null && reportParameter.DefaultValue.Values != null)
      {
        foreach (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo current in reportParameter.DefaultValue.Values)
        {
          string parameterName3 = ReportLibrary.GetParameterName(current);
          if (!string.IsNullOrEmpty(parameterName3))
          {
            this.ProcessReportParameterDependency(parameterName3, reportLibraryItem, serializationProvider, report);
          }
        }
      }
      // With no serializer for the parameter type, its data-set and parameter dependencies above
      // stay recorded, but the parameter itself is not.
      if (!(serializationProvider.GetSerializer(reportParameter.GetType()) is IComponentSerializationService serializationService))
      {
        return;
      }
      MemoryStream memoryStream = new MemoryStream();
      serializationService.Serialize(reportParameter, memoryStream);
      string value = Encoding.UTF8.GetString(memoryStream.ToArray());
      reportLibraryItem.Dependencies.Add(new Dependency(ReportsLibraryItemDependencyType.ReportParameter, reportParameter.Name, value));
    }

    /// <summary>
    /// Treats null and an expression whose text is =\"\" (an empty string literal) as empty; any
    /// other expression counts as set.
    /// </summary>
    private static bool IsNotNullOrEmpty(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expressionInfo)
    {
      if (expressionInfo != null)
      {
        return expressionInfo.ToString() != "=\"\"";
      }
      return false;
    }

    /// <summary>
    /// Expects a non-null expression and returns the first referenced field name, or null when
    /// there is none.
    /// </summary>
    private static string GetFieldName(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value)
    {
      Match match = SimpleFieldExpressionRegexForPageReport.Match(value.ToString());
      if (!match.Success)
      {
        return null;
      }
      return match.Groups["name"].Value;
    }

    /// <summary>
    /// Returns a name only when the whole expression is a single parameter reference, otherwise
    /// null.
    /// </summary>
    public static string GetParameterName(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value)
    {
      Match match = SimpleParameterExpressionRegexForPageReport.Match(value.ToString());
      if (!match.Success)
      {
        return null;
      }
      return match.Groups["name"].Value;
    }

    /// <summary>
    /// Reads a section report control's DataField: "param:Region" gives "Region", while an empty or
    /// differently shaped binding gives null.
    /// </summary>
    private static string GetParameterName(GrapeCity.ActiveReports.SectionReportModel.ARControl control)
    {
      if (string.IsNullOrEmpty(control.DataField))
      {
        return null;
      }
      Match match = SimpleParameterExpressionRegexForSectionReport.Match(control.DataField);
      if (!match.Success)
      {
        return null;
      }
      return match.Groups["name"].Value;
    }

    public void Clear()
    {
      lock (this._syncObj)
      {
        this.Root.Children.Clear();
      }
    }

    /// <summary>
    /// Removes item from the given parent's children under the shared lock. It works at any depth,
    /// such as removing a report from Root or an item from its report node.
    /// </summary>
    public void DeleteItem(LibraryItem parentItem, LibraryItem item)
    {
      lock (this._syncObj)
      {
        parentItem.Children.Remove(item);
      }
    }

    /// <summary>
    /// Returns a snapshot array taken under the lock, so the caller can iterate it while reports
    /// are added or cleared.
    /// </summary>
    public ReportNode[] GetReports()
    {
      lock (this._syncObj)
      {
        return this.Root.Children.Cast<ReportNode>().ToArray<ReportNode>();
      }
    }
  }
}
