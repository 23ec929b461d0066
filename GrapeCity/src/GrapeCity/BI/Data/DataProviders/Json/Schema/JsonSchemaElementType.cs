/*
 * Eight schema types, Null (0) through Datetime (7), serialized by System.Text.Json through
 * JsonSchemaElementTypeConverter; Datetime carries the EnumMember text "date-time" instead of its
 * member name.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;
namespace GrapeCity.BI.Data.DataProviders.Json.Schema
{
	[JsonConverter(typeof(JsonSchemaElementTypeConverter))]
	internal enum JsonSchemaElementType
	{
		Null,
		Object,
		Array,
		Boolean,
		Integer,
		Number,
		String,
		[EnumMember(Value = "date-time")]
		Datetime
	}
}
