using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
namespace GrapeCity.DataVisualization
{
	namespace Options
	{

	public class _UnpivotTransformOption : _TransformOption, IUnpivotTransformOption
	{
		/// <summary>
		/// The base constructor receives null rather than the option, so deserialization runs here
		/// after the type is fixed to Unpivot; otherwise the base would fill the object before this
		/// class's defaults and overrides were in place.
		/// </summary>
		public _UnpivotTransformOption(JsonElement? option = null, bool strictMode = false) : base((JsonElement?)null, strictMode)
		{
			type = TransformType.Unpivot;
			if (option != null)
			{	
				OptionSerializer.deserialize(this as _UnpivotTransformOption, option);
			}
		}	
		private IUnpivotCategoryOption _category;
		/// <summary>
		/// The option to specify the divided source fields that are to be classified.
		/// </summary>
		[Validator(typeof(_UnpivotCategoryOptionValidator), true)]
		[JsonConverter(typeof(_OptionConverter), false, "_UnpivotCategoryOption")]
		public IUnpivotCategoryOption category
		{
			get
			{
	 	 		return _category;
			}
			set
			{
				// The value is passed through the attribute-declared validator before it is
				// stored, so a rejected or normalized value replaces what the caller passed in.
				value = validate(value);
	 	 		if (_category != value)	 	 
					_category = value;
			}
		}
		private string _valueFieldAs;
		/// <summary>
		/// The option to specify the value name of source fields after the unpivot transformation is performed.
		/// </summary>
		[Validator(typeof(_StringValidator), true, false, true)]
		[JsonConverter(typeof(_StringConverter), true)]
		public string valueFieldAs
		{
			get
			{
	 	 		return _valueFieldAs;
			}
			set
			{
				value = validate(value);
	 	 		if (_valueFieldAs != value)	 	 
					_valueFieldAs = value;
			}
		}
		private string _outputAs;
		/// <summary>
		/// The option to specify the names of the aggregation result when the unpivot transformation is performed.
		/// </summary>
		[JsonConverter(typeof(_StringConverter), true)]
		[Validator(typeof(_StringValidator), true, false, true)]
		public string outputAs
		{
			get
			{
	 	 		return _outputAs;
			}
			set
			{
				value = validate(value);
	 	 		if (_outputAs != value)	 	 
					_outputAs = value;
			}
		}
		/// <summary>
		/// The option to specify the names of the field that are transformed.
		/// </summary>
		[JsonConverter(typeof(_StringArrayConverter), true)]
		[Validator(typeof(_StringArrayValidator), true, false, false, false, 1)]
		public override List<string> names
		{
			get
			{
	 	 		return ___names;
			}
			set
			{
				value = validate(value);
	 	 		if (___names != value)	 	 
					___names = value;
			}
		}	
	}
	public class _TransformOption : _Option
	{
		/// <summary>
		/// Deserialization only happens when a JSON element is given; a null option leaves every
		/// property at its field default.
		/// </summary>
		public _TransformOption(JsonElement? option = null, bool strictMode = false) : base((JsonElement?)null, strictMode)
		{
			if (option != null)
			{	
				OptionSerializer.deserialize(this as _TransformOption, option);
			}
		}	
		private TransformType? _type;
		/// <summary>
		///  The option to specify the transformation type.
		/// </summary>
		[JsonConverter(typeof(_EnumConverter), true, typeof(TransformType))]
		public TransformType? type
		{
			get
			{
	 	 		return _type;
			}
			set
			{
	 	 		if (_type != value)	 	 
					_type = value;
			}
		}
		protected List<string> ___names;
		[Validator(typeof(_StringArrayValidator), true, true)]
		[JsonConverter(typeof(_StringArrayConverter), true)]
		public virtual List<string> names
		{
			get
			{
	 	 		return ___names;
			}
			set
			{
				value = validate(value);
	 	 		if (___names != value)	 	 
					___names = value;
			}
		}	
	}
	public class _AggregateOption : _Option, IAggregateOption
	{
		public _AggregateOption(JsonElement? option = null, bool strictMode = false) : base((JsonElement?)null, strictMode)
		{
			if (option != null)
			{	
				OptionSerializer.deserialize(this as _AggregateOption, option);
			}
		}	
		/// <summary>
		/// Count is the default both here and in the converter attribute, so an aggregate with no
		/// operation in JSON counts.
		/// </summary>
		private Aggregate _operation = Aggregate.Count;
		/// <summary>
		/// The option to specify the method to apply the source fields specified in aggregate transform
		/// </summary>
		[JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate), Aggregate.Count)]
		public Aggregate operation
		{
			get
			{
	  	 	 	return _operation;
			}
			set
			{
	 	 		if (_operation != value)	 	 
					_operation = value;
			}
		}
		private string _field = null;
		/// <summary>
		/// The option to specify the target fields to be aggregated.
		/// </summary>
		[JsonConverter(typeof(_StringConverter), true)]
		public string field
		{
			get
			{
	  	 	 	return _field;
			}
			set
			{
	 	 		// Field and outputAs are stored without validation; null is allowed and is the
	 	 		// default.
	 	 		if (value != _field)
					_field = value;
			}
		}
		private string _outputAs = null;
		/// <summary>
		/// The option to specify the names of the aggregation result when the aggregate transformation is performed.
		/// </summary>
		[JsonConverter(typeof(_StringConverter), true)]
		public string outputAs
		{
			get
			{
	  	 	 	return _outputAs;
			}
			set
			{
	 	 		if (value != _outputAs)
					_outputAs = value;
			}
		}
	}
	/// <summary>
	/// The option to perform the aggregate transformation.
	/// </summary>
	public class _AggregateTransformOption : _TransformOption, IAggregateTransformOption
	{
		/// <summary>
		/// Defaults are set before deserialization, so JSON values override them and absent keys
		/// keep them: no aggregates, an empty group-by list and an end-type concatenation.
		/// </summary>
		public _AggregateTransformOption(JsonElement? option = null, bool strictMode = false) : base((JsonElement?)null, strictMode)
		{
			_aggregate = null;
			// The transform type is fixed in the constructor, so JSON that supplies a different
			// type would overwrite it during deserialization.
			type = TransformType.Aggregate;
			_groupby = new List<string>();
			// Each instance gets its own concat object, so changing one option's concatenation
			// never affects another.
			_concat = new _ConcatOption {type = ConcatType.End};
			if (option != null)
			{	
				OptionSerializer.deserialize(this as _AggregateTransformOption, option);
			}
		}	
		private List<IAggregateOption> _aggregate;
		/// <summary>
		/// The option to set how to process the field values in GroupBy transformation.
		/// </summary>
		[Validator(typeof(_AggregateOptionValidator), true)]
		[JsonConverter(typeof(_ArrayOptionConverter), false, "_AggregateOption")]
		public List<IAggregateOption> aggregate
		{
			get
			{
	 	 		return _aggregate;
			}
			set
			{
				value = validate(value);
	 	 		if (_aggregate != value)	 	 
					_aggregate = value;
			}
		}
		private List<string> _groupby;
		/// <summary>
		/// The option to specify the fields to perform the aggregate transformation.
		/// </summary>
		[JsonConverter(typeof(_StringArrayConverter), true)]
		[Validator(typeof(_StringArrayValidator), true, false, true)]
		public List<string> groupby
		{
			get
			{
	 	 		return _groupby;
			}
			set
			{
				value = validate(value);
	 	 		if (_groupby != value)	 	 
					_groupby = value;
			}
		}
		private IConcatOption _concat;
		/// <summary>
		/// The option to set the data end values that are generated as a result of GroupBy transformation.
		/// </summary>
		[JsonConverter(typeof(_ConcatOptionConverter), true)]
		public IConcatOption concat
		{
			get
			{
	 	 		return _concat;
			}
			set
			{
				// Assigning null never clears the concatenation; it resets to a new end-type
				// option, so readers of concat never see null after construction.
				if (value == null)
					_concat = new _ConcatOption {type = ConcatType.End};
				else if (_concat != value)
					_concat = value;
			}
		}	
	}
	}
}
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
