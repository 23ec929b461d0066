/*
 * Read returns nothing and takes the target object, so it fills an object that already exists;
 * Write sends that object to an XmlWriter.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using System.Xml;

	internal interface IXmlSerializer
	{
		void Read(XmlReader reader, object obj);
		void Write(XmlWriter writer, object obj);
	}
}
