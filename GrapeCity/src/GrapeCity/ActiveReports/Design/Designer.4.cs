#region Using directives
#region Usings

using System;
using System.IO;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Xml;
using Microsoft.Win32;
using System.Linq;
using GrapeCity.ActiveReports.Common;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Export.Pdf;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using ARCommands = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.Commands.ARCommands;
using ARMenuCommands = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands;

#endregion

#endregion

namespace GrapeCity.ActiveReports.Design
{
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		#region Internal stuff for testing

		internal static IList<float> ZoomValuesExposed
		{
			get { return ZoomHelper.Values; }
		}

		internal static IList<string> ZoomCaptionsExposed
		{
			get { return ZoomHelper.ValueStrings; }
		}

		/// <summary>
		/// Explicit calls to CreateHandle and DestroyHandle not advisable but needed for unit testing
		/// </summary>

		internal void CreateHandleExposed()
		{
			CreateHandle();
		}

		internal void DestroyHandleExposed()
		{
			DestroyHandle();
		}

		/// <summary>
		/// Gives tests the control's toolbar handler without widening the visibility of
		/// ToolsHandler itself.
		/// </summary>
		internal ToolStripHandler ToolsHandlerExposed
		{
			get { return ToolsHandler; }
		}
		#endregion
		/// <summary>
		/// Allows access to designer services so that derived classes
		/// can do their own thing more easily.
		/// <remarks>
		/// ctor sets up handlers etc..
		/// </remarks>
		/// </summary>
		private sealed class ArDesignerImpl : IReportDesignerHost
		{
			#region Fields

			/// <summary>
			/// Design surface options supplied by the owning control at construction and kept for
			/// the lifetime of this object.
			/// </summary>
			private readonly GrapeCity.ActiveReports.Design.Win.Internal.IDesignSurfaceOptions _designerSettings;
			/// <summary>
			/// The owning control; its host, loader, service container and feature flags are read
			/// throughout this class.
			/// </summary>
			private readonly Designer _designer;
			/// <summary>
			/// Holds the unsubscribe lambda made in AttachHost, which captures the main view
			/// instance that is not kept in a field; DetachHost calls it once and then nulls it.
			/// </summary>
			private System.Action _unsubscribeSelTab;
			/// <summary>
			/// Root component of the attached host, cast to SectionReport in AttachHost; null
			/// before attach and after detach, and members such as IsDirty and SaveReport
			/// dereference it without a check.
			/// </summary>
			private SectionReport _report;
			/// <summary>
			/// Set only by the three-argument Load; the two-argument overload passes null and so
			/// resets it.
			/// </summary>
			private string _reportDisplayName;
			/// <summary>
			/// Created once and reused across attaches, so a re-attach adds this same instance only
			/// when the menu service has no command with the Properties ID.
			/// </summary>
			private MenuCommand _menuCmdProperties;
			private GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner _reportDesigner;

			#endregion Fields 

			#region Fields for Commands (2) 

			/// <summary>
			/// Built lazily by GetActionMap and shared by all instances.
			/// </summary>
			private static Dictionary<DesignerAction, CommandID> __actionsMap;
			/// <summary>
			/// Inverse of __actionsMap; where several actions map to one CommandID, whichever pair
			/// InitReverseActionsMap enumerates last wins.
			/// </summary>
			private static Dictionary<CommandID, DesignerAction> __reverseActionsMap;

			#endregion Fields for Commands 

			#region Constructors (1) 

			/// <summary>
			/// Allows access to designer services so that derived classes
			/// can do their own thing more easily.
			/// <remarks>
			/// ctor sets up handlers etc..
			/// </remarks>
			/// </summary>
			public ArDesignerImpl(Designer designer, IDesignSurfaceOptions designerSettings)
			{
				_designer = designer;
				_designerSettings = designerSettings;
			}

			#endregion Constructors 

			#region Properties

			/// <summary>
			/// Sub report for the adding/removal of reports when subreport
			/// actions are executed.
			/// </summary>
			public object Report
			{
				// Exposed as object; null when no host is attached.
				get { return _report; }
			}

