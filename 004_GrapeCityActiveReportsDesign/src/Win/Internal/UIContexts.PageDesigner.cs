namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;

	/// <summary>
	/// The report items' UI contexts, command groups and context menu ids that the designers' glyphs, the page designer's
	/// CommandProcessorService and ReportDesignerCommandHandler share. A context is matched by value, a context menu id is
	/// the command id of a menu in ReportsMenuGroup. VSStandardMenuGroup is the standard commands' group; the bullet and
	/// sparkline contexts and ReportsUICommandsGroup are the values the designer's helper constants give them.
	/// </summary>
	internal static partial class UIContexts
	{
		public static readonly Guid ArCommandGroup = new Guid("8bfeb42c-bee8-5832-b72b-5c154e7237b8");
		public static readonly Guid BandedListUIContext = new Guid("7d395541-66d2-53ce-95a7-4d2ada48f4ba");
		public static readonly Guid BarcodeUIContext = new Guid("c828233a-cbfd-58dc-9672-95afb4cbd580");
		public static readonly Guid BodyUIContext = new Guid("bcf2d1cc-8d20-5bd5-8374-a15110d2708a");
		public static readonly Guid BulletGraphUIContext = new Guid("ea2237e6-fad2-4c38-9786-96f743cf34aa");
		public static readonly Guid CalendarUIContext = new Guid("d8e7509e-61cc-56df-b1bc-3e45ed2edd63");
		public static readonly Guid ChartCategoriesAdornerUIContext = new Guid("e5163530-24eb-5ffe-824e-6cbd5cd8c8e8");
		public static readonly Guid ChartDataAdornerUIContext = new Guid("0dcddb4f-06ae-5cef-b594-8a15a296b70c");
		public static readonly Guid ChartSeriesAdornerUIContext = new Guid("b8819f00-e882-5fe2-9c3b-7bb789efe788");
		public static readonly Guid ChartUIContext = new Guid("f7c31659-c0f8-5648-9c8b-4533b557c279");
		public static readonly Guid CheckboxUIContext = new Guid("28df1205-9bc3-576f-8e73-17390caf5610");
		public static readonly Guid ContainerTableCellUIContext = new Guid("6766b924-70c6-5d5c-841c-36c61396ab4a");
		public static readonly Guid CustomUICommandGroup = new Guid("cd2fabdd-d19b-5fce-9706-c2ae40992b5a");
		public static readonly Guid DefaultUIContext = new Guid("024cc4c0-5fc3-53e9-a891-3fd42b3ce911");
		public static readonly Guid DvChartCategoryUIContext = new Guid("3ed46bb4-4ff6-582e-b098-d319fcebaa15");
		public static readonly Guid DvChartColorUIContext = new Guid("d69f8506-fd4e-578e-b876-a83c14c70c24");
		public static readonly Guid DvChartCustomLabelUIContext = new Guid("55db94f5-cb4e-53a0-9e78-e99324273d32");
		public static readonly Guid DvChartDetailsUIContext = new Guid("50b5e265-836c-5476-aaf5-04011afabe0e");
		public static readonly Guid DvChartPointerUIContext = new Guid("3a83001b-9020-5dd3-aad7-5d1205fa0414");
		public static readonly Guid DvChartShapeUIContext = new Guid("9b156102-bedd-5eb0-bbb2-9722c605c2c0");
		public static readonly Guid DvChartSizeUIContext = new Guid("e1746003-2937-5b31-ad3f-c0c7909e3965");
		public static readonly Guid DvChartTextUIContext = new Guid("d67ef581-b00f-5c53-87d3-1f4e7258f31e");
		public static readonly Guid DvChartUIContext = new Guid("ef003b79-0442-52d1-b0f7-47299a95021c");
		public static readonly Guid DvChartValuesUIContext = new Guid("8b983487-2905-5605-b84c-83a2468c1768");
		public static readonly Guid FixedPageUIContext = new Guid("62cbbbb7-e69d-514e-8f7b-ebc5ed10da37");
		public static readonly Guid FormattedTextUIContext = new Guid("d3086e45-5f8a-569a-9789-9add19d21522");
		public static readonly Guid HeaderFooterUIContext = new Guid("6e7e11a1-c884-5810-b3f9-d2fc2d638fb3");
		public static readonly Guid ImageUIContext = new Guid("a69c444d-c42f-578c-aed8-120e4ccd8ba3");
		public static readonly Guid InputFieldTextUIContext = new Guid("711277cd-4c8e-5a49-bca1-f0d529a18138");
		public static readonly Guid LineUIContext = new Guid("3469bb9e-929c-5e57-83b7-a748d57f9453");
		public static readonly Guid ListColumnHeaderUIContext = new Guid("fe85eddc-0774-5c63-8d27-da1f55f10af2");
		public static readonly Guid ListGridCellUIContext = new Guid("c63e85e0-7605-5593-8052-66a7a3ae1117");
		public static readonly Guid ListRowHeaderUIContext = new Guid("0883cf58-db39-5f2c-9d92-a86c520960c7");
		public static readonly Guid ListUIContext = new Guid("bff7fa94-ac86-503a-923a-21ff2d8c4ae9");
		public static readonly Guid MapLayersAdornerUIContext = new Guid("ec153118-3e67-5137-8309-e72569f7fc2e");
		public static readonly Guid MatrixCellUIContext = new Guid("bf3b290d-82d5-5412-ba11-d5fb5e6067ba");
		public static readonly Guid MatrixColumnUIContext = new Guid("e0073a01-9274-503e-9d82-a3d02209025c");
		public static readonly Guid MatrixCornerUIContext = new Guid("a4301a12-ed77-5757-8668-315a1246199a");
		public static readonly Guid MatrixDynaColumnGroupUIContext = new Guid("0bbc0e0d-7287-574d-9fdc-7ca672f630c7");
		public static readonly Guid MatrixDynaRowGroupUIContext = new Guid("cf74278a-bd23-5713-9e2e-f5e86423d9b4");
		public static readonly Guid MatrixRowUIContext = new Guid("86b4c3ec-893a-54b3-ae5f-6a18e0bde290");
		public static readonly Guid MatrixStaticColumnGroupUIContext = new Guid("4739386f-47ad-55fa-9667-9052cabd8075");
		public static readonly Guid MatrixStaticRowGroupUIContext = new Guid("26f36386-d29d-5303-9aec-5105a645c7f3");
		public static readonly Guid MatrixUIContext = new Guid("e7b34937-361a-5d65-a502-a60f10907a35");
		public static readonly Guid MergedContainerTableCellUIContext = new Guid("66cd197a-262c-5400-94d1-ff2e2c63fc56");
		public static readonly Guid MergedTableCellUIContext = new Guid("9f31745f-c3d9-578b-91ef-6ce559ec4dcc");
		public static readonly Guid OutlineUIContext = new Guid("83ffa708-6809-5a62-87b5-6e701c73cb8d");
		public static readonly Guid RectangleUIContext = new Guid("c8611bb5-72d6-586a-a7c1-930d046ed8c8");
		public static readonly Guid ReportSectionUIContext = new Guid("6238effb-fce4-5035-be22-093249c66ac2");
		public static readonly Guid ReportUIContext = new Guid("12f3947d-6855-5e98-8f62-ee78bd7014da");
		public static readonly Guid ReportsMenuGroup = new Guid("3024ac29-cbe2-5034-8dc7-b91c26536f8b");
		public static readonly Guid ReportsUICommandsGroup = new Guid("15A1F97F-378D-43FA-BF6C-171F3B473B29");
		public static readonly Guid SparklineGraphUIContext = new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab");
		public static readonly Guid SubreportUIContext = new Guid("5855efd8-8899-58db-8ab7-7423ae7eff3a");
		public static readonly Guid TableCellUIContext = new Guid("dd6392a2-8463-53cb-adbb-d1e3da6e30bc");
		public static readonly Guid TableColumnUIContext = new Guid("0c8eeb4c-d422-5b9f-b655-9c6cfa34bb66");
		public static readonly Guid TableRowUIContext = new Guid("3bd6ebbd-8e79-5a0a-9f35-95b78c41b640");
		public static readonly Guid TableUIContext = new Guid("67168ae2-4fe6-5f2f-bfba-d971dd353bdf");
		public static readonly Guid TablixBodyUIContext = new Guid("bbaaadc7-73f6-559d-82bd-b7e64cbe47fc");
		public static readonly Guid TablixColumnHeaderUIContext = new Guid("499f772d-8e0a-50e4-b72f-6cd5af080cf9");
		public static readonly Guid TablixColumnHierarchyUIContext = new Guid("99db85df-8574-5aca-a353-8769e9b93d0b");
		public static readonly Guid TablixCornerUIContext = new Guid("08bdad59-b20f-56db-b330-83db3f547905");
		public static readonly Guid TablixRowHeaderUIContext = new Guid("55205b4a-5824-51dd-92cd-4553cbd5b022");
		public static readonly Guid TablixRowHierarchyUIContext = new Guid("6316ef50-f152-52d3-8403-886d25518c02");
		public static readonly Guid TablixUIContext = new Guid("577dcc2e-12da-54d0-ba64-ee49d98ae3de");
		public static readonly Guid TextboxUIContext = new Guid("8f128dc6-876a-5e7a-857f-b12c8d619539");
		public static readonly Guid VSStandardMenuGroup = new Guid("5efc7975-14bc-11cf-9b2b-00aa00573819");

		public const int BandedListContextMenu = 0x0500;
		public const int BarcodeContextMenu = 0x0501;
		public const int BulletChartContextMenu = 0x0502;
		public const int CalendarContextMenu = 0x0503;
		public const int ChartCategoriesAdornerContextMenu = 0x0504;
		public const int ChartContextMenu = 0x0505;
		public const int ChartDataAdornerContextMenu = 0x0506;
		public const int ChartSeriesAdornerContextMenu = 0x0507;
		public const int CheckboxContextMenu = 0x0508;
		public const int ContainerTableCellContextMenu = 0x0509;
		public const int DvChartCategoryAdornerContextMenu = 0x050A;
		public const int DvChartColorAdornerContextMenu = 0x050B;
		public const int DvChartContextMenu = 0x050C;
		public const int DvChartCustomLabelAdornerContextMenu = 0x050D;
		public const int DvChartDetailsAdornerContextMenu = 0x050E;
		public const int DvChartPointerAdornerContextMenu = 0x050F;
		public const int DvChartShapeAdornerContextMenu = 0x0510;
		public const int DvChartSizeAdornerContextMenu = 0x0511;
		public const int DvChartTextAdornerContextMenu = 0x0512;
		public const int DvChartValuesAdornerContextMenu = 0x0513;
		public const int FixedPageTabContextMenu = 0x0514;
		public const int ListColumnHeaderContextMenu = 0x0515;
		public const int ListContextMenu = 0x0516;
		public const int ListRowHeaderContextMenu = 0x0517;
		public const int MapLayersAdornerContextMenu = 0x0518;
		public const int MatrixCellContextMenu = 0x0519;
		public const int MatrixDynaGroupContextMenu = 0x051A;
		public const int MatrixGroupHeaderContextMenu = 0x051B;
		public const int MatrixStaticGroupContextMenu = 0x051C;
		public const int MergedContainerTableCellContextMenu = 0x051D;
		public const int MergedTableCellContextMenu = 0x051E;
		public const int ReportContextMenu = 0x051F;
		public const int ReportSectionContextMenu = 0x0520;
		public const int ReportsDefaultContextMenu = 0x0521;
		public const int SparklineChartContextMenu = 0x0522;
		public const int TableCellContextMenu = 0x0523;
		public const int TableColumnContextMenu = 0x0524;
		public const int TableRowContextMenu = 0x0525;
		public const int TablixBodyContextMenu = 0x0526;
		public const int TablixColumnHeaderContextMenu = 0x0527;
		public const int TablixColumnHierarchyContextMenu = 0x0528;
		public const int TablixCornerContextMenu = 0x0529;
		public const int TablixRowHeaderContextMenu = 0x052A;
		public const int TablixRowHierarchyContextMenu = 0x052B;
		public const int TextboxContextMenu = 0x052C;
	}
}
