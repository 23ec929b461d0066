/*
 * An image report item. Its picture comes from Source together with Value and MIMEType
 * expressions, and it has sizing and alignment settings. The alignment setters check each value
 * against an enum before storing it. GetExpressions adds the localized Value and MIMEType variants
 * to the base expressions, followed by MIMEType and Value. Validate reports a missing value, a
 * missing MIME type for database images, and AutoSize inside a fixed page, then appends the base
 * class's results.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [LocalizedDisplayName("ImageDisplayName")]
    [ToolboxItem(false)] // hide from tool box
    public sealed class Image : ReportItem
    {
        /// <summary>
        /// Accessibility properties for the read screen utilities (adds TabIndex Accessibility tag for the html)
        /// </summary>
        public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

        public Image()
        { }

        /// <summary>
        /// ValidateEnum runs before the field is assigned, so a value it rejects is never stored.
        /// </summary>
        public ExpressionInfo VerticalAlignment
        {
            get
            {
                return _verticalAlignment;
            }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(VerticalAlign));
                _verticalAlignment = value;
            }
        }

        public ExpressionInfo HorizontalAlignment
        {
            get
            {
                return _horizontalAlignment;
            }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(HorizontalAlignment));
                _horizontalAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the source for the report item.
        /// </summary>
        public ImageSource Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies an image value expression.
        /// </summary>
        public ExpressionInfo Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// The MIMEType element is required when Source is set to Database.
        /// </summary>
        public ExpressionInfo MIMEType
        {
            get
            {
                return _mimeType;
            }
            set
            {
                _mimeType = value;
            }
        }

        /// <summary>
        /// Gets or sets how the image is sized within the report item.
        /// </summary>
        public ImageSizing Sizing
        {
            get
            {
                return _sizing;
            }
            set
            {
                _sizing = value;
            }
        }

        /// <inheritdoc />
        public override ExpressionInfo[] GetExpressions()
        {
            var baseExpressions = base.GetExpressions();
            var localizedValues =
                RomUtils.GetAllLocalizedValues(this, "Value", ExpressionInfo.FromString);
            var localizedMimeTypes =
                RomUtils.GetAllLocalizedValues(this, "MIMEType", ExpressionInfo.FromString);
            // The array holds base (B), localized values (V), localized MIME types (M), then two
            // slots, so its size is B+V+M+2. For example, with B=3, V=2 and M=1 the size is 8:
            // base at 0–2, values at 3–4, MIME type at 5, MIMEType at 6 and Value at 7.
            int size = baseExpressions.Length + 2;
            if (localizedValues != null)
                size += localizedValues.Length;
            if (localizedMimeTypes != null)
                size += localizedMimeTypes.Length;
            var expressions = new ExpressionInfo[size];
            baseExpressions.CopyTo(expressions, 0);
            localizedValues?.CopyTo(expressions, baseExpressions.Length);
            // The start index is size−M−2, which equals B+V, so MIME types follow the values. When
            // the list is null, ?. skips the whole call, so its Length is never read.
            localizedMimeTypes?.CopyTo(expressions, expressions.Length - localizedMimeTypes.Length - 2);
            expressions[expressions.Length - 2] = MIMEType;
            expressions[expressions.Length - 1] = Value;
            // Nulls from any part, including a null Value or MIMEType, are removed, so the result
            // can be shorter than the array.
            return expressions.Where(x => x != null).ToArray();
        }

        /// <inheritdoc />
        public override ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null) throw new System.ArgumentNullException("context");
            System.Collections.ArrayList validationEntries = new ArrayList();
            // A missing Value is reported only as Information, not as an error.
            if (Value == null || Value.IsEmptyString)
            {
                var e = Rdl.Validation.ValidationReportException.MissingRequiredElement("Image", "Value");

                validationEntries.Add(new ValidationEntry(Severity.Information, e.Message, e, this));
            }
            // MIMEType is required only for database images; other sources accept an empty one.
            if (Source == ImageSource.Database)
            {
                if (MIMEType == null || MIMEType.IsEmptyString)
                {
                    var e = Rdl.Validation.ValidationReportException.MissingRequiredElement("Image", "MIMEType");

                    validationEntries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
                }
            }
            // AutoSize is reported as Information when the image sits in a fixed page, and the
            // item's Name goes into the message.
            if (ReportComponentValidation.IsInFixedPage(this) && Sizing == ImageSizing.AutoSize)
            {
                string es = string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.AutoSize_Not_Supported, Name);

                validationEntries.Add(new ValidationEntry(Severity.Information, es, this));
            }
            ReportComponentValidation.AddExpressionWarning(Value, validationEntries, context, "InvalidUnnamedElementExpression", new object[] { "Image", "Value", Value }, this);
            ReportComponentValidation.AddExpressionWarning(MIMEType, validationEntries, context, "InvalidUnnamedElementExpression", new object[] { "Image", "MIMEType", MIMEType }, this);
            // Base checks are added after the image-specific ones, so they appear last in the
            // result.
            validationEntries.AddRange(base.Validate(context));
            return (ValidationEntry[])validationEntries.ToArray(typeof(ValidationEntry));
        }

        /// <summary>
        /// Source and Sizing start at their enums' zero values. The alignments start from the
        /// expressions "Left" and "Top" without going through the validating setters.
        /// </summary>
        private ImageSource _source;
        private ImageSizing _sizing;
        private ExpressionInfo _mimeType = ExpressionInfo.EmptyString;
        private ExpressionInfo _value = ExpressionInfo.EmptyString;
        private ExpressionInfo _horizontalAlignment = ExpressionInfo.Parse("Left");
        private ExpressionInfo _verticalAlignment = ExpressionInfo.Parse("Top");
    }
}
