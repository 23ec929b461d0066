using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a parameter required to apply a filter to the report.
	/// </summary>
	public sealed class ApplyParametersActionValue
	{

		/// <summary>
		/// Only this assembly can create values; the fields are read-only afterwards.
		/// </summary>
		internal ApplyParametersActionValue(string name, ApplyParameterType type, object value)
		{
			Name = name;
			Type = type;
			Value = value;
		}

		/// <summary>
		/// Name of the drillthrough parameter.
		/// </summary>
		public string Name { get; }

		 /// <summary>
		 /// The changed type of report parameter.
		 /// </summary>
		public ApplyParameterType Type { get; }

		/// <summary>
		/// New value of the report parameter.
		/// </summary>
		public object Value { get; }

	}
}
