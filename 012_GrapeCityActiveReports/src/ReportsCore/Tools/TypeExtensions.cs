/*
 * Reads a public static member of a type by name through reflection.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
  /// <summary>
  /// Type Extensions
  /// </summary>
  internal static class TypeExtensions
  {
    /// <summary>
    /// A matching property is tried before a field. If neither exists, or its declared type is not
    /// assignable to T, default(T) is returned instead of an exception.
    /// </summary>
    public static T GetStaticVal<T>(this Type dataProviderFactoryType, string propFldName)
    {
      PropertyInfo prop = dataProviderFactoryType.GetProperty(propFldName
        , System.Reflection.BindingFlags.Public | BindingFlags.Static);
      if (prop != null)
      {
        if (typeof(T).IsAssignableFrom(prop.PropertyType))
          return (T)prop.GetValue(null, null);
      }

      FieldInfo fld = dataProviderFactoryType.GetField(propFldName, BindingFlags.Public | BindingFlags.Static);
      if (fld != null)
      {
        if (typeof(T).IsAssignableFrom(fld.FieldType))
          return (T)fld.GetValue(null);
      }

      return default(T);
    }
  }
}
