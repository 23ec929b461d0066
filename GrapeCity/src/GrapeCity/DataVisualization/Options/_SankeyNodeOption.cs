/*
 * Stores the settings for a Sankey chart's nodes: the same style, hover, selection and palette
 * properties as the flow option, plus nodeGap, padAngle, width and borderRadius. padAngle, width
 * and palette run their incoming values through validate before storing them, while the other
 * setters store the value as given. The constructor assigns a default to every field and then,
 * when a JSON element is supplied, deserializes it over those defaults.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options;
public class _SankeyNodeOption : _Option, ISankeyNodeOption, IOption
{
	private IDataPointStyleOption _style;
	[JsonConverter(typeof(_OptionConverter), new object[] { false, "_DataPointStyleOption" })]
	public IDataPointStyleOption style
	{
		get
		{
			return _style;
		}
		set
		{
			if (_style != value)
			{
				_style = value;
			}
		}
	}

	private List<IPaletteItemOption> _palette;
	[Validator(typeof(_PaletteItemOptionsValidator), new object[] { true, false })]
	[JsonConverter(typeof(_PaletteItemOptionsConverter), new object[] { true })]
	public List<IPaletteItemOption> palette
	{
		get
		{
			return _palette;
		}
		set
		{
			// Whatever validate returns is what gets stored and compared, so the list read back
			// may not be the caller's own object.
			value = validate(value);
			if (_palette != value)
			{
				_palette = value;
			}
		}
	}

	private IDataPointStyleOption _hoverStyle;
	[JsonConverter(typeof(_OptionConverter), new object[] { false, "_DataPointStyleOption" })]
	public IDataPointStyleOption hoverStyle
	{
		get
		{
			return _hoverStyle;
		}
		set
		{
			if (_hoverStyle != value)
			{
				_hoverStyle = value;
			}
		}
	}

	private ISelectionStyleOption _selectedStyle;
	[JsonConverter(typeof(_OptionConverter), new object[] { false, "_SelectionStyleOption" })]
	public ISelectionStyleOption selectedStyle
	{
		get
		{
			return _selectedStyle;
		}
		set
		{
			if (_selectedStyle != value)
			{
				_selectedStyle = value;
			}
		}
	}

	private ISelectionStyleOption _unselectedStyle;
	[JsonConverter(typeof(_OptionConverter), new object[] { false, "_SelectionStyleOption" })]
	public ISelectionStyleOption unselectedStyle
	{
		get
		{
			return _unselectedStyle;
		}
		set
		{
			if (_unselectedStyle != value)
			{
				_unselectedStyle = value;
			}
		}
	}

	private double _nodeGap;
	[JsonConverter(typeof(_NumberConverter), new object[] { true, 10 })]
	public double nodeGap
	{
		get
		{
			return _nodeGap;
		}
		set
		{
			if (_nodeGap != value)
			{
				_nodeGap = value;
			}
		}
	}

	private double _padAngle;
	[JsonConverter(typeof(_NumberConverter), new object[] { true, 1 })]
	[Validator(typeof(_NumberValidator), new object[] { true, 0, null, false })]
	public double padAngle
	{
		get
		{
			return _padAngle;
		}
		set
		{
			// The value is validated before the comparison, so an input that breaks the rule in
			// the attribute may be replaced rather than stored as given.
			value = validate(value);
			if (_padAngle != value)
			{
				_padAngle = value;
			}
		}
	}

	private double _width;
	[JsonConverter(typeof(_NumberConverter), new object[] { true, 20 })]
	[Validator(typeof(_SankeyNodeWidthValidator), new object[] { true })]
	public double width
	{
		get
		{
			return _width;
		}
		set
		{
			// Width follows the same rule, with checks defined by its own validator type.
			value = validate(value);
			if (_width != value)
			{
				_width = value;
			}
		}
	}

	private IBorderRadiusOption _borderRadius;
	[JsonConverter(typeof(_BorderRadiusOptionConverter), new object[] { false })]
	public IBorderRadiusOption borderRadius
	{
		get
		{
			return _borderRadius;
		}
		set
		{
			if (_borderRadius != value)
			{
				_borderRadius = value;
			}
		}
	}

	/// <summary>
	/// The base gets null so that deserialization happens only at the end of this constructor,
	/// after every default is in place.
	/// </summary>
	public _SankeyNodeOption(JsonElement? option = null, bool strictMode = false)
		: base(null, strictMode)
	{
		_style = null;
		// Unlike the flow option, palette starts as an empty list rather than null, so code
		// reading it right after construction gets a list.
		_palette = new List<IPaletteItemOption>();
		_hoverStyle = null;
		_selectedStyle = null;
		_unselectedStyle = null;
		// These defaults of 10, 1 and 20 mirror the numbers given to the converters on nodeGap,
		// padAngle and width; keep both places in step.
		_nodeGap = 10.0;
		_padAngle = 1.0;
		_width = 20.0;
		_borderRadius = null;
		// Deserialization runs last, so JSON keys overwrite the defaults above and missing keys
		// leave them unchanged.
		if (option.HasValue)
		{
			OptionSerializer.deserialize(this, option, null);
		}
	}
}
