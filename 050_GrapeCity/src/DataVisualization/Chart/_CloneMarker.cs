/*
 * Copy helpers for chart style options, each exposed as one static instance. Each _cloneOf builds
 * a new option object, copies the source's raw option through _setOption, then copies the typed
 * fields one by one. Nested options such as text decoration and colors go through their own clone
 * makers instead of being assigned directly, and a null nested option stays null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Options;

    public class _StrokeWidthOptionCloneMarker : ICloneMaker<IStrokeWidthOption>
    {
        public static readonly _StrokeWidthOptionCloneMarker _strokeWidthOptionCloneMarker = new _StrokeWidthOptionCloneMarker();

        public IStrokeWidthOption _cloneOf(IStrokeWidthOption other)
        {
            var _result = new _StrokeWidthOption(default(JsonElement?), false);

            _result._setOption(other.option());
            _result.left = other.left;
            _result.top = other.top;
            _result.right = other.right;
            _result.bottom = other.bottom;

            return _result;
        }
    }

    public class _TextDecorationOptionCloneMarker : ICloneMaker<ITextDecorationOption>
    {
        public static readonly _TextDecorationOptionCloneMarker _textDecorationOptionCloneMarker = new _TextDecorationOptionCloneMarker();

        public ITextDecorationOption _cloneOf(ITextDecorationOption other)
        {
            var _result = new _TextDecorationOption(default(JsonElement?), false);

            _result._setOption(other.option());
            // All three decoration flags are plain fields, so nothing here needs a nested clone.
            _result.overline = other.overline;
            _result.lineThrough = other.lineThrough;
            _result.underline = other.underline;

            return _result;
        }
    }

    public class _TextStyleOptionCloneMarker : ICloneMaker<ITextStyleOption>
    {
        public static readonly _TextStyleOptionCloneMarker _textStyleOptionCloneMarker = new _TextStyleOptionCloneMarker();

        public ITextStyleOption _cloneOf(ITextStyleOption other)
        {
            var _result = new _TextStyleOption(default(JsonElement?), false);

            _result._setOption(other.option());
            // Color is set only when the source has one; otherwise the new object keeps the color
            // it was built with.
            if (other.color != null)
            {
                _result._setColor(other.color);
            }

            _result._setOpacity(other.opacity);
            _result._setFontSize(other.fontSize);
            _result._setFontFamily(other.fontFamily);
            _result._setFontWeight(other.fontWeight);
            _result._setFontStyle(other.fontStyle);
            // Text decoration is itself an option object, so it goes through its own clone maker
            // instead of being shared with the source.
            _result._setTextDecoration(other.textDecoration == null ? null :
                _TextDecorationOptionCloneMarker._textDecorationOptionCloneMarker._cloneOf(other.textDecoration));
            _result._setOverflow(other.overflow);
            _result._setWritingMode(other.writingMode);
            _result._setAlignment(other.alignment);

            return _result;
        }
    }

    public class _ValueOptionCloneMarker : ICloneMaker<IValueOption>
    {
        public static readonly _ValueOptionCloneMarker _valueOptionCloneMarker = new _ValueOptionCloneMarker();

        public IValueOption _cloneOf(IValueOption other)
        {
            var _result = new _ValueOption(default(JsonElement?), false);

            _result._setOption(other.option());
            // Both value and type are copied, so the pair stays matched in the copy.
            _result.value = other.value;
            _result.type = other.type;

            return _result;
        }
    }

    public class _StyleOptionCloneMaker : ICloneMaker<IStyleOption>
    {
        public static readonly _StyleOptionCloneMaker _styleOptionCloneMaker = new _StyleOptionCloneMaker();

        public IStyleOption _cloneOf(IStyleOption other)
        {
            var _result = new _StyleOption(default(JsonElement?), false);

            _result._setOption(other.option());
            // Background, stroke and fill go through the color clone maker rather than being
            // assigned directly; null stays null.
            _result._setBackgroundColor(other.backgroundColor == null ? null :
                _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.backgroundColor));
            _result._setStroke(other.stroke == null ? null :
                _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.stroke));
            // Stroke width and dash array are handed over as they are, with no clone maker, unlike
            // the colors.
            _result._setStrokeWidth(other.strokeWidth);
            _result._setStrokeDasharray(other.strokeDasharray);
            _result._setFill(other.fill == null ? null :
                _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.fill));

            return _result;
        }
    }
}
