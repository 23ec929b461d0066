/*
 * Lets host code drive the report designer through DesignerAction values and exposes save and load
 * routines for page and RDL reports. A lazily built static table turns each action into a
 * CommandID. ExecuteAction offers that command to the command processor first. If the processor
 * does not take it, the action is handled here (file dialogs, tab switching, grid toggles,
 * wizards, mouse modes) or forwarded to the host's ICommandTarget. The Query* methods read
 * checked, enabled, visible and value state from the same sources. State is shared through
 * _rootDesigner, _commandProcessor, the cached _commandTarget and the Loader.
 */
using System;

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
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

using IServiceProvider = System.IServiceProvider;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the <see cref="Designer"/> component, a primary interface used to create and customize <see cref="Report"/>.
	/// </summary>
	[ToolboxItem(true)]
	[LicenseProvider(typeof(DesignerLicenseProvider))]
	[System.Drawing.ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
	[DesignerDescription("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		internal sealed partial class DdrReportImpl : IReportDesignerView
		{
			#region statics

			/// <summary>
			/// Returns DesignerCommandIds.Empty for any action without a table entry. For example,
			/// FileOpen, FormatLockControls and OpenTableWizard have no entry, so Map gives Empty
			/// for them. The mapped CommandID is what ExecuteAction and the Query* methods pass to
			/// the command processor and command target.
			/// </summary>
			internal static CommandID Map(DesignerAction action)
			{
				InitActionsMap();

				CommandID command;
				if (!__actionsMap.TryGetValue(action, out command))
					return DesignerCommandIds.Empty;
				return command;
			}

			/// <summary>
			/// Builds the table only on the first call; later calls see the non-null field and
			/// return at once. The mapping is not one-to-one: FormatBringToFront and
			/// FormatOrderBringToFront both map to BringToFront, and the two send-to-back actions
			/// share SendToBack.
			/// </summary>
			private static void InitActionsMap()
			{
				if (__actionsMap != null)
					return;
				__actionsMap = new Dictionary<DesignerAction, CommandID>
				{
					{DesignerAction.EditCopy, StandardCommands.Copy},
					{DesignerAction.EditCut, StandardCommands.Cut},
					{DesignerAction.EditPaste, StandardCommands.Paste},
					{DesignerAction.EditDelete, StandardCommands.Delete},
					{DesignerAction.EditRedo, StandardCommands.Redo},
					{DesignerAction.EditUndo, StandardCommands.Undo},
					{DesignerAction.SelectAll, StandardCommands.SelectAll},
					{DesignerAction.ZoomIn, DesignerCommandIds.ZoomIn},
					{DesignerAction.ZoomOut, DesignerCommandIds.ZoomOut},
					{DesignerAction.ZoomActual, DesignerCommandIds.ZoomReset},
					{DesignerAction.ZoomValue, DesignerCommandIds.ZoomValue},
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
					{DesignerAction.FormatFontBold, DesignerCommandIds.Bold},
					{DesignerAction.FormatFontItalic, DesignerCommandIds.Italic},
					{DesignerAction.FormatFontUnderline, DesignerCommandIds.Underline},
					{DesignerAction.FormatTextAlignLeft, DesignerCommandIds.JustifyLeft},
					{DesignerAction.FormatTextAlignRight, DesignerCommandIds.JustifyRight},
					{DesignerAction.FormatTextAlignCenter, DesignerCommandIds.JustifyCenter},
					// use the old command ARMenuCommands.FullJustify to pass the justify value
					{DesignerAction.FormatTextAlignJustify, ArDesigner.ReportDesigner.ARMenuCommands.FullJustify},
					{DesignerAction.FormatTextAlignTop, DesignerCommandIds.JustifyTop},
					{DesignerAction.FormatTextAlignMiddle, DesignerCommandIds.JustifyMiddle},
					{DesignerAction.FormatTextAlignBottom, DesignerCommandIds.JustifyBottom},
					{DesignerAction.FormatStyle, DesignerCommandIds.StyleName},
					{DesignerAction.FormatFontName, DesignerCommandIds.FontName},
					{DesignerAction.FormatFontSize, DesignerCommandIds.FontSize},
					{DesignerAction.BordersNone, DesignerCommandIds.NoBorder},
					{DesignerAction.BorderTop, DesignerCommandIds.TopBorder},
					{DesignerAction.BorderBottom, DesignerCommandIds.BottomBorder},
					{DesignerAction.BorderLeft, DesignerCommandIds.LeftBorder},
					{DesignerAction.BorderRight, DesignerCommandIds.RightBorder},
					{DesignerAction.BordersAll, DesignerCommandIds.BordersAll},
					{DesignerAction.FormatLineColor, DesignerCommandIds.BorderColor},
					{DesignerAction.FormatForeColor, DesignerCommandIds.ForeColor},
					{DesignerAction.FormatBackColor, DesignerCommandIds.BackColor},
					{DesignerAction.ReportParams, DesignerCommandIds.ReportParams},
					{DesignerAction.ReportSlicers, DesignerCommandIds.ReportSlicers},
					{DesignerAction.ReportParts, DesignerCommandIds.ReportParts},
					{DesignerAction.ReportImages, DesignerCommandIds.ReportImages},
					{DesignerAction.ReportProperties, DesignerCommandIds.ReportProperties},
					{DesignerAction.StyleSheetEditor, DesignerCommandIds.StyleSheetEditor},
					{DesignerAction.HeadingLevel, DesignerCommandIds.HeadingLevel},
					{DesignerAction.ConvertToMaster, DesignerCommandIds.ConvertToMaster},
					{DesignerAction.SetMasterReport, DesignerCommandIds.SetMasterReport},
					{DesignerAction.PageHeader, DesignerCommandIds.PageHeader},
					{DesignerAction.PageFooter, DesignerCommandIds.PageFooter},
					{DesignerAction.ReportSection, DesignerCommandIds.AddReportSection},
					{DesignerAction.EditDesigner, DesignerCommandIds.ViewLayout},
					{DesignerAction.EditScript, DesignerCommandIds.ViewCode},
					{DesignerAction.EditPreview, DesignerCommandIds.ViewPreview},
					{DesignerAction.GridMode, DesignerCommandIds.GridMode},
					{DesignerAction.ToggleViewGrid, DesignerCommandIds.ToggleViewGrid},
					{DesignerAction.ToggleDimensionLines, DesignerCommandIds.ToggleDimensionLines},
					{DesignerAction.ToggleSnapToGrid, DesignerCommandIds.ToggleSnapToGrid},
					{DesignerAction.ToggleSnapToLines, DesignerCommandIds.ToggleSnapToLines},
					{DesignerAction.MouseModeSelect, DesignerCommandIds.MouseModeSelect},
					{DesignerAction.MouseModePan, DesignerCommandIds.MouseModePan},
					{DesignerAction.MouseModeMarqueeZoom, DesignerCommandIds.MouseModeMarqueeZoom},
					{DesignerAction.ForeColorDlg, ArDesigner.ReportDesigner.ARMenuCommands.ForeColorDlg},
					{DesignerAction.BackColorDlg, ArDesigner.ReportDesigner.ARMenuCommands.BackColorDlg},
					{DesignerAction.AddLayer, DesignerCommandIds.AddLayer},
					{DesignerAction.DeleteLayer, DesignerCommandIds.DeleteLayer},
					{DesignerAction.LayerBringToFront, DesignerCommandIds.LayerBringToFront},
					{DesignerAction.LayerSendToBack, DesignerCommandIds.LayerSendToBack},
					{DesignerAction.LayerSetActive, DesignerCommandIds.LayerSetActive},
					{DesignerAction.OpenChartWizard, DesignerCommandIds.OpenChartWizard},
				};
			}

			/// <summary>
			/// Returns null when the command has no entry in the reverse table, so callers can tell
			/// "no action" apart from a real DesignerAction value.
			/// </summary>
			internal static DesignerAction? ReverseMap(CommandID commandId)
			{
				InitReverseActionsMap();

				DesignerAction action;
				if (__reverseActionsMap.TryGetValue(commandId, out action))
					return action;
				return null;
			}

			#endregion statics

			#region Public APIs to access Report/RDLX only APIs

			/// <summary>
			/// Reads the whole reader into an XmlDocument with whitespace kept, writes it to a
			/// MemoryStream, and passes that stream to the stream overload of Load. The overload
			/// therefore never reads from the caller's reader.
			/// </summary>
			public void Load(XmlReader reader, string docPath, string reportName)
			{
				//populate a MemoryStream for Load / and save 
				var doc = new XmlDocument { PreserveWhitespace = true };
				doc.Load(reader);
				var m = new MemoryStream();
				doc.Save(m);
				// XmlDocument.Save leaves the stream positioned at its end. Without rewinding, the
				// stream overload would read nothing.
				m.Position = 0;

				Load(m, docPath, reportName);
			}

			/// <summary>
			/// Ends any in-place edit on the root designer before the loader writes the file, so
			/// the edit is ended before saving. When there is no root designer the call is skipped.
			/// </summary>
			public void SaveReport(string fileName)
			{
				_rootDesigner?.ExitEditModeImmediately();
				Loader.Save(fileName);
			}

			public void SaveReport(Stream stream)
			{
				// Fails before edit mode is touched, so a null stream leaves the designer
				// unchanged.
				if (stream == null)
				{
					throw new ArgumentNullException("stream");
				}
				_rootDesigner?.ExitEditModeImmediately();

				Loader.Save(stream);
			}

			/// <summary>
			/// Saves through the stream overload into a temporary MemoryStream, then re-parses that
			/// output and writes it to the caller's writer. The writer is neither flushed nor
			/// closed here; the caller owns it.
			/// </summary>
			public void SaveReport(XmlWriter writer)
			{
				if (writer == null)
				{
					throw new ArgumentNullException("writer");
				}
				//temp memory stream for persisting data and writing into the XmlWriter
				var memoryStream = new MemoryStream();
				SaveReport(memoryStream);

				//nothing to save
				if (memoryStream.Length == 0)
					return;

				// Rewinds past the bytes just written so the reader starts at the first byte.
				memoryStream.Position = 0;
				var xmlDocument = new XmlDocument();
				// Keeping whitespace keeps the text written to the writer close to what the loader
				// produced.
				xmlDocument.PreserveWhitespace = true;
				// load XmlDocument content from the memory stream with XmlResolver = null
				var readerSettings = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = null
				};
				// The StreamReader is told not to detect encoding from byte-order marks. DTDs are
				// prohibited and no resolver is set, so external entities are not fetched while
				// re-parsing.
				using (var xmlReader = XmlReader.Create(new StreamReader(memoryStream, false), readerSettings))
				{
					xmlDocument.Load(xmlReader);
				}
				xmlDocument.Save(writer);
			}

			/// <summary>
			/// Flushes the loader before ending edit mode on the root designer; each step is
			/// skipped when its object is null.
			/// </summary>
			public void ExitEditModeImmediately()
			{
				if (Loader != null)
					Loader.ForceFlushBeforeVsSave();
				//For ddr situation we need to call the root designer explicitly 
				_rootDesigner?.ExitEditModeImmediately();

			}


			#endregion Public APIs to access Report/RDLX only APIs

			#region process action command

			private void ProcessWizardAction(object parameter, WizardType wizardType)
			{
				// A null parameter becomes default args (empty location and size, empty item
				// name). Any non-null parameter must be a ReportItemArgs, or the cast throws
				// InvalidCastException.
				var wizardArgs = (ReportItemArgs)parameter ?? new ReportItemArgs(DesignPoint.Empty, DesignSize.Empty, string.Empty, true, null, null);
				var wizardHandler = new WizardActionProcessor(_designer);
				// New report items are created through the designer host, so they become
				// components the host tracks.
				var wizardParam = new WizardItemContext(wizardArgs.Location, wizardArgs.Size,
					reportItemType => _designer.DesignerHost.CreateComponent(reportItemType) as ReportItem,
					wizardArgs.IsDndApiCall, wizardArgs.SelectedDataSetName, _designer.DesignerHost);
				wizardParam.ItemName = wizardArgs.ItemName;

				//run the wizard 
				wizardHandler.ProcessWizardAction(wizardParam, wizardType, parameter == null, wizardArgs.ValidDataSets);

				//populate the design time wizard argument
				wizardArgs.Component = wizardParam.Item;
				wizardArgs.Cancelled = wizardParam.AdditionCancelled;
				wizardArgs.SkippedAndCreated = wizardParam.SkippedAndCreated;
				//populate the returned control type
				wizardArgs.ReportItemType = wizardParam.ControlType;
			}

			/// <summary>
			/// Dispatches in three stages. The command processor gets the mapped command first, and
			/// a true result ends the call. Next, the actions listed in the switch are handled
			/// locally. Everything else goes to the command target. For example, EditCopy maps to
			/// StandardCommands.Copy and, unless the processor takes it, reaches CmdTarget.Execute.
			/// </summary>
			public void ExecuteAction(DesignerAction action, object parameter)
			{
				if (_commandProcessor != null)
				{
					// Unmapped actions reach the processor as DesignerCommandIds.Empty. The
					// parameter is wrapped in a one-element array.
					if (_commandProcessor.ProcessMenuCommand(Map(action), new object[] { parameter }))
						return;
				}

				switch (action)
				{
					case DesignerAction.FileOpen:
						// The FPL page-report filter is used only when a root designer exists and
						// its report is FPL. Otherwise the RDL load filter is used.
						var ofdlg = new OpenFileDialog { DefaultExt = CommonResources.PageReportDefaultExt, FileName = string.Empty, Filter = _rootDesigner != null && ReportHelper.IsFplReport(_rootDesigner.PageReport) ? CommonResources.PageReportLoadFilter : CommonResources.RdlReportLoadFilter };
						if (ofdlg.ShowDialog(_designer) == DialogResult.OK)
						{
							Load(new FileInfo(ofdlg.FileName).FullName);
						}
						//Send the layout change notification for ddr designer.
						((IARDesignerService)_designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
						return;
					case DesignerAction.FileSave:
						// Flushes pending designer changes into the loader before the dialog
						// opens.
						Loader.Flush();
						bool masterReport = _masterContentService != null && _masterContentService.IsMaster;
						bool isFplReport = _rootDesigner != null && ReportHelper.IsFplReport(_rootDesigner.PageReport);
						// Filter priority: an FPL report gets the page-report filter, otherwise a
						// master report gets the master filter, otherwise the plain RDL filter is
						// used.
						var svdlg = new SaveFileDialog() { DefaultExt = CommonResources.PageReportDefaultExt, FileName = string.Empty, Filter = isFplReport ? CommonResources.SavePageReportFilter : masterReport ? CommonResources.SaveRdlReportMasterFilter : CommonResources.SaveRdlReportFilter };
						if (svdlg.ShowDialog(_designer) == DialogResult.OK)
						{
							SaveReport(new FileInfo(svdlg.FileName).FullName);
						}

						return;

					case DesignerAction.EditScript:
						{
							// Switching to the script tab needs scripting enabled and a root view.
							// The code editor is then focused when one exists.
							if (_designer.EnableScripting && RootDesignerView != null)
							{
								RootDesignerView.SelectedDesignerTab = DesignerTab.Script;
								var editor = RootDesignerView.ScriptEditor;
								if (editor != null)
									editor.CodeEditorView.Focus();
							}
							return;
						}
					case DesignerAction.EditDesigner:
						{
							if (RootDesignerView != null)
								RootDesignerView.SelectedDesignerTab = DesignerTab.Designer;
							return;
						}
					case DesignerAction.EditPreview:
						{
							if (_designer.EnablePreview && RootDesignerView != null)
								RootDesignerView.SelectedDesignerTab = DesignerTab.Preview;
							return;
						}

					case DesignerAction.ToggleViewGrid:
						// Grid, dimension-line and snap toggles flip a designer property by name
						// rather than going through a command.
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
					case DesignerAction.FormatLockControls:
						// Lock-controls is kept in designer settings and flipped directly.
						_designerSettings.LockControls = !_designerSettings.LockControls;
						return;
					case DesignerAction.OpenTableWizard:
						{
							// Each wizard runs only when the outer designer reports the action
							// enabled; otherwise the call does nothing.
							if (_designer.QueryActionEnabled(action))
							{
								ProcessWizardAction(parameter, WizardType.Table);
							}
						}
						return;
					case DesignerAction.OpenTablixWizard:
						{
							if (_designer.QueryActionEnabled(action))
							{
								ProcessWizardAction(parameter, WizardType.Tablix);
							}
						}
						return;
					case DesignerAction.OpenChartWizard:
						{
							if (_designer.QueryActionEnabled(action))
							{
								ProcessWizardAction(parameter, WizardType.Chart);
							}
						}
						return;
					case DesignerAction.OpenDataRegionWizard:
						{
							if (_designer.QueryActionEnabled(action))
							{
								ProcessWizardAction(parameter, WizardType.DataRegion);
							}
						}
						return;
					case DesignerAction.MouseModeSelect:
						// Mouse modes are set on the root designer's behavior service; with no
						// root designer the action is ignored.
						if (_rootDesigner != null)
							_rootDesigner.BehaviorService.MouseMode = MouseMode.Select;
						return;
					case DesignerAction.MouseModePan:
						if (_rootDesigner != null)
							_rootDesigner.BehaviorService.MouseMode = MouseMode.Pan;
						return;
					case DesignerAction.MouseModeMarqueeZoom:
						if (_rootDesigner != null)
							_rootDesigner.BehaviorService.MouseMode = MouseMode.MarqueeZoom;
						return;
				}

				// color set via dialog box returns System.Drawing.Color, convert it here
				if ((action == DesignerAction.FormatForeColor || action == DesignerAction.FormatBackColor || action == DesignerAction.FormatLineColor) && parameter is Color color)
				{
					parameter = ReportHelper.ToDdrColor(color);
				}

				// With no command target the action is dropped. The command's output value is not
				// used here.
				CmdTarget?.Execute(Map(action), new[] { parameter }, out _);
			}

			#endregion process command

			#region QueryActionState

			/// <summary>
			/// Tab, grid, snap, dimension-line and mouse-mode states are read from the root
			/// designer or its view. When no root designer exists, the grid and snap values fall
			/// back to CalroRenamics.Globalization.Globals defaults and the tab and mouse-mode
			/// checks return false.
			/// </summary>
			public bool QueryActionChecked(DesignerAction action)
			{
				switch (action)
				{
					case DesignerAction.EditDesigner:
						{
							return RootDesignerView?.SelectedDesignerTab == DesignerTab.Designer;
						}
					case DesignerAction.EditScript:
						{
							return RootDesignerView?.SelectedDesignerTab == DesignerTab.Script;
						}
					case DesignerAction.ToggleViewGrid:
						{
							return _rootDesigner?.ReportDesigner.DrawGrid ?? CalroRenamics.Globalization.Globals.DrawGrid;
						}
					case DesignerAction.ToggleSnapToGrid:
						{
							return _rootDesigner?.ReportDesigner.SnapToGrid ?? CalroRenamics.Globalization.Globals.SnapGrid;
						}
					case DesignerAction.ToggleSnapToLines:
						{
							return _rootDesigner?.ReportDesigner.SnapToLines ?? CalroRenamics.Globalization.Globals.SnapLines;
						}
					case DesignerAction.ToggleDimensionLines:
						{
							return _rootDesigner?.ReportDesigner.DimensionLines ?? CalroRenamics.Globalization.Globals.ShowDimensionLines;
						}
					case DesignerAction.GridMode:
						{
							// GridMode falls through to the command target's IsSelected, because
							// its value is read through QueryActionValue instead.
							break;
						}
					case DesignerAction.EditPreview:
						{
							return RootDesignerView?.SelectedDesignerTab == DesignerTab.Preview;
						}
					case DesignerAction.MouseModeSelect:
						{
							return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Select;
						}
					case DesignerAction.MouseModePan:
						{
							return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Pan;
						}
					case DesignerAction.MouseModeMarqueeZoom:
						{
							return _rootDesigner?.BehaviorService.MouseMode == MouseMode.MarqueeZoom;
						}
					case DesignerAction.OpenChartWizard:
						{
							// The chart-wizard action always reports itself as checked.
							return true;
						}
				}
				// Other actions use the command target's IsSelected flag, or false when there is
				// no target.
				return CmdTarget?.QueryStatus(Map(action)).IsSelected ?? false;
			}

			/// <summary>
			/// Tab switching, lock-controls and the four wizards are always enabled. Page header
			/// and footer are disabled without a root designer, in dashboard mode, or when the
			/// report names a master report; otherwise the command target decides.
			/// </summary>
			public bool QueryActionEnabled(DesignerAction action)
			{
				switch (action)
				{
					// These actions should always be enabled
					case DesignerAction.EditDesigner:
					case DesignerAction.EditScript:
					case DesignerAction.EditPreview:
					case DesignerAction.FormatLockControls:
						return true;

					case DesignerAction.OpenTableWizard:
					case DesignerAction.OpenTablixWizard:
					case DesignerAction.OpenChartWizard:
					case DesignerAction.OpenDataRegionWizard:
						return true;
					case DesignerAction.PageFooter:
					case DesignerAction.PageHeader:
						{
							if (_rootDesigner == null || _rootDesigner.Mode == DesignMode.Dashboard || !string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport))
								return false;
							break;
						}
					// ConvertToMaster and SetMasterReport state depends on commands
					case DesignerAction.SetMasterReport:
					case DesignerAction.ConvertToMaster:
					case DesignerAction.ConvertToMultiSection:
						if (_rootDesigner == null || _rootDesigner.Mode == DesignMode.Dashboard)
							return false;

						// Enabled only when the processor returns a state with Enabled true. A
						// missing processor or state gives false. ConvertToMultiSection has no map
						// entry, so it is looked up as DesignerCommandIds.Empty.
						return _commandProcessor?.GetCommandState(Map(action))?.Enabled == true;
				}
				return CmdTarget?.QueryStatus(Map(action)).IsEnabled ?? false;
			}

			public bool QueryActionVisible(DesignerAction action)
			{
				// Page header and footer are hidden without a root designer or in dashboard mode.
				if (action == DesignerAction.PageFooter || action == DesignerAction.PageHeader)
				{
					if (_rootDesigner == null || _rootDesigner.Mode == DesignMode.Dashboard)
						return false;
				}

				// these actions depend on the command processor visibility state
				switch (action)
				{
					case DesignerAction.ReportParams:
					case DesignerAction.ReportParts:
						// Parameters and parts are visible only when the command processor reports
						// them visible; slicers follow the report designer's SlicersEnabled flag.
						return _commandProcessor?.GetCommandState(Map(action))?.Visible == true;
					case DesignerAction.ReportSlicers:
						return _rootDesigner?.ReportDesigner.SlicersEnabled ?? false;
				}

				// Every other action is visible.
				return true;
			}

			public object QueryActionValue(DesignerAction action)
			{
				// GridMode is read from the report designer, or from the Globals default when
				// there is no root designer.
				if (action == DesignerAction.GridMode)
					return _rootDesigner?.ReportDesigner.GridMode ?? CalroRenamics.Globalization.Globals.GridMode;

				if (CmdTarget == null)
					return null;
				// Reads a value by executing the mapped command with null arguments and taking its
				// output sequence.
				CmdTarget.Execute(Map(action), null, out var result);

				//ddr menu command returns ddr color object, convert to system drawing color for toolbarbuttonbase view
				if ((action == DesignerAction.FormatForeColor || action == DesignerAction.FormatBackColor || action == DesignerAction.FormatLineColor) && result != null)
				{
					// Colour commands yield a string, which is turned into a Color so toolbar
					// buttons can show it. The first string element is used, or null when there is
					// none.
					return ReportHelper.ColorFromString(result.OfType<string>().FirstOrDefault());
				}

				// Other commands yield the first element of the output, or null when the output is
				// null or empty.
				return result == null ? null : result.Cast<object>().FirstOrDefault();
			}

			#endregion Query targets for action state

			/// <summary>
			/// Gets or sets the active tab
			/// </summary>
			public DesignerTab ActiveTab
			{
				get
				{
					// Reports the Designer tab when no root view exists; the setter is ignored in
					// that case.
					return RootDesignerView == null ? DesignerTab.Designer : RootDesignerView.SelectedDesignerTab;
				}
				set
				{
					if (RootDesignerView != null)
						RootDesignerView.SelectedDesignerTab = value;
				}
			}

			/// <summary>
			/// Notification event for the change of ActiveTab
			/// </summary>
			public event EventHandler ActiveTabChanged
			{
				add
				{
					// Handlers are attached to the view's tab controller. A handler added while no
					// root view exists is not stored and will never be called.
					if (RootDesignerView != null)
						RootDesignerView.DesignerTabController.SelectionChanged += value;
				}
				remove
				{
					if (RootDesignerView != null)
						RootDesignerView.DesignerTabController.SelectionChanged -= value;
				}
			}

			/// <summary>
			/// Special event to be implemented for the DDR designer
			/// </summary>
			public event Action ReloadReportEvent
			{
				// Subscribers are kept in deferredAction rather than a dedicated event field.
				add { deferredAction += value; }
				remove { deferredAction -= value; }
			}

			/// <summary>
			/// Gets/sets the dirty state of the designer. (Only for DDR scenario)
			/// </summary>
			public bool IsDirty
			{
				// Setting true marks the document dirty by raising the loader's designer-changed
				// handler with empty arguments. Setting false has no effect.
				get { return Loader != null && Loader.IsDirty; }
				set
				{
					if (value)
					{
						if (Loader != null)
							Loader.OnDesignerChanged(this, new ComponentChangedEventArgs(null, null, null, null));
					}
				}
			}

			#region Private

			private ReportDefinitionDesignerView RootDesignerView
			{
				// Null when there is no root designer or its default view is not a
				// ReportDefinitionDesignerView.
				get { return ((IRootDesigner)_rootDesigner)?.GetView(ViewTechnology.Default) as ReportDefinitionDesignerView; }
			}

			private ICommandTarget CmdTarget
			{
				get
				{
					// A null target or the NullTarget placeholder is looked up again on each
					// access, so a service registered later is picked up. When the host lacks the
					// service, NullTarget.Instance is cached. When _host is null, the field keeps
					// its current value.
					if (_commandTarget == null || _commandTarget is NullTarget)
					{
						var svc = _designer._host;
						if (svc != null)
							_commandTarget = (ICommandTarget)svc.GetService(typeof(ICommandTarget)) ?? NullTarget.Instance;
					}
					return _commandTarget;
				}
			}

			private ReportLoader Loader
			{
				get
				{
					// The direct cast throws InvalidCastException if _loader is some other type; a
					// null _loader gives null.
					return (ReportLoader)_designer._loader;
				}
			}

			#endregion Private
		}
	}
}
