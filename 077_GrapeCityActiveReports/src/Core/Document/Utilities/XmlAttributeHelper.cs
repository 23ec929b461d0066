/*
 * Reads and writes typed values as attributes of XML nodes. When the attribute is absent, the Read
 * methods return false and leave the ref argument as it was, so callers can preset defaults. Each
 * writer creates its attribute through the element's owner document and appends it.
 */
using System;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
	internal class XmlAttributeHelper
    {
        internal static int GetIntAttribute(XmlNode node, string attribName)
        {
            // The node parameter is reused to hold the attribute. A missing attribute yields -1,
            // while a value that is not an integer makes int.Parse throw.
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
                return -1;
            return int.Parse(node.Value);
        }

        internal static void WriteIntAttr(XmlElement elm, string name, int val)
        {
            var attr = elm.OwnerDocument.CreateAttribute(name);
            attr.Value = val.ToString();
            elm.Attributes.Append(attr);
        }

        public static bool ReadString(XmlNode node, string attribName, ref string val)
        {
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
                return false;
            val = node.Value;
            return true;
        }

        public static bool ReadBool(XmlNode node, string attribName, ref bool val)
        {
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
                return false;
            // The match is exact and case-sensitive. Any other text must parse as an integer, and
            // nonzero means true: "1" gives true, "0" gives false and "2" gives true. This lets
            // the "1"/"0" written by WriteBoolAttr round-trip.
            if (node.Value == "true")
                val = true;
            else if (node.Value == "false")
                val = false;
            else
                val = Convert.ToBoolean(int.Parse(node.Value));
            return true;
        }

        public static bool ReadInt32(XmlNode node, string attribName, ref int val)
        {
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
                return false;
            val = int.Parse(node.Value);
            return true;
        }

        public static bool ReadSingle(XmlNode node, string attribName, ref float val)
        {
            node = node.Attributes.GetNamedItem(attribName);
            if (node == null)
                return false;
            val = float.Parse(node.Value);
            return true;
        }

        /// <summary>
        /// Font and FontSize are both required. If either is missing the method returns false and
        /// font is not replaced. FontStyle is optional and defaults to Regular.
        /// </summary>
        internal static bool ReadFontAttr(XmlNode node, ref Font font)
        {
            var attr = node.Attributes.GetNamedItem("Font");
            if (attr == null)
                return false;
            var fontName = attr.Value;
            attr = node.Attributes.GetNamedItem("FontSize");
            if (attr == null)
                return false;
            // FontSize is parsed with the invariant culture, matching WriteFontAttr, so a value
            // such as "10.5" reads the same under every locale.
            var fontSize = Convert.ToSingle(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
            attr = node.Attributes.GetNamedItem("FontStyle");
            // The stored integer is cast straight to FontStyle, so combined style flags such as
            // bold with italic come back as one value.
            var fontStyle = attr != null ? (FontStyle)int.Parse(attr.Value) : FontStyle.Regular;
            font = new Font(fontName, fontSize, fontStyle);
            return true;
        }

        public static void WriteFontAttr(XmlElement elm, Font font)
        {
            XmlAttribute fontAttr = elm.OwnerDocument.CreateAttribute("Font");
            // OriginalFontName is preferred when set, and Name is used otherwise.
            fontAttr.Value = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
            elm.Attributes.Append(fontAttr);

            fontAttr = elm.OwnerDocument.CreateAttribute("FontSize");
            fontAttr.Value = font.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture);
            elm.Attributes.Append(fontAttr);

            // FontStyle is omitted for Regular because ReadFontAttr falls back to Regular when the
            // attribute is absent.
            if (font.Style != FontStyle.Regular)
            {
                fontAttr = elm.OwnerDocument.CreateAttribute("FontStyle");
                fontAttr.Value = ((int)font.Style).ToString();
                elm.Attributes.Append(fontAttr);
            }
        }

        public static void WriteBoolAttr(XmlElement elm, string name, bool flag)
        {
            XmlAttribute attr = elm.OwnerDocument.CreateAttribute(name);
            attr.Value = flag ? "1" : "0";
            elm.Attributes.Append(attr);
        }

        public static void WriteStringAttr(XmlElement elm, string name, string val)
        {
            XmlAttribute attr = elm.OwnerDocument.CreateAttribute(name);
            attr.Value = val;
            elm.Attributes.Append(attr);
        }

        public static void WriteSingleAttr(XmlElement elm, string name, float val)
        {
            XmlAttribute attr = elm.OwnerDocument.CreateAttribute(name);
            attr.Value = val.ToString();
            elm.Attributes.Append(attr);
        }

        public static void WriteColorAttr(XmlElement elm, string name, System.Drawing.Color color)
        {
            // Writes through RgbColorConverter, so alpha is lost and empty or transparent colors
            // are stored as 16777215.
            WriteIntAttr(elm, name, RgbColorConverter.ColorToRGBInt(color));
        }

        public static void WriteColorAttr2(XmlElement elm, string name, System.Drawing.Color color)
        {
            // Writes the full ARGB value instead, so alpha is kept: for example, opaque red is
            // stored as -65536.
            WriteIntAttr(elm, name, color.ToArgb());
        }
    }
}
