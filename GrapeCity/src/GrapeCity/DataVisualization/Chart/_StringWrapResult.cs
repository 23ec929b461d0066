using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents result of a string wrapping.
    /// </summary>
    public class _StringWrapResult : IStringWrapResult
    {
        /// <summary>
        /// Constructs _StringWrapResult.
        /// </summary>
        /// <param name="lines">Lines.</param>
        /// <param name="canWrap">If string can wrap.</param>
        public _StringWrapResult(List<string> lines, bool canWrap)
        {
            // The list is stored as passed, not copied, so later changes the caller makes to it
            // show up in lines; a null list is kept as null.
            this.lines = lines;
            this.canWrap = canWrap;
        }

        /// <summary>
        /// Lines after wrapping.
        /// </summary>
        public List<string> lines 
        {
            // Setters are private, so both values stay as set by the constructor.
            get; private set;
        }

        /// <summary>
        /// If string can wrap.
        /// </summary>
        public bool canWrap
        {
            get; private set;
        }
    }
}
