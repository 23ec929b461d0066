/*
 * Helpers for reading component metadata. One looks up a single attribute of a property. The other
 * reads a property value and, when the value is not already of the wanted type, converts it
 * through the property's TypeConverter, using a minimal context that describes the component and
 * the property.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class PropertyDescriptorExtensions
    {
      public static T FindAttribute<T>(this PropertyDescriptor descriptor) where T : Attribute
      {
          return (T)descriptor.Attributes[typeof(T)];
      }

      public static T GetConvertedValue<T>(this PropertyDescriptor descriptor, object component)
      {
          var rawValue = descriptor.GetValue(component);

          // A value already of type T is returned without consulting any converter.
          if (rawValue is T)
          {
              return (T)rawValue;
          }

          var converter = descriptor.Converter;

          if (converter != null && converter.CanConvertTo(typeof(T)))
          {
              // Conversion uses the current culture, so culture-sensitive converters format
              // numbers and dates for the user's locale.
              return (T)converter.ConvertTo(new DescriptorContext(component, descriptor), CultureInfo.CurrentCulture, rawValue, typeof(T));
          }

          // Without a usable converter, the raw value is cast directly, which fails if it is not a
          // T.
          return (T)rawValue;
      }

      /// <summary>
      /// Gives the converter the component and property being read. It offers no services and no
      /// Container, its OnComponentChanged does nothing, and OnComponentChanging always allows the
      /// change.
      /// </summary>
      private class DescriptorContext : ITypeDescriptorContext, IServiceProvider
      {
          public DescriptorContext(object inst, PropertyDescriptor prop)
          {
              Instance = inst;
              PropertyDescriptor = prop;
          }

          public object GetService(Type serviceType)
          {
              return null;
          }

          public void OnComponentChanged()
          {
          }

          public bool OnComponentChanging()
          {
              return true;
          }

          public System.ComponentModel.IContainer Container { get; }
          public object Instance { get; }
          public PropertyDescriptor PropertyDescriptor { get; }
      }
    }
}
