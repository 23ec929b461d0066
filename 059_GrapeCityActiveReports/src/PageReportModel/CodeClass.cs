using System;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// CodeClass information containing the information needed to instantiate the class in the report definition.
	/// </summary>
	[Serializable()]
	public sealed class CodeClass : IValidateable
	{
		private string _className = "";
		private string _instanceName = "";

		/// <summary>
		/// Initializes a new instance of <see cref="CodeClass"/>.
		/// </summary>
		public CodeClass()
		{
		}

		#region Properties

		/// <summary>
		/// Fully qualified class name for the class.
		/// </summary>
		public string ClassName
		{
			get
			{
				return _className;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}

				_className = value;
			}
		}

		/// <summary>
		/// Fully qualified instance name (i.e. how you reference it in the report definition).
		/// </summary>
		public string InstanceName
		{
			get
			{
				return _instanceName;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}

				_instanceName = value;
			}
		}
		#endregion

		#region Validation

		// Rules
		// * Must have an ClassName
		// * Must have an InstanceName

		/// <summary>
		/// Validate the CodeClass.
		/// </summary>
		/// <param name="context">Validation context.</param>
		/// <returns>Array of errors (empty if no errors found).</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			ArrayList results = new ArrayList();

			// Both checks run, so a class that lacks both names yields two errors.
			if (this.ClassName.Length == 0)
			{
				ValidationReportException vre = ValidationReportException.MissingRequiredElement("CodeClass", "ClassName");
				results.Add(new ValidationEntry(Severity.Error, vre.Message, vre, this));
			}

			if (this.InstanceName.Length == 0)
			{
				ValidationReportException vre = ValidationReportException.MissingRequiredElement("CodeClass", "InstanceName");
				results.Add(new ValidationEntry(Severity.Error, vre.Message, vre, this));
			}

			return (ValidationEntry[])results.ToArray(typeof(ValidationEntry));
		}
		#endregion
	}
}
