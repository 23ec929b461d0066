/*
 * Describes a rule as a condition string, a type string and a list of actions, and is populated
 * from a JSON element when one is passed. The actions list is kept non-null: the constructor
 * starts it empty, and the setter swaps a null assignment for a fresh empty list.
 */
namespace GrapeCity.DataVisualization.Options
{
	using GrapeCity.DataVisualization.Chart;
	using System;
	using System.Collections.Generic;
	using System.Text.Json;
	
	
	public class _RuleOption : _Option, IRuleOption, IOption
	{
		private System.String a;

		private System.String b;

		private System.Collections.Generic.List<IRuleActionOption> c;

		[JsonConverter(typeof(_StringConverter), true)]
		public System.String condition
		{
			get
			{
				return this.a;
			}
			set
			{
				if (this.a != value)
				{
					this.a = value;
				}
			}
		}

		[JsonConverter(typeof(_StringConverter), true)]
		public System.String type
		{
			get
			{
				return this.b;
			}
			set
			{
				if (this.b == null || this.b != value)
				{
					this.b = value;
				}
			}
		}

		[JsonConverter(typeof(_ArrayOptionConverter), false, "_RuleActionOption")]
		public System.Collections.Generic.List<IRuleActionOption> actions
		{
			get
			{
				return this.c;
			}
			set
			{
				// Assigning null yields a new empty list rather than null, so readers of actions
				// can iterate without a null check.
				if (value == null)
				{
					this.c = new System.Collections.Generic.List<IRuleActionOption>();
					return;
				}
				if (this.c != value)
				{
					this.c = value;
				}
			}
		}

		public _RuleOption(System.Nullable<JsonElement> option = null, System.Boolean strictMode = false) :
			base(null, strictMode)
		{
			this.a = null;
			this.b = null;
			// The fields are set before deserialization runs, so values read from the JSON element
			// are not overwritten by these defaults.
			this.c = new System.Collections.Generic.List<IRuleActionOption>();
			if (option.HasValue)
			{
				OptionSerializer.deserialize<_RuleOption>(this, option);
			}
		}
	}
}
