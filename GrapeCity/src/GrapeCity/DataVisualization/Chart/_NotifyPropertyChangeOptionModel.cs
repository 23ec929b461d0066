/*
 * Option model wrapping an optional raw JSON option, exposed both as __option and through
 * option(). validate passes a value to ValidationRunner together with this model and the
 * strict-mode flag, which is set only in the constructor. Subclasses can use it to check values
 * before storing them.
 */
using System;
using System.Text.Json;
using System.Dynamic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
public class _NotifyPropertyChangeOptionModel:_NotifyPropertyChange,IOption
{
bool _strictMode;
public Nullable<JsonElement> __option{get;set;}

public Nullable<JsonElement> option(){return __option;}

public _NotifyPropertyChangeOptionModel(Nullable<JsonElement> option = null,bool strictMode = false)
{this._strictMode = strictMode;
__option = option;}

protected T validate<T>(T value)
{return ValidationRunner.ValidateCaller<T>(value,this,this._strictMode);}

}

}
