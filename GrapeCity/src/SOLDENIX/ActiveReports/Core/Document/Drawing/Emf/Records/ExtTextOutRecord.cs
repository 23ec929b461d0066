/*
 * Parses ExtTextOutA and ExtTextOutW records: bounds, options, two scale factors, then a text
 * object holding the reference point, character count, string and spacing offsets, option flags
 * and box. The string and the spacing array can appear in either order, so the constructor skips
 * the gaps between and after them using offsets measured from the record start. Render saves the
 * device state, optionally clips to the text box and fills it with the back color, draws the
 * string, then restores the state.
 */
using System;
using System.IO;
using System.Text;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	// Draws formatted text in the specified region by using the currently selected font.
	internal sealed class ExtTextOutRecord : EmfRecord
	{
		readonly DrawBox m_bounds;
		readonly int m_options;
		/// <summary>
		/// Scale factors are kept only for the EXScale and EYScale properties and debug text;
		/// Render does not use them.
		/// </summary>
		readonly float m_exScale;
		readonly float m_eyScale;
		readonly TextObject m_textData;
		readonly string m_text;
		
		public ExtTextOutRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.ExtTextOutA && recordType != EmfRecordType.ExtTextOutW)
				throw new ArgumentException("Invalid record type.", "recordType");

			this.m_bounds = DrawBox.Read(reader);
			this.m_options = reader.ReadInt32();
			this.m_exScale = reader.ReadSingle();
			this.m_eyScale = reader.ReadSingle();
			this.m_textData = TextObject.Read(reader);

			int charsCount = this.m_textData.CharsCount;
			int offsetString = this.m_textData.CharsOffset;
			int dxOffset = this.m_textData.CharsOffsetDx;
			// Each wide character takes 2 bytes, so more than recordSize / 2 characters cannot
			// fit; negative counts are rejected as well.
			if (charsCount < 0 || charsCount > recordSize / 2)
				throw new ArgumentException("Invalid character count.", "recordSize");
			// Each 32-bit spacing value read below is cast to char, keeping its low 16 bits.
			char[] dx = new char[charsCount];

			string text;

			if (offsetString < dxOffset)
			{
				// The fixed part takes 76 bytes (19 ints): type, size, bounds, options, two
				// scales, point, count, string offset, text options, box and spacing offset. The
				// skip moves from there to the string, so offset 76 skips nothing.
				reader.ReadBytes(offsetString - 4 * 19);
				text = RecordType != EmfRecordType.ExtTextOutW ? EmfReader.GetNullTermStringASCII(reader, charsCount) : EmfReader.GetNullTermString(reader, charsCount);
				// The string occupies 2 bytes per character for W and 1 for A. For example, W text
				// of 5 characters at offset 76 ends at 86, so a spacing offset of 88 skips 2
				// bytes.
				reader.ReadBytes(dxOffset - (offsetString + (RecordType == EmfRecordType.ExtTextOutW ? 2 : 1) * charsCount));
				for (int i = 0; i < charsCount; i++)
				{
					dx[i] = (char)reader.ReadInt32();
				}
				// Skips from the end of the spacing array (4 bytes per character) to the record
				// end, leaving the stream at the next record.
				reader.ReadBytes(RecordSize - (dxOffset + 4 * charsCount));
			}
			else
			{
				// Spacing-first layout: the same 76-byte base, with the spacing array read before
				// the string.
				reader.ReadBytes(dxOffset - 4 * 19);
				for (int i = 0; i < charsCount; i++)
				{
					dx[i] = (char)reader.ReadInt32();
				}
				reader.ReadBytes(offsetString - (dxOffset + 4 * charsCount));
				text = RecordType == EmfRecordType.ExtTextOutW ? EmfReader.GetNullTermString(reader, charsCount) : EmfReader.GetNullTermStringASCII(reader, charsCount);
				reader.ReadBytes(RecordSize - (offsetString + (RecordType == EmfRecordType.ExtTextOutW ? 2 : 1) * charsCount));
			}
			this.m_text = text;
		}

		public string TextToRender
		{
			get { return this.m_text; }
		}

		public float EXScale
		{
			get { return m_exScale; }
		}

		public float EYScale
		{
			get { return m_eyScale; }
		}

		public override void Render(IGraphicsContext device)
		{
			device.SaveContext();
			// Clipping and the opaque fill both use the text object's box; both happen after
			// SaveContext so RestoreContext can undo them.
			if (m_textData.IsClipped)
			{
				device.IntersectClip(m_textData.Box.ToRectangle());
			}
			if (m_textData.IsOpaque)
			{
				DrawBox box = m_textData.Box;
				// The opaque background uses the device's current back color.
				device.Brush = new GrapeCity.Documents.Drawing.SolidBrush(device.BackColor);
				device.Rectangle(box.ToRectangle());
			}
			System.Drawing.Rectangle bounds = this.m_bounds.ToRectangle();
			// The bounds are in device units, the reference point in logical units.
			bool logical = !(bounds.Width > 0 && bounds.Height > 0);
			System.Drawing.Point point = logical ? m_textData.Point : bounds.Location;
			// Only a location is passed; the rectangle size is empty.
			device.DrawString(m_text, new System.Drawing.Rectangle(point, System.Drawing.Size.Empty), logical);
			device.RestoreContext(-1);
		}

		public override String ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0} Bounds:[{1}] ScaleX:{2} ScaleY:{3} Text:[{4}]",
				this.RecordType, this.m_bounds, this.m_exScale, this.m_eyScale, this.m_text);
			return sb.ToString();
		}

		/// <summary>
		/// Mirrors the text part of the record, read field by field in the order they appear in it.
		/// </summary>
		private sealed class TextObject
		{
			System.Drawing.Point m_point;
			int m_charsCount;
			int m_charsOffset;
			TextOptions m_options;
			DrawBox m_box;
			int m_charsOffsetDx;

			public static TextObject Read(BinaryReader reader)
			{
				return new TextObject
				{
					m_point = new System.Drawing.Point(reader.ReadInt32(), reader.ReadInt32()),
					m_charsCount = reader.ReadInt32(),
					m_charsOffset = reader.ReadInt32(),
					m_options = (TextOptions)reader.ReadInt32(),
					m_box = DrawBox.Read(reader),
					m_charsOffsetDx = reader.ReadInt32()
				};
			}

			/// <summary>
			/// Only the opaque and clipped bits are tested; other option bits are ignored.
			/// </summary>
			[Flags]
			private enum TextOptions
			{
				Opaque = 0x0002,
				Clipped = 0x0004,
			}

			public bool IsClipped { get { return (m_options & TextOptions.Clipped) != 0; } }
			public bool IsOpaque { get { return (m_options & TextOptions.Opaque) != 0; } }
			public DrawBox Box { get { return m_box; } }
			public System.Drawing.Point Point { get { return m_point; } }
			public int CharsCount { get { return m_charsCount; } }
			public int CharsOffset { get { return m_charsOffset; } }
			public int CharsOffsetDx { get { return m_charsOffsetDx; } }
		}
	}
}
