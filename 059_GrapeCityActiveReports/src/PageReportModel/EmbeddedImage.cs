/*
 * Holds an image stored inside the report, as a name, a MIME type and an image data string, and
 * checks them. The setters turn null into empty strings, so Validate only needs length checks.
 * Validate reports each missing field as its own error, and flags a MIME type that is not in a
 * fixed list of image types.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.Collections.Generic;
	using GrapeCity.ActiveReports.Rdl.AssemblyResources;
	using GrapeCity.ActiveReports.Rdl.Validation;

	[Serializable]
	public sealed class EmbeddedImage : IValidateable
	{
		private string _mimeType = "";
		private string _imageData = "";
		private string _name = "";

		public EmbeddedImage()
		{
		}

		public string MIMEType
		{
			get
			{
				return _mimeType;
			}
			set
			{
				if (value == null)
					value = "";
				_mimeType = value;
			}
		}

		public string ImageData
		{
			get
			{
				return _imageData;
			}
			set
			{
				if (value == null)
					value = "";
				_imageData = value;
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

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			var result = new List<ValidationEntry>();

			if (Name.Length == 0)
			{
				var e = ValidationReportException.MissingRequiredElement(nameof(EmbeddedImage), nameof(Name));
				result.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}

			if (MIMEType.Length == 0)
			{
				var e = ValidationReportException.MissingRequiredElement(nameof(EmbeddedImage), nameof(MIMEType));
				result.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}
			else if (!MIMEType.Equals("image/bmp", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/jpeg", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/gif", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/png", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/emf", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/wmf", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/x-png", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/x-wmf", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/x-emf", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/svg+xml", StringComparison.InvariantCultureIgnoreCase) &&
				!MIMEType.Equals("image/tiff", StringComparison.InvariantCultureIgnoreCase))
			{
				// The message is a resource string formatted with the element name. It is wrapped
				// in an InvalidOperationException for the entry.
				string s = string.Format(Resources.efw, nameof(EmbeddedImage));
				result.Add(new ValidationEntry(Severity.Error, s, new InvalidOperationException(s), this));
			}

			// Only checks that data is present. The content is not checked against the MIME type.
			if (ImageData.Length == 0)
			{
				var e = ValidationReportException.MissingRequiredElement(nameof(EmbeddedImage), nameof(ImageData));
				result.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}

			// Entries come out in the order name, MIME type, data.
			return result.ToArray();
		}
	}
}
