/*
 * Reads the Id attribute of the Metadata/Identity element in a VSIX manifest, binding prefix "x"
 * to whatever namespace the root element declares.
 */
using System;
using System.Xml;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class VsixManifestReader
	{
		public static string GetExtensionId(string vsixManifestFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(vsixManifestFile);
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("x", doc.DocumentElement.NamespaceURI);
			string id = doc.DocumentElement.SelectSingleNode("//x:Metadata/x:Identity", ns).Attributes["Id"].Value;
			return id;
		}
	}
}
