/*
 * Base for report items bound to a dataset. It holds the dataset name and parameters, filters,
 * paging and fixed-size settings, and the name of an overflow placeholder. As a scope it is named
 * by its Name and finds its parent scope by climbing the Parent chain, while subclasses supply the
 * child scopes and the items in scope. Validate checks the dataset reference against the names in
 * the context, the region's name, whether a dataset can be inherited from an enclosing region, and
 * the overflow placeholder's size on fixed-page reports. It then checks the NoRows and PageName
 * expressions and each filter, and appends the base ReportItem entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
  using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
  public abstract class DataRegion : ReportItem, IScopeDefinition
  {
    private ExpressionInfo _noRows = ExpressionInfo.EmptyString;
    private ExpressionInfo _pageName = ExpressionInfo.EmptyString;
    /// <summary>
    /// Never null, because the setter maps null to an empty string, so validation only tests for
    /// emptiness.
    /// </summary>
    private string _dataSetName = string.Empty;
    private readonly IList<Filter> _filters = new List<Filter>();
    private ParameterCollection _dataSetParameters = new ParameterCollection();

    protected DataRegion()
    {
      // An empty overflow name turns off the placeholder size checks in Validate.
      OverflowName = string.Empty;
    }

    public ExpressionInfo NoRows
    {
      get { return _noRows; }
      set { _noRows = value; }
    }

    public ExpressionInfo PageName
    {
      get { return _pageName; }
      set { _pageName = value; }
    }
    
    public string DataSetName
    {
      get { return _dataSetName; }
      set
      {
        if (value == null)
          value = "";
        _dataSetName = value;
      }
    }

    public ParameterCollection DataSetParameters
    {
      get { return _dataSetParameters; }
    }

    public bool PageBreakAtStart
    {
      get { return _pageBreakAtStart; }
      set { _pageBreakAtStart = value; }
    }

    public bool PageBreakAtEnd
    {
      get { return _pageBreakAtEnd; }
      set { _pageBreakAtEnd = value; }
    }

    public StartNewPage NewPage
    {
        get { return _newPage; }
        set { _newPage = value; }
    }

    public bool NewSection
    {
      get { return _newSection; }
      set { _newSection = value; }
    }

    public Length FixedWidth
    {
      get
      {
        return _fixedWidth;
      }
      set
      {
        // The value passes through ValidateLength before it is stored, so if that call throws, the
        // previous width stays.
        ReportValidator.ValidateLength(value, Array.Empty<Length>());
        _fixedWidth = value;
      }
    }

    public Length FixedHeight
    {
      get
      {
        return _fixedHeight;
      }
      set
      {
        ReportValidator.ValidateLength(value, Array.Empty<Length>());
        _fixedHeight = value;
      }
    }

    public string OverflowName { get; set; }
    
    public IList<Filter> Filters
    {
      get { return _filters; }
    }

    #region IScopeDefinition
    string IScopeDefinition.ScopeName
    {
      get
      {
        return Name;
      }
    }

    /// <summary>
    /// Unlike a custom report item, a data region always looks for a parent scope: the nearest
    /// ancestor that implements IScopeDefinition, or null at the top.
    /// </summary>
    IScopeDefinition IScopeDefinition.ParentScope
    {
      get
      {
        IScopeDefinition parent = null;
        for (IReportComponent currentNode = Parent; currentNode != null; currentNode = currentNode.Parent)
        {
          if ((parent = currentNode as IScopeDefinition) != null)
            break;
        }
        return parent;
      }
    }

    public abstract IEnumerable ChildScopes { get; }

    public abstract IEnumerable ReportItemsInScope { get; }
    #endregion

    public override ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      var entries = new List<ValidationEntry>();

      // Validate that the DataSetName refers to an actual dataset
      if (!String.IsNullOrEmpty(DataSetName))
      {
        // The dataset reference is checked only when the context has a DataSetNames key. If that
        // entry is null or not a StringCollection, every non-empty name counts as unknown.
        if (context.ContextualInformation.Contains("DataSetNames"))
        {
          var dsNames = context.ContextualInformation["DataSetNames"] as System.Collections.Specialized.StringCollection;
          if (dsNames == null || !dsNames.Contains(DataSetName))
          {
            var ex = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidDataRegionDataSetName,
                string.Format(Resources.ErrDataRegionDataSetNameReference, Name, DataSetName));
            ex.Data["DataRegionName"] = Name;
            ex.Data["DataSetName"] = DataSetName;
            ex.Data["DataRegionType"] = this.GetType().Name;
            entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
          }
        }
      }

      // validate name syntax
      if (!context.NameValidator.ValidateName(Name, NameType.DataRegion))
      {
        // A NameIsOptional value of true suppresses the name error; any other value, or no value,
        // keeps it.
        var ignoreName = context.ContextualInformation["NameIsOptional"];
        if (!(ignoreName is bool && (bool)ignoreName))
        {
          var ex = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidDataRegionName,
              string.Format(Resources.ErrDataRegionName, Name));
          ex.Data["DataRegionName"] = Name;
          entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
        }
      }

      // FindParentDataSetName starts at the parent, so this region's own DataSetName is not
      // considered here; the final condition checks it instead.
      if (string.IsNullOrEmpty(FindParentDataSetName(this)))
      {
        var isDataSetOptional = context.ContextualInformation["DataSetIsOptional"];
        bool isDataSetOptionalFlag = (isDataSetOptional != null && isDataSetOptional is bool) && ((bool)isDataSetOptional);
        if (!isDataSetOptionalFlag)
        {
          // A region whose expressions are all constants needs no dataset. An empty expression
          // list also passes, since All returns true for no elements.
          if (GetExpressions().All(e => e.IsConstant))
          {
            isDataSetOptionalFlag = true;
          }
        }
        // An error needs all three conditions: the dataset is not optional, the context marks
        // multiple datasets, and this region names none.
        if (!isDataSetOptionalFlag && (bool)context.ContextualInformation["MultipleDataSets"] && string.IsNullOrEmpty(DataSetName))
        {
          var ex = new ValidationReportException(ValidationReportException.ErrorCodes.DataRegionMissingDataSetName, string.Format(Resources.ErrDataRegionMissingDataSetName, Name));
          ex.Data["DataRegionName"] = Name;
          entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
        }
      }

      Report report = RomUtils.GetReportFrodalteVik(this);
      if (report != null && report.IsFixedPageReport)
      {
        // The overflow checks run only for fixed-page reports and only when the region sits
        // directly on a Page, because the placeholder is looked up among that page's items.
        Page page = Parent as Page;
        if (page != null)
        {
          if (!string.IsNullOrEmpty(OverflowName))
          {
            OverflowPlaceHolder overflowPlaceHolder = ReportComponentValidation.FindReportItemInScope(OverflowName, page.ReportItems) as OverflowPlaceHolder;
            if (overflowPlaceHolder != null)
            {
              // A size check is skipped when that size is undefined on the placeholder or on the
              // region.
              if (!overflowPlaceHolder.Width.IsUndefined)
              {
                if (!this.Width.IsUndefined)
                {
                  // A placeholder smaller than the region is an error; equal sizes pass. Example:
                  // a 2in wide placeholder for a 3in wide region gives OverflowWidthTooSmall;
                  // height is checked the same way on its own.
                  if (overflowPlaceHolder.Width < this.Width)
                  {
                    var ex = new ValidationReportException(ValidationReportException.ErrorCodes.OverflowWidthTooSmall, string.Format(Resources.ErrOverflowWidthTooSmallNotValid, OverflowName));
                    ex.Data["OverflowName"] = OverflowName;
                    entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
                  }
                }
              }

              if (!overflowPlaceHolder.Height.IsUndefined)
              {
                if (!this.Height.IsUndefined)
                {
                  if (overflowPlaceHolder.Height < this.Height)
                  {
                    var ex = new ValidationReportException(ValidationReportException.ErrorCodes.OverflowHeightTooSmall, string.Format(Resources.ErrOverflowHeightTooSmallNotValid, OverflowName));
                    ex.Data["OverflowName"] = OverflowName;
                    entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
                  }
                }
              }
            }
          }
        }
      }
      
      // Validate expressions
      ReportComponentValidation.AddExpressionWarning(NoRows, entries, context,
          "InvalidDataRegionNoRowsExpression", new object[] { "DataRegion", Name, NoRows }, this);
      ReportComponentValidation.AddExpressionWarning(PageName, entries, context,
          "InvalidDataRegionPageNameExpression", new object[] { "DataRegion", Name, PageName }, this);
      // FilterSource is present in the context only while this region's filters are validated,
      // which tells filter validation where it runs. It is removed afterward so later components
      // do not see it.
      context.ContextualInformation.Add("FilterSource", "DataRegion");
      foreach (var filter in Filters)
      {
        entries.AddRange(filter.Validate(context));
      }
      context.ContextualInformation.Remove("FilterSource");
      
      // Validate base
      entries.AddRange(base.Validate(context));

      return entries.ToArray();
    }

    private static string FindParentDataSetName(IReportComponent item)
    {
      // Search for ancestors to find first data region
      IReportComponent nodeSearch = item;
      // Each pass moves one level up before testing, and RegionDataSetName returns null for a null
      // node, so reaching the top ends the loop with null. Example: a region inside another region
      // whose DataSetName is Sales returns Sales, even if a higher region names a different
      // dataset.
      do
      {
        // Move to the parent
        nodeSearch = nodeSearch.Parent;

        // See if it is a data region
        String parentDataSetName = RegionDataSetName(nodeSearch);
        if (!string.IsNullOrEmpty(parentDataSetName))
          return parentDataSetName;
      } while (nodeSearch != null);
      return null;
    }

    private static string RegionDataSetName(IReportComponent item)
    {
      DataRegion dr = item as DataRegion;
      if (dr != null)
        return dr.DataSetName;
      // A custom report item supplies a dataset only through its CustomData. Without CustomData,
      // or with an empty name, the search continues upward.
      CustomReportItem criItem = item as CustomReportItem;
      if (criItem != null)
      {
        if (criItem.CustomData != null)
          return criItem.CustomData.DataSetName;
      }
      return null;
    }

    private bool _pageBreakAtStart;
    private bool _pageBreakAtEnd;
    private StartNewPage _newPage;
    private bool _newSection;
    private Length _fixedWidth;
    private Length _fixedHeight;
  }
}
