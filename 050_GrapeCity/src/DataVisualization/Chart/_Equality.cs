/*
 * Gives styled path entries and pattern colors value-based equality. _PathWithStyle pairs a style
 * with a content string and equals another entry when the shared style comparer matches their
 * styles and the strings are equal. _PatternColor holds a background color and a list of styled
 * paths, both fixed at construction by private setters. It equals only another _PatternColor whose
 * background matches under the shared color comparer and whose pattern list matches under the
 * array comparer that _PatternWithStyleEqualityComparer builds from its own element comparer.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    //*_PathWithStyle.
    public class _PathWithStyle : IPathWithStyle, IEquatable<IPathWithStyle> {

        #region style

        private IStyle _style;

        public IStyle style {
            get {
                return _style;
            }
            set {
                _style = value;
            }
        }

        #endregion

        #region content

        private string _content;

        public string content {
            get {
                return _content;
            }
            set {
                _content = value;
            }
        }

        #endregion

        public _PathWithStyle(IStyle style, string content) {
            this.style = style;
            this.content = content;
        }

        #region equalsWith

        public bool equalsWith(IPathWithStyle other) {
            // Same instance returns true at once. No == operator is defined here, so this is a
            // reference check.
            if (this == other) {
                return true;
            } else if (other == null) {
                return false;
            } else {
                if (!_StyleEqualityComparer._styleEqualityComparer._equalsWith(style, other.style)) {
                    return false;
                }
                // String == compares by value, so two null contents count as equal.
                return content == other.content;
            }
        }

        #endregion

    }

    //*_PatternColor.
    public class _PatternColor : IPatternColor, IColor, IEquatable<IColor>{

        public _PatternColor(IColor backgroundColor, List<IPathWithStyle> pattern) {
            // Always Pattern, since the setter is private and nothing else assigns it.
            type = ColorType.Pattern;
            this.backgroundColor = backgroundColor;
            this.pattern = pattern;
        }

        #region type

        private ColorType _type;

        public ColorType type {
            get {
                return _type;
            }
            private set {
                _type = value;
            }
        }

        #endregion

        #region backgroundColor

        private IColor _backgroundColor;

        public IColor backgroundColor {
            get {
                return _backgroundColor;
            }
            private set {
                _backgroundColor = value;
            }
        }

        #endregion

        #region pattern

        private List<IPathWithStyle> _pattern;

        public List<IPathWithStyle> pattern {
            get {
                return _pattern;
            }
            private set {
                _pattern = value;
            }
        }

        #endregion

        #region equalsWith

        public bool equalsWith(IColor other) {
            if (this == other) {
                return true;
            } else if (other == null) {
                return false;
            } else if (!(other is _PatternColor)) {
                return false;
            } else {
                if(!_ColorEqualityComparer._colorEqualityComparer._equalsWith(this.backgroundColor, (other as _PatternColor).backgroundColor)) {
                    return false;
                }
                // Pattern lists are compared with the shared array comparer of styled paths, not
                // by list reference.
                return _PatternWithStyleEqualityComparer._patternWithStyleArrayEqualityComparer._equalsWith(this.pattern, (other as _PatternColor).pattern);
            }
        }

        #endregion

    }

    //*_PatternWithStyleEqualityComparer.
    public class _PatternWithStyleEqualityComparer : _ObjectEqualityComparer<IPathWithStyle> {

        public static readonly _PatternWithStyleEqualityComparer _patternWithStyleEqualityComparer;
        public static readonly _ArrayEqualityComparer<IPathWithStyle> _patternWithStyleArrayEqualityComparer;

        #region _PatternWithStyleEqualityComparer

        public _PatternWithStyleEqualityComparer() {
        }

        /// <summary>
        /// The element comparer must be created first because it is passed to the array comparer;
        /// in the other order the array comparer would receive null.
        /// </summary>
        static _PatternWithStyleEqualityComparer() {
            _patternWithStyleEqualityComparer = new _PatternWithStyleEqualityComparer();
            _patternWithStyleArrayEqualityComparer = new _ArrayEqualityComparer<IPathWithStyle>(_patternWithStyleEqualityComparer);
        }

        #endregion

    }
}
