/*
 * Base for objects shown in a property grid whose properties are not their own members but a list
 * that subclasses supply as AdvancedPropertyInfo entries. On the first request the list becomes
 * private descriptors. Each descriptor stores its own value, treats the initial value as its
 * default and reports changes to the subclass through an abstract handler. All other descriptor
 * queries go to TypeDescriptor with custom descriptors bypassed.
 */
#nullable disable
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
  internal abstract class BaseCustomTypeDescriptor : ICustomTypeDescriptor
  {
    /// <summary>
    /// Stays null until the first GetProperties call, then holds the built descriptors.
    /// </summary>
    private PropertyDescriptorCollection _properties;

    #region ICustomTypeDescriptor members
    public AttributeCollection GetAttributes()
    {
      // Passing true skips this object's own ICustomTypeDescriptor, so these calls cannot recurse
      // back into this class.
      return TypeDescriptor.GetAttributes(this, true);
    }

    public string GetClassName()
    {
      return TypeDescriptor.GetClassName(this, true);
    }

    public string GetComponentName()
    {
      return TypeDescriptor.GetComponentName(this, true);
    }

    public TypeConverter GetConverter()
    {
      return TypeDescriptor.GetConverter(this, true);
    }

    public EventDescriptor GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent(this, true);
    }

    public PropertyDescriptor GetDefaultProperty()
    {
      // The first advanced property serves as the default; with none the result is null.
      var properties = GetProperties();
      return properties.Count > 0 ? properties[0] : null;
    }

    public object GetEditor(Type editorBaseType)
    {
      return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    public EventDescriptorCollection GetEvents()
    {
      return TypeDescriptor.GetEvents(this, true);
    }

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents(this, attributes, true);
    }

    public PropertyDescriptorCollection GetProperties()
    {
      // Built once, so later changes to what GetAdvancedProperties returns are not seen until
      // LoadAdvancedProperties runs again.
      if (_properties == null) LoadAdvancedProperties();
      return _properties;
    }

    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      // The attribute filter is ignored and every advanced property is returned.
      return GetProperties();
    }

    public object GetPropertyOwner(PropertyDescriptor pd)
    {
      // Descriptors ignore their component argument and keep the value themselves, so this object
      // is only a nominal owner.
      return this;
    }

    /// <summary>
    /// Subclasses override this to list their properties; the default empty array yields an empty
    /// collection.
    /// </summary>
    public virtual AdvancedPropertyInfo[] GetAdvancedProperties()
    {
      return new AdvancedPropertyInfo[0];
    }
    #endregion
    protected void LoadAdvancedProperties()
    {
      // Replacing the collection drops the old descriptors, so a second call resets every value to
      // what GetAdvancedProperties now supplies.
      _properties = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
      AdvancedPropertyInfo[] advancedProperties = GetAdvancedProperties();
      for (var i = 0; i < advancedProperties.Length; i++)
      {
        var propertyDescriptor =
          new AdvancedConnectionPropertyDescriptor(
            advancedProperties[i].Name, advancedProperties[i].Value, advancedProperties[i].Description,
            advancedProperties[i].Type);
        // Any SetValue or ResetValue that changes the value calls the subclass handler, with the
        // descriptor itself as sender.
        propertyDescriptor.AddValueChanged(this, AdvancedConnectionPropertyValueChanged);
        _properties.Add(propertyDescriptor);
      }
    }
    protected abstract void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e);

    /// <summary>
    /// Descriptor that holds its value internally, so GetValue and SetValue never read or write the
    /// component passed in.
    /// </summary>
    private class AdvancedConnectionPropertyDescriptor : PropertyDescriptor
    {
      private object _value;
      private object _defaultValue;
      private Type _type;
      private string _description;

      public AdvancedConnectionPropertyDescriptor(string name, object value, string desc, Type type)
        : base(name, new Attribute[0])
      {
        _value = value;
        // The initial value doubles as the default: ResetValue restores it, and CanResetValue and
        // ShouldSerializeValue compare against it.
        _defaultValue = value;
        _type = type;
        _description = desc;
      }

      public override Type ComponentType
      {
        get { return typeof(IConnectionBuilder); }
      }

      public override bool IsReadOnly
      {
        get { return false; }
      }

      public override Type PropertyType
      {
        get { return _type; }
      }

      public override bool CanResetValue(object component)
      {
        // True when the value differs from the default by Equals. A default of 30 with a value of
        // 60 gives true, and null with null gives false.
        return _defaultValue == null ? _value != null : !_defaultValue.Equals(_value);
      }

      public override object GetValue(object component)
      {
        return _value;
      }

      public override void SetValue(object component, object value)
      {
        // This is a reference comparison. The same instance is ignored, but an equal separate
        // instance, such as a newly boxed number, is stored and raises ValueChanged.
        if (value == _value) return;
        _value = value;
        OnValueChanged(this, EventArgs.Empty);
      }

      public override string Description
      {
        get { return _description; }
      }

      public override void ResetValue(object component)
      {
        if (_defaultValue == _value) return;
        _value = _defaultValue;
        OnValueChanged(this, EventArgs.Empty);
      }

      public override bool ShouldSerializeValue(object component)
      {
        // Serialized only when the value differs from the default, the same rule that
        // CanResetValue uses.
        return _defaultValue == null ? _value != null : !_defaultValue.Equals(_value);
      }

      public override string Category
      {
        // All advanced properties show under one shared grid category.
        get { return DataSourceSmartPanel.AdvancedSettings; }
      }

      /// <summary>
      /// component is the descriptor itself here, because SetValue and ResetValue pass this.
      /// </summary>
      protected override void OnValueChanged(object component, EventArgs e)
      {
        if (ValueChanged != null)
          ValueChanged(component, e);
      }

      public override void AddValueChanged(object component, EventHandler handler)
      {
        // The component argument is ignored, so every handler hears changes no matter which object
        // it subscribed for.
        ValueChanged += handler;
      }

      public override void RemoveValueChanged(object component, EventHandler handler)
      {
        ValueChanged -= handler;
      }

      private event EventHandler ValueChanged;
    }
  }

  /// <summary>
  /// Immutable description of one advanced property: its name, its initial value (which is also the
  /// default), its description text and its value type.
  /// </summary>
  internal struct AdvancedPropertyInfo
  {
    private readonly string _name;
    private readonly object _value;
    private readonly string _description;
    private readonly Type _type;

    internal AdvancedPropertyInfo(string name, object value, string description, Type type)
    {
      _name = name;
      _value = value;
      _description = description;
      _type = type;
    }

    internal string Name
    {
      get { return _name; }
    }

    internal object Value
    {
      get { return _value; }
    }

    internal string Description
    {
      get { return _description; }
    }

    internal Type Type
    {
      get { return _type; }
    }
  }
}