			public ResourceLocator ResourceLocator
			{
				// Getter yields null without a report and the setter drops the value, so a locator
				// or font resolver only takes effect once a report is attached.
				get { return _report?.ResourceLocator; }
				set
				{
					if (_report != null)
						_report.ResourceLocator = value;
				}
			}

			public IFontResolver FontResolver
			{
				get { return _report?.FontResolver; }
				set
				{
					if (_report != null)
						_report.FontResolver = value;
				}
			}

			/// <summary>
			/// Null until AttachHost has set _reportDesigner.
			/// </summary>
			public UndoManager UndoManager => _reportDesigner?.UndoManager;

			public void UpdateToolbox()
			{
				// Uses ReportDesignerMain without a null check, so it needs an attached host.
				ReportDesignerMain.UpdateToolbox();
			}
			#endregion Properties 

			#region Methods

			#region IDesignerHost helpers 
			/// <summary>
			/// The owning control's container; AttachHost adds the serialization service here and
			/// DetachHost removes it.
			/// </summary>
			private IServiceContainer HostingServiceContainer => _designer._hostingServiceContainer;

			public GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner ReportDesigner => _reportDesigner;
			public ReportDesignerMain ReportDesignerMain
			{
				get
				{
					// The designer's default view; the as-cast yields null for any other view type
					// and the null-conditional yields null before attach, which is why each setter
					// below checks it.
					return _reportDesigner?.GetView(ViewTechnology.Default) as ReportDesignerMain;
				}
			}
			#endregion

			void Activate(DesignerLoader customLoader)
			{
				// NewReport and the stream and reader loads get a default EndUserDesignerLoader,
				// while Load(string) passes one built with the file path; the control's current
				// flags are then applied to the freshly created view.
				_designer.CreateDesignerHost(customLoader ?? new EndUserDesignerLoader());
				SetReportTabsVisible(_designer.ReportTabsVisible);
				SetReportTabsPanelVisible(_designer.ReportTabsPanelVisible);
				SetEnablePreview(_designer.EnablePreview);
				SetEnableScripting(_designer.EnableScripting);
			}

			/// <summary>
			/// Each of these setters toggles one part of the main view and re-lays it out so the
			/// change shows at once; with no view they do nothing, and Activate applies the
			/// control's values again later.
			/// </summary>
			public void SetEnablePreview(bool enablePreview)
			{
				if (ReportDesignerMain != null)
				{
					ReportDesignerMain.PreviewTabVisible = enablePreview;
					ReportDesignerMain.PerformLayout();
				}
			}

			public void SetEnableScripting(bool enableScripting)
			{
				if (ReportDesignerMain != null)
				{
					ReportDesignerMain.ScriptTabVisible = enableScripting;
					ReportDesignerMain.PerformLayout();
				}
			}

			public void SetReportTabsVisible(bool reportTabsVisible)
			{
				if (ReportDesignerMain != null)
				{
					ReportDesignerMain.ReportTabsVisible = reportTabsVisible;
					ReportDesignerMain.PerformLayout();
				}
			}

