using System;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Raised when a context menu opens in the designer; handlers can take over building the menu.
	/// </summary>
	public class ContextMenuOpenArgs : EventArgs
	{
		private readonly object m_source;
		private readonly ContextMenuTypes m_type;
		
		/// <summary>
		/// Only the designer creates these; handlers read the source and menu type but never set
		/// them.
		/// </summary>
		internal ContextMenuOpenArgs(object source, ContextMenuTypes type)
		{
			m_source = source;
			m_type = type;
		}

		/// <summary>
		/// Event source (ReportItem or SectionReport object.)
		/// Use this property for access to selection if you work with selected component,
		/// use DesignerHost property for access to the designer itself.
		/// </summary>
		public object Source => m_source;

		/// <summary>
		/// Event type.
		/// Use this property if your DesignerUserControl handles context menu opening events for different containers.
		/// </summary>
		public ContextMenuTypes MenuType => m_type;

		/// <summary>
		/// if created <see cref="ContextMenu"/> needs custom behavior
		/// than this property should be set to True
		/// example of custom behaviour : e.Cancel = true; 
		/// instead of  MenuItem.Add(..)
		/// </summary>
		public bool Cancel { get; set; }
	}
}
