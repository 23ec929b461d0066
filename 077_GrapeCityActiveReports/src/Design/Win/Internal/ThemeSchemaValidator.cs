/*
 * Reports whether an XML stream is well-formed and matches the Themes schema held in the common
 * resources. The whole stream is read through a validating reader whose settings are built once
 * and cached.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ThemeSchemaValidator
	{
		private static XmlReaderSettings _readerSettings;

		public static bool IsThemeValid(Stream stream)
		{
			// The reader validates against the Themes schema. A schema error thrown from the
			// handler comes out as InvalidOperationException. The whole document
			// is read.
			var reader = XmlReader.Create(stream, ReaderSettings);
			try
			{
				while (reader.Read())
				{
				}
			}
			catch (XmlException)
			{
				return false;
			}
			catch (InvalidOperationException)
			{
				return false;
			}

			return true;
		}

		private static XmlReaderSettings ReaderSettings
		{
			get
			{
				if (_readerSettings == null)
				{
					// The schema is parsed only when the settings are first built.
					var schema = XmlSchema.Read(new StringReader(Resources.CommonResources.Themes), null);
					_readerSettings = new XmlReaderSettings();
					_readerSettings.ValidationType = ValidationType.Schema;
					_readerSettings.Schemas.Add(schema);
					_readerSettings.ValidationEventHandler += (_, e) =>
					{
						// Warnings are ignored, and only errors make the theme invalid.
						if (e.Severity != XmlSeverityType.Error) return;
						throw new InvalidOperationException("Theme doesn't correspond to the schema");
					};
				}
				return _readerSettings;
			}
		}
	}
}
