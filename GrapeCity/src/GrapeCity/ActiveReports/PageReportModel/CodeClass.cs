using System;
using System.Collections;
using GrapeCity.ActiveReports.Rdl.Validation;
using ValidationContext=GrapeCity.ActiveReports.PageReportModel.ValidationContext;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a class instance in the report.
	/// </summary>
	[Serializable()]
	public sealed class CodeClass : IValidateable {
		private string _className = "";
		private string _instanceName = "";
		
		/// <summary>
		/// Create a new instance of CodeClass.
		/// </summary>
		public CodeClass() {
		}

        /// <summary>
        /// The name of the class.
        /// Can include namespace information.
        /// </summary>
        public string ClassName {
			get { return _className; }
			set {
				if (value == null)
					value = "";
				_className = value;
			}
		}
		/// <summary>
		/// The name identifying this instance.
		/// </summary>
		public string InstanceName {
			get { return _instanceName; }
			set {
				if (value == null)
					value = "";
				_instanceName = value;
			}
		}

		#region IValidateable Members

		/// <summary>
		/// Both ClassName and InstanceName are required. An empty value in either gives an error,
		/// so a blank entry yields two errors.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context) {
			if(context == null) {
				throw new ArgumentNullException("context");
			}
			ArrayList results = new ArrayList();
			// Null is never stored because the setters turn it into the empty string, so checking
			// Length is enough here.
			if (this.ClassName.Length == 0) {
				ValidationReportException ve = ValidationReportException.MissingRequiredElement("CodeClass", "ClassName");
				results.Add(new ValidationEntry(Severity.Error, ve.Message, ve, this));
			}
			if (this.InstanceName.Length == 0) {
				ValidationReportException ve = ValidationReportException.MissingRequiredElement("CodeClass", "InstanceName");
				results.Add(new ValidationEntry(Severity.Error, ve.Message, ve, this));
			}
			return (ValidationEntry[])results.ToArray(typeof(ValidationEntry));
		}

		#endregion
	}
}
