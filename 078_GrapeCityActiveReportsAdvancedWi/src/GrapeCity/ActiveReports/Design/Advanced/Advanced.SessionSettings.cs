/*
 * Holds a session's window placement, panel widths, active right tab, panel flags and recent files
 * as settable properties, most with preset defaults.
 */
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Design.Advanced
{
	/// <summary>
	/// This class holds the working session settings.
	/// </summary>
	public class SessionSettings 
	{
		/// <summary>
		/// Has no initializer, so it stays null until a caller assigns a collection.
		/// </summary>
		public System.Collections.Specialized.StringCollection RecentFiles { get; set; }
		public bool IsWindowMaximized { get; set; }
		/// <summary>
		/// Defaults give a 1024 by 768 window at position (30, 30).
		/// </summary>
		public System.Drawing.Size WindowSize { get; set; } = new System.Drawing.Size(1024, 768);
		public System.Drawing.Point WindowPosition { get; set; } = new System.Drawing.Point(30, 30);
		public int RightPanelWidth { get; set; } = 268;
		public int ActiveRightTab { get; set; } = 1;
		public int LeftPanelWidth { get; set; } = 295;
		public bool IsGroupEditorActive { get; set; }
		public bool IsReportExplorerActive { get; set; }
		public bool IsLayersListActive { get; set; }
	}
}
