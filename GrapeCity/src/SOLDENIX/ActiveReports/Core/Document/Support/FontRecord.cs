/*
 * Holds one font as a flat record of integer, byte and name fields, built from a Font for saving
 * or read from a stream and turned back into a Font. Load and Save use the same field order, and
 * the version argument picks between a 32-char fixed face name (160 and below) and a
 * length-prefixed string (161 and above).
 */
using System;
using System.IO;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class FontRecord
	{
		public int m_nHeight;
		public int m_nWidth;
		public int m_nEscapement;
		public int m_nOrientation;
		public int m_nWeight;
		public byte m_bItalic;
		public byte m_bUnderline;
		public byte m_bStrikeOut;
		public byte m_bCharSet;
		public byte m_bOutPrecision;
		public byte m_bClipPrecision;
		public byte m_bQuality;
		public byte m_bPitchAndFamily;
		public string m_strFaceName;

		/// <summary>
		/// Width in chars of the face name in the fixed-width layout.
		/// </summary>
		private const int m_nFaceSize = 32;

		public FontRecord()
		{
		}

		public FontRecord(Font font)
		{
			// Point size is kept times 10000, so 12.5pt is stored as 125000; only size, weight,
			// style flags, char set and name come from the font, and the other fields are zero.
			m_nHeight = (int)(font.SizeInPoints * 10000);
			m_nWidth = 0;
			m_nEscapement = 0;
			m_nOrientation = 0;
			m_nWeight = (font.Bold) ? 700 : 0;
			m_bItalic = (byte)((font.Italic) ? 1 : 0);
			m_bUnderline = (byte)((font.Underline) ? 1 : 0);
			m_bStrikeOut = (byte)((font.Strikeout) ? 1 : 0);
			m_bCharSet = font.GdiCharSet;
			m_bOutPrecision = 0;
			m_bClipPrecision = 0;
			m_bQuality = 0;
			m_bPitchAndFamily = 0;
			// The original font name wins over Name when it is set.
			m_strFaceName = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
		}

		public Font ToFont()
		{
			Font font;
			FontStyle style = FontStyle.Regular;
			if (m_bItalic != 0)
				style |= FontStyle.Italic;

			if (m_bStrikeOut != 0)
				style |= FontStyle.Strikeout;

			if (m_bUnderline != 0)
				style |= FontStyle.Underline;

			// Bold is read back for weight 700 or more, matching the 700 written for bold fonts.
			if (m_nWeight > 699)
				style |= FontStyle.Bold;

			float size = (float)m_nHeight / 10000.0f;
			try
			{
				font = new Font(m_strFaceName, size, style, GraphicsUnit.Point, m_bCharSet, false);
			}
			catch (Exception)
			{
				// If the font can't be created from the stored fields, a 9pt Arial is used
				// instead.
				font = new Font("Arial", 9);
			}

			return font;
		}

		public static FontRecord Load(BinaryReader reader, short fileVersion)
		{
			FontRecord font = new FontRecord();

			font.m_nHeight = reader.ReadInt32();
			font.m_nWidth = reader.ReadInt32();
			font.m_nEscapement = reader.ReadInt32();
			font.m_nOrientation = reader.ReadInt32();
			font.m_nWeight = reader.ReadInt32();
			font.m_bItalic = reader.ReadByte();
			font.m_bUnderline = reader.ReadByte();
			font.m_bStrikeOut = reader.ReadByte();
			font.m_bCharSet = reader.ReadByte();
			font.m_bOutPrecision = reader.ReadByte();
			font.m_bClipPrecision = reader.ReadByte();
			font.m_bQuality = reader.ReadByte();
			font.m_bPitchAndFamily = reader.ReadByte();
			if (fileVersion > 160)
			{
				font.m_strFaceName = reader.ReadString();
			}
			else
			{
				// The older layout reads exactly 32 chars and trims the result.
				char[] c = reader.ReadChars(m_nFaceSize);
				font.m_strFaceName = new String(c);
				font.m_strFaceName = font.m_strFaceName.Trim();
			}
			return font;
		}

		public bool Save(BinaryWriter writer, short fileVersion)
		{
			writer.Write(m_nHeight);
			writer.Write(m_nWidth);
			writer.Write(m_nEscapement);
			writer.Write(m_nOrientation);
			writer.Write(m_nWeight);
			writer.Write(m_bItalic);
			writer.Write(m_bUnderline);
			writer.Write(m_bStrikeOut);
			writer.Write(m_bCharSet);
			writer.Write(m_bOutPrecision);
			writer.Write(m_bClipPrecision);
			writer.Write(m_bQuality);
			writer.Write(m_bPitchAndFamily);
			if (fileVersion < 161)
			{

				// Names longer than 32 chars are cut and shorter ones padded, so the record keeps
				// the fixed size Load expects.
				char[] c = new char[m_nFaceSize];
				// Pad the name with 0 or up to 32 chars
				for (int i = 0; i < m_nFaceSize; i++)
				{
					if (i < m_strFaceName.Length)
					{
						c[i] = m_strFaceName[i];
					}
					else
					{
						c[i] = (char)0;
					}
				}
				writer.Write(c, 0, m_nFaceSize);
			}
			else
			{
				writer.Write(m_strFaceName);
			}
			return true;
		}
	}
}
