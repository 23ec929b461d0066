/*
 * Turns data values and value objects into display text, and chooses which text converter to use.
 * The shared built-in converter formats through the supplied `IStringFormatting` when one is
 * given, and otherwise falls back to plain string conversion. The converter-builder collection is
 * a lazily created shared instance seeded with no built-in builders. `_textInfoConverter` passes
 * each yielded builder its own option, takes the first converter built, and falls back to the
 * shared built-in converter.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInTextInfoConverter : ITextInfoConverter
    {
        private static _BuildInTextInfoConverter _instance;

        /// <summary>
        /// Synchronized static access locks on the type, so concurrent first calls share one
        /// instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInTextInfoConverter _buildInTextInfoConverter()
        {
            if (_instance == null)
            {
                _instance = new _BuildInTextInfoConverter();
            }
            return _instance;
        }

        /// <summary>
        /// When a formatter is present and no format is given, the format is chosen from the
        /// value's kind. A number gets the default Number format, a date gets the default Date
        /// format, and any other kind keeps a null format. The formatter is then called with that
        /// format, the value and `formatType` unchanged.
        /// </summary>
        public string _convertDataValue(DataValueType value, string format, string formatType, IStringFormatting stringFormatting)
        {
            if (stringFormatting != null)
            {
                if (format == null && value != null)
                {
                    // Called on value only when it is not null; a null value keeps a null format.
                    if (value._isNumber())
                    {
                        format = stringFormatting.defaultFormat(DataType.Number, false);
                    }
                    else if (value._isDate())
                    {
                        format = stringFormatting.defaultFormat(DataType.Date, false);
                    }
                }
                return stringFormatting.format(format, value, formatType);
            }

            // Without a formatter, `formatType` and `format` are ignored. The value's own string
            // is returned, and a null value becomes an empty string.
            if (value != null)
            {
                return value.toString();
            }

            return "";
        }

        /// <summary>
        /// A non-null value formats itself with `format` and `formatType`. The formatter is used
        /// only when the value is null, and it is handed a null value. With neither, the result is
        /// an empty string.
        /// </summary>
        public string _convertValueInfo(IValue value, string format, string formatType, IStringFormatting stringFormatting)
        {
            if (value != null)
            {
                return value._toString(format, formatType);
            }
            else if (stringFormatting != null)
            {
                return stringFormatting.format(format, null, formatType);
            }
            else
            {
                return "";
            }
        }

    }



    public class _BuildInTextInfoConverterBuilderCollection : _BuildInObjectCollection<ITextInfoConverterBuilder>
    {
        private static _BuildInTextInfoConverterBuilderCollection _instance;
        public const string _pluginType = "TextInfoConverterBuilder";

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInTextInfoConverterBuilderCollection _defaultBuildInTextInfoConverterBuilders()
        {
            if (_instance == null)
            {
                // No built-in builders are listed, so any converter other than the fallback comes
                // from what `_objects` yields for the given options and collection.
                _instance = new _BuildInTextInfoConverterBuilderCollection(

                      new List<ITextInfoConverterBuilder>() {
                      }, _pluginType);
            }

            return _instance;
        }

        public _BuildInTextInfoConverterBuilderCollection(
            List<ITextInfoConverterBuilder> objects,
            string type
            ) : base(objects, type)
        {
        }


        /// <summary>
        /// Non-builder plugins map to null.
        /// </summary>
        protected override ITextInfoConverterBuilder _convert(IPlugin plugin)
        {
            if (plugin is ITextInfoConverterBuilder)
            {
                return plugin as ITextInfoConverterBuilder;
            }
            return null;
        }

        /// <summary>
        /// Each builder receives the option paired with it. The first non-null converter ends the
        /// search.
        /// </summary>
        public ITextInfoConverter _textInfoConverter(List<IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null)
        {
            ITextInfoConverter textInfoConverter = null;

            foreach (var builder in this._objects(pluginOptions, pluginCollection))
            {
                var newTextInfoConverter = builder.item._build(builder.option);
                if (newTextInfoConverter != null)
                {
                    textInfoConverter = newTextInfoConverter;
                    break;
                }
            }

            if (textInfoConverter != null)
            {
                return textInfoConverter;
            }

            // The caller always gets a converter: the shared built-in one when no builder produced
            // one.
            return _BuildInTextInfoConverter._buildInTextInfoConverter();
        }

    }
}
