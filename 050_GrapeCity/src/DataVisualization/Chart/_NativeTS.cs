/*
 * Builds a size legend for plots whose encoding option is a size legend.
 * BelrovanSizeLegendPlugin._buildLegendDefinition turns a size encoding option into a
 * _BelrovanSizeLegendEncodingDefinition that carries a numeric field, an aggregate, a sort and a
 * _BelrovanSizeLegendDataModelBuilder holding the plugin's min/max size option. Later,
 * _buildLegendDataModel creates a _BelrovanSizeLegendDataModel, whose _getSizeByPoint maps a
 * point's aggregated value onto a size by square-root scaling. The model's _minValue and _maxValue
 * must both be set, and differ, before any point gets a size other than _minSize.
 */
using System;
using GrapeCity.DataVisualization.Chart.Native.Reactive;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Linq.Expressions;
using Expression = GrapeCity.DataVisualization.Options.Expression;
namespace GrapeCity.DataVisualization.Chart{using static _NativeExtension;
using ITableObjectModel = JSObject;
using IRowObjectModel = JSObject;
using Accumulate = Func<JSArray, object, object, JSArray>;
using Reduce = Func<JSArray, object, object, object>;

/// <summary>
/// The value range is publicly settable after construction, while the size range is fixed by the
/// constructor through private setters.
/// </summary>
public class _BelrovanSizeLegendDataModel : _SingleLegendDataModel,ILinearSizeLegendDataModel{
    System.Nullable<double> minValueField;
    System.Nullable<double> maxValueField;
    double minSizeField;
    double maxSizeField;
    public System.Nullable<double> _minValue 
    { 
    get 
    { 
        return minValueField;
    } 
    set 
    { 
        minValueField = value;
    } 
    }
    public System.Nullable<double> _maxValue 
    { 
    get 
    { 
        return maxValueField;
    } 
    set 
    { 
        maxValueField = value;
    } 
    }
    public double _minSize 
    { 
    get 
    { 
        return minSizeField;
    } 
    private set 
    { 
        minSizeField = value;
    } 
    }
    public double _maxSize 
    { 
    get 
    { 
        return maxSizeField;
    } 
    private set 
    { 
        maxSizeField = value;
    } 
    }
    
    /// <summary>
    /// Reads the point's aggregate of the legend's numeric field and scales it between _minSize and
    /// _maxSize by the square root of its position in the value range.
    /// </summary>
    public System.Nullable<double> _getSizeByPoint( IPointView pointView){
        {var minValue = _minValue;
        
        // Requiring distinct min and max keeps the divisor below from being zero; a definition
        // that is not numeric skips scaling entirely.
        if (minValue.HasValue && _maxValue.HasValue && minValue != _maxValue && _is<_NumbericLegendEncodingDefinition>(_definition) ){
            {var numberDefinition = _as<_NumbericLegendEncodingDefinition>(_definition);
            
            {var value = (System.Nullable<double>)pointView._getAggregateValue(numberDefinition._fieldDefinition()._dataField, new System.Nullable<Aggregate>(numberDefinition._aggregate()), default(System.Nullable<int>));
            
            if (value.HasValue && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value)){
                // Example: range 0..100, sizes 2..10, value 25 gives sqrt(25/100) = 0.5, then 0.5
                // * 8 + 2 = 6. Values are not clamped to the range, and a value below _minValue
                // gives a negative base, for which Math.Pow returns NaN.
                return new System.Nullable<double>((System.Math.Pow(((value.GetValueOrDefault()-minValue.GetValueOrDefault())/(_maxValue.GetValueOrDefault()-minValue.GetValueOrDefault())),0.5)*(_maxSize-_minSize)+_minSize)) ;}}}}}
        
        // Fallback for an unset or degenerate range, a non-numeric definition, or a missing or NaN
        // aggregate value.
        return new System.Nullable<double>(_minSize) ;}
        /// <summary>
        /// Registers the encoding's label with the label builder before storing the size bounds.
        /// </summary>
        public  _BelrovanSizeLegendDataModel(_BelrovanSizeLegendEncodingDefinition encodingDefinition,ILegendOption legendOption,ILegendAdopter adopter,double minSize,double maxSize) :base(encodingDefinition, legendOption, adopter){_labelBuilder._addLabel(encodingDefinition._label);this._minSize = minSize;this._maxSize = maxSize;}
    

}

public class _BelrovanSizeLegendDataModelBuilder : _LegendDataModelBuilder{
    readonly IBelrovanSizeLegendOption legendOption;
    
