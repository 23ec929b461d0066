/*
 * Models pattern fills: a path string paired with a style, and a pattern color that combines a
 * background color with a list of such paths. Equality is by value: _PatternColor.equalsWith
 * compares the background through the shared color comparer, then the path lists through the array
 * comparer defined at the end. That array comparer is built on a single shared
 * _PatternWithStyleEqualityComparer instance.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents the path and its style.
    /// </summary>
    public class _PathWithStyle : IPathWithStyle
    {
        private IStyle _style;
        private string _content;

        public IStyle style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }

        public string content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        public _PathWithStyle(IStyle style, string content)
        {
            this.style = style;
            this.content = content;
        }

        /// <summary>
        /// A reference match returns true at once; otherwise the style goes through the shared
        /// style comparer and the content is compared by string value, so two null contents count
        /// as equal.
        /// </summary>
        public bool equalsWith(IPathWithStyle other)
        {
            if (other == null)
                return false;

            if (this == other)
                return true;

            if (!_StyleEqualityComparer._styleEqualityComparer._equalsWith(style, other.style))
                return false;

            if (content != other.content)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Represents the pattern fill. 
    /// </summary>
    public class _PatternColor : IPatternColor
    {
        public _PatternColor(IColor backgroundColor, List<IPathWithStyle> pattern)
        {
            // The type is fixed here and has a private setter, so it cannot change after
            // construction.
            this.type = ColorType.Pattern;

            this.backgroundColor = backgroundColor;
            // The list reference is kept as passed, so later changes the caller makes to that list
            // show through pattern and affect equalsWith.
            this.pattern = pattern;
        }

        #region IColor Members
        private ColorType _colorType;
        public ColorType type
        {
            get { return _colorType; }
            private set { _colorType = value; }
        }

        private IColor _backgroundColor;
        public IColor backgroundColor
        {
            get { return _backgroundColor; }
            private set { _backgroundColor = value; }
        }

        private List<IPathWithStyle> _pattern;
        public List<IPathWithStyle> pattern
        {
            get { return _pattern; }
            private set { _pattern = value; }
        }

        /// <summary>
        /// Only another _PatternColor can match. Any other IColor returns false, even one whose
        /// type is Pattern.
        /// </summary>
        public bool equalsWith(IColor other)
        {
            if (other == null)
                return false;

            if (this == other)
                return true;

            if (!(other is _PatternColor))
                return false;

            if (!_ColorEqualityComparer._colorEqualityComparer._equalsWith(this.backgroundColor, (other as _PatternColor).backgroundColor))
                return false;

            if (!_PatternWithStyleEqualityComparer._patternWithStyleArrayEqualityComparer._equalsWith(this.pattern, (other as _PatternColor).pattern))
                return false;

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Represents the pattern with style equality comparer.
    /// </summary>
    public class _PatternWithStyleEqualityComparer : _ObjectEqualityComparer<IPathWithStyle>
    {
        /// <summary>
        /// Shared instance, also used to build the array comparer below.
        /// </summary>
        public static readonly _PatternWithStyleEqualityComparer _patternWithStyleEqualityComparer = new _PatternWithStyleEqualityComparer();

        /// <summary>
        /// Compares two path lists using the item comparer above; _PatternColor.equalsWith relies
        /// on it.
        /// </summary>
        public static readonly _ArrayEqualityComparer<IPathWithStyle> _patternWithStyleArrayEqualityComparer = new _ArrayEqualityComparer<IPathWithStyle>(_patternWithStyleEqualityComparer);

        public _PatternWithStyleEqualityComparer()
        { }
    }
}
