/*
 * Exposes a constant false design-tool flag and its negation.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal {
	internal static class DesignToolState
	{
		public static bool IsInDesignTool => false;
		/// <summary>
		/// Always true here.
		/// </summary>
		public static bool NotInDesignTool => !IsInDesignTool;
	}
}
