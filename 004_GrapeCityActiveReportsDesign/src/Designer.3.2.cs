/*
 * Loads and saves report XML and routes DesignerAction requests for the report designer.
 * ExecuteAction first offers the mapped CommandID to the command processor. If that does not
 * handle it, a switch handles file dialogs, tab switching, grid toggles, wizards and mouse modes
 * locally, and anything left goes to the host's CommandTarget. The QueryAction methods report
 * checked, enabled, visible and value state in a similar layered way, falling back to the command
 * target. All routing depends on Map, which builds a static action-to-CommandID dictionary on
 * first use. The methods share _rootDesigner, _designer, the Loader and the cached _commandTarget,
 * and each tolerates a missing root designer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Designer control.
	/// </summary>
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		internal sealed partial class DdrReportImpl : DdrReportBase
		{
			/// <summary>
			/// Reads the whole document from the reader into an XmlDocument with whitespace
			/// preserved, then serializes it to memory and hands it to the stream overload.
			/// </summary>
			public void Load(XmlReader reader, string docPath, string reportName)
			{
				var doc = new XmlDocument();
				doc.PreserveWhitespace = true;
				doc.Load(reader);
				var stream = new MemoryStream();
				doc.Save(stream);
				// Save leaves the position at the end of the stream, so without this rewind the
				// stream overload would read no bytes.
				stream.Position = 0;
				Load(stream, docPath, reportName);
			}

			/// <summary>
			/// Ends any in-place edit on the root designer before the loader writes the file, so
			/// the saved file follows that edit rather than preceding it.
			/// </summary>
			public void SaveReport(string fileName)
			{
				_rootDesigner?.ExitEditModeImmediately();
				Loader.Save(fileName);
			}

			public void SaveReport(Stream stream)
			{
				// The argument is checked before the designer is touched, so a null stream leaves
				// edit mode unchanged.
				if (stream == null)
				{
					throw new ArgumentNullException(nameof(stream));
				}
				_rootDesigner?.ExitEditModeImmediately();
				Loader.Save(stream);
			}

			/// <summary>
			/// Saves into a memory stream, reparses that XML and writes the document to the
			/// caller's writer. If the save produced no bytes, nothing is written to the writer.
			/// </summary>
			public void SaveReport(XmlWriter writer)
			{
				if (writer == null)
				{
					throw new ArgumentNullException(nameof(writer));
				}
				var stream = new MemoryStream();
				SaveReport(stream);
				// An empty save result ends the call quietly rather than failing inside
				// XmlDocument.Load.
				if (stream.Length == 0L)
				{
					return;
				}
				stream.Position = 0L;
				var document = new XmlDocument();
				document.PreserveWhitespace = true;
				// DTDs are prohibited and no resolver is set, so reparsing the saved XML never
				// fetches external entities.
				var settings = new XmlReaderSettings()
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = null
				};
				// The false argument turns off byte-order-mark encoding detection on the
				// StreamReader.
				using (var reader = XmlReader.Create(new StreamReader(stream, false), settings))
				{
					document.Load(reader);
				}
				document.Save(writer);
			}

			/// <summary>
			/// Unlike SaveReport, this also forces the loader to flush pending changes first, and
			/// only then ends edit mode on the root designer.
			/// </summary>
			public void ExitEditModeImmediately()
			{
				if (Loader != null)
				{
					Loader.ForceFlushBeforeVsSave();
				}
				_rootDesigner?.ExitEditModeImmediately();
			}

			/// <summary>
			/// Runs a report-item wizard, using the factory's CreateReportItem as the creation
			/// callback. The parameter must be a ReportItemCreationArgs or null; any other type
			/// throws InvalidCastException at the cast. With null, default args are used: empty
			/// location, size and name, and true for the drag-and-drop flag.
			/// </summary>
			private void ProcessWizardAction(object parameter, WizardType wizardType)
			{
				var factory = new ReportItemFactory();
				factory.Owner = this;
				var invoker = new ReportItemWizardHelper2(_designer);
				factory.args = (ReportItemCreationArgs)parameter ?? new ReportItemCreationArgs(DesignPoint.Empty, DesignSize.Empty, string.Empty,
					true, null, null);
				var args = factory.args;
				var control = new ReportItemCreationArgs2(args.Location, args.Size, factory.CreateReportItem,
					args.IsDndApiCall, args.SelectedDataSetName, _designer.DesignerHost);
				control.ItemName = args.ItemName;
				// The third argument tells the helper whether the call came without
				// caller-supplied args.
				invoker.ProcessWizardAction(control, wizardType, parameter == null, args.ValidDataSets);
				// The results are copied back into args, which is the caller's own object when a
				// parameter was given, so the caller can read the created component, the cancel
				// flag and the item type.
				args.Component = control.Item;
				args.Cancelled = control.AdditionCancelled;
				args.SkippedAndCreated = control.SkippedAndCreated;
				args.ReportItemType = control.ControlType;
			}

			/// <summary>
			/// Lets the command processor handle the action first. If it returns false, the switch
			/// handles known local actions, and every other action falls through to the command
			/// target.
			/// </summary>
			public void ExecuteAction(DesignerAction action, object parameter)
			{
				if (_commandProcessor != null)
				{
					// Map returns ExplorerCommands.Empty for actions without an entry, so unmapped
					// actions still reach the processor.
					var ddrCommand = Map(action);

					if (_commandProcessor.ProcessMenuCommand(ddrCommand, new[] { parameter }))
					{
						return;
					}
				}

				switch (action)
				{
					case DesignerAction.FileOpen:
						{
							// The load filter is chosen by whether the current report is an FPL
							// report. With no root designer, the RDL filter is used.
							var dialog = new OpenFileDialog
							{
								DefaultExt = Resources.CommonResources.PageReportDefaultExt,
								FileName = string.Empty,
								Filter = _rootDesigner != null && DesignerUtilities.IsFplReport(_rootDesigner.PageReport) ?
								Resources.CommonResources.PageReportLoadFilter :
								Resources.CommonResources.RdlReportLoadFilter
							};
							if (dialog.ShowDialog(_designer) == DialogResult.OK)
							{
								var fileInfo = new FileInfo(dialog.FileName);
								Load(fileInfo.FullName);
							}
							((IARDesignerService)_designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
							return;
						}
					case DesignerAction.FileSave:
						{
							// Pending designer changes are pushed into the loader before the
							// dialog is shown.
							Loader.Flush();
							var isMaster = _masterContentService != null && _masterContentService.IsMaster;
							var isPageReport = _rootDesigner != null && DesignerUtilities.IsFplReport(_rootDesigner.PageReport);
							// Filter precedence: a page report wins, then a master report, and
							// otherwise the plain RDL save filter is used.
							var dialog = new SaveFileDialog
							{
								DefaultExt = Resources.CommonResources.PageReportDefaultExt,
								FileName = string.Empty,
								Filter = isPageReport ? Resources.CommonResources.SavePageReportFilter :
								isMaster ? Resources.CommonResources.SaveRdlReportMasterFilter
								: Resources.CommonResources.SaveRdlReportFilter
							};
							if (dialog.ShowDialog(_designer) == DialogResult.OK)
							{
								var fileInfo = new FileInfo(dialog.FileName);
								SaveReport(fileInfo.FullName);
							}
						}
						return;
					case DesignerAction.EditScript:
						// The request is ignored unless scripting is enabled and the designer view
						// exists.
						if (_designer.EnableScripting && RootDesignerView != null)
						{
							RootDesignerView.SelectedDesignerTab = DesignerTab.Script;
							RootDesignerView.ScriptEditor?.CodeEditorView.Focus();
						}
						return;
					case DesignerAction.ToggleViewGrid:
						// The shadow property is toggled by name, so these strings must match the
						// property names exactly.
						ToggleShadowProperty("DrawGrid");
						return;
					case DesignerAction.GridMode:
						SetGridMode(parameter);
						return;
					case DesignerAction.ToggleDimensionLines:
						ToggleShadowProperty("DimensionLines");
						return;
					case DesignerAction.ToggleSnapToGrid:
						ToggleShadowProperty("SnapToGrid");
						return;
					case DesignerAction.ToggleSnapToLines:
						ToggleShadowProperty("SnapToLines");
						return;
					case DesignerAction.OpenTableWizard:
						// Each wizard case is gated by the designer's QueryActionEnabled. In this
						// class that returns true for all four wizard actions, but the
						// designer-level call may apply its own rules.
						if (_designer.QueryActionEnabled(action))
							ProcessWizardAction(parameter, WizardType.Table);
						return;
					case DesignerAction.OpenTablixWizard:
						if (_designer.QueryActionEnabled(action))
							ProcessWizardAction(parameter, WizardType.Tablix);
						return;
					case DesignerAction.OpenChartWizard:
						if (_designer.QueryActionEnabled(action))
							ProcessWizardAction(parameter, WizardType.Chart);
						return;
					case DesignerAction.OpenDataRegionWizard:
						if (_designer.QueryActionEnabled(action))
							ProcessWizardAction(parameter, WizardType.DataRegion);
						return;
					case DesignerAction.EditDesigner:
						if (RootDesignerView != null)
							RootDesignerView.SelectedDesignerTab = DesignerTab.Designer;
						return;
					case DesignerAction.EditPreview:
						if (_designer.EnablePreview && RootDesignerView != null)
							RootDesignerView.SelectedDesignerTab = DesignerTab.Preview;
						return;
					case DesignerAction.MouseModeSelect:
						if (_rootDesigner != null)
						{
							_rootDesigner.BehaviorService.MouseMode = MouseMode.Select;
						}
						return;
					case DesignerAction.MouseModePan:
						if (_rootDesigner != null)
						{
							_rootDesigner.BehaviorService.MouseMode = MouseMode.Pan;
						}
						return;
					case DesignerAction.MouseModeMarqueeZoom:
						if (_rootDesigner != null)
						{
							_rootDesigner.BehaviorService.MouseMode = MouseMode.MarqueeZoom;
						}
						return;
					case DesignerAction.FormatLockControls:
						// Toggles the setting directly without involving any command.
						_designerSettings.LockControls = !_designerSettings.LockControls;
						return;
				}

				// Only the three color actions convert a System.Drawing.Color into the DDR color
				// form. A parameter of any other type passes through unchanged.
				if ((action == DesignerAction.FormatForeColor || action == DesignerAction.FormatBackColor ||
					action == DesignerAction.FormatLineColor) && parameter is Color)
				{
					parameter = DesignerUtilities.ToDdrColor((Color)parameter);
				}
				ICollection retVal;
				// When there is no command target, nothing runs. Any values returned by the
				// command are discarded.
				CmdTarget?.Execute(Map(action), new[] { parameter }, out retVal);
			}

			/// <summary>
			/// Tab states compare against RootDesignerView; with no view, the lifted comparison is
			/// false. Grid toggles fall back to the global defaults when there is no root designer.
			/// OpenChartWizard always reports checked, and every other action asks the command
			/// target, giving false without one.
			/// </summary>
			public bool QueryActionChecked(DesignerAction action)
			{
				switch (action)
				{
					case DesignerAction.EditScript:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Script;
					case DesignerAction.EditDesigner:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Designer;
					case DesignerAction.EditPreview:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Preview;
					case DesignerAction.ToggleViewGrid:
						return _rootDesigner?.ReportDesigner.DrawGrid ?? CalroRenamics.Globalization.Globals.DrawGrid;
					case DesignerAction.ToggleSnapToGrid:
						return _rootDesigner?.ReportDesigner.SnapToGrid ?? CalroRenamics.Globalization.Globals.SnapGrid;
					case DesignerAction.ToggleSnapToLines:
						return _rootDesigner?.ReportDesigner.SnapToLines ?? CalroRenamics.Globalization.Globals.SnapLines;
					case DesignerAction.ToggleDimensionLines:
						return _rootDesigner?.ReportDesigner.DimensionLines ?? CalroRenamics.Globalization.Globals.ShowDimensionLines;
					case DesignerAction.MouseModeSelect:
						return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Select;
					case DesignerAction.MouseModePan:
						return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Pan;
					case DesignerAction.MouseModeMarqueeZoom:
						return _rootDesigner?.BehaviorService.MouseMode == MouseMode.MarqueeZoom;
					case DesignerAction.OpenChartWizard:
						return true;
					default:
						return CmdTarget?.QueryStatus(Map(action)).IsSelected ?? false;
				}
			}

			/// <summary>
			/// Tab, lock and wizard actions are always enabled. The page header and footer checks
			/// can only return false; when they pass, control skips to the final command-target
			/// query.
			/// </summary>
			public bool QueryActionEnabled(DesignerAction action)
			{
				if (action == DesignerAction.EditDesigner || action == DesignerAction.EditScript ||
					action == DesignerAction.EditPreview || action == DesignerAction.FormatLockControls)
				{
					return true;
				}

				if (action == DesignerAction.OpenTableWizard ||
					action == DesignerAction.OpenTablixWizard ||
					action == DesignerAction.OpenChartWizard ||
					action == DesignerAction.OpenDataRegionWizard)
				{
					return true;
				}

				if (action == DesignerAction.PageFooter || action == DesignerAction.PageHeader)
				{
					// Example: PageHeader on a report whose MasterReport is a non-empty string
					// returns false, and so does Dashboard mode or a missing root designer.
					if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard ||
						!string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport))
					{
						return false;
					}
				}

				// These three actions take their enabled state from the command processor rather
				// than the command target. A missing processor or state yields false.
				if (action == DesignerAction.SetMasterReport ||
					action == DesignerAction.StyleSheetEditor || action == DesignerAction.ConvertToMaster)
				{
					if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
					{
						return false;
					}
					var state = _commandProcessor?.GetCommandState(Map(action));
					return state != null && state.Enabled;
				}

				return CmdTarget?.QueryStatus(Map(action)).IsEnabled ?? false;
			}

			/// <summary>
			/// PageHeader and PageFooter are hidden without a root designer or in Dashboard mode.
			/// Otherwise they reach the switch, which has no case for them, and return true.
			/// </summary>
			public bool QueryActionVisible(DesignerAction action)
			{
				if (action == DesignerAction.PageFooter || action == DesignerAction.PageHeader)
				{
					if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
					{
						return false;
					}
				}

				switch (action)
				{
					case DesignerAction.ReportSlicers:
						// Slicers are visible only when the report designer has slicers enabled,
						// and never without a root designer.
						return _rootDesigner?.ReportDesigner.SlicersEnabled ?? false;
					case DesignerAction.ReportParts:
					case DesignerAction.StyleSheetEditor:
					case DesignerAction.ConvertToMaster:
						// Visibility comes from the command processor's state and is false when
						// there is no processor or no state.
						var state = _commandProcessor?.GetCommandState(Map(action));
						if (state != null)
						{
							return state.Visible;
						}
						return false;
				}
				// Any action not handled above is visible.
				return true;
			}

			/// <summary>
			/// GridMode is read directly from the designer, or from the global default. Other
			/// actions query their value by executing the mapped command with no arguments and
			/// taking the first value returned. The result is null when there is no target or no
			/// values.
			/// </summary>
			public object QueryActionValue(DesignerAction action)
			{
				if (action == DesignerAction.GridMode)
				{
					return _rootDesigner?.ReportDesigner
						.GridMode ??
						CalroRenamics.Globalization.Globals.GridMode;
				}
				if (CmdTarget == null)
				{
					return null;
				}
				ICollection values;
				CmdTarget.Execute(Map(action), null, out values);
				if ((action == DesignerAction.FormatForeColor || action == DesignerAction.FormatBackColor ||
					action == DesignerAction.FormatLineColor) && values != null)
				{
					// For the color actions, the first string value is converted back to a Color.
					return DesignerUtilities.ColorFromString(values.OfType<string>().FirstOrDefault());
				}
				return values?.Cast<object>().FirstOrDefault();
			}

			public DesignerTab ActiveTab
			{
				get
				{
					// Without a view, Designer is reported and assignments are ignored.
					return RootDesignerView == null ? DesignerTab.Designer : RootDesignerView.SelectedDesignerTab;
				}
				set
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.SelectedDesignerTab = value;
					}
				}
			}

			/// <summary>
			/// Handlers are forwarded to the tab controller of the current view. A handler added
			/// while no view exists is not kept anywhere.
			/// </summary>
			public event EventHandler ActiveTabChanged
			{
				add
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.DesignerTabController.SelectionChanged += value;
					}
				}
				remove
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.DesignerTabController.SelectionChanged -= value;
					}
				}
			}

			/// <summary>
			/// Subscribers are attached directly to MasterReportChanged, so this event fires
			/// whenever that one does.
			/// </summary>
			public event System.Action ReloadReportEvent
			{
				add
				{
					MasterReportChanged += value;
				}
				remove
				{
					MasterReportChanged -= value;
				}
			}

			/// <summary>
			/// The value is false when there is no loader. Setting true raises a change
			/// notification with empty arguments through the loader, which marks it dirty; setting
			/// false does nothing.
			/// </summary>
			public bool IsDirty
			{
				get
				{
					return Loader != null && Loader.IsDirty;
				}
				set
				{
					if (value)
					{
						Loader?.OnDesignerChanged(this, new ComponentChangedEventArgs(null, null, null, null));
					}
				}
			}

			/// <summary>
			/// Resolved on every access from the root designer's default view. It is null when
			/// there is no root designer or the view is of another type.
			/// </summary>
			private ReportDefinitionDesignerView RootDesignerView
			{
				get
				{
					return (_rootDesigner as IRootDesigner)?.GetView(ViewTechnology.Default) as ReportDefinitionDesignerView;
				}
			}

			/// <summary>
			/// The lookup is retried while the cache is null or the NullTarget, so a target
			/// registered later in the host is picked up. Without a host, it can return null, which
			/// is why callers use ?. on it.
			/// </summary>
			private CommandTarget CmdTarget
			{
				get
				{
					if (_commandTarget == null || _commandTarget is NullTarget)
					{
						IServiceProvider host = _designer._host;
						if (host != null)
							_commandTarget = (CommandTarget)host.GetService(typeof(CommandTarget)) ?? NullTarget.Instance;
					}
					return _commandTarget;
				}
			}

			private ReportLoader Loader
			{
				// The designer's loader is cast through object to ReportLoader.
				get { return (ReportLoader)(object)_designer._loader; }
			}

			/// <summary>
			/// Builds the map on first use. Actions without an entry map to ExplorerCommands.Empty
			/// instead of throwing.
			/// </summary>
			internal static CommandID Map(DesignerAction action)
			{
				InitActionsMap();
				CommandID retVal;
				if (!__actionsMap.TryGetValue(action, out retVal))
					return ExplorerCommands.Empty;
				return retVal;
			}

			/// <summary>
			/// The dictionary is built once and kept in a static field, with no locking around the
			/// check and assignment. The collection initializer calls Add, so a repeated action key
			/// would throw ArgumentException on first use. Several actions share one command:
			/// FormatBringToFront and FormatOrderBringToFront both map to
			/// StandardCommands.BringToFront, and both send-to-back actions map to SendToBack.
			/// </summary>
			private static void InitActionsMap()
			{
				if (__actionsMap != null) return;
				__actionsMap = new Dictionary<DesignerAction, CommandID>
				{
					{DesignerAction.EditCopy, StandardCommands.Copy},
					{DesignerAction.EditCut, StandardCommands.Cut},
					{DesignerAction.EditPaste, StandardCommands.Paste},
					{DesignerAction.EditDelete, StandardCommands.Delete},
					{DesignerAction.EditRedo, StandardCommands.Redo},
					{DesignerAction.EditUndo, StandardCommands.Undo},
					{DesignerAction.SelectAll, StandardCommands.SelectAll},
					{DesignerAction.ZoomIn, ExplorerCommands.ZoomIn},
					{DesignerAction.ZoomOut, ExplorerCommands.ZoomOut},
					{DesignerAction.ZoomActual, ExplorerCommands.ZoomReset},
					{DesignerAction.ZoomValue, ExplorerCommands.ZoomValue},
					{DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom},
					{DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters},
					{DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft},
					{DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters},
					{DesignerAction.FormatAlignRight, StandardCommands.AlignRight},
					{DesignerAction.FormatAlignTop, StandardCommands.AlignTop},
					{DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid},
					{DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid},
					{DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth},
					{DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight},
					{DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl},
					{DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual},
					{DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease},
					{DesignerAction.FormatSpaceDecreaseHorizontal, StandardCommands.HorizSpaceDecrease},
					{DesignerAction.FormatSpaceRemoveHorizontal, StandardCommands.HorizSpaceConcatenate},
					{DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual},
					{DesignerAction.FormatSpaceIncreaseVertical, StandardCommands.VertSpaceIncrease},
					{DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease},
					{DesignerAction.FormatSpaceRemoveVertical, StandardCommands.VertSpaceConcatenate},
					{DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally},
					{DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically},
					{DesignerAction.FormatBringToFront, StandardCommands.BringToFront},
					{DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront},
					{DesignerAction.FormatSendToBack, StandardCommands.SendToBack},
					{DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack},
					{DesignerAction.FormatFontBold, ExplorerCommands.Bold},
					{DesignerAction.FormatFontItalic, ExplorerCommands.Italic},
					{DesignerAction.FormatFontUnderline, ExplorerCommands.Underline},
					{DesignerAction.FormatTextAlignLeft, ExplorerCommands.JustifyLeft},
					{DesignerAction.FormatTextAlignRight, ExplorerCommands.JustifyRight},
					{DesignerAction.FormatTextAlignCenter, ExplorerCommands.JustifyCenter},
					{DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify},
					{DesignerAction.FormatTextAlignTop, ExplorerCommands.JustifyTop},
					{DesignerAction.FormatTextAlignMiddle, ExplorerCommands.JustifyMiddle},
					{DesignerAction.FormatTextAlignBottom, ExplorerCommands.JustifyBottom},
					{DesignerAction.FormatStyle, ExplorerCommands.StyleName},
					{DesignerAction.FormatFontName, ExplorerCommands.FontName},
					{DesignerAction.FormatFontSize, ExplorerCommands.FontSize},
					{DesignerAction.BordersNone, ExplorerCommands.NoBorder},
					{DesignerAction.BorderTop, ExplorerCommands.TopBorder},
					{DesignerAction.BorderBottom, ExplorerCommands.BottomBorder},
					{DesignerAction.BorderLeft, ExplorerCommands.LeftBorder},
					{DesignerAction.BorderRight, ExplorerCommands.RightBorder},
					{DesignerAction.BordersAll, ExplorerCommands.BordersAll},
					{DesignerAction.FormatLineColor, ExplorerCommands.BorderColor},
					{DesignerAction.FormatForeColor, ExplorerCommands.ForeColor},
					{DesignerAction.FormatBackColor, ExplorerCommands.BackColor},
					{DesignerAction.ReportParams, ExplorerCommands.ReportParams},
					{DesignerAction.ReportSlicers, ExplorerCommands.ReportSlicers},
					{DesignerAction.ReportParts, ExplorerCommands.ReportParts},
					{DesignerAction.ReportImages, ExplorerCommands.ReportImages},
					{DesignerAction.ReportProperties, ExplorerCommands.ReportProperties},
					{DesignerAction.StyleSheetEditor, ExplorerCommands.StyleSheetEditor},
					{DesignerAction.HeadingLevel, ExplorerCommands.HeadingLevel},
					{DesignerAction.ConvertToMaster, ExplorerCommands.ConvertToMaster},
					{DesignerAction.SetMasterReport, ExplorerCommands.SetMasterReport},
					{DesignerAction.PageHeader, ExplorerCommands.PageHeader},
					{DesignerAction.PageFooter, ExplorerCommands.PageFooter},
					{DesignerAction.ReportSection, ExplorerCommands.AddReportSection},
					{DesignerAction.EditDesigner, ExplorerCommands.ViewLayout},
					{DesignerAction.EditScript, ExplorerCommands.ViewCode},
					{DesignerAction.EditPreview, ExplorerCommands.ViewPreview},
					{DesignerAction.GridMode, ExplorerCommands.GridMode},
					{DesignerAction.ToggleViewGrid, ExplorerCommands.ToggleViewGrid},
					{DesignerAction.ToggleDimensionLines, ExplorerCommands.ToggleDimensionLines},
					{DesignerAction.ToggleSnapToGrid, ExplorerCommands.ToggleSnapToGrid},
					{DesignerAction.ToggleSnapToLines, ExplorerCommands.ToggleSnapToLines},
					{DesignerAction.MouseModeSelect, ExplorerCommands.MouseModeSelect},
					{DesignerAction.MouseModePan, ExplorerCommands.MouseModePan},
					{DesignerAction.MouseModeMarqueeZoom, ExplorerCommands.MouseModeMarqueeZoom},
					{DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg},
					{DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg},
					{DesignerAction.AddLayer, ExplorerCommands.AddLayer},
					{DesignerAction.DeleteLayer, ExplorerCommands.DeleteLayer},
					{DesignerAction.LayerBringToFront, ExplorerCommands.LayerBringToFront},
					{DesignerAction.LayerSendToBack, ExplorerCommands.LayerSendToBack},
					{DesignerAction.LayerSetActive, ExplorerCommands.LayerSetActive},
					{DesignerAction.OpenChartWizard, ExplorerCommands.OpenChartWizard}
				};
			}

			/// <summary>
			/// Ensures the reverse map exists, then returns the action registered for the command
			/// ID, or null when none is registered.
			/// </summary>
			internal static DesignerAction? ReverseMap(CommandID commandId)
			{
				InitReverseActionsMap();
				DesignerAction retVal;
				if (__reverseActionsMap.TryGetValue(commandId, out retVal))
					return retVal;
				return null;
			}
		}
	}
}
