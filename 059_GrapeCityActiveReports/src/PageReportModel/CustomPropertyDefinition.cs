using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// Represents a custom report item property.
  /// </summary>
  [Serializable]
  public class CustomPropertyDefinition
  {
    string _name;
    ExpressionInfo _value;

    /// <summary>
    /// Constructs an instance of <see cref="CustomPropertyDefinition" />
    /// </summary>
    public CustomPropertyDefinition()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="CustomPropertyDefinition" />
    /// </summary>
    public CustomPropertyDefinition(string name, ExpressionInfo value)
    {
      // Both null and empty names are rejected, and in both cases the exception is
      // ArgumentNullException.
      if(name == null || name.Length == 0)
      {
        throw new ArgumentNullException("name");
      }

      _name = name;
      // A null value is stored as an empty expression; the property setter below does no such
      // replacement.
      _value = (value == null) ? ExpressionInfo.EmptyString : value;
    }

    /// <summary>
    /// Gets/Sets the name of custom property.
    /// </summary>
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// Gets/Sets an expression producing the value for the defined custom property.
    /// </summary>
    public ExpressionInfo Value
    {
      get { return _value; }
      set { _value = value; }
    }
  }

  /// <summary>
  /// Contains Custom properties
  /// </summary>
  [Serializable]
  public sealed class CustomPropertyDefinitionCollection : Collection<CustomPropertyDefinition>
  {
    /// <summary>
    /// Constructs an instance of <see cref="CustomPropertyDefinitionCollection" />
    /// </summary>
    public CustomPropertyDefinitionCollection()
    {
    }

    /// <summary>
    /// Gets child element by name
    /// </summary>
    public CustomPropertyDefinition this[string name]
    {
      get
      {
        // Names are compared by ordinal, case-sensitive equality, and the first match is returned;
        // if nothing matches, or an item is null, the result is null or an exception respectively,
        // so null items must not be added.
        return this.FirstOrDefault(item => string.Equals(name, item.Name));
      }
    }

    /// <summary>
    /// Add a range of items to list
    /// </summary>
    public void AddRange(IEnumerable<CustomPropertyDefinition> collection)
    {
      if (collection == null)
      {
        // A null source adds nothing and raises no error.
        return;
      }

      foreach (var item in collection)
      {
        Add(item);
      }
    }
  }
}