			public void SetReportTabsPanelVisible(bool reportTabsPanelVisible)
			{
				if (ReportDesignerMain != null)
				{
					ReportDesignerMain.ReportTabsPanelVisible = reportTabsPanelVisible;
					ReportDesignerMain.PerformLayout();
				}
			}
			/// <summary>
			/// Order matters: _reportDesigner is read first because ReportDesignerMain and
			/// UndoManager derive from it, and _report must be set before the menu service and
			/// Changed subscription use it. The report comes from the control's own _host rather
			/// than the host argument, and the direct casts throw InvalidCastException for other
			/// designer or root types.
			/// </summary>
			public void AttachHost(IDesignerHost host)
			{
				_reportDesigner = (GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)host.GetDesigner(host.RootComponent);
				var main = (ReportDesignerMain)_reportDesigner.GetView(ViewTechnology.Default);
				main.SelectedTabChanged += TabControl_SelectedTabChanged;
				// The lambda captures this exact view so DetachHost can unsubscribe from it
				// without keeping a reference in a field.
				_unsubscribeSelTab = () => main.SelectedTabChanged -= TabControl_SelectedTabChanged;
				_report = (SectionReport)_designer._host.RootComponent;
				HostingServiceContainer.AddService(typeof(IDesignerSerializationService), new GrapeCity.ActiveReports.Design.Win.Internal.DesignerSerializationService(_designer._host));
				main.LocateCredentials += _designer.OnLocateCredentialsSection;

				// The as-cast result is used without a check, so the report's site must provide
				// IMenuCommandService.
				IMenuCommandService menuCmd = _report.Site.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
				if (_menuCmdProperties == null)
				{
					_menuCmdProperties = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);
				}
				// The FindCommand check keeps the Properties command from being added twice when
				// the same menu service survives a re-attach.
				if (menuCmd.FindCommand(_menuCmdProperties.CommandID) == null)
				{
					menuCmd.AddCommand(_menuCmdProperties);
				}

				_report.Changed += OnReportChanged;

				// Clears history so steps taken during loading cannot be undone; the undo Changed
				// subscription then forwards every later undo-stack change to the control's
				// OnReportChanged.
				ReportDesigner.UndoManager.Clear();

				if (UndoManager != null)
					UndoManager.Changed += _designer.OnReportChanged;

				((IARDesignerService)_designer).UpdateEUDToolBars();
			}

			public void DetachHost()
			{
				// _reportDesigner marks an attached host, so a repeated DetachHost, or one before
				// any attach, returns here as a no-op.
				if (_reportDesigner == null)
					return;

				// Unsubscribes while _reportDesigner is still set, because UndoManager reads
				// through it.
				if (UndoManager != null)
					UndoManager.Changed -= _designer.OnReportChanged;

				if (_unsubscribeSelTab != null)
				{
					_unsubscribeSelTab();
					_unsubscribeSelTab = null;
				}

				if (_report != null)
				{
					_report.Changed -= OnReportChanged;
					_report.LocateCredentials -= _designer.OnLocateCredentialsSection;
				}

				_report = null;
				HostingServiceContainer.RemoveService(typeof(IDesignerSerializationService));
				// Cleared last; afterwards ReportDesigner, ReportDesignerMain and UndoManager
				// return null, so ExecuteAction and the Query methods fall back to their defaults.
				_reportDesigner = null;
			}

			/// <summary>
			/// Create a new sub report with initial stuff
			/// </summary>
			/// <param name="t">The type of report to create</param>
			public void NewReport(DesignerReportType t)
			{
				if (t != DesignerReportType.Layout)
					throw new ArgumentException("Specified report type not supported");	// only layout type is supported

				Activate(null);

				// Clearing and loading run inside one host transaction so they form a single unit
				// of change. The new layout is a CrossPlatform SectionReport with a resource-named
				// Detail section plus page header and footer, saved to memory and loaded into the
				// attached report, so the designer's report object is refilled rather than
				// replaced.
				using (var transaction = _designer._host.CreateTransaction("New report"))
				{
					ReportDesigner.ClearReport();

					// layout type active report
					SectionReport report = new SectionReport();
					report.CompatibilityMode = Document.CompatibilityModes.CrossPlatform;
					report.Sections.Add(new GrapeCity.ActiveReports.SectionReportModel.Detail() { Name = CommonResources.DefaultSectionReportDetailName });
					report.Sections.InsertPageHF();

						using (MemoryStream stream = new MemoryStream())
						using (XmlWriter writer = XmlWriter.Create(stream))
						{
							report.SaveLayout(stream);
							// Rewinds so the reader starts at the beginning of what SaveLayout
							// just wrote.
							stream.Position = 0;

							using (XmlReader reader = XmlReader.Create(stream))
							{
							// Loads into the control's ARReport, the report attached to the host,
							// not the temporary report built above.
							_designer.ARReport.LoadLayout(reader);
							}
						}

					transaction.Commit();
				}
				// After the commit, history and dirty state are reset so a brand-new report counts
				// as unmodified.
				ReportDesigner.UndoManager.Clear();
				_report.IsDirty = false;
			}
#region Load
			/// <summary>
			/// Load a sub report
			/// </summary>
			/// <param name="layoutName">Full path to the report file</param>
			public void Load(string layoutName)
			{
				// The file path goes to the loader, which loads during host creation; unlike the
				// stream and reader overloads, this one also clears undo history and the dirty
				// flag afterwards.
				Activate(new EndUserDesignerLoader(layoutName));
				ReportDesigner.UndoManager.Clear();
				_report.IsDirty = false;
			}

