/*
 * Reads a table's border-collapse and border-spacing settings from a CSS declaration once, at
 * construction. It keeps them as a flag for separate borders plus horizontal and vertical spacing,
 * which later code can read or overwrite.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal struct TableBorderSpacing
    {
        private bool separate;
        private float horizontalSpacing;
        private float verticalSpacing;

        internal TableBorderSpacing(ICssStyleDeclaration declaration)
        {
            string collapse = declaration.GetPropertyValue("border-collapse");
            // Any value other than "collapse" in any letter case, including a missing value, sets
            // the flag, so borders count as separate by default.
            separate = !"collapse".Equals(collapse, StringComparison.InvariantCultureIgnoreCase);
            horizontalSpacing = 0f;
            ICssValue horizontalValue = declaration.GetPropertyCssValue("border-spacing-horizontal");
            // Only length values are used; any other value type or an absent property leaves the
            // spacing at 0, and a negative length such as -2 is clamped to 0.
            if (horizontalValue != null && horizontalValue is CssLengthValue)
            {
                horizontalSpacing = ((CssNumericValue)(object)horizontalValue).GetAbsoluteValue();
                if (horizontalSpacing < 0f)
                {
                    horizontalSpacing = 0f;
                }
            }
            verticalSpacing = 0f;
            ICssValue verticalValue = declaration.GetPropertyCssValue("border-spacing-vertical");
            if (verticalValue != null && verticalValue is CssLengthValue)
            {
                verticalSpacing = ((CssNumericValue)(object)verticalValue).GetAbsoluteValue();
                if (verticalSpacing < 0f)
                {
                    verticalSpacing = 0f;
                }
            }
        }

        internal float HorizontalSpacing
        {
            get
            {
                return horizontalSpacing;
            }
            // The setters store values exactly as given, without the clamping to 0 that the
            // constructor applies.
            set
            {
                horizontalSpacing = value;
            }
        }

        internal float VerticalSpacing
        {
            get
            {
                return verticalSpacing;
            }
            set
            {
                verticalSpacing = value;
            }
        }

        internal bool IsCollapsed
        {
            get
            {
                return separate;
            }
            set
            {
                separate = value;
            }
        }

        public override string ToString()
        {
            if (!separate)
            {
                return "Collapse";
            }
            return "Separate,Vertical:" + verticalSpacing + ", Horizontal:" + horizontalSpacing;
        }
    }
}
