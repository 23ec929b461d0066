/*
 * Builds a method's argument array from the request's JSON body, matching each parameter name to a
 * key and converting the value to the parameter type.
 */
using System.Collections.Generic;
using System.Reflection;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal static class ParameterBinder
{
    public static object[] ParseArgs(this IRequestContext context, ParameterInfo[] parameters)
    {
        IDictionary<string, object> dictionary = context.ParseJson();
        object[] array = new object[parameters.Length];
        for (int i = 0; i < array.Length; i++)
        {
            ParameterInfo parameterInfo = parameters[i];
            // A parameter with no matching key keeps null, and so does every parameter when the
            // body parses to null.
            if (dictionary != null && dictionary.TryGetValue(parameterInfo.Name, out var value))
            {
                array[i] = ValueConverter.ConvertTo(value, parameterInfo.ParameterType);
            }
        }
        return array;
    }
}
