/*
 * Holds the label settings of a reference line overlay: the text, whether it is shown, its
 * position, its text style and its box style. The constructor sets the defaults, which are no
 * text, shown, top-left position and new style objects. It then lets OptionSerializer apply an
 * optional JSON element over them. The two style setters accept only the concrete option classes,
 * so the stored styles are never null and always of those types.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _ReferenceLineLabelOption : _Option, IOverlayLabelOption
    {
        private string _text;
        private bool _display;
        private OverlayLabelPosition _position;
        private ITextStyleOption _textStyle;
        private IStyleOption _style;

        [JsonConverter(typeof(_OptionConverter), new object[]{false, "_StyleOption"})]
        public IStyleOption style
        {
          get
          {
            return this._style;
          }
          set
          {
            // Null becomes a new _StyleOption; an object of any other IStyleOption type is ignored
            // and the old style stays.
            switch (value)
            {
              case null:
                value = new _StyleOption();
                break;
              case _StyleOption _:
                break;
              default:
                return;
            }
            if (this._style == value)
              return;
            this._style = value;
          }
        }

        [JsonConverter(typeof(_StringConverter), new object[]{false})]
        public string text
        {
          get
          {
            return this._text;
          }
          set
          {
            // String inequality compares by value, so assigning equal text, or null when the text
            // is already null, does nothing.
            if (!(value != this._text))
              return;
            this._text = value;
          }
        }

        [JsonConverter(typeof(_BooleanConverter), new object[]
        {
          false,
          true
        })]
        public bool display
        {
          get
          {
            return this._display;
          }
          set
          {
            if (this._display == value)
              return;
            this._display = value;
          }
        }

        [JsonConverter(typeof(_EnumConverter), new object[]
        {
          true,
          typeof (OverlayLabelPosition),
          OverlayLabelPosition.TopLeft
        })]
        public OverlayLabelPosition position
        {
          get
          {
            return this._position;
          }
          set
          {
            if (value == this._position)
              return;
            this._position = value;
          }
        }

        [JsonConverter(typeof(_OptionConverter), new object[]
        {
          false,
          "_TextStyleOption"
        })]
        public ITextStyleOption textStyle
        {
          get
          {
            return this._textStyle;
          }
          set
          {
            // Same rule as style: null becomes a default _TextStyleOption and foreign
            // implementations are ignored.
            switch (value)
            {
              case null:
                value = new _TextStyleOption();
                break;
              case _TextStyleOption _:
                break;
              default:
                return;
            }
            if (this._textStyle == value)
              return;
            this._textStyle = value;
          }
        }

        public _ReferenceLineLabelOption(JsonElement? option = null, bool strictMode = false)
          : base(new JsonElement?(), strictMode)
        {
          this._text = null;
          this._position = OverlayLabelPosition.TopLeft;
          // Labels are visible unless the option sets display to false.
          this._display = true;
          this._textStyle = new _TextStyleOption();
          this._style = new _StyleOption();
          if (option.HasValue)
            OptionSerializer.deserialize<_ReferenceLineLabelOption>(this, option);
        }
    }
}
