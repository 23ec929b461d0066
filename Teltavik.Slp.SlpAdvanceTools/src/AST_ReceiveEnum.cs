// Written for the build: the backup data types RestoreScale offers for one scale family, joined to ScaleReceiveID.
namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Backup data types of one scale family, as the ScaleReceiveID numbers (0 to 98) that BackupRestore puts in the restore flags; const ints so that aCheckNum.Contains(int) finds them.
	/// </summary>
	public static class AST_ReceiveEnum
	{
		public const int PLUs = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Plu;
		public const int Store_Name_Address = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Store;
		public const int Extra_Messages = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg;
		public const int Extra_Messages2 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg2;
		public const int Extra_Messages3 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg3;
		public const int Coupons = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Coupon;
		public const int PresetKeys = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Preset;
		public const int Campaigns = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Campaign;
		public const int Advertising_Messages = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ScrollMsg;
		public const int Operators = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Operator;
		public const int Nutrition = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Nutrition;
		public const int Labels = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.LabelFormat;
		public const int Logos = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Logo;
		public const int SCALE_CONFIGURATION = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Config;
		public const int Field_Titles = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FieldTitles;
		public const int Batch_Prints = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.BatchLabel;
		public const int PLU_Productions = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.PluProd;
		public const int Hourly_Productions = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.HourlyProd;
		public const int Operator_Productions = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.OpProd;
		public const int THERMAL_HEAD_DATA = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ThermConfig;
		public const int ERROR_LOG = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ErrorLog;
		public const int Operator_Productions_UPrice = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.OpProdOld;
	}
}
