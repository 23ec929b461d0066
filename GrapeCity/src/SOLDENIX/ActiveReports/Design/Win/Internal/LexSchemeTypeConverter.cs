/*
 * Lets designer code serialization describe a LexScheme as a call to its parameterless
 * constructor, by converting it to an InstanceDescriptor.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using VelneNo.Syntax.Lexer;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class LexSchemeTypeConverter : TypeConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor))
      {
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // Conversion happens only for LexScheme instances. Any other value, or any other target
      // type, goes to the base converter.
      if (destinationType == typeof(InstanceDescriptor) && typeof(LexScheme).IsInstanceOfType(value))
      {
        ConstructorInfo constructor = typeof(LexScheme).GetConstructor(new Type[0]);
        if (constructor != (ConstructorInfo)null)
        {
          // With no arguments and isComplete set to false, the descriptor only recreates a default
          // instance, so the serializer must write the scheme's property values separately.
          return new InstanceDescriptor(constructor, null, false);
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
