/*
 * Routes menu and keyboard commands of a section-report design surface to the handlers that edit
 * the report: z-order, clipboard, deletion, alignment, spacing, borders, fonts, colors, grid
 * snapping, sections, layout files, zoom and selection cycling. InitializeHandlersMap, called once
 * from the constructor, registers with the base processor an execute delegate for each command and
 * a state pair giving its enabled flag and its checked or current value. Most edits run inside a
 * DesignerTransaction and wrap each change in IComponentChangeService
 * OnComponentChanging/OnComponentChanged calls so change listeners see them. Many edits first
 * consult the optional EUD service, whose ref flag can veto the change. A multi-selection adapter
 * reads and writes shared property values, and a nested helper keeps nudge snap lines painted for
 * a delay before ending the move.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Linq;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using TextAlignment = GrapeCity.ActiveReports.Drawing.TextAlignment;
using VerticalTextAlignment = GrapeCity.ActiveReports.Drawing.VerticalTextAlignment;

namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	using SectionType = GrapeCity.ActiveReports.Document.Section.SectionType;
	using PastePlacement = GrapeCity.ActiveReports.Design.Win.Internal.PasteLayout;
	/// <summary>
	/// Handles Report Designer specific commands. Use <see cref="ReportDesigner.ReportDesigner.CommandProcessor"/> to get instance of it.
	/// </summary>
	internal sealed class ReportDesignerCommandProcessor : StandardCommandProcessor
	{
		/// <summary>
		/// Pairs a Border sub-property name with the value to write. Both write-only setters store
		/// into Object, so the value assigned last is the one SetBorders writes, through
		/// TypeDescriptor, to the property named by PropName.
		/// </summary>
		private struct BorderSettings
		{
			/// <summary>
			/// Must match a property name on the control's Border object, such as TopStyle or
			/// LeftColor; otherwise the descriptor lookup in SetBorders finds no property.
			/// </summary>
			public string PropName;
			public Object Object;

			public BorderLineStyle BorderLineStyle
			{
				set
				{
					Object = value;
				}
			}

			public Color BorderColor
			{
				set
				{
					Object = value;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportDesignerCommandProcessor"/> class 
		/// for the specified <see cref="ReportDesigner.ReportDesigner"/> instance.
		/// </summary>
		/// <param name="designer">The instance of <see cref="ReportDesigner.ReportDesigner"/> class.</param>
		public ReportDesignerCommandProcessor(ReportDesigner.ReportDesigner designer)
		{
			// The designer is stored first because the nudge helper and the multi-selection
			// adapter are built from its surface view and selection service, and the handler map
			// registered last reads all three fields.
			_designer = designer;
			_nudgeHelper = new NudgeSelectionHelper(_designer.DesignerSurfaceView);
			_multiSelectedControlsAdapter = new MultiSelectedControlsAdapter(_designer.SelectionSevice);
			InitializeHandlersMap();
		}	// c'tor

		internal void SetNudgeHelperBehavior(NudgeSelectionInterceptBehavior behavior)
		{
			// Stores the behavior whose capture state NudgeSelection checks. A mouse-down on it
			// resets the nudge helper, which stops the snap-line timer and ends any move left open
			// by the last arrow-key nudge.
			if (behavior == null)
				throw new ArgumentNullException("behavior");
			_nudgeSelectionInterceptor = behavior;
			_nudgeSelectionInterceptor.MouseDown += (s, e)=>_nudgeHelper.Reset();
		}

		/// <summary>
		/// Applies one z-order change to a single control; ToggleZOrder calls it between the change
		/// notifications for that control's section.
		/// </summary>
		private delegate void ToggleZOrderAction(ARControl control);

		#region Command handlers

		/// <summary>
		/// Initializes CommandProcessor internal handlers map that is used by <see cref="ExecuteMenuCommand"/> method to update 
		/// state of Report Designer and/or its components.
		/// </summary>
		private void InitializeHandlersMap()
		{
			// command execution handlers
			AddMenuCommandHandler(
				StandardCommands.BringToFront,
				(Action<object>)(arg => BringToFront())
				);
			// Execute handlers receive the command argument as object and most ignore it. Those
			// that use it convert with 'as', which turns a wrong type into null, or with a direct
			// cast, which throws.
			AddMenuCommandHandler(
				StandardCommands.SendToBack,
				(Action<object>)(arg => SendToBack())
				);
			AddMenuCommandHandler(
				StandardCommands.SelectAll, 
				(Action<object>)(arg => SelectAll())
				);
			AddMenuCommandHandler(
				StandardCommands.Cut, 
				(Action<object>)(arg => EditCut())
				);
			AddMenuCommandHandler(
				StandardCommands.Copy, 
				(Action<object>)(arg => EditCopy())
				);
			AddMenuCommandHandler(
				StandardCommands.Paste, 
				(Action<object>)(arg => OnPaste())
				);
			AddMenuCommandHandler(
				StandardCommands.Delete, 
				(Action<object>)(arg => EditDelete())
				);
			// Align to grid moves each selected item onto the grid, and size to grid also snaps
			// its far edge; both return early while controls are locked.
			AddMenuCommandHandler(
				StandardCommands.AlignToGrid, 
				(Action<object>)(arg => RaiseAlignToGrid())
				);
			AddMenuCommandHandler(
				StandardCommands.SizeToGrid, 
				(Action<object>)(arg => SizeToGrid())
				);
			// Align commands line up every other selected control with the primary selection. As
			// registered here, DesignerAction Middle pairs with horizontal centers and Center
			// pairs with vertical centers.
			AddMenuCommandHandler(
				StandardCommands.AlignLeft, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatAlignLeft))
				);
			AddMenuCommandHandler(
				StandardCommands.AlignRight, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatAlignRight))
				);
			AddMenuCommandHandler(
				StandardCommands.AlignTop, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatAlignTop))
				);
			AddMenuCommandHandler(
				StandardCommands.AlignBottom, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatAlignBottom))
				);
			AddMenuCommandHandler(
				StandardCommands.AlignHorizontalCenters, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatAlignMiddle))
				);
			AddMenuCommandHandler(
				StandardCommands.AlignVerticalCenters, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatAlignCenter))
				);
			AddMenuCommandHandler(
				StandardCommands.SizeToControlWidth, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatSizeSameWidth))
				);
			AddMenuCommandHandler(
				StandardCommands.SizeToControlHeight, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatSizeSameHeight))
				);
			AddMenuCommandHandler(
				StandardCommands.SizeToControl, 
				(Action<object>)(arg => AlignSizeControls(DesignerAction.FormatSizeBoth))
				);
			// All spacing and centering commands go through SpaceControls, which handles each one
			// in a single transaction.
			AddMenuCommandHandler(
				StandardCommands.HorizSpaceMakeEqual, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatSpaceEquallyHorizontal))
				);
			AddMenuCommandHandler(
				StandardCommands.HorizSpaceIncrease, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatSpaceIncreaseHorizontal))
				);
			AddMenuCommandHandler(
				StandardCommands.HorizSpaceDecrease, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatSpaceDecreaseHorizontal))
				);
			AddMenuCommandHandler(
				StandardCommands.HorizSpaceConcatenate, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatSpaceRemoveHorizontal))
				);
			AddMenuCommandHandler(
				StandardCommands.VertSpaceMakeEqual, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatSpaceEquallyVertical))
				);
			AddMenuCommandHandler(
				StandardCommands.VertSpaceIncrease, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatSpaceIncreaseVertical))
				);
			AddMenuCommandHandler(
				StandardCommands.VertSpaceDecrease, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatSpaceDecreaseVertical))
				);
			AddMenuCommandHandler(
				StandardCommands.VertSpaceConcatenate, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatSpaceRemoveVertical))
				);
			AddMenuCommandHandler(
				StandardCommands.CenterHorizontally, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatCenterHorizontally))
				);
			AddMenuCommandHandler(
				StandardCommands.CenterVertically, 
				(Action<object>)(arg => SpaceControls(DesignerAction.FormatCenterVertically))
				);
			// Lock controls is a toggle; its checked state, registered below, reads the designer's
			// LockControls flag.
			AddMenuCommandHandler(StandardCommands.LockControls, (Action<object>)(arg => LockControls()));
			AddMenuCommandHandler(
				ARMenuCommands.EditOle, 
				(Action<object>)(arg => OnOleEdit())
				);
			AddMenuCommandHandler(
				ARMenuCommands.FormatBorder, 
				(Action<object>)(arg => FormatBorder())
				);
			// A boxed Color becomes a Color? value; any other argument becomes null, and
			// SetBorderColor then does nothing.
			AddMenuCommandHandler(
				ARMenuCommands.BorderColor, 
				(Action<object>)(arg => SetBorderColor(arg as Color?))
				);
			AddMenuCommandHandler(
				ARMenuCommands.NoBorder, 
				(Action<object>)(arg => NoBorder())
				);
			AddMenuCommandHandler(
				ARMenuCommands.TopBorder, 
				(Action<object>)(arg => TopBorder())
				);
			AddMenuCommandHandler(
				ARMenuCommands.BottomBorder, 
				(Action<object>)(arg => BottomBorder())
				);
			AddMenuCommandHandler(
				ARMenuCommands.LeftBorder, 
				(Action<object>)(arg => LeftBorder())
				);
			AddMenuCommandHandler(
				ARMenuCommands.RightBorder, 
				(Action<object>)(arg => RightBorder())
				);
			AddMenuCommandHandler(
				ARMenuCommands.BordersAll, 
				(Action<object>)(arg => BordersAll())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ReorderGroups, 
				(Action<object>)(arg => OpenReorderGroupsDlg())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ReportSaveLayout, 
				(Action<object>)(arg => ReportSaveLayout())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ReportLoadLayout, 
				(Action<object>)(arg => ReportLoadLayout())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ReportEditDataSource, 
				(Action<object>)(arg => ReportEditDataSource())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ReportEditSettings, 
				(Action<object>)(arg => ReportEditSettings())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ReportWizard, 
				(Action<object>)(arg => ReportEditWizard())
				);
			// Each font style command passes one FontStyle flag to SetFontStyle, which hands it to
			// the multi-selection adapter inside a transaction.
			AddMenuCommandHandler(
				ARMenuCommands.Bold, 
				(Action<object>)(arg => SetFontStyle(FontStyle.Bold))
				);
			AddMenuCommandHandler(
				ARMenuCommands.Italic, 
				(Action<object>)(arg => SetFontStyle(FontStyle.Italic))
				);
			AddMenuCommandHandler(
				ARMenuCommands.Underline, 
				(Action<object>)(arg => SetFontStyle(FontStyle.Underline))
				);
			AddMenuCommandHandler(
				ARMenuCommands.LeftJustify, 
				(Action<object>)(arg => SetAlignment(TextAlignment.Left))
				);
			AddMenuCommandHandler(
				ARMenuCommands.RightJustify,
				(Action<object>)(arg => SetAlignment(TextAlignment.Right))
				);
			AddMenuCommandHandler(
				ARMenuCommands.CenterJustify, 
				(Action<object>)(arg => SetAlignment(TextAlignment.Center))
				);
			AddMenuCommandHandler(
				ARMenuCommands.FullJustify, 
				(Action<object>)(arg => SetAlignment(TextAlignment.Justify))
				);
			AddMenuCommandHandler(
				ARMenuCommands.TopJustify, 
				(Action<object>)(arg => SetVerticalAlignment(VerticalTextAlignment.Top))
				);
			AddMenuCommandHandler(
				ARMenuCommands.MiddleJustify, 
				(Action<object>)(arg => SetVerticalAlignment(VerticalTextAlignment.Middle))
				);
			AddMenuCommandHandler(
				ARMenuCommands.BottomJustify, 
				(Action<object>)(arg => SetVerticalAlignment(VerticalTextAlignment.Bottom))
				);
			// A GridMode argument sets the mode directly; any other argument cycles the mode (see
			// SetGridMode).
			AddMenuCommandHandler(
				ARMenuCommands.GridMode,
				(Action<object>)(arg => SetGridMode(arg))
				);
			// These toggles change static grid settings rather than report properties, so no
			// transaction is opened and the dirty flag is not set.
			AddMenuCommandHandler(
				ARMenuCommands.ToggleViewGrid, 
				(Action<object>)(arg => GridSettings2.DrawGrid = !GridSettings2.DrawGrid)
				);
			// XOR flips only the DimHelperLines bit and leaves the snap bits of LayoutMode
			// unchanged.
			AddMenuCommandHandler(
				ARMenuCommands.ToggleDimensionLines, 
				(Action<object>)(arg => GridSettings2.LayoutMode ^= LayoutMode.DimHelperLines)
				);
			AddMenuCommandHandler(
				ARMenuCommands.ToggleSnapToGrid, 
				(Action<object>)(arg => GridSettings2.LayoutMode ^= LayoutMode.SnapGrid)
				);
			AddMenuCommandHandler(
				ARMenuCommands.ToggleSnapToLines, 
				(Action<object>)(arg => GridSettings2.LayoutMode ^= LayoutMode.SnapLines)
				);
			AddMenuCommandHandler(
				ARMenuCommands.InsertReportHF,
				(Action<object>)(arg => InsertReportHF())
				);
			AddMenuCommandHandler(
				ARMenuCommands.InsertGroupHF,
				(Action<object>)(arg => InsertGroupHF())
				);
			AddMenuCommandHandler(
				ARMenuCommands.InsertPageHF,
				(Action<object>)(arg => InsertPageHF())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ZoomOut,
				(Action<object>)(arg => OnZoomOut())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ZoomIn,
				(Action<object>)(arg => OnZoomIn())
				);
			AddMenuCommandHandler(
				ARMenuCommands.ZoomValue,
				(Action<object>)(arg =>
				{
					// The scale starts at 1 and is applied only when ZoomHelper.SetScaleFactor
					// accepts the string argument, so an entry it rejects leaves the zoom
					// unchanged.
					var scale = 1.0f;
					if (ZoomHelper.SetScaleFactor((string)arg, ref scale))
						_designer.Zoom = scale;
				})
				);
			AddMenuCommandHandler(
				ARMenuCommands.ZoomActual,
				(Action<object>)(arg => _designer.Zoom = 1.0f)
				);
			// Font size and name arrive as strings; a non-string argument is passed on as null.
			AddMenuCommandHandler(
				ARMenuCommands.FontSize,
				(Action<object>)(arg => SetFontSize(arg as string))
				);
			AddMenuCommandHandler(
				ARMenuCommands.FontName,
				(Action<object>)(arg => SetFontName(arg as string))
				);
			AddMenuCommandHandler(
				ARMenuCommands.ForeColor,
				(Action<object>)(arg => SetForeColor(arg as Color?))
				);
			AddMenuCommandHandler(
				ARMenuCommands.BackColor,
				(Action<object>)(arg => SetBackColor(arg as Color?))
				);
			AddMenuCommandHandler(
				ARMenuCommands.ClassName,
				(Action<object>)(arg => SetClassName(arg as string))
				);
			AddMenuCommandHandler(
				MenuCommands.KeySelectNext,
				(Action<object>)(arg => SelectNext())
				);
			AddMenuCommandHandler(
				MenuCommands.KeySelectPrevious,
				(Action<object>)(arg => SelectPrevious())
				);

			AddMenuCommandHandler(
				ARMenuCommands.MouseModeSelect,
				(Action<object>)(arg => _designer.MouseMode = MouseMode.Select)
				);

			AddMenuCommandHandler(
				ARMenuCommands.MouseModePan,
				(Action<object>)(arg => _designer.MouseMode = MouseMode.Pan)
				);

			// Arrow and Tab commands carry the pressed Keys value, modifiers included; the
			// unboxing cast throws if the argument is not a Keys value.
			AddMenuCommandHandler(
				ARMenuCommands.ArrowKey,
				(Action<object>)(arg => NudgeSelection((Keys)arg))
				);
			AddMenuCommandHandler(
				ARMenuCommands.ChangeSelection,
				(Action<object>)(arg => ChangeSelection((Keys)arg))
				);
			AddMenuCommandHandler(
				ARMenuCommands.ToggleEditMode,
				(Action<object>)(arg => TryEnterEditMode())
				);

			// multipleSelected means at least two selected controls while controls are unlocked,
			// because IsMultiControlsSelected tests for more than the given count.
			Func<bool> multipleSelected = () => IsMultiControlsSelected(1);
			// Layout save and load are enabled on the designer tab or while the RTF editor is
			// active.
			Func<bool> reportViewActive = () => _designer.DesignerTabActive || _designer.IsRTFEditorActive;

			// command state handlers
			AddStateHandler(
				StandardCommands.BringToFront, 
				_designer.CanEditZOrder, 
				ConstantFunc(false)
				);
			// Each state handler takes an enabled function and a second function that supplies the
			// checked state or current value; ConstantFunc(false) gives a constant false for that
			// second value.
			AddStateHandler(
				StandardCommands.SendToBack, 
				_designer.CanEditZOrder, 
				ConstantFunc(false)
				);
			// Delete is enabled by CanEditDelete, which rejects a lone Detail section and a lone
			// report selection.
			AddStateHandler(
				StandardCommands.Delete, 
				CanEditDelete, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.Cut, 
				CanEditCopy, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.Copy, 
				CanEditCopy, 
				ConstantFunc(false)
				);
			// Paste enablement depends on clipboard contents; the target section is checked only
			// when SerializationManager.HasCSCInClipboard reports true.
			AddStateHandler(
				StandardCommands.Paste, 
				CanEditPaste, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.SelectAll, 
				CanSelectAll, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.AlignToGrid, 
				IsSnapToGridActionsAllowed, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.SizeToGrid, 
				IsSnapToGridActionsAllowed, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.AlignLeft, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.AlignRight, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.AlignTop, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.AlignBottom, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.AlignHorizontalCenters, 
				multipleSelected,
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.AlignVerticalCenters, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.SizeToControlWidth, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.SizeToControlHeight, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.SizeToControl, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.HorizSpaceDecrease,
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.VertSpaceDecrease,
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.HorizSpaceIncrease, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.VertSpaceIncrease, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.HorizSpaceConcatenate, 
				multipleSelected, 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.VertSpaceConcatenate, 
				multipleSelected, 
				ConstantFunc(false)
				);
			// Make-equal spacing needs at least three controls, matching the early return in
			// SpaceControls, because the outer two stay fixed and only the inner ones move.
			AddStateHandler(
				StandardCommands.HorizSpaceMakeEqual,
				() => IsMultiControlsSelected(2), 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.VertSpaceMakeEqual,
				() => IsMultiControlsSelected(2),
				ConstantFunc(false)
				);
			// Centering also works on a single control, so any selected control enables it while
			// controls are unlocked.
			AddStateHandler(
				StandardCommands.CenterHorizontally,
				() => IsMultiControlsSelected(0), 
				ConstantFunc(false)
				);
			AddStateHandler(
				StandardCommands.CenterVertically, 
				() => IsMultiControlsSelected(0),
				ConstantFunc(false)
				);
			// Always enabled; the checked value mirrors the lock flag that LockControls toggles.
			AddStateHandler(StandardCommands.LockControls, ConstantFunc(true), () => _designer.LockControls);
			AddStateHandler(
				ARMenuCommands.EditOle, 
				_designer.CanEditOleObject, 
				ConstantFunc(false)
				);
			// All border commands share IsFormatBorderEnabled, so a single unsupported control in
			// the selection disables every one of them.
			AddStateHandler(
				ARMenuCommands.FormatBorder, 
				IsFormatBorderEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.BorderColor, 
				IsFormatBorderEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.NoBorder, 
				IsFormatBorderEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.TopBorder, 
				IsFormatBorderEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.BottomBorder, 
				IsFormatBorderEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.LeftBorder, 
				IsFormatBorderEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.RightBorder, 
				IsFormatBorderEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.BordersAll, 
				IsFormatBorderEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ReorderGroups, 
				IsReorderGroupsEnabled, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ReportSaveLayout, 
				reportViewActive, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ReportLoadLayout, 
				reportViewActive,
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ReportEditDataSource, 
				ConstantFunc(true), 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ReportEditSettings, 
				ConstantFunc(true), 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ReportWizard,
				ConstantFunc(true), 
				ConstantFunc(false)
				);

			// Bold, italic and underline are enabled when the Font property is available on the
			// selection, and checked when the adapter's style contains the flag.
			AddStateHandler(
				ARMenuCommands.Bold, 
				() => IsFontEnabled(FontStyle.Bold), 
				() => IsFontStyleEqual(FontStyle.Bold)
				);
			AddStateHandler(
				ARMenuCommands.Italic, 
				() => IsFontEnabled(FontStyle.Italic), 
				() => IsFontStyleEqual(FontStyle.Italic)
				);
			AddStateHandler(
				ARMenuCommands.Underline, 
				() => IsFontEnabled(FontStyle.Underline), 
				() => IsFontStyleEqual(FontStyle.Underline)
				);
			AddStateHandler(
				ARMenuCommands.LeftJustify, 
				() => IsAlignmentEnabled(TextAlignment.Left), 
				() => IsAlignmentEqual(TextAlignment.Left)
				);
			AddStateHandler(
				ARMenuCommands.RightJustify, 
				() => IsAlignmentEnabled(TextAlignment.Right), 
				() => IsAlignmentEqual(TextAlignment.Right)
				);
			AddStateHandler(
				ARMenuCommands.CenterJustify, 
				() => IsAlignmentEnabled(TextAlignment.Center), 
				() => IsAlignmentEqual(TextAlignment.Center)
				);
			AddStateHandler(
				ARMenuCommands.FullJustify, 
				() => IsAlignmentEnabled(TextAlignment.Justify), 
				() => IsAlignmentEqual(TextAlignment.Justify)
				);
			// Vertical alignment commands are disabled while a control is in edit mode, as
			// IsVerticalAlignmentEnabled requires.
			AddStateHandler(
				ARMenuCommands.TopJustify,
				IsVerticalAlignmentEnabled, 
				() => IsVerticalAlignmentEqual(VerticalTextAlignment.Top)
				);
			AddStateHandler(
				ARMenuCommands.MiddleJustify, 
				IsVerticalAlignmentEnabled, 
				() => IsVerticalAlignmentEqual(VerticalTextAlignment.Middle)
				);
			AddStateHandler(
				ARMenuCommands.BottomJustify, 
				IsVerticalAlignmentEnabled, 
				() => IsVerticalAlignmentEqual(VerticalTextAlignment.Bottom)
				);
			// This generic overload reports the current GridMode value instead of a checked flag.
			AddStateHandler<GridMode>(
				ARMenuCommands.GridMode,
				ConstantFunc(true),
				() => GridSettings2.GridMode
				);
			AddStateHandler(
				ARMenuCommands.ToggleViewGrid, 
				ConstantFunc(true),
				() => GridSettings2.DrawGrid
				);
			AddStateHandler(
				ARMenuCommands.ToggleDimensionLines, 
				ConstantFunc(true), 
				() => GridSettings2.ShowDimensionLines
				);
			AddStateHandler(
				ARMenuCommands.ToggleSnapToGrid, 
				ConstantFunc(true), 
				() => GridSettings2.SnapGrid
				);
			AddStateHandler(
				ARMenuCommands.ToggleSnapToLines, 
				ConstantFunc(true), 
				() => GridSettings2.SnapLines
				);
			AddStateHandler(
				ARMenuCommands.InsertReportHF, 
				_designer.CanInsertReportHF, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.InsertGroupHF,
				ConstantFunc(true), 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.InsertPageHF, 
				_designer.CanInsertPageHF, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ZoomOut, 
				_designer.CanZoomOut, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ZoomIn, 
				_designer.CanZoomIn, 
				ConstantFunc(false)
				);
			AddStateHandler(
				ARMenuCommands.ZoomActual, 
				_designer.CanZoomActual, 
				ConstantFunc(false)
				);
			// Zoom value reports the designer's zoom as a percentage through
			// ZoomHelper.FloatToPercent.
			AddStateHandler(
				ARMenuCommands.ZoomValue, 
				ConstantFunc(true),
				() => ZoomHelper.FloatToPercent(_designer.Zoom)
				);
			// These four rich-text commands are registered as permanently disabled and unchecked
			// in this processor.
			AddStateHandler(ARMenuCommands.InsertField, ConstantFunc(false), ConstantFunc(false));
			AddStateHandler(ARMenuCommands.Bullets, ConstantFunc(false), ConstantFunc(false));
			AddStateHandler(ARMenuCommands.Indent, ConstantFunc(false), ConstantFunc(false));
			AddStateHandler(ARMenuCommands.Outdent, ConstantFunc(false), ConstantFunc(false));
			// Font size and name are enabled when the adapter accepts its own current value for
			// the Font property, and that value is reported as the command state.
			AddStateHandler(
				ARMenuCommands.FontSize, 
				() => IsFontEnabled(_multiSelectedControlsAdapter.FontSize), 
				() => _multiSelectedControlsAdapter.FontSize
				);
			AddStateHandler(
				ARMenuCommands.FontName,
				() => IsFontEnabled(_multiSelectedControlsAdapter.FontName), 
				() => _multiSelectedControlsAdapter.FontName
				);
			// Color and class name commands require the selected controls to have the named
			// property, as judged by EnsureControlsHasProperty.
			AddStateHandler(
				ARMenuCommands.ForeColor,
				() => _multiSelectedControlsAdapter.EnsureControlsHasProperty("ForeColor"), 
				() => _multiSelectedControlsAdapter.ForeColor
				);
			AddStateHandler(
				ARMenuCommands.BackColor,
				() => _multiSelectedControlsAdapter.EnsureControlsHasProperty("BackColor"), 
				() => _multiSelectedControlsAdapter.BackColor
				);
			AddStateHandler(
				ARMenuCommands.ClassName,
				() => _multiSelectedControlsAdapter.EnsureControlsHasProperty("ClassName"), 
				() => _multiSelectedControlsAdapter.ClassName
				);
			AddStateHandler(MenuCommands.KeySelectNext, ConstantFunc(true), ConstantFunc(false));
			AddStateHandler(MenuCommands.KeySelectPrevious, ConstantFunc(true), ConstantFunc(false));
			AddStateHandler(
				ARMenuCommands.MouseModeSelect,
				ConstantFunc(true),
				() => _designer.MouseMode == MouseMode.Select
				);
			AddStateHandler(
				ARMenuCommands.MouseModePan,
				ConstantFunc(true),
				() => _designer.MouseMode == MouseMode.Pan
				);

			// Undo and redo use the overload that also takes an enabled check, and they are
			// registered again below as state handlers built on the same counts, with no checked
			// state.
			AddMenuCommandHandler(
				StandardCommands.Undo, 
				(Action<object>)(arg => _designer.UndoManager.Undo()),
				() => _designer.UndoManager.UndoCount > 0
				);
			AddMenuCommandHandler(
				StandardCommands.Redo, 
				(Action<object>)(arg => _designer.UndoManager.Redo()),
				() => _designer.UndoManager.RedoCount > 0
				);
			AddStateHandler(
				StandardCommands.Undo, 
				() => _designer.UndoManager.UndoCount != 0,
				() => false
				);

			AddStateHandler(
				StandardCommands.Redo, 
				() => _designer.UndoManager.RedoCount != 0,
				() => false
				);

			// When VSHosted, separate dialog commands are registered for fore and back color. Each
			// shows a chooser seeded with the current color before anything is applied.
			if (_designer.VSHosted)
			{
				// Don't hard set the forecolor and back colors
				// Instead route it through the ShowColorDlg

				AddMenuCommandHandler(
					ARMenuCommands.ForeColorDlg,
					(Action<object>)ShowForeColorDlg
					);

				AddMenuCommandHandler(
					ARMenuCommands.BackColorDlg,
					(Action<object>)ShowBackColorDlg
					);

				AddStateHandler(
					ARMenuCommands.ForeColorDlg,
					() => _multiSelectedControlsAdapter.EnsureControlsHasProperty("ForeColor"),
					() => _multiSelectedControlsAdapter.ForeColor
					);

				AddStateHandler(
					ARMenuCommands.BackColorDlg,
					() => _multiSelectedControlsAdapter.EnsureControlsHasProperty("BackColor"),
					() => _multiSelectedControlsAdapter.BackColor
					);
			}
		}	// method InitializeHandlersMap

		#endregion

		#region Color Dialog

		private void ShowForeColorDlg(object s)
		{
			// The chooser is seeded with the selection's current fore color and its Color is read
			// back; Color.Empty means nothing was chosen, and the controls stay untouched.
			Color c = new ColorChooser(_designer.Host)
				{
					Color = _multiSelectedControlsAdapter.ForeColor
				}.Color;

			if (c != Color.Empty)
				SetForeColor(c);
		}

		private void ShowBackColorDlg(object s)
		{
			// Same flow as ShowForeColorDlg, using the back color.
			Color c = new ColorChooser(_designer.Host)
				{
					Color = _multiSelectedControlsAdapter.BackColor
				}.Color;

			if (c != Color.Empty)
				SetBackColor(c);
		}

		#endregion

		#region Extract Design Controls

		// Get set of selected controls
		private ARControl[] GetSelectedControls()
		{
			// Selected components that are not controls, such as sections, the report, fields or
			// parameters, are filtered out; the array may be empty but is never null.
			return _designer.SelectionSevice.GetSelectedComponents().OfType<ARControl>().ToArray();
		}	// method GetSelectedControls

		/// <summary>
		/// Tries to enter edit mode if RTF is available.
		/// </summary>
		/// <returns>False if RTF is unavailable for selected control.</returns>
		private bool TryEnterEditMode()
		{
			// Asks the designer to open an editor for the selection and reports whether one is now
			// active; the registered command handler discards the returned value.
			_designer.OpenEditMode();
			return _designer.HasEditModeControl;
		}	// method TryEnterEditMode

		#endregion	// region Control Extraction

		#region Command execution methods

		private void BringToFront()
		{
			ToggleZOrder(control => control.BringToFront());
		}	// method BringToFront

		private void SendToBack()
		{
			ToggleZOrder(control => control.SendToBack());
		}	// method SendToBack

		#region ToggleZOrder Helper method

		// Move control forward or back in the ZOrder
		private void ToggleZOrder(ToggleZOrderAction toggle)
		{
			// The Controls descriptor of Section is fetched once so each affected section can be
			// reported as changing and changed around the reorder. If either the service or the
			// descriptor is missing, the toggle still runs without notifications.
			PropertyDescriptor prop = TypeDescriptor.GetProperties(typeof(Section))["Controls"];
			IComponentChangeService changeService = _designer.Host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			ICollection selComponents = _designer.SelectionSevice.GetSelectedComponents();
			// doOperation is declared outside the loop and passed by ref to each EUD call; its
			// value after the last control decides whether OnLayoutChanged is raised.
			bool doOperation = true;
			foreach (object comp in selComponents)
			{
				ARControl component = comp as ARControl;
				if (component != null)
				{
					// The parent is not read from the control; every section is scanned, and the
					// section that contains the control gets its own transaction.
					foreach (Section section in _designer.Report.Sections)
					{
						if (section.Controls.Contains(component))
						{
							if (_designer.EUDService != null)
								_designer.EUDService.OnLayoutChanging(LayoutChangeType.ControlZOrder, SelectionType.Control, component.Name, null, null, null, null, ref doOperation);
							if (doOperation)
							{
								// Each control's change gets its own transaction and commit, so
								// reordering several controls produces one transaction per
								// control.
								DesignerTransaction trans = _designer.Host.CreateTransaction(CommonResources.BringToFront);
								using (trans)
								{
									// this has to be decorated by changing component events for collection
									if (changeService != null && prop != null)
										changeService.OnComponentChanging(section, prop);

									toggle(component);

									if (changeService != null && prop != null)
										changeService.OnComponentChanged(section, prop, null, null);

									trans.Commit();
								}
							}
						}
					}
					// Cross-section controls also force InvalidateLayout on the surface view after
					// their z-order changes.
					if (component is CrossSectionControl && doOperation)
						_designer.DesignerSurfaceView.InvalidateLayout();
				}
			}
			if (_designer.EUDService != null && doOperation)
				_designer.EUDService.OnLayoutChanged(LayoutChangeType.ControlZOrder);
		}	// method ToggleZOrder

		#endregion

		// Show the OLE editor
		private void OnOleEdit()
		{
			// Acts only when the primary selection is an OLE object that reports CanEdit and a
			// surface view exists to host the editor; otherwise the command does nothing.
			OleObject ole = _designer.SelectionSevice.PrimarySelection as OleObject;
			if (ole != null)
			{
				if (ole.CanEdit)
				{
					if(_designer.DesignerSurfaceView != null)
						ole.Edit(_designer.DesignerSurfaceView);
				}
			}
		}	// method OnOleEdit

		// Select all controls on section/section's controls on controls
		private void SelectAll()
		{
			// The primary selection decides the scope. A section selects its own controls, and a
			// control selects all controls of its parent section; other selections, and sections
			// with no controls, leave the selection unchanged.
			if(_designer.SelectionSevice.PrimarySelection is ARControl || _designer.SelectionSevice.PrimarySelection is Section)
			{
				Section section = _designer.SelectionSevice.PrimarySelection as Section;
				if(section == null)
					section = (_designer.SelectionSevice.PrimarySelection as ARControl).Parent as Section;
				if(section != null && section.Controls.Count > 0)
					_designer.SelectionSevice.SetSelectedComponents(section.Controls, SelectionTypes.Replace);
			}
		}	// method SelectAll

		// Bring up the Format>Border dialog
		private void FormatBorder()
		{
			// The border dialog is shown through IUIService; without that service the command does
			// nothing.
			IUIService uiSvc = _designer.GetService(typeof(IUIService)) as IUIService;

			if (uiSvc == null)
				return;

			// The dialog receives the host, the undo manager and the selected controls, and is
			// disposed after it closes; nothing is applied here afterwards.
			using (FormatBorderDialog fbd = new FormatBorderDialog(_designer.Host, _designer.UndoManager, GetSelectedControls()))
				uiSvc.ShowDialog(fbd);
		}	// method FormatBorder

		private void NoBorder()
		{
			// Clears all four border sides in one SetBorders call, so the change forms a single
			// transaction.
			SetBorders(
				new BorderSettings()
				{
					PropName = "TopStyle",
					BorderLineStyle = BorderLineStyle.None
				},
				new BorderSettings()
				{
					PropName = "BottomStyle",
					BorderLineStyle = BorderLineStyle.None
				},
				new BorderSettings()
				{
					PropName = "LeftStyle",
					BorderLineStyle = BorderLineStyle.None
				},
				new BorderSettings()
				{
					PropName = "RightStyle",
					BorderLineStyle = BorderLineStyle.None
				}
				);
		}	// method NoBorder

		private void TopBorder()
		{
			// Sets only the top style to Solid; the other sides keep their current style.
			SetBorders(
				new BorderSettings()
				{
					PropName = "TopStyle",
					BorderLineStyle = BorderLineStyle.Solid
				}
				);
		}	// method TopBorder

		private void BottomBorder()
		{
			SetBorders(
				new BorderSettings()
				{
					PropName = "BottomStyle",
					BorderLineStyle = BorderLineStyle.Solid
				}
				);
		}	// method BottomBorder

		private void LeftBorder()
		{
			SetBorders(
				new BorderSettings()
				{
					PropName = "LeftStyle",
					BorderLineStyle = BorderLineStyle.Solid
				}
				);
		}	// method LeftBorder

		private void RightBorder()
		{
			SetBorders(
				new BorderSettings()
					{
						PropName = "RightStyle",
						BorderLineStyle = BorderLineStyle.Solid
					}
				);
		}	// method RightBorder

		private void BordersAll()
		{
			// Sets all four sides to Solid in one transaction; border colors are not touched.
			SetBorders(
				new BorderSettings()
				{
					PropName = "TopStyle",
					BorderLineStyle = BorderLineStyle.Solid
				},
				new BorderSettings()
				{
					PropName = "BottomStyle",
					BorderLineStyle = BorderLineStyle.Solid
				},
				new BorderSettings()
				{
					PropName = "LeftStyle",
					BorderLineStyle = BorderLineStyle.Solid
				},
				new BorderSettings()
				{
					PropName = "RightStyle",
					BorderLineStyle = BorderLineStyle.Solid
				}
				);
		}	// method BordersAll

		private void SetBorderColor(Color? color)
		{
			// A null value, which comes from a non-Color command argument, makes the command a
			// no-op.
			if (!color.HasValue)
				return;

			SetBorders(
				new BorderSettings()
				{
					PropName = "TopColor",
					BorderColor = color.Value
				},
				new BorderSettings()
				{
					PropName = "BottomColor",
					BorderColor = color.Value
				},
				new BorderSettings()
				{
					PropName = "LeftColor",
					BorderColor = color.Value
				},
				new BorderSettings()
				{
					PropName = "RightColor",
					BorderColor = color.Value
				}
				);
		}	// method SetBorderColor

		// Set properties/Parameter for all selected controls
		private void SetBorders(params BorderSettings[] properties)
		{
			// Returning early on an empty selection means no empty transaction is created.
			ARControl[] selControls = GetSelectedControls();

			if (selControls.Length == 0)
				return;

			// The service is cast directly and used without a null check, so the host must provide
			// it.
			IComponentChangeService changeService = (IComponentChangeService)_designer.Host.GetService(typeof(IComponentChangeService));

			using (DesignerTransaction trans = _designer.Host.CreateTransaction(CommonResources.BorderTransaction))
			{
				// Change events are raised for the control's Border property as a whole, while
				// each setting is written on the Border object through that object's own property
				// descriptors.
				PropertyDescriptor prop = TypeDescriptor.GetProperties(typeof(ARControl))["Border"];

				foreach (ARControl control in selControls)
				{
					changeService.OnComponentChanging(control, prop);
					PropertyDescriptorCollection borderProperties = TypeDescriptor.GetProperties(control.Border);

					// Settings are applied in argument order, and each name must exist on the
					// Border type.
					foreach (BorderSettings prptyInfo in properties)
						borderProperties[prptyInfo.PropName].SetValue(control.Border, prptyInfo.Object);

					// The Border object is passed as the new value, with null as the old value.
					changeService.OnComponentChanged(control, prop, null, control.Border);
				}

				trans.Commit();
			}
		}	// method Set Borders

		/// <summary>
		/// Nudge selection using Arrow keys
		/// </summary>
		/// <param name="keyData">State of the keys when the arrow key was pressed</param>
		// ReSharper disable once FunctionComplexityOverflow
		private bool NudgeSelection(Keys keyData)
		{
			// Locked controls and an active intercept capture both consume the key, returning
			// true, without moving anything.
			if (_designer.LockControls)
				return true;

			if (_nudgeSelectionInterceptor != null && _nudgeSelectionInterceptor.Group.IsCaptured(null))
				return true;

			// Ctrl with an arrow key turns off snapping; so does having neither snap lines nor the
			// snap grid enabled.
			bool multiselect = (keyData & Keys.Control) != 0;
			bool ignoreSnapLines = (!(GridSettings2.SnapLines || GridSettings2.SnapGrid)) || multiselect;
			// HitMove moves the whole item by default; holding Shift switches to resizing below.
			HitTestPoints hitTestPoints = HitTestPoints.HitMove;
			HitTestPoints hitTestPointsLine = HitTestPoints.HitMove;

			SizeF delta = SizeF.Empty;

			// The delta is one step in the arrow's direction, and MoveByStep on the surface
			// decides how far a step goes. Any other key leaves the delta empty.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Right:
					delta = new SizeF(1, 0);
					break;
				case Keys.Left:
					delta = new SizeF(-1, 0);
					break;
				case Keys.Down:
					delta = new SizeF(0, 1);
					break;
				case Keys.Up:
					delta = new SizeF(0, -1);
					break;
			}
			// With Shift, horizontal arrows drag the right edge and vertical arrows the bottom
			// edge. For a primary-selected line, the left or right Shift key picks its start or
			// end point instead.
			if ((keyData & Keys.Shift) != 0)
			{
				if((DdrDesigner.NativeMethods.GetKeyState((int)Keys.LShiftKey) & 0x100) != 0) // LShiftKey pressed
					hitTestPointsLine = HitTestPoints.HitPointStart;
				else if((DdrDesigner.NativeMethods.GetKeyState((int)Keys.RShiftKey) & 0x100) != 0) // RShiftKey pressed
					hitTestPointsLine = HitTestPoints.HitPointEnd;
				switch (keyData & Keys.KeyCode)
				{
					case Keys.Right:
					case Keys.Left:
						hitTestPoints = HitTestPoints.HitRight;
						break;
					case Keys.Up:
					case Keys.Down:
						hitTestPoints = HitTestPoints.HitBottom;
						break;
				}
			}

			// A key that is not an arrow returns false, reporting the key as not handled.
			if (delta.IsEmpty)
				return false;
			
			// The selection is copied into a list once, so the helper and the transaction below
			// work on the same items.
			IList<IControlItem> selectedControls = new List<IControlItem>(BehaviorsImpl.PrepareSelectionList(_designer.Host, _designer.DesignerSurfaceView.SelectionService, false));

			if (selectedControls.Count == 0)
				return false;

			// Only the first prepared item decides whether the line hit points apply, and only if
			// it is the primary selection and is a line or cross-section line.
			bool isPrimaryLine = _designer.DesignerSurfaceView.SelectionService.IsPrimary(selectedControls[0])
			                     && (selectedControls[0] is ILineControlItem || selectedControls[0] is ControlItems.CrossSectionLineControlItem);

			// The helper moves the views and paints the snap decoration, then returns the step
			// actually taken after snapping; that step, not the raw delta, is applied to the
			// report items.
			SizeF delta1 = _nudgeHelper.MoveControlsAndHighlight(delta, selectedControls,
				isPrimaryLine ? hitTestPointsLine : hitTestPoints,
				(ignoreSnapLines ? MoveControlsOptions.NoSnap : MoveControlsOptions.None)
				);
			Action<object> process = delegate
			                         {
			                         	foreach (IControlItem item in selectedControls)
			                         	{
			                         		// For a plain move with an EUD service, the service
			                         		// sees the proposed bounds (current bounds offset by
			                         		// the step) and can clear preventEvent to skip that
			                         		// item; resizes are not reported.
			                         		if (_designer.DesignerSurfaceView.EUDService != null)
			                         			if ((isPrimaryLine ? hitTestPointsLine : hitTestPoints) == HitTestPoints.HitMove)
			                         			{
			                         				RectangleF bounds = item.ReportItem.Bounds;
			                         				bounds.Offset(delta1.ToPointF());

			                         				bool preventEvent = true;
			                         				_designer.DesignerSurfaceView.EUDService.OnLayoutChanging(LayoutChangeType.ControlMove, SelectionType.Control,
			                         				                                                          item.ReportItem.Name, bounds, item.ReportItem.Bounds,
			                         				                                                          item.Section.ReportItem.Name,
			                         				                                                          item.Section.ReportItem.Name, ref preventEvent);
			                         				if (!preventEvent)
			                         					continue;
			                         			}
			                         		// The item's old area is invalidated before its bounds
			                         		// change.
			                         		_designer.DesignerSurfaceView.Invalidate(item);

			                         		item.UpdateBounds(isPrimaryLine ? hitTestPointsLine : hitTestPoints, delta1);
			                         	}
			                         };

			// All items change inside one designer transaction named for moving controls.
			BehaviorsImpl.DoTransaction(_designer.Host, CommonResources.MovingControls, process);
			return true;
		}	// method NudgeSelection

		/// <summary>
		/// This method serves as a wrapper method for AlignControls method to raise Align To Grid.
		/// </summary>
		private void RaiseAlignToGrid()
		{
			// Returns without changes while controls are locked or when nothing is selected.
			if (_designer.LockControls)
				return;
			IList<IControlItem> controlItems = new List<IControlItem>(BehaviorsImpl.PrepareSelectionList(_designer.Host,
				_designer.DesignerSurfaceView.SelectionService, false));

			if (controlItems.Count == 0)
				return;

			Action<object> process = delegate
			                         {
			                         	foreach (IControlItem item in controlItems)
			                         	{
			                         		float offsetX;
			                         		float offsetY;
			                         		// Lines snap by their start point and other items by
			                         		// their top-left corner; the far corner is passed as
			                         		// zero and its deltas are ignored.
			                         		if (item is ControlItems.LineControlItem)
			                         		{
			                         			ControlItems.LineControlItem line = item as ControlItems.LineControlItem;
			                         			offsetX = line.StartPoint.X;
			                         			offsetY = line.StartPoint.Y;
			                         		}
			                         		else
			                         		{
			                         			offsetX = item.Bounds.Left;
			                         			offsetY = item.Bounds.Top;
			                         		}
			                         		// Only Left and Top of the returned delta rectangle
			                         		// are used. With a grid step of 0.125 and a left of
			                         		// 0.3, the delta is -0.05 and the item moves to 0.25,
			                         		// so items move back to the grid line at or below
			                         		// them.
			                         		RectangleF deltaF = CalculateDelta(offsetX, offsetY, 0, 0);
			                         		item.UpdateBounds(HitTestPoints.HitMove, new SizeF(deltaF.Left, deltaF.Top));
			                         	}
			                         };

			BehaviorsImpl.DoTransaction(_designer.Host, CommonResources.MovingControls, process);
			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method RaiseAlignToGrid

		/// <summary>
		/// Invokes AlignControls to size to grid.
		/// </summary>
		public void SizeToGrid()
		{
			if (_designer.LockControls)
				return;

			IList<IControlItem> controlItems = new List<IControlItem>(BehaviorsImpl.PrepareSelectionList(_designer.Host,
				_designer.DesignerSurfaceView.SelectionService, false));

			if (controlItems.Count == 0)
				return;

			Action<object> process = delegate
			                         {
			                         	foreach (IControlItem item in controlItems)
			                         	{
			                         		// Is it a line?
			                         		if(item is ControlItems.LineControlItem)
			                         		{
			                         			// A line's start point moves back onto the grid and
			                         			// its end point moves to the nearest grid line, each
			                         			// through its own hit point.
			                         			ControlItems.LineControlItem line = item as ControlItems.LineControlItem;
			                         			RectangleF deltaF = CalculateDelta(line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X,
			                         				line.EndPoint.Y);
			                         			item.UpdateBounds(HitTestPoints.HitPointStart, new SizeF(deltaF.Left, deltaF.Top));
			                         			item.UpdateBounds(HitTestPoints.HitPointEnd, new SizeF(deltaF.Right, deltaF.Bottom));
			                         		}
			                         		else if(item is ControlItems.CrossSectionLineControlItem)
			                         		{
			                         			// Cross-section lines snap their start point and
			                         			// only the Y of their end point; the end is moved by
			                         			// (0, Bottom).
			                         			CrossSectionLine csl = ((item as ControlItems.CrossSectionLineControlItem).ReportItem as CrossSectionLine);
			                         			RectangleF deltaF = CalculateDelta(csl.Start.X, csl.Start.Y, 0, csl.End.Y);
			                         			item.UpdateBounds(HitTestPoints.HitPointStart, new SizeF(deltaF.Left, deltaF.Top));
			                         			item.UpdateBounds(HitTestPoints.HitPointEnd, new SizeF(0, deltaF.Bottom));
			                         		}
			                         		else if(item is ControlItems.CrossSectionBoxControlItem)
			                         		{
			                         			// Cross-section boxes move their Start corner back
			                         			// onto the grid and their End corner to the nearest
			                         			// grid line.
			                         			CrossSectionBox csb = ((item as ControlItems.CrossSectionBoxControlItem).ReportItem as CrossSectionBox);
			                         			RectangleF deltaF = CalculateDelta(csb.Start.X, csb.Start.Y, csb.End.X, csb.End.Y);
			                         			item.UpdateBounds(HitTestPoints.HitUpperLeft, new SizeF(deltaF.Left, deltaF.Top));
			                         			item.UpdateBounds(HitTestPoints.HitLowerRight, new SizeF(deltaF.Right, deltaF.Bottom));
			                         		}
			                         		else
			                         		{
			                         			// Other items move their upper-left corner back onto
			                         			// the grid and their lower-right corner to the
			                         			// nearest grid line, which can change their size.
			                         			// With step 0.125, a left of 0.3 gives -0.05 and a
			                         			// right of 1.35 gives +0.025.
			                         			RectangleF deltaF = CalculateDelta(item.Bounds.Left, item.Bounds.Top, item.Bounds.Right,
			                         				item.Bounds.Bottom);
			                         			item.UpdateBounds(HitTestPoints.HitUpperLeft, new SizeF(deltaF.Left, deltaF.Top));
			                         			item.UpdateBounds(HitTestPoints.HitLowerRight, new SizeF(deltaF.Right, deltaF.Bottom));
			                         		}
			                         	}
			                         };
			BehaviorsImpl.DoTransaction(_designer.Host, CommonResources.MovingControls, process);
			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SizeToGrid

		/// <summary>
		/// Returns whether the selected font style is equal to the one provided
		/// </summary>
		/// <param name="fontStyle">Font Style</param>
		private bool IsFontStyleEqual(FontStyle fontStyle)
		{
			// Checked when the adapter's FontStyle has the given flag set.
			return ((_multiSelectedControlsAdapter.FontStyle & fontStyle) != 0);
		}	// method IsFontStyleEqual

		/// <summary>
		/// Returns whether the properties are available
		/// </summary>
		/// <param name="fontPropVal">font style or size or name</param>
		private bool IsFontEnabled(object fontPropVal)
		{
			// Font commands are enabled according to the adapter's EnsurePropertyIsAvailable
			// answer for the Font property with the given value.
			return _multiSelectedControlsAdapter.EnsurePropertyIsAvailable("Font", fontPropVal);
		}	// method IsFontEnabled

		/// <summary>
		/// Returns whether the selected text alignment is available
		/// </summary>
		private bool IsAlignmentEnabled(TextAlignment TextAlignment)
		{
			return _multiSelectedControlsAdapter.EnsurePropertyIsAvailable("Alignment", TextAlignment);
		}	// method IsAlignmentEnabled

		// Determines if the nudge value equals the provided value
		private bool IsAlignmentEqual(TextAlignment TextAlignment)
		{
			// Checked when the adapter's current alignment equals the command's alignment.
			return (_multiSelectedControlsAdapter.Alignment == TextAlignment);
		}	// method IsAlignmentEqual

		/// <summary>
		/// Sets the vertical align property for every selected text control
		/// </summary>
		private void SetAlignment(TextAlignment TextAlignment)
		{
			// The parameter is copied to a local that the transaction delegate captures. The
			// report is marked dirty afterwards whether or not any control changed.
			TextAlignment alignment = TextAlignment;

			BehaviorsImpl.DoTransaction(
				_designer.Host,
				CommonResources.Transaction_AlignmentChange,
				delegate
				{
					_multiSelectedControlsAdapter.Alignment = alignment;
				}
			);

			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SetAlignment

		// Queries the vertical align property for the selected element, false if can't find any text control
		private bool IsVerticalAlignmentEnabled()
		{
			// Requires a VerticalAlignment property on the selection and no control open in edit
			// mode.
			return _multiSelectedControlsAdapter.EnsureControlsHasProperty("VerticalAlignment") && !_designer.HasEditModeControl;
		}	// method IsVerticalAlignmentEnabled

		// Determines if the nudge value equals the provided value
		private bool IsVerticalAlignmentEqual(VerticalTextAlignment VerticalTextAlignment)
		{
			return (_multiSelectedControlsAdapter.VerticalAlignment == VerticalTextAlignment);
		}	// method IsVerticalAlignmentEqual

		/// <summary>
		/// Sets the vertical align property for every selected text control
		/// </summary>
		private void SetVerticalAlignment(VerticalTextAlignment VerticalTextAlignment)
		{
			VerticalTextAlignment alignment = VerticalTextAlignment;

			BehaviorsImpl.DoTransaction(
				_designer.Host,
				CommonResources.Transaction_AlignmentChange,
				delegate
				{
					_multiSelectedControlsAdapter.VerticalAlignment = alignment;
				}
			);

			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SetVerticalAlignment

		/// <summary>
		/// Sets the font size for every selected text control
		/// </summary>
		private void SetFontSize(string size)
		{
			// An unchanged size returns early, so no transaction is opened and the report is not
			// marked dirty; the comparison is ordinal string equality, so "10" and "10.0" count as
			// different.
			if (_multiSelectedControlsAdapter.FontSize == size)
				return;

			BehaviorsImpl.DoTransaction(
				_designer.Host,
				CommonResources.Transaction_FontSizeChange,
				delegate
				{
					_multiSelectedControlsAdapter.FontSize = size;
				}
			);

			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SetFontSize

		// Sets the font name for every selected text control
		void SetFontName(string name)
		{
			// Same early return as SetFontSize when the name is unchanged.
			if (_multiSelectedControlsAdapter.FontName == name)
				return;

			BehaviorsImpl.DoTransaction(
				_designer.Host,
				CommonResources.Transaction_FontNameChange,
				delegate
				{
					_multiSelectedControlsAdapter.FontName = name;
				}
			);

			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SetFontName

		// Sets the font style for every selected text control
		private void SetFontStyle(FontStyle style)
		{
			// Unlike size and name, style has no unchanged check, so every call opens a
			// transaction and marks the report dirty.
			BehaviorsImpl.DoTransaction(
				_designer.Host,
				CommonResources.Transaction_FontStyleChange,
				delegate
				{
					_multiSelectedControlsAdapter.FontStyle = style;
				}
			);

			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SetFontStyle

		/// <summary>
		/// Sets Fore color to selected component
		/// </summary>
		/// <param name="color">Color</param>
		private void SetForeColor(Color? color)
		{
			Color? c = color;
			if (!c.HasValue)
				return;

			// Colors are compared by ARGB value, so a named color and an equal unnamed color count
			// as the same and nothing is changed.
			if (_multiSelectedControlsAdapter.ForeColor.ToArgb() == c.Value.ToArgb())
				return; //Color was not set

			BehaviorsImpl.DoTransaction(
				_designer.Host,
				CommonResources.Transaction_ForeColorChange,
				delegate
				{
					_multiSelectedControlsAdapter.ForeColor = c.Value;
				}
			);

			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SetForeColor

		/// <summary>
		/// Sets Back color to selected component
		/// </summary>
		/// <param name="color">Color</param>
		private void SetBackColor(Color? color)
		{
			Color? c = color;
			if (!c.HasValue)
				return;

			// Same ARGB comparison as SetForeColor, applied to the back color.
			if (_multiSelectedControlsAdapter.BackColor.ToArgb() == c.Value.ToArgb())
				return; //Color was not set

			BehaviorsImpl.DoTransaction(
				_designer.Host,
				CommonResources.Transaction_BackColorChange,
				delegate
				{
					_multiSelectedControlsAdapter.BackColor = c.Value;
				}
			);

			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SetBackColor

		// Sets the style name for every selected text control
		private void SetClassName(string name)
		{
			// An unchanged class name returns early, with no transaction and no dirty flag.
			if (_multiSelectedControlsAdapter.ClassName == name)
				return;

			BehaviorsImpl.DoTransaction(
				_designer.Host,
				CommonResources.Transaction_ClassNameChange,
				delegate
				{
					_multiSelectedControlsAdapter.ClassName = name;
				}
			);

			if (_designer.Report != null)
				_designer.Report.IsDirty = true;
		}	// method SetClassName

		// Helper method for Mouse Snaps.
		private static RectangleF CalculateDelta(float x1, float y1, float x2, float y2)
		{
			// Grid steps are reciprocals of the grid divisions per unit: GridX of 8 gives a step
			// of 0.125.
			float gridSizeX = 1F / GridSettings2.GridX;
			float gridSizeY = 1F / GridSettings2.GridY;
			// In metric mode the coordinates are multiplied by CmToInch before snapping and the
			// deltas divided by it afterwards, so snapping happens in the scaled unit while the
			// returned deltas are in the coordinates' own unit.
			if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
			{
				x1 *= GridSettings2.CmToInch;
				y1 *= GridSettings2.CmToInch;
				x2 *= GridSettings2.CmToInch;
				y2 *= GridSettings2.CmToInch;
			}
			// The near corner's delta is the negated remainder, which moves it back to the
			// previous grid line; the far corner uses the signed offset to the nearest grid line.
			// The four deltas are returned as Left, Top, Right and Bottom of a rectangle.
			float deltaX1 = -CalculateLocationDelta(x1, gridSizeX);
			float deltaY1 = -CalculateLocationDelta(y1, gridSizeY);
			float deltaX2 = CalculateSizeDelta(x2, gridSizeX);
			float deltaY2 = CalculateSizeDelta(y2, gridSizeY);
			if(GridSettings2.DesignUnits == MeasurementUnits.Metric)
			{
				deltaX1 /= GridSettings2.CmToInch;
				deltaY1 /= GridSettings2.CmToInch;
				deltaX2 /= GridSettings2.CmToInch;
				deltaY2 /= GridSettings2.CmToInch;
			}
			return RectangleF.FromLTRB(deltaX1, deltaY1, deltaX2, deltaY2);
		}	// method CalculateDelta

		// Helper method for Mouse Snaps
		private static float CalculateLocationDelta(float value, float gridValue)
		{
			// The remainder of the value over the grid step; a remainder within 0.001 of a full
			// step counts as zero, which absorbs float error when a value already on a grid line
			// leaves a remainder just below the step.
			float delta = value % gridValue;
			if (Math.Abs(delta - gridValue) < 0.001f)
				delta = 0;
			return delta;
		}	// method CalculateLocationDelta

		// Helper method for Mouse Snaps
		private static float CalculateSizeDelta(float value, float gridValue)
		{
			// Rounds to the nearest grid line: a remainder below half a step is returned negated
			// (move back), otherwise the distance up to the next line is returned. With step
			// 0.125, 0.3 gives -0.05 and 0.35 gives +0.025.
			int sign = 1;

			float mod = value % gridValue;
			if (mod < gridValue / 2.0f)
				sign = -1;
			else
				mod = gridValue - mod;

			mod *= sign;

			return mod;
		}	// method CalculateSizeDelta

		/// <summary>
		/// Opens the Reorder Groups dialog
		/// </summary>
		private void OpenReorderGroupsDlg()
		{
			// dialog affects the layout, need to call OnLayoutChanging
			if (_designer.EUDService != null)
			{
				// The EUD service can veto the dialog before it opens.
				bool doOperation = true;
				_designer.EUDService.OnLayoutChanging(
					LayoutChangeType.SectionMove,
					SelectionType.Section,
					null, null, null, null, null, ref doOperation);

				if (!doOperation)
					return;
			}
			// end of EUD logic

			if (_designer.Report == null)
				return;

			// Collects the names of group headers that are not inherited. index records the first
			// one as the start of the header block and groupCount their number; inherited headers
			// are left out of the dialog.
			var groups = new List<string>();
			int index = -1;
			int groupCount = 0;

			for (int i = 0; i < _designer.Report.Sections.Count; i++)
			{
				bool isInherited = _designer.InheritanceService != null &&
										 _designer.InheritanceService.GetInheritanceAttribute((IComponent)_designer.Report.Sections[i]).InheritanceLevel != InheritanceLevel.NotInherited;

				if (_designer.Report.Sections[i].Type == SectionType.GroupHeader && !isInherited)
				{
					if (index == -1)
						index = i;
					groupCount++;
					groups.Add(_designer.Report.Sections[i].Name);
				}
			}

			// The UI service is taken from the root component's site.
			IUIService uiSvc = _designer.Host.RootComponent.Site.GetService(typeof(IUIService)) as IUIService;

			if (uiSvc == null)
				return;

			ReOrderDialog dlg = new ReOrderDialog(groups.ToArray());

			if (uiSvc.ShowDialog(dlg) == DialogResult.OK)
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(typeof(SectionReport))["Sections"];
				IComponentChangeService changeService = _designer.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

				if (changeService != null && prop != null)
					changeService.OnComponentChanging(_designer.Report, prop);

				// groupOrder[i] is used as the old offset of the header that goes to new offset i.
				int[] groupOrder = dlg.GetGroupMapping();
				// The sections are copied first so that source positions refer to the layout
				// before any Insert changes the collection.
				Section[] sections = new Section[_designer.Report.Sections.Count];

				// copy design sections to sections array
				for (int i = 0; i < sections.Length; i++)
					sections[i] = _designer.Report.Sections[i];

				// DestroySection on the EUD service is switched off while sections are reinserted
				// and switched back on afterwards.
				if (_designer.EUDService != null)
					_designer.EUDService.DestroySection = false;

				// Headers occupy index to index + groupCount - 1, and the footer of the header at
				// offset k sits at index + 2 * groupCount - k. Example: index 1 with two groups
				// puts headers at 1 and 2 and their footers at 5 and 4. Only positions whose
				// mapping changed are rewritten.
				for (int i = 0; i < groupOrder.Length; i++)
				{
					if (groupOrder[i] != i)
					{
						Section section = sections[index + groupOrder[i]];
						_designer.Report.Sections.Insert(index + i, section);
						section = sections[index + groupCount + groupCount - groupOrder[i]];
						_designer.Report.Sections.Insert(index + groupCount + groupCount - i, section);
					}
				}

				if (_designer.EUDService != null)
					_designer.EUDService.DestroySection = true;

				// The Sections change is announced once around the whole reorder.
				if (changeService != null && prop != null)
					changeService.OnComponentChanged(_designer.Report, prop, null, null);
			}

			// dialog affects the layout, need to call OnLayoutChanged
			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanged(LayoutChangeType.SectionMove);
			// end of EUD logic

			_designer.MainView.DesignerPage.Focus();
		}	// method OpenReorderGroupsDlg

		/// <summary>
		/// Creates a dialog for saving the report layout
		/// </summary>
		private void ReportSaveLayout()
		{
			if (_designer.Report == null)
				return;

			SaveFileDialog savFileDialog = new SaveFileDialog();

			// Only the first filter entry of the save dialog leads to a save; any other filter
			// index returns without saving.
			savFileDialog.DefaultExt = "*.rpx";
			savFileDialog.FileName = CommonResources.DefaultSaveFilename;
			savFileDialog.Filter = CommonResources.DefaultFilter;

			if (savFileDialog.ShowDialog() == DialogResult.OK && savFileDialog.FilterIndex == 1)
			{
				// A layout without a Detail section is refused with an error message before
				// anything is written.
				bool hasDetail = false;
				foreach (object section in _designer.Report.Sections)
				{
					if (((Section)section).Type == SectionType.Detail)
					{
						hasDetail = true;
						break;
					}
				}

				if (!hasDetail)
				{
					MessageBox.Show(CommonResources.SAVELAYOUTNODETAIL, CommonResources.DesignerCaption,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				// The dirty flag is read before saving; if it was set, the main view's viewer is
				// invalidated after the save.
				bool isDirty = _designer.Report.IsDirty;
				_designer.Report.SaveLayout(savFileDialog.FileName);

				if (isDirty)
					_designer.MainView.InvalidateViewer();
			}
		}	// method ReportSaveLayout

		/// <summary>
		/// Creates a dialog for loading the report layout
		/// </summary>
		private void ReportLoadLayout()
		{
			// After loading, and only outside EUD mode with a main view, the script editor is
			// pointed at the designer's report.
			EditLoadLayout();
			if (_designer.EUDService != null || _designer.MainView == null)
				return;
			_designer.MainView.ScriptEditor.Report = _designer.Report;
		}	// method ReportLoadLayout

		/// <summary>
		/// This method is called when the DoLayout Menu Item is invoked, or from Propertybag.ReportLayout
		/// </summary>
		private void EditLoadLayout()
		{
			// File selection goes through IDialogHost; without that service nothing happens.
			IDialogHost dlg = _designer.GetService(typeof(IDialogHost)) as IDialogHost;

			if (dlg == null)
				return;

			OpenFileDialog openFileDialog = new OpenFileDialog()
			{
				DefaultExt = "*.rpx",
				Filter = CommonResources.DefaultFilter
			};

			// The reader is created only after the user confirms a file. It is disposed when the
			// load, run through Designer.ExecuteWithRedirectExceptionsToUiService, returns.
			if (dlg.ShowDialog(openFileDialog) == DialogResult.OK)
			{
				// load layout affects the layout, need to call OnLayoutChanging
				if (_designer.EUDService != null)
				{
					// EUD can veto only after a file has been chosen; a veto skips both the load
					// and OnLayoutChanged.
					bool doOperation = true;
					_designer.EUDService.OnLayoutChanging(
						LayoutChangeType.ReportLoad,
						SelectionType.Report,
						null, null, null, null, null, ref doOperation);

					if (!doOperation)
						return;
				}
				// end of EUD logic
				using (var reader = XmlReader.Create(openFileDialog.FileName))
					Designer.ExecuteWithRedirectExceptionsToUiService(_designer.Host, () => LoadLayoutFromMenuCommand(reader));
				// load layout affects the layout, need to call OnLayoutChanged
				if (_designer.EUDService != null)
					_designer.EUDService.OnLayoutChanged(LayoutChangeType.ReportLoad);
				// end of EUD logic
			}
		}	// method EditLoadLayout

		/// <summary>
		/// Loads the layout for the report from the given XmlTextReader
		/// </summary>
		private void LoadLayoutFromMenuCommand(XmlReader reader)
		{
			// Without a report there is nothing to load into.
			if (_designer.Report == null)
				return;

			ReportComponentTray tray = _designer.MainView.DesignerPage.Tray;
			// The cursor and the Loading flags of the tray and main view are restored by the
			// delegate given to Disposables2.Create when the using block ends.
			Cursor cursor = Cursor.Current;
			tray.Loading = true;
			_designer.MainView.Loading = true;
			ArrayList errors;
			using (Disposables2.Create(() =>
			{
				_designer.MainView.Loading = false;
				tray.Loading = false;
				Cursor.Current = cursor;
			}))
			{
				// An outer transaction wraps two inner ones: the first clears the report and the
				// second loads the new layout.
				using (DesignerTransaction dt1 = _designer.Host.CreateTransaction(CommonResources.LoadLayoutString))
				{
					using (DesignerTransaction dt = _designer.Host.CreateTransaction(CommonResources.LoadLayoutString1))
					{
						_designer.ClearReport();
						dt.Commit();
					}

					using (DesignerTransaction dt = _designer.Host.CreateTransaction(CommonResources.LoadLayoutString2))
					{
						// Sections, Parameters, CalculatedFields and PageSettings are announced as
						// changing before the load and as changed after it, so listeners see one
						// change per property spanning the whole load.
						PropertyDescriptor sectionsProp = TypeDescriptor.GetProperties(_designer.Component)["Sections"];
						PropertyDescriptor parametersProp = TypeDescriptor.GetProperties(_designer.Component)["Parameters"];
						PropertyDescriptor calculatedFieldsProp = TypeDescriptor.GetProperties(_designer.Component)["CalculatedFields"];
						PropertyDescriptor pageSettingsProp = TypeDescriptor.GetProperties(_designer.Component)["PageSettings"];

						if (_designer.ComponentChangeService != null)
						{
							_designer.ComponentChangeService.OnComponentChanging(_designer.Component, sectionsProp);
							_designer.ComponentChangeService.OnComponentChanging(_designer.Component, parametersProp);
							_designer.ComponentChangeService.OnComponentChanging(_designer.Component, calculatedFieldsProp);
							_designer.ComponentChangeService.OnComponentChanging(_designer.Component, pageSettingsProp);
						}

						// Component defaults are applied before LoadLayout reads the file.
						_designer.OnSetComponentDefaults();
						_designer.Report.LoadLayout(reader, out errors);

						if (_designer.ComponentChangeService != null)
						{
							_designer.ComponentChangeService.OnComponentChanged(_designer.Component, sectionsProp, null, null);

							// Each loaded section raises an immediate changing and changed pair
							// for its Controls, so listeners see the controls that arrived with
							// it.
							foreach (Section s in _designer.Report.Sections)
							{
								PropertyDescriptor controls = TypeDescriptor.GetProperties(s)["Controls"];
								_designer.ComponentChangeService.OnComponentChanging(s, controls);
								_designer.ComponentChangeService.OnComponentChanged(s, controls, null, null);
							}

							_designer.ComponentChangeService.OnComponentChanged(_designer.Component, parametersProp, null, null);
							_designer.ComponentChangeService.OnComponentChanged(_designer.Component, calculatedFieldsProp, null, null);
							_designer.ComponentChangeService.OnComponentChanged(_designer.Component, pageSettingsProp, null, null);
						}

						dt.Commit();
					}
					dt1.Commit();
				}
			}

			// Load errors go to the package output window when a package service exists, otherwise
			// to an ErrorsDialog through IUIService; with neither, they are not shown.
			if (errors != null && errors.Count > 0)
			{
				if (_designer.PackageService != null)
				{
					_designer.PackageService.OutputWindow(errors);
				}
				else
				{
					IUIService uiSvc = _designer.GetService(typeof(IUIService)) as IUIService;
					if (uiSvc == null)
						return;

					uiSvc.ShowDialog(new ErrorsDialog { Errors = errors });
				}
			}
		}	// method LoadLayoutFromMenuCommand

		/// <summary>
		/// Creates the Report data source dialog
		/// </summary>
		private void ReportEditDataSource()
		{
			if (_designer.EUDService != null)
			{
				// EUD can set preventDialog to skip the dialog, and after the dialog it is told
				// the result only when a result exists.
				bool preventDialog = false;
				_designer.EUDService.OnDataSourceIconClick(ref preventDialog);
				if (preventDialog)
					return;
			}

			DialogResult? dlgResult = OpenDataSourceDialog();
			if (dlgResult.HasValue && _designer.EUDService != null)
				_designer.EUDService.OnDataSourceIconClicked(dlgResult.Value);
		}	// method ReportEditDataSource

		private DialogResult? OpenDataSourceDialog()
		{
			// Returns null when there is no report or no UI service, which also suppresses the EUD
			// notification.
			if(_designer.Report == null)
				return null;

			IComponent rootComponent = _designer.Host.RootComponent;

			IUIService uiSvc = rootComponent.Site.GetService(typeof(IUIService)) as IUIService;
			if (uiSvc == null)
				return null;

			var designerService = rootComponent.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
			// The third constructor argument is true when the site offers no IARDesignerService.
			using (DatasourceDialog ds = new DatasourceDialog(_designer.Report, uiSvc, designerService == null))
			{
				ds.Text = CommonResources.REPORTDATASOURCETITLE;
				ds.DataSource = _designer.Report.DataSource;

				DialogResult result = uiSvc.ShowDialog(ds);
				if (result == DialogResult.OK)
				{
					// Set the DataMember to null since we changed the DataSource
					TypeDescriptor.GetProperties(_designer.Report)["DataMember"].SetValue(_designer.Report, null);

					// DataSource is written after DataMember is cleared, and both go through
					// property descriptors rather than direct assignment.
					TypeDescriptor.GetProperties(_designer.Report)["DataSource"].SetValue(_designer.Report, ds.DataSource);
				}
				return result;
			}			
		}	// method OpenDataSourceDialog

		/// <summary>
		/// Creates the Report settings dialog
		/// </summary>
		private void ReportEditSettings()
		{
			if (_designer.Report == null)
				return;

			// The settings dialog works on the report itself. Styles are refreshed after it closes
			// whatever the outcome, and the dirty flag is set only if SettingsChanged reports a
			// change.
			ReportSettingsDlg settingsDlg = new ReportSettingsDlg(_designer.Report);

			settingsDlg.ShowDialog();

			_designer.RefreshStyles();

			if (settingsDlg.SettingsChanged)
				_designer.Report.IsDirty = true;
		}	// method ReportEditSettings

		/// <summary>
		/// Handles the report wizard command; does nothing.
		/// </summary>
		private static void ReportEditWizard()
		{
		}	// method ReportEditWizard

		/// <summary>
		/// Provides the ability to align and size controls
		/// </summary>
		private void AlignSizeControls(DesignerAction action)
		{
			// Returns while controls are locked, with fewer than two selected components, or when
			// the primary selection is not a control.
			if (_designer.LockControls)
				return;

			ARControl primarySelection = _designer.SelectionSevice.PrimarySelection as ARControl;

			// return if less than 2 controls are selected
			if (_designer.SelectionSevice.GetSelectedComponents().Count < 2)
				return;

			// if no control is selected, return
			if (primarySelection == null)
				return;

			// The primary control is the reference and is never moved itself.
			RectangleF primaryBounds = primarySelection.Bounds;

			foreach (ARControl control in GetSelectedControls())
			{
				if (control != primarySelection)
				{
					RectangleF controlBounds = control.GetBounds();
					switch (action)
					{
						case DesignerAction.FormatAlignLeft:
							controlBounds.Offset(-controlBounds.Left + primaryBounds.Left, 0);
							break;
						// Example: a primary spanning 1 to 3 has its center at 2, so a control of
						// width 1 at left 5 is offset by -5 + 2 - 0.5 and ends at 1.5.
						case DesignerAction.FormatAlignCenter:
							float prmCenter = (primaryBounds.Left + primaryBounds.Right) / 2;
							controlBounds.Offset(-controlBounds.Left + prmCenter - controlBounds.Width / 2, 0);
							break;
						// Places the control's right edge on the primary's right edge, so its left
						// becomes primary.Right minus its width.
						case DesignerAction.FormatAlignRight:
							controlBounds.Offset(-controlBounds.Left + primaryBounds.Right - controlBounds.Width, 0);
							break;
						case DesignerAction.FormatAlignTop:
							controlBounds.Offset(0, -controlBounds.Top + primaryBounds.Top);
							break;
						case DesignerAction.FormatAlignMiddle:
							float prmMiddle = (primaryBounds.Top + primaryBounds.Bottom) / 2;
							controlBounds.Offset(0, -controlBounds.Top + prmMiddle - controlBounds.Height / 2);
							break;
						case DesignerAction.FormatAlignBottom:
							controlBounds.Offset(0, -controlBounds.Top + primaryBounds.Bottom - controlBounds.Height);
							break;
						// Size commands keep the control's location and copy the primary's width,
						// height or both.
						case DesignerAction.FormatSizeBoth:
							controlBounds.Width = primaryBounds.Width;
							controlBounds.Height = primaryBounds.Height;
							break;
						case DesignerAction.FormatSizeSameHeight:
							controlBounds.Height = primaryBounds.Height;
							break;
						case DesignerAction.FormatSizeSameWidth:
							controlBounds.Width = primaryBounds.Width;
							break;
					}

					// Size is written before Location, through property descriptors; either write
					// is skipped if the control lacks the property.
					PropertyDescriptor location = TypeDescriptor.GetProperties(control)["Location"];
					PropertyDescriptor size = TypeDescriptor.GetProperties(control)["Size"];

					if (size != null)
						size.SetValue(control, controlBounds.Size);

					if (location != null)
						location.SetValue(control, controlBounds.Location);
				}
			}
		}	// method AlignSizeControls

		/// <summary>
		/// Increases, Decreases, Concatenates and makes the horizontal and vertial space equal
		/// </summary>
		private void SpaceControls(DesignerAction action)
		{
			// Requires unlocked controls and a control as the primary selection.
			if (_designer.LockControls)
				return;

			if (!(_designer.SelectionSevice.PrimarySelection is ARControl))
				return;

			ICollection selectedControls = _designer.SelectionSevice.GetSelectedComponents();

			int controlsCount = selectedControls.Count;
			ARControl[] controls = new ARControl[controlsCount];
			List<Section> controlParents = new List<Section>();

			int i = 0;
			foreach (object component in selectedControls)
			{
				// Non-control components are skipped, and so are controls without a parent
				// Section; the array is trimmed to the controls kept after the loop.
				if (!(component is ARControl))
					continue;

				controls[i] = component as ARControl;
				Section parent = controls[i].Parent as Section;
				if (parent == null)
					continue;

				if (action == DesignerAction.FormatCenterVertically && !controlParents.Contains(parent))
					controlParents.Add(parent);

				i++;
			}

			// controlsCount now counts only the controls kept, and it is the divisor for equal
			// spacing below.
			controlsCount = i;
			Array.Resize(ref controls, controlsCount);

			ARControl primarySelection = (ARControl)_designer.SelectionSevice.PrimarySelection;

			RectangleF primarySelectionBounds = primarySelection.GetBounds();
			List<ARControl> cntlLst = new List<ARControl>();

			// All spacing changes share one transaction. A case that returns early for too few
			// controls leaves the using block, which disposes the transaction without Commit.
			using (DesignerTransaction dt = _designer.Host.CreateTransaction(CommonResources.SpaceCOntrols))
			{
				ARControl control;
				switch (action)
				{
					case DesignerAction.FormatCenterHorizontally:
						CenterSelectionHorizontally(controls);
						break;
					case DesignerAction.FormatCenterVertically:
						CenterSelectionVertically(controls);
						break;
					case DesignerAction.FormatSpaceEquallyVertical:
					case DesignerAction.FormatSpaceEquallyHorizontal:
						// make vertical and horizontal space equal
						if (controls.Length < 3)
							return;

						// The extents start from the primary's bounds and widen over every kept
						// control, while the totals add up their widths and heights.
						float totalHeight = 0;
						float totalWidth = 0;
						float min = primarySelectionBounds.Left;
						float max = primarySelectionBounds.Right;
						float minHeight = primarySelectionBounds.Top;
						float maxHeight = primarySelectionBounds.Bottom;

						for (i = 0; i < controls.Length; i++)
						{
							control = controls[i];

							// get current bounds
							RectangleF controlBounds = control.GetBounds();

							// determine new bounds
							if (controlBounds.Top < minHeight)
							{
								minHeight = controlBounds.Top;
							}
							if (controlBounds.Bottom > maxHeight)
							{
								maxHeight = controlBounds.Bottom;
							}

							if (controlBounds.Left < min)
							{
								min = controlBounds.Left;
							}
							if (controlBounds.Right > max)
							{
								max = controlBounds.Right;
							}

							totalWidth = totalWidth + controlBounds.Width;
							totalHeight = totalHeight + controlBounds.Height;

							cntlLst.Add(control);
						}

						if (action == DesignerAction.FormatSpaceEquallyHorizontal)
						{
							// Free space is split into controlsCount - 1 equal gaps. Example:
							// three controls of width 1 at lefts 0, 2 and 5 give min 0, max 6,
							// total width 3 and a gap of 1.5, so the middle control moves to 2.5
							// while the first and last stay put.
							float spaceBetweenControls = (max - min - totalWidth) / (controlsCount - 1);

							// sort the controls by x for easier computation
							cntlLst.Sort(new SortControlsByLeftComparer());

							// Only inner controls move, each placed after its left neighbour's
							// right edge; processing in sorted order means that neighbour has
							// already been moved.
							for (i = 1; i < (controls.Length - 1); i++)
							{
								ARControl innerControl = cntlLst[i - 1];
								control = cntlLst[i];

								RectangleF controlBounds = control.GetBounds();
								controlBounds.X = innerControl.Left + innerControl.Width + spaceBetweenControls;
								TypeDescriptor.GetProperties(control)["Location"].SetValue(control, controlBounds.Location);
							}
						}
						else
						{
							// Same scheme vertically, with controls sorted by Top and placed below
							// their upper neighbour.
							float spaceBetweenControls = (maxHeight - minHeight - totalHeight) / (controlsCount - 1);
							cntlLst.Sort(new SortControlsByTopComparer());
							for (i = 1; i < (controls.Length - 1); i++)
							{
								ARControl aboveControl = cntlLst[i - 1];
								control = cntlLst[i];

								RectangleF controlBounds = control.GetBounds();
								controlBounds.Y = aboveControl.Top + aboveControl.Height + spaceBetweenControls;
								TypeDescriptor.GetProperties(control)["Location"].SetValue(control, controlBounds.Location);
							}
						}
						break;
					case DesignerAction.FormatSpaceIncreaseHorizontal:
					case DesignerAction.FormatSpaceDecreaseHorizontal:
						// adjust horizontal space
						if (controls.Length < 2)
							return;

						for (i = 0; i < controls.Length; i++)
						{
							control = controls[i];
							cntlLst.Add(control);
						}

						cntlLst.Sort(new SortControlsByLeftComparer());
						// Finds the primary's position in the sorted order. If the primary is not
						// among the kept controls, the index ends at the count and every control
						// is treated as lying before it.
						int currentIndex = 0;

						for (; currentIndex < controlsCount; currentIndex++)
						{
							control = cntlLst[currentIndex];
							if (control == primarySelection)
								break;
						}

						// Each step outward moves a control 0.125 further than the one before it,
						// so every gap changes by 0.125. Increase pushes controls before the
						// primary left and those after it right, decrease pulls them toward it,
						// and the primary stays fixed.
						float adjustPoint = 0.125f;

						for (i = currentIndex - 1; i >= 0; i--)
						{
							control = cntlLst[i];
							PropertyDescriptor location = TypeDescriptor.GetProperties(control)["Location"];
							float hAdjustment = (action == DesignerAction.FormatSpaceIncreaseHorizontal) ? -adjustPoint : adjustPoint;
							location.SetValue(control, new PointF(control.Left + hAdjustment, control.Top));
							adjustPoint = adjustPoint + 0.125f;
						}

						adjustPoint = 0.125f;

						for (i = currentIndex + 1; i < controlsCount; i++)
						{
							control = cntlLst[i];
							PropertyDescriptor location = TypeDescriptor.GetProperties(control)["Location"];
							float hAdjustment = (action == DesignerAction.FormatSpaceIncreaseHorizontal) ? adjustPoint : -adjustPoint;
							location.SetValue(control, new PointF(control.Left + hAdjustment, control.Top));
							adjustPoint = adjustPoint + 0.125f;
						}

						break;
					case DesignerAction.FormatSpaceIncreaseVertical:
					case DesignerAction.FormatSpaceDecreaseVertical:
						// adjust vertical space
						if (controls.Length < 2)
							return;
						// Vertical variant of the increase and decrease case, using Top order and
						// the same 0.125 steps.
						for (i = 0; i < controls.Length; i++)
						{
							control = controls[i];
							cntlLst.Add(control);
						}

						cntlLst.Sort(new SortControlsByTopComparer());
						currentIndex = 0;

						for (; currentIndex < controlsCount; currentIndex++)
						{
							control = cntlLst[currentIndex];
							if (control == primarySelection)
								break;
						}

						adjustPoint = 0.125f;

						for (i = currentIndex - 1; i >= 0; i--)
						{
							control = cntlLst[i];
							PropertyDescriptor location = TypeDescriptor.GetProperties(control)["Location"];
							float vAdjustment = (action == DesignerAction.FormatSpaceIncreaseVertical) ? -adjustPoint : adjustPoint;
							location.SetValue(control, new PointF(control.Left, control.Top + vAdjustment));
							adjustPoint = adjustPoint + 0.125f;
						}

						adjustPoint = 0.125f;

						for (i = currentIndex + 1; i < controlsCount; i++)
						{
							control = cntlLst[i];
							PropertyDescriptor location = TypeDescriptor.GetProperties(control)["Location"];
							float vAdjustment = (action == DesignerAction.FormatSpaceIncreaseVertical) ? adjustPoint : -adjustPoint;
							location.SetValue(control, new PointF(control.Left, control.Top + vAdjustment));
							adjustPoint = adjustPoint + 0.125f;
						}
						break;
					case DesignerAction.FormatSpaceRemoveVertical:
						// remove vertical space
						if (controls.Length < 2)
							return;

						for (i = 0; i < controls.Length; i++)
						{
							control = controls[i];
							cntlLst.Add(control);
						}

						// Stacks the controls top to bottom with no gaps, starting below the
						// topmost one. Example: a top control at 1 with height 0.5 puts the next
						// at 1.5, and if that one has height 0.25 a third goes to 1.75.
						cntlLst.Sort(new SortControlsByTopComparer());
						control = cntlLst[0];
						float lastBottom = control.Top + control.Height;

						for (i = 1; i < cntlLst.Count; i++)
						{
							control = cntlLst[i];
							TypeDescriptor.GetProperties(control)["Location"].SetValue(control,
																															  new PointF(control.Left, lastBottom));
							lastBottom = lastBottom + control.Height;
						}
						break;
					case DesignerAction.FormatSpaceRemoveHorizontal:
						// remove horizontal space
						if (controls.Length < 2)
							return;

						for (i = 0; i < controls.Length; i++)
						{
							control = controls[i];
							cntlLst.Add(control);
						}

						// Horizontal counterpart: each control starts where the previous one ends
						// and keeps its Top.
						cntlLst.Sort(new SortControlsByLeftComparer());
						control = cntlLst[0];
						float lastRightEdge = control.Left + control.Width;

						for (i = 1; i < cntlLst.Count; i++)
						{
							control = cntlLst[i];
							TypeDescriptor.GetProperties(control)["Location"].SetValue(control,
																															  new PointF(lastRightEdge, control.Top));
							lastRightEdge = lastRightEdge + control.Width;
						}
						break;
				}
				dt.Commit();
			}

			cntlLst.Clear();
			controlParents.Clear();
		}	// method SpaceControls

		/// <summary>
		/// Centers Controls Horizontally
		/// </summary>
		private void CenterSelectionHorizontally(ARControl[] controls)
		{
			if (_designer.Report == null)
				return;

			if (controls == null || controls.Length < 1)
				return;

			// The horizontal extent starts from the first control's Bounds and widens over each
			// control's GetBounds.
			RectangleF topLeftBounds = controls[0].Bounds;

			float left = topLeftBounds.Left;
			float right = topLeftBounds.Right;
			foreach (ARControl control in controls)
			{
				RectangleF rect = control.GetBounds();
				if (rect.Left < left)
					left = rect.Left;
				if (rect.Right > right)
					right = rect.Right;
			}

			// Every control is shifted by the same delta, so the group's span is centered in the
			// report's print width. Example: a span from 1 to 3 on a print width of 6.5 gives (6.5
			// - 4) / 2 = 1.25, moving the span to 2.25..4.25 with 2.25 free on each side.
			float delta = (_designer.Report.PrintWidth - (right + left)) / 2;
			foreach (ARControl control in controls)
			{
				TypeDescriptor.GetProperties(control)["Location"].SetValue(control, new PointF(control.Left + delta, control.Top));
			}
		}	// method CenterHorizontally

		/// <summary>
		/// Centers controls vertically
		/// </summary>
		internal void CenterSelectionVertically(ARControl[] controls)
		{
			// Returns unless the whole chain from main view down to the design surface view
			// exists.
			if (_designer.MainView == null || (_designer.MainView.DesignerPage == null) || (_designer.MainView.DesignerPage.ReportDesignerView == null) || _designer.MainView.DesignerPage.ReportDesignerView.DesignSurfaceView == null)
				return;

			if (controls == null || controls.Length == 0)
				return;

			// Controls are grouped by parent section and each group is centered within its own
			// section's height; controls without a section parent are left alone.
			Dictionary<Section, List<ARControl>> sectStore = new Dictionary<Section, List<ARControl>>();
			foreach (ARControl control in controls)
			{
				Section parentSection = control.Parent as Section;
				if (parentSection != null)
				{
					List<ARControl> innerControlsCol;
					if (!sectStore.TryGetValue(parentSection, out innerControlsCol))
					{
						innerControlsCol = new List<ARControl>();
						sectStore.Add(parentSection, innerControlsCol);
					}
					innerControlsCol.Add(control);
				}
			}

			foreach (Section currentsection in sectStore.Keys)
			{
				float minTop = Single.MaxValue;
				float maxBottom = Single.MinValue;

				foreach (ARControl sectionControl in sectStore[currentsection])
				{
					minTop = Math.Min(minTop, sectionControl.Top);
					maxBottom = Math.Max(maxBottom, sectionControl.Bounds.Bottom);
				}

				// Example: in a section of height 2, controls from top 0.25 to bottom 0.75 give (2
				// - 1) / 2 = 0.5, moving the group to 0.75..1.25.
				float designSurfaceViewVerticalHeight = (currentsection.Height - (maxBottom + minTop)) / 2;
				foreach (ARControl control in sectStore[currentsection])
				{
					BehaviorsImpl.SetProperty(control, "Location", new PointF(control.Left, control.Top + designSurfaceViewVerticalHeight));
				}
			}
		}	// method CenterVertically

		private sealed class SortControlsByLeftComparer : Comparer<ARControl>
		{
			public override int Compare(ARControl x, ARControl y)
			{
				// Orders by Left only; List.Sort is not stable, so controls with equal Left have
				// no defined order.
				return (x.Left.CompareTo(y.Left));
			}	// method Compare
		}	// nested private class SortControlsByLeftComparer

		private sealed class SortControlsByTopComparer : Comparer<ARControl>
		{
			public override int Compare(ARControl x, ARControl y)
			{
				return (x.Top.CompareTo(y.Top));
			}	// method Compare
		}	// nested private class SortControlsByTopComparer

		/// <summary>
		/// Locks the currently selected controls
		/// </summary>
		private void LockControls()
		{
			// Flips the designer-wide LockControls flag, which the move, size and spacing commands
			// here check before changing anything.
			_designer.LockControls = !_designer.LockControls;
		}	// method LockControls

		#region Selection switching

		/// <summary>
		/// Select the next control or section
		/// </summary>
		private void SelectNext()
		{
			SwitchSelection(false);
		}	// method SelectNext

		/// <summary>
		/// Select the previous control or section
		/// </summary>
		private void SelectPrevious()
		{
			SwitchSelection(true);
		}	// method SelectPrevious

		private bool SwitchSelection(bool back)
		{
			bool changed = false;

			// A selected section cycles among sections; any other primary selection cycles among
			// the controls of its section or the tray items; with no selection the method returns
			// false.
			if (_designer.SelectionSevice.PrimarySelection is Section)
				changed = SwitchSection(back);
			else if (_designer.SelectionSevice.PrimarySelection != null)
				changed = SwitchComponent(back);

			return changed;
		}	// method SwithSelection

		private bool SwitchSection(bool back)
		{
			DesignSurfaceView view = _designer.DesignerSurfaceView;

			if (!(_designer.SelectionSevice.PrimarySelection is Section))
				return false;

			view.Invalidate();

			Section lastSection = null;
			Section nextSection = null;
			Section section;

			bool currentSection = false;

			// Walks the surface items in display order and remembers the section title seen just
			// before the current section and the first one seen after it.
			foreach (IDesignSurfaceItem item in view.Items)
			{
				if (item is SectionTitleSurface)
				{
					section = ((SectionTitleSurface)item).Section;

					if (section == _designer.SelectionSevice.PrimarySelection)
					{
						currentSection = true;
					}
					else
					{
						if (currentSection)
						{
							nextSection = section;
							break;
						}
						else
						{
							lastSection = section;
						}
					}
				}
			}

			// Wraps around: going back from the first section selects the last surface item's
			// section, and going forward from the last selects the first item's section.
			if (back)
			{

				if (lastSection == null)
					section = (view.Items[view.Items.Count - 1] as SurfaceItemBase).Section;
				else
					section = lastSection;
			}
			else
			{
				if (nextSection == null)
					section = (view.Items[0] as SurfaceItemBase).Section;
				else
					section = nextSection;

			}

			_designer.SelectionSevice.SetSelectedComponents(new object[] { section }, System.ComponentModel.Design.SelectionTypes.Replace);
			return true;
		}	// method SwitchSection

		private bool SwitchComponent(bool back)
		{
			DesignSurfaceView designerSurfaceView = _designer.DesignerSurfaceView;

			if (designerSurfaceView.Report == null)
			{
				return false;
			}
			bool changed = false;
			if (_designer.SelectionSevice.PrimarySelection == null)
				return false;

			object primary = _designer.SelectionSevice.PrimarySelection;

			Section section = null;
			int index = -1;

			// Finds the section that holds the primary control and the control's index within that
			// section's controls.
			foreach (Section sec in designerSurfaceView.Report.Sections)
			{
				int i = 0;

				foreach (object innerControl in sec.Controls)
				{
					if (innerControl == primary)
					{
						section = sec;
						index = i;
						break;
					}
					i++;
				}
			}

			// A control found in a section cycles within that section only, wrapping at both ends.
			if (section != null && index != -1)
			{
				changed = true;
				UpdateSelectionIndex(ref index, section.Controls.Count, back);
				_designer.SelectionSevice.SetSelectedComponents(new object[] { section.Controls[index] }, System.ComponentModel.Design.SelectionTypes.Replace);
			}
			else
			{
				// Otherwise the primary is looked up among the component tray items, which
				// requires exactly one selected tray item; that item is deselected and its
				// neighbour selected.
				ReportComponentTray tray = _designer.MainView.DesignerPage.Tray;
				if (tray.SelectedIndices.Count != 1)
					return false;

				for (int i = 0; i < tray.Items.Count; i++)
				{
					ListViewItem listItem = tray.Items[i];
					if (listItem.Tag == primary)
					{
						changed = true;
						listItem.Selected = false;
						UpdateSelectionIndex(ref i, tray.Items.Count, back);
						tray.Items[i].Selected = true;
						break;
					}
				}
			}
			return changed;
		}	// method SwitchComponent

		private static void UpdateSelectionIndex(ref int index, int count, bool back)
		{
			// Wraps at both ends: with count 3, forward from index 2 gives 0 and backward from 0
			// gives 2.
			index = back ? index - 1 : index + 1;
			if (index < 0)
				index = count - 1;
			if (index >= count)
				index = 0;
		}	// method UpdateSelectionIndex

		/// <summary>
		/// Use the arrow key to change the selection
		/// </summary>
		/// <param name="keyData">State of the keys when the arrow key was pressed</param>
		private bool ChangeSelection(Keys keyData)
		{
			// Only Tab without Ctrl or Alt switches the selection, with Shift meaning backward;
			// any other key returns false.
			if ((keyData & (Keys.Control | Keys.Alt)) == 0)
				switch (keyData & Keys.KeyCode)
				{
					case Keys.Tab:
						return SwitchSelection((keyData & Keys.Shift) != 0);
				}
			return false;
		}	// method ChangeSelection

		#endregion	// region Selection switching

		#region Delete control processing

		/// <summary>
		/// Ensures that user cannot delete sections but controls
		/// </summary>
		private void EditDelete()
		{
			EditDelete(false);
		}	// method EditDelete

		/// <summary>
		/// Deletes currently selected items. I.e. sections and controls
		/// </summary>
		/// <param name="isCut">If true then EUD Event gets called, otherwise, only EUD Delete event is called</param>
		private void EditDelete(bool isCut)
		{
			// A lone report selection or an empty selection deletes nothing. A lone section goes
			// to DeleteSection, and any other selection goes to DeleteNonSectionControls.
			ICollection selectedComponents = _designer.SelectionSevice.GetSelectedComponents();
			if (selectedComponents.Count == 1 && _designer.SelectionSevice.PrimarySelection is SectionReport)
				return;	// which is protected anyway, but...
			if(selectedComponents.Count == 0)
				return;

			if (selectedComponents.Count == 1 && _designer.SelectionSevice.PrimarySelection is Section)
				DeleteSection(_designer.SelectionSevice.PrimarySelection as Section);
			else
				DeleteNonSectionControls(selectedComponents, isCut);
		}	// method EditDelete


		/// <summary>
		/// Deletes non-section controls
		/// </summary>
		/// <param name="componentsToDelete">Controls to delete</param>
		/// <param name="isCut">indicates that the op is for a cut op w/the clipboard</param>
		private void DeleteNonSectionControls(ICollection componentsToDelete, bool isCut)
		{
			if (_designer.Report == null)
				return;

			// A cut skips the confirmation prompt. A plain delete prompts with the site names of
			// all components, so every component must be sited.
			if (!isCut)
			{
				string[] controlNames = componentsToDelete.Cast<IComponent>().Select(component => component.Site.Name).ToArray();
				if (DeletePrompt.CheckIfUserCancelledDeletion(controlNames))
					return;
			}

			// Everything is removed in one transaction. Controls are found by scanning the
			// sections; calculated fields and parameters are removed from their report collections
			// and destroyed.
			using (DesignerTransaction dt = _designer.Host.CreateTransaction(CommonResources.DeletingControls))
			{
				foreach (IComponent component in componentsToDelete)
				{
					if (component is ARControl)
					{
						// Walk the report sections, looking for the parent of the control
						ARControl control = (ARControl)component;
						// ReSharper disable once LoopCanBeConvertedToQuery
						foreach (Section section in _designer.Report.Sections)
						{
							if (section.Controls.Contains(control))
							{
								RemoveControl(control, section);
								break;
							}
						}
					}
					else if (component is GrapeCity.ActiveReports.Data.Field)
					{
						Data.Field field = (GrapeCity.ActiveReports.Data.Field)component;
						UpdateWithChangeNotification(_designer.Report, "CalculatedFields", () =>
							{
								_designer.Report.CalculatedFields.Remove(field);
								_designer.Host.DestroyComponent(field);
							});
					}
					else if (component is GrapeCity.ActiveReports.SectionReportModel.Parameter)
					{
						GrapeCity.ActiveReports.SectionReportModel.Parameter param = (GrapeCity.ActiveReports.SectionReportModel.Parameter)component;
						UpdateWithChangeNotification(_designer.Report, "Parameters", () =>
						{
							_designer.Report.Parameters.Remove(param);
							_designer.Host.DestroyComponent(param);
						});
					}
				}
				dt.Commit();
			}
		}	// method DeleteNonSectionControls

		private void UpdateWithChangeNotification(IComponent component, string propName, Action act)
		{
			IComponentChangeService changeSrv = _designer.Host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			// Without a change service the action is never run, so nothing is removed.
			if (changeSrv == null)
				return;

			PropertyDescriptor prop = TypeDescriptor.GetProperties(component)[propName];
			changeSrv.OnComponentChanging(component, prop);
			act();
			changeSrv.OnComponentChanged(component, prop, null, null);
		}	// method UpdateWithChangeNotification

		/// <summary>
		/// Deletes a report section
		/// </summary>
		/// <param name="sect">Section to delete</param>
		private void DeleteSection(Section sect)
		{
			if (sect == null)
				throw new ArgumentNullException("section");

			// CanEditDelete is checked again here, so a Detail section is never removed.
			if (!CanEditDelete())
				return;

			if (_designer.Report == null)
				return;

			int idxOfSect = _designer.Report.Sections.IndexOf(sect);
			// The partner of a header or footer is found at index Count - 1 - index. Example: with
			// five sections ReportHeader, PageHeader, Detail, PageFooter, ReportFooter, the
			// PageHeader at 1 pairs with index 3.
			int idxOfRelatedSect = _designer.Report.Sections.Count - 1 - idxOfSect;

			GrapeCity.ActiveReports.Design.SelectionType selType = GrapeCity.ActiveReports.Design.SelectionType.Section;

			Section relatedSect = _designer.Report.Sections[idxOfRelatedSect];
			string relatedSectName = relatedSect.Name;

			// The EUD selection type follows the section kind, and the name reported to EUD is
			// always the header's name from the pair.
			switch (sect.Type)
			{
				case SectionType.ReportHeader:
				case SectionType.ReportFooter:
					selType = GrapeCity.ActiveReports.Design.SelectionType.ReportSection;
					if (sect is ReportHeader)
						relatedSectName = sect.Name;
					break;
				case SectionType.PageHeader:
				case SectionType.PageFooter:
					selType = GrapeCity.ActiveReports.Design.SelectionType.PageSection;
					if (sect is PageHeader)
						relatedSectName = sect.Name;
					break;
				case SectionType.GroupHeader:
				case SectionType.GroupFooter:
					selType = GrapeCity.ActiveReports.Design.SelectionType.GroupSection;
					if (sect is GroupHeader)
						relatedSectName = sect.Name;
					break;
			}

			bool doOperation = true;

			// Non-detail sections ask for confirmation, naming both sections of the pair.
			if (sect.Type != SectionType.Detail && DeletePrompt.CheckIfUserCancelledDeletion(sect.Name, relatedSect.Name))
				return;

			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanging(
					LayoutChangeType.SectionDelete,
					selType,
					relatedSectName, null, null, null, null,
					ref doOperation);

			if (!doOperation)
				return;

			using (DesignerTransaction dt = _designer.Host.CreateTransaction(CommonResources.DeleteSection))
			{
				// The higher index is removed first so the lower index still points at the right
				// section: for a header that is the partner footer, for a footer the section
				// itself. Controls are disposed before each removal, and both components are
				// destroyed after the change notification.
				switch (sect.Type)
				{
					case SectionType.ReportHeader:
					case SectionType.PageHeader:
					case SectionType.GroupHeader:
						{
							PropertyDescriptor prop = TypeDescriptor.GetProperties(_designer.Report)["Sections"];
							_designer.ComponentChangeService.OnComponentChanging(_designer.Report, prop);
							relatedSect.Controls.Dispose();
							_designer.Report.Sections.Remove(idxOfRelatedSect);
							sect.Controls.Dispose();
							_designer.Report.Sections.Remove(idxOfSect);
							_designer.ComponentChangeService.OnComponentChanged(_designer.Report, prop, null, null);
							_designer.Host.DestroyComponent(relatedSect);
							_designer.Host.DestroyComponent(sect);
							break;
						}
					case SectionType.GroupFooter:
					case SectionType.PageFooter:
					case SectionType.ReportFooter:
						{
							PropertyDescriptor prop = TypeDescriptor.GetProperties(_designer.Report)["Sections"];
							_designer.ComponentChangeService.OnComponentChanging(_designer.Report, prop);
							sect.Controls.Dispose();
							_designer.Report.Sections.Remove(idxOfSect);
							relatedSect.Controls.Dispose();
							_designer.Report.Sections.Remove(idxOfRelatedSect);
							_designer.ComponentChangeService.OnComponentChanged(_designer.Report, prop, null, null);
							_designer.Host.DestroyComponent(sect);
							_designer.Host.DestroyComponent(relatedSect);
							break;
						}
				}
				dt.Commit();
			}

			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanged(LayoutChangeType.SectionDelete);
		}	// method DeleteSection

		/// <summary>
		/// Deletes control from section
		/// </summary>
		/// <param name="control">Control to delete</param>
		/// <param name="sect">Section containing the control</param>
		private void RemoveControl(ARControl control, Section sect)
		{
			// EUD may veto. Otherwise the Controls change is announced around the removal, and the
			// component is destroyed last, after OnLayoutChanged.
			bool doOperation = true;
			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanging(
					LayoutChangeType.ControlDelete,
					SelectionType.Control,
					control.Name,
					null, null, null, null, ref doOperation);

			if (!doOperation)
				return;

			PropertyDescriptor prop = TypeDescriptor.GetProperties(sect)["Controls"];
			_designer.ComponentChangeService.OnComponentChanging(sect, prop);
			sect.Controls.Remove(control);
			_designer.ComponentChangeService.OnComponentChanged(sect, prop, null, null);
			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanged(LayoutChangeType.ControlDelete);

			_designer.Host.DestroyComponent(control);
		}	// method RemoveControl

		#endregion	// region Delete control processing

		#region Copy/Paste Control

		private void EditCopy()
		{
			if (_designer.Report == null)
				return;

			//sorting the control with respect to their parents index first, then their own index in child collection
			IEnumerable<ARControl> sorted = GetSelectedControls().OrderBy(control => _designer.Report.Sections.IndexOf(control.Parent as Section)).
			ThenBy(control => (control.Parent as Section).Controls.IndexOf(control));
			// The primary control's name is stored on the clipboard with the controls, so paste
			// can restore it as the primary selection.
			var primarySelection = _designer.SelectionSevice.PrimarySelection as ARControl;
			string primarySelectionName = primarySelection == null ? null : primarySelection.Name;
			var mgr = new SerializationManager(_designer.Host);
			mgr.SetClipboard(sorted.ToArray(), primarySelectionName);
		}	// method EditCopy

		internal void EditCut()
		{
			// Reports and sections cannot be cut. A cut copies first and then deletes with isCut
			// set, which skips the delete prompt.
			if (_designer.SelectionSevice.PrimarySelection is SectionReport || _designer.SelectionSevice.PrimarySelection is Section) // Cannot Cut Report or Section
				return;
			EditCopy();
			EditDelete(true);
		}	// method EditCut

		private void OnPaste()
		{
			bool pasteSuccessful = false;
			DesignerTransaction dt = null;

			IList<ARControl> clipboardControls;
			ARControl primarySelection;
			// The target section and clipboard controls are resolved inside the transaction, which
			// is committed only if the paste succeeds and cancelled otherwise.
			using (dt = _designer.Host.CreateTransaction(CommonResources.EditPaste))
			{
				Section section = GetPasteTargetSection();
				clipboardControls = GetClipboardControls(out primarySelection);
				bool isEditable = section != null && clipboardControls.Count > 0;
				// Without a stored primary, the first clipboard control becomes the primary
				// selection.
				if (isEditable)
					primarySelection = (primarySelection ?? clipboardControls.First());

				pasteSuccessful = isEditable && EditPaste(section, clipboardControls, primarySelection);

				if (pasteSuccessful)
					dt.Commit();
				else
					dt.Cancel();
			}

			if (pasteSuccessful)
			{
				// After commit the selection is set again with the primary first; with an EUD
				// service, the primary is also selected as a mouse-down selection.
				_designer.SelectionSevice.SetSelectedComponents(ConstructSelectedComponents(clipboardControls, primarySelection), SelectionTypes.Replace);
				if (primarySelection != null && _designer.EUDService != null)
					_designer.SelectionSevice.SetSelectedComponents(new[] { primarySelection }, SelectionTypes.MouseDown);
			}

		}	// method OnPaste

		/// <summary>
		/// Paste the given controls into the specified section selecting the given result control
		/// </summary>
		/// <param name="section">target section</param>
		/// <param name="clipboardControls">clipboard controls</param>
		/// <param name="primarySelection">control which will be passed to EUD designer</param>
		private bool EditPaste(Section section, IEnumerable<ARControl> clipboardControls, ARControl primarySelection)
		{
			if (section == null)
				throw new ArgumentNullException("section");

			if (clipboardControls == null)
				throw new ArgumentNullException("clipboardControls");


			// Every control must be acceptable in the target section; a single refusal aborts the
			// whole paste and returns false.
			foreach (ARControl reportControl in clipboardControls)
			{
				bool acceptItem = BehaviorsImpl.AcceptItemByPaste(section, reportControl);
				if (!acceptItem)
					return false;
			}

			bool doOperation = true;

			GetControlOffSet();

			SectionReport report = _designer.Host.RootComponent as SectionReport;
			var pastedControls = new List<ARControl>();
			foreach (ARControl control in clipboardControls)
			{
				// Update all related summary boxes
				if (control is ReportInfo)
				{
					// ReportInfo controls pasted into a group header summarize that group. In a
					// group footer the group is the section at Count - 1 - index, or null if that
					// section is not a GroupHeader.
					if (section is GroupHeader)
					{
						((ReportInfo)control).SummaryGroup = section.Name;
						((ReportInfo)control).SummaryRunning = SummaryRunning.Group;
					}
					else if (section is GroupFooter)
					{
						int _selectedIndex = report.Sections.IndexOf(section);
						int count = report.Sections.Count;
						string GroupName = null;
						if (_selectedIndex != -1)
						{
							_selectedIndex = count - _selectedIndex - 1;
							if (_selectedIndex != -1)
							{
								GroupHeader obj = report.Sections[_selectedIndex] as GroupHeader;
								if (obj != null)
								{
									GroupName = obj.Name;
								}
							}
						}

						((ReportInfo)control).SummaryGroup = GroupName;
						((ReportInfo)control).SummaryRunning = SummaryRunning.Group;
					}

				}

				// EUD may reject each control. doOperation carries over from one control to the
				// next, and only controls reached while it is true are pasted.
				if (_designer.EUDService != null)
				{
					_designer.EUDService.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, control.Name,
						 control, null, null, section.Name, ref doOperation);
				}
				if (doOperation)
				{
					pastedControls.Add(control);
				}
			}

			int pasteCount = pastedControls.Count;
			if (pasteCount > 0)
			{
				// PastePlacement.Paste computes one offset from the pasted bounds, the primary's
				// index, print width by section height, the existing controls and the grid step;
				// every control moves by it, so their relative layout is kept.
				IEnumerable<RectangleF> allBounds = pastedControls.Select(control => control.Bounds);
				int primaryIndex = pastedControls.IndexOf(primarySelection);
				SizeF uiSize = new SizeF(report.PrintWidth, section.Height);
				IEnumerable<RectangleF> sectionControls = section.Controls.Cast<ARControl>().Select(control => control.Bounds);
				SizeF gridSize = new SizeF(1f / GridSettings2.GridX, 1f / GridSettings2.GridY);
				SizeF delta = PastePlacement.Paste(allBounds, primaryIndex, uiSize, sectionControls, gridSize, 0);
				foreach (ARControl movedControl in pastedControls)
					movedControl.Location += delta;

				IComponentChangeService changeService = (IComponentChangeService)_designer.Host.GetService(typeof(IComponentChangeService));
				PropertyDescriptor prop = TypeDescriptor.GetProperties(section)["Controls"];
				// Controls join the section inside one Controls change notification, and those
				// implementing ISupportInitialize get EndInit after being added.
				changeService.OnComponentChanging(section, prop);
				section.Controls.AddRange(pastedControls.ToArray());
				foreach (ISupportInitialize reportControl in pastedControls.OfType<ISupportInitialize>())
					reportControl.EndInit();
				changeService.OnComponentChanged(section, prop, null, null);

				// The section grows to the lowest pasted bottom if needed, and then
				// SizeToFit(false) runs; OnLayoutChanged is raised only if the last EUD answer
				// left doOperation true.
				float maxBottom = pastedControls.Max(control => control.Top + control.Height);
				if (section.Height < maxBottom && section.Height != maxBottom)
				{
					prop = TypeDescriptor.GetProperties(section)["Height"];
					if (prop != null)
						prop.SetValue(section, maxBottom);
				}

				if (_designer.EUDService != null && doOperation)
					_designer.EUDService.OnLayoutChanged(LayoutChangeType.ControlAdd);
				section.SizeToFit(false);
				_designer.SelectionSevice.SetSelectedComponents(ConstructSelectedComponents(pastedControls, primarySelection), SelectionTypes.Replace);
			}

			// True when at least one control was pasted.
			return pasteCount != 0;
		}	// method EditPaste

		private List<ARControl> ConstructSelectedComponents(IList<ARControl> controls, ARControl primarySelection)
		{
			// The primary comes first, followed by the other controls in their original order.
			var pastedControls = new List<ARControl>();
			if (primarySelection != null)
				pastedControls.Add(primarySelection);
			pastedControls.AddRange(controls.Where(control => control != primarySelection));
			return pastedControls;
		}	// method ConstructSelectedComponents

		/// <summary>
		/// Gets the offset to be used depending on the selected controls
		/// </summary>
		private PointF GetControlOffSet()
		{
			// Computes an offset below the current selection: X is the smallest left among the
			// selected controls and Y is their largest bottom plus one vertical grid step.
			// Example: a bottom of 1.5 with GridY 8 gives Y = 1.625. With no selected controls the
			// offset is empty.
			PointF pt_controlOffSet = PointF.Empty;
			RectangleF maxControlPosition = new Rectangle();
			RectangleF controlPosition = RectangleF.Empty;
			float maxY = 0;
			float maxX = 0;

			// -1 marks X and Y as not yet set, so the first control's position is always taken.
			maxControlPosition.X = maxControlPosition.Y = -1;
			ICollection cC = _designer.SelectionSevice.GetSelectedComponents();
			if (_designer.GetSelectedControlCount() == 0)
				return pt_controlOffSet;

			foreach (object t_cntrl in cC)
			{
				//looping thru the component collection to get the length and height which will be used to set the offset for control being pasted.
				ARControl t_cntl = t_cntrl as ARControl;

				if (t_cntl == null)
					continue;

				controlPosition = t_cntl.GetBounds();
				if ((controlPosition.X < maxControlPosition.X) || maxControlPosition.X == -1)
					maxControlPosition.X = controlPosition.X;
				if ((controlPosition.Y < maxControlPosition.Y) || maxControlPosition.Y == -1)
					maxControlPosition.Y = controlPosition.Y;
				if (controlPosition.Right > maxY)
					maxY = controlPosition.Right;
				if (controlPosition.Bottom > maxX)
					maxX = controlPosition.Bottom;
			}

			maxControlPosition.Height = maxX - controlPosition.Top;
			maxControlPosition.Width = maxY - controlPosition.Right;

			pt_controlOffSet.X = maxControlPosition.X;
			pt_controlOffSet.Y = maxX + (1f / GridSettings2.GridY);
			return (pt_controlOffSet);
		}	// method GetControlOffSet

		private Section GetPasteTargetSection()
		{
			if (_designer.Report == null)
				return null;
			// Target order: a selected section, else the parent of a selected control, else the
			// Detail section; when no section is selected and DetailSectionIndex is -1, the result
			// is null.
			Section t_curSection = _designer.SelectionSevice.PrimarySelection as Section;

			if (t_curSection == null)
			{
				if (_designer.DetailSectionIndex == -1)
					return null;

				ARControl curControl = _designer.SelectionSevice.PrimarySelection as ARControl;

				if (curControl != null)
				{
					t_curSection = curControl.Parent as Section;
				}

				if (t_curSection == null)
					t_curSection = _designer.Report.Sections[_designer.DetailSectionIndex];
			}

			// Inherited sections, and the Detail section of a master report, refuse pasting.
			if (_designer.InheritanceService != null &&
				_designer.InheritanceService.GetInheritanceAttribute(t_curSection).InheritanceLevel != InheritanceLevel.NotInherited)
				return null;

			if (_designer.Report != null)
			{
				if (_designer.Report.MasterReport && t_curSection.Type == SectionType.Detail)
					return null;
			}

			return t_curSection;
		}	// method GetPasteTargetSection

		private IList<ARControl> GetClipboardControls(out ARControl primarySelection)
		{
			primarySelection = null;
			List<ARControl> pastedControls = new List<ARControl>();

			// Returns an empty list, never null, when the clipboard holds no controls;
			// primarySelection is whatever the serialization manager returns, or null.
			if (SerializationManager.ControlsAvailable)
			{
				var manager = new SerializationManager(_designer.Host);
				var controls = manager.GetClipboardControls(out primarySelection);
				if (controls != null)
				{
					pastedControls.AddRange(controls);
				}
			}

			return pastedControls;
		}	// method GetClipboardControls

		#endregion	// region Copy/Paste Control

		#region Insertion methods

		/// <summary>
		/// Creates a new group header and footer pair and inserts before the current section
		/// If current section is page header or footer then it will be a main group
		/// </summary>
		private void InsertGroupHF()
		{
			if (_designer.Report == null)
				return;

			int count = 0;
			SectionCollection sections = _designer.Report.Sections;

			for (int i = 0, sectionsCount = sections.Count; i < sectionsCount; i++)
				if (sections[i] is GroupHeader)
					++count;

			// No group is added once 32 group headers exist; an error is shown through IUIService
			// instead.
			if (count >= 32)
			{
				((IUIService)_designer.Host.GetService(typeof(IUIService))).
					ShowError("Too many groups. ActiveReports supports a maximum of 32 groups");
				return;
			}

			System.ComponentModel.Design.Serialization.INameCreationService nameCreationSvr =
				(System.ComponentModel.Design.Serialization.INameCreationService)_designer.Host.GetService(
					typeof(System.ComponentModel.Design.Serialization.INameCreationService));
			// Names are created before the EUD call so the service sees the new header's name.
			string groupHeaderName = nameCreationSvr.CreateName(_designer.Host.Container, typeof(GroupHeader));
			string groupFooterName = nameCreationSvr.CreateName(_designer.Host.Container, typeof(GroupFooter));

			bool doOperation = true;

			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanging(
					LayoutChangeType.SectionAdd,
					SelectionType.GroupSection,
					groupHeaderName,
					null, null, null, null, ref doOperation);

			if (!doOperation)
				return;

			DesignerTransaction dt = _designer.Host.CreateTransaction(CommonResources.UNDOINSERTREGROUPHEADERFOOTER);

			using (dt)
			{
				_designer.Report.Sections.InsertGroupHF(groupHeaderName, groupFooterName);
				dt.Commit();
			}
			// Selects a section by position, (Count - 1) / 2 - 1 after insertion with integer
			// division. Example: 5 sections give index 1; an index of -1 selects nothing.
			int selectedIndex = (int)((sections.Count - 1) / 2) - 1;

			if (selectedIndex != -1)
			{
				Section sectionToSelect = sections[selectedIndex];
				_designer.SelectionSevice.SetSelectedComponents(new Object[] { sectionToSelect }, SelectionTypes.Replace);
			}

			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanged(LayoutChangeType.SectionAdd);
		}	// method InsertGroupHF

		/// <summary>
		/// Inserts a new report header and footer into the report
		/// </summary>
		private void InsertReportHF()
		{
			if (_designer.Report == null)
				return;

			// A report whose first section is already a ReportHeader gets nothing new.
			if(_designer.Report.Sections.Count > 0 && _designer.Report.Sections[0] is ReportHeader)
				return;

			bool doOperation = true;

			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanging(
					LayoutChangeType.SectionAdd,
					SelectionType.GroupSection,
					_designer.Report.Sections.GetNewSectionName(SectionType.ReportHeader),
					null, null, null, null, ref doOperation);

			if (!doOperation)
				return;

			DesignerTransaction dt = _designer.Host.CreateTransaction(CommonResources.UNDOINSERTREPORTHEADERFOOTER);

			using (dt)
			{
				_designer.Sections.InsertReportHF();
				dt.Commit();
			}

			// The first section is selected after insertion.
			Section sectionToSelect = _designer.Report.Sections[0];

			_designer.SelectionSevice.SetSelectedComponents(new Object[] { sectionToSelect }, SelectionTypes.Replace);

			if (_designer.EUDService != null)
				_designer.EUDService.OnLayoutChanged(LayoutChangeType.SectionAdd);
		}	// method InsertReportHF

		/// <summary>
		/// Inserts a new page header and footer into the report
		/// </summary>
		private void InsertPageHF()
		{
			if (_designer.Report == null)
				return;

			// EUD is consulted only when no page header exists yet.
			bool hasPageHeader = false;
			foreach (Section t_sect in _designer.Report.Sections)
				if (t_sect is PageHeader)
				{
					hasPageHeader = true;
					break;
				}

			bool doOperation = true;

			if (_designer.EUDService != null && !hasPageHeader)
				_designer.EUDService.OnLayoutChanging(
					LayoutChangeType.SectionAdd,
					SelectionType.PageSection,
					_designer.Report.Sections.GetNewSectionName(SectionType.PageHeader),
					null, null, null, null, ref doOperation);

			if (!doOperation)
				return;

			DesignerTransaction dt = _designer.Host.CreateTransaction(CommonResources.UNDOINSERTPAGEHEADERFOOTER);

			using (dt)
			{
				_designer.Report.Sections.InsertPageHF();
				dt.Commit();
			}

			// Selects the first PageHeader found. If none existed before, the section at the
			// position where the search stopped is selected again and EUD is told of the addition.
			int count = 0;
			for(; count < _designer.Report.Sections.Count; ++count)
				if (_designer.Report.Sections[count] is PageHeader)
				{
					Section sectionToSelect = _designer.Report.Sections[count];
					_designer.SelectionSevice.SetSelectedComponents(new Object[] { sectionToSelect }, SelectionTypes.Replace);
					break;
				}

			if (!hasPageHeader)
			{
				Section sectionToSelect = _designer.Report.Sections[count];
				_designer.SelectionSevice.SetSelectedComponents(new Object[] { sectionToSelect }, SelectionTypes.Replace);
				if (_designer.EUDService != null)
					_designer.EUDService.OnLayoutChanged(LayoutChangeType.SectionAdd);
			}
		}	// method InsertPageHF

		#endregion

		#region Zoom

		/// <summary>
		/// Zooms the design surface to a higher resolution using Report Designer's Zoom method.
		/// </summary>
		private void OnZoomIn()
		{
			// Passes a step of +0.1 to UpdateZoom; the ZoomIn state handler uses CanZoomIn for
			// enablement.
			_designer.UpdateZoom(0.1f);
		}	// method OnZoomIn

		/// <summary>
		/// Zooms the design surface to a Lower resolution using Report Designer's Zoom method.
		/// </summary>
		private void OnZoomOut()
		{
			_designer.UpdateZoom(-0.1f);
		}	// method OnZoomOut

		#endregion	// Zoom

		private static void SetGridMode(object mode)
		{
			// A non-GridMode argument cycles None to Lines to Dots; from Dots, or any other value,
			// no case matches and the mode stays.
			if(!(mode is GridMode))
				switch(GridSettings2.GridMode)
				{
					case GridMode.None:
						GridSettings2.GridMode = GridMode.Lines;
						break;
					case GridMode.Lines:
						GridSettings2.GridMode = GridMode.Dots;
						break;
				}
			else
				GridSettings2.GridMode = (GridMode)mode;
		}

		private bool IsMultiControlsSelected(int count)
		{
			// Locked controls disable the command; count is an exclusive lower bound on the number
			// of selected controls.
			return !_designer.LockControls && GetSelectedControls().Length > count;
		}	// method IsMultiControlsSelected

		private bool IsSnapToGridActionsAllowed()
		{
			// Requires unlocked controls, the designer tab, and at least one selected control.
			return !_designer.LockControls && _designer.DesignerTabActive && _designer.GetSelectedControlCount() != 0;
		}	// method IsSnapToGridActionsAllowed

		private bool IsFormatBorderEnabled()
		{
			// Each selected component must be a control other than a cross-section control, line,
			// page break or input field; an empty selection disables the border commands.
			ICollection selectedComponents = _designer.SelectionSevice.GetSelectedComponents();
			if (selectedComponents.Count == 0)
				return false;

			foreach (object component in selectedComponents)
			{
				ARControl control = component as ARControl;
				if (control == null)
					return false;
				if (control is CrossSectionControl || control is Line || control is PageBreak || control is InputField)
					return false;
			}
			return true;
		}	// method IsFormatBorderEnabled

		private bool IsReorderGroupsEnabled()
		{
			// Enabled when any group header or group footer section exists.
			if (_designer.Report == null)
				return false;

			foreach (Section section in _designer.Report.Sections)
			{
				if (section.Type == SectionType.GroupFooter || section.Type == SectionType.GroupHeader)
					return true;
			}
			return false;
		}	// method IsReorderGroupsEnabled

		internal bool CanEditPaste()
		{
			// Needs controls on the clipboard. If SerializationManager.HasCSCInClipboard reports
			// false, paste is enabled without checking a target; otherwise the target section must
			// accept a CrossSectionBox.
			if (!SerializationManager.ControlsAvailable)
				return false;
			if (!SerializationManager.HasCSCInClipboard())
				return true;
			return BehaviorsImpl.AcceptItemByPaste(GetPasteTargetSection(), typeof(CrossSectionBox));
		}	// method CanEditPaste

		internal bool CanEditCopy()
		{
			return _designer.GetSelectedControlCount() != 0;
		}	// method CanEditCopy

		/// <summary>
		/// Is Delete menu enabled?
		/// </summary>
		internal bool CanEditDelete()
		{
			// A null or empty selection disables Delete.
			ICollection controls = _designer.SelectionSevice.GetSelectedComponents();
			if (controls == null)
				return false;

			int count = controls.Count;
			if (count == 0)
				return false;

			if (count == 1)
			{
				if (_designer.SelectionSevice.PrimarySelection is SectionReport)
					return false;

				Section section = _designer.SelectionSevice.PrimarySelection as Section;
				if (section != null)
					return !(section.Type == SectionType.Detail);
			}

			// More than one selected component, or a single component that is not a section, still
			// requires a primary selection.
			return count > 0 && _designer.SelectionSevice.PrimarySelection != null;
		}	// method CanEditDelete

		private bool CanSelectAll()
		{
			// Off the designer tab the command follows the RTF editor; on it, the primary
			// selection must be a section or a control.
			if(!_designer.DesignerTabActive)
				return _designer.IsRTFEditorActive;

			return _designer.SelectionSevice.PrimarySelection is Section || _designer.SelectionSevice.PrimarySelection is ARControl;
		}	// method CanSelectAll

		#endregion Command Methods

		/// <summary>
		/// Helper class for nudge selection command
		/// </summary>
		/// <remarks>Shows snap lines for a while and then hides them</remarks>
		private sealed class NudgeSelectionHelper : IDisposable
		{
			/// <summary>
			/// The timer runs once per nudge: each move starts it, and Tick stops it before ending
			/// the move.
			/// </summary>
			public NudgeSelectionHelper(DesignSurfaceView surfaceViewControl)
			{
				if (surfaceViewControl == null)
					throw new ArgumentNullException("surfaceViewControl");

				_surfaceViewControl = surfaceViewControl;
				_timer = new Timer() {Interval = NudgeSnapLinesDelay};
				_timer.Tick += _timer_Tick;
			}

			/// <summary>
			/// Ends any pending move before releasing the timer; later calls do nothing.
			/// </summary>
			public void Dispose()
			{
				if (!_disposed)
				{
					Reset();
					_timer.Tick -= _timer_Tick;
					_timer.Dispose();
					_disposed = true;
				}
			}

			public SizeF MoveControlsAndHighlight(SizeF delta, IEnumerable<IControlItem> controlItems, HitTestPoints hitPoint, MoveControlsOptions options)
			{
				// Any earlier move is ended first, so each nudge starts a fresh move on the
				// container surface with the views of all given items.
				Reset();
				_activeSurface = _surfaceViewControl.ContainerSurface;
				List<IControlItemView> views = new List<IControlItemView>();
				foreach (IControlItem controlItem in controlItems)
				{
					views.AddRange(_surfaceViewControl.GetControlViews(controlItem));	
				}
				
				_activeSurface.BeginMove(views, hitPoint);
				
				// MoveByStep returns the step actually applied under the given options; that step
				// is painted as decoration and returned to the caller.
				SizeF result = _activeSurface.MoveByStep(delta, options);
				_activeSurface.PaintDecoration(result, options);
				_timer.Start();
				return result;
			}

			public void Reset()
			{
				_timer.Stop();
				EndMove();
			}

			private void _timer_Tick(object sender, EventArgs e)
			{
				_timer.Stop();
				// EndMove is posted to the view through BeginInvoke and skipped if the view has no
				// handle, in which case the move stays open until the next Reset.
				if(_surfaceViewControl.IsHandleCreated)
					_surfaceViewControl.BeginInvoke(new Action(EndMove));
			}

			private void EndMove()
			{
				// Clearing _activeSurface makes a second EndMove call a no-op, so the timer path
				// and Reset cannot end the same move twice.
				if (_activeSurface != null)
				{
					_activeSurface.EndMove();
					_activeSurface = null;
				}
			}

			private readonly DesignSurfaceView _surfaceViewControl;
			private readonly Timer _timer;
			/// <summary>
			/// Non-null only while a nudge move is open.
			/// </summary>
			private IDesignSurface _activeSurface;
			private bool _disposed;
		}

		/// <summary>
		/// Timer interval, in milliseconds, for how long snap lines stay visible after a nudge.
		/// </summary>
		public const int NudgeSnapLinesDelay = 1000;
		private readonly ReportDesigner.ReportDesigner _designer;
		private readonly NudgeSelectionHelper _nudgeHelper;
		private readonly MultiSelectedControlsAdapter _multiSelectedControlsAdapter;
		/// <summary>
		/// Optional; set by SetNudgeHelperBehavior and checked by NudgeSelection for an active
		/// capture.
		/// </summary>
		private NudgeSelectionInterceptBehavior _nudgeSelectionInterceptor;
	}
}
