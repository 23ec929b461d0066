/*
 * Provides the design-time designer for text report items. It paints an item's text, padding,
 * borders and selection frame on the design surface, hosts an in-place rich-text editor, and
 * offers smart-panel actions and a data field selector. Initialize resolves the CoreUIService,
 * builds the body glyph (which creates the mouse and keyboard behavior) and registers an action
 * list whose UI commands send clipboard and editing commands to the in-place editor. Style values
 * such as padding, wrap mode, colors and font are evaluated in UpdateRenderingObjects and cached,
 * and the glyph reads them while painting. Component, scale and parent changes go through
 * SynchEditorWithComponent, which either refreshes an open editor or invalidates the glyph so it
 * is redrawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CommandID = System.ComponentModel.Design.CommandID;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Abstract base for text item designers; CreateWizard only handles CheckBoxDesigner and
    /// TextBoxDesigner subclasses, and the nested glyph, behavior and action list all reach back
    /// into this designer's private UI service and editor state.
    /// </summary>
    public abstract class TextItemDesigner : ReportItemDesigner, IFieldSelectorDesigner, IFontStyleDesigner, IWizardProvider
    {
        #region internal class TextBoxActionList

        /// <summary>
        /// Smart-panel action list for the text item: lists the designer's properties under three
        /// headers and exposes the methods marked UICommand, which InferCommandItems collects, to
        /// route standard editing commands to the in-place editor.
        /// </summary>
        private sealed class TextBoxActionList : TextFormattingDesigner
        {
            private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
            private const string ReportUIContextCommandSet = "15A1F97F-378D-43FA-BF6C-171F3B473B29";
            /// <summary>
            /// OnReportProperties is bound only to this ID through its attribute, but its body also
            /// accepts ReportPropertiesCommandId when that ID is the one being executed.
            /// </summary>
            private const int PropertiesWindowCommandId = 397;
            private const int ReportPropertiesCommandId = 28;
            private const int EditActionCommandId = 61472;
            private const int CopyCommandId = 15;
            private const int CutCommandId = 16;
            private const int DeleteCommandId = 17;
            private const int PasteCommandId = 26;
            private const int SelectAllCommandId = 31;

            private readonly TextItemDesigner _designer;
            private readonly Type _componentType;

            /// <summary>
            /// The base constructor receives designer.ReportItem before the null check below runs,
            /// so the check only rejects the list after base construction.
            /// </summary>
            public TextBoxActionList(TextItemDesigner designer, Type type) : base(designer.ReportItem)
            {
                _designer = designer;
                // A designer without a report item cannot supply property targets to
                // GetSortedActionItems, so construction is refused with an ArgumentException.
                if (designer.ReportItem == null)
                {
                    throw new ArgumentException("component");
                }

                _componentType = type;
            }

            /// <summary>
            /// Builds the smart-panel items: the three headers first, then one property item per
            /// shadow property descriptor that IsDesignerProperty accepts for the component type,
            /// and finally the inferred command items.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var actionItemCollection = new DesignerActionItemCollection
                {
                    new DesignerActionHeaderItem("Appearance"),
                    new DesignerActionHeaderItem("Data"),
                    new DesignerActionHeaderItem("International")
                };
                foreach (var item in _designer.ShadowProperties.PropertyDescriptors
                    .Where(descriptor => IsDesignerProperty(descriptor, _componentType)))
                {
                    // Descriptors declared on TextItemDesigner, such as the localized Value
                    // property, must be read and written through the designer; all other
                    // descriptors target the report item itself.
                    actionItemCollection.Add(new DesignerActionPropertyItem(item, item.ComponentType == typeof(TextItemDesigner) ? (IComponent)_designer : _designer.ReportItem));
                }

                InferCommandItems(this, actionItemCollection);
                return actionItemCollection;
            }

            /// <summary>
            /// Handles the properties command by opening the smart panel on its home page; the
            /// command being run is read from the execution context rather than from the
            /// parameters.
            /// </summary>
            [UICommand(StandardCommandSet, PropertiesWindowCommandId, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnReportProperties(ICollection param, out ICollection output)
            {
                CommandID commandID = PeekExecutionContext() as CommandID;
                output = null;
                if (commandID == null)
                {
                    return CommandStatus.UnsupportedCommand;
                }
                if (commandID.ID == PropertiesWindowCommandId || commandID.ID == ReportPropertiesCommandId)
                {
                    // CreateWizard reads SmartPanelTarget, so it has to be set before ShowUI
                    // builds the panel.
                    _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    if (Component != null && Component.Site != null)
                    {
                        var designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                        if (designerActionUIService != null)
                        {
                            designerActionUIService.ShowUI(Component);
                        }
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Opens the smart panel directly on the action page for the edit-action command.
            /// </summary>
            [UICommand(ReportUIContextCommandSet, EditActionCommandId)]
            private CommandStatus OnEditAction(ICollection param, out ICollection output)
            {
                CommandID commandID = PeekExecutionContext() as CommandID;
                output = null;
                if (commandID == null)
                {
                    return CommandStatus.UnsupportedCommand;
                }
                if (commandID.ID == EditActionCommandId)
                {
                    _designer.SmartPanelTarget = SmartPanelPage.ActionPage;
                    if (Component != null && Component.Site != null)
                    {
                        var designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                        if (designerActionUIService != null)
                        {
                            designerActionUIService.ShowUI(Component);
                        }

                        // Resets the target so the next time the panel opens it starts on the home
                        // page again; this reset only happens when the component has a site.
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Deletes only the text selected in a focused in-place editor; with no focused editor
            /// it does nothing and still reports NoError.
            /// </summary>
            [UICommand(StandardCommandSet, DeleteCommandId, "UpdateDeleteStatus")]
            private CommandStatus OnDelete(ICollection param, out ICollection output)
            {
                output = null;
                RichTextItemEditor editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
                if (_designer._uiService != null)
                {
                    if (editor != null && editor.Focused)
                    {
                        editor.DeleteSelection();
                        return CommandStatus.NoError;
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Copies to the clipboard only when the in-place editor exists and has some text
            /// selected; otherwise the command is a no-op.
            /// </summary>
            [UICommand(StandardCommandSet, CopyCommandId, "UpdateCopyCutStatus")]
            private CommandStatus OnCopy(ICollection param, out ICollection output)
            {
                output = null;
                RichTextItemEditor editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
                if (_designer._uiService != null && editor != null && editor.SelectedText.Length != 0)
                {
                    editor.Copy();
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same rules as copy: the editor must exist and have a non-empty selection before Cut
            /// runs.
            /// </summary>
            [UICommand(StandardCommandSet, CutCommandId, "UpdateCopyCutStatus")]
            private CommandStatus OnCut(ICollection param, out ICollection output)
            {
                output = null;
                RichTextItemEditor editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
                if (_designer._uiService != null && editor != null && editor.SelectedText.Length != 0)
                {
                    editor.Cut();
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Pastes whenever an editor exists; whether paste should be offered at all is decided
            /// separately by UpdatePasteStatus.
            /// </summary>
            [UICommand(StandardCommandSet, PasteCommandId, "UpdatePasteStatus")]
            private CommandStatus OnPaste(ICollection param, out ICollection output)
            {
                output = null;
                RichTextItemEditor editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
                if (_designer._uiService != null && editor != null)
                {
                    editor.Paste();
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Select-all only applies to a focused in-place editor, so it never selects report
            /// items here.
            /// </summary>
            [UICommand(StandardCommandSet, SelectAllCommandId)]
            private CommandStatus OnSelectAll(ICollection param, out ICollection output)
            {
                output = null;
                RichTextItemEditor editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
                if (_designer._uiService != null)
                {
                    if (editor != null && editor.Focused)
                    {
                        editor.SelectAll();
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Status callback named in the copy and cut attributes: the commands are enabled only
            /// while the in-place editor exists and its selection length is greater than zero.
            /// </summary>
            private CommandState UpdateCopyCutStatus(int cmdID)
            {
                var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
                var enabled = _designer._uiService != null && editor != null && editor.SelectionLength > 0;
                return new CommandState(true, enabled, false);
            }

            /// <summary>
            /// Delete is enabled only while the in-place editor exists and has keyboard focus,
            /// matching what OnDelete can act on.
            /// </summary>
            private CommandState UpdateDeleteStatus(int cmdID)
            {
                var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
                var enabled = _designer._uiService != null && editor != null && editor.Focused;
                return new CommandState(true, enabled, false);
            }

            /// <summary>
            /// Paste is enabled only for a focused editor when at least one clipboard format is one
            /// the editor can paste; Any stops at the first match.
            /// </summary>
            private CommandState UpdatePasteStatus(int cmdID)
            {
                var enabled = false;
                var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
                if (_designer._uiService != null && editor != null && editor.Focused)
                {
                    var dataObject = Clipboard.GetDataObject();
                    if (dataObject != null)
                    {
                        string[] formats = dataObject.GetFormats();
                        if (formats != null)
                        {
                            try
                            {
                                // A Win32Exception raised while reading clipboard formats is
                                // swallowed, which leaves paste disabled rather than failing the
                                // status query.
                                if (formats.Any(f => editor.CanPaste(DataFormats.GetFormat(f))))
                                {
                                    enabled = true;
                                }
                            }
                            catch (Win32Exception)
                            {
                            }
                        }
                    }
                }

                return new CommandState(true, enabled, false);
            }
        }

        #endregion internal class TextBoxActionList

        #region private class TextBoxBehavior : FieldSelectorBehavior

        /// <summary>
        /// Behavior attached to the body glyph: double-clicks and typed keys open and focus the
        /// in-place editor, dragging or resizing first pulls focus back to the designer, and
        /// hovering shows the value expression in a tooltip.
        /// </summary>
        private sealed class TextBoxBehavior : FieldSelectorBehavior, IDisposable
        {
            private const int FieldSelectorYPadding = 2;

            /// <summary>
            /// Keys that go straight to the base behavior instead of opening the editor:
            /// navigation, modifier, Delete, Escape and menu or Windows keys.
            /// </summary>
            private static readonly ICollection<Keys> PassthroughKeys =
                new[]
                {
                    Keys.Delete,
                    Keys.ControlKey,
                    Keys.ShiftKey,
                    Keys.Right,
                    Keys.Left,
                    Keys.Up,
                    Keys.Down,
                    Keys.Apps,
                    Keys.LWin,
                    Keys.RWin,
                    Keys.Escape
                };

            private readonly TextItemDesigner _textBoxDesigner;

            private TooltipForm _tooltipForm;
            private bool _disposed;

            /// <summary>
            /// The designer is stored only when it has a component; the other members read
            /// _textBoxDesigner without checking it again.
            /// </summary>
            public TextBoxBehavior(TextItemDesigner tb) : base(tb)
            {
                if (tb == null || tb.Component == null)
                {
                    return;
                }

                _textBoxDesigner = tb;
            }

            /// <summary>
            /// Idempotent: the tooltip form is disposed once and the flag makes later calls return
            /// at once.
            /// </summary>
            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                if (_tooltipForm != null)
                {
                    _tooltipForm.Dispose();
                    _tooltipForm = null;
                }

                _disposed = true;
            }

            /// <summary>
            /// Shows the default cursor while the in-place editor has focus, and the base
            /// behavior's cursor otherwise.
            /// </summary>
            public override Cursor Cursor
            {
                get
                {
                    RichTextBox editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner);
                    return editor != null && editor.Focused ? Cursors.Default : base.Cursor;
                }
            }

            /// <summary>
            /// A left click on the visible field-selector icon matches the empty first branch, so
            /// only the base behavior handles it. Any other non-right double-click inside the glyph
            /// of a focused, selected designer reuses or creates the editor, hides the selector,
            /// activates the editor without selecting all text and re-sends the click so the editor
            /// receives it.
            /// </summary>
            public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
            {
                if (_textBoxDesigner._uiService != null)
                {
                    var tbtg = g as TextItemBodyGlyph;
                    if ((tbtg != null && tbtg.FieldSelectorBounds.Contains(mouseLoc)) && (button == MouseButtons.Left) &&
                        ((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector)
                    {
                    }
                    else if (button != MouseButtons.Right && _textBoxDesigner.Focused && _textBoxDesigner.IsComponentSelected &&
                             g.Bounds.Contains(mouseLoc))
                    {
                        RichTextItemEditor editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner)
                                                               as RichTextItemEditor ??
                                                               _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);
                        if (editor != null)
                        {
                            ((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false; // do not select a field - just activate the text editor
                            ActivateEditor(editor, false);
                            ReportDesignHelpers.ReSendInput(button, mouseLoc);
                        }
                    }
                }
                return base.OnMouseDoubleClick(g, button, mouseLoc);
            }

            /// <summary>
            /// Pulling focus away from a focused editor before the drag starts makes its LostFocus
            /// handler save and close it.
            /// </summary>
            internal override void OnBeginDrag(Glyph g, EventArgs e)
            {
                GrabFocus();
                base.OnBeginDrag(g, e);
            }

            /// <summary>
            /// As with dragging, resizing first takes focus from the in-place editor so edits are
            /// saved before the size changes.
            /// </summary>
            internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs args)
            {
                GrabFocus();
                base.OnMouseSizeCapture(g, args);
            }

            /// <summary>
            /// Pass-through keys, Ctrl-modified keys, or a missing UI service go to the base
            /// behavior. Any other key opens or reuses the editor; if it is already focused the key
            /// is left alone. For example, typing A on a selected item hides the selector,
            /// activates the editor with all text selected and re-sends A, so it replaces the text.
            /// </summary>
            public override void OnKeyDown(Glyph g, KeyEventArgs e)
            {
                if (PassthroughKeys.Contains(e.KeyCode) || _textBoxDesigner._uiService == null || e.Modifiers == Keys.Control)
                {
                    base.OnKeyDown(g, e);
                    return;
                }

                RichTextItemEditor editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as RichTextItemEditor ??
                                                       _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);
                // A focused editor is already receiving keystrokes itself, so the key is not
                // handled again here.
                if (editor == null || editor.Focused)
                {
                    return;
                }

                // Clear this, we want to edit the text - don't want selector
                ((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;

                ActivateEditor(editor, true);

                // Enter and F2 only open the editor; any other key is re-sent so it becomes the
                // first typed character.
                if (e.KeyCode != Keys.Return && e.KeyCode != Keys.F2)
                {
                    ReportDesignHelpers.ReSendInput(e);
                }

                e.Handled = true;
            }

            /// <summary>
            /// Invalidates the selection frame before activation so it repaints, hooks LostFocus so
            /// leaving the editor saves and closes it, and with selectAll selects from 0 to
            /// TextLength. Command states are refreshed so copy, cut and paste enablement follow
            /// the now active editor.
            /// </summary>
            internal void ActivateEditor(RichTextItemEditor editor, bool selectAll)
            {
                InvalidateSelectionFrame();
                editor.LostFocus += TextBoxDesignerLostFocus;
                editor.Focus();
                editor.Activate();
                if (selectAll)
                {
                    editor.Select(0, editor.TextLength);
                }
                if (_textBoxDesigner.CommandsStatus != null)
                {
                    _textBoxDesigner.CommandsStatus.InvalidateCommandsState();
                }
            }

            /// <summary>
            /// Only acts when an editor exists and has focus; moving focus to the designer triggers
            /// the editor's LostFocus handling, and the behavior service is updated afterwards.
            /// </summary>
            private void GrabFocus()
            {
                var editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as RichTextItemEditor;

                if (editor == null || !editor.Focused)
                {
                    return;
                }

                _textBoxDesigner.Focus();
                _textBoxDesigner.BehaviorService.Update();
            }

            #region Tooltip

            /// <summary>
            /// The tooltip form is created on first hover and reused; its text is refreshed each
            /// time from the current value expression.
            /// </summary>
            public override bool OnMouseEnter(Glyph g)
            {
                if (_tooltipForm == null)
                {
                    _tooltipForm = new TooltipForm(_textBoxDesigner);
                }
                _tooltipForm.SetText(_textBoxDesigner.GetValueExpressionAsString());
                _tooltipForm.ShowWithoutFocus();
                return base.OnMouseEnter(g);
            }

            public override bool OnMouseLeave(Glyph g)
            {
                if (_tooltipForm != null)
                {
                    _tooltipForm.HideForm();
                }
                return base.OnMouseLeave(g);
            }

            #endregion Tooltip

            /// <summary>
            /// Runs when the editor loses focus. Unhooking first matters because ActivateEditor
            /// adds the handler on every activation; the edit is saved without moving focus to the
            /// report or forcing immediate destruction, and then the frame is repainted.
            /// </summary>
            private void TextBoxDesignerLostFocus(object sender, EventArgs e)
            {
                RichTextItemEditor editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as RichTextItemEditor;
                if (editor == null)
                {
                    return;
                }

                editor.LostFocus -= TextBoxDesignerLostFocus;
                _textBoxDesigner.DeactivateEditor(ExitType.Save, false, false);

                InvalidateSelectionFrame();
            }

            /// <summary>
            /// Assumes ControlGlyph is a TextItemBodyGlyph and invalidates only the region its
            /// selection frame covers.
            /// </summary>
            private void InvalidateSelectionFrame()
            {
                _textBoxDesigner.BehaviorService.Invalidate(((TextItemBodyGlyph)_textBoxDesigner.ControlGlyph).GetSelectionFrameBounds());
            }
        }

        #endregion private class TextBoxBehavior : FieldSelectorBehavior

        #region internal class TextItemBodyGlyph : FieldSelectorGlyph

        /// <summary>
        /// Body glyph that paints the text item in the designer and owns the behavior created for
        /// it. The drawing factory combines the designer's fonts and metrics with the line-breaking
        /// setting from the global configuration.
        /// </summary>
        internal class TextItemBodyGlyph : FieldSelectorGlyph, IDisposable
        {
            /// <summary>
            /// Writing-mode values compared case-insensitively: tb-rl means vertical right-to-left
            /// text, lr-tb is the horizontal mode.
            /// </summary>
            private const string TbRl = "tb-rl";
            private const string LrTb = "lr-tb";
            private bool _disposed;

            private readonly DesignTextRenderer.GcDrawingFactory _drawingFactory;

            public TextItemBodyGlyph(BehaviorService behavior, TextItemDesigner control)
                : base(behavior, control)
            {
                // The glyph and its behavior both need the in-place editor UI service, so a
                // designer without one is refused.
                if (control == null || control._uiService == null)
                {
                    throw new InvalidOperationException("Invalid textbox designer");
                }

                Behavior = new TextBoxBehavior(control);
                var config = GlobalServices.Instance.EnsureConfigurationManager(null);
                _drawingFactory = new DesignTextRenderer.GcDrawingFactory(control.FontsFactory, control.MetricsProvider, config.GetLineBreaking());
            }

            private TextItemDesigner ComponentDesigner
            {
                get { return base.ComponentDesigner as TextItemDesigner; }
            }

            /// <summary>
            /// A non-empty rate that does not parse as a float counts as set; a numeric rate counts
            /// only when it differs from 100. For example "100" gives false, "80" gives true and an
            /// empty value gives false.
            /// </summary>
            private bool IsMinCondenseRateSet
            {
                get
                {
                    var minRate = ComponentDesigner.StyleDesigner.ComputedStyle.MinCondenseRate.ToString();
                    var hasRate = !string.IsNullOrEmpty(minRate);
                    float res;
                    if (float.TryParse(minRate, out res))
                    {
                        hasRate = res != 100;
                    }

                    return hasRate;
                }
            }

            /// <summary>
            /// While a condense rate is set the writing mode is forced to lr-tb, which turns off
            /// vertical layout here and the right-to-left effect of tb-rl.
            /// </summary>
            private string WritingMode
            {
                get
                {
                    return IsMinCondenseRateSet ? LrTb : ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.WritingMode);
                }
            }

            private string UprightInVerticalText
            {
                get
                {
                    return ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.UprightInVerticalText);
                }
            }

            /// <summary>
            /// Right-to-left if the designer's RightToLeft is Yes or the text runs vertically in
            /// tb-rl mode.
            /// </summary>
            private bool IsRightToLeft
            {
                get
                {
                    return ComponentDesigner.RightToLeft == RightToLeft.Yes ||
                        string.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);
                }
            }

            private bool IsVertical
            {
                get { return string.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase); }
            }

            /// <summary>
            /// A bound item whose parent has a glyph uses the parent glyph's UI context, so
            /// commands come from the container; otherwise the text box context applies.
            /// </summary>
            public override Guid UIContext
            {
                get
                {
                    if (ControlIsBound && ComponentDesigner != null && ComponentDesigner.Parent != null && ComponentDesigner.Parent.ControlGlyph != null)
                    {
                        return ComponentDesigner.Parent.ControlGlyph.UIContext;
                    }
                    return UIContexts.TextboxUIContext;
                }
            }

            /// <summary>
            /// Painting order matters: the item is drawn through PerformPaint and the state
            /// restored to undo its changes, then the selection frame, then the borders under a
            /// clip that keeps them off the frame or inside the item, and finally the
            /// field-selector image. The finally block restores the saved state whatever happens.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                var oldState = pe.Graphics.Save();
                try
                {
                    if (!PaintSelectionOnly(pe))
                    {
                        RichTextItemEditor.PerformPaint(ComponentDesigner, pe.Graphics, true, false);
                        pe.Graphics.Restore(oldState);
                    }
                    if (ComponentDesigner.IsComponentSelected)
                    {
                        DrawSelectionFrame(pe.Graphics);
                    }
                    if (!PaintSelectionOnly(pe))
                    {
                        // Carve out a hole so the selection screen is outset and doesn't overlap text
                        if (ComponentDesigner.IsComponentSelected)
                        {
                            // Bound items exclude the selection frame region from the clip so
                            // borders do not cover it.
                            if (ControlIsBound)
                            {
                                Region selectionFrameBounds = GetSelectionFrameBounds();
                                pe.Graphics.SetClip(selectionFrameBounds, CombineMode.Exclude);
                            }
                            else
                            {
                                //adjust clipping for non-bound reports by including one extra row and col to the right and bottom
                                Rectangle pbounds = Bounds;
                                // Widening and heightening by one pixel keeps the right and bottom
                                // border lines inside the intersected clip.
                                pbounds.Width++;
                                pbounds.Height++;
                                //clip the painting to the actual report item so we don't show the text inside
                                pe.Graphics.SetClip(pbounds, CombineMode.Intersect);
                            }
                        }
                        RenderBorders(pe.Graphics, 1f);
                    }
                    if (((IFieldSelectorDesigner)ComponentDesigner).ShowFieldSelector)
                    {
                        pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);
                    }
                }
                finally
                {
                    pe.Graphics.Restore(oldState);
                }
            }

            /// <summary>
            /// Refreshes the background cache for the current bounds, paints the background (the
            /// design background image or a fresh solid brush of the designer back color) across
            /// the clip bounds, then draws the text over it.
            /// </summary>
            internal void RenderText(Graphics graphics)
            {
                ComponentDesigner.UpdateBackgroundCache(graphics, Bounds);

                // The previous brush is disposed before a new one may be assigned below.
                if (ComponentDesigner.bgBrush != null)
                {
                    ComponentDesigner.bgBrush.Dispose();
                }

                if (ComponentDesigner.DesignBackgroundImage != null)
                {
                    ReportDesignHelpers.FillBackgroundThroughRectangle(graphics, ComponentDesigner.MetricsProvider,
                        ComponentDesigner.DesignBackgroundImage, ClipBounds, Bounds);
                }
                else
                {
                    ComponentDesigner.bgBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
                    graphics.FillRectangle(ComponentDesigner.bgBrush, ClipBounds);
                }

                RenderText(graphics, Bounds);
            }

            /// <summary>
            /// Uses the open editor's live text, or else a shortened form of the value expression.
            /// Padding in twips is converted to display units and handed to RenderDecorations,
            /// which may change it; decorations are drawn even when the text is empty and the
            /// method returns.
            /// </summary>
            private void RenderText(Graphics graphics, Rectangle componentBounds)
            {
                var editor = ComponentDesigner._uiService.GetInPlaceEditor(ComponentDesigner) as RichTextItemEditor;
                string text = editor != null ? editor.Text : ReportDesignHelpers.ShortenDisplayText(ComponentDesigner.GetValueExpressionAsString());
                var conv = ComponentDesigner.ConversionService;

                float leftPad = conv.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Left);
                float rightPad = conv.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Right);
                float bottomPad = conv.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Bottom);
                float topPad = conv.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Top);
                RenderDecorations(graphics, componentBounds, ref leftPad, ref topPad, ref rightPad, ref bottomPad);

                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                ComponentAlignment halign;
                ComponentVerticalAlignment valign;
                TextJustify justify;
                CalculateAlignments(out halign, out valign, out justify);

                var angle = CalculateAngle();

                // Item size is converted to display units while character and line spacing stay in
                // twips, falling back to 0 when the designer gives no value.
                TextSettings textSettings = new TextSettings
                {
                    Height = conv.VerticalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Height),
                    Width = conv.HorizontalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Width),
                    CharacterSpacing = ComponentDesigner.CharacterSpacing?.ToTwips() ?? 0,
                    ForeColor = ComponentDesigner.ForeColor,
                    LineSpacing = ComponentDesigner.LineSpacing?.ToTwips() ?? 0,
                    Angle = angle,
                    FontInfo = ComponentDesigner.FontInfo,
                    Justify = justify,
                    HorizontalAlignment = halign,
                    IsVertical = IsVertical,
                    VerticalAlignment = valign,
                    IsRightToLeft = IsRightToLeft,
                    PaddingBottom = bottomPad,
                    PaddingLeft = leftPad,
                    PaddingRight = rightPad,
                    PaddingTop = topPad,
                    Background = ComponentDesigner.BackgroundBrush.Color,
                    WrapMode = ComponentDesigner.WrapMode,
                    UprightInVerticalText = GetUprightTextMode(UprightInVerticalText)
                };

                DesignTextRenderer.RenderText(graphics, componentBounds, textSettings, text, _drawingFactory);
            }

            /// <summary>
            /// Only TextBoxDesigner items without a condense rate get an angle. An expression is
            /// evaluated and used only when the result is a number, leaving 0 otherwise; a constant
            /// is converted from its string form, so "90" yields 90.
            /// </summary>
            private float CalculateAngle()
            {
                float angle = 0;
                if (ComponentDesigner is TextBoxDesigner && !IsMinCondenseRateSet)
                {
                    if (ComponentDesigner.StyleDesigner.ComputedStyle.Angle.IsExpression)
                    {
                        var value = ComponentDesigner.Evaluator.Evaluate(ComponentDesigner.StyleDesigner.ComputedStyle.Angle);
                        if (value != null && value.IsNumber())
                        {
                            angle = Convert.ToSingle(value);
                        }
                    }
                    else
                    {
                        angle = Convert.ToSingle(ComponentDesigner.StyleDesigner.ComputedStyle.Angle.ToString());
                    }
                }
                return angle;
            }

            /// <summary>
            /// Base mapping passes the designer's alignment and justification through unchanged;
            /// subclasses may override it to compute different values.
            /// </summary>
            protected virtual void CalculateAlignments(out ComponentAlignment halign, out ComponentVerticalAlignment valign, out TextJustify justify)
            {
                halign = ComponentDesigner.Alignment;
                valign = ComponentDesigner.VerticalAlignment;
                justify = ComponentDesigner.TextJustify;
            }

            /// <summary>
            /// Modifies paddings to use decorations.
            /// </summary>
            protected virtual void RenderDecorations(Graphics graphics, Rectangle componentBounds, ref float leftPad, ref float topPad, ref float rightPad, ref float bottomPad)
            {
            }

            /// <summary>
            /// Matches the two known names case-insensitively; any other value, including null,
            /// maps to UprightTextMode.None.
            /// </summary>
            protected virtual UprightTextMode GetUprightTextMode(string str)
            {
                if (string.Equals(str, "Digits", StringComparison.InvariantCultureIgnoreCase))
                {
                    return UprightTextMode.Digits;
                }

                if (string.Equals(str, "DigitsAndLatinLetters", StringComparison.InvariantCultureIgnoreCase))
                {
                    return UprightTextMode.DigitsAndLatinLetters;
                }

                return UprightTextMode.None;
            }

            /// <summary>
            /// Idempotent; disposes the behavior when it is disposable, which closes its tooltip
            /// form.
            /// </summary>
            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                IDisposable disposable = Behavior as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                _disposed = true;
            }
        }

        #endregion internal class TextItemBodyGlyph : FieldSelectorGlyph

        #region internal struct ComponentPadding

        /// <summary>
        /// Immutable snapshot of the item's computed padding, each side evaluated through the
        /// designer's evaluator and converted to twips when the struct is built.
        /// </summary>
        internal struct ComponentPadding
        {
            private readonly float _bottom;
            private readonly float _left;
            private readonly float _right;
            private readonly float _top;

            public ComponentPadding(TextItemDesigner tc)
            {
                // Every side is first set to zero and then replaced by its evaluated padding
                // length.
                _left = 0.0f;
                _top = 0.0f;
                _right = 0.0f;
                _bottom = 0.0f;

                IPadding padding = tc.StyleDesigner.ComputedStyle.Padding;
                _left = tc.Evaluator.EvaluateAsLength(padding.Left).ToTwips();
                _top = tc.Evaluator.EvaluateAsLength(padding.Top).ToTwips();
                _right = tc.Evaluator.EvaluateAsLength(padding.Right).ToTwips();
                _bottom = tc.Evaluator.EvaluateAsLength(padding.Bottom).ToTwips();
            }

            public float Left
            {
                get { return _left; }
            }

            public float Top
            {
                get { return _top; }
            }

            public float Right
            {
                get { return _right; }
            }

            public float Bottom
            {
                get { return _bottom; }
            }
        }

        #endregion internal struct ComponentPadding


        private enum SmartPanelPage
        {
            HomePage,
            ActionPage
        }

        /// <summary>
        /// Chooses which smart-panel page CreateWizard builds; the command handlers set it just
        /// before showing the panel.
        /// </summary>
        private SmartPanelPage SmartPanelTarget { get; set; }

        /// <summary>
        /// Chooses the wizard by the concrete designer type and the target page, checking
        /// CheckBoxDesigner first. Any other designer type, or a target that matches no case, ends
        /// in ExceptionHelper.ThrowInvalidOperationException.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            var checkBoxDesigner = this as CheckBoxDesigner;
            if (checkBoxDesigner != null)
            {
                switch (SmartPanelTarget)
                {
                    case SmartPanelPage.ActionPage:
                        return TextBoxWizard.CreateActionPageWizard(checkBoxDesigner);
                    case SmartPanelPage.HomePage:
                        return TextBoxWizard.CreateCheckBoxHomePageWizard(checkBoxDesigner);
                }
            }
            else
            {
                var textBoxDesigner = this as TextBoxDesigner;
                if (textBoxDesigner != null)
                {
                    switch (SmartPanelTarget)
                    {
                        case SmartPanelPage.ActionPage:
                            return TextBoxWizard.CreateActionPageWizard(textBoxDesigner);
                        case SmartPanelPage.HomePage:
                            return TextBoxWizard.CreateHomePageWizard(textBoxDesigner);
                    }
                }
            }

            ExceptionHelper.ThrowInvalidOperationException();
            return null;
        }

        /// <summary>
        /// Delegates to the body glyph, which paints the background and then the text.
        /// </summary>
        internal void RenderText(Graphics graphics)
        {
            _controlGlyph.RenderText(graphics);
        }

        /// <summary>
        /// Uses the item's own background image when its source and all its value, MIME type and
        /// repeat settings are explicit. If anything is inherited, a new image is built from the
        /// computed style; with no component or style designer the result is null.
        /// </summary>
        protected override BackgroundImage BackgroundImage
        {
            get
            {
                if (Component == null)
                {
                    return null;
                }

                BackgroundImage backgroundImage = ReportItem.Style.BackgroundImage;
                if (backgroundImage.Source != ImageSource.Inherited &&
                    !StyleExpressionExtensions.IsInheritedValue(backgroundImage.Value) &&
                    !StyleExpressionExtensions.IsInheritedValue(backgroundImage.MIMEType) &&
                    !StyleExpressionExtensions.IsInheritedValue(backgroundImage.BackgroundRepeat))
                {
                    return backgroundImage;
                }

                if (StyleDesigner != null)
                {
                    IBackgroundImage computedImage = StyleDesigner.ComputedStyle.BackgroundImage;
                    return new BackgroundImage
                    {
                        Source = computedImage.Source,
                        Value = computedImage.Value,
                        MIMEType = computedImage.MIMEType,
                        BackgroundRepeat = computedImage.BackgroundRepeat
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Reading this ensures the rendering objects exist, so the cached wrap mode has been
        /// computed from the style.
        /// </summary>
        private WrapMode WrapMode
        {
            get
            {
                EnsureRenderingObjects();
                return _cachedWrapMode;
            }
        }

        /// <summary>
        /// Returns an empty string for an empty expression, so callers never get null.
        /// </summary>
        internal string GetValueExpressionAsString()
        {
            var expr = Value;
            return !ReportDesignHelpers.IsEmptyExpression(expr) ? expr.ToString() : string.Empty;
        }

        /// <summary>
        /// Top padding from the computed style, converted to vertical display units.
        /// </summary>
        internal int GetTopPaddingShift()
        {
            IPadding padding = StyleDesigner.ComputedStyle.Padding;
            return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Top));
        }

        internal int GetBottomPaddingShift()
        {
            IPadding padding = StyleDesigner.ComputedStyle.Padding;
            return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Bottom));
        }

        /// <summary>
        /// Returns bounding rectangle for the ReportItem's visible area
        /// </summary>
        /// <returns>
        /// This returns bounding rect with top padding shift and bottom padding shift.
        /// </returns>
        internal Rectangle GetRenderingBounds()
        {
            int topOffset = GetTopPaddingShift();
            int bottomOffset = GetBottomPaddingShift();
            return new Rectangle(this.ClientRectangle.X,
                                 this.ClientRectangle.Y + topOffset,
                                 this.ClientRectangle.Width,
                                 this.ClientRectangle.Height - topOffset - bottomOffset);
        }

        /// <summary>
        /// Turns on in-place editing of the TextBox.
        /// </summary>
        internal void ActivateEditor()
        {
            // Only activates an editor that already exists; it does not create one.
            var editor = _uiService.GetInPlaceEditor(this) as RichTextItemEditor;
            if (editor == null)
            {
                return;
            }

            ((TextBoxBehavior)ControlGlyph.Behavior).ActivateEditor(editor, true);
        }

        /// <summary>
        /// Moves focus back to the designer once the editor is destroyed.
        /// </summary>
        internal void DeactivateEditor(ExitType exitType)
        {
            DeactivateEditor(exitType, true, false);
        }

        /// <summary>
        /// Saves and asks the UI service to destroy the editor at once, then moves focus to the
        /// designer.
        /// </summary>
        internal void DeactivateEditorImmediately()
        {
            DeactivateEditor(ExitType.Save, true, true);
        }

        /// <summary>
        /// The _deactivating flag makes nested calls made while the editor is being destroyed
        /// return at once. If the UI service refuses to destroy the editor, ActivateEditor is
        /// queued with BeginInvoke so editing resumes after the current message. Focus moves to the
        /// designer only after a successful destroy, and command states are refreshed in every
        /// case.
        /// </summary>
        private void DeactivateEditor(ExitType exitType, bool transfereFocusToOpenReport, bool immediately)
        {
            if (_deactivating)
            {
                return;
            }

            _deactivating = true;

            bool destroyed = _uiService.TryToDestroyInPlaceEditor(this, exitType, immediately);
            if (!destroyed)
            {
                BeginInvoke(new MethodInvoker(ActivateEditor));
            }

            if (destroyed && transfereFocusToOpenReport)
            {
                Focus();
            }

            _deactivating = false;

            if (_commandsStatus != null)
            {
                _commandsStatus.InvalidateCommandsState();
            }
        }

        #region Private Stuff
        // Class Members
        private DataObjectNavigatorService2 _dataObjectService;
        /// <summary>
        /// Backs the field-selector visibility flag that the behavior turns off when editing
        /// starts.
        /// </summary>
        private bool _showFieldSelector;
        private DataSourceSchemaCache _dataSourceSchemaCacheService;

        private RichTextItemEditor _editor;
        private ICommandStateNotifier _commandsStatus;
        private TextItemBodyGlyph _controlGlyph;
        /// <summary>
        /// Reentrancy guard for DeactivateEditor.
        /// </summary>
        private bool _deactivating;
        private CoreUIService _uiService;
        private bool _isDisposed;

        /// <summary>
        /// Resolved from the service provider on first use and then cached.
        /// </summary>
        internal ICommandStateNotifier CommandsStatus
        {
            get { return _commandsStatus ?? (_commandsStatus = (ICommandStateNotifier)GetService(typeof(ICommandStateNotifier))); }
        }

        /// <summary>
        /// Created lazily on first access and disposed with the designer.
        /// </summary>
        internal RichTextItemEditor Editor
        {
            get { return _editor ?? (_editor = new RichTextItemEditor(this)); }
        }

        /// <summary>
        /// Filled by UpdateRenderingObjects; read through Padding and WrapMode, which make sure
        /// they are up to date first.
        /// </summary>
        private ComponentPadding _cachedPadding;
        private WrapMode _cachedWrapMode;

        internal FontInfo FontInfo { get; set; }

        internal Brush ForeBrush { get; private set; }

        /// <summary>
        /// Initializes new instance of TextItemDesigner class for text objects.
        /// </summary>
        protected TextItemDesigner()
        {
            // Registers the extra shadow property before Initialize runs.
            AddShadowProxies();
        }


        /// <summary>
        /// Initializes designer, called after setting the <see cref="P:Component"/> property.
        /// </summary>
        /// <param name="component">The component being designed.</param>
        public override void Initialize(IComponent component)
        {
            // Base initialization comes first so GetService works; the UI service must be resolved
            // before the glyph, whose constructor throws without it; the action list is added
            // last.
            base.Initialize(component);

            // Get UI service
            _uiService = GetService(typeof(CoreUIService)) as CoreUIService;
            _controlGlyph = InitializeControlGlyph();
            ActionLists.Add(new TextBoxActionList(this, component.GetType()));
        }

        /// <summary>
        /// Virtual so subclasses can supply a glyph with their own alignment or decoration
        /// rendering.
        /// </summary>
        internal virtual TextItemBodyGlyph InitializeControlGlyph()
        {
            return new TextItemBodyGlyph(BehaviorService, this);
        }

        #endregion Private Stuff

        /// <summary>
        /// The setter ignores repeated values and, unless the designer is disposed, invalidates the
        /// control area in the adorner window so the icon appears or disappears.
        /// </summary>
        bool IFieldSelectorDesigner.ShowFieldSelector
        {
            get { return _showFieldSelector; }
            set
            {
                if (_showFieldSelector == value)
                {
                    return;
                }
                _showFieldSelector = value;
                if (!_isDisposed)
                {
                    BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
                }
            }
        }

        /// <summary>
        /// The selector is unavailable while the in-place editor has focus, when the report has no
        /// data and the item sits in the body section, or when the item is protected; otherwise the
        /// data-field visibility rule decides.
        /// </summary>
        bool IFieldSelectorDesigner.FieldSelectorEnabled
        {
            get
            {
                var editor = _uiService.GetInPlaceEditor(this);
                if (editor != null && editor.Focused)
                {
                    return false;
                }

                if (!HasReportData && ParentSectionIsBody)
                {
                    return false;
                }
                if (ReportDesignHelpers.IsItemProtected(this))
                {
                    return false;
                }

                var visible = ReportDesignHelpers.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
                return visible;
            }
        }

        /// <summary>
        /// Resolved once from the service provider and cached.
        /// </summary>
        DataSourceSchemaCache IFieldSelectorDesigner.DataSourceSchemaCacheService
        {
            get
            {
                if (_dataSourceSchemaCacheService == null)
                {
                    _dataSourceSchemaCacheService = GetService(typeof(DataSourceSchemaCache))
                        as DataSourceSchemaCache;
                }
                return _dataSourceSchemaCacheService;
            }
        }

        DataObjectNavigatorService2 IFieldSelectorDesigner.DataObjectService
        {
            get
            {
                if (_dataObjectService == null)
                {
                    _dataObjectService = GetService(typeof(DataObjectNavigatorService2))
                        as DataObjectNavigatorService2;
                }
                return _dataObjectService;
            }
        }

        PageReport IFieldSelectorDesigner.GetReportDefinition()
        {
            return GetReportDefinition();
        }

        /// <summary>
        /// Group fields are rejected; numeric or date fields are accepted; otherwise only Object,
        /// Boolean and String type codes are allowed.
        /// </summary>
        bool IFieldSelectorDesigner.IsFieldTypeAllowed(SchemaField field)
        {
            if (field is SchemaGroupField)
            {
                return false;
            }

            if (ReportDesignHelpers.IsNumericOrDateField(field))
            {
                return true;
            }

            switch (Type.GetTypeCode(field.DataType))
            {
                case TypeCode.Object:
                case TypeCode.Boolean:
                case TypeCode.String:
                    return true;
            }

            return false;
        }

        void IFieldSelectorDesigner.OnFieldSelectorSetValue(SchemaField field, ExpressionInfo val)
        {
            // Goes through the shadow property so the change uses the designer's Value setter,
            // including its localization handling.
            SetShadowProperty("Value", val);
        }

        internal override bool IsTransparent
        {
            get { return IsTransparentItem(); }
        }

        internal override bool IsTransparentParent
        {
            get { return IsParentsTransparent(); }
        }

        /// <summary>
        /// Reading this ensures the cached padding exists first.
        /// </summary>
        internal ComponentPadding Padding
        {
            get
            {
                EnsureRenderingObjects();
                return _cachedPadding;
            }
        }

        /// <summary>
        /// Default alignment values for the base designer; subclasses override these properties
        /// with their own values.
        /// </summary>
        internal virtual ComponentAlignment Alignment
        {
            get { return ComponentAlignment.General; }
        }

        internal virtual TextJustify TextJustify
        {
            get { return TextJustify.Auto; }
        }

        internal virtual ComponentVerticalAlignment VerticalAlignment
        {
            get { return ComponentVerticalAlignment.Top; }
        }

        /// <summary>
        /// Null means no line spacing, which the glyph turns into 0.
        /// </summary>
        internal virtual Length? LineSpacing
        {
            get { return null; }
        }

        internal virtual Length? CharacterSpacing
        {
            get { return null; }
        }

        internal void InitializeRenderingProperties()
        {
            EnsureRenderingObjects();
        }

        /// <summary>
        /// Rebuilds the cached rendering values. An InvalidCastException while building the font
        /// keeps the previous font. An empty or transparent color falls back to black. The
        /// background brush is only created when none exists. Wrap mode is matched in lower case:
        /// "NoWrap" gives NoWrap, "CharWrap" gives CharWrap, and anything else, including an empty
        /// string, gives WordWrap. The editor or glyph is refreshed last.
        /// </summary>
        protected override void UpdateRenderingObjects()
        {
            base.UpdateRenderingObjects();
            try
            {
                FontInfo = ReportDesignHelpers.CreateFontFrodalteVikStyles(this);
                Font = FontInfo.ToNative();
            }
            catch (InvalidCastException)
            {
                //do nothing unless hit as UpdateRenderingObjects hits lots of code paths regularly
            }

            var foreColor = ReportDesignHelpers.ColorFromString(Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.Color));
            if (foreColor.IsEmpty || foreColor == Color.Transparent)
            {
                foreColor = Color.Black;
            }
            ForeColor = foreColor;
            ForeBrush = new SolidBrush(ForeColor);
            
            if (bgBrush == null)
            {
                BackColor = Color.FromKnownColor(KnownColor.Window);
                bgBrush = new SolidBrush(BackColor);
            }
            _cachedPadding = new ComponentPadding(this);

            switch (Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.WrapMode).ToLower(CultureInfo.InvariantCulture))
            {
                case "nowrap":
                    _cachedWrapMode = WrapMode.NoWrap;
                    break;
                case "charwrap":
                    _cachedWrapMode = WrapMode.CharWrap;
                    break;

                default:
                    _cachedWrapMode = WrapMode.WordWrap;
                    break;
            }
            SynchEditorWithComponent();
        }

        /// <summary>
        /// An empty expression becomes the Length made from a null string; anything else is
        /// evaluated.
        /// </summary>
        protected Length? GetExpressionAsLength(ExpressionInfo length)
        {
            return ReportDesignHelpers.IsEmptyExpression(length) ? (Length)(string)null : Evaluator.EvaluateAsLength(length);
        }

        /// <summary>
        /// Returns null, not an empty string, for an empty expression.
        /// </summary>
        protected string GetExpressionAsString(ExpressionInfo expr)
        {
            return ReportDesignHelpers.IsEmptyExpression(expr) ? null : Evaluator.EvaluateAsString(expr);
        }

        /// <summary>
        /// After base cleanup the foreground brush is disposed and cleared; without one there is
        /// nothing to release.
        /// </summary>
        protected internal override void DeleteRenderingObjects()
        {
            base.DeleteRenderingObjects();

            if (ForeBrush == null)
            {
                return;
            }
            ForeBrush.Dispose();
            ForeBrush = null;
        }

        internal TextItem ReportItem
        {
            get { return base.ReportItem as TextItem; }
        }

        public override Glyph ControlGlyph
        {
            get { return _controlGlyph; }
        }

        /// <summary>
        /// New text items start with 2pt padding on all four sides.
        /// </summary>
        public override void InitializeComponentDefaults()
        {
            base.InitializeComponentDefaults();
            if (ReportItem == null)
            {
                return;
            }

            StyleDesigner.Padding = new PaddingDesigner((ExpressionInfo)"2pt", (ExpressionInfo)"2pt", (ExpressionInfo)"2pt", (ExpressionInfo)"2pt");
        }

        /// <summary>
        /// Only Value is copied, and only when both items are text items.
        /// </summary>
        public override void CopyReportItemProperties(ReportItem fromItem)
        {
            var from = fromItem as TextItem;
            if (ReportItem == null || from == null)
            {
                return;
            }
            ReportItem.Value = from.Value;
        }

        public bool? FontStyleChanged { get; set; }
        public bool FontStyleResult { get; set; }

        #region Properties
        [ShadowProperty("PropertyValue", "PropertyValueDescription")]
        [Category("Data")]
        public ExpressionInfo Value
        {
            get
            {
                // Reads the value stored for the current report's localization, falling back to
                // the item's own Value; ExpressionInfo.FromString turns the stored string back
                // into an expression.
                return ReportDesignHelpers.GetLocalizedValue(GetReport(), ReportItem.Name, nameof(Value), ReportItem.Value, ExpressionInfo.FromString);
            }
            set
            {
                // The item's own Value is written only when no localized value was stored.
                if (!ReportDesignHelpers.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(Value), value))
                {
                    ReportItem.Value = value;
                }
            }
        }

        /// <summary>
        /// An unsited item yields null, which the localization helpers receive as the report.
        /// </summary>
        private Report GetReport()
        {
            if (ReportItem.Site == null)
            {
                return null;
            }
            var report = GetReportDefinition();
            return report?.Report;
        }

        #endregion

        private void AddShadowProxies()
        {
            // A temporary TextBox instance only serves as the source for describing the
            // DataElementStyle property to add.
            TextItem textItem = new PageReportModel.TextBox();
            AddProperty(textItem, x => x.DataElementStyle, Categories.Data,
                        new DescriptionAttribute(CommonResources.PropertyDataElementStyleDescription), new DisplayNameAttribute(CommonResources.PropertyDataElementStyle));
        }

        /// <summary>
        /// Disposes any objects contained by this designer.
        /// </summary>
        /// <param name="disposing">We're doing disposing rather than finalization.</param>
        protected override void Dispose(bool disposing)
        {
            // Idempotent; the base Dispose always runs in the finally block, even if releasing
            // resources throws.
            if (_isDisposed)
            {
                return;
            }
            try
            {
                if (disposing)
                {
                    if (ForeBrush != null)
                    {
                        ForeBrush.Dispose();
                        ForeBrush = null;
                    }
                    if (_editor != null)
                    {
                        _editor.Dispose();
                    }
                    if (_controlGlyph != null)
                    {
                        // The glyph is disposed, which disposes its behavior, and then taken off
                        // the behavior service so it is no longer painted.
                        _controlGlyph.Dispose();
                        BehaviorService.RemoveGlyph(_controlGlyph);
                    }
                }
                _isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void OnScaleChanged(object sender, EventArgs e)
        {
            // Refreshes the editor or redraws before the base handles the new scale.
            SynchEditorWithComponent();
            base.OnScaleChanged(sender, e);
        }

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (_isDisposed)
            {
                return;
            }

            // A style sheet change matters only when this item uses a named style.
            if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
            {
                _styleChanged = true;
            }
            // Changes to other components, not this one or its style designer, trigger a refresh
            // only when that component is sited, and then go to the base handler.
            if (e == null || (e.Component != Component && !IsComponentStyleDesigner(e.Component)))
            {
                var component = e == null ? null : e.Component as IComponent;
                if (component != null && component.Site != null)
                {
                    SynchEditorWithComponent();
                }

                base.OnComponentChanged(sender, e);
                return;
            }

            // Both branches resync whenever a member is named; a change event without a member
            // only marks the style as changed.
            if (e.Member != null && string.Compare(e.Member.Name, "Value", true, CultureInfo.InvariantCulture) == 0)
            {
                SynchEditorWithComponent();
            }
            else if (e.Member != null && string.Compare(e.Member.Name, "Value", true, CultureInfo.InvariantCulture) != 0)
            {
                SynchEditorWithComponent();
            }

            _styleChanged = true;

            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// An open editor refreshes itself from the component; otherwise the glyph is invalidated
        /// so its cached background is rebuilt on the next paint.
        /// </summary>
        protected void SynchEditorWithComponent()
        {
            var editor = _uiService.GetInPlaceEditor(this) as RichTextItemEditor;
            if (editor != null)
            {
                editor.SynchEditorWithComponent();
                return;
            }
            RedrawComponent();
        }

        internal void RedrawComponent()
        {
            // The background cache must be marked dirty before invalidating, or the repaint would
            // reuse the old background.
            SetBackgroundCacheDirty();
            BehaviorService.Invalidate(ControlGlyph.Bounds);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            SynchEditorWithComponent();
        }

        protected override void OnParentBackColorChanged(EventArgs e)
        {
            base.OnParentBackColorChanged(e);
            SynchEditorWithComponent();
        }

        protected internal override void OnRename(string oldName, string newName)
        {
            // Localized Value entries are stored under the item name, so a rename moves them to
            // the new name.
            ReportDesignHelpers.MoveLocalizedValues(GetReport(), oldName, newName, nameof(Value));
        }
    }
}
