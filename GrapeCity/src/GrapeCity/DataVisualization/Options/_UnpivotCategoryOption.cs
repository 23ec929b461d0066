/*
 * Describes an unpivot category: a list of source field names in from and a target name in
 * fieldAs. Both are validated when set and can be loaded from JSON at construction.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
	public class _UnpivotCategoryOption : _Option, IUnpivotCategoryOption
	{
		private List<string>? _from;
		private string? _fieldAs;

		[Validator(typeof(_StringArrayValidator), true)]
		[JsonConverter(typeof(_StringArrayConverter), true)]
		public List<string>? from
		{
			get => _from;
			set
			{
				value = validate(value);
				if (_from != value)
				{
					_from = value;
				}
			}
		}

		[Validator(typeof(_StringValidator), true, false, true)]
		[JsonConverter(typeof(_StringConverter), true)]
		public string? fieldAs
		{
			get => _fieldAs;
			set
			{
				value = validate(value);
				if (_fieldAs != value)
				{
					_fieldAs = value;
				}
			}
		}

		public _UnpivotCategoryOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
		{
			_from = null;
			_fieldAs = null;
			if (option != null)
			{
				OptionSerializer.deserialize(this, option);
			}
		}

		/// <summary>
		/// Before delegating to the base, throws OptionError when the option already held is
		/// present and is not a JSON object; the incoming option itself is not checked here.
		/// </summary>
		public override void _setOption(JsonElement? option)
		{
			var current = this.option();
			if (current != null && !_JsonElementUtility._isObject(current.Value))
			{
				throw new OptionError(ErrorCode.UnexpectedValue, this.option());
			}
			base._setOption(option);
		}
	}
}
