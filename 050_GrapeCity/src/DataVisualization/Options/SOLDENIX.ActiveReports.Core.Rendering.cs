namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Converts a PowerTrendline overlay option from JSON.
    /// </summary>
    public class _PowerTrendlineOverlayOptionConverter : GrapeCity.DataVisualization.Options._OverlayOptionConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="_PowerTrendlineOverlayOptionConverter"/> class.
        /// </summary>
        /// <param name="strictMode">Enable strict mode for deserialization.</param>
        public _PowerTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Determines whether this converter can convert the given JSON element.
        /// </summary>
        /// <param name="typeToConvert">Type to convert, expected to be IOverlayOption.</param>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>True, if this converter can convert the given JSON element; otherwise, false.</returns>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            // Declared outside the checks and only assigned once a "type" property is known to
            // exist, so it is never read while still default.
            var typeValue = default(System.Text.Json.JsonElement);
            // The base check must pass before the "type" property is inspected; it gates which
            // requested types this converter answers for.
            if (base.canConvert(typeToConvert, json, settings))
            {
                // Checking presence first avoids reading a missing property; an element without
                // "type" simply does not match.
                if (GrapeCity.DataVisualization.Chart._JsonElementUtility._hasProperty(json, "type"))
                {
                    typeValue = GrapeCity.DataVisualization.Chart._JsonElementUtility._getProperty(json, "type");
                    // The "type" value must be a JSON string and match exactly, including case; a
                    // non-string such as a number is not matched and is not reported as an error
                    // here.
                    if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isString(typeValue) && (GrapeCity.DataVisualization.Chart._JsonElementUtility._getAsString(typeValue) == "PowerTrendline"))
                    {
                        return true;
                    }
                }
            }

            // The default of bool is false, so every path that does not match ends in no match
            // rather than an error.
            return default;
        }

        /// <summary>
        /// Converts a JSON element to a IOverlayOption.
        /// </summary>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>Deserialized IOverlayOption.</returns>
        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            // A JSON null yields null quietly; only non-null, non-object values are reported.
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(new System.Nullable<System.Text.Json.JsonElement>(json)))
            {
                return null;
            }

            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
            {
                // The serializer fills a new, empty option from this element, so each call returns
                // its own instance.
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize<GrapeCity.DataVisualization.Options._PowerTrendlineOverlayOption>(new GrapeCity.DataVisualization.Options._PowerTrendlineOverlayOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
            }

            // Reached only for values that are neither null nor an object.
            _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);

            return null;
        }
    }

    /// <summary>
    /// Converts a Rectangle overlay option from JSON.
    /// </summary>
    public class _RectangleOverlayOptionConverter : GrapeCity.DataVisualization.Options._OverlayOptionConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="_RectangleOverlayOptionConverter"/> class.
        /// </summary>
        /// <param name="strictMode">Enable strict mode for deserialization.</param>
        public _RectangleOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Determines whether this converter can convert the given JSON element.
        /// </summary>
        /// <param name="typeToConvert">Type to convert, expected to be IOverlayOption.</param>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>True, if this converter can convert the given JSON element; otherwise, false.</returns>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            var typeValue = default(System.Text.Json.JsonElement);
            if (base.canConvert(typeToConvert, json, settings))
            {
                if (GrapeCity.DataVisualization.Chart._JsonElementUtility._hasProperty(json, "type"))
                {
                    typeValue = GrapeCity.DataVisualization.Chart._JsonElementUtility._getProperty(json, "type");
                    // The match is exact and case-sensitive; "rectangle" in lower case is not
                    // accepted.
                    if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isString(typeValue) && (GrapeCity.DataVisualization.Chart._JsonElementUtility._getAsString(typeValue) == "Rectangle"))
                    {
                        return true;
                    }
                }
            }

            // False when the base check fails, "type" is missing, not a string, or names another
            // overlay.
            return default;
        }

        /// <summary>
        /// Converts a JSON element to a IOverlayOption.
        /// </summary>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>Deserialized IOverlayOption.</returns>
        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(new System.Nullable<System.Text.Json.JsonElement>(json)))
            {
                return null;
            }

            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
            {
                // A new, empty option is filled from this element, so each result is a separate
                // instance.
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize<GrapeCity.DataVisualization.Options._RectangleOverlayOption>(new GrapeCity.DataVisualization.Options._RectangleOverlayOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
            }

            // Arrays and scalar values are reported as unexpected; null was already handled above.
            _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);

            return null;
        }
    }

    /// <summary>
    /// Converts a ReferenceBand overlay option from JSON.
    /// </summary>
    public class _ReferenceBandOverlayOptionConverter : GrapeCity.DataVisualization.Options._OverlayOptionConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="_ReferenceBandOverlayOptionConverter"/> class.
        /// </summary>
        /// <param name="strictMode">Enable strict mode for deserialization.</param>
        public _ReferenceBandOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Determines whether this converter can convert the given JSON element.
        /// </summary>
        /// <param name="typeToConvert">Type to convert, expected to be IOverlayOption.</param>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>True, if this converter can convert the given JSON element; otherwise, false.</returns>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            var typeValue = default(System.Text.Json.JsonElement);
            if (base.canConvert(typeToConvert, json, settings))
            {
                if (GrapeCity.DataVisualization.Chart._JsonElementUtility._hasProperty(json, "type"))
                {
                    typeValue = GrapeCity.DataVisualization.Chart._JsonElementUtility._getProperty(json, "type");
                    // Only the exact string "ReferenceBand" matches; "ReferenceLine" is handled by
                    // its own converter, so the two never both claim one element.
                    if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isString(typeValue) && (GrapeCity.DataVisualization.Chart._JsonElementUtility._getAsString(typeValue) == "ReferenceBand"))
                    {
                        return true;
                    }
                }
            }

            // False for every element that is not a ReferenceBand overlay.
            return default;
        }

        /// <summary>
        /// Converts a JSON element to a IOverlayOption.
        /// </summary>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>Deserialized IOverlayOption.</returns>
        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(new System.Nullable<System.Text.Json.JsonElement>(json)))
            {
                return null;
            }

            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
            {
                // A new, empty option is filled from this element on every call.
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize<GrapeCity.DataVisualization.Options._ReferenceBandOverlayOption>(new GrapeCity.DataVisualization.Options._ReferenceBandOverlayOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
            }

            // Non-object, non-null input is reported before null is returned.
            _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);

            return null;
        }
    }

    /// <summary>
    /// Converts a ReferenceLine overlay option from JSON.
    /// </summary>
    public class _ReferenceLineOverlayOptionConverter : GrapeCity.DataVisualization.Options._OverlayOptionConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="_ReferenceLineOverlayOptionConverter"/> class.
        /// </summary>
        /// <param name="strictMode">Enable strict mode for deserialization.</param>
        public _ReferenceLineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Determines whether this converter can convert the given JSON element.
        /// </summary>
        /// <param name="typeToConvert">Type to convert, expected to be IOverlayOption.</param>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>True, if this converter can convert the given JSON element; otherwise, false.</returns>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            var typeValue = default(System.Text.Json.JsonElement);
            if (base.canConvert(typeToConvert, json, settings))
            {
                if (GrapeCity.DataVisualization.Chart._JsonElementUtility._hasProperty(json, "type"))
                {
                    typeValue = GrapeCity.DataVisualization.Chart._JsonElementUtility._getProperty(json, "type");
                    // Only the exact string "ReferenceLine" matches, case included.
                    if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isString(typeValue) && (GrapeCity.DataVisualization.Chart._JsonElementUtility._getAsString(typeValue) == "ReferenceLine"))
                    {
                        return true;
                    }
                }
            }

            // False unless every check above passed.
            return default;
        }

        /// <summary>
        /// Converts a JSON element to a IOverlayOption.
        /// </summary>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>Deserialized IOverlayOption.</returns>
        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(new System.Nullable<System.Text.Json.JsonElement>(json)))
            {
                return null;
            }

            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
            {
                // A new, empty option is filled from this element on every call.
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize<GrapeCity.DataVisualization.Options._ReferenceLineOverlayOption>(new GrapeCity.DataVisualization.Options._ReferenceLineOverlayOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
            }

            // Non-object, non-null input is reported before null is returned.
            _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);

            return null;
        }
    }

    /// <summary>
    /// Converts a Sankey plot config option from JSON.
    /// </summary>
    public class _SankeyPlotConfigOptionConverter : GrapeCity.DataVisualization.Options._PlotConfigOptionConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="_SankeyPlotConfigOptionConverter"/> class.
        /// </summary>
        /// <param name="strictMode">Enable strict mode for deserialization.</param>
        public _SankeyPlotConfigOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Determines whether this converter can convert the given JSON element.
        /// </summary>
        /// <param name="typeToConvert">Type to convert, expected to be IPlotConfigOption.</param>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>True, if this converter can convert the given JSON element; otherwise, false.</returns>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            // The base check runs first, so a JSON object with "node" or "flow" is still rejected
            // when the base converter refuses the requested type.
            if (base.canConvert(typeToConvert, json, settings))
            {
                // Sankey settings carry no "type" discriminator, so the match is by shape: either
                // a "node" or a "flow" property is enough, and both need not be present.
                if (GrapeCity.DataVisualization.Chart._JsonElementUtility._hasProperty(json, "node") || GrapeCity.DataVisualization.Chart._JsonElementUtility._hasProperty(json, "flow"))
                {
                    return true;
                }
            }

            // False when the base check fails or neither "node" nor "flow" is present.
            return default;
        }

        /// <summary>
        /// Converts a JSON element to a IPlotConfigOption.
        /// </summary>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>Deserialized IPlotConfigOption.</returns>
        public override GrapeCity.DataVisualization.Options.IPlotConfigOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            // A JSON null is an accepted absent value and returns null without reporting an error,
            // unlike other non-object values.
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(new System.Nullable<System.Text.Json.JsonElement>(json)))
            {
                return null;
            }

            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
            {
                // A fresh option built with no JSON and false is filled in by the serializer from
                // this element, so no state is shared between calls.
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize<GrapeCity.DataVisualization.Options._SankeyPlotConfigOption>(new GrapeCity.DataVisualization.Options._SankeyPlotConfigOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
            }

            // Any non-null value that is not an object, such as a string, number or array, is
            // reported as an unexpected value before null is returned.
            _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);

            // Null is returned after the error report so callers see the same result as for JSON
            // null; whether the report also throws depends on the error handling set up for strict
            // mode.
            return null;
        }
    }

    /// <summary>
    /// Converts a SimpleMovingAverageTrendline overlay option from JSON.
    /// </summary>
    public class _SimpleMovingAverageTrendlineOverlayOptionConverter : GrapeCity.DataVisualization.Options._OverlayOptionConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="_SimpleMovingAverageTrendlineOverlayOptionConverter"/> class.
        /// </summary>
        /// <param name="strictMode">Enable strict mode for deserialization.</param>
        public _SimpleMovingAverageTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        /// <summary>
        /// Determines whether this converter can convert the given JSON element.
        /// </summary>
        /// <param name="typeToConvert">Type to convert, expected to be IOverlayOption.</param>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>True, if this converter can convert the given JSON element; otherwise, false.</returns>
        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            var typeValue = default(System.Text.Json.JsonElement);
            if (base.canConvert(typeToConvert, json, settings))
            {
                if (GrapeCity.DataVisualization.Chart._JsonElementUtility._hasProperty(json, "type"))
                {
                    typeValue = GrapeCity.DataVisualization.Chart._JsonElementUtility._getProperty(json, "type");
                    // The JSON discriminator here is "MovingAverageTrendline", not the class name;
                    // a "SimpleMovingAverageTrendline" type string is not matched by this
                    // converter.
                    if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isString(typeValue) && (GrapeCity.DataVisualization.Chart._JsonElementUtility._getAsString(typeValue) == "MovingAverageTrendline"))
                    {
                        return true;
                    }
                }
            }

            return default;
        }

        /// <summary>
        /// Converts a JSON element to a IOverlayOption.
        /// </summary>
        /// <param name="json">JSON element.</param>
        /// <param name="settings">JSON serialization settings.</param>
        /// <returns>Deserialized IOverlayOption.</returns>
        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(new System.Nullable<System.Text.Json.JsonElement>(json)))
            {
                return null;
            }

            // Only JSON objects are deserialized; other kinds fall through to the error report.
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
            {
                return GrapeCity.DataVisualization.Options.OptionSerializer.deserialize<GrapeCity.DataVisualization.Options._SimpleMovingAverageTrendlineOverlayOption>(new GrapeCity.DataVisualization.Options._SimpleMovingAverageTrendlineOverlayOption(default(System.Nullable<System.Text.Json.JsonElement>), false), new System.Nullable<System.Text.Json.JsonElement>(json), settings);
            }

            // Reached only for values that are neither null nor an object.
            _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);

            return null;
        }
    }
}
