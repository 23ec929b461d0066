/*
 * Back-patches a length or offset field after the bytes it covers have been written. A patcher
 * takes the position of a reserved field. WriteInt16 or WriteInt32, called later, compute the
 * value from the current position, write it at the saved position and restore the stream position.
 * Callers must invoke it only after all covered bytes are written.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for OffsetPatcher.
	/// </summary>
	internal class OffsetPatcher
	{
		protected long position;
		
		public OffsetPatcher(long position)
		{
			this.position = position;
		}
		public virtual void WriteInt16(BinaryWriter bw)
		{
			long currPos = bw.BaseStream.Position;

			// Measured from the end of the two-byte field: a field at 10 patched at 30 gets 18.
			long offset = currPos - position - 2;

			bw.BaseStream.Position = position;
			bw.Write((ushort)offset);

			bw.BaseStream.Position = currPos;
		}

		public virtual void WriteInt32(BinaryWriter bw)
		{
		    long currPos = bw.BaseStream.Position;

		    long offset = currPos - position - 4;

		    bw.BaseStream.Position = position;
		    bw.Write((uint)offset);

		    bw.BaseStream.Position = currPos;
        }
	}

	/// <summary>
	/// Summary description for CountOffsetPatcher.
	/// </summary>
	internal class CountOffsetPatcher : OffsetPatcher
	{
		private long countPos;

		/// <summary>
		/// CountPosition starts at the field's own start, so by default the value also counts the
		/// field bytes: a field at 10 patched at 30 gets 20. Setting CountPosition moves that
		/// origin.
		/// </summary>
		public CountOffsetPatcher(long position) 
            : base(position)
		{
			countPos = position;
		}

		public long CountPosition
		{
			get{return countPos;}
			set{countPos = value;}
		}

		public override void WriteInt16(BinaryWriter bw)
		{
			long currPos = bw.BaseStream.Position;
			long offset = currPos - countPos;
			bw.BaseStream.Position = this.position;
			bw.Write((ushort)offset);
			bw.BaseStream.Position = currPos;
		}

		public override void WriteInt32(BinaryWriter bw)
		{
			long currPos = bw.BaseStream.Position;
			long offset = currPos - countPos;
			bw.BaseStream.Position = this.position;
			bw.Write((uint)offset);
			bw.BaseStream.Position = currPos;
		}
	}
}
