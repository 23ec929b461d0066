/*
 * Holds the designer window and panel layout values that persist between sessions; the
 * initializers are defaults that stay in effect until a storage load overwrites them.
 */
using System.Collections.Specialized;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Advanced
{
	public class SessionSettings
	{
		/// <summary>
		/// No initializer, so this stays null unless loaded or assigned.
		/// </summary>
		public StringCollection RecentFiles { get; set; }

		public bool IsWindowMaximized { get; set; }

		public Size WindowSize { get; set; } = new Size(1024, 768);


		public Point WindowPosition { get; set; } = new Point(30, 30);


		public int RightPanelWidth { get; set; } = 268;


		/// <summary>
		/// Holds an ActiveTab value as an int; it is cast back on restore.
		/// </summary>
		public int ActiveRightTab { get; set; } = 1;


		public int LeftPanelWidth { get; set; } = 295;


		public bool IsGroupEditorActive { get; set; }

		public bool IsReportExplorerActive { get; set; }

		public bool IsLayersListActive { get; set; }
	}
}
