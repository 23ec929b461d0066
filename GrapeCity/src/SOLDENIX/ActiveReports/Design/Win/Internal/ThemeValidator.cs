using System;
using System.IO;
using System.Resources;
using System.Xml;
using System.Xml.Schema;
using Path = System.IO.Path;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Validates theme documents against the themes schema.
    /// </summary>
    internal static class ThemeValidator
    {
        private static XmlReaderSettings _readerSettings;

        public static bool IsThemeValid(Stream themeStream)
        {
            // A schema error is raised as InvalidOperationException from the validation handler.
            // The whole document is read, so errors anywhere in it are seen. The reader is not
            // disposed.
            XmlReader reader = XmlReader.Create(themeStream, ReaderSettings);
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
                // Lazy and not locked, so two threads may each build settings; either result is
                // equal.
                if (_readerSettings == null)
                {
                    XmlSchema schema = XmlSchema.Read(new StringReader(GrapeCity.ActiveReports.Design.Resources.CommonResources.Themes), null);
                    _readerSettings = new XmlReaderSettings();
                    _readerSettings.ValidationType = ValidationType.Schema;
                    _readerSettings.Schemas.Add(schema);
                    _readerSettings.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
                    {
                        if (e.Severity == XmlSeverityType.Error)
                            throw new InvalidOperationException("Theme doesn't correspond to the schema");
                    };
                }
                return _readerSettings;
            }
        }
    }
}
