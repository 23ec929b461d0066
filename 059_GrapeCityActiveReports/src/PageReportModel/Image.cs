using System;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.PageReportModel.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///   Report item that displays an image.
	/// </summary>
	[LocalizedDisplayName("ImageDisplayName")]
	[ToolboxItem(false)]
	public sealed class Image : ReportItem
	{
		private ImageSource _source;

		private ImageSizing _sizing;

		private ApplyExifOrientation _applyExifOrientation;

		private ExpressionInfo _mimeType = ExpressionInfo.EmptyString;

		private ExpressionInfo _value = ExpressionInfo.EmptyString;

		private ExpressionInfo _horizontalAlignment = ExpressionInfo.FromString("Left");

		private ExpressionInfo _verticalAlignment = ExpressionInfo.FromString("Top");

		public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		///   Create a new image report item.
		/// </summary>
		public Image()
		{
		}

		/// <summary>
		///   Vertical alignment of the image in the containing rectangle. Enumerates <see cref="VerticalAlign" />.
		/// </summary>
		public ExpressionInfo VerticalAlignment
		{
			get => _verticalAlignment;
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(VerticalAlign));
				_verticalAlignment = value;
			}
		}

		/// <summary>
		///   Horizontal alignment of the image in the containing rectangle. Enumerates
		///   <see cref="HorizontalAlignment" />.
		/// </summary>
		public ExpressionInfo HorizontalAlignment
		{
			get => _horizontalAlignment;
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(HorizontalAlignment));
				_horizontalAlignment = value;
			}
		}

		/// <summary>
		///   Source of the image data.
		/// </summary>
		public ImageSource Source
		{
			get => _source;
			set => _source = value;
		}

		/// <summary>
		///   Image data. Content meaning depends on <see cref="Source" />.
		/// </summary>
		/// <remarks>
		///   <para>
		///     Embedded: ID of the image in the <see cref="EmbeddedImages" /> collection of the report definition.
		///   </para>
		///   <para>
		///     External: URL of the image. Use a FlieURL scheme to refer to image in local file system (but not a UNC
		///     path). For example the following formula would be used to refer to an image in the user's profile folder.<br />
		///     =&quot;file:&quot; &amp; Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) &amp;
		///     &quot;/Adventureworks_logo.jpg&quot;
		///   </para>
		///   <para>Database: Image data stored as a byte stream in the database.</para>
		/// </remarks>
		public ExpressionInfo Value
		{
			get => _value;
			set => _value = value;
		}

		/// <summary>
		///   MIME type of the image data. Applies only when type is Database.
		/// </summary>
		public ExpressionInfo MIMEType
		{
			get => _mimeType;
			set => _mimeType = value;
		}

		/// <summary>
		///   Sizing behavior for the image.
		/// </summary>
		public ImageSizing Sizing
		{
			get => _sizing;
			set => _sizing = value;
		}

		/// <summary>
		///   ApplyExifOrientation behavior for the image.
		/// </summary>
		public ApplyExifOrientation ApplyExifOrientation
		{
			get => _applyExifOrientation;
			set => _applyExifOrientation = value;
		}

		/// <inheritdoc />
		public override ExpressionInfo[] GetExpressions()
		{
			// Layout of the result: base expressions, then the localized Value entries, then the
			// localized MIMEType entries, then MIMEType and Value in the last two slots. For
			// example, with 3 base expressions, 2 localized Values and 1 localized MIMEType, count
			// is 8 and localized MIMEType goes to index 8-1-2=5.
			var exps = base.GetExpressions();
			var localExps1 = RomUtils.GetAllLocalizedValues<ExpressionInfo>(this, "Value", ExpressionInfo.FromString);
			var localExps2 = RomUtils.GetAllLocalizedValues<ExpressionInfo>(this, "MIMEType", ExpressionInfo.FromString);
			// The two extra slots are for MIMEType and Value themselves.
			var count = exps.Length + 2;
			if (localExps1 != null)
				count += localExps1.Length;
			if (localExps2 != null)
				count += localExps2.Length;

			var result = new ExpressionInfo[count];
			exps.CopyTo(result, 0);
			if (localExps1 != null)
				localExps1.CopyTo(result, exps.Length);
			if (localExps2 != null)
				localExps2.CopyTo(result, result.Length - localExps2.Length - 2);

			result[result.Length - 2] = MIMEType;
			result[result.Length - 1] = Value;

			// Any null entries, such as a MIMEType or Value set to null, are dropped. The returned
			// array can therefore be shorter than count.
			return result.Where(x => x != null).ToArray();
		}


		/// <inheritdoc />
		public override ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var entryList = new ArrayList();

			// A missing Value is reported only as Information, not Error, so a report can still
			// contain an image with no data.
			if (Value == null || Value.IsEmptyString)
			{
				var exception = ValidationReportException.MissingRequiredElement("Image", "Value");
				entryList.Add(new ValidationEntry(Severity.Information, exception.Message, exception, this));
			}


			// MIMEType is required only for Database images. Embedded and External images carry
			// their own type.
			if (Source == ImageSource.Database)
			{
				if (MIMEType == null || MIMEType.IsEmptyString)
				{
					var exception = ValidationReportException.MissingRequiredElement("Image", "MIMEType");
					entryList.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
				}
			}

			// A fixed Width or Height combined with AutoSize is only a note, because the two
			// settings conflict.
			if (ExpressionValidator.IsWidthOrHeightDefined(this) && Sizing == ImageSizing.AutoSize)
			{
				var message = string.Format(Resources.ecz, Name);
				entryList.Add(new ValidationEntry(Severity.Information, message, this));
			}
			ExpressionValidator.Validate(Value, entryList, context, "InvalidUnnamedElementExpression", new object[] { "Image", "Value", Value }, this);
			ExpressionValidator.Validate(MIMEType, entryList, context, "InvalidUnnamedElementExpression", new object[] { "Image", "MIMEType", MIMEType }, this);

			// Base report item entries come after the image-specific entries.
			entryList.AddRange(base.Validate(context));

			return (ValidationEntry[])entryList.ToArray(typeof(ValidationEntry));
		}
	}
}
