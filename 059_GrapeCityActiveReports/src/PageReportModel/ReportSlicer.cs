using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Class that represents a resource for a slicer.
	/// </summary>
	public class ReportSlicer : IValidateable, ICloneable
	{
		/// <summary>
		/// Gets or sets the name of the slicer.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the <see cref="DefaultValue"/> of the <see cref="ReportSlicer"/>.
		/// </summary>
		public DefaultValue DefaultValue { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="DefaultValue"/> of the <see cref="ReportSlicer"/> is allowed to be multivalued.
		/// </summary>
		public bool MultiValue { get; set; }

		/// <summary>
		/// Performs validation on the report slicer.
		/// </summary>
		/// <param name="context">A ValidationContext class.</param>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			// Unlike other Validate methods, a null context is not rejected here; it is passed on
			// to DefaultValue.Validate.
			var validationEntries = new List<ValidationEntry>();
			if (string.IsNullOrEmpty(Name))
			{
				var validationException = ValidationReportException.MissingRequiredElement("Slicer", "Name");
				validationEntries.Add(new ValidationEntry(Severity.Error, validationException.Message, validationException, this));
			}
			if (DefaultValue != null)
				validationEntries.AddRange(DefaultValue.Validate(context));
			
			return validationEntries.ToArray();
		}

		/// <summary>
		/// Returns a deep copy of the <see cref="ReportSlicer"/> instance as an object.
		/// </summary>
		/// <returns>
		/// An object containing a deep copy.
		/// </returns>
		public ReportSlicer Clone()
		{
			// DefaultValue is cloned when present and stays null otherwise.
			return new ReportSlicer
			{
				Name = Name,
				DefaultValue = DefaultValue?.Clone(),
				MultiValue = MultiValue,
			};
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
