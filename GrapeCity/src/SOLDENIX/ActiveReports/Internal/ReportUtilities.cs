/*
 * Reads and writes report settings as attributes of XML elements, packs colors into integers with
 * red in the low byte, parses page lists such as "1,3-5", reads CDATA text, and converts between
 * bytes and hexadecimal text. The writers and readers are paired. Floats are written and parsed in
 * invariant culture, and colors go through ColorToRGBInt and RGBIntToColor. The full-trust check
 * caches only a failed demand in a nullable static field. HexCodec builds one lookup table in its
 * static constructor, and both of its decoders use it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Collections;

using System.Drawing;
using System.Xml;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class ReportUtilities
	{
		/// <summary>
		/// Returns <see langword="true"/> if code runs on Windows.
		/// </summary>
		/// <remarks>This is a static RO-field instead of a property to make JIT compiler to do dead-code elimination.</remarks>
		internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

		/// <summary>
		/// Returns <see langword="true"/> if code executes with full trust.
		/// </summary>
		public static bool IsFullTrust
		{
			// Returns the cached value if a call has stored one. Otherwise it demands an
			// unrestricted permission set. If the demand passes, the AppDomain's own flag is
			// returned and nothing is stored, so later calls repeat the demand. A
			// SecurityException stores false.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (__isFullTrust.HasValue) return __isFullTrust.Value;
				try
				{
					new PermissionSet(PermissionState.Unrestricted).Demand();
					return AppDomain.CurrentDomain.IsFullyTrusted;
				}
				catch (SecurityException)
				{
					__isFullTrust = false;
				}
				return __isFullTrust.Value;
			}
		}
		/// <summary>
		/// Null until a demand has failed; the getter only ever stores false here.
		/// </summary>
		private static bool? __isFullTrust;

		public static SizeF Scale(this SizeF size, float factor)
		{
			return new SizeF(size.Width * factor, size.Height * factor);
		}

		/// <summary>
		/// Red comes from bits 0–7, green from 8–15 and blue from 16–23; higher bits are dropped
		/// and the color is opaque. Example: 0x00FF00 gives (0, 255, 0).
		/// </summary>
		internal static Color RGBIntToColor(int rgb)
		{
			return Color.FromArgb(rgb & 0xFF, (rgb >> 8) & 0xFF, (rgb >> 16) & 0xFF);
		}

		/// <summary>
		/// Alpha is discarded. Empty and Transparent become 0xFFFFFF, which RGBIntToColor turns
		/// back into (255, 255, 255). Example: (10, 20, 30) gives 10 + 5120 + 1966080 = 1971210.
		/// </summary>
		internal static int ColorToRGBInt(Color color)
		{
			if (color == Color.Empty || color == Color.Transparent) return 0xFFFFFF;
			return color.R + (color.G << 8) + (color.B << 16);
		}

		public static void WriteBoolAttr(XmlElement element, string name, bool value)
		{
			XmlAttribute attr = element.OwnerDocument.CreateAttribute(name);
			// Booleans are stored as "1" or "0", not "true" or "false".
			attr.Value = value ? "1" : "0";
			element.Attributes.Append(attr);
		}

		public static void WriteStringAttr(XmlElement element, string name, string value)
		{
			XmlAttribute attr = element.OwnerDocument.CreateAttribute(name);
			attr.Value = value;
			element.Attributes.Append(attr);
		}

		public static void WriteI4Attr(XmlElement element, string name, int value)
		{
			XmlAttribute attr = element.OwnerDocument.CreateAttribute(name);
			attr.Value = value.ToString();
			element.Attributes.Append(attr);
		}

		public static void WriteLongAttr(XmlElement element, string name, long value)
		{
			XmlAttribute attr = element.OwnerDocument.CreateAttribute(name);
			attr.Value = value.ToString();
			element.Attributes.Append(attr);
		}

		public static void WriteObjectAttr(XmlElement element, string name, object value)
		{
			XmlAttribute attr = element.OwnerDocument.CreateAttribute(name);
			attr.Value = value.ToString();
			element.Attributes.Append(attr);
		}

		public static void WriteSingleAttr(XmlElement element, string name, float value)
		{
			XmlAttribute attr = element.OwnerDocument.CreateAttribute(name);
			// Invariant culture keeps a period as the decimal point, so ReadFloatAttribute, which
			// parses with the same culture, reads the value back on any locale.
			attr.Value = value.ToString(CultureInfo.InvariantCulture);
			element.Attributes.Append(attr);
		}

		public static void WriteColorAttr(XmlElement element, string name, Color value)
		{
			WriteI4Attr(element, name, ColorToRGBInt(value));
		}

		/// <summary>
		/// Writes the Font, FontSize and FontStyle attributes that ReadFont reads back. The size is
		/// in points and formatted in invariant culture.
		/// </summary>
		public static void WriteFontAttr(XmlElement element, GrapeCity.ActiveReports.Document.Drawing.Font font)
		{
			XmlAttribute name = element.OwnerDocument.CreateAttribute("Font");
			name.Value = font.Name;
			element.Attributes.Append(name);

			name = element.OwnerDocument.CreateAttribute("FontSize");
			name.Value = font.SizeInPoints.ToString(CultureInfo.InvariantCulture);
			element.Attributes.Append(name);

			// A zero style value is not written; ReadFont then uses Regular.
			if ((int)font.Style != 0)
			{
				name = element.OwnerDocument.CreateAttribute("FontStyle");
				name.Value = ((int)font.Style).ToString();
				element.Attributes.Append(name);
			}
		}

		/// <summary>
		/// A missing attribute gives false with value 0; otherwise the result is TryParse's, which
		/// is false for text that does not parse.
		/// </summary>
		public static bool ReadFloatAttribute(XmlNode node, string name, out float value)
		{
			XmlNode attr = node.Attributes.GetNamedItem(name);
			if (attr == null)
			{
				value = 0;
				return false;
			}
			return float.TryParse(attr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// If Font or FontSize is missing, font is left unchanged and false is returned. Otherwise
		/// font is replaced and true is returned.
		/// </summary>
		public static bool ReadFont(XmlNode node, ref GrapeCity.ActiveReports.Document.Drawing.Font font)
		{
			XmlNode name = node.Attributes.GetNamedItem("Font");
			if (name == null) return false;
			string fontName = name.Value;
			name = node.Attributes.GetNamedItem("FontSize");
			if (name == null) return false;
			float size = 0;
			// Text that invariant parsing rejects is retried with Convert.ToSingle in the current
			// culture, so "10,5" written on a comma-decimal locale can still load there; if that
			// also fails, the exception propagates.
			if (float.TryParse(name.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out size) == false)
			{
				size = Convert.ToSingle(name.Value);
			}
			name = node.Attributes.GetNamedItem("FontStyle");
			GrapeCity.ActiveReports.Document.Drawing.FontStyle style;
			if (name == null)
				style = GrapeCity.ActiveReports.Document.Drawing.FontStyle.Regular;
			else
				style = (GrapeCity.ActiveReports.Document.Drawing.FontStyle)int.Parse(name.Value);

			font = new GrapeCity.ActiveReports.Document.Drawing.Font(fontName, size, style);
			return true;
		}

		/// <summary>
		/// Returns the index of the first character not in charSet, or -1 when there is none,
		/// including for empty text.
		/// </summary>
		private static int FindCharPosNotInSet(string text, string charSet)
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (charSet.IndexOf(text[i]) == -1) return i;
			}
			return -1;
		}

		/// <summary>
		/// From "1,3-5" it adds 1, 3, 4, 5, and a reversed range "5-3" adds 3, 4, 5. Duplicates are
		/// kept. pages is cleared before any check, so after a false return it may hold the numbers
		/// parsed before the bad item. A null list leaves pages as it was.
		/// </summary>
		public static bool ParseCommaDelimitedPageList(string pageList, ArrayList pages)
		{
			if (pageList == null) return false;
			string text = pageList;
			pages.Clear();
			// Any character other than space, digit, comma or hyphen rejects the whole list.
			if (-1 != FindCharPosNotInSet(text, " 0123456789,-")) return false;
			string item = null;
			string rest = null;
			rest = text;
			int p;
			do
			{
				p = rest.IndexOf(',');
				if (item != null) item = null;
				if (p != -1)
				{
					// Empty items from leading or doubled commas are skipped.
					if (p == 0)
					{
						rest = rest.Substring(p + 1);
						continue;
					}
					item = rest.Substring(0, p);
					rest = rest.Substring(p + 1);
					// A trailing comma ends the loop here, so no empty last item is parsed.
					if (rest.Length == 0)
					{
						rest = null;
						p = -1;
					}
				}
				else
					item = rest;
				int gap = item.IndexOf('-');
				if (gap == -1)
				{
					int number;
					try
					{
						// Convert.ToInt32 accepts surrounding spaces but throws on empty text or
						// inner spaces, so "" or "1 2" returns false.
						number = Convert.ToInt32(item);
					}
					catch (Exception)
					{
						return false;
					}
					pages.Add(number);
				}
				else
				{
					string s_start = null;
					string s_end = null;
					// An item that starts with a hyphen, such as "-3", is ignored; "3-" fails
					// because its empty end does not convert.
					if (gap != 0)
					{
						s_start = item.Substring(0, gap);
						s_end = item.Substring(gap + 1);
						int i_start = 0, i_end = 0;
						try
						{
							i_start = Convert.ToInt32(s_start);
							i_end = Convert.ToInt32(s_end);
						}
						catch (Exception)
						{
							return false;
						}
						for (int i = Math.Min(i_start, i_end); i <= Math.Max(i_start, i_end); i++)
							pages.Add(i);
					}
				}
			}
			while (p != -1);
			return true;
		}

		/// <summary>
		/// Only a CDATA section as the first child is read; any other first child, or no children,
		/// gives null. The text is round-tripped through UTF-8 bytes before it is returned.
		/// </summary>
		public static string ReadCDataUTF8(XmlNode node)
		{
			if (node.ChildNodes.Count == 0) return null;
			XmlCDataSection cdata = node.ChildNodes[0] as XmlCDataSection;
			if (cdata != null)
			{
				try
				{
					byte[] bytes = Encoding.UTF8.GetBytes(cdata.Data);
					return new string(Encoding.UTF8.GetChars(bytes));
				}
				catch (Exception)
				{
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same first-child CDATA rule as ReadCDataUTF8 and returns the text as UTF-8
		/// bytes.
		/// </summary>
		public static byte[] ReadCDataToByteArray(XmlNode node)
		{
			if (node.ChildNodes.Count == 0) return null;
			XmlCDataSection cdata = node.ChildNodes[0] as XmlCDataSection;
			if (cdata != null)
			{
				try
				{
					return Encoding.UTF8.GetBytes(cdata.Data);
				}
				catch (Exception)
				{
				}
			}
			return null;
		}

		internal static class HexCodec
		{
			/// <summary>
			/// Indexed by character code: hex digits of either case map to 0–15, and every other
			/// code maps to 255, which the decoders read as "not a digit".
			/// </summary>
			private static readonly int[] convTable; // conversion table
			private static readonly char[] hexTable;
			static HexCodec()
			{
				convTable = new int[256];
				hexTable = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
				for (int i = 0; i < 256; i++) convTable[i] = 255;
				for (int i = '0'; i <= '9'; i++) convTable[i] = i - '0';
				for (int i = 'a'; i <= 'f'; i++) convTable[i] = i - 'a' + 10;
				for (int i = 'A'; i <= 'F'; i++) convTable[i] = i - 'A' + 10;
			}

			/// <summary>
			/// Reads byteLen bytes from the current position and writes two uppercase digits per
			/// byte, high nibble first. A byteLen of -1 means up to the end of the stream, and zero
			/// bytes give null. Example: 0x1F, 0xA0 gives "1FA0".
			/// </summary>
			public static string Encode(Stream input, long byteLen = -1L)
			{
				if (byteLen == -1L) byteLen = input.Length - input.Position;
				if (byteLen == 0) return null;

				long i;
				byte b;
				char[] outbuf = new char[byteLen * 2];
				int pos = 0;
				for (i = 0; i < byteLen; i++)
				{
					b = (byte)(input.ReadByte());
					outbuf[pos++] = hexTable[(b >> 4) & 0x0f];
					outbuf[pos++] = hexTable[b & 0x0f];
				}
				return new string(outbuf);
			}

			/// <summary>
			/// Unlike the stream overload, an empty array gives an empty string.
			/// </summary>
			public static string Encode(byte[] data)
			{
				int byteLen = data.Length;
				long i;
				byte b;
				char[] outbuf = new char[byteLen * 2];
				int pos = 0;
				for (i = 0; i < byteLen; i++)
				{
					b = data[i];
					outbuf[pos++] = hexTable[(b >> 4) & 0x0f];
					outbuf[pos++] = hexTable[b & 0x0f];
				}
				return new string(outbuf);
			}

			/// <summary>
			/// Each char is cast to byte, so only its low eight bits are encoded; "A" gives '4',
			/// '1'.
			/// </summary>
			public static char[] EncodeASCII(string s)
			{
				if (string.IsNullOrEmpty(s))
					return new char[0];

				char[] outbuf = new char[s.Length * 2];
				int pos = 0;
				for (int i = 0; i < s.Length; i++)
				{
					byte b = (byte)s[i];
					outbuf[pos++] = hexTable[(b >> 4) & 0x0F];
					outbuf[pos++] = hexTable[b & 0x0F];
				}
				return outbuf;
			}
			/// <summary>
			/// Whitespace is skipped only before the first digit of a pair. Any other non-digit
			/// there ends decoding and returns the bytes read so far. A non-digit as the second
			/// digit gives null. Example: "1F 0A" gives 0x1F, 0x0A, and "1FZZ" gives just 0x1F.
			/// </summary>
			public static byte[] ConvertToBytes(string s)
			{
				// The buffer is sized for the whole string and trimmed to the decoded length
				// before it is returned.
				byte[] bytes = new byte[s.Length >> 1];
				byte c, val_hi;
				int val_lo;

				int i = 0, n = s.Length, j = 0;
				while (i < n)
				{
					c = (byte)s[i];

					val_hi = (byte)convTable[c];
					if (val_hi == 255)
					{
						switch (c)
						{
							case (byte)' ':
							case (byte)'\t':
							case (byte)'\n':
							case (byte)'\r':
								i++;
								continue;
							default:
								Array.Resize(ref bytes, j);
								return bytes;
						}
					}

					val_hi = (byte)(val_hi << 4);
					c = (byte)s[++i];
					val_lo = convTable[c];
					if (val_lo == 255) // out of table
						return null;
					val_hi = (byte)(val_hi + val_lo);
					bytes[j++] = val_hi;
					i++;
				}
				Array.Resize(ref bytes, j);
				return bytes;
			}
			/// <summary>
			/// Decodes like ConvertToBytes, but skips the first sz characters and writes to a
			/// MemoryStream. Each non-null result is rewound to position 0.
			/// </summary>
			public static MemoryStream ConvertToStream(string s, int sz = 0)
			{
				byte c, val_hi, val_lo;

				int i = 0, n = s.Length - sz, j = 0;
				MemoryStream stream = new MemoryStream(n);
				while (i < n)
				{
					c = (byte)s[i + sz];

					val_hi = (byte)convTable[c];
					if (val_hi == 255)
					{
						switch (c)
						{
							case (byte)' ':
							case (byte)'\t':
							case (byte)'\n':
							case (byte)'\r':
								i++;
								continue;
							default:
								stream.Seek(0, SeekOrigin.Begin);
								return stream;
						}
					}

					val_hi = (byte)(val_hi << 4);
					c = (byte)s[++i + sz];
					val_lo = (byte)convTable[c];
					if (val_lo == 255) // out of table
						return null;
					val_hi = (byte)(val_hi + val_lo);
					stream.WriteByte(val_hi);
					i++;
				}
				stream.Seek(0, SeekOrigin.Begin);
				return stream;
			}
		}
	}
}
