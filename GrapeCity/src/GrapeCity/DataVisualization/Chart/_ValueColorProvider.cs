/*
 * Maps data values to colors through palette items, merging its own items with those of an
 * optional parent provider. The merged list is built once in the constructor and read by
 * _colorWithValue, which takes the first item whose data matches and converts its color; the list
 * is also exposed for child providers and comparers.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _ValueColorProvider : IValueColorProvider
	{
		public _ValueColorProvider(IValueColorProvider parentValueColorProvider, List<IPaletteItemOption> paletteItemOptions)
		{
			_colorWithValueOptions = this.JoinColorWithValueOptions(parentValueColorProvider, paletteItemOptions);
		}

		private IPaletteItemOption _FindByData(DataValueType data, List<IPaletteItemOption> ary)
		{
			foreach (var item in ary)
			{
				if (_OptionUtility._isDataEqualsConfigData(data, item.data))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Own items come first, and a parent item is appended only when no item with the same type
		/// and data (compared with ==) is already present, so own items win: own [Data x red] and
		/// parent [Data x blue, Data y green] give [x red, y green].
		/// </summary>
		private List<IPaletteItemOption> JoinColorWithValueOptions(IValueColorProvider parentColorWithValueProvider, List<IPaletteItemOption> colorWithValueOptions)
		{
			var result = new List<IPaletteItemOption>();
			foreach (var option in colorWithValueOptions)
			{
				// Data entries without data are dropped from both own and inherited options.
				if (option.type == PaletteItemType.Data &&
					option.data == null)
				{
					continue;
				}
				result.push(option);
			}
			if (parentColorWithValueProvider == null)
			{
				return result;
			}
			foreach (var option in parentColorWithValueProvider._colorWithValueOptions)
			{
				if (option.type == PaletteItemType.Data &&
					option.data == null)
				{
					continue;
				}
				if (_Util.find(result, pick => (pick.type == option.type) && (pick.data == option.data)) != null)
				{
					continue;
				}
				result.push(option);
			}
			return result;
		}

		private List<IPaletteItemOption> paletteItemOptions;
		public List<IPaletteItemOption> _colorWithValueOptions
		{
			get
			{
				return paletteItemOptions;
			}
			private set
			{
				paletteItemOptions = value;
			}
		}

		public IColor _colorWithValue(DataValueType data)
		{
			// The search stops at the first match, so list order decides which color applies; null
			// comes back when nothing matches.
			var paletteItemOption = this._FindByData(data, this._colorWithValueOptions);
			if (paletteItemOption != null)
			{
				return _OptionUtility._colorFromOption(paletteItemOption.color);
			}
			return null;
		}
	}
}
