/*
 * Turns a request's JSON body into an argument array for a method. Each parameter is matched by
 * name, and the value found is converted to that parameter's type.
 */
using System.Reflection;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// Defines methods that extend <see cref="IRequestContext"/>.
    /// </summary>
    internal static class ArgumentBinding
    {
        public static object[] ParseArgs(this IRequestContext req, ParameterInfo[] parameters)
        {
            var values = req.ParseJson();
            var res = new object[parameters.Length];

            for (int i = 0; i < res.Length; i++)
            {
                var p = parameters[i];
                // If there is no parsed body, or the body has no entry for the name, that slot
                // stays null instead of failing.
                if (values == null || !values.TryGetValue(p.Name, out var value))
                {
                    continue;
                }

                res[i] = value.ConvertTo(p.ParameterType);
            }

            return res;
        }
    }
}
