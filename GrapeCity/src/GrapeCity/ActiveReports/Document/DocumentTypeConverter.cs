/*
 * Converts a SectionDocument to and from a string that holds only its name. It also converts a
 * document to an InstanceDescriptor, so designer serialization can recreate it through the
 * one-string constructor. Any other source or destination type is passed to
 * ExpandableObjectConverter.
 */
using System;
using GrapeCity.ActiveReports.Core.Document;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using GrapeCity.ActiveReports.Document.Section;
using System.Reflection;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Supports the SectionDocument class and generic document classes
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DocumentTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string stringValue = value as string;

				// Any string becomes a new document with that name, so "Sales" yields a fresh
				// SectionDocument named "Sales".
				return new SectionDocument()
				{
					Name = stringValue,
				};
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			if (destinationType == typeof(string))
				return (value as SectionDocument).Name;
			if (destinationType == typeof(InstanceDescriptor))
			{
				SectionDocument doc = value as SectionDocument;
				// Looks up the (string) constructor on the runtime type and passes the name as its
				// sole argument.
				return new InstanceDescriptor((MemberInfo)doc.GetType().GetConstructor(new Type[] { typeof(string) }), (System.Collections.ICollection)new object[] { doc.Name });
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
