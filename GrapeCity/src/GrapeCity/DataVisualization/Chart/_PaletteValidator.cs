/*
 * Turns a list of color strings into a cleaned palette. A null list gives an empty list. Each
 * entry is trimmed, and null or blank entries are dropped. "none" is kept literally. An entry the
 * color utility cannot convert is reported and dropped. Every other entry is kept in its trimmed
 * text, not in converted form.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PaletteValidator : _BaseValidator<List<string>>
    {
        public _PaletteValidator(bool strictMode=true) : base(strictMode)
        {
        }

        public override List<string> validate(List<string> palette, string propName, object instance)
        {
            if (palette == null)
            {
                return new List<string>(); 
            }

            List<string> result = new List<string>();
            foreach (string element in palette)
            {
                var elementTrim = element?.trim();
                if (elementTrim == null || elementTrim == "")
                {
                    continue;
                }
                // "none" is matched before color conversion, so it is kept even if the converter
                // would reject it.
                if (elementTrim == "none")
                {
                    result.push("none");
                    continue;
                }
                if (_ColorUtility._toStringColor(elementTrim) == null)
                {
                    _processError(elementTrim, ErrorCode.UnexpectedNullValue);
                    continue;
                }
                result.push(elementTrim);    
            }
           
            return result;
        }

   
    }
}
