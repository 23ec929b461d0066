// Written for the build: the backup data types RestoreScale offers for one scale family, joined to ScaleReceiveID.
namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Backup data types of one scale family, as the ScaleReceiveID numbers (0 to 98) that BackupRestore puts in the restore flags; const ints so that aCheckNum.Contains(int) finds them.
	/// </summary>
	public static class SR2000CONST
	{
		public const int PLUs = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Plu;
		public const int Store_Name_Address = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Store;
		public const int Extra_Messages = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg;
		public const int Extra_Messages2 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg2;
		public const int Extra_Messages3 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg3;
		public const int Coupons = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Coupon;
		public const int Campaigns = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Campaign;
		public const int Advertising_Messages = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ScrollMsg;
		public const int Operators = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Operator;
		public const int Nutrition = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Nutrition;
		public const int Labels = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.LabelFormat;
		public const int Logos = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Logo;
		public const int SCALE_CONFIGURATION = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Config;
		public const int PresetKeys = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Preset;
		public const int Department = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Dept;
		public const int Group = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Group;
		public const int ADMSGCOMBO = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.AdMsgCombo;
		public const int CASSETTESETTING = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.CassetteSetting;
		public const int DOTSUPPORT = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.HeadStatus;
		public const int EtiketInfo = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.LabelSpecSetting;
		public const int ExtraMessageName = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsgName;
		public const int Extra_Message1 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg1;
		public const int Extra_Message2 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg2;
		public const int Extra_Message3 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg3;
		public const int Extra_Message4 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg4;
		public const int Extra_Message5 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg5;
		public const int KeyImageStore = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.SrImage;
	}
}
