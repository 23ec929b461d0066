 /*
  * Converts JSON elements into typed chart options and option lists. Each converter checks the
  * JSON kind of the element (null, object, array or a primitive) and picks one branch for it.
  * Object bodies go to OptionSerializer.deserialize, which fills a newly constructed option
  * instance. Most converters pass shapes they don't expect to _processError with
  * ErrorCode.UnexpectedValue. The overlay converters also override canConvert so that an element
  * is accepted only when its string "type" property matches one exact name.
  * _DataValueTypesConverter reuses _DataValueTypeConverter for each item and passes on its own
  * strict mode.
  */
 using GrapeCity.DataVisualization.Chart;
 using GrapeCity.DataVisualization.TypeScript;
 using System;
 using System.Collections.Generic;
 using System.Text.Json;
 
 namespace GrapeCity.DataVisualization.Options
 {
     /// <summary>
     /// Overlay converter that claims only JSON objects whose "type" is
     /// "CumulativeMovingAverageTrendline".
     /// </summary>
     public class _CumulativeMovingAverageTrendlineOverlayOptionConverter : _OverlayOptionConverter
     {
         public _CumulativeMovingAverageTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode)
         {
         }
 
         /// <summary>
         /// Returns true only when the base check passes and "type" is present, is a string and
         /// equals the name exactly. The comparison is ordinal and case-sensitive, so
         /// "cumulativeMovingAverageTrendline" is rejected, and so is a missing or numeric "type".
         /// </summary>
         public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
         {
             if (!base.canConvert(typeToConvert, json, settings))
             {
                 return false;
             }
             if (_JsonElementUtility._hasProperty(json, "type"))
             {
                 var type = _JsonElementUtility._getProperty(json, "type");
 
                 if (_JsonElementUtility._isString(type))
                 {
                     return _JsonElementUtility._getAsString(type) == "CumulativeMovingAverageTrendline";
                 }
             }
             return false;
         }
 
         public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
         {
             if (_JsonElementUtility._isObject(json))
             {
                 // The result of deserialize is returned in place of the option object built here
                 // with (null, false).
                 return OptionSerializer.deserialize(new _CumulativeMovingAverageTrendlineOverlayOption(null, false), json, settings);
             }
             else if (_JsonElementUtility._isNull(json))
             {
                 return null;
             }
             else
             {
                 // Strings, numbers, booleans and arrays all end up here and yield null after
                 // being passed to _processError.
                 _processError(json, ErrorCode.UnexpectedValue);
                 return null;
             }
         }
     }
 
     /// <summary>
     /// Normalizes the data option setting to a list, so a lone object and an array of objects both
     /// become List&lt;IDataOption&gt;.
     /// </summary>
     public class _DataOptionsConverter : JsonConverter<List<IDataOption>>
     {
         public _DataOptionsConverter(bool strictMode) : base(strictMode)
         {
         }
 
         public override List<IDataOption> fromJson(JsonElement json, JsonSerializerSettings settings)
         {
             // Null becomes an empty list rather than null, so callers receive a list on this
             // path.
             if (_JsonElementUtility._isNull(json))
             {
                 return new List<IDataOption>();
             }
             else if (_JsonElementUtility._isObject(json))
             {
                 // A single object is wrapped in a one-element list: {…} gives [option].
                 var option = OptionSerializer.deserialize(new _DataOption(null, false), json, settings);
                 var ret = new List<IDataOption>();
                 TypeScript.ArrayExtension.push(ret, option);
                 return ret;
             }
             else if (_JsonElementUtility._isArray(json))
             {
                 var ret = new List<IDataOption>();
 
                 // Items are handled in array order. Only object items are deserialized and added,
                 // so [{a}, 5, {b}] adds two options, and the 5 is passed to _processError instead
                 // of being added.
                 foreach (var j in _JsonElementUtility._getAsArray(json))
                 {
                     if (_JsonElementUtility._isObject(j))
                     {
                         var option = OptionSerializer.deserialize(new _DataOption(null, false), j, settings);
                         TypeScript.ArrayExtension.push(ret, option);
                     }
                     else
                     {
                         _processError(j, ErrorCode.UnexpectedValue);
                     }
 
                 }
                 return ret;
             }
             else
             {
                 // A top-level scalar is passed to _processError, and the result is still an empty
                 // list, not null.
                 _processError(json, ErrorCode.UnexpectedValue);
                 return new List<IDataOption>();
             }
         }
     }
 
     public class _DataValueTypeConverter : JsonConverter<DataValueType>
     {
         public _DataValueTypeConverter(bool strictMode) : base(strictMode)
         {
         }
 
         /// <summary>
         /// Chooses the _toDataValueType overload from the JSON kind, testing boolean, then string,
         /// then number, then date. Null maps to null.
         /// </summary>
         public override DataValueType fromJson(JsonElement json, JsonSerializerSettings settings)
         {
             if (_JsonElementUtility._isNull(json))
             {
                 return null;
             }
             else if (_JsonElementUtility._isBoolean(json))
             {
                 return _DataValueTypeExtension._toDataValueType(_JsonElementUtility._getAsBoolean(json));
             }
             else if (_JsonElementUtility._isString(json))
             {
                 return _DataValueTypeExtension._toDataValueType(_JsonElementUtility._getAsString(json));
             }
             else if (_JsonElementUtility._isNumber(json))
             {
                 return _DataValueTypeExtension._toDataValueType(_JsonElementUtility._getAsDouble(json));
             }
             else if (_JsonElementUtility._isDate(json))
             {
                 return _DataValueTypeExtension._toDataValueType(_JsonElementUtility._getAsDate(json));
             }
             else
             {
                 // Arrays, objects and any other kinds are passed to _processError, and null is
                 // returned.
                 _processError(json, ErrorCode.UnexpectedValue);
                 return null;
             }
         }
     }
 
     public class _DataValueTypesConverter : JsonConverter<List<DataValueType>>
     {
         public _DataValueTypesConverter(bool strictMode) : base(strictMode)
         {
         }
 
         public override List<DataValueType> fromJson(JsonElement json, JsonSerializerSettings option)
         {
             // Null gives a list holding a single null entry, unlike _DataOptionsConverter, which
             // returns an empty list for null.
             if (_JsonElementUtility._isNull(json))
             {
                 return new List<DataValueType>() { null };
             }
             // Non-null input goes to _ArrayConverter._toArrayOption, with convertItem as the
             // conversion for each item.
             return _ArrayConverter._toArrayOption<DataValueType>(
                 json,
                 option,
                 null,
                 convertItem,
                 false
             );
         }
         /// <summary>
         /// A new _DataValueTypeConverter is built for each item with this converter's _strictMode,
         /// so every item follows the same strictness.
         /// </summary>
         private DataValueType convertItem(JsonElement json, Chart.JsonSerializerSettings settings)
         {
             return new _DataValueTypeConverter(_strictMode).fromJson(json, settings);
         }
     }
 
     public class _DateFormatsConverter : JsonConverter<List<string>>
     {
         public _DateFormatsConverter(bool strictMode) : base(strictMode)
         {
         }
 
         /// <summary>
         /// Null and true both give null, while false gives an empty list. Callers can therefore
         /// tell these two results apart.
         /// </summary>
         public override List<string> fromJson(JsonElement json, JsonSerializerSettings settings)
         {
             if (_JsonElementUtility._isNull(json))
             {
                 return null;
             }
             else if (_JsonElementUtility._isString(json))
             {
                 // A single string is wrapped as it is; the blank check used for array items is
                 // not applied here.
                 return new List<string>() { _JsonElementUtility._getAsString(json) };
             }
             else if (_JsonElementUtility._isBoolean(json))
             {
                 if (_JsonElementUtility._getAsBoolean(json))
                 {
                     return null;
                 }
                 else
                 {
                     return new List<string>();
                 }
             }
             else if (_JsonElementUtility._isArray(json))
             {
                 var ret = new List<string>();
                 // Keeps only string items whose trimmed length is above zero, and stores the
                 // untrimmed value. Non-string items are dropped without a call to _processError.
                 // For example, ["a", "  ", 3] gives ["a"].
                 foreach (var j in _JsonElementUtility._getAsArray(json))
                 {
                     if (_JsonElementUtility._isString(j))
                     {
                         var val = _JsonElementUtility._getAsString(j);
 
                         if (StringExtension.trim(val).Length > 0)
                         {
                             TypeScript.ArrayExtension.push(ret, val);
                         }
                     }
                     
                 }
                 return ret;
             }
             else
             {
                 // Numbers and objects are passed to _processError, and null is returned.
                 _processError(json, ErrorCode.UnexpectedValue);
                 return null;
             }
         }
     }
 
     /// <summary>
     /// Reads the connecting-line setting, which may be an object or a boolean.
     /// </summary>
     public class _EChartsDataLabelConnectingLineOptionConverter : _BaseOptionConverter<IBelrovanRadialPlotSmartDataLabelConnectingLineOption>
     {
         public _EChartsDataLabelConnectingLineOptionConverter(bool strictMode) : base(strictMode)
         {
         }
 
         /// <summary>
         /// An object is deserialized into a new _EChartsSmartDataLabelConnectingLineOption. A
         /// false value gives null.
         /// </summary>
         public override IBelrovanRadialPlotSmartDataLabelConnectingLineOption fromJson(JsonElement json, JsonSerializerSettings settings)
         {
             if (_JsonElementUtility._isObject(json))
             {
                 return OptionSerializer.deserialize(new _EChartsSmartDataLabelConnectingLineOption(null, false), json, settings);
             }
             else if (_JsonElementUtility._isBoolean(json))
             {
                 if (_JsonElementUtility._getAsBoolean(json))
                 {
                     // true produces an option with stroke null and strokeWidth 1. Strictness is
                     // settings.strictMode == true, so a null strictMode counts as non-strict.
                     return new _EChartsSmartDataLabelConnectingLineOption(null, settings.strictMode == true)
                     {
                         stroke = null,
                         strokeWidth = 1
                     };
                 }
                 else
                 {
                     return null;
                 }
             }
             else
             {
                 // Other kinds, including null, numbers and strings, return null without a call to
                 // _processError, unlike the other converters here.
                 return null;
             }
         }
     }
 
     /// <summary>
     /// Overlay converter that claims only JSON objects whose "type" is exactly "Ellipse",
     /// case-sensitive.
     /// </summary>
     public class _EllipseOverlayOptionConverter : _OverlayOptionConverter
     {
         public _EllipseOverlayOptionConverter(bool strictMode) : base(strictMode)
         {
         }
 
         /// <summary>
         /// Same gate as the trendline converter: base check first, then a string "type" equal to
         /// "Ellipse". A missing or non-string "type" gives false.
         /// </summary>
         public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
         {
             if (!base.canConvert(typeToConvert, json, settings))
             {
                 return false;
             }
             if (_JsonElementUtility._hasProperty(json, "type"))
             {
                 var type = _JsonElementUtility._getProperty(json, "type");
 
                 if (_JsonElementUtility._isString(type))
                 {
                     return _JsonElementUtility._getAsString(type) == "Ellipse";
                 }
             }
             return false;
         }
 
         public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
         {
             if (_JsonElementUtility._isObject(json))
             {
                 // An object is deserialized into a new _EllipseOverlayOption constructed with
                 // (null, false).
                 return OptionSerializer.deserialize(new _EllipseOverlayOption(null, false), json, settings);
             }
             else if (_JsonElementUtility._isNull(json))
             {
                 return null;
             }
             else
             {
                 // Any element that is neither an object nor null is passed to _processError, and
                 // null is returned.
                 _processError(json, ErrorCode.UnexpectedValue);
                 return null;
             }
         }
     }
 }
