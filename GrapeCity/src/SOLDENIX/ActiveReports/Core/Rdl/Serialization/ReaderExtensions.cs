using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>Provides extension methods for reading and validating values of report objects.</summary>
	[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "reviewed")]
	internal static class ReaderExtensions
	{
		/// <summary>
		/// Resolved once per process when the class is first used.
		/// </summary>
		private static string RdlExtensionNamespaceURI = ReportSchemas.GetRdlNamespaceUri(GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.RdlExtension);

		/// <summary> Reads a value as int? between min and max. </summary>
		/// <param name="reader">XmlReader</param>
		/// <param name="min">Min value of the result.</param>
		/// <param name="max">Max alue of rhe result.</param>
		/// <returns>An integer.</returns>
		public static int? ReadNullableInt(this RdlXmlReader reader, int min, int max)
		{
			// Position is captured before ReadString moves the reader, so errors point at the
			// element start.
			var lineNum = reader.LineNumber;
			var linePos = reader.LinePosition;

			// Every error from this method is reported under the name PointWidth, whatever the
			// element is.
			return ValueValidator.ValidateNullableInteger(reader.ReadString(), "PointWidth", min, max, lineNum, linePos);
		}

		/// <summary>
		/// Reads a value as report Length and report error is exists.
		/// </summary>
		/// <param name="reader">An XmlReader to read from.</param>
		/// <param name="fallbackValue">Value to return if invalid</param>
		/// <returns>Report Length value.</returns>
		public static Length ReadLength(this RdlXmlReader reader, Length fallbackValue)
		{
			var lineNum = reader.LineNumber;
			var linePos = reader.LinePosition;

			if (Length.TryParse(reader.ReadString(), out var result))
			{
				return result;
			}

			// The local name is read after ReadString has moved the reader, so the reported name
			// may differ from the element that was parsed.
			ValueValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNum, linePos);
			return fallbackValue;
		}

		/// <summary>Reads an enum value from the reader.</summary>
		/// <typeparam name="T">An enum type to cast to.</typeparam>
		/// <param name="reader">An XmlReader to read from.</param>
		/// <param name="defaultValue">If any error occurs then return it.</param>
		/// <returns>An enum value.</returns>
		public static T? ReadEnum<T>(this RdlXmlReader reader, T? defaultValue) where T : struct
		{
			int lineNum = reader.LineNumber;
			int linePos = reader.LinePosition;
			// The local name is captured before ReadString too, since it changes once the reader
			// moves.
			string localName = reader.LocalName;
			try
			{
				// Enum.Parse also accepts numeric strings, including values not defined in the
				// enum.
				return (T)Enum.Parse(typeof(T), reader.ReadString());
			}
			catch (ArgumentException)
			{
				ValueValidator.ProcessInvalidDataTypeError(localName, lineNum, linePos);
			}

			return defaultValue;
		}

		/// <summary>Reads an enum value from the reader.</summary>
		/// <typeparam name="T">An enum type to cast to.</typeparam>
		/// <param name="reader">An XmlReader to read from.</param>
		/// <param name="defaultValue">If any error occurs then return it.</param>
		/// <param name="ignoreCase">Ignore char case.</param>
		/// <returns>An enum value.</returns>
		public static T ReadEnum<T>(this RdlXmlReader reader, T defaultValue, bool ignoreCase = false)
		{
			var lineNum = reader.LineNumber;
			var linePos = reader.LinePosition;
			var localName = reader.LocalName;
			try
			{
				var value = reader.ReadString();
				return (T)Enum.Parse(typeof(T), value, ignoreCase);
			}
			catch (ArgumentException)
			{
				ValueValidator.ProcessInvalidDataTypeError(localName, lineNum, linePos);
			}

			return defaultValue;
		}

		/// <summary>
		/// Reads and validates boolean value.
		/// </summary>
		/// <param name="reader">Reader.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <returns>Bool value.</returns>
		public static bool Read(this RdlXmlReader reader, bool defaultValue)
		{
			var lineNum = reader.LineNumber;
			var linePos = reader.LinePosition;
			var localName = reader.LocalName;

			try
			{
				// Only a FormatException is turned into a validation error and the default; other
				// exceptions propagate.
				return reader.ReadBool();
			}
			catch (FormatException)
			{
				ValueValidator.ProcessInvalidDataTypeError(localName, lineNum, linePos);
			}

			return defaultValue;
		}

		/// <summary>
		/// Return whether the namespace is rdl extension namespace.
		/// </summary>
		/// <param name="reader">Reader.</param>
		/// <returns>True if the namespace is rdl extension, false otherwise.</returns>
		public static bool IsDDRdlExtensionNamespace(this RdlXmlReader reader)
		{
			// The comparison ignores case, unlike the exact namespace match an XML parser applies.
			return string.Equals(RdlExtensionNamespaceURI, reader.NamespaceURI, StringComparison.OrdinalIgnoreCase);
		}
	}
}
