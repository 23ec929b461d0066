/*
 * Holds the settings for a chart's zoom buttons: whether they show, as a group and one by one,
 * plus their alignment, orientation, margin, spacing and style. The constructor sets every field
 * to a default and then, only when a JSON element is passed, lets OptionSerializer.deserialize
 * fill the object, using the converter named by each property's JsonConverter attribute. Each
 * setter returns early when the new value equals the current one, space runs through validate
 * first, and style replaces null with a new _StyleOption.
 */
#nullable disable
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
  public class _ZoomButtonOption : _Option, IZoomButtonOption, IOption
  {
    private HAlign _hAlign;
    private VAlign _vAlign;
    private IStyleOption _style;
    private bool _showButtons;
    private bool _showZoomInButton;
    private bool _showZoomOutButton;
    private bool _showZoomResetButton;
    private IMarginOption _margin;
    private double? _space;
    private GrapeCity.DataVisualization.Chart.Orientation _orientation;

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_EnumConverter), new object[] {true, typeof (GrapeCity.DataVisualization.Chart.Orientation), GrapeCity.DataVisualization.Chart.Orientation.Vertical})]
    public GrapeCity.DataVisualization.Chart.Orientation orientation
    {
      get => this._orientation;
      set
      {
        if (this._orientation == value)
          return;
        this._orientation = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_NumberConverter), new object[] {true})]
    [GrapeCity.DataVisualization.Chart.Validator(typeof (GrapeCity.DataVisualization.Chart._NumberValidator), new object[] {true, 0})]
    public double? space
    {
      get => this._space;
      set
      {
        // validate runs before the comparison, so the value compared and stored is the one it
        // returns, not the raw input; its rules come from the _NumberValidator attribute above.
        value = this.validate<double?>(value);
        double? nullable1 = this._space;
        double? nullable2 = value;
        // The setter returns without storing only when both values match and both have or both
        // lack a value. For example, with an old null and a new 0, GetValueOrDefault gives 0 for
        // each, but HasValue differs, so 0 is stored. Two nulls return early.
        if ((nullable1.GetValueOrDefault() == nullable2.GetValueOrDefault() ? (nullable1.HasValue != nullable2.HasValue ? 1 : 0) : 1) == 0)
          return;
        this._space = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_MarginOptionConverter), new object[] {false})]
    public IMarginOption margin
    {
      get => this._margin;
      set
      {
        if (this._margin == value)
          return;
        this._margin = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_BooleanConverter), new object[] {true, true})]
    public bool showZoomResetButton
    {
      get => this._showZoomResetButton;
      set
      {
        if (this._showZoomResetButton == value)
          return;
        this._showZoomResetButton = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_BooleanConverter), new object[] {true, true})]
    public bool showZoomOutButton
    {
      get => this._showZoomOutButton;
      set
      {
        if (this._showZoomOutButton == value)
          return;
        this._showZoomOutButton = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_BooleanConverter), new object[] {true, true})]
    public bool showZoomInButton
    {
      get => this._showZoomInButton;
      set
      {
        if (this._showZoomInButton == value)
          return;
        this._showZoomInButton = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_BooleanConverter), new object[] {true, true})]
    public bool showButtons
    {
      get => this._showButtons;
      set
      {
        if (this._showButtons == value)
          return;
        this._showButtons = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_EnumConverter), new object[] {true, typeof (HAlign), HAlign.Right})]
    public HAlign hAlign
    {
      get => this._hAlign;
      set
      {
        if (this._hAlign == value)
          return;
        this._hAlign = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_EnumConverter), new object[] {true, typeof (VAlign), VAlign.Bottom})]
    public VAlign vAlign
    {
      get => this._vAlign;
      set
      {
        if (this._vAlign == value)
          return;
        this._vAlign = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_OptionConverter), new object[] {false, "_StyleOption"})]
    public IStyleOption style
    {
      get => this._style;
      set
      {
        if (this._style == value)
          return;
        // Null becomes a new _StyleOption, so, together with the constructor, style never reads as
        // null. The check above compares references, so assigning null while a style exists still
        // reaches this point.
        if (value == null)
          value = (IStyleOption) new _StyleOption();
        this._style = value;
      }
    }

    public _ZoomButtonOption(JsonElement? option = null, bool strictMode = false)
      : base((JsonElement?) null, strictMode)
    {
      this._space = new double?();
      this._hAlign = HAlign.Right;
      this._vAlign = VAlign.Bottom;
      this._style = (IStyleOption) new _StyleOption();
      this._showButtons = true;
      this._showZoomInButton = true;
      this._showZoomOutButton = true;
      this._showZoomResetButton = true;
      // margin is the only reference-typed option left null by default, while style gets an
      // instance.
      this._margin = (IMarginOption) null;
      this._orientation = GrapeCity.DataVisualization.Chart.Orientation.Vertical;
      JsonElement? nullable = option;
      if (!nullable.HasValue)
        return;
      // This runs after every default is assigned, so the defaults cannot overwrite what it reads
      // from option. Without an option the defaults stand.
      OptionSerializer.deserialize<_ZoomButtonOption>(this, nullable, (GrapeCity.DataVisualization.Chart.JsonSerializerSettings) null);
    }
  }
}
