/*
 * Base for parsed EMF+ records. The constructor stores the type, flags, size and the stream offset
 * that the subclass passes in; each subclass reads its own payload and implements Render against
 * an IGraphicsContext. ToString gives a hex-offset debug line unless a subclass overrides it.
 */
using System;
using System.Globalization;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// This is the base class for all records indicating actions.
	/// </summary>
	internal abstract class EmfPlusRecordBase
	{
		#region private fields

		private readonly EmfPlusRecordType recordType;
		private readonly ushort recordFlags;
		private readonly uint recordSize;
		private readonly long position;
		#endregion private fields

		#region ctors

		protected EmfPlusRecordBase(EmfPlusRecordType recordType, ushort recordFlags, uint recordSize, long position)
		{
			this.recordType = recordType;
			this.recordFlags = recordFlags;
			this.recordSize = recordSize;
			this.position = position;
		}
		#endregion ctors

		#region protected properties

		/// <summary>
		/// Offset in the reader's stream captured in each subclass constructor before that subclass
		/// reads its payload.
		/// </summary>
		protected long Position
		{
			get { return position; }
		}

		#endregion protected properties

		#region public properties

		public EmfPlusRecordType RecordType { get { return recordType; } }
		/// <summary>
		/// Raw 16-bit flags. Subclasses decode their own bits from them, as ObjectRecord and
		/// ScaleWorldTransformRecord do.
		/// </summary>
		public ushort RecordFlags { get { return recordFlags; } }
		public uint RecordSize { get { return recordSize; } }
		#endregion public properties

		public abstract void Render(IGraphicsContext renderDevice);

		public override string ToString()
		{
			return BuildDescription();
		}

		#region helpers

		/// <summary>
		/// Returns "Name (DataValue)" string.
		/// </summary>
		/// <returns>Prepared string.</returns>
		protected string BuildDescription()
		{
			// RecordSize is unsigned, so this subtraction is done in uint. RecordSize 24 shows 16.
			return FormatDescription(Convert.ToString(RecordSize - 8));
		}

		/// <summary>
		/// Returns "Name (value)" string.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>Prepared string.</returns>
		protected string FormatDescription(string value)
		{
			return string.Format(CultureInfo.InvariantCulture, "0x{1:x4}: {0} ({2})",
				RecordType, Position, value);
		}

		#endregion helpers
	}
}