			/// <summary>
			/// Load a sub report
			/// </summary>
			/// <param name="stream">Stream containing the report layout</param>
			public void Load(Stream stream)
			{
				Activate(null);
				// Loads into the attached report after activation; undo history and dirty state
				// are left as loading leaves them.
				_report.LoadLayout(stream);
			}

			/// <summary>
			/// Load a sub report
			/// </summary>
			/// <param name="reader">Xml reader containing the report layout</param>
			public void Load(XmlReader reader, string reportPath)
			{
				Load(reader, reportPath, null);
			}

			/// <summary>
			/// Load a sub report
			/// </summary>
			/// <param name="reader">Xml reader containing the report layout</param>
			/// <param name="reportPath">Full name (including path) of the report</param>
			/// <param name="reportDisplayName"> Display name of the report which will be shown in settings. Should be kept to undo/redo works well.</param>
			public void Load(XmlReader reader, string reportPath, string reportDisplayName)
			{
				// Stored before activation, replacing any earlier name even when null.
				_reportDisplayName = reportDisplayName;
				Activate(null);
				_report.LoadLayout(reader);
				// Resource base resolution uses the report's folder plus a trailing separator; for
				// "reports\a.rpx" the base becomes "reports\", and the separator matters because
				// relative URI resolution replaces the last segment, which would drop "reports".
				// Nothing changes when the path is empty, the report has no locator or TryCreate
				// fails.
				if (!string.IsNullOrEmpty(reportPath) && _report.ResourceLocator != null)
				{
					var dir = System.IO.Path.GetDirectoryName(reportPath);
					Uri uri;
					if (Uri.TryCreate(dir + System.IO.Path.DirectorySeparatorChar, UriKind.RelativeOrAbsolute, out uri))
					{
						_report.ResourceLocator.BaseUri = uri;
					}
				}
			}
#endregion Load
#region SaveReport

			/// <summary>
			/// Save the current report in the specified file.
			/// Dirty state remains unchanged after call.
			/// </summary>
			/// <param name="fileName">File where to save report</param>
			public void SaveReport(string fileName)
			{
				// The dirty flag is read before saving; only a report that had unsaved changes
				// invalidates the viewer, and that call needs an attached view.
				bool dirty = _report.IsDirty;
				_report.SaveLayout(fileName);
				if (dirty)
					ReportDesignerMain.InvalidateViewer();
			}

			/// <summary>
			/// Save the current report in the specified stream
			/// Dirty state remains unchanged after call.
			/// </summary>
			/// <param name="stream">Stream where to save report</param>
			public void SaveReport(Stream stream)
			{
				bool dirty = _report.IsDirty;
				_report.SaveLayout(stream);
				if (dirty)
					ReportDesignerMain.InvalidateViewer();
			}

			/// <summary>
			/// Save the current report in the specified XmlWriter
			/// Dirty state remains unchanged after call.
			/// </summary>
			/// <param name="writer">XmlWriter where to save report</param>
			public void SaveReport(XmlWriter writer)
			{
				bool dirty = _report.IsDirty;
				_report.SaveLayout(writer);
				if (dirty)
					ReportDesignerMain.InvalidateViewer();
			}
#endregion SaveReport
			/// <summary>
			/// Exit from Edit mode for all controls inside report
			/// </summary>
			public void ExitEditModeImmediately()
			{
			}

