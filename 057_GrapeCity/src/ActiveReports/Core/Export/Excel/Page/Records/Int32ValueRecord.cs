/*
 * Record whose body is one 32-bit integer, written after the id and a fixed length of 4. Read
 * parses it back into the same field.
 */
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for Int32ValueRecord.
	/// </summary>
	internal class Int32ValueRecord : BiffRecord2
	{
        /// <summary>
        /// Holds the constructor value for Write; Read replaces it with the value parsed from the
        /// stream.
        /// </summary>
        protected int value;

		protected const short size		= 4;
		protected const short trueValue = 1;
		protected const short falseValue = 0;
		
		public Int32ValueRecord(RecordId id, int value) 
			: base(id)
		{
			this.value = value;
		}

        #region Write & Read

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader br = manager.BinaryReader;

            br.ReadInt16(); // length
            value = br.ReadInt32();
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            manager.BinaryWriter.Write(this.Id);
            manager.BinaryWriter.Write((short) size);
            manager.BinaryWriter.Write(this.value);
        }

        #endregion
	}
}
