using System.Xml;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Interface to be used for saving and restoring query 
	/// </summary>
	internal interface IXmlPersistable
	{
		/// <summary>
		/// Query should be serialized using this method.
		/// </summary>
		/// <param name="oDoc">xml doc to be used to create xml nodes</param>
		/// <param name="eParent">xml node, all the xml node corresponding to this query object will be added to this element</param>
		void XmlWrite(XmlDocument oDoc, XmlElement eParent);

		/// <summary>
		/// Query should be deserialized using this method
		/// </summary>
		/// <param name="oNode">xml node, from where query has to be deserialized</param>
		void XmlRead(XmlNode oNode);
	}
}