			/// <summary>
			/// Returns silently without an attached designer or view. Tab actions switch the
			/// selected tab directly, the output and chart dialogs are gated by QueryActionEnabled,
			/// and every other action is translated through the action map.
			/// </summary>
			public void ExecuteAction(DesignerAction action, object argument)
			{
				var reportDesigner = ReportDesigner;

				if (reportDesigner == null)
					return;

				var main = ReportDesignerMain;

				if (main == null)
					return;

				switch (action)
				{
					case DesignerAction.EditScript:
						// With scripting disabled the Script tab cannot be reached through this
						// action.
						if (!_designer.EnableScripting)
						{
							return;
						}

						main.SelectedDesignerTab = DesignerTab.Script;
						main.ScriptEditor.Focus();
						return;

					case DesignerAction.EditDesigner:
						// Switches only when another tab is active.
						if (!reportDesigner.DesignerTabActive)
						{
							main.SelectedDesignerTab = DesignerTab.Designer;
						}

						return;

					case DesignerAction.EditPreview:
						// The Preview tab is selected only when the control allows preview.
						if (!reportDesigner.PreviewTabActive && _designer.EnablePreview)
						{
							main.SelectedDesignerTab = DesignerTab.Preview;
						}

						return;
					case DesignerAction.EnableChartWizard:
						// Toggles the flag; the setter persists the new value and may reset it to
						// false on failure.
						EnableChartWizard = !EnableChartWizard;
						break;

					case DesignerAction.OpenOutputFormatDialog:
						{
							// Of these three dialog actions, only the output format dialog has a
							// real condition in QueryActionEnabled; the chart ones are always
							// enabled while a designer exists.
							if (QueryActionEnabled(action))
							{
								reportDesigner.OpenOutputFormatDialog();
							}

							return;
						}

					case DesignerAction.OpenChartCustomize:
						{
							if (QueryActionEnabled(action))
							{
								reportDesigner.OpenChartCustomize(argument);
							}

							return;
						}

					case DesignerAction.OpenChartWizard:
						{
							if (QueryActionEnabled(action))
							{
								reportDesigner.OpenChartWizard(argument);
							}

							return;
						}

					default:
						// Actions missing from the map do nothing; mapped ones run only when the
						// processor reports an enabled state, with the argument wrapped as a
						// one-element array.
						if (GetActionMap().TryGetValue(action, out CommandID commandId))
						{
							var commandState = reportDesigner.CommandProcessor.GetCommandState(commandId);
							if (commandState != null && commandState.Enabled)
								reportDesigner.CommandProcessor.ProcessMenuCommand(commandId, new[] { argument });
						}
						break;
				}
			}

			/// <summary>
			/// Tab actions read the designer's tab flags and the chart wizard reads its field; any
			/// other mapped action is checked only when its command state holds a boolean true, so
			/// non-boolean values report false.
			/// </summary>
			public bool QueryActionChecked(DesignerAction action)
			{
				if (ReportDesigner == null)
					return false;

				switch (action)
				{
					case DesignerAction.EditScript:
						return ReportDesigner.ScriptTabActive;

					case DesignerAction.EditDesigner:
						return ReportDesigner.DesignerTabActive;

					case DesignerAction.EditPreview:
						return ReportDesigner.PreviewTabActive;
					case DesignerAction.EnableChartWizard:
						return EnableChartWizard;

					default:
						if (GetActionMap().TryGetValue(action, out var commandId))
						{
							var commandState = ReportDesigner.CommandProcessor.GetCommandState(commandId);

							if (commandState != null && commandState.Value is bool)
								return (bool)commandState.Value;

						}
						return false;
				}
			}

