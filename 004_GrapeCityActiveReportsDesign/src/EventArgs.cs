using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// (May be in the future) Occures when the's a click on the image located in DataSource Property Grid. 
	/// </summary> 
	public class DataSourceIconClickEventArgs : EventArgs
	{ 
		/// <summary>
		/// Parameterless constructor
		/// </summary>
		public DataSourceIconClickEventArgs()
		{  
		}

		/// <summary>
		/// Indicates whether the event should be cancelled.
		/// </summary>
		public bool Cancel{get; set;}
	} 

	/// <summary>
	/// Occures right after the if's a click on the image located in DataSource Property Grid. 
	/// </summary> 
	public class DataSourceIconClickedEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the result of the dialog shown after the click; it cannot change after
		/// construction.
		/// </summary>
		public DataSourceIconClickedEventArgs(DialogResult dialogResult)
		{
			this.dialogResult = dialogResult;
		}

		public DialogResult DialogResult { get { return dialogResult; } }

		readonly DialogResult dialogResult;
	}

	/// <summary>
	/// Event Args for the ContextMenuOpen Event
	/// </summary>
	public class ContextMenuOpenArgs : EventArgs
	{
		/// <summary>
		/// Source and menu type are fixed by the internal constructor; only Cancel can be changed
		/// by handlers.
		/// </summary>
		private readonly object m_source;
		private readonly ContextMenuTypes m_type;

		/// <summary>
		/// Initializes a new instance of the <see cref="ContextMenuOpenArgs"/> class.
		/// </summary>
		internal ContextMenuOpenArgs(object source, ContextMenuTypes menuType)
		{
			m_source = source;
			m_type = menuType;
		}

		/// <summary>
		/// The Report Explorer Object Model component that is calling the context menu
		/// </summary>
		public object Source
		{
			get
			{
				return m_source;
			}
		}
		/// <summary>
		/// The type of control that is calling the context menu
		/// </summary>
		public ContextMenuTypes MenuType
		{
			get
			{
				return m_type;
			}
		}
		/// <summary>
		/// Indicate whether the event should be cancelled.
		/// </summary>
		public bool Cancel
		{
			get; set;
		}
	}

	/// <summary>
	/// This object contains the LayoutChange Event Args
	/// </summary>
	public class LayoutChangedArgs : EventArgs
	{
		/// <summary>
		/// The change type is fixed at construction.
		/// </summary>
		private readonly LayoutChangeType _type;

		/// <summary>
		/// Initializes a new instance of the <see cref="LayoutChangedArgs" /> class.
		/// </summary>
		public LayoutChangedArgs(LayoutChangeType type)
		{
			_type = type;
		}

		/// <summary>
		/// Returns the LayoutChangeType of the Layout Change
		/// </summary>
		public LayoutChangeType Type
		{
			get { return _type; }
		}
	}

	/// <summary>
	/// Event Args class for DesignerTabChanged event
	/// </summary>
	public sealed class DesignerTabChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Set only by the constructor, so the active tab never changes for one event.
		/// </summary>
		private DesignerTab _activeTab;

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerTabChangedEventArgs"/> class.
		/// </summary>
		/// <param name="activeTab">The tab that is now active.</param>
		internal DesignerTabChangedEventArgs(DesignerTab activeTab)
		{
			_activeTab = activeTab;
		}

		/// <summary>
		/// Returns the tab that is now active.
		/// </summary>
		public DesignerTab ActiveTab
		{
			get { return _activeTab; }
		}
	}

	/// <summary>
	/// Provides information about the <see cref="Designer.EditModeEntering"/> event.
	/// </summary>
	public sealed class EditModeEnteringEventArgs : EventArgs
	{
		private readonly object control;
		/// <summary>
		/// Once a handler sets this to true, it stays true.
		/// </summary>
		private bool cancel;

		public EditModeEnteringEventArgs(object control)
		{
			this.control = control;
		}

		/// <summary>
		/// Gets control which the edit mode has entered.
		/// </summary>
		public object Control => control;

		/// <summary>
		/// Gets or sets a value indicating whether the edit mode entering should be cancelled.
		/// </summary>
		public bool Cancel {
			get { return cancel; }
			// The value is ORed in, so a later handler assigning false cannot undo an earlier
			// cancel.
			set { cancel |= value; }
		}
	}

	/// <summary>
	/// Provides information about the <see cref="Designer.EditModeExit"/> event.
	/// </summary>
	public sealed class EditModeExitEventArgs : EventArgs
	{
		private readonly object control;
		/// <summary>
		/// The control and the kind of exit are both fixed at construction.
		/// </summary>
		private readonly ExitType type;

		public EditModeExitEventArgs(object control, ExitType type)
		{
			this.control = control;
			this.type = type;
		}

		/// <summary>
		/// Gets control which the edit mode has exited.
		/// </summary>
		public object Control => control;

		/// <summary>
		/// Gets the type of exit. 
		/// </summary>
		public ExitType Type => type;
	}

	/// <summary>
	/// Provides data for the <see cref="Designer.ChartDataSourceClicked"/> event.
	/// </summary>
	public sealed class ChartDataSourceClickedEventArgs : EventArgs
	{
		readonly SectionReportModel.ChartControl _control;

		public ChartDataSourceClickedEventArgs(SectionReportModel.ChartControl control)
		{
			this._control = control;
			// Starts false. Unlike EditModeEnteringEventArgs.Cancel, the last handler's assignment
			// wins.
			this.Cancel = false;
		}

		/// <summary>
		/// Gets the chart for which the event occurred.
		/// </summary>
		public SectionReportModel.ChartControl Chart
		{
			get
			{
				return this._control;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to cancel the event.
		/// </summary>
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// Provides data for the <see cref="Designer.ReportNameChanged"/> event.
	/// </summary>
	public sealed class ReportNameChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The name is stored as given; null is not rejected.
		/// </summary>
		public ReportNameChangedEventArgs(string reportName)
		{
			this.ReportName = reportName;
		}

		/// <summary>
		/// Gets the name which was created for the report item from the loaded report definition.
		/// </summary>
		public string ReportName { get; }
	}
}
