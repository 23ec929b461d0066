/*
 * Parses an EMF+ scale-world-transform record into a single scale factor. On render it passes that
 * factor to MultiplyScaleTransform or SetScaleTransform, depending on the accumulate flag.
 */
using System;
using System.Globalization;
using System.IO;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Defines the transformation by scaling the existing transformation matrix of the graphics context.
	/// </summary>
	internal sealed class ScaleWorldTransformRecord : EmfPlusRecordBase
	{
		#region private fields

		private readonly bool isAccumulate;
		private readonly float scaleX;
		private readonly float scaleY;
		private readonly float scale;
		#endregion private fields

		public ScaleWorldTransformRecord(BinaryReader reader, EmfPlusRecordType recordType, ushort recordFlags, uint recordSize)
			: base(recordType, recordFlags, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfPlusRecordType.EmfPlusScaleWorldTransform)
				throw new ArgumentOutOfRangeException("recordType");

			// Bit 0x2000 of the flags selects MultiplyScaleTransform instead of SetScaleTransform.
			isAccumulate = (recordFlags & 0x2000) != 0; // isAccumulate
			reader.ReadInt32(); // Reserved
			scaleX = reader.ReadSingle();
			scaleY = reader.ReadSingle();
			// Only the ratio of the two factors is kept: scaleX 2 and scaleY 1 give 2, and equal
			// factors give 1. Because this is float division, scaleY 0 gives infinity or NaN
			// rather than an exception.
			scale = scaleX / scaleY;
		}

		public override void Render(IGraphicsContext device)
		{
			if (isAccumulate)
				device.MultiplyScaleTransform(scale);
			else device.SetScaleTransform(scale);
		}

		public override string ToString()
		{
			// Shows the raw X and Y factors, not the ratio used for rendering.
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1}) Scale:[{2}, {3}]",
				RecordType, RecordSize - 8, scaleX, scaleY);
		}
	}
}
