/*
 * Cleans a list of palette item options before it is stored. A null list becomes the default list
 * or stays null, depending on the constructor flag. Null entries are dropped, and a non-Index
 * entry is skipped when an earlier kept Data entry has equal data. Index entries are always kept.
 * When the input holds no Index entry, the default Index entries built from the "Office" palette
 * colors are appended, so each non-null result carries index colors.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.DataVisualization.Chart
{
    public class _PaletteItemOptionsValidator : _BaseValidator<List<IPaletteItemOption>>
    {
        public _PaletteItemOptionsValidator(bool strictMode, bool nullCreateDefault = true) : base(strictMode)
        {
            _nullCreateDefault = nullCreateDefault;
        }

        private bool _nullCreateDefault;

        public override List<IPaletteItemOption> validate(List<IPaletteItemOption> paletteItemOptions, string propName, object instance)
        {
            if (paletteItemOptions == null)
            {
                if (_nullCreateDefault)
                    return _toDefaultPaletteItemOptions();
                else
                    return null;
            }
           
            var  result = new List<IPaletteItemOption>();
            // Set from the input entries before the duplicate check, although Index entries are
            // never skipped by that check anyway.
            var bHasIndex = false;
            foreach (var paletteItemOption in paletteItemOptions)
            {
                if (paletteItemOption == null)
                    continue;

                if (paletteItemOption.type == PaletteItemType.Index)
                {
                    bHasIndex = true;
                }

                if (_isNoChange(paletteItemOption, result))
                    continue;

                result.push(paletteItemOption);
            }
            // Example: input [Data x, Data x] keeps one Data x, finds no Index entry, and gets the
            // Office defaults appended after it.
            if (!bHasIndex)
            {
                result.push(_toDefaultPaletteItemOptions().toArray());
            }

            return result;
        }

        /// <summary>
        /// Builds one Index-type item per color returned for the "Office" palette, in the palette's
        /// order, converting each color string to a color option.
        /// </summary>
        private List<IPaletteItemOption> _toDefaultPaletteItemOptions()
        {
            var paletteItemOptions = new List<IPaletteItemOption>();
            var colors = PaletteColorUtility.getPaletteColors("Office");
            foreach (var color in colors)
            {
                var paletteItemOption = new _PaletteItemOption();
                paletteItemOption.type = PaletteItemType.Index;
                paletteItemOption.color = _ColorOptionConverter._toColorOptionFromString(color);
                paletteItemOptions.push(paletteItemOption);
            }
            return paletteItemOptions;
        }

        /// <summary>
        /// Returns true when the option would add nothing new. That happens only for a non-Index
        /// option whose data equals, under the data-value comparer, the data of a Data-type item
        /// already in the result. Non-Data items in the result are ignored.
        /// </summary>
        private bool _isNoChange(IPaletteItemOption paletteItemOption, List<IPaletteItemOption> paletteItemOptions)
        {
            if (paletteItemOption.type == PaletteItemType.Index)
                return false;

            foreach(var item in paletteItemOptions)
            {
                if (item.type != PaletteItemType.Data)
                    continue;
                if (!_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(item.data,paletteItemOption.data))
                    continue;
                return true;
            }

            return false;
        }

    }

}
