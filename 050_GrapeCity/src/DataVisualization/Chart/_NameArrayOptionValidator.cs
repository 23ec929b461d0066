/*
 * Normalizes a list of names by trimming each entry and then dropping null and empty ones.
 * Whitespace-only names therefore vanish, and [" a ", "", null] becomes ["a"]. A null list yields
 * an empty list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{

    public class _NameArrayOptionValidator : _BaseValidator<List<string>>
    {
        public _NameArrayOptionValidator(bool strictMode = true) : base(strictMode)
        {
        }

        public override List<string> validate(List<string> names, string propName, object instance)
        {
            if (names == null)
            {
                return new List<string>();
            }

            names = names.map(a => a == null ? null : a.trim());
            names = names.filter(a => a != "" && a != null);
            return names;
        }
    }
}
