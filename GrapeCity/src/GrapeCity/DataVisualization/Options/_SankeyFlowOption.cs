/*
 * Stores the display settings for a Sankey chart's flows: a base style, hover, selected and
 * unselected styles, a palette and a color mode. Each property is a plain field-backed value, and
 * only palette passes through validation when it is set. The constructor first sets every field to
 * its default and then, if a JSON element is given, lets OptionSerializer fill the properties from
 * it.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options;
public class _SankeyFlowOption : _Option, ISankeyFlowOption, IOption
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
			// The stored list is whatever validate returns, so reading palette back may give a
			// different object than the one assigned, and the comparison below uses that result.
			value = validate(value);
			if (_palette != value)
			{
				_palette = value;
			}
		}
	}

	private SankeyColorMode _colorMode;
	[JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(SankeyColorMode), SankeyColorMode.None })]
	public SankeyColorMode colorMode
	{
		get
		{
			return _colorMode;
		}
		set
		{
			if (_colorMode != value)
			{
				_colorMode = value;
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

	/// <summary>
	/// The base receives null instead of option, and the JSON is applied at the end, after the
	/// defaults below, so keys present in the JSON win and absent ones keep their defaults.
	/// </summary>
	public _SankeyFlowOption(JsonElement? option = null, bool strictMode = false)
		: base(null, strictMode)
	{
		_style = null;
		_palette = null;
		// None matches the default named in the colorMode converter attribute; palette here starts
		// as null, unlike on the node option.
		_colorMode = SankeyColorMode.None;
		_hoverStyle = null;
		_selectedStyle = null;
		_unselectedStyle = null;
		if (option.HasValue)
		{
			OptionSerializer.deserialize(this, option, null);
		}
	}
}
