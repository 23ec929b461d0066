using GrapeCity.ActiveReports.Rdl.Validation;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a report slicer element.
	/// </summary>
	public class ReportSlicer : IValidateable, ICloneable
	{
		/// <summary>
		/// Gets or sets the name of the slicer element.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the default value. See <see cref="DefaultValue"/>.
		/// </summary>
		public DefaultValue DefaultValue { get; set; }

		/// <summary>
		/// Indicates whether the parameter can have multiple values.
		/// </summary>
		public bool MultiValue { get; set; }

		/// <summary>
		/// Validates the element.
		/// </summary>
		/// <param name="context">The validation context.</param>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			// A context is passed to DefaultValue but not checked for null here.
			var validationEntries = new List<ValidationEntry>();

			if (string.IsNullOrEmpty(Name))
			{
				var error = ValidationReportException.MissingRequiredElement("Slicer", "Name");
				validationEntries.Add(new ValidationEntry(Severity.Error, error.Message, error, this));
			}

			if (DefaultValue != null)
				validationEntries.AddRange(DefaultValue.Validate(context));

			return validationEntries.ToArray();
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public ReportSlicer Clone()
		{
			// MultiValue is copied along with the other properties.
			return new ReportSlicer
			{
				Name = Name,
				DefaultValue = DefaultValue?.Clone(),
				MultiValue = MultiValue
			};
		}

		object ICloneable.Clone() => this.Clone();
	}
}