			/// <summary>
			/// Tab, chart wizard, line style, line color and chart dialog actions return true here
			/// without asking the command processor, even where the map has an entry, as for
			/// FormatLineColor; unmapped actions or a missing state give false.
			/// </summary>
			public bool QueryActionEnabled(DesignerAction action)
			{
				if (ReportDesigner == null)
					return false;

				switch (action)
				{
					case DesignerAction.EditScript:
						return true;

					case DesignerAction.EnableChartWizard:
						return true;
					case DesignerAction.EditPreview:
						return true;

					case DesignerAction.EditDesigner:
						return true;

					case DesignerAction.OpenOutputFormatDialog:
						{
							return ReportDesigner.CanOpenOutputFormatDialog();
						}

					case DesignerAction.FormatLineStyle:
					case DesignerAction.FormatLineColor:
					case DesignerAction.OpenChartCustomize:
					case DesignerAction.OpenChartWizard:
						return true;
				}

				if (GetActionMap().TryGetValue(action, out var commandId))
				{
					var commandState = ReportDesigner.CommandProcessor.GetCommandState(commandId);
					if (commandState != null)
						return commandState.Enabled;
				}

				return false;
			}

			/// <summary>
			/// The only visibility rule: these three actions are hidden, and the answer does not
			/// depend on an attached designer.
			/// </summary>
			public bool QueryActionVisible(DesignerAction action)
			{
				switch (action)
				{
					case DesignerAction.ReportSlicers:
					case DesignerAction.ReportParts:
					case DesignerAction.ConvertToMaster:
						return false;
				}

				return true;
			}

			/// <summary>
			/// Returns the raw command state value; null with no designer, no mapping or no state.
			/// </summary>
			public object QueryActionValue(DesignerAction action)
			{
				if (ReportDesigner == null)
					return null;

				if (GetActionMap().TryGetValue(action, out var commandId))
				{
					var commandState = ReportDesigner.CommandProcessor.GetCommandState(commandId);
					if (commandState != null)
						return commandState.Value;
				}

				return null;
			}

			#endregion Methods 
			/// <summary>
			/// Reports Designer when no view exists; the setter is then ignored.
			/// </summary>
			public DesignerTab ActiveTab
			{
				get
				{
					return ReportDesignerMain != null
						? ReportDesignerMain.SelectedDesignerTab
						: DesignerTab.Designer;
				}
				set
				{
					if (ReportDesignerMain != null)
						ReportDesignerMain.SelectedDesignerTab = value;
				}
			}

			/// <summary>
			/// Handlers go straight to the current view's tab controller; ones added before attach
			/// are dropped, and they are not moved to a view created later.
			/// </summary>
			public event EventHandler ActiveTabChanged
			{
				add
				{
					if (ReportDesignerMain != null)
						ReportDesignerMain.DesignerTabController.SelectionChanged += value;
				}
				remove
				{
					if (ReportDesignerMain != null)
						ReportDesignerMain.DesignerTabController.SelectionChanged -= value;
				}
			}

			/// <summary>
			/// Dereferences _report without a check, so it needs an attached host.
			/// </summary>
			public bool IsDirty
			{
				get { return _report.IsDirty; }
				set { _report.IsDirty = value; }
			}

			private void TabControl_SelectedTabChanged(object sender, CurrentTabChangedEventArgs e)
			{
				// Pending designer changes are flushed through the loader before listeners learn
				// of the new tab, so the report reflects the latest edits when the event reaches
				// the control.
				_designer._loader.Flush();

				var reportDesignTabChangedEventArgs = new DesignerTabChangedEventArgs(ActiveTab);
				((IARDesignerService)_designer).OnDesignerTabChanged(reportDesignTabChangedEventArgs);
			}

			private void OnReportChanged(object sender, EventArgs e)
			{
				// Repaints the control and all its child controls on each report change.
				_designer.Invalidate(true);
			}

			#region Special claims to fame for commands

