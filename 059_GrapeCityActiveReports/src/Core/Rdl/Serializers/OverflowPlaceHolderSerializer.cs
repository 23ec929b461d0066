/*
 * Reads and writes an overflow placeholder. Its Name travels as an XML attribute, while the layer,
 * position, size, overflow name and custom properties are child elements. ReadCore hands the
 * children to FillPropertiesFromElements and the attribute to FillAttributeData. WriteCore writes
 * them back and leaves out values that are empty or at their defaults.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	///    Class instance parser for the &lt;OverflowPlaceHolder&gt; tag. Implements <see cref="ElementReader{T}"/>.
	/// </summary>
	internal sealed class OverflowPlaceHolderSerializer : ElementReader<OverflowPlaceHolder>
	{
		/// <summary>
		/// Creates a Tag parser for the &lt;OverflowPlaceHolder&gt; element. 
		/// </summary>
		/// <param name="manager">The parse context manager.</param>
		public OverflowPlaceHolderSerializer(ImportManager manager) : base(manager, "OverflowPlaceHolder")
		{
		}

        protected override void ReadCore(RdlXmlReader reader, OverflowPlaceHolder overflowPlaceHolder)
		{
            FillObject(reader, overflowPlaceHolder, FillPropertiesFromElements, FillAttributeData);
        }

		/// <summary>
		/// Every length is parsed by ReadLength with the same two bound arguments. Unknown element
		/// names return false, so they are reported as not handled.
		/// </summary>
		private static bool FillPropertiesFromElements(OverflowPlaceHolder overflowPlaceHolder, RdlXmlReader reader, ElementReader<OverflowPlaceHolder> model)
		{
			switch (reader.LocalName)
			{
				case "LayerName":
					overflowPlaceHolder.LayerName = reader.ReadString();
					break;
                case "Height":
                    overflowPlaceHolder.Height = ReadLength(reader, 0, 160);
                    break;
                case "Left":
                    overflowPlaceHolder.Left = ReadLength(reader, 0, 160);
                    break;
				case "Top":
                    overflowPlaceHolder.Top = ReadLength(reader, 0, 160);
                    break;
                case "Width":
                    overflowPlaceHolder.Width = ReadLength(reader, 0, 160);
                    break;
				case "OverflowName":
					overflowPlaceHolder.OverflowName = reader.ReadString();
					break;
				case "CustomProperties":
					// Parsed properties are appended to the existing collection rather than
					// replacing it.
					overflowPlaceHolder.CustomProperties.AddRange(model.ReadRdl<CustomPropertyDefinitionCollection>("CustomProperties", reader));
					break;
				default:
					return false;
			}
			return true;
		}

		private static void FillAttributeData(OverflowPlaceHolder overflowPlaceHolder, RdlXmlReader reader)
		{
			overflowPlaceHolder.Name = reader.GetAttribute("Name");
		}

		protected override void WriteCore(System.Xml.XmlWriter writer, OverflowPlaceHolder overflowPlaceHolder)
		{
			writer.WriteStartElement(ElementName);
			writer.WriteAttributeString("Name", overflowPlaceHolder.Name);
            // Height and Width are written unconditionally. Left and Top pass
            // Condition.SkipDefault and are left out when they equal their default.
            WriteLengthProperty(writer, overflowPlaceHolder.Height, "Height");
            WriteLengthProperty(writer, overflowPlaceHolder.Left, "Left", Condition.SkipDefault);
            WriteLengthProperty(writer, overflowPlaceHolder.Top, "Top", Condition.SkipDefault);
            WriteLengthProperty(writer, overflowPlaceHolder.Width, "Width");
            if (!string.IsNullOrEmpty(overflowPlaceHolder.OverflowName))
                writer.WriteElementString("OverflowName", overflowPlaceHolder.OverflowName);
			// A layer named "default" in any casing, for example "Default", is treated like a null
			// or empty name and is not written.
			if( !string.IsNullOrEmpty(overflowPlaceHolder.LayerName) && !string.Equals(overflowPlaceHolder.LayerName,"default", StringComparison.InvariantCultureIgnoreCase))
				WriterExtensions.WriteDDElementString(writer, "LayerName", overflowPlaceHolder.LayerName, SerializationContext);
			// The CustomProperties wrapper appears only when at least one property exists.
			if (overflowPlaceHolder.CustomProperties.Count > 0)
				WriteCollection(overflowPlaceHolder.CustomProperties, "CustomProperties", writer);
            writer.WriteEndElement();
		}
	}
}
