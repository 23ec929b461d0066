/*
 * Reads a handle and on render disposes the object in that handle-table slot and sets the slot to
 * null, so a later create record can reuse the index.
 */
using System;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal class DeleteObjectRecord : EmfRecord
	{
		private readonly int m_handle;

		public DeleteObjectRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			// The size check applies only when the type is neither DeleteObject nor CreatePen, and
			// then requires exactly 12 bytes: 8 for type and size plus one int.
			if (recordType != EmfRecordType.DeleteObject && recordType != EmfRecordType.CreatePen)
			{
				if (recordSize != 8 + sizeof(int))
					throw new ArgumentException("Expected recordSize of " + (8 + sizeof(int)).ToString(), "recordSize");
			}

			this.m_handle = reader.ReadInt32();
		}
		public override void Render(IGraphicsContext renderDevice)
		{
			// Handles with the top bit set are skipped entirely: no lookup, no dispose, no
			// clearing.
			if ((m_handle & 0x80000000L) != 0)
			{
				return;
			}
			IDisposable t = null;
			try
			{
				// An out-of-range index from the table is rethrown as InvalidOperationException;
				// objects that are not IDisposable are simply not disposed.
				t = renderDevice.HandleTable[this.m_handle] as IDisposable;
			}
			catch (ArgumentOutOfRangeException)
			{
				throw new InvalidOperationException("Selected object handle index out of range.");
			}
			if (t != null)
				t.Dispose();
			renderDevice.HandleTable[this.m_handle] = null;
		}

		public override String ToString()
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} Object:[{1}]", this.RecordType, this.m_handle);
		}
	}
}
