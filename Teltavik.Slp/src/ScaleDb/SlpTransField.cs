namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// Columns of a sales transaction record that the scales without a named layout send; the
	/// export header numbers them in the order they are written.
	/// </summary>
	public enum SlpTransField
	{
		Record = 0,
		TabsPluNo,
		TabsTranStatus,
		TabsAddFlag,
		TabsCategory,
		TabsCategoryDept,
		TabsModel,
		TabsComCode,
		TabsTrayNo,
		TabsSalesMode,
		TabsUnitPrice,
		TabsFixedPrice,
		TabsMkdFlag,
		TabsMkdAmount,
		TabsPackQuant,
		TabsData,
		TabsWeight,
		TabsPrice,
		TabsMkdPrice,
		TabsScheme2Type,
		TabsScheme2Data,
		TabsLotNo,
		TabsGTIN,
		TabsDate,
		TabsTime,
		TabsReserved3,
		TrabsCustField1,
		TrabsCustField2,
		TrabsCustField3,
		TrabsCustField4,
	}
}
