/*
 * Cloners that copy option objects one field at a time: each creates the concrete option type,
 * copies the underlying option through _setOption, then copies the typed properties. The text
 * style and style cloners pass nested objects to the text decoration and color cloners, so those
 * nested parts are new objects, while other values are handed over as they are. Each cloner has no
 * fields and is used through its static shared instance.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 用于快速克隆<see cref="_StrokeWidthOption"/>的克隆器。
    /// </summary>
    public class _StrokeWidthOptionCloneMarker : ICloneMaker<Options.IStrokeWidthOption>
    {
        /// <summary>
        /// 克隆一个指定的对象。
        /// </summary>
        /// <param name="other">指定的对象。</param>
        /// <returns>克隆对象。</returns>
        public Options.IStrokeWidthOption _cloneOf(Options.IStrokeWidthOption other)
        {
            var o = new _StrokeWidthOption();
            // _setOption runs before the property copies, so the explicit values below are the
            // last writes to left, top, right and bottom.
            o._setOption(other.option());
            o.left = other.left;
            o.top = other.top;
            o.right = other.right;
            o.bottom = other.bottom;
            return o;
        }

        /// <summary>
        /// 获取<see cref="_StrokeWidthOptionCloneMarker"/>的静态实例。
        /// </summary>
        public static readonly _StrokeWidthOptionCloneMarker _strokeWidthOptionCloneMarker =
            new _StrokeWidthOptionCloneMarker();
    }

    /// <summary>
    /// 用于快速克隆<see cref="_TextDecorationOption"/>的克隆器。
    /// </summary>
    public class _TextDecorationOptionCloneMarker : ICloneMaker<Options.ITextDecorationOption>
    {
        /// <summary>
        /// 克隆一个指定的对象。
        /// </summary>
        /// <param name="other">指定的对象。</param>
        /// <returns>克隆对象。</returns>
        public Options.ITextDecorationOption _cloneOf(Options.ITextDecorationOption other)
        {
            var o = new _TextDecorationOption();
            // overline, lineThrough and underline are copied after _setOption, in the same order
            // of steps as the stroke width cloner.
            o._setOption(other.option());
            o.overline = other.overline;
            o.lineThrough = other.lineThrough;
            o.underline = other.underline;
            return o;
        }

        /// <summary>
        /// 获取<see cref="_TextDecorationOptionCloneMarker"/>的静态实例。
        /// </summary>
        public static readonly _TextDecorationOptionCloneMarker _textDecorationOptionCloneMarker =
            new _TextDecorationOptionCloneMarker();
    }

    /// <summary>
    /// 用于快速克隆<see cref="_TextStyleOption"/>的克隆器。
    /// </summary>
    public class _TextStyleOptionCloneMarker : ICloneMaker<Options.ITextStyleOption>
    {
        /// <summary>
        /// 克隆一个指定的对象。
        /// </summary>
        /// <param name="other">指定的对象。</param>
        /// <returns>克隆对象。</returns>
        public Options.ITextStyleOption _cloneOf(Options.ITextStyleOption other)
        {
            // Setters are used here, and each property is copied even when its value is null,
            // except color.
            var o = new _TextStyleOption();
            o._setOption(other.option());
            // Color is set only when the source has one, so a null color leaves the new object's
            // own color untouched instead of setting it to null.
            if (other.color != null)
                o._setColor(other.color);
            o._setOpacity(other.opacity);
            o._setFontSize(other.fontSize);
            o._setFontFamily(other.fontFamily);
            o._setFontWeight(other.fontWeight);
            o._setFontStyle(other.fontStyle);
            // The decoration is cloned through the text decoration cloner, so changing the clone's
            // decoration does not touch the source; a null decoration stays null.
            o._setTextDecoration(other.textDecoration == null ? null : _TextDecorationOptionCloneMarker._textDecorationOptionCloneMarker._cloneOf(other.textDecoration));
            o._setOverflow(other.overflow);
            o._setWritingMode(other.writingMode);
            o._setAlignment(other.alignment);
            return o;
        }

        /// <summary>
        /// 获取<see cref="_TextStyleOptionCloneMarker"/>的静态实例。
        /// </summary>
        public static readonly _TextStyleOptionCloneMarker _textStyleOptionCloneMarker =
            new _TextStyleOptionCloneMarker();
    }

    /// <summary>
    /// 用于快速克隆<see cref="_ValueOption"/>的克隆器。
    /// </summary>
    public class _ValueOptionCloneMarker : ICloneMaker<Options.IValueOption>
    {
        /// <summary>
        /// 克隆一个指定的对象。
        /// </summary>
        /// <param name="other">指定的对象。</param>
        /// <returns>克隆对象。</returns>
        public Options.IValueOption _cloneOf(Options.IValueOption other)
        {
            var o = new _ValueOption();
            o._setOption(other.option());
            // value and type are copied together, so the clone carries the same pair as the
            // source.
            o.value = other.value;
            o.type = other.type;
            return o;
        }

        /// <summary>
        /// 获取<see cref="_ValueOptionCloneMarker"/>的静态实例。
        /// </summary>
        public static readonly _ValueOptionCloneMarker _valueOptionCloneMarker = new _ValueOptionCloneMarker();
    }

    /// <summary>
    /// 用于快速克隆<see cref="_StyleOption"/>的克隆器。
    /// </summary>
    public class _StyleOptionCloneMaker : ICloneMaker<Options.IStyleOption>
    {
        /// <summary>
        /// 克隆一个指定的对象。
        /// </summary>
        /// <param name="other">指定的对象。</param>
        /// <returns>克隆对象。</returns>
        public Options.IStyleOption _cloneOf(Options.IStyleOption other)
        {
            var o = new _StyleOption();
            o._setOption(other.option());
            // Each color part is cloned separately, and a missing one is set to null on the clone.
            o._setBackgroundColor(other.backgroundColor == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.backgroundColor));
            o._setStroke(other.stroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.stroke));
            // Stroke width and dash array are passed directly rather than through
            // _strokeWidthOptionCloneMarker, so the clone refers to the same values the source
            // returns.
            o._setStrokeWidth(other.strokeWidth);
            o._setStrokeDasharray(other.strokeDasharray);
            o._setFill(other.fill == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.fill));
            return o;
        }

        /// <summary>
        /// 获取<see cref="_StyleOptionCloneMaker"/>的静态实例。
        /// </summary>
        public static readonly _StyleOptionCloneMaker _styleOptionCloneMaker = new _StyleOptionCloneMaker();
    }
}
