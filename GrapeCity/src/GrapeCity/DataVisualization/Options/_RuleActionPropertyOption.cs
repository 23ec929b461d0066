/*
 * Holds a named property value for a rule action, optionally filled from a JSON element when
 * constructed. The name passes through validation on every assignment, while the value accepts any
 * object unchecked.
 */
namespace GrapeCity.DataVisualization.Options
{
	using GrapeCity.DataVisualization.Chart;
	using System;
	using System.Text.Json;
	
	
	public class _RuleActionPropertyOption : _Option, IRuleActionPropertyOption, IOption
	{
		
		private System.String a;
		
		private System.Object b;
		
		[Validator(typeof(_StringValidator), true, true, true)]
		[JsonConverter(typeof(_StringConverter), true)]
		public System.String name
		{
			get
			{
				return this.a;
			}
			set
			{
				// The validator's result replaces the incoming value before the comparison, so the
				// stored name is what validate returns, not necessarily the raw input.
				value = this.validate<System.String>(value);
				if (this.a != value)
				{
					this.a = value;
				}
			}
		}

		public System.Object value
		{
			get
			{
				return this.b;
			}
			set
			{
				// For object, != compares references, so an equal but distinct boxed value still
				// replaces the stored one.
				if (this.b != value)
				{
					this.b = value;
				}
			}
		}

		public _RuleActionPropertyOption(System.Nullable<JsonElement> option = null, System.Boolean strictMode = false) :
			base(null, strictMode)
		{
			this.a = null;
			this.b = null;
			if (option.HasValue)
			{
				OptionSerializer.deserialize<_RuleActionPropertyOption>(this, option);
			}
		}
	}
}
