/*
 * Validates a theme stream against an XML schema read from the Themes resource text. IsThemeValid
 * reads the stream to its end and turns XML syntax errors and schema errors into false.
 */
using System.IO;
using System.Xml;
using System.Xml.Schema;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Reads the whole document, so schema errors anywhere in it are seen.
	/// </summary>
	internal static class ThemeValidator
	{
		/// <summary>
		/// Built on first use and reused by every later call.
		/// </summary>
		private static XmlReaderSettings _readerSettings;
		public static bool IsThemeValid(Stream content)
		{
			XmlReader xmlReader = XmlReader.Create(content, ReaderSettings);
			try
			{
				while(xmlReader.Read())
				{
				}
			}
			catch(XmlException)
			{
				return false;
			}
			catch(System.InvalidOperationException)
			{
				// Schema errors reach this catch through the handler's exception; warnings are
				// ignored.
				return false;
			}
			return true;
		}
		private static XmlReaderSettings ReaderSettings
		{
			get
			{
				if(_readerSettings == null)
				{
					XmlReaderSettings val = new XmlReaderSettings();
					// Used only to read the schema text, with DTDs prohibited and no resolver for
					// external references.
					val.DtdProcessing = DtdProcessing.Prohibit;
					val.XmlResolver = null;
					using(XmlReader val2 = XmlReader.Create(new StringReader(CommonResources.Themes), val))
					{
						XmlSchema xmlSchema = XmlSchema.Read(val2, null);
						_readerSettings = new XmlReaderSettings();
						// These are the settings that validate themes; val served only to load the
						// schema.
						_readerSettings.ValidationType = ValidationType.Schema;
						_readerSettings.Schemas.Add(xmlSchema);
						_readerSettings.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
						{
							if(e.Severity == XmlSeverityType.Error)
							{
								throw new System.InvalidOperationException("Theme doesn't correspond to the schema");
							}
						};
					}
				}
				return _readerSettings;
			}
		}
	}
}
