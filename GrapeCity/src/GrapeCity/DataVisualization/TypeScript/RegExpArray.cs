/*
 * Holds one exec result. The list items are the matched text, then each capture group (null when
 * unmatched); index is the match start within input, and input is the searched string.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.TypeScript
{
    public class RegExpArray : List<string>
    {
        private double indexValue;
        private string inputValue;

        public double index
        {
            get
            {
                return indexValue;
            }
            set
            {
                indexValue = value;
            }
        }
        public string input
        {
            get
            {
                return inputValue;
            }
            set
            {
                inputValue = value;
            }
        }
    }
}
