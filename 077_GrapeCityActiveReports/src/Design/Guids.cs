using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This class is used to store GUIDs of the project.
	/// </summary>
	public static class Guids
	{
		internal const string guidStrSNugetInstallerService = "26EE22F0-F446-4FB5-8F32-C8C2DB7A372E";
		internal const string guidStrINugetInstallerService = "A162DCDF-1AF2-4DDE-94E1-CEFA22B95A7C";
		internal const string guidStrSRegisterDataProviderService = "39C119C0-B664-4C24-8023-504B3014A11C";
		internal const string guidStrIRegisterDataProviderService = "6870AF24-47DB-4A4C-B36F-B886A3FD3430";
		internal const string StrIPackageService = "CDCBD4E3-0891-4D35-8019-65E3A7F5CFA6";
		/// <summary>
		/// Command set GUID for the package's menu commands; guidARCmdSet is parsed from this
		/// string.
		/// </summary>
		internal const string guidARCmdSetString = "A51EA1B2-0EC5-4D5C-ABEE-4934F4A1BFDA";
		/// <summary>
		/// Reports UI commands' group
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public const string ReportsUICommandsGroupGuidString = "25E51843-4FFF-4D70-817C-ADE01A6864A0";

		/// <summary>
		/// ActiveReports Clipboard format
		/// </summary>
		internal const string CLIPFORMAT_ARCONTROLSDESIGNER = "F7105B5C-AAEA-41aa-90D2-EC9889C0E380";
		/// <summary>
		/// ActiveReports Clipboard format
		/// </summary>
		internal const string CLIPFORMAT_AR7CONTROLS = "BF71D0F6-E746-11E1-BD07-D4076288709B";
		/// <summary>
		/// ActiveReports Clipboard format
		/// </summary>
		internal const string CF_ARDESIGNERCOMPONENTS = "CF_ARDESIGNERCOMPONENTS";
		/// <summary>
		/// ActiveReports Clipboard format
		/// </summary>
		internal const string FieldListDataObjectFormat = "{FCED4213-77BB-42ec-8358-0482CEDDA500}";

		/// <summary>
		/// Parsed once from guidARCmdSetString, so the string and the Guid always match.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static readonly Guid guidARCmdSet = new Guid(guidARCmdSetString);
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal static readonly Guid guidVSStandardCommandSet97 = StandardCommands.Copy.Guid;
    }
}
