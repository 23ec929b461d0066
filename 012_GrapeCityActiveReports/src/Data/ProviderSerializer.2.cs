/*
 * Converts database-style data sources to and from XML elements, and wraps them in a standalone
 * document for stream transfer. ToStream places the source's element under a "root" element, and
 * FromStream reads the first child of that root back, so the two work as a pair. On reading, the
 * tag name picks the concrete data source type, and the "Name" attribute picks the provider for
 * generic DbDataSource tags. That object's own XmlRead then fills it in, with the shared
 * connection, SQL, timeout and credentials attributes handled here.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Provides a set of methods for serialization/deserialization of data sources.
    /// </summary>
    public static class ProviderSerializer
    {
        /// <summary>
        /// Serializes the data source to a memory stream.
        /// </summary>
        /// <param name="provider">The <see cref="Object"/> instance containing the information needed to serialize the data source.</param>
        /// <returns>The <see cref="MemoryStream"/> containing the serialized data source.</returns>
        public static MemoryStream ToStream(object provider)
        {
            // Only IDbDataSource implementations are written; anything else yields null rather
            // than an empty document.
            if (!(provider is IDbDataSource))
            {
                return null;
            }
            var xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateElement("root"));
            ((IXmlPersistable)provider).XmlWrite(xmlDoc, xmlDoc.DocumentElement);
            var ms = new MemoryStream();
            xmlDoc.Save(ms);
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Deserializes a data source from a stream.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> containing the serialized data source.</param>
        /// <returns>The <see cref="IDataSource"/> object.</returns>
        public static object FromStream(Stream stream)
        {
            var xml = new XmlDocument();
            // DTDs are refused and no external resolver is used; CloseInput is false, so the
            // caller's stream stays open after loading.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, CloseInput = false };
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                xml.Load(reader);
            }

            if (xml.DocumentElement != null)
            {
                // The data source element is expected as the first child of the root, matching the
                // layout ToStream produces; an empty root makes Deserialize throw
                // ArgumentNullException.
                return Deserialize(xml.DocumentElement.FirstChild, SectionReport.ConfigurationManager.DataProviders);
            }

            return null;
        }

        internal static XmlNode Serialize(XmlDocument document, IDbDataSource provider, string tagName, string name = null)
        {
            var element = document.CreateElement(tagName);

            // DbDataSource passes its provider invariant name here, and CreateDataSource matches
            // this attribute to pick the provider when reading.
            if (!string.IsNullOrWhiteSpace(name))
            {
                element.SetAttribute("Name", name);
            }

            XmlAttribute attr;
            // The connection string is stored encrypted under "ConnectF" when possible; if
            // encryption throws for any reason, the plain value goes under "Connect" instead.
            try
            {
                var encryptedConnStr = CryptoHelper.Encrypt(CryptoMode.TripleDes, provider.ConnectionString);
                attr = document.CreateAttribute("ConnectF");
                attr.Value = encryptedConnStr;
            }
            catch (Exception)
            {
                attr = document.CreateAttribute("Connect");
                attr.Value = provider.ConnectionString;
            }
            element.Attributes.Append(attr);

            attr = document.CreateAttribute("SQL");
            attr.Value = provider.CommandText;
            element.Attributes.Append(attr);
            // A timeout of 30 seconds, the DbDataSource default, is left out; a source read back
            // without the attribute keeps whatever timeout it already has.
            if (provider.CommandTimeout != 30)
            {
                attr = document.CreateAttribute("CommandTimeout");
                attr.Value = provider.CommandTimeout.ToString();
                element.Attributes.Append(attr);
            }

            // Auto is not written, and Deserialize sets Auto whenever the attribute is absent, so
            // the mode survives the round trip.
            if (provider.CredentialsMode != CredentialsMode.Auto)
            {
                attr = document.CreateAttribute("CredentialsMode");
                attr.Value = provider.CredentialsMode.ToString();
                element.Attributes.Append(attr);
            }

            return element;
        }

        internal static void Deserialize(XmlNode node, IDbDataSource provider)
        {
            // The plain "Connect" attribute wins over the encrypted forms; "ConnectF" (TripleDES)
            // is tried next and "ConnectE" (Rijndael) last. If none is present, the connection
            // string is left unchanged.
            XmlAttribute attr = node.Attributes["Connect"];

            if (attr != null)
            {
                provider.ConnectionString = attr.Value;
            }
            else
            {
                attr = node.Attributes["ConnectF"];
                if (attr != null)
                {
                    try
                    {
                        provider.ConnectionString = CryptoHelper.Decrypt(CryptoMode.TripleDes, attr.Value);
                    }
                    catch (PlatformNotSupportedException ex)
                    {
                        throw new ReportException("Cannot use TripleDEC algorithm to decode connection string, please decode and resave RPX file with 'Connect' attribute", ex);
                    }
                }
                else
                {
                    attr = node.Attributes["ConnectE"];
                    if (attr != null)
                    {
                        provider.ConnectionString = CryptoHelper.Decrypt(CryptoMode.Rijndael, attr.Value);
                    }
                }
            }
            attr = node.Attributes["SQL"];
            if (attr != null)
            {
                provider.CommandText = attr.Value;
            }

            attr = node.Attributes["CommandTimeout"];
            if (attr != null)
            {
                // int.Parse throws FormatException for a non-numeric value, and that propagates to
                // the caller.
                provider.CommandTimeout = int.Parse(attr.Value);
            }

            attr = node.Attributes["CredentialsMode"];
            if (attr != null)
            {
                provider.CredentialsMode = (CredentialsMode)Enum.Parse(typeof(CredentialsMode), attr.Value);
            }
            else
            {
                provider.CredentialsMode = CredentialsMode.Auto; //default behavior
            }
        }

        internal static IDataSource Deserialize(XmlNode node, System.Collections.Generic.IList<DataProviderInfo> dataProviders)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // The mode is parsed before the object exists, so the ODBC, OLE DB and SQL sources are
            // created with it; an unrecognized value makes TryParse fall back to the enum's
            // default value instead of throwing.
            var modeAttr = node.Attributes?["CredentialsMode"]?.Value;
            var credentialsMode = CredentialsMode.Auto;
            if (!string.IsNullOrEmpty(modeAttr))
            {
                Enum.TryParse<CredentialsMode>(modeAttr, out credentialsMode);
            }

            var dataSource = CreateDataSource(dataProviders, node.Name, node.Attributes?["Name"]?.Value, credentialsMode);
            if (dataSource != null)
            {
                // The source reads its own attributes; for DbDataSource this reruns the overload
                // above, which also sets CredentialsMode from the node.
                dataSource.XmlRead(node);
            }
            return dataSource;
        }

        private static IDataSource CreateDataSource(System.Collections.Generic.IList<DataProviderInfo> dataProviders, string tagName, string name = null, CredentialsMode credentialsMode = CredentialsMode.Auto)
        {
            switch (tagName)
            {
                case "OdbcDataSource":
                    return new OdbcDataSource { CredentialsMode = credentialsMode };
                case "JsonDataSource":
                    return new JsonDataSource();
                case "XmlDataSource":
                    return new XMLDataSource();
                case "CsvDataSource":
                    return new CsvDataSource();
                case "OleDbDataSource":
                    return new OleDBDataSource { CredentialsMode = credentialsMode };
                case "SqlDbDataSource":
                    return new SqlDBDataSource { CredentialsMode = credentialsMode };
                case "DbDataSource":
                    {
                        // Falls back to the configured providers when no list is given. The match
                        // against InvariantName ignores case, and a missing Name attribute or an
                        // unknown provider yields null instead of an exception.
                        var providers = dataProviders ?? SectionReport.ConfigurationManager.DataProviders;
                        foreach (var item in providers)
                        {
                            if (name?.ToLowerInvariant() == item.InvariantName.ToLowerInvariant())
                            {
                                return new DbDataSource(item);
                            }
                        }
                        return null;
                    }
                default:
                    throw new ArgumentException("Unknown DataSource name:" + tagName);
            }
        }
    }
}
