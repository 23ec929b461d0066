/*
 * Turns a transaction-based stock value encoding into four summary values (high, low, open and
 * close) by walking the data slices in list order and aggregating the transaction field in each.
 * The same instance does two jobs. As the selector, _buildDimensionBuilder returns it for
 * transaction stock definitions. As the builder, it then computes the values. A shared instance,
 * named "TransactionStockValueBuilder" with type "DimensionValueBuilder" and priority 0, is
 * created by the static constructor.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using GrapeCity.DataVisualization.Options;
  using GrapeCity.DataVisualization.TypeScript;
  using System.Collections.Generic;

  public class _TransactionStockValueDefinitionDimensionValuePlugin : IDimensionValueBuilder, IQueryInterface, IPlugin
  {
    public static readonly _TransactionStockValueDefinitionDimensionValuePlugin _defaultPlugin;

    private string _name;

    private string _type;

    private double _priority;

    public string name
    {
      get
      {
        return this._name;
      }
      private set
      {
        this._name = value;
      }
    }

    public string type
    {
      get
      {
        return this._type;
      }
      private set
      {
        this._type = value;
      }
    }

    public double priority
    {
      get
      {
        return this._priority;
      }
      private set
      {
        this._priority = value;
      }
    }

    public _TransactionStockValueDefinitionDimensionValuePlugin()
    {
      this.name = "TransactionStockValueBuilder";
      this.type = "DimensionValueBuilder";
      this.priority = 0;
    }

    public IQueryInterface queryInterface(string name)
    {
      if (name == "IPlugin" || name == "IDimensionValueBuilder")
        return (IQueryInterface) this;
      else
        return (IQueryInterface) null;
    }

    public IDimensionValueBuilder _buildDimensionBuilder(
      IValueEncodingDefinition valueDefinition)
    {
      // Selects this plugin only for transaction stock value definitions; any other encoding, or
      // null, gets null.
      if (valueDefinition is ITransactionStockValueEncodingDefinition)
        return (IDimensionValueBuilder) this;
      return (IDimensionValueBuilder) null;
    }

    public List<IDimensionValue> _buildDimensionValues(
      IDataSlices dataSlices,
      IValueEncodingDefinition valueEncodingDefinition)
    {
      // Definitions of any other kind return null rather than an empty list.
      if (!(valueEncodingDefinition is ITransactionStockValueEncodingDefinition))
        return (List<IDimensionValue>) null;
      ITransactionStockValueEncodingDefinition valueEncodingDefinition1 = (valueEncodingDefinition as ITransactionStockValueEncodingDefinition);
      List<IDimensionValue> dimensionValueList = new List<IDimensionValue>();
      // NaN marks a value not yet seen; any of the four still NaN at the end is pushed as is, so a
      // missing field definition or slices with no values give four NaN values.
      double highValue = double.NaN;
      double lowValue = double.NaN;
      double openValue = double.NaN;
      double closeValue = double.NaN;
      if (valueEncodingDefinition1._transactionDataFieldDefinition != null)
      {
        foreach (IDataSlices current in dataSlices.list())
        {
          // Each slice contributes at most one value; a slice whose aggregate has no value is
          // skipped by all four updates below.
          double? num = (double?) _DataSlicesAggregate._defaultAggregate._aggregate(current, valueEncodingDefinition1._transactionDataFieldDefinition._dataField, new Aggregate?(Aggregate.List), new int?());
          // Open is the first value found and close the last, so the order of dataSlices.list()
          // decides them; for values 5, 3, 8, none, 6 this gives open 5, close 6, high 8, low 3.
          if (Functions.isNaN(openValue) && num.HasValue)
            openValue = num.Value;
          if (num.HasValue)
            closeValue = num.Value;
          if (num.HasValue && (Functions.isNaN(highValue) || highValue < num.Value))
            highValue = num.Value;
          if (num.HasValue && (Functions.isNaN(lowValue) || lowValue > num.Value))
            lowValue = num.Value;
        }
      }
      // The output order is fixed as high, low, open, close.
      dimensionValueList.push((IDimensionValue) new _DimensionValue((DataValueType) highValue));
      dimensionValueList.push((IDimensionValue) new _DimensionValue((DataValueType) lowValue));
      dimensionValueList.push((IDimensionValue) new _DimensionValue((DataValueType) openValue));
      dimensionValueList.push((IDimensionValue) new _DimensionValue((DataValueType) closeValue));
      return dimensionValueList;
    }

    /// <summary>
    /// Creates the shared _defaultPlugin once, before the class is first used.
    /// </summary>
    static _TransactionStockValueDefinitionDimensionValuePlugin()
    {
      _TransactionStockValueDefinitionDimensionValuePlugin valueDefinitionPlugin = new _TransactionStockValueDefinitionDimensionValuePlugin();
      _TransactionStockValueDefinitionDimensionValuePlugin._defaultPlugin = valueDefinitionPlugin;
    }
  }
}
