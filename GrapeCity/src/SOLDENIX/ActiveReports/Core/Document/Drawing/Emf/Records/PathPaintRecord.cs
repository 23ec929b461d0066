/*
 * Handles the EMF fill, stroke and stroke-and-fill path records. It reads only the bounds, and on
 * render paints the context's current path.
 */
using System;
using System.Globalization;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class PathPaintRecord : EmfRecord
	{
		#region private fields

		private readonly DrawBox bounds;

		#endregion private fields

		public PathPaintRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.StrokeAndFillPath &&
				recordType != EmfRecordType.StrokePath &&
				recordType != EmfRecordType.FillPath)
				throw new ArgumentException("Invalid record type.", "recordType");

			bounds = DrawBox.Read(reader);
		}

		/// <summary>
		/// Fill comes before stroke so the outline is drawn on top of the filled area.
		/// </summary>
		public override void Render(IGraphicsContext renderDevice)
		{
			switch (RecordType)
			{
				case EmfRecordType.StrokeAndFillPath:
					renderDevice.FillCurrentPath();
					renderDevice.DrawCurrentPath();
					break;

				case EmfRecordType.StrokePath:
					renderDevice.DrawCurrentPath();
					break;

				case EmfRecordType.FillPath:
					renderDevice.FillCurrentPath();
					break;
			}
			// The path is reset after every paint, whatever the record type, so a later record
			// starts from an empty path and the same path is not painted twice.
			renderDevice.ResetCurrentPath();
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} Rect:[{1}]",
				RecordType, bounds);
		}
	}
}
