/*
 * Models a report item that holds child report items inside a shape, plus small serializable value
 * objects for custom XML, named parameters, visibility and corner rounding radii. Container
 * watches its item collection's ItemAdded event, which sets each added item's Parent and marks the
 * collection unsorted until SortReportItems runs. Container.Validate checks constant corner radii
 * against half its smaller side, then appends the RoundingRadius and base-class results. Setters
 * on expression properties run a ValidationUtils check before storing the new value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionBaseTypeAttribute = GrapeCity.ActiveReports.Rdl.ExpressionBaseTypeAttribute;
using ExpressionExtensions = GrapeCity.Enterprise.Data.Expressions.Evaluation.ExpressionExtensions;
using ExpressionInfoExtensions = GrapeCity.ActiveReports.Rdl.Tools.ExpressionInfoExtensions;
using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
using ValidationReportException = GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException;
using ValidationUtils = GrapeCity.ActiveReports.PageReportModel.Validation.ValidationUtils;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>Report item that holds other report items inside a shape.</summary>
  [LocalizedDisplayName("ContainerDisplayName")]
  [ToolboxItem(false)]
  public sealed class Container : ShapeBase, IRdlContainer, IReportComponent, IComponent, IDisposable, IReportComponentContainer
  {
    private bool _pageBreakAtStart;
    private bool _pageBreakAtEnd;
    private StartNewPage _startNewPage;
    /// <summary>
    /// Cleared whenever an item is added and handed by ref to RomUtils.SortReportItems, so it
    /// records whether the current order has been sorted since the last addition.
    /// </summary>
    private bool _sorted;
    private bool _canGrow = true;
    /// <summary>
    /// Not readonly because SortReportItems passes it by ref, so the instance may be replaced; the
    /// ItemAdded handler is passed along with it.
    /// </summary>
    private ReportItemCollection _reportItems = new ReportItemCollection();

    public ExpressionInfo PageName { get; set; } = ExpressionInfo.EmptyString;

    public Container()
    {
      // A new container defaults to a rounded-rectangle shape with its contents kept together.
      ShapeStyle = (ExpressionInfo)"RoundRect";
      KeepTogether = true;
      KeepTogetherDefault = true;
      // Subscribed in the constructor so that every item added later gets its Parent set.
      _reportItems.ItemAdded += new ReportItemCollectionEventHandler(ReportItemsItemAdded);
    }

    /// <summary>
    /// Runs once per added item: a new item may break the existing order, so the sorted flag is
    /// reset, and the item is re-parented to this container.
    /// </summary>
    private void ReportItemsItemAdded(object sender, ReportItemCollectionEventArgs e)
    {
      _sorted = false;
      e.Value.Parent = this;
    }

    public ReportItemCollection ReportItems
    {
      get { return _reportItems; }
    }

    public void SortReportItems()
    {
      RomUtils.SortReportItems(new ReportItemCollectionEventHandler(ReportItemsItemAdded), ref _reportItems, ref _sorted);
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
      get { return _startNewPage; }
      set { _startNewPage = value; }
    }

    [Obsolete("Use Overflow.Grow instead")]
    public bool CanGrow
    {
      get { return _canGrow; }
      // Setting true also sets Overflow to Grow; setting false leaves Overflow as it was.
      set
      {
        _canGrow = value;
        if (_canGrow)
        {
          Overflow = Overflow.Grow;
        }
      }
    }

    public Overflow Overflow { get; set; }

    public ReportComponentCollection Components
    {
      get
      {
        // Built again on each get from the current ReportItems.
        IReportComponent[] components = ReportItems.ToArray();
        return new ReportComponentCollection(components);
      }
    }

    public override ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }
      var entries = new List<ValidationEntry>();
      // An empty container that still asks for a page break yields only an Information entry, not
      // an error.
      if (ReportItems.Count == 0)
      {
        if (PageBreakAtEnd || PageBreakAtStart)
        {
          string message = string.Format(Resources.eil, "Rectangle", Name);
          entries.Add(new ValidationEntry(Severity.Information, message, this));
        }
      }
      // The largest radius that fits is half the smaller side, e.g. a 2in by 1in container is 2880
      // by 1440 twips, giving 720 twips.
      float maxRadius = Math.Min(Width.ToTwips(), Height.ToTwips()) / 2f;
      foreach (ExpressionInfo expression in RoundingRadius.GetExpressions())
      {
        // Only constant, non-empty expressions can be evaluated here; expression-based radii are
        // left to runtime.
        if (expression != null && expression.IsConstant && !expression.IsEmptyString)
        {
          object value = ExpressionExtensions.EvalConst(expression, false);
          if (value != null)
          {
            string text = value.ToString();
            if (text.Length > 0)
            {
              // The text is parsed as a Length, e.g. "0.6in" becomes 864 twips, which exceeds 720
              // and adds a warning; the break keeps it to one warning even if several corners are
              // too large.
              if (((Length)text.Trim()).ToTwips() > maxRadius)
              {
                string message = string.Format(Resources.ejd, Name);
                entries.Add(new ValidationEntry(Severity.Warning, message, this));
                break;
              }
            }
          }
        }
      }
      // Entries come in a fixed order: radius-size warning, then per-corner expression checks,
      // then base-class entries.
      entries.AddRange(RoundingRadius.Validate(context));
      entries.AddRange(base.Validate(context));
      return entries.ToArray();
    }

    public override ExpressionInfo[] GetExpressions()
    {
      var expressions = new List<ExpressionInfo>();
      expressions.AddRange(base.GetExpressions());
      expressions.AddRange(RoundingRadius.GetExpressions());
      // Null expressions are dropped from the combined list.
      return expressions.Where(x => !ReferenceEquals(x, null)).ToArray();
    }

    public bool ConsumeWhiteSpace { get; set; }
  }

  [Serializable]
  public sealed class Custom
  {
    private string _innerxml = "";

    public Custom()
    {
    }

    public string InnerXML
    {
      get { return _innerxml; }
      set
      {
        // Null is stored as an empty string, so InnerXML never returns null.
        if (value == null)
        {
          value = "";
        }
        _innerxml = value;
      }
    }
  }

  [Serializable]
  public sealed class Parameter : IValidateable
  {
    /// <summary>
    /// A new parameter has an empty Value, is not omitted by default, and has an empty Name.
    /// </summary>
    private ExpressionInfo _value = ExpressionInfo.EmptyString;
    private ExpressionInfo _omit = ExpressionInfo.FalseConst;
    private string _name = "";

    public Parameter()
    {
    }

    public ExpressionInfo Value
    {
      get { return _value; }
      set { _value = value; }
    }

    [ExpressionBaseType(typeof(bool))]
    [DefaultValue(false)]
    public ExpressionInfo Omit
    {
      get { return _omit; }
      set
      {
        ValidationUtils.ValidateBoolean(value);
        _omit = value;
      }
    }

    public string Name
    {
      get { return _name; }
      set
      {
        if (value == null)
        {
          value = "";
        }
        _name = value;
      }
    }

    public ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }
      var entries = new List<ValidationEntry>();
      // Value and Omit are checked with the same message key; the argument array carries the
      // parameter name and property name for the message.
      ExpressionValidator.ValidateExpression(Value, entries, context, "InvalidParameterExpression", new object[] { Name, "Value", Value }, this);
      ExpressionValidator.ValidateExpression(Omit, entries, context, "InvalidParameterExpression", new object[] { Name, "Omit", Omit }, this);
      // Name and Value are both required: each missing one adds its own Error entry, so an empty
      // parameter reports two.
      if (Name.Length == 0)
      {
        ValidationReportException missingName = ValidationReportException.MissingRequiredElement("Parameter", "Name");
        entries.Add(new ValidationEntry(Severity.Error, missingName.Message, missingName, this));
      }
      // A null Value counts as missing just like an empty string.
      if (Value == null || Value.IsEmptyString)
      {
        ValidationReportException missingValue = ValidationReportException.MissingRequiredElement("Parameter", "Value");
        entries.Add(new ValidationEntry(Severity.Error, missingValue.Message, missingValue, this));
      }
      return entries.ToArray();
    }
  }

  [Serializable]
  public sealed class Visibility : IValidateable
  {
    private string _toggleItem;
    private ExpressionInfo _hidden = ExpressionInfo.FalseConst;

    public Visibility()
    {
    }

    public ExpressionInfo Hidden
    {
      get { return _hidden; }
      set
      {
        ValidationUtils.ValidateBoolean(value);
        _hidden = value;
      }
    }

    public string ToggleItem
    {
      // Returns an empty string instead of null when no toggle item is set.
      get { return _toggleItem ?? ""; }
      set { _toggleItem = value; }
    }

    public ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }
      var entries = new List<ValidationEntry>();
      // The item being validated comes from the context's component stack; if it is not a
      // ReportItem, the report-item reference check below is skipped.
      ReportItem item = context.ComponentStack.Current as ReportItem;
      // References in Hidden are allowed only for an item that has a parent and that
      // ExpressionValidator approves for that parent and item name.
      bool referencesAllowed = item != null && item.Parent != null && ExpressionValidator.IsReportItemReferenceAllowed(item.Parent, context, item.Name);
      // The final true argument is passed through to the boolean check; the result entries are
      // gathered before the reference check.
      ExpressionValidator.ValidateBooleanExpression(Hidden, entries, context, "InvalidHiddenExpression", new object[] { "Visibility", "Hidden", Hidden }, this, true);
      // Any report item referenced from Hidden when references are not allowed becomes an Error
      // carrying the item name in its Data.
      if (item != null && !referencesAllowed && ExpressionInfoExtensions.GetReferencedReportItems(Hidden).Length != 0)
      {
        var exception = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidUsingReportItemReference, string.Format(Resources.ehl, item.Name));
        exception.Data["Name"] = item.Name;
        entries.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
      }
      return entries.ToArray();
    }
  }

  [Serializable]
  public sealed class RoundingRadius : IValidateable
  {
    /// <summary>
    /// Every corner starts as an empty string, which Container.Validate skips, so no radius is
    /// checked until one is set.
    /// </summary>
    private ExpressionInfo _default = ExpressionInfo.EmptyString;
    private ExpressionInfo _topLeft = ExpressionInfo.EmptyString;
    private ExpressionInfo _topRight = ExpressionInfo.EmptyString;
    private ExpressionInfo _bottomLeft = ExpressionInfo.EmptyString;
    private ExpressionInfo _bottomRight = ExpressionInfo.EmptyString;

    public RoundingRadius()
    {
    }

    public ExpressionInfo Default
    {
      get { return _default; }
      set
      {
        ValidationUtils.ValidateLength(value);
        _default = value;
      }
    }

    public ExpressionInfo TopLeft
    {
      get { return _topLeft; }
      set
      {
        ValidationUtils.ValidateLength(value);
        _topLeft = value;
      }
    }

    public ExpressionInfo TopRight
    {
      get { return _topRight; }
      set
      {
        ValidationUtils.ValidateLength(value);
        _topRight = value;
      }
    }

    public ExpressionInfo BottomLeft
    {
      get { return _bottomLeft; }
      set
      {
        ValidationUtils.ValidateLength(value);
        _bottomLeft = value;
      }
    }

    public ExpressionInfo BottomRight
    {
      get { return _bottomRight; }
      set
      {
        ValidationUtils.ValidateLength(value);
        _bottomRight = value;
      }
    }

    internal IList<ExpressionInfo> GetExpressions()
    {
      // A new list is returned each call, always holding five entries in this order; Container
      // uses it for its size check and its expression list.
      return new List<ExpressionInfo> { Default, TopLeft, TopRight, BottomLeft, BottomRight };
    }

    public ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }
      var entries = new List<ValidationEntry>();
      // Each corner is checked on its own with the same message key, so several bad corners give
      // several entries.
      ExpressionValidator.ValidateExpression(Default, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "Default", Default }, this);
      ExpressionValidator.ValidateExpression(TopLeft, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "TopLeft", TopLeft }, this);
      ExpressionValidator.ValidateExpression(TopRight, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "TopRight", TopRight }, this);
      ExpressionValidator.ValidateExpression(BottomLeft, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "BottomLeft", BottomLeft }, this);
      ExpressionValidator.ValidateExpression(BottomRight, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "BottomRight", BottomRight }, this);
      return entries.ToArray();
    }
  }
}
