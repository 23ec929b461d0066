/*
 * Parses date strings into Date objects. When no formats are set it uses the platform's date
 * parsing; otherwise it tries each format in order with a lazily built default date parser. That
 * parser is built once per instance, under a lock that all instances share.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DateStringParser : IDateStringParser
    {
        public static readonly _DateStringParser _dateStringParser;
        private readonly List<string> _formats;
        private readonly PluginCollection _pluginCollection;
        private IDateParser _parser;
        private static readonly object _syncRoot;
        public _DateStringParser(List<string> formats = null, PluginCollection pluginCollection = null)
        {
            // A null list selects platform parsing in _parseDate, and an empty list makes every
            // later parse return null.
            _formats = formats;
            this._pluginCollection = pluginCollection;
        }
        private IDateParser _defaultDateParser()
        {
            lock (_syncRoot)
            {
                // Checked again inside the lock, so concurrent first calls build only one parser
                // per instance.
                if (this._parser == null)
                {
                    var set = new List<IConfigPluginOption>();
                    this._parser = _BuildInDateParserBuilderCollection._defaultBuildInDateParserBuilders()._dateParser("Default", set, this._pluginCollection);
                }
                return this._parser;
            }
        }
        public Date _parseDate(string value)
        {
            if (value == null)
            {
                return null;
            }
            if (Functions.TypeOf((DataValueType)value) != "string")
            {
                return null;
            }
            if (_formats == null)
            {
                double? n = _NativeExtension._parseDateByPlatform(value);
                // A failed platform parse gives null, not an invalid Date.
                if (!n.HasValue)
                {
                    return null;
                }
                return new Date(n, (TimeZoneInfo)null);
            }
            // Reads the cached parser without locking, and falls back to the locked builder only
            // while it is unset.
            IDateParser parser = this._parser;
            if (parser == null)
            {
                parser = this._defaultDateParser();
            }
            if (parser == null)
            {
                return null;
            }
            foreach (string format in _formats)
            {
                Date result = parser.parse(value, format);
                // The first format whose result is non-null and not NaN wins, so later formats are
                // tried only after earlier ones fail.
                if (result != null && !Functions.isNaN(result.valueOf()))
                {
                    return result;
                }
            }
            return null;
        }
        static _DateStringParser()
        {
            _dateStringParser = new _DateStringParser();
            _syncRoot = new object();
        }
    }
}
