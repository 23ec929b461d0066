/*
 * Keeps the body of an RDL Custom element as an unformatted raw XML string and writes it back
 * unchanged inside a new Custom element, so its content never has to be understood.
 */
using System.Xml;
using System.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Provides serialization functionality for the RDL element Custom.
	/// </summary>
	internal sealed class CustomSerializer : ReportElementSerializer<Custom>
	{
        /// <summary> 
        /// Initializes a new instance of the <see cref="CustomSerializer" /> class. 
        /// </summary>
        /// <param name="manager">element serializer manager</param>
        public CustomSerializer(RdlSerializationContext manager)
            : base(manager, "Custom")
        { }
	    #region Deserialization
		protected override void ReadProperties2(RdlXmlReader reader, Custom obj)
		{
			var strWriter = new StringWriter();
			var xmlWriter = new XmlTextWriter(strWriter);
            xmlWriter.Formatting = Formatting.None;

			// As in CustomReportItemSerializer, WriteNode already moves the reader past the copied
			// element, so the next pass must not call Read again.
			bool advanced = false;
			while( advanced || reader.Read() )
			{
				advanced = false;
				if (reader.NodeType != XmlNodeType.Element)
				{
					if (reader.NodeType == XmlNodeType.EndElement && ElementName == reader.LocalName)
					{
						break;
					}
						
					continue;
				}
                xmlWriter.WriteNode(reader, true);
                advanced = true;
                // After a copy the reader may already sit on the Custom end tag, which ends the
                // loop here.
                if (reader.NodeType == XmlNodeType.EndElement && ElementName == reader.LocalName)
				{
					break;
				}
			}
            xmlWriter.Close();
			obj.InnerXML = strWriter.ToString();
		}
		#endregion

		#region Serialization
		protected override void WriteProperties2(XmlWriter writer, Custom obj)
		{
			// An empty body writes nothing, so an empty Custom element disappears on a round trip.
			if(obj.InnerXML.Length > 0)
			{
				writer.WriteStartElement("Custom");
				writer.WriteRaw(obj.InnerXML);
				writer.WriteEndElement();
			}
		}
		#endregion
	}
}
