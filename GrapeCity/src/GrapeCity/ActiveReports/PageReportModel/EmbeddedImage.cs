/*
 * Describes an image stored inside the report as a name, a MIME type and a data string. Validate
 * reports a missing name, a missing or unlisted MIME type, and missing data, as separate errors.
 * Setters turn null into "", so these checks test only Length.
 */
using GrapeCity.ActiveReports.Rdl.Validation;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{

    [Serializable]
    public sealed class EmbeddedImage : IValidateable
    {

        /// <summary>
        /// All three start as "" so that Validate's Length checks are safe on a new instance.
        /// </summary>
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
        /// <summary>
        /// The three checks are independent, so a fully empty image yields three errors.
        /// </summary>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            List<ValidationEntry> validationEntries = new List<ValidationEntry>();
            if (Name.Length == 0)
            {
                var e = ValidationReportException.MissingRequiredElement("EmbeddedImage", "Name");

                validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
            }
            // An empty type gets the missing-element error. Otherwise the type must equal one of
            // ten listed image types, ignoring case. For example, "IMAGE/PNG" passes, while
            // "image/tiff" reaches the invalid-image error.
            if (MIMEType.Length == 0)
            {
                var e = ValidationReportException.MissingRequiredElement("EmbeddedImage", "MIMEType");

                validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
            }
            else if (!MIMEType.Equals("image/bmp", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/jpeg", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/gif", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/png", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/emf", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/wmf", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/x-png", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/x-emf", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/svg+xml", StringComparison.InvariantCultureIgnoreCase)
                 && !MIMEType.Equals("image/x-wmf", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only the element name goes into the resource message; the rejected type itself
                // is not included.
                string es = string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.EmbeddedImage_InvalidImage, "EmbeddedImage");

                validationEntries.Add(new ValidationEntry(Severity.Error, es, new InvalidOperationException(es), this));
            }
            // Only emptiness is checked; the content of the data string is not examined.
            if (ImageData.Length == 0)
            {
                var e = ValidationReportException.MissingRequiredElement("EmbeddedImage", "ImageData");

                validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
            }
            return validationEntries.ToArray();
        }
    }

    [Serializable]
    public sealed class EmbeddedImageCollection : System.Collections.ObjectModel.Collection<EmbeddedImage>
    {
        public EmbeddedImageCollection()
        { }
    }
}
