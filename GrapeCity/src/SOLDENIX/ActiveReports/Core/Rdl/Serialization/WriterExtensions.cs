using System;
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class WriterExtensions
	{
		/// <summary>
		/// Compares the value with the default value and write the element if it is different from the default value.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="writer">Writer.</param>
		/// <param name="propertyName">Property name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defaultValue">Default value.</param>
		public static void Write<T>(this XmlWriter writer, string propertyName, T value, T defaultValue)
		{
			// A value equal to its default is omitted, so readers must use the same default when
			// the element is missing.
			if (EqualityComparer<T>.Default.Equals(value, defaultValue))
			{
				return;
			}

			// ToString uses the current culture, so numbers and dates may vary by machine; a null
			// value that differs from the default throws here.
			writer.WriteElementString(propertyName, value.ToString());
		}

		/// <summary>
		/// Write element string with dynamic duo namespace.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="localName">local name</param>
		/// <param name="value">value</param>
		/// <param name="manager">serialization manager</param>
		public static void WriteDDElementString(this XmlWriter writer, string localName, string value, RdlSerializationContext manager)
		{
			// With the AR namespace, extension elements go unprefixed into the current default
			// namespace.
			if (manager.IsArNamespace)
			{
				writer.WriteElementString(localName, value);
			}
			else
			{
				// Otherwise the element is written with the dd prefix in the RDL extension
				// namespace, so that standard RDL readers can tell it apart.
				writer.WriteElementString("dd", localName, manager.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension), value);
			}
		}

		/// <summary>
		/// Writes start element tag regarding the namespace.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="localName">local name</param>
		/// <param name="manager">serialization manager</param>
		public static void WriteDDStartElement(this XmlWriter writer, string localName, RdlSerializationContext manager)
		{
			if (manager.IsArNamespace)
			{
				writer.WriteStartElement(localName);
			}
			else
			{
				writer.WriteStartElement("dd", localName, manager.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension));
			}
		}
	}
}
