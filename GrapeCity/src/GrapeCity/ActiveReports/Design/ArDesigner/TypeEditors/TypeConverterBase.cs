/*
 * Shared string handling for the barcode option converters. A string source is routed to the
 * subclass's ConvertFromStringImpl, and a string target is produced by the value's own ToString.
 * Everything else falls to ExpandableObjectConverter, which also supplies expandable
 * sub-properties. Subclasses therefore only parse text and, when needed, order or rebuild
 * properties. A nested descriptor wraps another descriptor to show a different label while
 * forwarding values, metadata and change events to it.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  /// <summary>
  /// Base class for type convertors.
  /// </summary>
  /// <remarks>Introduced for unify types conversion and support an extension of the current code.</remarks>
  internal abstract class TypeConverterBase : ExpandableObjectConverter
  {
    /// <inheritdoc/>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      // Reporting string as convertible lets the property grid allow typing; a subclass can still
      // refuse strings by overriding this, as the GS1 composite converter does.
      if (sourceType == typeof(string))
      {
        return true;
      }
      return base.CanConvertFrom(context, sourceType);
    }

    /// <inheritdoc/>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Strings go to the subclass parser; other sources go to the base, which handles
      // InstanceDescriptor and throws NotSupportedException for the rest.
      if (value is string)
      {
        return ConvertFromStringImpl(context, culture, value);
      }
      return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Performs conversion from string to the associated type.
    /// </summary>
    /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
    /// <param name="culture">A System.Globalization.CultureInfo. If null is passed, the current culture is assumed.</param>
    /// <param name="value">The System.Object to convert.</param>
    /// <returns>An System.Object that represents the converted value.</returns>
    protected abstract object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value);

    /// <inheritdoc/>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      // Claims string as a target for every value so the grid can display text for it.
      if (destinationType == typeof(string))
      {
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }

    /// <inheritdoc/>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // Text is the value's own ToString, so each ConvertFromStringImpl must accept that format to
      // round-trip; a null value throws NullReferenceException here.
      if (destinationType == typeof(string))
      {
        return value.ToString();
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <inheritdoc/>
    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      // Always true, so the grid shows an expand box. Properties come from
      // ExpandableObjectConverter unless a subclass overrides GetProperties.
      return true;
    }

    /// <summary>
    /// Decorates the original PropertyDescriptor to change the display name of a property.
    /// </summary>
    protected class DisplayNamePropertyDescriptor : PropertyDescriptor
    {
      /// <summary>
      /// The wrapped descriptor; every override below forwards to it, except DisplayName.
      /// </summary>
      private readonly PropertyDescriptor _parent;
      private readonly string _displayName;

      /// <summary>
      /// base(child) copies the child's name and attributes, so Category and Attributes match the
      /// child while the overrides below read it live.
      /// </summary>
      public DisplayNamePropertyDescriptor(PropertyDescriptor child, string displayName) : base(child)
      {
        _displayName = displayName;
        _parent = child;
      }

      /// <summary>
      /// The only member not taken from the wrapped descriptor.
      /// </summary>
      public override string DisplayName
      {
        get { return _displayName; }
      }

      #region Overrides of PropertyDescriptor

      /// <summary>
      /// Forwarding keeps the default-value and serialization decisions identical to those of the
      /// wrapped property.
      /// </summary>
      public override bool ShouldSerializeValue(object component)
      {
        return _parent.ShouldSerializeValue(component);
      }

      /// <summary>
      /// Writes go straight through, so the component changes exactly as if the wrapped descriptor
      /// had been used.
      /// </summary>
      public override void SetValue(object component, object value)
      {
        _parent.SetValue(component, value);
      }

      public override object GetValue(object component)
      {
        return _parent.GetValue(component);
      }

      public override void ResetValue(object component)
      {
        _parent.ResetValue(component);
      }

      public override bool CanResetValue(object component)
      {
        return _parent.CanResetValue(component);
      }

      public override bool IsReadOnly
      {
        get { return _parent.IsReadOnly; }
      }

      /// <summary>
      /// Handlers are registered on the wrapped descriptor, so change notifications raised through
      /// it reach subscribers of this wrapper.
      /// </summary>
      public override void AddValueChanged(object component, EventHandler handler)
      {
        _parent.AddValueChanged(component, handler);
      }

      public override void RemoveValueChanged(object component, EventHandler handler)
      {
        _parent.RemoveValueChanged(component, handler);
      }

      public override bool SupportsChangeEvents
      {
        get { return _parent.SupportsChangeEvents; }
      }

      public override Type PropertyType
      {
        get { return _parent.PropertyType; }
      }

      /// <summary>
      /// Keeping the wrapped converter means values display and parse as before; only the label
      /// differs.
      /// </summary>
      public override TypeConverter Converter
      {
        get { return _parent.Converter; }
      }

      public override Type ComponentType
      {
        get { return _parent.ComponentType; }
      }

      public override string Description
      {
        get { return _parent.Description; }
      }

      /// <summary>
      /// Nested expansion is unchanged, because child properties come from the wrapped descriptor.
      /// </summary>
      public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
      {
        return _parent.GetChildProperties(instance, filter);
      }

      /// <summary>
      /// Name stays the original property name. Sort lists and the propertyValues keys in the
      /// converters therefore still match it, not the display name.
      /// </summary>
      public override string Name
      {
        get { return _parent.Name; }
      }

      #endregion
    }
  }
}
