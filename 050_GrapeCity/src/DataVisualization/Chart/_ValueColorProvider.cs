/*
 * Looks up a color for a data value from palette items, merging the provider's own items with
 * those of an optional parent once, in the constructor. Its own items come first in the merged
 * list, so during lookup, where the first match wins, they override parent items with equal data.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;
	using System;
	using System.Collections.Generic;
	public class _ValueColorProvider : IValueColorProvider
	{
		private List<IPaletteItemOption> _colorWithValueOptionsValue;
		public _ValueColorProvider(IValueColorProvider parentValueColorProvider, List<IPaletteItemOption> paletteItemOptions)
		{
			this._colorWithValueOptions = this.MergeOptions(parentValueColorProvider, paletteItemOptions);
		}

		private IPaletteItemOption FindOption(DataValueType data, List<IPaletteItemOption> options)
		{
			foreach (IPaletteItemOption option in options)
			{
				// The match here uses _OptionUtility._isDataEqualsConfigData, not the
				// type-and-data test used while merging.
				if (_OptionUtility._isDataEqualsConfigData(data, option.data))
				{
					return option;
				}
			}

			return null;
		}

		private sealed class OptionMatcher
		{
			public IPaletteItemOption option;
			internal bool Matches(IPaletteItemOption other)
			{
				return other.type == this.option.type && other.data == this.option.data;
			}
		}

		private List<IPaletteItemOption> MergeOptions(IValueColorProvider parent, List<IPaletteItemOption> options)
		{
			List<IPaletteItemOption> output = new List<IPaletteItemOption>();
			foreach (IPaletteItemOption option in options)
			{
				// Drops items whose data is null and whose type is String, while a null-data item
				// of any other type is kept.
				if (option.data != null || option.type != DataValueType.String)
				{
					output.push(option);
				}
			}

			if (parent != null)
			{
				foreach (IPaletteItemOption parentOption in parent._colorWithValueOptions)
				{
					// Wraps the parent item so that its Matches method can serve as the search
					// predicate.
					OptionMatcher _closure = new OptionMatcher();
					_closure.option = parentOption;
					if (_closure.option.data != null || _closure.option.type != DataValueType.String)
					{
						// A parent item is added only when no item already in output has the same
						// type and data equal by ==.
						if (_Util.find<IPaletteItemOption>(output, new Predicate<IPaletteItemOption>(_closure.Matches)) == null)
						{
							output.push(_closure.option);
						}
					}
				}
			}

			return output;
		}

		public List<IPaletteItemOption> _colorWithValueOptions
		{
			 get
			{
				return _colorWithValueOptionsValue;
			}

			 private set
			{
				_colorWithValueOptionsValue = value;
			}

		}

		public IColor _colorWithValue(DataValueType data)
		{
			var option = this.FindOption(data, _colorWithValueOptions);
			if (option is object)
			{
				return _OptionUtility._colorFromOption(option.color);
			}

			// Null when no item matches the value.
			return null;
		}
	}
}
