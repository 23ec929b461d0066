/*
 * Models a custom report item that acts as a scope and a validation target only when CustomData is
 * set. With CustomData it is a data region: its child scopes are its first row and column
 * groupings plus any scope-defining items among its own items and its data cells' items. Without
 * CustomData it scopes nothing. The ItemAdded handler makes this item the Parent of each added
 * child, so scope and dataset walks can climb through it. Validate adds entries in a fixed order:
 * the Type check, new-section checks that parse InnerXml and recurse through groupings,
 * CustomData's own checks, any designer that implements IValidateable, then the base item checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
  using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
  [ToolboxItem(false)]
  public sealed class CustomReportItem : ReportItem, IRdlContainer, IReportComponent, IComponent, IDisposable, IReportComponentContainer, IScopeDefinition
  {
    /// <summary>
    /// Raw XML kept as given. Only GetNewSectionGroupsCount reads it, and it parses the text again
    /// on each call. The setter maps null to an empty string, so this is never null.
    /// </summary>
    private string _innerXml = "";
    private ReportItem _altReportItem;
    private CustomData _customData;
    private string _type = "";
    /// <summary>
    /// Not readonly because SortReportItems passes it by ref, so the sort call may put a different
    /// collection instance here.
    /// </summary>
    private ReportItemCollection _reportItems = new ReportItemCollection();
    /// <summary>
    /// Filled lazily by DesignerHost from the component's Site and kept once a host is found.
    /// </summary>
    private IDesignerHost _designerHost;
    /// <summary>
    /// Cleared whenever an item is added, and passed by ref to the sort call together with the
    /// collection.
    /// </summary>
    private bool _sorted;

    /// <summary>
    /// Gets or sets the accessibility of the element.
    /// </summary>
    public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

    /// <summary>
    /// Constructor
    /// </summary>
    public CustomReportItem()
    {
      // Only ItemAdded does work: it sets each added item's Parent to this item and marks the
      // collection unsorted.
      ReportItems.ItemAdded += new ReportItemCollectionEventHandler(ReportItems_ItemAdded);
      ReportItems.ItemRemoved += new ReportItemCollectionEventHandler(ReportItems_ItemRemoved);
    }

    /// <summary>
    /// XML representing the CustomReportItem.
    /// </summary>
    public string InnerXml
    {
      get { return _innerXml; }
      set
      {
        if (value == null)
          value = "";
        _innerXml = value;
      }
    }

    /// <inheritdoc />
    public string Type
    {
      get { return _type; }
      set
      {
        // An equal value returns early. Null becomes an empty string, so Validate can test
        // Type.Length directly and reports an empty Type as a missing required element.
        if (value == _type)
          return;
        if (value == null)
          value = "";
        _type = value;
      }
    }

    /// <inheritdoc />
    public ReportItem AltReportItem
    {
      get { return _altReportItem; }
      set { _altReportItem = value; }
    }

    /// <inheritdoc />
    public CustomData CustomData
    {
      get { return _customData; }
      set { _customData = value; }
    }

    /// <summary>
    /// Returns the ReportItems collection.
    /// </summary>
    public ReportItemCollection ReportItems
    {
      get { return _reportItems; }
    }

    /// <summary>
    /// Sorts the CustomReportItem ReportItems collection.
    /// </summary>
    public void SortReportItems()
    {
      // Unhook Events UI
      _reportItems.ItemRemoved -= new ReportItemCollectionEventHandler(ReportItems_ItemRemoved);
      // Only ItemRemoved is unhooked around the call; ItemAdded is handed to the sort routine
      // itself. The collection and flag go by ref, so the removal handler is rehooked on whatever
      // collection the field holds afterward.
      RomUtils.SortReportItems(new ReportItemCollectionEventHandler(ReportItems_ItemAdded),
          ref _reportItems, ref _sorted);
      // Rehook Events UI
      _reportItems.ItemRemoved += new ReportItemCollectionEventHandler(ReportItems_ItemRemoved);
    }

    #region IReportComponentContainer Members

    /// <summary>
    /// Returns a collection of report components of the report item.
    /// </summary>
    ReportComponentCollection IReportComponentContainer.Components
    {
      get
      {
        IReportComponent[] component = this.ReportItems.ToArray();
        return new ReportComponentCollection(component);
      }
    }

    #endregion

    #region IScopeDefinition Members

    /// <summary>
    /// Determines whether or not CustomReportItem can be a scope for an aggregation method.
    /// </summary>
    public bool IsDataRegion
    {
      // Having CustomData is what makes this a data region. Without it the scope name is empty,
      // there is no parent scope, and both scope lists are empty.
      get { return _customData != null; }
    }

    string IScopeDefinition.ScopeName
    {
      get
      {
        if (IsDataRegion)
          return Name;
        return "";
      }
    }

    IScopeDefinition IScopeDefinition.ParentScope
    {
      get
      {
        IScopeDefinition parentScope = null;
        if (IsDataRegion)
        {
          // Climbs the Parent chain and stops at the first ancestor that defines a scope; if the
          // chain ends first, null is returned.
          for (IReportComponent currentNode = this.Parent; currentNode != null; currentNode = currentNode.Parent)
          {
            if ((parentScope = currentNode as IScopeDefinition) != null)
              break;
          }
        }
        return parentScope;
      }
    }

    IEnumerable IScopeDefinition.ChildScopes
    {
      get
      {
        ArrayList l = new ArrayList();
        // Only the first row grouping and the first column grouping are listed. Each grouping's
        // own ChildScopes yields the next grouping in its collection, so deeper levels are reached
        // by walking that chain.
        if (IsDataRegion)
        {
          // Child scopes are groups

          // Collect the rows
          if (CustomData.DataRowGroupings.Count > 0)
            l.Add(CustomData.DataRowGroupings[0]);
          // Collect the columns
          if (CustomData.DataColumnGroupings.Count > 0)
            l.Add(CustomData.DataColumnGroupings[0]);
          // Collect datasets in report items
          foreach (ReportItem ri in ((IScopeDefinition)this).ReportItemsInScope)
          {
            // Report items that are scopes themselves, such as nested data regions, become child
            // scopes; all other items are skipped.
            if (ri is IScopeDefinition)
              l.Add(ri);
          }
        }
        return l;
      }
    }

    IEnumerable IScopeDefinition.ReportItemsInScope
    {
      get
      {
        // All the report items within the CustomReportItem
        if (IsDataRegion)
        {
          // Collect the report items in the report
          ArrayList l = new ArrayList();
          // Covers the top-level items and the items in every cell of every data row. Items held
          // inside groupings are not included.
          l.AddRange(ReportItems);
          // Collect the cell report items
          foreach (DataRow dr in CustomData.DataRows)
          {
            foreach (DataCell dc in dr.DataCells)
            {
              // return items within the data cells
              l.AddRange(dc.ReportItems);
            }
          }
          return l;
        }
        return new ReportItem[0];
      }
    }

    #endregion

    /// <inheritdoc />
    public override ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
        throw new System.ArgumentNullException("context");

      var entries = new ArrayList();

      // Type is never null, so a zero length means it was never set, or was set to null or an
      // empty string.
      if (Type.Length == 0)
      {
        var ex = ValidationReportException.MissingRequiredElement("CustomReportItem", "Type");
        entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
      }
      // A data region with new-section markup gets one information entry for each offending child
      // item, grouping item and NewSection group. Any other item gets a single entry, and only
      // when its XML holds more than one NewSection group.
      if (IsDataRegion && ReportComponentValidation.HasNewSectionXml(this))
      {
        string imageName = ReportComponentValidation.FindNewSectionName(this);
        if (!string.IsNullOrEmpty(imageName))
        {
          string errMsg = string.Format(Resources.ErrOneOfChildReportItemsInvalid, Name, imageName);
          entries.Add(new ValidationEntry(Severity.Information, errMsg, this));
        }

        // nested groups
        ValidateGrouping(CustomData.DataRowGroupings, entries);
        ValidateGrouping(CustomData.DataColumnGroupings, entries);

        // new section's group
        GetNewSectionGroupsCount(entries);
      }
      else
      {
        // non-data region viewers that define new sections
        if (GetNewSectionGroupsCount(null) > 1)
        {
          string errMsg = string.Format(Resources.ErrMoreThanOneNewSectionGroupFound, Name);
          entries.Add(new ValidationEntry(Severity.Information, errMsg, this));
        }
      }

      if (CustomData != null)
      {
        entries.AddRange(CustomData.Validate(context));
      }

      // Entries from a designer that implements IValidateable come after the model's own entries
      // and before the base ReportItem entries; a null result adds nothing.
      ValidationEntry[] designerValidation = PerformCustomValidation(context);
      if (designerValidation != null)
      {
        entries.AddRange(designerValidation);
      }

      entries.AddRange(base.Validate(context));

      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }

    private ValidationEntry[] PerformCustomValidation(ValidationContext context)
    {
      IValidateable validateableDesigner = null;
      // With a designer host from the Site, the host supplies this item's designer. Otherwise
      // RetrieveItemDesigner is used, which returns null, so no designer entries are added in that
      // case.
      if (DesignerHost != null)
      {
        validateableDesigner = DesignerHost.GetDesigner(this) as IValidateable;
      }
      else
      {
        validateableDesigner = RetrieveItemDesigner() as IValidateable;
      }
      if (validateableDesigner != null)
      {
        return validateableDesigner.Validate(context);
      }

      return null;
    }

    private IDesigner RetrieveItemDesigner()
    {
      return null;
    }
    /// <summary>
    /// Depth-first search over a container's components for an item whose Name equals this item's
    /// Name, returning that item's designer. It descends into nested containers and, for custom
    /// report items with CustomData, into their row groupings and then their column groupings.
    /// </summary>
    private IDesigner FindReportComponentDesigner(IReportComponentContainer container,
        IDesignerHost designerHost)
    {
      if (designerHost == null)
        return null;
      if (container == null)
        return null;
      foreach (object item in container.Components)
      {
        IDesigner itemDesigner = this.GetDesignerFromItem(designerHost, item as ReportItem);
        if (itemDesigner != null)
        {
          return itemDesigner;
        }

        IReportComponentContainer contaier = item as IReportComponentContainer;
        itemDesigner = FindReportComponentDesigner(contaier, designerHost);
        if (itemDesigner != null)
        {
          return itemDesigner;
        }

        CustomReportItem cri = item as CustomReportItem;
        if (cri != null && cri.CustomData != null)
        {
          itemDesigner = FindDesignerInGroupings(cri.CustomData.DataRowGroupings, designerHost)
             ?? FindDesignerInGroupings(cri.CustomData.DataColumnGroupings, designerHost);
          if (itemDesigner != null)
            return itemDesigner;
        }
      }
      return null;
    }

    /// <summary>
    /// Checks each grouping's report items before recursing into its subgroupings, so a match in an
    /// earlier grouping's subtree wins over later groupings. A null collection yields null.
    /// </summary>
    private IDesigner FindDesignerInGroupings(DataGroupingCollection groupings, IDesignerHost designerHost)
    {
      IDesigner designer = null;
      if (groupings == null)
        return designer;

      foreach (DataGrouping dataGrouping in groupings)
      {
        foreach (ReportItem item in dataGrouping.ReportItems)
        {
          designer = GetDesignerFromItem(designerHost, item);
          if (designer != null)
            return designer;
        }

        designer = FindDesignerInGroupings(dataGrouping.DataGroupings, designerHost);
        if (designer != null)
          return designer;
      }

      return designer;
    }

    private IDesigner GetDesignerFromItem(IDesignerHost designerHost, ReportItem reportItem)
    {
      if (reportItem != null)
      {
        // Case-sensitive comparison under the invariant culture: an item named Chart1 matches only
        // if this item is also named Chart1, not chart1.
        if (string.Compare(reportItem.Name, Name, false, CultureInfo.InvariantCulture) == 0)
        {
          return designerHost.GetDesigner(reportItem);
        }
      }

      return null;
    }

    private int GetNewSectionGroupsCount(ArrayList entries)
    {
      // Null or empty XML counts as zero groups.
      if (string.IsNullOrEmpty(_innerXml))
        return 0;

      XmlDocument xmlDoc = new XmlDocument();
      // Clearing the resolver stops LoadXml from fetching external DTDs or entities that the XML
      // refers to.
      xmlDoc.XmlResolver = null;
      try
      {
        xmlDoc.LoadXml(_innerXml);
      }
      catch (XmlException)
      {
        // Malformed XML counts as having no new-section groups rather than failing validation.
        return 0;
      }
      // GetElementsByTagName matches Group elements at any depth under the root, not only direct
      // children.
      XmlNodeList nodes = xmlDoc.DocumentElement.GetElementsByTagName("Group");

      int newSectionCount = 0;
      for (int i = 0; i < nodes.Count; i++)
      {
        XmlNode node = nodes[i];
        // The indexer returns the first child element named NewSection, so a Group counts once
        // however many such children it has. Example: three Group elements, two of them with a
        // NewSection child, give a count of 2 and, when entries is given, two information entries.
        if (node["NewSection"] != null)
        {
          newSectionCount++;
          // With null entries the method only counts; the non-data-region branch of Validate calls
          // it this way.
          if (entries != null)
          {
            // A Group without a Name attribute is reported with an empty group name.
            var message = string.Format(Resources.ErrImageHasNewSectionGroup, Name, node.Attributes["Name"]?.Value);
            entries.Add(new ValidationEntry(Severity.Information, message, this));
          }
        }
      }

      return newSectionCount;
    }

    /// <summary>
    /// Walks the grouping tree depth first, adding one information entry for each grouping whose
    /// items hold a new-section item, named by the item the helper returns.
    /// </summary>
    private void ValidateGrouping(DataGroupingCollection groups, ArrayList entries)
    {
      if (groups == null)
        return;

      for (int index = 0; index < groups.Count; index++)
      {
        var grouping = groups[index];
        string imageName = ReportComponentValidation.FindNewSectionNameInItems(grouping.ReportItems);
        if (!string.IsNullOrEmpty(imageName))
        {
          var errMsg = string.Format(Resources.ErrOneOfChildReportItemsInvalid, Name, imageName);
          entries.Add(new ValidationEntry(Severity.Information, errMsg, this));
        }

        ValidateGrouping(grouping.DataGroupings, entries);
      }
    }

    private IDesignerHost DesignerHost
    {
      get
      {
        // The Site is queried on every read until a host is found, so a Site that appears later is
        // still picked up. Once cached, the host is kept even if the Site changes.
        if (_designerHost == null)
        {
          if (Site != null)
          {
            _designerHost = Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
          }
        }

        return _designerHost;
      }
    }

    #region ReportItemCollection Events

    private void ReportItems_ItemAdded(object sender, ReportItemCollectionEventArgs e)
    {
      _sorted = false;
      // Setting Parent here lets scope and dataset lookups that start from child items climb
      // through this item.
      e.Value.Parent = this;
    }

    private void ReportItems_ItemRemoved(object sender, ReportItemCollectionEventArgs e)
    {
    }

    #endregion

    /// <summary>
    /// Returns a collection of expressions contained in the element.
    /// </summary>
    /// <returns>An array of expressions contained in the element.</returns>
    public override ExpressionInfo[] GetExpressions()
    {
      var expressions = base.GetExpressions();
      // Without custom properties, the base array is returned unchanged.
      if (CustomProperties == null || CustomProperties.Count == 0)
      {
        return expressions;
      }

      // Example: 3 base expressions and 2 custom properties give a 5-slot array; if one property's
      // Value is null, the filter returns 4 entries. Null base entries are dropped too, but only
      // on this path.
      var customPropertiesExpressions = new ExpressionInfo[expressions.Length + CustomProperties.Count];
      Array.Copy(expressions, customPropertiesExpressions, expressions.Length);
      for (int i = 0; i < CustomProperties.Count; i++)
      {
        customPropertiesExpressions[expressions.Length + i] = CustomProperties[i].Value;
      }
      return customPropertiesExpressions.Where(x => x != null).ToArray();
    }
  }
}
