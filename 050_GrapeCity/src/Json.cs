/*
 * Wraps System.Text.Json JsonElement in static kind checks and typed getters, so the chart code
 * never reads ValueKind directly. Each _is method compares ValueKind against the JSON kinds.
 * _isBoolean is true only for True or False. Most getters run the matching check first and throw
 * RuntimeError with ErrorCode.InvalidArgument, so a wrong kind surfaces as that error before the
 * JsonElement method is called. Property reads go through _hasProperty, and the enumerate methods
 * pass each element to a caller's callback with its index or property name. No state is kept
 * between calls.
 */
using GrapeCity.DataVisualization.TypeScript; using System.Text.Json; using System.Collections.Generic; namespace GrapeCity.DataVisualization.Chart{public class _JsonElementUtility{ public static bool _isBoolean(JsonElement json)
{if(System.Object.Equals(json.ValueKind,JsonValueKind.Undefined) || System.Object.Equals(json.ValueKind,JsonValueKind.Null) || System.Object.Equals(json.ValueKind,JsonValueKind.Object) || System.Object.Equals(json.ValueKind,JsonValueKind.Array) || System.Object.Equals(json.ValueKind,JsonValueKind.String) || System.Object.Equals(json.ValueKind,JsonValueKind.Number)){return json.ValueKind==JsonValueKind.True || json.ValueKind==JsonValueKind.False;}

 else {return true;}}

 /// <summary>
 /// The condition lists every kind except Number, so only Number reaches the true branch.
 /// </summary>
 public static bool _isNumber(JsonElement json)
{if(System.Object.Equals(json.ValueKind,JsonValueKind.Undefined) || System.Object.Equals(json.ValueKind,JsonValueKind.True) || System.Object.Equals(json.ValueKind,JsonValueKind.False) || System.Object.Equals(json.ValueKind,JsonValueKind.Null) || System.Object.Equals(json.ValueKind,JsonValueKind.Object) || System.Object.Equals(json.ValueKind,JsonValueKind.Array) || System.Object.Equals(json.ValueKind,JsonValueKind.String)){return false;}

 else {return true;}}

 public static bool _isString(JsonElement json)
{if(System.Object.Equals(json.ValueKind,JsonValueKind.Undefined) || System.Object.Equals(json.ValueKind,JsonValueKind.True) || System.Object.Equals(json.ValueKind,JsonValueKind.False) || System.Object.Equals(json.ValueKind,JsonValueKind.Null) || System.Object.Equals(json.ValueKind,JsonValueKind.Object) || System.Object.Equals(json.ValueKind,JsonValueKind.Array) || System.Object.Equals(json.ValueKind,JsonValueKind.Number)){return false;}

 else {return true;}}

 public static bool _isDate(JsonElement json)
{if(System.Object.Equals(json.ValueKind,JsonValueKind.Undefined) || System.Object.Equals(json.ValueKind,JsonValueKind.True) || System.Object.Equals(json.ValueKind,JsonValueKind.False) || System.Object.Equals(json.ValueKind,JsonValueKind.Null) || System.Object.Equals(json.ValueKind,JsonValueKind.Object) || System.Object.Equals(json.ValueKind,JsonValueKind.Array) || System.Object.Equals(json.ValueKind,JsonValueKind.Number)){return false;}

 else {return false;}}

 public static bool _isObject(JsonElement json)
{if(System.Object.Equals(json.ValueKind,JsonValueKind.Undefined) || System.Object.Equals(json.ValueKind,JsonValueKind.True) || System.Object.Equals(json.ValueKind,JsonValueKind.False) || System.Object.Equals(json.ValueKind,JsonValueKind.Null) || System.Object.Equals(json.ValueKind,JsonValueKind.Array) || System.Object.Equals(json.ValueKind,JsonValueKind.String) || System.Object.Equals(json.ValueKind,JsonValueKind.Number)){return false;}

 else {return json.ValueKind==JsonValueKind.Object;}}

 public static bool _isArray(JsonElement json)
{if(System.Object.Equals(json.ValueKind,JsonValueKind.Undefined) || System.Object.Equals(json.ValueKind,JsonValueKind.True) || System.Object.Equals(json.ValueKind,JsonValueKind.False) || System.Object.Equals(json.ValueKind,JsonValueKind.Null) || System.Object.Equals(json.ValueKind,JsonValueKind.Object) || System.Object.Equals(json.ValueKind,JsonValueKind.String) || System.Object.Equals(json.ValueKind,JsonValueKind.Number)){return false;}

 else {return json.ValueKind==JsonValueKind.Array;}}

 /// <summary>
 /// A missing Nullable value counts as null. A default JsonElement (Undefined) gives false, so only
 /// an explicit JSON null gives true.
 /// </summary>
 public static bool _isNull(JsonElement? json)
{if(json!=null){if(System.Object.Equals(json.Value.ValueKind,JsonValueKind.Undefined) || System.Object.Equals(json.Value.ValueKind,JsonValueKind.True) || System.Object.Equals(json.Value.ValueKind,JsonValueKind.False) || System.Object.Equals(json.Value.ValueKind,JsonValueKind.Number) || System.Object.Equals(json.Value.ValueKind,JsonValueKind.Object) || System.Object.Equals(json.Value.ValueKind,JsonValueKind.Array) || System.Object.Equals(json.Value.ValueKind,JsonValueKind.String)){return false;}

 else {return json.Value.ValueKind==JsonValueKind.Null;}}
 // Reached only when json has no value.
 return true;}

 /// <summary>
 /// True only for an object with no properties: {} gives true, while [] and any scalar give false.
 /// </summary>
 public static bool _isEmpty(JsonElement json)
{{if(_isObject(json)){foreach(var prop in json.EnumerateObject())return false;
 return true;}}
 return false;}

 public static double _getAsDouble(JsonElement json)
{if(!(_isNumber(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 return json.GetDouble();}

 public static int _getAsInt(JsonElement json)
{if(!(_isNumber(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 // Passing _isNumber does not ensure an Int32. GetInt32 throws FormatException for numbers such as
 // 2.5 or 3000000000.
 return json.GetInt32();}

 public static string _getAsString(JsonElement json)
{if(!(_isString(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 return json.GetString();}

 public static bool _getAsBoolean(JsonElement json)
{if(!(_isBoolean(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 return json.GetBoolean();}

 public static Date _getAsDate(JsonElement json)
{return null;}

 public static List<JsonElement> _getAsArray(JsonElement json)
{if(!(_isArray(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 // Capacity is taken from the array length, so the list does not have to grow while items are
 // added.
 var newArr= new List<JsonElement>(json.GetArrayLength());
 foreach(var item in json.EnumerateArray())newArr.push(item);
 return newArr;}

 public static int _getLength(JsonElement json)
{if(!(_isArray(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 return json.GetArrayLength();}

 public static JsonElement _getAt(JsonElement json, int index)
{if(!(_isArray(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 // Only the kind is checked here; the index is passed to the indexer unchecked.
 return json[index];}

 public static JsonElement _getProperty(JsonElement json, string propName)
{if(!(_hasProperty(json,propName))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 return json.GetProperty(propName);}

 public static bool _hasProperty(JsonElement json, string propName)
{if(!(_isObject(json))){return false;}
 JsonElement prop;return json.TryGetProperty(propName,out prop);}

 public static void _enumerateArray(JsonElement json, EnumerateArrayCallback<JsonElement> callback)
{if(!(_isArray(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 // The index is zero-based and increases after each call: for [a, b] the callback gets (a, 0),
 // then (b, 1).
 if(callback!=null){int i=0;foreach(var item in json.EnumerateArray())callback(item,i++);}

 else {return;}}

 public static void _enumerateObject(JsonElement json, EnumerateObjectCallback<JsonElement> callback)
{if(!(_isObject(json))){throw new RuntimeError(ErrorCode.InvalidArgument);}
 // The callback gets the value first and the name second, in the order the properties appear in
 // the JSON.
 if(callback!=null){foreach(var item in json.EnumerateObject())callback(item.Value,item.Name);}

 return;}
}
}
