/*
 * Holds a style sheet stored inside the report as a name and a text string, and checks that both
 * are present. The two-argument constructor saves a StyleSheet into memory and decodes the whole
 * byte stream as UTF-16 little-endian text. The parameterless constructor leaves both values empty
 * for the setters to fill. The setters turn null into empty strings.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	using GrapeCity.ActiveReports.Rdl.AssemblyResources;
	using GrapeCity.ActiveReports.Rdl.Validation;

	[Serializable]
	public sealed class EmbeddedStyleSheet : IValidateable
	{
		private string _data = "";
		private string _name = "";

		/// <summary>
		/// The name is written to the field directly, so it skips the setter's null substitution.
		/// </summary>
		public EmbeddedStyleSheet(string name, StyleSheet styleSheet)
		{
			_name = name;
			using (var ms = new MemoryStream())
			{
				styleSheet.Save(ms);
				// The MemoryStream is read with ToArray after Save returns, so it holds everything
				// written. The stream is disposed when the using block ends.
				_data = Encoding.Unicode.GetString(ms.ToArray());
			}
		}

		public EmbeddedStyleSheet()
		{
		}

		public string Data
		{
			get
			{
				return _data;
			}
			set
			{
				if (value == null)
					value = "";
				_data = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (value == null)
					value = "";
				_name = value;
			}
		}

		/// <summary>
		/// Reports a missing name and missing data as two separate errors, in that order.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			var result = new List<ValidationEntry>();

			if (Name.Length == 0)
			{
				var e = ValidationReportException.MissingRequiredElement(nameof(EmbeddedStyleSheet), nameof(Name));
				result.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}

			if (Data.Length == 0)
			{
				var e = ValidationReportException.MissingRequiredElement(nameof(EmbeddedStyleSheet), nameof(Data));
				result.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}

			return result.ToArray();
		}
	}
}
