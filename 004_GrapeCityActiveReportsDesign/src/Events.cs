using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Linq;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Export.Xml.Section;
using GrapeCity.ActiveReports.Export.Html.Page;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.Export.Xml.Page;
using Export = GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Design.Win.Internal;

#pragma warning disable SA1649
namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The event arguments of DataSourceIconClick.
	/// </summary>
	public class DataSourceIconClickEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of DataSourceIconClickEventArgs.
		/// </summary>
		public DataSourceIconClickEventArgs()
		{}

		/// <summary>
		/// Gets or sets a value that determines whether an event will prohibit action.
		/// </summary>
		public bool Cancel
		{
			// Left false unless a handler sets it; true stops the action.
			get;
			set;
		}
	}

	/// <summary>
	/// The event arguments of DataSourceIconClicked.
	/// </summary>
	public class DataSourceIconClickedEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the result of the dialog that the click opened.
		/// </summary>
		private readonly DialogResult dialogResult;

		/// <summary>
		/// Initializes a new instance of DataSourceIconClickedEventArgs.
		/// </summary>
		/// <param name="dialogResult">The result from the dialog box.</param>
		public DataSourceIconClickedEventArgs(DialogResult dialogResult)
		{
			this.dialogResult = dialogResult;
		}

		/// <summary>
		/// Gets the dialog box result.
		/// </summary>
		public DialogResult DialogResult
		{
			get
			{
				return dialogResult;
			}
		}
	}

	/// <summary>
	/// Represents the event arguments of ContextMenuOpen event.
	/// </summary>
	public class ContextMenuOpenArgs : EventArgs
	{
		private readonly object m_source;
		private readonly ContextMenuTypes m_type;

		/// <summary>
		/// Only designer code builds this; hosts just read it.
		/// </summary>
		internal ContextMenuOpenArgs(object source, ContextMenuTypes menuType)
		{
			m_source = source;
			m_type = menuType;
		}

		/// <summary>
		/// Gets the current item from which context menu was called.
		/// </summary>
		public object Source
		{
			get
			{
				return m_source;
			}
		}

		/// <summary>
		/// Gets the type of the clicked menu item.
		/// </summary>
		public ContextMenuTypes MenuType
		{
			get
			{
				return m_type;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the opening of the menu will be cancelled.
		/// </summary>
		public bool Cancel
		{
			// Set to true in a handler to keep the menu from opening.
			get;
			set;
		}
	}

	/// <summary>
	/// Represents the event arguments of LayoutChanged event.
	/// </summary>
	public class LayoutChangedArgs : EventArgs
	{
		private readonly LayoutChangeType _type;

		/// <summary>
		/// Initializes a new instance of LayoutChangedArgs.
		/// </summary>
		/// <param name="type">The type of the layout change.</param>
		public LayoutChangedArgs(LayoutChangeType type)
		{
			_type = type;
		}

		/// <summary>
		/// Gets the type of the layout change.
		/// </summary>
		public LayoutChangeType Type
		{
			get
			{
				return _type;
			}
		}
	}

	/// <summary>
	/// Represents the event agrs for DesignerTabChanged event.
	/// </summary>
	public sealed class DesignerTabChangedEventArgs : EventArgs
	{
		private DesignerTab _activeTab;

		/// <summary>
		/// Internal constructor, so only the designer raises this event.
		/// </summary>
		internal DesignerTabChangedEventArgs(DesignerTab activeTab)
		{
			_activeTab = activeTab;
		}

		/// <summary>
		/// Gets the active designer tab.
		/// </summary>
		public DesignerTab ActiveTab
		{
			get
			{
				return _activeTab;
			}
		}
	}

	/// <summary>
	/// Represents the event arguments of EditModeEntering event.
	/// </summary>
	public sealed class EditModeEnteringEventArgs : EventArgs
	{
		private readonly object control;
		private bool cancel;

		/// <summary>
		/// Initializes a new instance of the EditModeEnteringEventArgs class.
		/// </summary>
		/// <param name="control">The control which enter into the edit mode.</param>
		public EditModeEnteringEventArgs(object control)
		{
			this.control = control;
		}

		/// <summary>
		/// Gets the control, which is in the edit mode.
		/// </summary>
		public object Control
		{
			get
			{
				return control;
			}
		}

		/// <summary>
		/// Gets or sets a value whether the control will enter to the edit mode.
		/// Setting to true cancels entering to edit mode; once set, it stays set.
		/// </summary>
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			// Or-ing makes the cancel sticky: once any handler sets true, a later handler that
			// sets false cannot undo it.
			set
			{
				cancel |= value;
			}
		}
	}

	/// <summary>
	/// Represents the event arguments of EditModeExit event.
	/// </summary>
	public sealed class EditModeExitEventArgs : EventArgs
	{
		private readonly object control;
		private readonly ExitType type;

		/// <summary>
		/// Initializes a new instance of the EditModeExitEventArgs class.
		/// </summary>
		/// <param name="control">The control which exit from the edit mode.</param>
		/// <param name="type">The exit type.</param>
		public EditModeExitEventArgs(object control, ExitType type)
		{
			this.control = control;
			this.type = type;
		}

		/// <summary>
		/// Gets the control, which exit from the edit mode.
		/// </summary>
		public object Control
		{
			get
			{
				return control;
			}
		}

		/// <summary>
		/// Gets the exit type.
		/// </summary>
		public ExitType Type
		{
			get
			{
				return type;
			}
		}
	}

	/// <summary>
	/// Represents the event arguments of ChartControlDataSourceDoubleClick event
	/// of the <see cref="Designer" />.
	/// </summary>
	public sealed class ChartDataSourceClickedEventArgs : EventArgs
	{
		/// <summary>
		/// The chart whose data source was double-clicked; handlers may cancel the designer's
		/// default response.
		/// </summary>
		private readonly SectionReportModel.ChartControl _control;

		/// <summary>
		/// Initializes a new instance of ChartDataSourceClickedEventArgs class with the specified control.
		/// </summary>
		/// <param name="control">The control of chart.</param>
		public ChartDataSourceClickedEventArgs(SectionReportModel.ChartControl control)
		{
			_control = control;
			// Starts as false, so the action goes ahead unless a handler sets Cancel.
			Cancel = false;
		}

		/// <summary>
		/// Gets the chart.
		/// </summary>
		public SectionReportModel.ChartControl Chart
		{
			get
			{
				return _control;
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether an event will prohibit action.
		/// </summary>
		public bool Cancel
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Represents the event arguments of ReportNameChanged event of the <see cref="Designer"/>.
	/// </summary>
	public sealed class ReportNameChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of ReportNameChangedEventArgs class with the specified report name.
		/// </summary>
		/// <param name="reportName">The report name.</param>
		public ReportNameChangedEventArgs(string reportName)
		{
			ReportName = reportName;
		}

		/// <summary>
		/// Gets the report name.
		/// </summary>
		public string ReportName { get; }
	}

	/// <summary>
	/// Represents arguments of LayoutChanging event.
	/// </summary>
	public class LayoutChangingArgs : EventArgs
	{
		private readonly LayoutChangeType _type;
		private readonly SelectionType _selectionType;
		private readonly string _name;
		private readonly string _oldSectionName;
		private readonly string _newSectionName;
		private readonly object _newValue;
		private readonly object _oldValue;

		/// <summary>
		/// Initializes a new instance of LayoutChangingArgs.
		/// </summary>
		/// <param name="type">The type of the layout change.</param>
		/// <param name="selectionType">Selection type.</param>
		/// <param name="name">Name of node for add/remove.</param>
		/// <param name="newValue">New value.</param>
		/// <param name="oldValue">Old value.</param>
		/// <param name="oldSectionName">Old section name.</param>
		/// <param name="newSectionName">New section name.</param>
		public LayoutChangingArgs(LayoutChangeType type, SelectionType selectionType,
			string name, object newValue, object oldValue, string oldSectionName, string newSectionName)
		{
			// The change is allowed by default; a handler sets false to veto it.
			this.AllowChange = true;
			this._type = type;
			this._selectionType = selectionType;
			this._name = name;
			this._newValue = newValue;
			this._oldValue = oldValue;
			this._oldSectionName = oldSectionName;
			this._newSectionName = newSectionName;
		}

		/// <summary>
		/// Gets the type of the layout change.
		/// </summary>
		public LayoutChangeType Type
		{
			get
			{
				return this._type;
			}
		}

		/// <summary>
		/// Gets selection type.
		/// </summary>
		internal SelectionType SelectionType
		{
			// Internal, so hosts see the change type but not the selection type.
			get
			{
				return this._selectionType;
			}
		}

		/// <summary>
		/// Gets name of node for add/remove.
		/// </summary>
		public string Name
		{
			get
			{
				return this._name;
			}
		}

		/// <summary>
		/// Gets new value.
		/// </summary>
		public object NewValue
		{
			get
			{
				return this._newValue;
			}
		}

		/// <summary>
		/// Gets old value.
		/// </summary>
		public object OldValue
		{
			get
			{
				return this._oldValue;
			}
		}

		/// <summary>
		/// Gets old section name.
		/// </summary>
		public string OldSectionName
		{
			get
			{
				return this._oldSectionName;
			}
		}

		/// <summary>
		/// Gets new section name.
		/// </summary>
		public string NewSectionName
		{
			get
			{
				return this._newSectionName;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether change is possible.
		/// </summary>
		public bool AllowChange
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Represents the event arguments of ScriptEditorEvent event of the <see cref="Designer" />.
	/// </summary>
	public class ScripEditorEventArgs : EventArgs
	{
		private readonly string oldValue;
		private readonly string newValue;

		/// <summary>
		/// With this constructor both values stay null.
		/// </summary>
		internal ScripEditorEventArgs()
		{
		}

		/// <summary>
		/// Carries the script text before and after the edit.
		/// </summary>
		internal ScripEditorEventArgs(string oldValue, string newValue)
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		/// <summary>
		/// Gets the current value of script.
		/// </summary>
		public string NewValue
		{
			get
			{
				return this.newValue;
			}
		}

		/// <summary>
		/// Gets the previous value of script.
		/// </summary>
		public string OldValue
		{
			get
			{
				return this.oldValue;
			}
		}
	}
}
