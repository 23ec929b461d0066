/*
 * Connects a package host to a ReportDesigner: explicit interface methods forward debug-mode
 * changes, build notifications and style-sheet requests to the designer. The last debug mode is
 * kept so IsDesignMode can answer without asking the designer. Static lists of font sizes,
 * installed font names and zoom levels serve the host's pickers; the last two are built on first
 * read and cached.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class VsPackageIntegrationService : IVsPackageIntegration
	{
		public static readonly string[] FontSizeArray = new string[]
																							{
																								"8",
																								"9",
																								"10",
																								"11",
																								"12",
																								"14",
																								"16",
																								"18",
																								"20",
																								"22",
																								"24",
																								"26",
																								"28",
																								"36",
																								"48",
																								"72"
																							};

		private readonly ReportDesigner _designer;
		private DebugMode _debugMode;

		internal VsPackageIntegrationService(ReportDesigner designer)
		{
			_designer = designer;
		}

		internal bool IsDesignMode => _debugMode == DebugMode.Design;

		void IVsPackageIntegration.OnDebugModeChanged(DebugMode mode)
		{
			// The mode is stored before forwarding, so IsDesignMode already reflects it while the
			// designer handles the change.
			_debugMode = mode;
			_designer.OnDebugModeChanged(mode);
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

		public static string[] FontNames
		{
			get
			{
				// Installed font names are read once; fonts added later are not seen until the
				// process restarts.
				return __fontNames ?? (__fontNames = FontFamily.Families.Select(a => a.Name).ToArray());
			}
		}

		private static string[] __zoomLevels;

		/// <summary>
		/// Cached as an array built from ZoomHelper.ValueStrings on first access.
		/// </summary>
		public static string[] ZoomLevels => __zoomLevels ?? (__zoomLevels = ZoomHelper.ValueStrings.ToList().ToArray());
	}
}
