/*
 * Converts System.Drawing colors to and from integers with red in the low byte, and reads and
 * writes typed values as XML attributes. Read helpers look up a named attribute and report absence
 * through a false or -1 result. Write helpers create the attribute on the element's owner document
 * and append it. The font and boolean writers emit the forms that ReadFontAttr and ReadBool parse.
 */
using System;
using System.Globalization;
using System.Xml;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
    static class ColorHelper2
    {
        public static System.Drawing.Color RGBIntToColor(int val)
        {
            // Red comes from the low byte, then green, then blue, with alpha 255; 0x0000FF gives
            // opaque pure red.
            return System.Drawing.Color.FromArgb(val & 255, (val >> 8) & 255, (val >> 16) & 255);
        }

        public static int ColorToRGBInt(System.Drawing.Color color)
        {
            // Empty and Transparent map to 0xffffff, white; every other color loses its alpha.
            // Example: R=1, G=2, B=3 gives 1 + 512 + 196608 = 197121 (0x030201).
            if (color == System.Drawing.Color.Empty || color == System.Drawing.Color.Transparent)
                return 0xffffff;
            return color.R + (color.G << 8) + (color.B << 16);
        }
    }

	class AttributeHelper
	{
		// ReadNum attribue value.
		static internal int ReadIntOrDefault(XmlNode xn, string attribName)
		{
			// A missing attribute yields -1; text that is not an integer makes Int32.Parse throw.
			xn = xn.Attributes.GetNamedItem(attribName);
			if (xn == null)
				return -1;
			return Int32.Parse(xn.Value);
		}

		// Add an attribute into the XML element
		static internal void WriteInt32Attr(XmlElement newnode, string attribName, int val)
		{
			XmlAttribute attrib = newnode.OwnerDocument.CreateAttribute(attribName);
			attrib.Value = val.ToString();
			newnode.Attributes.Append(attrib);
		}


        public static bool ReadString(XmlNode node, string attribName, ref String val)
        {
            // When the attribute is missing, val keeps whatever the caller passed in and false is
            // returned. ReadBool, ReadInt32 and ReadSingle follow the same pattern.
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
            {
                return false;
            }
            val = node.Value;
            return true;
        }

        public static bool ReadBool(XmlNode node, string attribName, ref Boolean val)
        {
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
            {
                return false;
            }

            // Only lower-case "true" and "false" match here. Any other text is parsed as an
            // integer, nonzero meaning true, which is how the "1"/"0" from WriteBoolAttr are read
            // back.
            if (node.Value == "true")
            {
                val = true;
            }
            else if (node.Value == "false")
            {
                val = false;
            }
            else
            {
                val = Convert.ToBoolean(Int32.Parse(node.Value));
            }
            return true;
        }

        public static bool ReadInt32(XmlNode node, string attribName, ref Int32 val)
        {
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
            {
                return false;
            }
            val = Int32.Parse(node.Value);
            return true;
        }

        public static bool ReadSingle(XmlNode node, string attribName, ref Single val)
        {
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
            {
                return false;
            }
            val = Single.Parse(node.Value);
            return true;
        }

        // Read a font from the XML node
		static internal bool ReadFontAttr(System.Xml.XmlNode xn, ref Font font)
		{
			XmlNode node = xn.Attributes.GetNamedItem("Font");
			if (node == null)
				return false;
			String fontName = node.Value;

			node = xn.Attributes.GetNamedItem("FontSize");
			if (node == null)
				return false;
			// Name and size are both required, and a missing one returns false with font
			// unchanged. The size is parsed with the invariant culture to match WriteFontAttr, and
			// a missing FontStyle means Regular.
			float fontSize = Convert.ToSingle(node.Value, CultureInfo.InvariantCulture);

			node = xn.Attributes.GetNamedItem("FontStyle");
			FontStyle fntStyle;
			if (node == null)
				fntStyle = FontStyle.Regular;
			else
				fntStyle = (FontStyle)Int32.Parse(node.Value);

            font = new Font(fontName, fontSize, fntStyle);
            
			return true;
		}

		// Write font attribute into the XML element
		static public void WriteFontAttr(XmlElement elm, Font font)
		{
			XmlAttribute attr;
			attr = elm.OwnerDocument.CreateAttribute("Font");
			// The original font name, when present, is written in place of the resolved name.
			attr.Value = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
			elm.Attributes.Append(attr);

			attr = elm.OwnerDocument.CreateAttribute("FontSize");
            attr.Value = font.SizeInPoints.ToString(CultureInfo.InvariantCulture);
			elm.Attributes.Append(attr);

			// Regular style is left out, since ReadFontAttr treats a missing FontStyle as Regular.
			if (font.Style != FontStyle.Regular)
			{
				attr = elm.OwnerDocument.CreateAttribute("FontStyle");
				int fontStyle = (int)font.Style;
				attr.Value = fontStyle.ToString();
				elm.Attributes.Append(attr);
			}
		}

		static public void WriteBoolAttr(XmlElement elm, string name, bool flag)
		{
			XmlAttribute attr = elm.OwnerDocument.CreateAttribute(name);
			attr.Value = flag ? "1" : "0";
			elm.Attributes.Append(attr);
		}

		static public void WriteStringAttr(XmlElement elm, string name, string val)
		{
			XmlAttribute attr = elm.OwnerDocument.CreateAttribute(name);
			attr.Value = val;
			elm.Attributes.Append(attr);
		}

		static public void WriteSingleAttr(XmlElement elm, string name, float val)
		{
			XmlAttribute attr = elm.OwnerDocument.CreateAttribute(name);
			// Formatted with the current culture, as ReadSingle also parses with the current
			// culture.
			attr.Value = val.ToString();
			elm.Attributes.Append(attr);
		}

		static public void WriteColorAttr(XmlElement elm, string name, System.Drawing.Color color)
		{
			// Writes the red-low integer without alpha, so Empty and Transparent are stored as
			// white.
			AttributeHelper.WriteInt32Attr(elm, name, ColorHelper2.ColorToRGBInt(color));
		}

        static public void WriteColorAttr2(XmlElement elm, string name, System.Drawing.Color color)
        {
            // Unlike WriteColorAttr, this keeps alpha. ToArgb puts alpha in the high byte, so
            // opaque red is written as -65536.
            AttributeHelper.WriteInt32Attr(elm, name, color.ToArgb());
        }
    }
}
