/*
 * Gives the report designer control a way to run, and report the state of, a fixed set of designer
 * actions. Most actions are translated through one lazily built static table into menu CommandIDs
 * and sent to the report designer's command processor, which reports each command's enabled state
 * and value. Tab, script and chart wizard actions are handled directly. Two small service
 * providers supply an expression evaluator and report parameter defaults to expression code, and a
 * controller holds the designer together with its settings.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Security.Permissions;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using Microsoft.Win32;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Core.Rendering;
namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents a report designer.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.CommonResources), "CommonResources.Designer.bmp")]
	[LicenseProvider(typeof(ActiveReportsLicenseProvider))]
	[LocalizedDescription("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, IARDesignerService	
	{
		private sealed partial class ActionCommandHandler : DesignerHostBase
		{
			/// <summary>
			/// Does nothing unless both the report designer and its main view exist. Special
			/// actions switch tabs or open dialogs, and everything else goes through the action
			/// map. Actions with no map entry, or whose command state is missing or disabled, are
			/// silently ignored, and b is passed to the command as a one-element argument array.
			/// </summary>
			public void ExecuteAction(DesignerAction a, object b)
			{
				var c = ReportDesigner;
				var d = ReportDesignerMain;
				if (c == null || d == null)
					return;
				switch (a)
				{
					// The script tab is selected only when scripting is enabled, and then the
					// script editor takes focus.
					case DesignerAction.EditScript:
						if (_designer.EnableScripting)
						{
							d.SelectedDesignerTab = DesignerTab.Script;
							d.ScriptEditor.Focus();
						}
						break;
					case DesignerAction.EditDesigner:
						if (!c.DesignerTabActive)
							d.SelectedDesignerTab = DesignerTab.Designer;
						break;
					// Preview is selected only when it is not already active and the designer
					// allows preview.
					case DesignerAction.EditPreview:
						if (!c.PreviewTabActive && _designer.EnablePreview)
							d.SelectedDesignerTab = DesignerTab.Preview;
						break;
					// Each call flips the setting, which also persists it through the
					// EnableChartWizard setter.
					case DesignerAction.EnableChartWizard:
						EnableChartWizard = !EnableChartWizard;
						break;
					case DesignerAction.OpenOutputFormatDialog:
						// Dialog actions first check the same enabled rule that callers see
						// through QueryActionEnabled, so a button shown as disabled cannot open
						// the dialog.
						if (QueryActionEnabled(a))
							c.OpenOutputFormatDialog();
						break;
					case DesignerAction.OpenChartCustomize:
						if (QueryActionEnabled(a))
							c.OpenChartCustomize(b);
						break;
					case DesignerAction.OpenChartWizard:
						if (QueryActionEnabled(a))
							c.OpenChartWizard(b);
						break;
					default:
						CommandID cid;
						if (GetActionMap().TryGetValue(a, out cid))
						{
							var state = c.CommandProcessor.GetCommandState(cid);
							if (state != null && state.Enabled)
								c.CommandProcessor.ProcessMenuCommand(cid, new object[] { b });
						}
						break;
				}
			}

			/// <summary>
			/// Tab actions report which tab is active and the wizard action reports the stored
			/// flag. Mapped commands count as checked only when their state value is a bool set to
			/// true, and any other value, missing state or unmapped action gives false.
			/// </summary>
			public bool QueryActionChecked(DesignerAction a)
			{
				if (ReportDesigner == null)
					return false;
				switch (a)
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
						{
							CommandID cid;
							if (GetActionMap().TryGetValue(a, out cid))
							{
								var state = ReportDesigner.CommandProcessor.GetCommandState(cid);
								if (state != null && state.Value is bool)
									return (bool)state.Value;
							}
						}
						break;
				}
				return false;
			}

			/// <summary>
			/// Some actions are reported enabled without asking the command processor, even where a
			/// mapping exists, as for EditCut and EditCopy. The remaining mapped actions follow
			/// their command state, and unmapped ones are disabled.
			/// </summary>
			public bool QueryActionEnabled(DesignerAction a)
			{
				if (ReportDesigner == null)
					return false;
				switch (a)
				{
					case DesignerAction.EditScript:
						return true;
					case DesignerAction.EnableChartWizard:
						// The wizard toggle is always enabled, so it can be switched on or off.
						return true;
					case DesignerAction.OpenOutputFormatDialog:
						return ReportDesigner.CanOpenOutputFormatDialog();
					case DesignerAction.EditPreview:
					case DesignerAction.EditDesigner:
					case DesignerAction.FormatLineStyle:
					case DesignerAction.FormatLineColor:
					case DesignerAction.EditCut:
					case DesignerAction.EditCopy:
						return true;
					default:
						{
							CommandID cid;
							if (GetActionMap().TryGetValue(a, out cid))
							{
								var state = ReportDesigner.CommandProcessor.GetCommandState(cid);
								if (state != null)
									return state.Enabled;
							}
						}
						break;
				}
				return false;
			}

			/// <summary>
			/// Visibility depends only on the action and not on any designer state. Three actions
			/// are always hidden and every other action is visible, even when no report designer
			/// exists.
			/// </summary>
			public bool QueryActionVisible(DesignerAction a)
			{
				switch(a)
				{
					case DesignerAction.ReportSlicers:
					case DesignerAction.ReportParts:
					case DesignerAction.ConvertToMaster:
						return false;
				}
				return true;
			}

			/// <summary>
			/// Returns the raw command state value, such as a zoom level or font name, or null when
			/// there is no designer, no mapping or no state.
			/// </summary>
			public object QueryActionValue(DesignerAction a)
			{
				if (ReportDesigner == null)
					return null;
				CommandID cid;
				if (GetActionMap().TryGetValue(a, out cid))
				{
					var state = ReportDesigner.CommandProcessor.GetCommandState(cid);
					if (state != null)
						return state.Value;
				}
				return null;
			}

			/// <summary>
			/// Handlers are attached to the tab controller of the current main view. A subscription
			/// made while that view is null is dropped and is not replayed later.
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
			/// Falls back to the designer tab when there is no main view, and a value set at that
			/// time is discarded.
			/// </summary>
			public DesignerTab ActiveTab
			{
				get
				{
					if (ReportDesignerMain == null)
						return DesignerTab.Designer;
					return ReportDesignerMain.SelectedDesignerTab;
				}
				set
				{
					if (ReportDesignerMain != null)
						ReportDesignerMain.SelectedDesignerTab = value;
				}
			}

			/// <summary>
			/// Reads and writes the report's own dirty flag, so this holds no separate state.
			/// </summary>
			public bool IsDirty
			{
				get
				{
					return _report.IsDirty;
				}
				set
				{
					_report.IsDirty = value;
				}
			}

			/// <summary>
			/// The loader is flushed before the tab change is announced, so handlers of the
			/// designer's tab event run after that flush.
			/// </summary>
			void TabControl_SelectedTabChanged(object a, CurrentTabChangedEventArgs b)
			{
				_designer._loader.Flush();
				var ea = new DesignerTabChangedEventArgs(ActiveTab);
				((IARDesignerService)_designer).OnDesignerTabChanged(ea);
			}

			void OnReportChanged(object a, EventArgs b)
			{
				_designer.Invalidate(true);
			}

			/// <summary>
			/// The table is built on first use and then reused for every later lookup,
			/// ExecuteAction and Query call. Several actions share a command, for example
			/// FormatBringToFront and FormatOrderBringToFront both map to BringToFront.
			/// </summary>
			private static Dictionary<DesignerAction, CommandID> GetActionMap()
			{
				if (__actionsMap != null)
					return __actionsMap;
				__actionsMap = new Dictionary<DesignerAction, CommandID>
				{
					{DesignerAction.InsertGroupHF, ARMenuCommands.InsertGroupHF },
					{DesignerAction.InsertReportHF, ARMenuCommands.InsertReportHF },
					{DesignerAction.InsertPageHF, ARMenuCommands.InsertPageHF },
					{DesignerAction.EditPaste, StandardCommands.Paste},
					{DesignerAction.EditCut, StandardCommands.Cut},
					{DesignerAction.EditCopy, StandardCommands.Copy},
					{DesignerAction.EditDelete, StandardCommands.Delete},
					{DesignerAction.SelectAll, StandardCommands.SelectAll},
					{DesignerAction.FormatBorder, ARMenuCommands.FormatBorder},
					{DesignerAction.BordersNone, ARMenuCommands.NoBorder},
					{DesignerAction.BorderTop, ARMenuCommands.TopBorder},
					{DesignerAction.BorderBottom, ARMenuCommands.BottomBorder},
					{DesignerAction.BorderLeft, ARMenuCommands.LeftBorder},
					{DesignerAction.BorderRight, ARMenuCommands.RightBorder},
					{DesignerAction.BordersAll, ARMenuCommands.BordersAll},
					{DesignerAction.FormatLineColor, ARMenuCommands.BorderColor},
					{DesignerAction.EditOleObject, ARMenuCommands.EditOle},
					{DesignerAction.InsertRTFField, ARMenuCommands.InsertField},
					{DesignerAction.FormatTextAlignLeft, ARMenuCommands.LeftJustify},
					{DesignerAction.FormatTextAlignRight, ARMenuCommands.RightJustify},
					{DesignerAction.FormatTextAlignCenter, ARMenuCommands.CenterJustify},
					{DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify},
					{DesignerAction.FormatTextAlignTop, ARMenuCommands.TopJustify},
					{DesignerAction.FormatTextAlignBottom, ARMenuCommands.BottomJustify},
					{DesignerAction.FormatTextAlignMiddle, ARMenuCommands.MiddleJustify},
					{DesignerAction.ToggleSnapToGrid, ARMenuCommands.ToggleSnapToGrid},
					{DesignerAction.ToggleSnapToLines, ARMenuCommands.ToggleSnapToLines},
					{DesignerAction.ToggleViewGrid, ARMenuCommands.ToggleViewGrid},
					{DesignerAction.GridMode, ARMenuCommands.GridMode},
					{DesignerAction.ToggleDimensionLines, ARMenuCommands.ToggleDimensionLines},
					{DesignerAction.FormatBringToFront, StandardCommands.BringToFront},
					{DesignerAction.FormatSendToBack, StandardCommands.SendToBack},
					{DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront},
					{DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack},
					{DesignerAction.ReorderGroups, ARMenuCommands.ReorderGroups},
					{DesignerAction.EditUndo, StandardCommands.Undo},
					{DesignerAction.EditRedo, StandardCommands.Redo},
					{DesignerAction.FormatRTFBullets, ARMenuCommands.Bullets},
					{DesignerAction.FormatRTFIndent, ARMenuCommands.Indent},
					{DesignerAction.FormatRTFOutdent, ARMenuCommands.Outdent},
					{DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft},
					{DesignerAction.FormatAlignRight, StandardCommands.AlignRight},
					{DesignerAction.FormatAlignTop, StandardCommands.AlignTop},
					{DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom},
					{DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters},
					{DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters},
					{DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl},
					{DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight},
					{DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth},
					{DesignerAction.FormatSpaceDecreaseHorizontal, System.ComponentModel.Design.StandardCommands.HorizSpaceDecrease},
					{DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease},
					{DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease},
					{DesignerAction.FormatSpaceIncreaseVertical, System.ComponentModel.Design.StandardCommands.VertSpaceIncrease},
					{DesignerAction.FormatSpaceRemoveHorizontal,  System.ComponentModel.Design.StandardCommands.HorizSpaceConcatenate},
					{DesignerAction.FormatSpaceRemoveVertical, System.ComponentModel.Design.StandardCommands.VertSpaceConcatenate},
					{DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual},
					{DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual},
					{DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally},
					{DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically},
					{DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid},
					{DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid},
					{DesignerAction.FormatFontBold, ARMenuCommands.Bold},
					{DesignerAction.FormatFontItalic, ARMenuCommands.Italic},
					{DesignerAction.FormatFontUnderline, ARMenuCommands.Underline},
					{DesignerAction.DataSourceSetup, ARMenuCommands.ReportEditDataSource},
					{DesignerAction.FileOpen, ARMenuCommands.ReportLoadLayout },
					{DesignerAction.FileSave, ARMenuCommands.ReportSaveLayout },
					{DesignerAction.ReportSettings, ARMenuCommands.ReportEditSettings},
					{DesignerAction.FormatLockControls, StandardCommands.LockControls},
					{DesignerAction.FormatForeColor, ARMenuCommands.ForeColor},
					{DesignerAction.FormatBackColor, ARMenuCommands.BackColor},
					{DesignerAction.FormatFontSize, ARMenuCommands.FontSize},
					{DesignerAction.FormatFontName, ARMenuCommands.FontName},
					{DesignerAction.FormatStyle, ARMenuCommands.ClassName},
					{DesignerAction.ZoomIn, ARMenuCommands.ZoomIn},
					{DesignerAction.ZoomOut, ARMenuCommands.ZoomOut},
					{DesignerAction.ZoomActual, ARMenuCommands.ZoomActual},
					{DesignerAction.ZoomValue, ARMenuCommands.ZoomValue},
					{DesignerAction.MouseModeSelect, ARMenuCommands.MouseModeSelect},
					{DesignerAction.MouseModePan, ARMenuCommands.MouseModePan},
					{DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg},
					{DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg}
				};
				return __actionsMap;
			}

			/// <summary>
			/// Returns null for an action with no entry, so callers can tell a direct-only action
			/// from a command-backed one.
			/// </summary>
			internal static CommandID Map(DesignerAction a)
			{
				CommandID cid;
				if (!GetActionMap().TryGetValue(a, out cid))
					return null;
				return cid;
			}

			/// <summary>
			/// Maps a command back to its action, or returns null when the command has no entry.
			/// </summary>
			internal static DesignerAction? ReverseMap(CommandID cid)
			{
				InitReverseActionsMap();
				DesignerAction a;
				if(__reverseActionsMap.TryGetValue(cid, out a))
				{
					return a;
				}
				return null;
			}

			/// <summary>
			/// Builds the reverse table once from the forward table, calling GetActionMap first so
			/// that the forward table exists. When two actions share a command, the later one
			/// written overwrites the earlier, so only one action per CommandID can be returned.
			/// </summary>
			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null)
					return;
				GetActionMap();
				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
				foreach(var item in __actionsMap)
				{
					__reverseActionsMap[item.Value] = item.Key;
				}
			}

			/// <summary>
			/// The getter is private, so outside code can set the flag but only this class reads
			/// it.
			/// </summary>
			internal bool EnableChartWizard
			{
				private get
				{
					return _enableChartWizard;
				}
				set
				{
					// Setting the current value again skips the registry write.
					if (_enableChartWizard != value)
					{
						try
						{
							// Opens the per-user key for writing, or creates it if OpenSubKey
							// returns null, then stores 1 or 0 under AutoRunWizard.
							using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + ProductRegistryKeys.ActiveReportsKey + "\\Windows", true) ?? Registry.CurrentUser.CreateSubKey("SOFTWARE\\" + ProductRegistryKeys.ActiveReportsKey + "\\Windows"))
							{
								key.SetValue("AutoRunWizard", value ? 1 : 0);
							}
							// The field changes only after the registry write succeeds.
							_enableChartWizard = value;
						}
						catch (Exception)
						{
							// Any registry failure turns the wizard off instead of leaving the
							// requested value in memory.
							_enableChartWizard = false;
						}
					}
				}
			}

			public string ReportDisplayName
			{
				get
				{
					return _reportDisplayName;
				}
			}

			/// <summary>
			/// Invokes the same ReportEditDataSource command that DataSourceSetup maps to. It
			/// returns without effect when there is no designer host, and also when the host gives
			/// no IMenuCommandService.
			/// </summary>
			public void RunDataWizard()
			{
				if (_designer.DesignerHost == null)
					return;

				(_designer.DesignerHost.GetService(typeof(IMenuCommandService)) as IMenuCommandService)?.GlobalInvoke(ARMenuCommands.ReportEditDataSource);
			}
		}

		private partial class SchemaServiceContext : IServiceProvider
		{
			/// <summary>
			/// Wraps another provider and replaces only the expression evaluator it returns.
			/// </summary>
			public SchemaServiceContext(IServiceProvider services, IExpressionEvaluatorService evalService)
			{
				_services = services;
				_evalService = evalService;
			}

			/// <summary>
			/// Returns the stored evaluator for IExpressionEvaluatorService, which may be null, and
			/// forwards every other request to the wrapped provider.
			/// </summary>
			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IExpressionEvaluatorService))
				{
					return _evalService;
				}
				return _services.GetService(serviceType);
			}
		}

		private partial class ExpressionContext : IExpressionContext, IDynamicObject
		{
			/// <summary>
			/// The parameters array supplies the values that expressions read by name.
			/// </summary>
			public ExpressionContext(PageReportModel.ReportParameter[] parameters)
			{
				_parameters = parameters;
			}

			public CultureInfo Culture
			{
				get
				{
					return CultureInfo.CurrentCulture;
				}
			}

			/// <summary>
			/// The name "Parameters" returns this context itself, so a member lookup on it comes
			/// back through GetValue or Invoke. Any other name returns the first default value of
			/// the first parameter with that exact, case-sensitive name. It returns null when no
			/// parameter matches or the match has no default values.
			/// </summary>
			public object GetValue(string name)
			{
				if (name == "Parameters")
				{
					return this;
				}
				var parameter = _parameters.Cast<PageReportModel.ReportParameter>().Where(x => x.Name == name);
				if (parameter.Count() > 0)
				{
					return parameter.First().DefaultValue.Values.FirstOrDefault();
				}
				return null;
			}

			/// <summary>
			/// Treats the first argument's text as a parameter name, so Invoke("x", new object[] {
			/// "Year" }) returns the same value as GetValue("Year"), and the function name is
			/// ignored.
			/// </summary>
			public object Invoke(string functionName, object[] arguments)
			{
				return GetValue(arguments[0].ToString());
			}
		}

		internal sealed partial class DesignerController : DesignerHostBase
		{
			public DdrDesigner.Designers.ReportDefinitionDesigner RootDesigner
			{
				get
				{
					return _rootDesigner;
				}
			}
			/// <summary>
			/// Lets callers swap the command processor held in this controller.
			/// </summary>
			internal ArDesigner.CommandProcessors.ICommandProcessor FOR_TEST_ONLY_CommandProcessor
			{
				get
				{
					return _commandProcessor;
				}
				set
				{
					_commandProcessor = value;
				}
			}

			/// <summary>
			/// Only stores the owning designer and its settings.
			/// </summary>
			public DesignerController(Designer a, DesignerSettings2 b)
			{
				this._designer = a;
				this._designerSettings = b;
			}
		}

	}
}
