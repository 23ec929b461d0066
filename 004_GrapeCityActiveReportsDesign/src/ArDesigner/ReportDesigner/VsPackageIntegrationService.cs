/*
 * Connects a ReportDesigner to IVsPackageIntegration by forwarding debug-mode changes, solution
 * build notices and style sheet requests to it. Also keeps the last debug mode for IsDesignMode
 * and exposes static lists of installed font names, font sizes and zoom strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class VsPackageIntegrationService : IVsPackageIntegration
	{
		private readonly ReportDesigner _designer;
		internal VsPackageIntegrationService(ReportDesigner designer)
		{
			_designer = designer;
		}

		/// <summary>
		/// Holds the mode from the latest OnDebugModeChanged call; IsDesignMode reads it.
		/// </summary>
		DebugMode _debugMode;
		internal bool IsDesignMode => _debugMode == DebugMode.Design;

		void IVsPackageIntegration.OnDebugModeChanged(DebugMode dbgmodeNew)
		{
			_debugMode = dbgmodeNew;
			_designer.OnDebugModeChanged(dbgmodeNew);
		}

		void IVsPackageIntegration.OnSolutionBuilding()
		{
			_designer.OnSolutionBuilding();
		}

		string[] IVsPackageIntegration.GetStyleSheets()
		{
			return _designer.GetClassNames();
		}

		private static string[] __fontNames;
		/// <summary>
		/// Built from the installed font families on first access and reused for all later calls.
		/// </summary>
		public static string[] FontNames => __fontNames ?? (__fontNames = (from family in FontFamily.Families select family.Name).ToArray());


		public static readonly string[] FontSizeArray = new string[]
			{
				"8","9","10","11","12","14","16","18","20","22","24","26","28","36","48","72"
			};

		private static string[] __zoomLevels;
		/// <summary>
		/// Copied from ZoomConverter.ValueStrings on first access and reused afterwards.
		/// </summary>
		public static string[] ZoomLevels => __zoomLevels ?? (__zoomLevels = new List<string>(GrapeCity.ActiveReports.Design.Win.Internal.ZoomConverter.ValueStrings).ToArray());
	}
}
