using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// Contains custom data headers.
  /// </summary>
  public class CustomData : IValidateable
  {
    string _dataSetName = string.Empty;
    IList<Filter> _filters = null;
    IList<Parameter> _parameters = null;
    IList<InteractiveFilter> _interactiveFilters = null;

    /// <summary>
    /// Constructs an instance of <see cref="CustomData" />
    /// </summary>
    public CustomData()
    {
      DataRowGroupings = new DataGroupingCollection();
      // Row groupings added later get Owner as their parent; groupings added before Owner is set
      // get a null parent, and column groupings get no parent at all.
      DataRowGroupings.ItemAdded += (index, item) =>
      {
        item?.Value?.SetParent(Owner);
      };
      DataColumnGroupings = new DataGroupingCollection();
      DataRows = new DataRowCollection();
      // Owner stays null until the owning custom report item assigns it.
      Owner = null;
    }

    internal CustomReportItem Owner { get; set; }

    /// <summary>
    /// DataSet used to populate the data.
    /// </summary>
    public string DataSetName
    {
      get { return _dataSetName; }
      // Null is stored as an empty string.
      set { _dataSetName = value ?? string.Empty; }
    }

    /// <summary>
    /// Contains IList of Filters
    /// </summary>
    public IList<Filter> Filters
    {
      // The list is created on first read, so the getter never returns null.
      get { return _filters ?? (_filters = new List<Filter>()); }
    }

    /// <summary>
    /// Contains IList of InteractiveFilters
    /// </summary>
    public IList<InteractiveFilter> InteractiveFilters
    {
      // Created on first access as an InteractiveFiltersCollection.
      get { return _interactiveFilters ?? (_interactiveFilters = new InteractiveFiltersCollection()); }
    }

    /// <summary>
    /// Contains IList of DataSetParameters
    /// </summary>
    public IList<Parameter> DataSetParameters
    {
      get { return _parameters ?? (_parameters = new List<Parameter>()); }
    }
      
    /// <summary>
    /// Grouping definitions for outer columns.
    /// </summary>
    public DataGroupingCollection DataColumnGroupings { get; private set; }
    
    /// <summary>
    /// Grouping definitions for rows.
    /// </summary>
    public DataGroupingCollection DataRowGroupings { get; private set; }
    
    /// <summary>
    /// Custom data to display in rows.
    /// </summary>
    public DataRowCollection DataRows { get; private set; }

    /// <summary>
    /// Performs the validation of the part object
    /// </summary>
    /// <param name="context">The report context <see cref="ValidationContext"/>, can not be null</param>
    /// <returns>An array of <see cref="ValidationEntry" /></returns>
    public ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }

      // Union removes duplicate references, so an object listed twice is validated once;
      // interactive filters and parameters are not validated.
      return Enumerable.Empty<IValidateable>()
        .Union(DataRowGroupings.Cast<IValidateable>())
        .Union(DataColumnGroupings.Cast<IValidateable>())
        .Union(DataRows.Cast<IValidateable>())
        .Union(Filters.Cast<IValidateable>())
        .SelectMany(validateable => validateable.Validate(context), (validateable, entry) => entry)
        .ToArray();
    }
  }
}
