/*
 * Parses an EMF set-world-transform record into a System.Numerics matrix and hands that matrix to
 * the graphics context's SetTransform on render.
 */
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Set world transform
	/// </summary>
	internal sealed class WorldTransformRecord2 : EmfRecord
	{
		#region private fields

		private readonly Matrix3x2 transform;

		#endregion private fields

		#region ctors

		public WorldTransformRecord2(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.SetWorldTransform)
				throw new ArgumentException("Invalid record type.", "recordType");

			float m11 = reader.ReadSingle();
			float m12 = reader.ReadSingle();
			float m21 = reader.ReadSingle();
			float m22 = reader.ReadSingle();
			float dx = reader.ReadSingle();
			float dy = reader.ReadSingle();
			// Matrix3x2 takes the six values in row order, so dx and dy become M31 and M32, the
			// translation row.
			transform = new Matrix3x2(m11, m12, m21, m22, dx, dy);
		}

		#endregion ctors

		public override void Render(IGraphicsContext renderDevice)
		{
			// The matrix is passed exactly as read; this method does not combine it with any
			// earlier transform itself.
			renderDevice.SetTransform(transform);
		}

		public override string ToString()
		{
			// Labels M11 and M22 as scale, M12 and M21 as the rotation/shear pair, and M31 and M32
			// as the offsets.
			return string.Format(CultureInfo.InvariantCulture, "{0} Sx:{1}, Sy:{2}, Rx:{3}, Ry:{4}, Dx:{5}, Dy:{6}",
				RecordType, transform.M11, transform.M22, transform.M12, transform.M21, transform.M31, transform.M32);
		}
	}
}
