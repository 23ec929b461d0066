namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Table ids (and the PLU department column) that the scale send filters test as plain ints.
	/// </summary>
	public static class SlpTables
	{
		public const int SLP_TABLE_PLU = (int)SlpDataTableId.PLU;
		public const int SLP_TABLE_DEPT = (int)SlpDataTableId.DeptName;
		public const int SLP_TABLE_MSGTEXT = (int)SlpDataTableId.ExtraMsg1;
		public const int SLP_TABLE_CUSTOMTEXT = (int)SlpDataTableId.CustomText;
		public const int SLP_TABLE_NUTFACTCAL = (int)SlpDataTableId.NutritionUSA;
		/// <summary>No table of this build keeps code options (keyed by two texts and a number).</summary>
		public const int SLP_TABLE_CODEOPTIONS = -2;
		/// <summary>Department column of the PLU table.</summary>
		public const int SLP_TABLE_DEPT_DEPT = (int)Teltavik.Slp.SlpApp.PLU_FIELDS.DEPT;
	}
}
