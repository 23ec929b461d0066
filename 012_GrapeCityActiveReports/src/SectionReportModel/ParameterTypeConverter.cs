using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.SectionReportModel
{
  /// <summary>
  /// Converts one type to another for the ActiveReports Parameters.
  /// </summary>
  /// <remarks>This type can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
  /// <example>
  /// The following code example uses the ParameterTypeConvertor class function CanConvertTo with a string destination converter to determine if the parameter types of a destination string and Parameter are compatible in a conversion.
  /// <code>
  /// #VB
  /// Public Function CanConvertTo(ByVal context As System.ComponentModel.ITypeDescriptorContext, _
  /// ByVal e As System.Type) As Boolean
  ///    If (e Is GetType(String)) Then
  ///      Return True
  ///    End If
  ///    Return MyBase.CanConvertTo(context, e)
  ///  End Function 'CanConvertTo 
  ///  
  /// #C#
  ///   public bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, 
  ///   System.Type e)
  ///  {
  ///    if (e == typeof(string))
  ///    {
  ///      return true;
  ///    }
  ///    return base.CanConvertTo(context, e);
  ///  } //CanConvertTo 
  /// </code>
  /// </example>
  public class ParameterTypeConverter : TypeConverter
  {
    /// <summary>
    /// Returns whether this converter can convert the object to the specified type.
    /// </summary>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine.
    /// It provides information about a component's configuration by supplying additional context about a <see cref="System.ComponentModel.PropertyDescriptor">PropertyDescriptor</see> or component.
    /// </remarks>
    /// <param name="context">An object that encapsulates information about a component's configuration. You can examine the context for information about the design component.</param>
    /// <param name="destinationType">The object that indicates the destination type object. This is generally a type or instance but it is never a <see langword="null"/> reference.</param>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      // String conversion is what a property grid uses to show a parameter, so it appears under
      // its Key.
      if (destinationType == typeof(string))
      {
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// Converts the value object to the specified type, using the specified context and culture information.
    /// </summary>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine.
    /// It provides information about a component's configuration by supplying additional context about a PropertyDescriptor or component.
    /// </remarks>
    /// <param name="context">An object that encapsulates information about a component's configuration. You can examine the context for information about the design component.</param>
    /// <param name="culture">An object that represents information about a country or region.</param>
    /// <param name="value">The object to convert.</param>
    /// <param name="destinationType">The object that indicates the destination type object. This is generally a type or instance but it is never a <see langword="null"/> reference.</param>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
      object value, System.Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        // Shows Key, which is the site name while sited. The value must be a Parameter: for null
        // or any other type the cast yields null and the property access throws.
        return (value as Parameter).Key;
      }
      // Other destination types use the base TypeConverter behaviour.
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
