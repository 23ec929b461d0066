// Deletions.cs

using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.Setup
{
	public class DeletionsTable : SlpDbTable
	{
		/// <summary>
		/// Each member's value is the column index used by AddTableFields and by readers of
		/// deletion rows. DELETION_FIELDS_END must stay last because its value, 2, is the field
		/// count.
		/// </summary>
		public enum DELETION_FIELDS
		{
			TABLE_ID,
			REC_NO,
			DELETION_FIELDS_END,
		}

		public DeletionsTable() : base()
		{
		}

		public override int FieldCnt
		{
			get
			{
				return ( (int) DELETION_FIELDS.DELETION_FIELDS_END );
			}
		}

		public override long MaxRecNo
		{
			get {
				return 99999999;
			}
		}

		/// <summary>
		/// Registers the two integer columns at the positions given by DELETION_FIELDS. Together, a
		/// table id and a record number identify one deleted record.
		/// </summary>
		public override void AddTableFields()
		{
			// Override base class
			AddField("SlpTableId", dbType.dbInteger, (int) DELETION_FIELDS.TABLE_ID );
			AddField("DelRecNo", dbType.dbInteger, (int) DELETION_FIELDS.REC_NO );
		}
	}
}