    /// <summary>
    /// Returns null unless the definition is a size legend definition. The legend option is picked
    /// by the plot option's name and LegendType.Size, and the sizes come from the plugin option
    /// held by this builder.
    /// </summary>
    public override ILegendDataModel _buildLegendDataModel( ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy){
        if ( legendEncodingDefinition!=null && _is<_BelrovanSizeLegendEncodingDefinition>(legendEncodingDefinition) ){
            return new _BelrovanSizeLegendDataModel(_as<_BelrovanSizeLegendEncodingDefinition>(legendEncodingDefinition),legendOptionPickPolicy._getOption(_as<_BelrovanSizeLegendEncodingDefinition>(legendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Size),_adopter,legendOption.minSize,legendOption.maxSize) ;}
    
        return null ;}
    public  _BelrovanSizeLegendDataModelBuilder(ILegendAdopter adopter,IBelrovanSizeLegendOption option) :base(adopter){this.legendOption = option;}
    
}

public class _BelrovanSizeLegendEncodingDefinition : _NumbericLegendEncodingDefinition{
    /// <summary>
    /// Fixes the legend type to Size and passes "Default" to the base constructor.
    /// </summary>
    public  _BelrovanSizeLegendEncodingDefinition(IPlotDefinition plotDefinition,INumberDataFieldDefinition fieldDefinition,Aggregate aggregate,ISortDefinition sortDefinition,ILegendDataModelBuilder legendDataModelBuilder) :base(plotDefinition, LegendType.Size, "Default", fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
{
    }
}

public class BelrovanSizeLegendPlugin : _LegendEncodingDefinitionBuilder, IPlugin{
    /// <summary>
    /// Shared instance, created once in the static constructor.
    /// </summary>
    public static readonly BelrovanSizeLegendPlugin defaultPlugin;
    static  BelrovanSizeLegendPlugin()
{
    BelrovanSizeLegendPlugin.defaultPlugin = new BelrovanSizeLegendPlugin();
}
    
    /// <summary>
    /// These values identify the plugin as a legend definition builder with priority 1.
    /// </summary>
    public  BelrovanSizeLegendPlugin()
{
    this.name = "BelrovanSizeLegend";
    this.type = "LegendDefinitionBuilder";
    this.priority = 1d;
}
    
    string nameField;
    public string name 
    { 
    get 
    { 
        return nameField;
    } 
    private set 
    { 
        nameField = value;
    } 
    }
    
    string typeField;
    public string type 
    { 
    get 
    { 
        return typeField;
    } 
    private set 
    { 
        typeField = value;
    } 
    }
    double priorityField;
    public double priority 
    { 
    get 
    { 
        return priorityField;
    } 
    private set 
    { 
        priorityField = value;
    } 
    }
    
    public override ILegendDefinition _buildLegendDefinition( IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption){
        // Any option whose legend type is not Size yields no definition.
        if (_legendType(option) != LegendType.Size){
            return null ;}
        
        {var sizeOption = option as ISizeEncodingOption;
        
        // The sort is built without an aggregate, even though the encoding itself gets one below.
        var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(sizeOption.sort, plotDefinition._dataSchema, sizeOption.@field, default(System.Nullable<Aggregate>));
        var fieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(sizeOption.@field, plotDefinition._dataSchema, sizeOption.label);
        // A size field that cannot be built as a numeric field produces no legend.
        if (fieldDefinition == null){
            return null ;}
        
        IOption pluginArguments = pluginOption != null ? pluginOption.arguments : null;
        // Arguments that already implement the option interface are used as they are; otherwise a
        // new option is built from their JSON element, or from no element when there are no
        // arguments.
        IBelrovanSizeLegendOption legendOption = pluginArguments is IBelrovanSizeLegendOption
            ? (IBelrovanSizeLegendOption)pluginArguments
            : new _BelrovanSizeLegendOption(pluginArguments != null ? pluginArguments.option() : default(System.Nullable<System.Text.Json.JsonElement>), false);
        
        // Aggregate.List is passed as the fallback when the size option leaves its aggregate
        // unset.
        return new _BelrovanSizeLegendEncodingDefinition(plotDefinition, fieldDefinition as INumberDataFieldDefinition, _toNonNullEnum<Aggregate>(sizeOption.aggregate, Aggregate.List), sortDefinition, new _BelrovanSizeLegendDataModelBuilder(adopter, legendOption)) ;}}
    public override IQueryInterface queryInterface( string name){
        // Answers with itself for the plugin and legend-builder interface names, and null for any
        // other name.
        switch( name == "IPlugin" || name=="ILegendEncodingDefinitionBuilder"?0:1){case 0:
        return this;
        
        default:return null ;}}
}
}
