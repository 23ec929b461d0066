/*
 * Converts data-source and connection settings to and from XML. ToStream saves a connection
 * factory's own XML under a root element into a rewound MemoryStream. FromStream loads such XML
 * and passes the root's first child to the node Deserialize, which builds a data source chosen by
 * element name and lets it read itself. The Serialize and Deserialize overloads that take an
 * IDbConnectionFactory write and read the connection string, SQL and timeout as attributes.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Internal;
using System;
using System.IO;
using System.Xml;

namespace GrapeCity.ActiveReports.Data
{
	public static class ProviderSerializer
	{
		public static MemoryStream ToStream(object provider)
		{
			// Non-factories yield null; the IXmlPersistable cast below throws InvalidCastException
			// if a factory does not also implement that interface.
			if (!(provider is IDbConnectionFactory)) return null;

			var doc = new XmlDocument();
			doc.LoadXml("<root/>");
			((IXmlPersistable)provider).XmlWrite(doc, doc.DocumentElement);
			MemoryStream retVal = new MemoryStream();
			doc.Save(retVal);
			// Rewound so the caller can read the XML from the start.
			retVal.Position = 0;
			return retVal;
		}

		public static object FromStream(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);
			// Only the first child is read; a root with no children passes null, and Deserialize
			// then throws ArgumentNullException.
			return doc.DocumentElement != null ? Deserialize(doc.DocumentElement.FirstChild) : null;
		}

		internal static void Deserialize(XmlNode node, IDbConnectionFactory provider)
		{
			// Connect is checked first, then ConnectF (TripleDes), then ConnectE (Rijndael); with
			// none present the existing ConnectionString is kept.
			XmlAttribute attr = node.Attributes["Connect"];
			if(attr != null)
			{
				provider.ConnectionString = attr.Value;
			}
			else
			{
				attr = node.Attributes["ConnectF"];
				if(attr != null)
				{
					provider.ConnectionString = GrapeCity.ActiveReports.Internal.CryptoHelper.Decrypt(CryptoMode.TripleDes, attr.Value);
				}
				else
				{
					attr = node.Attributes["ConnectE"];
					if(attr != null)
					{
						provider.ConnectionString = GrapeCity.ActiveReports.Internal.CryptoHelper.Decrypt(CryptoMode.Rijndael, attr.Value);
					}
				}
			}

			attr = node.Attributes["SQL"];
			if(attr != null)
			{
#pragma warning disable CS0612 // Type or member is obsolete
				provider.CommandText = attr.Value;
#pragma warning restore CS0612
			}

			attr = node.Attributes["CommandTimeout"];
			if(attr != null)
			{
				// Non-numeric text makes int.Parse throw FormatException.
				provider.CommandTimeout = int.Parse(attr.Value);
			}
		}

		internal static XmlNode Serialize(XmlDocument doc, IDbConnectionFactory provider, string assemblyName, string name = null)
		{
			XmlElement connectionNode = doc.CreateElement(assemblyName);
			if(!string.IsNullOrWhiteSpace(name))
			{
				connectionNode.SetAttribute("Name", name);
			}
			XmlAttribute attr;
			// If encryption throws, the string is stored as plain Connect, which the reader checks
			// first.
			try
			{
				string ec = GrapeCity.ActiveReports.Internal.CryptoHelper.Encrypt(CryptoMode.TripleDes, provider.ConnectionString);
				attr = doc.CreateAttribute("ConnectF");
				attr.Value = ec;
			}
			catch(Exception)
			{
				attr = doc.CreateAttribute("Connect");
				attr.Value = provider.ConnectionString;
			}
			connectionNode.Attributes.Append(attr);
			attr = doc.CreateAttribute("SQL");
#pragma warning disable CS0612 // Type or member is obsolete
			attr.Value = provider.CommandText;
#pragma warning restore CS0612
			connectionNode.Attributes.Append(attr);
			// A missing attribute leaves the provider's current timeout unchanged on read.
			if(provider.CommandTimeout != 30)
			{
				attr = doc.CreateAttribute("CommandTimeout");
				attr.Value = provider.CommandTimeout.ToString();
				connectionNode.Attributes.Append(attr);
			}
			return connectionNode;
		}

		internal static DataSourceBase Deserialize(XmlNode node)
		{
			if(node == null) throw new ArgumentNullException("node");

			// The Name attribute is optional; retVal is null when a DbDataSource provider is not
			// found.
			DataSourceBase retVal = CreateDataSource(node.Name, node.Attributes?["Name"]?.Value);
			retVal?.XmlRead(node);
			return retVal;
		}

		private static DataSourceBase CreateDataSource(string nodeName, string providerName = null)
		{
			var config = new ReportingConfiguration(null);
			switch(nodeName)
			{
				case "OleDbDataSource":
					return new OleDBDataSource();
				case "SqlDbDataSource":
					return new SqlDBDataSource();
				case "OdbcDataSource":
					return new OdbcDataSource();
				case "JsonDataSource":
					return new JsonDataSource();
				case "XmlDataSource":
					return new XMLDataSource();
				case "CsvDataSource":
					return new CsvDataSource();
				case "DbDataSource":
					// Name and InvariantName are compared case-insensitively; a null name matches
					// nothing and yields null, while unknown element names throw.
					foreach(var data in config.DataProviders)
					{
						if(providerName?.ToLowerInvariant() == data.InvariantName.ToLowerInvariant())
						{
							return new DbDataSource(data);
						}
					}
					return null;
			}
			throw new ArgumentException("Unknown DataSource name:" + nodeName);
		}
	}
}
