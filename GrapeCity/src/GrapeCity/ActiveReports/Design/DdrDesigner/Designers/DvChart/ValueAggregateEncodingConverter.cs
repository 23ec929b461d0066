using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  /// <summary>
  /// Provides a type converter to get properties from <see cref="ValueAggregateEncodingDesigner"/> given the active <see cref="Type"/> value 
  /// </summary>
  public class ValueAggregateEncodingConverter : ExpandableObjectConverter
  {
    /// <summary>
    /// Filters properties of a given <see cref="PropertyDescriptorCollection"/> by name in a given array
    /// </summary>
    /// <param name="originalCollection">The original <see cref="PropertyDescriptorCollection"/></param>
    /// <param name="propertiesToExclude">The array of property names should not be in the returning collection</param>
    private PropertyDescriptorCollection ExcludeProperties(PropertyDescriptorCollection originalCollection, IEnumerable<string> propertiesToExclude)
    {
      // Matches names exactly; an empty list keeps every property.
      var filtered = (from PropertyDescriptor property in originalCollection
                      where !propertiesToExclude.Contains(property.Name)
                      select property).ToArray();
      return new PropertyDescriptorCollection(filtered);
    }

    /// <inheritdoc />
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      PropertyDescriptorCollection resultCollection = null;
      // Excluding nothing yields a copy of the base collection.
      var defaultCollection = ExcludeProperties(base.GetProperties(context, value, attributes), new string[] { });

      // switches properties collection by type
      switch ((value as ValueAggregateEncodingDesigner)?.Type)
      {
        case EncodingField.FieldType.Simple:
          resultCollection = ExcludeProperties(defaultCollection, new[] { nameof(ValueAggregateEncodingDesigner.Subfields) });
          break;

        case EncodingField.FieldType.Complex:
          resultCollection = ExcludeProperties(defaultCollection, new[] { nameof(ValueAggregateEncodingDesigner.Value) });
          break;
      }

      // if result collection didn't initialize, sets it to the default (contains all properties)
      if (resultCollection is null)
        resultCollection = defaultCollection;

      // Type, Value and Subfields are listed first in that order; the rest follow.
      return resultCollection.Sort(new[]
      {
        nameof(ValueAggregateEncodingDesigner.Type),
        nameof(ValueAggregateEncodingDesigner.Value),
        nameof(ValueAggregateEncodingDesigner.Subfields)
      });
    }
  }
}
