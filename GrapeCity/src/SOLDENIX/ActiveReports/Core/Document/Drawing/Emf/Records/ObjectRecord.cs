/*
 * Parses an EMF+ object record. It decodes the continuation flag, object type and id from the
 * flags, creates an ImageObject or an ObjectData to read the payload, then skips any record bytes
 * that remain. Render forwards to the parsed object.
 */
using System;
using System.Globalization;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class ObjectRecord : EmfPlusRecordBase
	{
		#region private fields

		private readonly bool isContinues;
		private readonly EmfPlusObjectType objectType;
		private readonly int objectId;
		private readonly EmfPlusObjectBase objectData;

		#endregion private fields

		#region ctors

		public ObjectRecord(BinaryReader reader, EmfPlusRecordType recordType, ushort recordFlags, uint recordSize)
			: base(recordType, recordFlags, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfPlusRecordType.EmfPlusObject)
				throw new ArgumentOutOfRangeException("recordType");

			// Bit 15 marks continuation, bits 8-14 the type and bits 0-7 the id. For example,
			// flags 0x8501 give continues true, type 5 and id 1.
			isContinues = (recordFlags & 0x8000) != 0; // isContinues
			objectType = (EmfPlusObjectType)((recordFlags >> 8) & 0x7F); // objectType
			objectId = (recordFlags & 0xFF); // objectID
			int dataSize = reader.ReadInt32();
			int objectSize = dataSize;
			// A continued record carries an extra 4-byte total-size field before the payload, so
			// the size passed on is 4 bytes smaller.
			if (isContinues)
			{
				reader.ReadInt32(); // totalObjectSize
				objectSize -= 4;
			}

			if (objectType == EmfPlusObjectType.ObjectTypeImage)
				objectData = new ImageObject(reader, objectType, objectSize);
			else objectData = new ObjectData(reader, objectType, objectSize);

			// Skips anything left after the declared data. RecordSize 100 with dataSize 80 skips 8
			// bytes; a zero or negative difference skips nothing.
			int adiff = (int)recordSize - 12 - dataSize;
			if (adiff > 0)
				reader.ReadBytes(adiff);
		}
		#endregion ctors

		#region public properties

		public EmfPlusObjectType ObjectType { get { return objectType; } }
		public int ObjectID { get { return objectId; } }
		public bool IsContinues { get { return isContinues; } }
		#endregion public properties

		public override void Render(IGraphicsContext device)
		{
			objectData.Render(device);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1}) Object:[{2}]",
				RecordType, RecordSize - 8, objectType);
		}
	}
}
