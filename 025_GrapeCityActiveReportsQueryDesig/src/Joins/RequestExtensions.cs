/*
 * Request and response helpers. They read a route value converted to a type, write plain text with
 * a status, write a value as enveloped JSON with status 200, and parse the request body as a JSON
 * object.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal static class RequestExtensions
{
    private static readonly JsonSerializer2 Serializer = new JsonSerializer2();

    public static T Param<T>(this IRequestContext context, string name)
    {
        object value = context.RouteData.Values[name];
        return (T)ValueConverter.ConvertTo(value, typeof(T));
    }

    public static void Text(this IRequestContext context, string text)
    {
        context.Text(text, HttpStatusCode.OK);
    }

    public static void Text(this IRequestContext context, string text, HttpStatusCode statusCode)
    {
        HttpContextAdapter httpContext = context.HttpContext;
        httpContext.Response.StatusCode = (int)statusCode;
        httpContext.Response.ContentType = "text/plain";
        httpContext.Response.Write(text);
    }

    public static void Json(this IRequestContext context, object value)
    {
        HttpContextAdapter httpContext = context.HttpContext;
        httpContext.Response.StatusCode = 200;
        httpContext.Response.ContentType = "application/json";
        // The value is wrapped in a JsonEnvelope before serialization, so clients receive the
        // envelope rather than the bare value.
        Serializer.Serialize(httpContext.Response.Output, new JsonEnvelope<object>(value));
    }

    public static IDictionary<string, object> ParseJson(this IRequestContext context)
    {
        using TextReader tr = new StreamReader(context.HttpContext.Request.InputStream);
        // The cast expects a JSON object at the top level; a null result passes through as null,
        // which ParseArgs tolerates.
        return (IDictionary<string, object>)JsonDeserializer.Deserialize(tr);
    }
}
