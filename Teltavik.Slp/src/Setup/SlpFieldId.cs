using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// PLU field ids (PLU_FIELDS) under the names the host imports and the PLU distribution use.
	/// The distribution files of the PLU table (TABLE PLUS) name the record number (the PLU
	/// number, as PluTable.PluFieldId.RecNo), the image link and the label fields; the imports
	/// name the columns they fill.
	/// </summary>
	public static class SlpFieldId
	{
		// PLU import of the QuaraLia host file; the best-before flag goes with the best-before
		// days, as in the other host imports
		public const int SLP_FIELD_ID_PLU = (int)PLU_FIELDS.PLUNO;
		public const int SLP_FIELD_ID_DESC = (int)PLU_FIELDS.DESCRIPTION;
		public const int SLP_FIELD_ID_UNIT_PRICE = (int)PLU_FIELDS.UNITPRICE;
		public const int SLP_FIELD_ID_SALE_MODE = (int)PLU_FIELDS.SALEMODE;
		public const int SLP_FIELD_ID_DEPT = (int)PLU_FIELDS.DEPT;
		public const int SLP_FIELD_ID_POS_FLAG_CODE = (int)PLU_FIELDS.POSFLAGCD;
		public const int SLP_FIELD_ID_ITEM = (int)PLU_FIELDS.ITEM;
		public const int SLP_FIELD_ID_POS_CODE = (int)PLU_FIELDS.POSCODE;
		public const int SLP_FIELD_ID_BEST_BEFORE = (int)PLU_FIELDS.BESTBEFORE;
		public const int SLP_FIELD_ID_MERCHANDISE_TYPE = (int)PLU_FIELDS.BESTBEFOREFLAG;
		public const int SLP_FIELD_ID_LABEL_TYPE = (int)PLU_FIELDS.BLABELTYPE;

		// text import
		public const int F0608_PluNo = (int)PLU_FIELDS.PLUNO;
		public const int F0608_LabLayNo = (int)PLU_FIELDS.LABFMT1;

		// PLU distribution; the image tables keep the image number in field 0 and its type in 3
		public const int LDS_F_PLUNO = (int)PLU_FIELDS.PLUNO;
		public const int LDS_F_RECNO = 0;
		public const int LDS_F_IMAGE_TYPE = 3;
		public const int LDS_F_NET4IMAGEFILE = (int)PLU_FIELDS.IMAGE_NO;
		public const int LDS_F_LABELALTFORM = (int)PLU_FIELDS.LABFMT2;
		public const int LDS_F_LABELTEMPLATETEXT = (int)PLU_FIELDS.CUSTOMTEXT;
		/// <summary>The control flags: 1 is the disabled bit alone, a PLU sent as deleted.</summary>
		public const int DELETE_FLAG = (int)PLU_FIELDS.CTRLFLAG;
	}
}
