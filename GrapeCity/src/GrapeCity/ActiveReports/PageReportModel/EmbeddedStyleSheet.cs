/*
 * Holds a named style sheet as text and validates that the name and text are both present. One
 * constructor fills the text by serializing a StyleSheet; the parameterless one leaves both fields
 * "".
 */
using GrapeCity.ActiveReports.Rdl.Validation;
using System;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public sealed class EmbeddedStyleSheet : IValidateable
    {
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

        private string _data = "";
        private string _name = "";

        /// <summary>
        /// The name is stored directly, without the setter's null-to-"" step.
        /// </summary>
        public EmbeddedStyleSheet(string name, StyleSheet styleSheet)
        {
            _name = name;
            using (MemoryStream ms = new MemoryStream())
            {
                // Save writes into the memory stream. The bytes are then decoded with
                // Encoding.Unicode (UTF-16 little-endian), so the text is correct only if Save
                // wrote that encoding.
                styleSheet.Save(ms);
                _data = System.Text.Encoding.Unicode.GetString(ms.ToArray());
            }
        }

        public EmbeddedStyleSheet()
        {
        }

        /// <summary>
        /// Both checks are independent; an empty instance yields two errors.
        /// </summary>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            List<ValidationEntry> validationEntries = new List<ValidationEntry>();
            if (Name.Length == 0)
            {
                var e = ValidationReportException.MissingRequiredElement("EmbeddedStyleSheet", "Name");

                validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
            }
            if (Data.Length == 0)
            {
                var e = ValidationReportException.MissingRequiredElement("EmbeddedStyleSheet", "Data");

                validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
            }
            return validationEntries.ToArray();
        }
    }
}