			/// <summary>
			/// Translation from DesignerAction to CommandID for ArDesigner
			/// </summary>
			static Dictionary<DesignerAction, CommandID> GetActionMap()
			{
				// Later calls return the cached table; nothing locks the first build.
				if (__actionsMap != null)
					return __actionsMap;

				// Some targets are shared: FormatBringToFront and FormatOrderBringToFront both run
				// BringToFront, and the two send-to-back actions both run SendToBack.
				__actionsMap = new Dictionary<DesignerAction, CommandID>
				{
					{ DesignerAction.InsertGroupHF, ARMenuCommands.InsertGroupHF },
					{ DesignerAction.InsertReportHF, ARMenuCommands.InsertReportHF },
					{ DesignerAction.InsertPageHF, ARMenuCommands.InsertPageHF },

					{ DesignerAction.EditPaste, StandardCommands.Paste },
					{ DesignerAction.EditCut, StandardCommands.Cut },
					{ DesignerAction.EditCopy, StandardCommands.Copy },
					{ DesignerAction.EditDelete, StandardCommands.Delete },
					{ DesignerAction.SelectAll, StandardCommands.SelectAll },
					{ DesignerAction.FormatBorder, ARMenuCommands.FormatBorder },
					{ DesignerAction.BordersNone, ARMenuCommands.NoBorder },
					{ DesignerAction.BorderTop, ARMenuCommands.TopBorder },
					{ DesignerAction.BorderBottom, ARMenuCommands.BottomBorder },
					{ DesignerAction.BorderLeft, ARMenuCommands.LeftBorder },
					{ DesignerAction.BorderRight, ARMenuCommands.RightBorder },
					{ DesignerAction.BordersAll, ARMenuCommands.BordersAll },
					{ DesignerAction.FormatLineColor, ARMenuCommands.BorderColor },
					{ DesignerAction.EditOleObject, ARMenuCommands.EditOle },
					{ DesignerAction.InsertRTFField, ARMenuCommands.InsertField },
					{ DesignerAction.FormatTextAlignLeft, ARMenuCommands.LeftJustify },
					{ DesignerAction.FormatTextAlignRight, ARMenuCommands.RightJustify },
					{ DesignerAction.FormatTextAlignCenter, ARMenuCommands.CenterJustify },
					{ DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify },
					{ DesignerAction.FormatTextAlignTop, ARMenuCommands.TopJustify },
					{ DesignerAction.FormatTextAlignBottom, ARMenuCommands.BottomJustify },
					{ DesignerAction.FormatTextAlignMiddle, ARMenuCommands.MiddleJustify },

					{ DesignerAction.ToggleSnapToGrid, ARMenuCommands.ToggleSnapToGrid },
					{ DesignerAction.ToggleSnapToLines, ARMenuCommands.ToggleSnapToLines },
					{ DesignerAction.ToggleViewGrid, ARMenuCommands.ToggleViewGrid },
					{ DesignerAction.GridMode, ARMenuCommands.GridMode },
					{ DesignerAction.ToggleDimensionLines, ARMenuCommands.ToggleDimensionLines },

					{ DesignerAction.FormatBringToFront, StandardCommands.BringToFront },
					{ DesignerAction.FormatSendToBack, StandardCommands.SendToBack },
					{ DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront },
					{ DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack },
					{ DesignerAction.ReorderGroups, ARMenuCommands.ReorderGroups},

					{ DesignerAction.EditUndo, StandardCommands.Undo },
					{ DesignerAction.EditRedo, StandardCommands.Redo },

					{ DesignerAction.FormatRTFBullets, ARMenuCommands.Bullets },
					{ DesignerAction.FormatRTFIndent, ARMenuCommands.Indent },
					{ DesignerAction.FormatRTFOutdent, ARMenuCommands.Outdent },

					{ DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft },
					{ DesignerAction.FormatAlignRight, StandardCommands.AlignRight },
					{ DesignerAction.FormatAlignTop, StandardCommands.AlignTop },
					{ DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom },
					{ DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters },
					{ DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters },
					{ DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl },
					{ DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight },
					{ DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth },
					{ DesignerAction.FormatSpaceDecreaseHorizontal, StandardCommands.HorizSpaceDecrease },
					{ DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease },
					{ DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease },
					{ DesignerAction.FormatSpaceIncreaseVertical, StandardCommands.VertSpaceIncrease },
					{ DesignerAction.FormatSpaceRemoveHorizontal, StandardCommands.HorizSpaceConcatenate },
					{ DesignerAction.FormatSpaceRemoveVertical, StandardCommands.VertSpaceConcatenate },
					{ DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual },
					{ DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual },
					{ DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally },
					{ DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically },
					{ DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid },
					{ DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid },
					{ DesignerAction.FormatFontBold, ARMenuCommands.Bold },
					{ DesignerAction.FormatFontItalic, ARMenuCommands.Italic },
					{ DesignerAction.FormatFontUnderline, ARMenuCommands.Underline },
					{ DesignerAction.DataSourceSetup, ARMenuCommands.ReportEditDataSource },
					{ DesignerAction.FileOpen, ARMenuCommands.ReportLoadLayout },
					{ DesignerAction.FileSave, ARMenuCommands.ReportSaveLayout },
					{ DesignerAction.ReportSettings, ARMenuCommands.ReportEditSettings },
					{ DesignerAction.FormatLockControls, StandardCommands.LockControls },

					{ DesignerAction.FormatForeColor, ARMenuCommands.ForeColor },
					{ DesignerAction.FormatBackColor, ARMenuCommands.BackColor },
					{ DesignerAction.FormatFontSize, ARMenuCommands.FontSize },
					{ DesignerAction.FormatFontName, ARMenuCommands.FontName },
					{ DesignerAction.FormatStyle, ARMenuCommands.ClassName },

					{ DesignerAction.ZoomIn, ARMenuCommands.ZoomIn },
					{ DesignerAction.ZoomOut, ARMenuCommands.ZoomOut },
					{ DesignerAction.ZoomActual, ARMenuCommands.ZoomActual },
					{ DesignerAction.ZoomValue, ARMenuCommands.ZoomValue },
					{ DesignerAction.MouseModeSelect, ARMenuCommands.MouseModeSelect },
					{ DesignerAction.MouseModePan, ARMenuCommands.MouseModePan },
					{ DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg },
					{ DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg },
				};

				return __actionsMap;
			}

