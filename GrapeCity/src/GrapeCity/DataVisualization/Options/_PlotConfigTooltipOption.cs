using GrapeCity.DataVisualization.Options;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options
{
/**
Description:
	Defines the properties for the tooltip window (the count of available properties varies for different plot configurations)
Definition of:
	api.maps.PlotConfiguration.tooltip
DevGuide Topic:
	plotConfiglet-tooltip
*/
public class _PlotConfigTooltipOption : _Option, IPlotConfigTooltipOption
{
	/// <summary>
	/// Fallback scope used by the constructor and whenever scope is set to null, empty or
	/// "Default".
	/// </summary>
	private const string DEF_scope = "DataPoint";
	
	/** @ignore */
	public _PlotConfigTooltipOption(JsonElement? option = default, bool strictMode = false) : base(null, strictMode)
	{
		this._scope = _PlotConfigTooltipOption.DEF_scope;
		this._template = null;
		this._style = new _StyleOption();
		this._textStyle = new _TextStyleOption();
		// Fields get their defaults before deserializing, so any property missing from the JSON
		// keeps its default, and present ones pass through the setters' normalization.
		if (option.HasValue)	OptionSerializer.deserialize(this, option);
	}
	
	private string _scope;
	
	/**
	Description:
		Sets the tooltip scope. The tooltip content for overlapping shapes can be DataPoint-based
		(tooltip is enabled for the shape directly under the cursor), or PlotLayer-based (shows the
		tooltip contents for all the shapes in the plot)
	Default:
		DataPoint
	Remarks:
		Possible values:
		- "DataPoint" - Tooltip of the data point closest to mouse cursor will be shown
		- "PlotLayer" - All data points at mouse cursor, sorted by area in ascending order
		"Default" is treated as "DataPoint".
	DevGuide Topic:
		plotConfiglet-tooltip
	DTS:
		gc.appui.chart.pconf.tooltip.scope
		gc.appui.chart.pconf.meter.tooltip.scope
	*/
	[JsonConverter(typeof(_StringConverter), true)]
	public string scope
	{
		get
		{
			return this._scope;
		}
		set
		{
			// Null or empty input resets scope to "DataPoint" instead of clearing it, so scope is
			// never null or empty after assignment.
			if (value == null || value == "")	value = _PlotConfigTooltipOption.DEF_scope;
			// "Default" is stored as "DataPoint", so the getter never returns "Default" and
			// comparisons need only check the canonical name.
			if (value == "Default")	value = _PlotConfigTooltipOption.DEF_scope;
			if (this._scope != value)
			{
				this._scope = value;
			}
		}
	}
	
	private string _template;
	
	/**
	Description:
		Gets or sets a template to apply to tooltips; the properties of a data point to be rendered
		should be enclosed in curly braces ({PropertyName}).
		 For example, {CategoryName}
	Remarks:
		When scope is PlotLayer, the tooltip will contain the same content for all data points, specified in this property as a template.
		
		When scope is DataPoint:
		1. if value is undefined, all property values associated with this data point will be displayed
		2. if value is specified, actual property values specified inside curly brackets are replaced and displayed in the tooltip
	DevGuide Topic:
		plotConfiglet-tooltip
	DTS:
		gc.appui.chart.pconf.tooltip.template
		gc.appui.chart.pconf.meter.tooltip.template
	*/
	[JsonConverter(typeof(_StringConverter), true)]
	public string template
	{
		get
		{
			return this._template;
		}
		set
		{
			// Unlike scope, template keeps null and empty values as given; a null template means
			// no template was set.
			if (this._template != value)
			{
				this._template = value;
			}
		}
	}
	
	private IStyleOption _style;
	
	/**
	Description:
		Customizes style of the tooltip
	DevGuide Topic:
		plotConfiglet-tooltip
	DTS:
		gc.appui.chart.pconf.tooltip.style
		gc.appui.chart.pconf.meter.tooltip.style
	*/
	[JsonConverter(typeof(_OptionConverter), false, "_StyleOption")]
	public IStyleOption style
	{
		get
		{
			return this._style;
		}
		set
		{
			// Assigning null creates a fresh default style, so callers can read style members
			// without a null check.
			if (value == null)	value = new _StyleOption();
			if (this._style != value)
			{
				this._style = value;
			}
		}
	}
	
	private ITextStyleOption _textStyle;
	
	/**
	Description:
		Customizes style of the text shown in the tooltip
	DevGuide Topic:
		plotConfiglet-tooltip
	DTS:
		gc.appui.chart.pconf.tooltip.textStyle
		gc.appui.chart.pconf.meter.tooltip.textStyle
	*/
	[JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
	public ITextStyleOption textStyle
	{
		get
		{
			return this._textStyle;
		}
		set
		{
			// Same rule as style: null becomes a new default text style, so textStyle is never
			// null.
			if (value == null)	value = new _TextStyleOption();
			if (this._textStyle != value)
			{
				this._textStyle = value;
			}
		}
	}
}	
}
