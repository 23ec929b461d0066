using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering
{
  /// <summary>
  /// Defines various methods used to extract values for custom properties.
  /// </summary>
  public static class CustomReportItemExtension
  {
    /// <summary>
    /// Returns the custom property of this <b>CustomReportItem</b> as a string.
    /// </summary>
    /// <param name="reportItem"></param>
    /// <param name="propertyName">The name of the custom property to be searched for.</param>
    /// <returns>String representation of value or empty string if propertyName value could not be converted to String.</returns>
    /// <remarks>
    /// If a report item is null then <b>NullReferenceException</b> is generated.
    /// </remarks>
    public static string GetCustomPropertyAsString(this CustomReportItem reportItem, string propertyName)
    {
      // A missing name yields null here rather than throwing, so every getter below falls back on
      // the null check.
      CustomPropertyDefinition propDef = reportItem.CustomProperties[propertyName];
      if (propDef != null)
      {
        // Value is an expression, so an expression property comes back as its text rather than an
        // evaluated result.
        return propDef.Value.ToString();
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns the custom property of this <b>CustomReportItem</b> as an enum.
    /// </summary>
    /// <typeparam name="T">Enum type of this property</typeparam>
    /// <param name="reportItem"></param>
    /// <param name="propertyName">The name of the custom property to be searched for.</param>
    /// <param name="defaultValue">The default value, which returns if the custom property does not exists.</param>
    /// <returns>.NET Enum value representation of custom property or defaultValue if custom property value could not be converted to corresponding Enum value</returns>
    /// <remarks>
    /// If a report item is null then <b>NullReferenceException</b> is generated.
    /// </remarks>
    public static T GetCustomPropertyAsEnum<T> (this CustomReportItem reportItem, string propertyName, T defaultValue)
    {
      // A missing property and a property whose text is empty both end up at the default.
      string enumAsString = GetCustomPropertyAsString(reportItem, propertyName);

      if (!string.IsNullOrEmpty(enumAsString))
      {
        try
        {
          // Matching ignores case, so "solid" and "Solid" give the same member. A numeric string
          // such as "3" parses even when no member has that value.
          return (T)Enum.Parse(typeof(T), enumAsString, true);
        }
        catch (System.ArgumentException)
        {
          // nothing
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the custom property of this <b>CustomReportItem</b> as an expression.
    /// </summary>
    /// <param name="reportItem"></param>
    /// <param name="propertyName">The name of the custom property to be searched for.</param>
    /// <param name="defaultValue">The default value, which returns if the custom property does not exists.</param>
    /// <returns>Enterprise Expression value of custom property or defaultValue if custom property does not exist or could not be converted to ExpressionInfo type</returns>
    public static ExpressionInfo GetCustomPropertyAsExpression(this CustomReportItem reportItem, string propertyName,
      ExpressionInfo defaultValue)
    {
      CustomPropertyDefinition propDef = reportItem.CustomProperties[propertyName];
      if (propDef != null)
      {
        return propDef.Value;
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the custom property of this <b>CustomReportItem</b> as a boolean.
    /// </summary>
    /// <param name="reportItem"></param>
    /// <param name="propertyName">The name of the custom property to be searched for.</param>
    /// <param name="defaultValue">The default value, which returns if the custom property does not exists.</param>
    /// <returns>True or False based on float value or defaultValue if custom property does not exist or could not be converted to boolean</returns>
    public static bool GetCustomPropertyAsBoolean(this CustomReportItem reportItem, string propertyName, bool defaultValue)
    {
      CustomPropertyDefinition propDef = reportItem.CustomProperties[propertyName];
      if (propDef != null)
      {
        try
        {
          // Convert.ToBoolean on a string accepts only "True" or "False" in any case. Text such as
          // "1" or "yes" throws FormatException and the default is returned.
          return Convert.ToBoolean(propDef.Value.ToString());
        }
        catch (System.FormatException)
        {
          // nothing, will return the default value
        }
        catch (System.InvalidCastException)
        {
          // nothing, will return the default value
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the custom property of this <b>CustomReportItem</b> as an integer.
    /// </summary>
    /// <param name="reportItem"></param>
    /// <param name="propertyName">The name of the custom property to be searched for.</param>
    /// <param name="defaultValue">The default value, which returns if the custom property does not exists.</param>
    /// <returns>Integer value of custom property or defaultValue if custom property does not exist or could not be converted to integer</returns>
    public static int GetCustomPropertyAsInteger(this CustomReportItem reportItem, string propertyName, int defaultValue)
    {
      CustomPropertyDefinition propDef = reportItem.CustomProperties[propertyName];
      if (propDef != null)
      {
        try
        {
          // Text outside the Int32 range throws OverflowException, which is not caught here and
          // reaches the caller.
          return Convert.ToInt32(propDef.Value.ToString());
        }
        catch (System.FormatException)
        {
          // nothing
        }
        catch (System.InvalidCastException)
        {
          // nothing
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Sets a custom property to this <b>CustomReportItem</b>.
    /// </summary>
    /// <param name="reportItem"></param>
    /// <param name="name">Customer property name</param>
    /// <param name="value">Customer property value</param>
    public static void SetCustomProperty(this CustomReportItem reportItem, string name, ExpressionInfo value)
    {
      // The old definition is removed first so that the name never appears twice in the
      // collection.
      CustomPropertyDefinition oldDef = reportItem.CustomProperties[name];
      if (oldDef != null)
      {
        ExpressionInfo oldValue = oldDef.Value;
        reportItem.CustomProperties.Remove(oldDef);
      }

      // Null, empty or a literal empty string removes the property instead of storing it, so a
      // later read returns the default.
      if (!IsEmptyExpression(value))
      {
        reportItem.CustomProperties.Add(new CustomPropertyDefinition(name, value));
      }

    }

    /// <summary>
    /// Sets a custom property to this <b>CustomReportItem</b>.
    /// </summary>
    /// <param name="reportItem"></param>
    /// <param name="name">Customer property name</param>
    /// <param name="value">Customer property value</param>
    public static void SetCustomProperty(this CustomReportItem reportItem, string name, string value)
    {
      ExpressionInfo expressionObject = null;
      if (!string.IsNullOrEmpty(value))
      {
        // Null or empty input stays null, so this overload clears the property.
        expressionObject = ExpressionInfo.FromString(value);
      }

      SetCustomProperty(reportItem, name, expressionObject);
    }

    private static bool IsEmptyExpression( ExpressionInfo expression)
    {
      // Both an empty expression and the quoted empty literal "\"\"" count as "no value".
      return expression == null
        || expression == ExpressionInfo.FromString("")
        || expression == ExpressionInfo.FromString("\"\"");
    }
  }
}