			internal static CommandID Map(DesignerAction action)
			{
				// Returns null for an action with no command.
				return GetActionMap().TryGetValue(action, out var commandId) ? commandId : null;
			}

			internal static DesignerAction? ReverseMap(CommandID commandId)
			{
				// Builds the reverse table on first use; CommandID compares by menu group and ID,
				// so a new CommandID instance with the same values still matches, and an unknown
				// one yields null.
				InitReverseActionsMap();
				return __reverseActionsMap.TryGetValue(commandId, out var action) ? action : (DesignerAction?)null;
			}

			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null)
					return;

				// Ensures the forward table exists before the static field is enumerated directly.
				GetActionMap();

				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();

				foreach (var pair in __actionsMap)
				{
					// Indexer assignment instead of Add lets duplicate targets overwrite rather
					// than throw.
					__reverseActionsMap[pair.Value] = pair.Key;
				}
			}

			#endregion
			/// <summary>
			/// Each instance starts false; this class only writes the registry value and never
			/// reads it back.
			/// </summary>
			bool _enableChartWizard = false;
			internal bool EnableChartWizard
			{
				// Private getter: outside code can set the flag but only ExecuteAction and
				// QueryActionChecked read it.
				private get
				{
					return _enableChartWizard;
				}
				set
				{
					// Acts only on a real change. The current-user key is opened writable or
					// created, AutoRunWizard is stored as 1 or 0, and the field changes only after
					// the write succeeds; any exception forces the flag to false.
					if (_enableChartWizard != value)
					{
						try
						{
							using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + GrapeCity.ActiveReports.Design.Win.Internal.ProductVersion.ActiveReportsKey + @"\Windows", true)
								?? Registry.CurrentUser.CreateSubKey(@"SOFTWARE\" + GrapeCity.ActiveReports.Design.Win.Internal.ProductVersion.ActiveReportsKey + @"\Windows"))
							{
								key.SetValue("AutoRunWizard", value ? 1 : 0);
							}
							_enableChartWizard = value;
						}
						catch (Exception)
						{
							_enableChartWizard = false;
						}
					}
				}
			}

			/// <summary>
			/// Holds the name from the last three-argument Load; null after the two-argument
			/// overload.
			/// </summary>
			public string ReportDisplayName => _reportDisplayName;
		}
	}
}
