// Written for the build: the backup data types RestoreScale offers for one scale family, joined to ScaleReceiveID.
namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Backup data types of one scale family, as the ScaleReceiveID numbers (0 to 98) that BackupRestore puts in the restore flags; const ints so that aCheckNum.Contains(int) finds them.
	/// </summary>
	public static class Omni4000_Receive_Enum
	{
		public const int PLUs = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Plu;
		public const int Store_Name_Address = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Store;
		public const int Extra_Messages = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg;
		public const int Extra_Messages2 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg2;
		public const int Extra_Messages3 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ExMsg3;
		public const int Coupons = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Coupon;
		public const int Campaigns = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Campaign;
		public const int Advertising_Messages = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.ScrollMsg;
		public const int Nutrition = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Nutrition;
		public const int Labels = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.LabelFormat;
		public const int Logos = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Logo;
		public const int SCALE_CONFIGURATION = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Config;
		public const int Presets = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Preset;
		public const int Department = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Dept;
		public const int Group = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Group;
		public const int Category_Presets = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.IndexKey;
		public const int Cooking_Time = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.CookingTime;
		public const int Free_Messages_Name = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsgName;
		public const int Free_Messages_No1 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg1;
		public const int Free_Messages_No2 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg2;
		public const int Free_Messages_No3 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg3;
		public const int Free_Messages_No4 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg4;
		public const int Free_Messages_No5 = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.FreeMsg5;
		public const int Gen = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.GenTable;
		public const int Lookup_Data = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.LookupData;
		public const int Lookup_Table = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.LookupTable;
		public const int Mince_Traceability_Data = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.MinceTraceabilityData;
		public const int Scheme = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.SchemeTable;
		public const int Traceability_Data = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.TraceabilityData;
		public const int Trays = (int)Teltavik.Slp.ScaleDb.ScaleReceiveID.Tray;
	}
}
