using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Intersects the clip with a rectangle in logical units (EMR_INTERSECTCLIPRECT: a RectL).
	/// </summary>
	internal sealed class IntersectClipRecord : EmfRecord
	{
		private readonly DrawBox clip;

		public IntersectClipRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.IntersectClipRect)
				throw new ArgumentException("Invalid record type.", "recordType");
			clip = DrawBox.Read(reader);
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			renderDevice.IntersectClip(clip.ToRectangle());
		}
	}
}
