/*
 * Describes how a line is stroked: opacity, color, width and dash pattern, each read from JSON
 * through the converter named on its property. Opacity can arrive under two names, strokeOpacity
 * and the obsolete opacity. They are kept in separate fields that clear each other, so only the
 * last one set with a value holds it, and both properties read through strokeOpacity. The
 * constructor resets the fields and then deserializes any JSON it is given.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Dynamic;
using System.Runtime;


namespace GrapeCity.DataVisualization.Options
{
	public class _LineStyleOption: _Option, ILineStyleOption
	{
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter), new object[] { true })]
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator), new object[] { true, 0, 1, true })]
		public double? strokeOpacity
		{
			// Falls back to the obsolete field. For example, after opacity = 0.5 the stored
			// strokeOpacity is null, so this returns 0.5.
			get
			{
				if (this.strokeOpacityValue.HasValue)
				{
					return this.strokeOpacityValue;
				}
				if (this.opacityValue.HasValue)
				{
					return this.opacityValue;
				}
				return null;
			}
			set
			{
				// The value goes through validate before the comparison, so the check and the
				// store both see the validated value.
				value = this.validate(value);
				double? obj = this.strokeOpacityValue;
				double? obj2 = value;
				// This returns early when the value is unchanged or both are null. In that case
				// opacityValue is left alone, so assigning null never clears the other name's
				// value.
				if ((obj.GetValueOrDefault() == obj2.GetValueOrDefault() & obj.HasValue == obj2.HasValue) || (!this.strokeOpacityValue.HasValue && !value.HasValue))
				{
					return;
				}
				this.strokeOpacityValue = value;
				// Clearing the other field keeps one source of truth. For example, after opacity =
				// 0.5 and then strokeOpacity = 0.8, both properties read 0.8.
				if (this.strokeOpacityValue.HasValue)
				{
					this.opacityValue = null;
				}
			}
		}
		[Obsolete("The \"ILineStyleOption.opacity\" has been deprecated; please use \"strokeOpacity\" instead.")]
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter), new object[] { true })]
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator), new object[] { true, 0, 1, true })]
		public double? opacity
		{
			get
			{
				// Reads are shared with strokeOpacity, so either name returns whichever field was
				// last set.
				return strokeOpacity;
			}
			set
			{
				value = this.validate(value);
				double? obj = this.opacityValue;
				double? obj2 = value;
				if ((obj.GetValueOrDefault() == obj2.GetValueOrDefault() & obj.HasValue == obj2.HasValue) || (!this.opacityValue.HasValue && !value.HasValue))
				{
					return;
				}
				// This mirrors the strokeOpacity setter: a non-null value here wipes
				// strokeOpacityValue so the fallback getter returns this one.
				this.opacityValue = value;
				if (this.opacityValue.HasValue)
				{
					this.strokeOpacityValue = null;
				}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ColorOptionConverter), new object[] { true })]
		public IColorOption stroke
		{
			get
			{
				return this.strokeValue;
			}
			set
			{
				if (this.strokeValue != value)
				{
					this.strokeValue = value;
				}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter), new object[] { true })]
		public double? strokeWidth
		{
			get
			{
				return this.strokeWidthValue;
			}
			set
			{
				if (!(this.strokeWidthValue == value))
				{
					this.strokeWidthValue = value;
				}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
		public string strokeDasharray
		{
			get
			{
				return this.strokeDasharrayValue;
			}
			set
			{
				if (this.strokeDasharrayValue != value)
				{
					this.strokeDasharrayValue = value;
				}
			}
		}
		public _LineStyleOption(JsonElement? option = null, bool strictMode = false) : base(default(JsonElement?), strictMode)
		{
			this.strokeOpacityValue = default;
			this.strokeValue = null;
			this.strokeWidthValue = default;
			this.strokeDasharrayValue = null;
			// Deserialization runs after the fields are reset, so JSON values win over the
			// defaults.
			if (option.HasValue)
			{
				OptionSerializer.deserialize(this, option, null);
			}
		}
		private double? strokeOpacityValue;
		/// <summary>
		/// This has no explicit reset in the constructor and starts at the default null.
		/// </summary>
		private double? opacityValue;
		private IColorOption strokeValue;
		private double? strokeWidthValue;
		private string strokeDasharrayValue;
	}
}
