using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using System.Globalization;

namespace GrapeCity.ActiveReports.PageReportModel
{
  using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
  /// <summary>
  /// Represents Grouping related information for a DataRegion (Table, Matrix, List or CustomReportItem).
  /// </summary>
  public class DataGrouping : IValidateable, IScopeDefinition
  {
    private IReportComponent _owner;
    private Grouping _grouping;
    private SortByCollection _sorting;
    private DataGroupingCollection _subGroupings;
    private ReportItemCollection _reportItems;
    private CustomPropertyDefinitionCollection _customProperties;
    private Visibility _visibility;
    private string _scope;
    private bool _subtotal;
    private bool _static;
    private CustomReportItem _parent;

    /// <summary>
    /// Constructor
    /// </summary>
    public DataGrouping() : this(null, null) { }

    /// <summary>
    /// The scope string becomes both the grouping name and Scope; the public constructor passes
    /// null for both.
    /// </summary>
    internal DataGrouping(IReportComponent owner, string scope)
    {
      this._owner = owner;
      _grouping = new Grouping();
      _grouping.Name = scope;
      this._sorting = new SortByCollection();
      this._subGroupings = new DataGroupingCollection();
      this._reportItems = new ReportItemCollection();
      this._customProperties = new CustomPropertyDefinitionCollection();
      _scope = scope;
      _subtotal = false;
      _visibility = new Visibility();
      _static = false;
      _parent = null;
    }
    internal IReportComponent Owner
    {
      get { return _owner; }
      set { _owner = value; }
    }

    internal bool Subtotal
    {
      get { return _subtotal; }
      set
      {
        _subtotal = value;
      }
    }

    internal string Scope
    {
      get { return _scope; }
      set { _scope = value; }
    }

    /// <summary>
    /// The set of groups that are common across a particular dimension (that is, a row or column grouping).
    /// </summary>
    public Grouping Grouping
    {
      get { return _grouping; }
      set { _grouping = value; }
    }

    /// <summary>
    /// True if a grouping element is dynamically created in MatrixRowGrouping or MatrixColumnGrouping; otherwise, false.
    /// </summary>
    public bool Static
    {
      get { return _static; }
      set { _static = value; }
    }

    /// <summary>
    /// Defines a collection of report items that will be grouped and instanced once per collection element.
    /// </summary>
    public ReportItemCollection ReportItems
    {
      get { return this._reportItems; }
    }

    /// <summary>
    /// Defines a collection of sort fields that will be applied to the group's ReportItemCollection.
    /// </summary>
    public SortByCollection Sorting
    {
      get { return this._sorting; }
    }

    /// <summary>
    /// Defines a collection of sub-groups that will be applied to the group's reportItem Collection.
    /// </summary>
    public DataGroupingCollection DataGroupings
    {
      get { return this._subGroupings; }
    }

    /// <summary>
    /// Defines a collection of custom properties that will be available for developer customization.
    /// </summary>
    public CustomPropertyDefinitionCollection CustomProperties
    {
      get { return _customProperties; }
    }

    /// <summary>
    /// With an item name, searches only the custom properties of that named custom item, matched
    /// ordinally; otherwise searches this grouping's properties. Property names compare
    /// case-sensitively under the invariant culture.
    /// </summary>
    internal CustomPropertyDefinition GetProperty(string propertyName, string reportItemName)
    {
      if (reportItemName != null && reportItemName.Length > 0)
      {
        // Search for the reportItem
        foreach (object o in ReportItems)
        {
          CustomReportItem cri = o as CustomReportItem;
          if (cri != null && String.CompareOrdinal(cri.Name, reportItemName) == 0)
          {
            // Now look for the property
            foreach (CustomPropertyDefinition cpd in cri.CustomProperties)
            {
              if (string.Compare(propertyName, cpd.Name, false, CultureInfo.InvariantCulture) == 0)
              {
                return cpd;
              }
            }
          }
        }
      }
      else
      {
        foreach (CustomPropertyDefinition cpd in CustomProperties)
        {
          if (string.Compare(propertyName, cpd.Name, false, CultureInfo.InvariantCulture) == 0)
          {
            return cpd;
          }
        }
      }

      return null;
    }

    public Visibility Visibility
    {
      get { return this._visibility; }
    }

    internal CustomReportItem Parent
    {
      get { return _parent; }
    }

    internal void SetParent(CustomReportItem parent)
    {
      _parent = parent;
    }

    #region IScopeDefinition Members
    string IScopeDefinition.ScopeName
    {
      get
      {
        if (this.Grouping == null)
          return "";

        return this.Grouping.Name;
      }
    }

    IScopeDefinition IScopeDefinition.ParentScope
    {
      get
      {
        return this.Parent;
      }
    }

    IEnumerable IScopeDefinition.ChildScopes
    {
      get
      {
        ArrayList l = new ArrayList();
        // child dimensions nested report items first
        if (ReportItems != null)
        {
          foreach (ReportItem rptItems in ReportItems)
          {
            if (rptItems is IScopeDefinition)
              l.Add(rptItems);
          }
        }
        // If this is a row, return the next column
        int index = Parent.CustomData.DataRowGroupings.IndexOf(this);
        DataGroupingCollection next;
        if (index >= 0)
          next = Parent.CustomData.DataRowGroupings;
        else
        {
          index = Parent.CustomData.DataColumnGroupings.IndexOf(this);
          next = Parent.CustomData.DataColumnGroupings;
        }
        DataGrouping dg = null;
        // The next sibling in the same collection is the single child scope. Example: for index 0
        // of 3 groupings, the child is index 1, and the last grouping has none.
        if (index >= 0)
        {
          index++;
          if (index < next.Count)
            dg = next[index];
        }
        if (dg != null)
          return new IScopeDefinition[] { dg };

        return new IScopeDefinition[0];
      }
    }

    IEnumerable IScopeDefinition.ReportItemsInScope
    {
      get
      {
        return ReportItems;
      }
    }
    #endregion

    #region IValidateable Members
    public ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
        throw new System.ArgumentNullException("context");

      ArrayList entries = new ArrayList();

      // Static
      if ((this.Grouping.Name.Length > 0 || this.Grouping.GroupExpressions.Count > 0) && Static)
      {
        var rex = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidCustomDataDataGrouping,
            Resources.ErrDataGroupingCannotBeStatic);
        entries.Add(new ValidationEntry(Severity.Error, rex.Message, rex, this));
      }

      foreach (DataGrouping dataGrouping in DataGroupings)
        entries.AddRange(dataGrouping.Validate(context));

      foreach (SortBy sortBy in Sorting)
        entries.AddRange(sortBy.Validate(context));

      // Validate the ReportItems
      foreach (ReportItem ri in ReportItems)
      {
        // The item is pushed so nested validators see it as the current component; finally keeps
        // the stack balanced when validation throws.
        context.ComponentStack.Push(ri);
        try
        {
          entries.AddRange(ri.Validate(context));
        }
        finally
        {
          context.ComponentStack.Pop();
        }
      }

      // Grouping itself is validated only when it defines a name or expressions; an empty static
      // grouping is skipped.
      if ((this.Grouping.Name.Length > 0 || this.Grouping.GroupExpressions.Count > 0))
        entries.AddRange(this.Grouping.Validate(context));

      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }
    #endregion
  }
}
