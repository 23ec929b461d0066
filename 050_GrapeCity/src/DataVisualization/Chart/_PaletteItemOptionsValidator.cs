/*
 * Filters a list of palette item options and adds the built-in "Office" palette where no Index
 * item remains. Null input yields null or the default palette, depending on nullCreateDefault.
 * Entries are checked in input order. Nulls are dropped, and each non-Index entry is compared by
 * _checkDataPalette against the Data items already accepted, so the first of two matching entries
 * is kept. If no accepted entry has type Index, the default Index colors are appended after the
 * user's entries.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PaletteItemOptionsValidator : _BaseValidator<List<IPaletteItemOption>>
	{
		bool _nullCreateDefault;

		public _PaletteItemOptionsValidator(bool strictMode, bool nullCreateDefault = true) : base(strictMode)
		{
			_nullCreateDefault = nullCreateDefault;
		}

		public override List<IPaletteItemOption> validate(List<IPaletteItemOption> paletteItemOptions, string propName, object instance)
		{
			if (paletteItemOptions == null)
			{
				if (!_nullCreateDefault)
				{
					return null;
				}
				return _getDefaultPalette();
			}

			List<IPaletteItemOption> validatedPaletteItemOptions = new List<IPaletteItemOption>();
			bool strictPalette = false;

			using (var e = paletteItemOptions.GetEnumerator())
			{
				while (true)
				{
					IPaletteItemOption paletteItemOption;
					if (e.MoveNext())
					{
						paletteItemOption = e.Current;
					}
					else
					{
						break;
					}

					// Items rejected here are dropped without reporting any error.
					if (paletteItemOption == null || _checkDataPalette(paletteItemOption, validatedPaletteItemOptions) == false)
					{
						continue;
					}

					validatedPaletteItemOptions.push(paletteItemOption);

					// Any accepted Index item counts as a complete palette and stops the defaults
					// being appended.
					if (paletteItemOption.type == PaletteItemType.Index)
					{
						strictPalette = true;
					}
				}
			}

			if (!strictPalette)
			{
				// Appends every default item after the user's entries. For example, input [Data A,
				// Data A] gives [Data A, then one Index item per Office color].
				validatedPaletteItemOptions.push(_getDefaultPalette().toArray());
			}

			return validatedPaletteItemOptions;
		}

		/// <summary>
		/// Builds one Index item per color that getPaletteColors returns for "Office", keeping that
		/// order.
		/// </summary>
		private List<IPaletteItemOption> _getDefaultPalette()
		{
			List<IPaletteItemOption> defaultPaletteItemOptions = new List<IPaletteItemOption>();
			List<string> colors = PaletteColorUtility.getPaletteColors("Office");

			foreach (var newColor in colors)
			{
				var paletteItemOption = new _PaletteItemOption(null, false);

				paletteItemOption.type = PaletteItemType.Index;
				paletteItemOption.color = _ColorOptionConverter._toColorOptionFromString(newColor, null);

				defaultPaletteItemOptions.push(paletteItemOption);
			}

			return defaultPaletteItemOptions;
		}

		private bool _checkDataPalette(IPaletteItemOption newPaletteItemOption, List<IPaletteItemOption> validatedPaletteItemOptions)
		{
			// Index candidates are never treated as duplicates. Other candidates are compared only
			// with accepted Data items, by the data value comparer.
			if (newPaletteItemOption.type != PaletteItemType.Index)
			{
				using (var e = validatedPaletteItemOptions.GetEnumerator())
				{
					while (true)
					{
						IPaletteItemOption validatedPaletteItemOption;
						if (e.MoveNext())
						{
							validatedPaletteItemOption = e.Current;
						}
						else
						{
							break;
						}

						if (validatedPaletteItemOption.type == PaletteItemType.Data && _DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(validatedPaletteItemOption.data, newPaletteItemOption.data))
						{
							return false;
						}
					}
				}
			}

			return true;
		}
	}
}
