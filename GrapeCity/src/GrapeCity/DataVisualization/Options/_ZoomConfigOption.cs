/*
 * Holds the chart's zoom settings: a zoom mode string, nullable switches for mouse-wheel and
 * double-click input, and a nested zoom-button option. The constructor leaves every field null and
 * deserializes option into the object only when one is given.
 */
#nullable disable
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
  public class _ZoomConfigOption : _Option, IZoomConfigOption, IOption
  {
    private string _zoomMode;
    private bool? _enableMouseWheel;
    private bool? _enableMouseDoubleClick;
    private IZoomButtonOption _zoomButtons;

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_StringConverter), new object[] {true})]
    public string zoomMode
    {
      get => this._zoomMode;
      set
      {
        // String != compares contents, so assigning an equal string from a different instance does
        // nothing.
        if (!(this._zoomMode != value))
          return;
        this._zoomMode = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_OptionConverter), new object[] {false, "_ZoomButtonOption"})]
    public IZoomButtonOption zoomButtons
    {
      get => this._zoomButtons;
      set
      {
        if (this._zoomButtons == value)
          return;
        this._zoomButtons = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_BooleanConverter), new object[] {true})]
    public bool? enableMouseDoubleClick
    {
      get
      {
        // An unset field reads as true, so callers never get null here. The stored null still
        // differs from an explicit true, because the setter compares the raw field.
        if (!this._enableMouseDoubleClick.HasValue)
          return new bool?(true);
        return this._enableMouseDoubleClick;
      }
      set
      {
        bool? nullable1 = this._enableMouseDoubleClick;
        bool? nullable2 = value;
        // Setting true on an unset field stores true, because the raw field is null even though
        // the getter already reports true.
        if ((nullable1.GetValueOrDefault() == nullable2.GetValueOrDefault() ? (nullable1.HasValue != nullable2.HasValue ? 1 : 0) : 1) == 0)
          return;
        this._enableMouseDoubleClick = value;
      }
    }

    [GrapeCity.DataVisualization.Chart.JsonConverter(typeof (_BooleanConverter), new object[] {true})]
    public bool? enableMouseWheel
    {
      get
      {
        if (!this._enableMouseWheel.HasValue)
          return new bool?(true);
        return this._enableMouseWheel;
      }
      set
      {
        bool? nullable1 = this._enableMouseWheel;
        bool? nullable2 = value;
        if ((nullable1.GetValueOrDefault() == nullable2.GetValueOrDefault() ? (nullable1.HasValue != nullable2.HasValue ? 1 : 0) : 1) == 0)
          return;
        this._enableMouseWheel = value;
      }
    }

    public _ZoomConfigOption(JsonElement? option = null, bool strictMode = false)
      : base((JsonElement?) null, strictMode)
    {
      this._enableMouseWheel = new bool?();
      this._enableMouseDoubleClick = new bool?();
      // Unlike style in _ZoomButtonOption, no default instance is built here; zoomButtons stays
      // null until a caller or option sets it.
      this._zoomButtons = (IZoomButtonOption) null;
      this._zoomMode = (string) null;
      JsonElement? nullable = option;
      if (!nullable.HasValue)
        return;
      OptionSerializer.deserialize<_ZoomConfigOption>(this, nullable, (GrapeCity.DataVisualization.Chart.JsonSerializerSettings) null);
    }
  }
}
