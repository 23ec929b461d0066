/*
 * Supplies signing helpers: PrepareText builds the visible text of a signature stamp, and
 * GetHashAlgorithms maps a digest choice to its OID string. When no custom text is set, the stamp
 * text is assembled one line per visible field. A field's line is prefixed with its localized
 * label when the field asks for a label and its property carries a SignatureLabelAttribute.
 */
using System;
using System.ComponentModel;
using System.Text;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using GrapeCity.Documents.Pdf.Security;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.Signing
{
	internal static class PdfSignatureHelper
	{
		public static string PrepareText(PdfSignature signature)
		{
			// Non-empty custom text replaces the generated field lines entirely.
			if (!string.IsNullOrEmpty(signature.Stamp.CustomText))
			{
				return signature.Stamp.CustomText;
			}

			// The fixed order of lines is name, distinguished name, date, contact, reason,
			// location. Each line ends with a newline, including the last.
			StringBuilder builder = new StringBuilder();

			if (IsFieldVisible(signature.Name))
			{
				builder.AppendLine(GetFieldText<string>(signature, nameof(signature.Name)));
			}
			if (IsFieldVisible(signature.DistinguishedName))
			{
				builder.AppendLine(GetFieldText<string>(signature, nameof(signature.DistinguishedName)));
			}
			if (IsFieldVisible(signature.SignDate))
			{
				builder.AppendLine(GetFieldText<DateTime>(signature, nameof(signature.SignDate)));
			}
			if (IsFieldVisible(signature.Contact))
			{
				builder.AppendLine(GetFieldText<string>(signature, nameof(signature.Contact)));
			}
			if (IsFieldVisible(signature.Reason))
			{
				builder.AppendLine(GetFieldText<string>(signature, nameof(signature.Reason)));
			}
			if (IsFieldVisible(signature.Location))
			{
				builder.AppendLine(GetFieldText<string>(signature, nameof(signature.Location)));
			}
			return builder.ToString();
		}

		/// <summary>
		/// For SignDate, T is DateTime, a value type, so the Value null test never hides that
		/// field.
		/// </summary>
		private static bool IsFieldVisible<T>(SignatureField<T> field)
		{
			return field != null && field.Visible && field.Value != null;
		}

		private static string GetFieldText<T>(PdfSignature signature, string name)
		{
			// The field is found by property name through TypeDescriptor, so the label attribute
			// has to be on the PdfSignature property itself.
			PropertyDescriptor property = TypeDescriptor.GetProperties(signature)[name];
			if (property != null)
			{
				SignatureField<T> field = (SignatureField<T>)property.GetValue(signature);
				if (field != null && field.ShowLabel)
				{
					SignatureLabelAttribute attr =
						(SignatureLabelAttribute)property.Attributes[typeof(SignatureLabelAttribute)];
					if (attr != null)
					{
						// For example, a label "Reason:" and a field text "Approval" give "Reason:
						// Approval". The text comes from the field's own ToString.
						return $"{attr.ResourceValue} {field}";
					}
				}

				if (field != null)
				{
					return field.ToString();
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// An algorithm with no case here throws ArgumentOutOfRangeException.
		/// </summary>
		public static string GetHashAlgorithms(SignatureDigestAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case SignatureDigestAlgorithm.SHA1:
					return OID.HashAlgorithms.SHA1.ID;
				case SignatureDigestAlgorithm.SHA256:
					return OID.HashAlgorithms.SHA256.ID;
				case SignatureDigestAlgorithm.SHA384:
					return OID.HashAlgorithms.SHA384.ID;
				case SignatureDigestAlgorithm.SHA512:
					return OID.HashAlgorithms.SHA512.ID;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		
	}
}
