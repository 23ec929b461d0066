using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// An elliptical arc (EMR_ARC: the ellipse's box, then the start and end radial points), drawn counter-clockwise
	/// from the start radial to the end radial as line segments with the current pen.
	/// </summary>
	internal sealed class ArcRecord : EmfRecord
	{
		private const int Segments = 64;
		private readonly DrawBox box;
		private readonly Point start;
		private readonly Point end;

		public ArcRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.Arc)
				throw new ArgumentException("Invalid record type.", "recordType");
			box = DrawBox.Read(reader);
			start = new Point(reader.ReadInt32(), reader.ReadInt32());
			end = new Point(reader.ReadInt32(), reader.ReadInt32());
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			float cx = (box.Left + box.Right) / 2f, cy = (box.Top + box.Bottom) / 2f;
			float rx = box.Width / 2f, ry = box.Height / 2f;
			// Angles grow counter-clockwise on the page, where y grows downwards.
			double a0 = Math.Atan2(cy - start.Y, start.X - cx);
			double a1 = Math.Atan2(cy - end.Y, end.X - cx);
			double sweep = a1 - a0;
			if (sweep <= 0)
				sweep += 2 * Math.PI;
			var points = new PointF[Segments + 1];
			for (int i = 0; i <= Segments; i++)
			{
				double a = a0 + sweep * i / Segments;
				points[i] = new PointF(cx + (float)(rx * Math.Cos(a)), cy - (float)(ry * Math.Sin(a)));
			}
			renderDevice.DrawLines(points);
		}
	}
}
