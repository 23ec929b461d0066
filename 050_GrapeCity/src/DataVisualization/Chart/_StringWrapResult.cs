/*
 * Holds a wrap outcome, the produced lines and a flag, fixed at construction because both setters
 * are private.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;

    /// <summary>
    /// Stores the result of StringWrap.
    /// </summary>
    public class _StringWrapResult : IStringWrapResult
    {
        public _StringWrapResult(List<string> lines, bool canWrap)
        {
            // Stores the caller's list itself rather than a copy, so later changes to that list
            // show here.
            this.lines = lines;
            this.canWrap = canWrap;
        }
        public List<string> lines { get; private set; }

        public bool canWrap { get; private set; }
    }
}
