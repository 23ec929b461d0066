/*
 * Builds a color legend for cartesian plots whose color encoding field path starts with the
 * VALUESNAME keyword. _buildLegendDefinition checks the plot and legend type, splits the path on
 * ">", drops the keyword and passes the remaining names to getDataFieldDefinitions. That method
 * matches the names against detail encodings and against either the hierarchical category
 * groupings or an XY X field. The matched fields, a sort built from the color option and the value
 * encodings then go into a _ValuesNameLegendEncodingDefinition.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _ValuesNameLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder, IPlugin, IQueryInterface
  {
    public static readonly _ValuesNameLegendEncodingDefinitionBuilder _defaultPlugin = new _ValuesNameLegendEncodingDefinitionBuilder();

    /// <summary>
    /// Compared with the first segment of the split field path, after that segment has been trimmed
    /// and normalized.
    /// </summary>
    readonly string valuesNameKeyword;

    string nameValue;
    public string name
    {
      get
      {
        return this.nameValue;
      }
      private set
      {
        this.nameValue = value;
      }
    }

    string typeValue;
    public string type
    {
      get
      {
        return this.typeValue;
      }
      private set
      {
        this.typeValue = value;
      }
    }

    double priorityValue;
    public double priority
    {
      get
      {
        return this.priorityValue;
      }
      private set
      {
        this.priorityValue = value;
      }
    }

    public _ValuesNameLegendEncodingDefinitionBuilder()
    {
      this.valuesNameKeyword = "VALUESNAME";
      this.name = "ValuesNameLegend";
      this.type = "LegendDefinitionBuilder";
      this.priority = 1;
    }

    /// <summary>
    /// Splits with the escape-aware utility and then trims and normalizes each part in place. For
    /// example, "VALUESNAME &gt; Region" yields two entries, and the first one is what gets
    /// compared with the keyword.
    /// </summary>
    private List<string> splitFieldPath(string fieldPath)
    {
      var parts = _EscapedCharacterStringUtility._split(fieldPath, ">");
      for (var index = 0; index < parts.Count; index++)
      {
        var part = _EscapedCharacterStringUtility._trim(parts[index]);
        parts[index] = _EscapedCharacterStringUtility._normalize(part);
      }
      return parts;
    }

    /// <summary>
    /// Returns null when the name list is null or empty. Otherwise matched detail fields come
    /// first, followed by any matched category or X fields.
    /// </summary>
    private List<IDataFieldDefinition> getDataFieldDefinitions(List<string> fieldNames, List<IDetailEncodingDefinition> details, ICategoryEncodingDefinition category, List<IValueEncodingDefinition> values)
    {
      if (fieldNames != null)
      {
        if (fieldNames.Count > 0)
        {
          // Only single-field detail encodings take part, matched by their data field name.
          var result = details
            .filter(detail => detail is ISingleDataFieldDetailEncodingDefinition
              && fieldNames.IndexOf((detail as ISingleDataFieldDetailEncodingDefinition)._dataFieldDefinition._dataField._name) != -1)
            .map<IDataFieldDefinition, IDetailEncodingDefinition>(detail => (detail as ISingleDataFieldDetailEncodingDefinition)._dataFieldDefinition);
          // With a hierarchical category, every grouping whose field name is listed is added.
          if (category is IHierarchicalCategoryEncodingDefinition)
          {
            foreach (var grouping in (category as IHierarchicalCategoryEncodingDefinition)._hierarchicalGroupingDefinitions)
            {
              if (fieldNames.IndexOf(grouping._dataFieldDefinition._dataField._name) != -1)
              {
                result.push(grouping._dataFieldDefinition);
              }
            }
          }
          else
          {
            // Without one, at most one X field is added: the break stops at the first XY value
            // encoding whose X field name is listed.
            foreach (var value in values)
            {
              if (value is IXyValueEncodingDefinition)
              {
                var xField = (value as IXyValueEncodingDefinition)._getXFieldEncodingDefinition();
                if (xField != null && xField._getXDataFieldDefinition() != null)
                {
                  if (fieldNames.IndexOf(xField._getXDataFieldDefinition()._dataField._name) != -1)
                  {
                    result.push(xField._getXDataFieldDefinition());
                    break;
                  }
                }
              }
            }
          }
          return result;
        }
      }
      return null;
    }

    public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
    {
      if (plotDefinition is _BaseCartesianPlotDefinition)
      {
        var legendType = _legendType(option);
        // A missing legend type or any non-color legend type yields no legend.
        if (!legendType.HasValue || legendType.Value != LegendType.Color)
        {
          return null;
        }
        if (option.field != null && context is ICartesianEncodingsDefinitionContext)
        {
          var colorOption = option as IColorEncodingOption;
          var cartesianContext = context as ICartesianEncodingsDefinitionContext;
          var fieldPath = this.splitFieldPath(option.field);
          if (fieldPath.Count > 0 && fieldPath[0] == this.valuesNameKeyword)
          {
            // Removing the keyword leaves only field names. A path holding just the keyword gives
            // an empty list, so getDataFieldDefinitions returns null.
            fieldPath.shift();
            var dataFields = this.getDataFieldDefinitions(fieldPath, cartesianContext._detailEncodingDefinitions, (ICategoryEncodingDefinition)cartesianContext._categoryEncodingDefinition, cartesianContext._valueEncodingDefinitions);
            var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(colorOption.sort, (plotDefinition as _BaseCartesianPlotDefinition)._dataSchema, null, null);
            // A null or empty match result becomes an empty list, so the definition always gets a
            // list.
            if (dataFields == null || dataFields.Count <= 0)
            {
              dataFields = new List<IDataFieldDefinition>();
            }
            return new _ValuesNameLegendEncodingDefinition(plotDefinition as _BaseCartesianPlotDefinition, cartesianContext._valueEncodingDefinitions, dataFields, sortDefinition, new _ValuesNameLegendBuilder(adopter));
          }
        }
      }
      return null;
    }

    public override IQueryInterface queryInterface(string name)
    {
      // The builder is exposed only under these two interface names, and any other name returns
      // null.
      if (name == "IPlugin" || name == "ILegendEncodingDefinitionBuilder")
      {
        return this;
      }
      return null;
    }
  }
}
