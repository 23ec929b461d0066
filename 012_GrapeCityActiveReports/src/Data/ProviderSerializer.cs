/*
 * Converts data sources to and from XML elements. Serialize writes the connection string, SQL, and
 * any non-default timeout or credentials mode as attributes, and the Deserialize overloads read
 * them back. ToStream wraps one provider element in a "root" element, and FromStream undoes this:
 * it takes the root's first child and picks a concrete data source type from that child's tag
 * name. For a DbDataSource tag, the Name attribute written by Serialize is matched against the
 * configured provider invariant names.
 */
namespace GrapeCity.ActiveReports.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using GrapeCity.ActiveReports.Configuration;
    using GrapeCity.ActiveReports.Internal;

    /// <summary>
    /// Enables serializing and deserializing an <see cref="IDbDataProvider">IDbDataProvider</see> object using XML.
    /// </summary>
    public static class ProviderSerializer
    {
        /// <summary>
        /// Serializes the specified object to stream.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public static MemoryStream ToStream(object provider)
        {
            // Any object that is not an IDbDataProvider gives null, not a stream.
            if (provider is not IDbDataProvider)
            {
                return null;
            }
            var doc = new XmlDocument();
            // The root wrapper gives FromStream a single document element whose first child is the
            // provider node.
            doc.AppendChild(doc.CreateElement("root"));
            ((IXmlPersistable)provider).XmlWrite(doc, doc.DocumentElement!);
            var ms = new MemoryStream();
            doc.Save(ms);
            // The stream is rewound so the caller can read it from the start without seeking.
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Deserializes an object from a stream.
        /// </summary>
        /// <param name="stream">The stream containing the XML to deserialize.</param>
        /// <returns>The deserialized model.</returns>
        public static object FromStream(Stream stream)
        {
            var doc = new XmlDocument();
            var settings = new XmlReaderSettings();
            // Input containing a DTD makes Load throw an XmlException, and with a null resolver no
            // external resources are fetched.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            // The caller's stream stays open after reading because the caller owns it.
            settings.CloseInput = false;
            using (var reader = XmlReader.Create(stream, settings))
            {
                doc.Load(reader);
            }

            // If the root has no child, the null-forgiven FirstChild reaches Deserialize, which
            // throws ArgumentNullException.
            return doc.DocumentElement is { } documentElement
                ? Deserialize(documentElement.FirstChild!, SectionReport.ConfigurationManager.DataProviders)
                : null;
        }

        internal static XmlNode Serialize(XmlDocument document, IDbDataProvider provider, string tagName, string name = null)
        {
            var node = document.CreateElement(tagName);
            // A blank name writes no Name attribute, so a DbDataSource tag read back later matches
            // no provider and gives null.
            if (!string.IsNullOrWhiteSpace(name))
            {
                node.SetAttribute("Name", name);
            }

            XmlAttribute attr;
            // If encryption throws, the connection string is stored unencrypted under "Connect"
            // instead of "ConnectF"; Deserialize accepts either form.
            try
            {
                var connStr = CryptoHelper.Encrypt(CryptoMode.TripleDes, provider.ConnectionString);
                attr = document.CreateAttribute("ConnectF");
                attr.Value = connStr;
            }
            catch (Exception)
            {
                attr = document.CreateAttribute("Connect");
                attr.Value = provider.ConnectionString;
            }

            node.Attributes!.Append(attr);
            attr = document.CreateAttribute("SQL");
            attr.Value = provider.CommandText;
            node.Attributes.Append(attr);
            // The timeout is written only when it differs from 30. On reading, a missing attribute
            // leaves the provider's current value unchanged.
            if (provider.CommandTimeout != DbDataSource.DefaultTimeout)
            {
                attr = document.CreateAttribute("CommandTimeout");
                attr.Value = provider.CommandTimeout.ToString();
                node.Attributes.Append(attr);
            }

            // Auto is omitted because Deserialize resets a missing attribute to Auto.
            if (provider.CredentialsMode != CredentialsMode.Auto)
            {
                attr = document.CreateAttribute("CredentialsMode");
                attr.Value = provider.CredentialsMode.ToString();
                node.Attributes.Append(attr);
            }

            return node;
        }

        internal static void Deserialize(XmlNode node, IDbDataProvider provider)
        {
            // The plain "Connect" attribute wins over "ConnectF" (TripleDES), which wins over
            // "ConnectE" (Rijndael). If none is present, the provider's connection string is left
            // as it was.
            var attrConnect = node.Attributes!["Connect"];
            if (attrConnect != null)
            {
                provider.ConnectionString = attrConnect.Value!;
            }
            else
            {
                attrConnect = node.Attributes["ConnectF"];
                if (attrConnect != null)
                {
                    try
                    {
                        provider.ConnectionString = CryptoHelper.Decrypt(CryptoMode.TripleDes, attrConnect.Value!);
                    }
                    catch (PlatformNotSupportedException ex)
                    {
                        throw new ReportException("Cannot use TripleDEC algorithm to decode connection string, please decode and resave RPX file with 'Connect' attribute", ex);
                    }
                }
                else
                {
                    attrConnect = node.Attributes["ConnectE"];
                    if (attrConnect != null)
                    {
                        provider.ConnectionString = CryptoHelper.Decrypt(CryptoMode.Rijndael, attrConnect.Value!);
                    }
                }
            }

            var attrSQL = node.Attributes["SQL"];
            if (attrSQL != null)
            {
                provider.CommandText = attrSQL.Value!;
            }

            var attrTimeout = node.Attributes["CommandTimeout"];
            if (attrTimeout != null)
            {
                // int.Parse throws on a non-numeric value, so a malformed timeout stops the whole
                // read.
                provider.CommandTimeout = int.Parse(attrTimeout.Value!);
            }

            var attrCredentialsMode = node.Attributes["CredentialsMode"];
            if (attrCredentialsMode != null)
            {
                provider.CredentialsMode = (CredentialsMode)Enum.Parse(typeof(CredentialsMode), attrCredentialsMode.Value!);
            }
            else
            {
                // Unlike the timeout, a missing credentials mode is reset to Auto rather than
                // kept.
                provider.CredentialsMode = CredentialsMode.Auto;
            }
        }

        internal static IDataSource Deserialize(XmlNode node, IList<DataProviderInfo>? dataProviders)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }
            var value = node.Attributes?["CredentialsMode"]?.Value;
            var credentialsMode = CredentialsMode.Auto;
            if (!string.IsNullOrEmpty(value))
            {
                // TryParse means an unrecognized mode text does not throw here.
                Enum.TryParse<CredentialsMode>(value, out credentialsMode);
            }

            // The tag name picks the concrete type, and the Name attribute only matters for
            // DbDataSource tags.
            var dataSource = CreateDataSource(dataProviders, node.Name, node.Attributes?["Name"]?.Value, credentialsMode);
            // A null result from an unmatched provider skips XmlRead and is returned as null.
            dataSource?.XmlRead(node);
            return dataSource;
        }

        private static IDataSource CreateDataSource(IList<DataProviderInfo>? dataProviders, string tagName, string? name = null, CredentialsMode credentialsMode = CredentialsMode.Auto)
        {
            switch (tagName)
            {
                case "CsvDataSource":
                    return new CsvDataSource();
                case "JsonDataSource":
                    return new JsonDataSource();
                case "XmlDataSource":
                    return new XMLDataSource();
                case "OleDbDataSource":
                    // The credentials mode parsed from the attribute is applied here only for the
                    // OleDb, Odbc and SqlDb types. DbDataSource gets its mode later in XmlRead,
                    // through the other Deserialize overload.
                    return new OleDBDataSource { CredentialsMode = credentialsMode };
                case "OdbcDataSource":
                    return new OdbcDataSource { CredentialsMode = credentialsMode };
                case "SqlDbDataSource":
                    return new SqlDBDataSource { CredentialsMode = credentialsMode };
                case "DbDataSource":
                    {
                        // A null list falls back to the providers from the report configuration.
                        // For example, Name "MySql" matches invariant name "MYSQL" because both
                        // sides are lowercased.
                        foreach (var dataProvider in dataProviders ?? SectionReport.ConfigurationManager.DataProviders)
                        {
                            if (name?.ToLowerInvariant() == dataProvider.InvariantName.ToLowerInvariant())
                            {
                                return new DbDataSource(dataProvider);
                            }
                        }
                        return null;
                    }
                default:
                    // Any tag not listed here throws, whereas an unknown DbDataSource provider
                    // name gives null.
                    throw new ArgumentException("Unknown DataSource name:" + tagName);
            }
        }
    }
}
