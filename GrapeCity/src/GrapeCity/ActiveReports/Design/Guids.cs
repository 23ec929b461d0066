/*
 * Gathers GUIDs and format names that the designer shares: service identifiers, the command set
 * and command group identifiers, and clipboard or drag-and-drop format names. Most are kept as
 * strings, and a few as Guid values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design
{
	public static class Guids
	{
		internal const string guidStrSNugetInstallerService = "5832F9CA-32AE-45FF-8BA4-F02420323341";
		internal const string guidStrINugetInstallerService = "4FF5314F-F605-4D8B-9203-D76B8356DEC3";
		internal const string guidStrSRegisterDataProviderService = "E7690708-8CB6-4E5C-9B8C-64F05D034E3A";
		internal const string guidStrIRegisterDataProviderService = "9BE60A20-D0F6-4119-9A80-8E3562E9AEE9";
		internal const string StrIPackageService = "2BF36FB6-DF2F-402E-81F5-345DDC8AC88F";

		/// <summary>
		/// ActiveReports Commandset GUID definition.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly Guid guidARCmdSet = new Guid("056846AA-A0F9-4EAF-81AC-62DF4AA6A965");

		/// <summary>
		/// This is the same value as guidARCmdSet, kept as a constant string because a Guid cannot
		/// be used where a compile-time constant is required, such as an attribute argument.
		/// </summary>
		internal const string guidARCmdSetString = "056846AA-A0F9-4EAF-81AC-62DF4AA6A965";

		/// <summary>
		/// ActiveReports UICommands Group GUID definition.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string ReportsUICommandsGroupGuidString = "15A1F97F-378D-43FA-BF6C-171F3B473B29";

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static readonly Guid guidVSStandardCommandSet97 = StandardCommands.Copy.Guid;

		internal const string CLIPFORMAT_ARCONTROLSDESIGNER = "F7105B5C-AAEA-41aa-90D2-EC9889C0E380";

		internal const string CLIPFORMAT_AR7CONTROLS = "BF71D0F6-E746-11E1-BD07-D4076288709B";

		/// <summary>
		/// Unlike its neighbours, this clipboard format is identified by a plain name rather than a
		/// GUID.
		/// </summary>
		internal const string CF_ARDESIGNERCOMPONENTS = "CF_ARDESIGNERCOMPONENTS";

		/// <summary>
		/// Unlike the other GUID strings here, this one keeps its surrounding braces.
		/// </summary>
		internal const string FieldListDataObjectFormat = "{FCED4213-77BB-42ec-8358-0482CEDDA500}";
	}
}
