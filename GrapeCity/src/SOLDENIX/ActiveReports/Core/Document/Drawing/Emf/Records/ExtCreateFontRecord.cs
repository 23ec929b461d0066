/*
 * Reads a font-creation record, leaves the stream exactly at the record end, and on render stores
 * a font built from the LogFont2 into the handle table at the record's handle.
 */
using System;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class ExtCreateFontRecord : EmfRecord
	{
		readonly int m_handle;
		readonly LogFont2 m_logFont;

		public ExtCreateFontRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.ExtCreateFontIndirectW)
				throw new ArgumentException("Invalid record type.", "recordType");

			long initialPosition = reader.BaseStream.Position;

			this.m_handle = reader.ReadInt32();
			this.m_logFont = LogFont2.Read(reader);

			long currentPosition = reader.BaseStream.Position;
			// initialPosition is already past the 8-byte type and size, hence the extra 8. For
			// example, recordSize 368 with 360 bytes consumed gives remains 0.
			long remains = recordSize - (currentPosition - initialPosition) - 8/*sizeof(type)+sizeof(size)*/;

			if (remains > 0)
			{
				reader.ReadBytes((int)remains);
			}
			else if (remains < 0)
			{
				// Rewind the error:
				reader.BaseStream.Position += remains;
			}
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			bool isWordPad = renderDevice.IsWordpadDocObject;
			// The device's WordPad flag is passed to ToFont, so the same record can yield
			// different fonts depending on the device; any earlier object in the slot is
			// overwritten.
			renderDevice.HandleTable[this.m_handle] = this.m_logFont.ToFont(isWordPad);
		}

		public override String ToString()
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, FaceName:{1}", base.ToString(), this.m_logFont.FaceName);
		}
	}
}
