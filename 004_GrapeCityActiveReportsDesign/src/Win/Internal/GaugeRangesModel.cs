/*
 * Holds the list of gauge ranges edited in the wizard and turns them into plain settings objects.
 * GaugeRangesModel owns the list. The item list model edits that same list, and each new
 * GaugeRangeValue gets a function that returns it, so names can be numbered against their
 * siblings. Changing a range's field resets its name and its default aggregate.
 * CreateGaugeRangeSettings copies the current state into a GaugeRangeSettings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class GaugeRangesModel : ActiveModel
  {
    private List<GaugeRangeValue> _values;

    public GaugeRangesModel(ISchemaField[] dataSetFields)
    {
      Fields = dataSetFields;
      _values = new List<GaugeRangeValue>();
      // The editor wraps the same list instance, so items added or removed there show up in
      // CountValues and CreateRangesSettings.
      Values = new ItemListModel<GaugeRangeValue>(CollectionEditorAction.All, _values);
      Values.CreateItem = CreateGaugeRangeValue;
    }

    internal ISchemaField[] Fields { get; }

    private GaugeRangeValue CreateGaugeRangeValue()
    {
      // A new range starts on the first dataset field, or on null with an empty name if there are
      // no fields.
      return new GaugeRangeValue(Fields.FirstOrDefault(), () => _values);
    }

    internal ItemListModel<GaugeRangeValue> Values { get; }

    internal int CountValues => _values == null ? 0 : _values.Count;
    
    /// <summary>
    /// Lazy: the list is read when enumerated, not when this is called.
    /// </summary>
    public IEnumerable<GaugeRangeSettings> CreateRangesSettings()
    {
      foreach (var value in _values)
        yield return value.CreateGaugeRangeSettings();
    }
  }

  internal class GaugeRangeValue : ActiveModel
  {
    private AggregateType _aggregate;
    private ISchemaField _field;
    private Color _color;
    private IEnumerable<Color> _allColors;
    private string _name;
    private readonly Func<List<GaugeRangeValue>> _getValuesFunc;

    public GaugeRangeValue(ISchemaField field, Func<List<GaugeRangeValue>> getValuesFunc)
    {
      // Must be set before Field, because the Field setter calls GetName, which calls this
      // function.
      _getValuesFunc = getValuesFunc;
      Field = field;
      _name = GetName(field);
      // Must precede SetDefaults, which takes the first color and throws if the list is empty.
      _allColors = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorListBox.GetColors(false);
      SetDefaults();
    }

    private void SetDefaults()
    {
      _color = _allColors.First();
    }

    public string Name
    {
      get { return _name ?? string.Empty; }
    }

    public AggregateType Aggregate
    {
      get { return _aggregate; }
      set
      {
        SetProperty(ref _aggregate, value);
      }
    }

    public string Color
    {
      get => _color.Name;
      set
      {
        // A name not found in the color list gives the default Color value rather than an error.
        var value_ = GetColor(value);
        SetProperty(ref _color, value_);
      }
    }

    private Color GetColor(string name)
    {
      return _allColors.FirstOrDefault(x => x.Name == name);
    }

    internal string[] GetColorList()
    {
      return _allColors.Select(x => x.Name).ToArray();
    }

    public ISchemaField Field
    {
      get { return _field; }
      // Setting a field renames the range, and a non-null field also resets Aggregate to Sum for
      // numeric types or Count otherwise. Setting null keeps the previous aggregate.
      set
      {
        SetProperty(ref _field, value);
        _name = GetName(value);
        if (_field != null)
          UpdateAggregation();
      }
    }

    internal IEnumerable<AggregateType> GetAggregations()
    {
      return AggregationProvider.GetAggregations(SourceFieldType, IsNumericFieldType);
    }

    private Type SourceFieldType => _field?.DataType ?? typeof(string);

    private bool IsNumericFieldType => FieldTypeHelper.IsNumericFieldType(SourceFieldType);

    private void UpdateAggregation()
    {
      Aggregate = IsNumericFieldType 
        ? AggregateType.Sum 
        : AggregateType.Count;
    }

    /// <summary>
    /// The name is computed once per field change and is not renumbered when sibling ranges change
    /// later.
    /// </summary>
    private string GetName(ISchemaField field)
    {
      if (field == null)
        return string.Empty;

      void GetIncrement(ref string str)
      {
        var prefix = str;
        // Counts siblings whose name starts with the new title-cased name, excluding this one.
        // Example: with "Amount" and "Amount1" already present, a new Amount range is named
        // "Amount2". A sibling named "AmountTotal" would also be counted.
        var count = _getValuesFunc().Count(x => x.Name.StartsWith(prefix) && x != this);
        if (count > 0)
          str += count.ToString();
      }

      var name = TitleCaseConverter.Convert(field?.Name);
      GetIncrement(ref name);
      return name;
    }

    public GaugeRangeSettings CreateGaugeRangeSettings()
    {
      return new GaugeRangeSettings()
      {
        SchemaField = Field,
        Aggregate = Aggregate,
        Color = _color,
        Name = Name
      };
    }
  }


  internal class GaugeRangeSettings
  {
    public ISchemaField SchemaField { get; set; }

    public AggregateType Aggregate { get; set; }

    /// <summary>
    /// Nullable here, though CreateGaugeRangeSettings always fills it.
    /// </summary>
    public Color? Color { get; set; }

    public string Name { get; set; }
  }

  internal class GaugeSettings
  {
    public IEnumerable<GaugeRangeSettings> Ranges { get; set; }
  }
}
