/*
 * Supplies two designer pieces: a type converter that lists a report's embedded style sheet names
 * in a drop-down, and a rich-text control for editing a text item's value in place. The converter
 * reads a StyleSheetDesigner from the property grid context and reaches the report through the
 * designer host's root component. The editor keeps two forms of the value: ActualText, the full
 * expression, and the control's Text, a shortened display form. SetActualText and SetDisplayText
 * convert between them, and SynchComponentWithEditor and SynchEditorWithComponent move the value
 * between the editor and the designer's "Value" shadow property. Painting switches between native
 * rich-edit drawing and the designer's own rendering depending on focus, through the UserPaint
 * style.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
        /// <summary>
        /// Converter for a style sheet name property. The drop-down button is always shown, but it
        /// is filled with names only when the edited designer's source is Embedded.
        /// </summary>
        internal class StyleSheetNameConverter : GrapeCity.ActiveReports.Design.DdrDesigner.Tools.FieldsListStringExpressionInfoConverter
        {
            /// <summary>
            /// Gets if this object supports a standard set of values that can be
            /// picked from a list.
            /// </summary>
            /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides the context information.</param>
            /// <returns>If <c>true</c> then object supports a standard set of values that can be picked from a list; otherwise, <c>false</c>.</returns>
            public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
            {
                // causes the drop down button to always be displayed 
                return true;
            }

            /// <summary>
            /// Gets a collection of standard values for the data type this type converter is designed for.
            /// </summary>
            /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides the context information.</param>
            /// <returns>A System.ComponentModel.TypeConverter.StandardValuesCollection that holds a standard set of values that the object supports .</returns>
            public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
            {
                // GetSource falls back to External when there is no context or the instance is not
                // a StyleSheetDesigner, so only an embedded-source designer reaches the branch
                // below.
                var Source = GetSource(context);
                if (Source == GrapeCity.ActiveReports.PageReportModel.StyleSheetSource.Embedded)
                {
                    GrapeCity.ActiveReports.PageReport rep = GetCurrentReport(context);
                    // Any missing link from the root report to its embedded style sheets yields
                    // null rather than an empty list.
                    if (rep == null || rep.Report == null || rep.Report.EmbeddedStyleSheets == null)
                    {
                        return null;
                    }

                    // Names are copied in collection order. For example, two embedded sheets give
                    // a two-element array in stored order, and a report with no sheets gives a
                    // zero-length array and an empty drop-down.
                    string[] styleSheetNames = new string[rep.Report.EmbeddedStyleSheets.Count];
                    for (int i = 0; i < rep.Report.EmbeddedStyleSheets.Count; ++i)
                    {
                        styleSheetNames[i] = rep.Report.EmbeddedStyleSheets[i].Name;
                    }

                    return new System.ComponentModel.TypeConverter.StandardValuesCollection(styleSheetNames);
                }
                else
                {
                    // A non-embedded source gets an empty collection, so the button still appears
                    // (GetStandardValuesSupported returns true) but offers no entries.
                    return new System.ComponentModel.TypeConverter.StandardValuesCollection(new System.Collections.Specialized.StringCollection());
                }
            }

            /// <summary>
            /// Reads the source from the instance being edited in the property grid. A null context
            /// and a different instance type both default to External.
            /// </summary>
            private GrapeCity.ActiveReports.PageReportModel.StyleSheetSource GetSource(System.ComponentModel.ITypeDescriptorContext context)
            {
                if (context == null)
                {
                    return GrapeCity.ActiveReports.PageReportModel.StyleSheetSource.External;
                }
                var styleSheetDesigner = context.Instance as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleSheetDesigner;
                if (styleSheetDesigner == null)
                {
                    return GrapeCity.ActiveReports.PageReportModel.StyleSheetSource.External;
                }
                return styleSheetDesigner.Source;
            }

            /// <summary>
            /// Conversion is handed straight to the base expression converter.
            /// </summary>
            public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                return base.ConvertFrom(context, culture, value);
            }


            /// <summary>
            /// Finds the designer host through the context's parent when no container is set, or
            /// otherwise as a service from the context. The root component is accepted only if it
            /// is a PageReport, and every failure returns null. The context is never null here,
            /// because GetSource has already returned External for a null context.
            /// </summary>
            private static GrapeCity.ActiveReports.PageReport GetCurrentReport(System.ComponentModel.ITypeDescriptorContext context)
            {
                System.ComponentModel.Design.IDesignerHost designerhost;
                if (context.Container == null)
                {
                    designerhost = ReportDesignHelpers.GetDesignerHostFromContextParent(context);
                }
                else
                {
                    designerhost = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) as System.ComponentModel.Design.IDesignerHost;
                }
                if (designerhost == null)
                {
                    return null;
                }
                if (!(designerhost.RootComponent is GrapeCity.ActiveReports.PageReport report))
                {
                    return null;
                }
                return report;
            }
        }
        /// <summary>
        /// In-place editor bound to one TextItemDesigner. It follows that designer's size, paints
        /// through it, and writes the edited value back to its "Value" shadow property.
        /// </summary>
        internal sealed class RichTextItemEditor : RichTextEditBase
        {
            /// <summary>
            /// Re-entrancy guard for ValidateValue. While a prompt from an earlier call is open,
            /// nested calls return false at once.
            /// </summary>
            private bool validating;
            private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner textBoxDesigner;
            /// <summary>
            /// Null when the component has no site; ValidateValue then falls back to MessageBox.
            /// </summary>
            private readonly System.Windows.Forms.Design.IUIService uiService;
            /// <summary>
            /// Set by Dispose, so that focus events arriving after disposal do nothing.
            /// </summary>
            private bool _isDisposed;
            public RichTextItemEditor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner designer)
            {
                GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner itemDesigner = designer;
                this.ActualText = string.Empty;
                // Construction requires a designer with a BehaviorService, because painting, wheel
                // forwarding and selection-frame invalidation all go through it.
                if (itemDesigner == null || itemDesigner.BehaviorService == null)
                {
                    throw new System.ArgumentNullException("textBoxDesigner");
                }
                this.textBoxDesigner = itemDesigner;
                if (this.textBoxDesigner.Component != null && this.textBoxDesigner.Component.Site != null)
                {
                    this.uiService = this.textBoxDesigner.Component.Site.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
                }
                else
                {
                    this.uiService = null;
                }
                // For a protected item the editor is created but kept hidden.
                if (ReportDesignHelpers.IsItemProtected(this.textBoxDesigner))
                {
                    this.Visible = false;
                }
                this.Name = "uiEditor";
                this.Multiline = true;
                this.AllowDrop = false;
                this.BorderStyle = System.Windows.Forms.BorderStyle.None;
                this.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
                this.DetectUrls = false;

                // Opaque and AllPaintingInWmPaint suppress background erasing, so the designer
                // rendering drawn by PerformPaint is not wiped between paints.
                this.SetStyle(System.Windows.Forms.ControlStyles.Opaque |
                              System.Windows.Forms.ControlStyles.StandardClick |
                              System.Windows.Forms.ControlStyles.Selectable |
                              System.Windows.Forms.ControlStyles.StandardDoubleClick |
                              System.Windows.Forms.ControlStyles.AllPaintingInWmPaint,
                              true);
                // Keeps Bounds in step with the designer; the handler is removed in Dispose.
                this.textBoxDesigner.SizeChanged += new System.EventHandler(this.DesignerSizeChangedHandler);
                // Losing focus hands text drawing back to the designer's rendering; Activate does
                // the reverse.
                this.LostFocus += delegate (object sender, System.EventArgs e)
                {
                    SetUserPaint(true);
                };
                // A caret or selection move can change which formatting commands apply, so the
                // designer's command states are refreshed.
                this.SelectionChanged += delegate (object sender, System.EventArgs e)
               {
                   if (this.textBoxDesigner.CommandsStatus != null)
                   {
                       this.textBoxDesigner.CommandsStatus.InvalidateCommandsState();
                   }
               };
                // Validation is driven explicitly through ValidateValue rather than through the
                // WinForms validating events.
                this.CausesValidation = false;
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                // With Ctrl held, this message saves and closes the editor and passes the high
                // word of WParam as a wheel delta to the behavior service. The design surface
                // handles it instead of the text box, and the message is not passed to the base
                // control.
                if (m.Msg == 522 && (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                {
                    this.textBoxDesigner.DeactivateEditor(GrapeCity.ActiveReports.Design.ExitType.Save);
                    short num = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.HiWord(m.WParam);
                    this.textBoxDesigner.BehaviorService.PreProcessMouseWheel(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 1, 0, 0, (int)num));
                    return;
                }
                base.WndProc(ref m);
                // After the native control has painted in non-UserPaint mode, the designer's
                // borders are drawn over it. renderText is false because the native control
                // already drew the text.
                if (m.Msg == 15 && !this.GetStyle(System.Windows.Forms.ControlStyles.UserPaint))
                {
                    using (System.Drawing.Graphics graphics = this.CreateGraphics())
                    {
                        RichTextItemEditor.PerformPaint(this.textBoxDesigner, graphics, this.GetStyle(System.Windows.Forms.ControlStyles.UserPaint), true);
                    }
                }
            }

            /// <summary>
            /// Switches to native rich-edit drawing for editing.
            /// </summary>
            internal void Activate()
            {
                this.SetUserPaint(false);
            }

            /// <summary>
            /// true makes OnPaint run, and the designer renders the text. false leaves text to the
            /// native control, with borders added in WndProc, and invalidates the designer so its
            /// previous rendering is repainted.
            /// </summary>
            private void SetUserPaint(bool behavior)
            {
                this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, behavior);
                if (!behavior)
                {
                    this.textBoxDesigner.Invalidate(true);
                }
            }

            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
            {
                base.OnPaint(e);
                // Passes the current UserPaint state as renderText, so the designer draws the text
                // only when the native control is not drawing it.
                RichTextItemEditor.PerformPaint(this.textBoxDesigner, e.Graphics, this.GetStyle(System.Windows.Forms.ControlStyles.UserPaint), true);
            }

            /// <summary>
            /// When translate is set, the origin is moved by minus the designer's adorner-window
            /// position and then up by the top padding shift. For example, a designer at (40, 25)
            /// with a shift of 3 gets a total transform of (-40, -28), so drawing at the designer's
            /// adorner location lands at the control's origin.
            /// </summary>
            internal static void PerformPaint(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner designer, System.Drawing.Graphics graphics, bool renderText, bool translate)
            {
                if (translate)
                {
                    System.Drawing.Point point = designer.BehaviorService.ControlToAdornerWindow(designer);
                    graphics.TranslateTransform((float)(-(float)point.X), (float)(-(float)point.Y));
                    int topPaddingShift = designer.GetTopPaddingShift();
                    graphics.TranslateTransform(0f, (float)(-(float)topPaddingShift));
                }
                if (renderText)
                {
                    designer.RenderText(graphics);
                }
                // Borders are drawn in both modes, after any text.
                ReportDesignHelpers.RenderBorders(graphics, designer);
            }

            /// <summary>
            /// The full, unshortened value; Text holds only the ShortenDisplayText form of it.
            /// </summary>
            private string ActualText { get; set; }

            /// <summary>
            /// Returns true only when the value is invalid and the user chose OK to keep editing.
            /// Every other path writes the editor value to the designer and returns false. With
            /// checkMode true the expression check is skipped and the method only syncs.
            /// </summary>
            internal bool ValidateValue(bool checkMode)
            {
                if (this.validating)
                {
                    return false;
                }
                this.validating = true;
                if (this.textBoxDesigner == null)
                {
                    return false;
                }
                // Text may be shortened, so the full value is rebuilt before it is checked.
                this.SetActualText();
                if (!checkMode && !Evaluator.IsValid(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(this.ActualText)))
                {
                    System.Windows.Forms.DialogResult dialogResult;
                    if (this.uiService != null)
                    {
                        dialogResult = this.uiService.ShowMessage(string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.TextBoxValueErrorMessageFormat, this.ActualText), GrapeCity.ActiveReports.Design.Resources.CommonResources.TextBoxValueErrorCaption, System.Windows.Forms.MessageBoxButtons.OKCancel);
                    }
                    else
                    {
                        dialogResult = System.Windows.Forms.MessageBox.Show(this, string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.TextBoxValueErrorMessageFormat, this.ActualText), GrapeCity.ActiveReports.Design.Resources.CommonResources.TextBoxValueErrorCaption, System.Windows.Forms.MessageBoxButtons.OKCancel);
                    }
                    // OK keeps the editor focused with all text selected for correction, and the
                    // invalid value is not stored.
                    if (dialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        this.Focus();
                        this.SelectAll();
                        this.validating = false;
                        return true;
                    }
                    // Cancel restores the designer's stored value, so the sync below finds no
                    // difference, writes nothing, and the edit is dropped.
                    this.ActualText = textBoxDesigner.GetValueExpressionAsString();
                }
                this.SynchComponentWithEditor();
                this.validating = false;
                return false;
            }

            protected override void OnLostFocus(System.EventArgs e)
            {
                if (_isDisposed)
                {
                    return;
                }
                // Rebuilds the full text and re-shortens it for display only when it is a valid
                // expression. An invalid value stays shown as typed.
                this.SetActualText();
                GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(this.ActualText);
                if (Evaluator.IsValid(expression))
                {
                    this.SetDisplayText();
                }
                base.OnLostFocus(e);
            }

            /// <summary>
            /// Runs OnKeyDown for command keys first, so Apps, F2, Alt+Enter and Escape get their
            /// editor meaning. Base processing happens only when OnKeyDown left the key unhandled.
            /// </summary>
            protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
            {
                System.Windows.Forms.KeyEventArgs keyEventArgs = new System.Windows.Forms.KeyEventArgs(keyData);
                this.OnKeyDown(keyEventArgs);
                return keyEventArgs.Handled || base.ProcessCmdKey(ref msg, keyData);
            }

            protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
            {
                // Apps opens the context menu at the default point; see ShowContextMenu.
                if (e.KeyCode == System.Windows.Forms.Keys.Apps)
                {
                    this.ShowContextMenu(default(System.Drawing.Point));
                    e.Handled = true;
                    return;
                }
                // F2 or Alt+Enter saves the value and leaves the editor.
                if (e.KeyCode == System.Windows.Forms.Keys.F2 || (e.Modifiers == System.Windows.Forms.Keys.Alt && e.KeyCode == System.Windows.Forms.Keys.Return))
                {
                    this.textBoxDesigner.DeactivateEditor(GrapeCity.ActiveReports.Design.ExitType.Save);
                    e.Handled = true;
                    return;
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Escape)
                {
                    // Every available undo step is reverted before cancelling, so the control's
                    // text goes back to where its undo history began.
                    while (this.CanUndo)
                    {
                        this.Undo();
                    }
                    this.textBoxDesigner.DeactivateEditor(GrapeCity.ActiveReports.Design.ExitType.Cancel);
                    e.Handled = true;
                    return;
                }
                base.OnKeyDown(e);
            }

            protected override void OnGotFocus(System.EventArgs e)
            {
                // When the item is selected but its glyph cannot be moved, the selection-frame
                // area is repainted.
                if (this.textBoxDesigner.IsComponentSelected && !this.textBoxDesigner.ControlGlyph.Behavior.CanMoveGlyph(this.textBoxDesigner.ControlGlyph))
                {
                    this.InvalidateSelectionFrame();
                }
                if (this.textBoxDesigner.SelectionService != null)
                {
                    // Focusing the editor makes the report item the only selected component.
                    this.textBoxDesigner.SelectionService.SetSelectedComponents(new System.ComponentModel.IComponent[]
                    {
                    this.textBoxDesigner.ReportItem
                    }, System.ComponentModel.Design.SelectionTypes.Replace);
                }
                base.OnGotFocus(e);
            }

            protected override void OnVScroll(System.EventArgs e)
            {
                // Scrolling moves the native text, so the whole control is repainted to keep the
                // overlaid borders in place.
                this.Invalidate();
                base.OnVScroll(e);
            }

            protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    // The click point is in client coordinates; ShowContextMenu converts it to
                    // screen coordinates.
                    this.ShowContextMenu(new System.Drawing.Point(e.X, e.Y));
                }
                base.OnMouseUp(e);
            }

            /// <summary>
            /// Keyboard callers pass the default point (0, 0), so the menu opens at the control's
            /// top-left corner on screen. A missing glyph, report item, site or CoreUIService ends
            /// the call silently.
            /// </summary>
            private void ShowContextMenu(System.Drawing.Point point)
            {
                if (this.textBoxDesigner.ControlGlyph == null)
                {
                    return;
                }
                if (this.textBoxDesigner.ReportItem == null)
                {
                    return;
                }
                if (this.textBoxDesigner.ReportItem.Site == null)
                {
                    return;
                }
                GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CoreUIService coreUIService = this.textBoxDesigner.ReportItem.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CoreUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CoreUIService;
                if (coreUIService != null)
                {
                    coreUIService.ShowContextMenu(this.textBoxDesigner.ReportItem, this.textBoxDesigner.ControlGlyph.UIContext, this.PointToScreen(point));
                }
            }

            protected override object CreateRichEditOleCallback()
            {
                // Gives the rich edit base the restricted callback defined below.
                return new RichTextItemEditor.EditorOleCallback();
            }

            /// <summary>
            /// COM callback interface that the rich edit control calls. Because it is an
            /// IUnknown-based ComImport interface, the member order is its vtable layout, so
            /// members must not be reordered.
            /// </summary>
            [System.Runtime.InteropServices.ComImport]
            [System.Runtime.InteropServices.Guid("00020d03-0000-0000-c000-000000000046")]
            [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
            private interface IEditorOleCallback
            {
                [System.Runtime.InteropServices.PreserveSig]
                uint GetNewStorage(System.IntPtr pstg);
                [System.Runtime.InteropServices.PreserveSig]
                uint GetInPlaceContext(System.IntPtr lplpFrame, System.IntPtr lplpDoc, System.IntPtr lpFrameInfo);
                [System.Runtime.InteropServices.PreserveSig]
                uint ShowContainerUI([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fShow);
                [System.Runtime.InteropServices.PreserveSig]
                uint QueryInsertObject(System.IntPtr lpclsid, System.IntPtr lpstg, int cp);
                [System.Runtime.InteropServices.PreserveSig]
                uint DeleteObject(System.IntPtr lpoleobj);
                [System.Runtime.InteropServices.PreserveSig]
                uint QueryAcceptData(System.IntPtr lpdataobj, ref ushort lpcfFormat, uint reco, int fReally, System.IntPtr hMetaPict);
                [System.Runtime.InteropServices.PreserveSig]
                uint ContextSensitiveHelp([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fEnterMode);
                [System.Runtime.InteropServices.PreserveSig]
                uint GetClipboardData(System.IntPtr lpCHARRANGE, uint reco, System.IntPtr lplpdataobj);
                [System.Runtime.InteropServices.PreserveSig]
                uint GetDragDropEffect([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fDrag, uint grfKeyState, System.IntPtr pdwEffect);
                [System.Runtime.InteropServices.PreserveSig]
                uint GetContextMenu(ushort seltype, System.IntPtr lpoleobj, System.IntPtr lpchrg, System.IntPtr lphmenu);
            }

            /// <summary>
            /// Every request is refused with the same fixed nonzero code, except QueryAcceptData.
            /// That method succeeds and sets the incoming format to plain text, so pasted or
            /// dropped data is accepted only as text.
            /// </summary>
            private sealed class EditorOleCallback : RichTextItemEditor.IEditorOleCallback
            {
                public EditorOleCallback()
                {
                }

                public uint ContextSensitiveHelp(bool fEnterMode)
                {
                    return 2147500033u;
                }

                public uint DeleteObject(System.IntPtr lpoleobj)
                {
                    return 2147500033u;
                }

                public uint GetClipboardData(System.IntPtr lpCHARRANGE, uint reco, System.IntPtr lplpdataobj)
                {
                    return 2147500033u;
                }

                public uint GetContextMenu(ushort seltype, System.IntPtr lpoleobj, System.IntPtr lpchrg, System.IntPtr lphmenu)
                {
                    return 2147500033u;
                }

                public uint GetDragDropEffect(bool fDrag, uint grfKeyState, System.IntPtr pdwEffect)
                {
                    return 2147500033u;
                }

                public uint GetInPlaceContext(System.IntPtr lplpFrame, System.IntPtr lplpDoc, System.IntPtr lpFrameInfo)
                {
                    return 2147500033u;
                }

                public uint GetNewStorage(System.IntPtr pstg)
                {
                    return 2147500033u;
                }

                public uint QueryAcceptData(System.IntPtr lpdataobj, ref ushort lpcfFormat, uint reco, int fReally, System.IntPtr hMetaPict)
                {
                    // The Text data format's clipboard id is narrowed to ushort to fit the
                    // callback's format parameter.
                    lpcfFormat = (ushort)System.Windows.Forms.DataFormats.GetFormat(System.Windows.Forms.DataFormats.Text).Id;
                    return 0u;
                }

                public uint QueryInsertObject(System.IntPtr lpclsid, System.IntPtr lpstg, int cp)
                {
                    return 2147500033u;
                }

                public uint ShowContainerUI(bool fShow)
                {
                    return 2147500033u;
                }
            }

            public void SynchComponentWithEditor()
            {
                if (this.textBoxDesigner == null)
                {
                    return;
                }
                // Writes only when the expression text differs from the designer's value. For
                // example, an unchanged value such as "=1" against "=1" creates no property
                // change.
                if (this.ActualText != this.textBoxDesigner.GetValueExpressionAsString())
                {
                    this.textBoxDesigner.SetShadowProperty("Value", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(this.ActualText));
                }
            }

            /// <summary>
            /// Refreshes text, colors, bounds, font, paragraph formatting and direction from the
            /// designer. A focused editor keeps what the user typed; otherwise the stored value
            /// replaces ActualText.
            /// </summary>
            public void SynchEditorWithComponent()
            {
                if (this.textBoxDesigner == null)
                {
                    return;
                }
                // Rendering properties are initialized first, because the bounds, colors and font
                // read below come from them.
                this.textBoxDesigner.InitializeRenderingProperties();
                if (this.Focused)
                {
                    this.SetActualText();
                }
                else
                {
                    this.ActualText = this.textBoxDesigner.GetValueExpressionAsString();
                }
                this.SetDisplayText();
                this.BackColor = this.textBoxDesigner.GetDesignerBackColor();
                this.Bounds = this.textBoxDesigner.GetRenderingBounds();
                this.Font = this.textBoxDesigner.Font;
                // The font is also applied to the current selection, so text typed at the caret
                // uses it.
                base.SelectionFont = this.Font;
                this.ForeColor = this.textBoxDesigner.ForeColor;
                this.SetFormatting(this.textBoxDesigner.Alignment, this.textBoxDesigner.Padding);
                // Expressions are always edited left to right. Literal text follows the item's
                // Direction style, and only "rtl", in any letter case, turns on right-to-left.
                if (this.IsValueExpression())
                {
                    this.RightToLeft = System.Windows.Forms.RightToLeft.No;
                }
                else
                {
                    if (this.Evaluator.EvaluateAsString(this.textBoxDesigner.ReportItem.Style.Direction).ToLower(System.Globalization.CultureInfo.InvariantCulture) == "rtl")
                    {
                        this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    }
                    else
                    {
                        this.RightToLeft = System.Windows.Forms.RightToLeft.No;
                    }
                }
                // Focused means native painting; unfocused means designer rendering.
                this.SetUserPaint(!this.Focused);
            }

            public void DeleteSelection()
            {
                GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.CHARRANGE charrange;
                charrange = default(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.CHARRANGE);
                // The first message fills charrange. If the range comes back empty, cpMax is
                // raised by one and the range is sent back with a second message. For example, a
                // caret at 5 gives 5..5, which becomes 5..6, so the final message acts on one
                // character after the caret.
                GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(this, this.Handle), 1076, 0, ref charrange);
                if (charrange.cpMin == charrange.cpMax)
                {
                    charrange.cpMax += 1;
                    GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(this, this.Handle), 1079, 0, ref charrange);
                }
                GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(this, this.Handle), 194, 1, 0);
            }

            private void SetDisplayText()
            {
                // After the text is replaced, alignment and padding are reapplied so the new text
                // carries the item's paragraph formatting.
                this.Text = ReportDesignHelpers.ShortenDisplayText(this.ActualText);
                if (this.textBoxDesigner != null)
                {
                    this.SetFormatting(this.textBoxDesigner.Alignment, this.textBoxDesigner.Padding);
                }
            }

            private void SetActualText()
            {
                // Inverse of SetDisplayText: expands the shortened display text back into the full
                // value.
                this.ActualText = ReportDesignHelpers.ExpandShortenedText(this.Text);
            }

            private void InvalidateSelectionFrame()
            {
                // Only a ControlBodyGlyph has a selection frame to repaint; other glyph types are
                // skipped.
                if (this.textBoxDesigner.ControlGlyph is GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph controlBodyGlyph)
                {
                    this.textBoxDesigner.BehaviorService.Invalidate(controlBodyGlyph.GetSelectionFrameBounds());
                }
            }

            private void SetFormatting(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentAlignment alignment, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner.ComponentPadding padding)
            {
                // Selects all text so the paragraph format reaches every paragraph, then restores
                // the caller's selection start and length at the end.
                int selectionStart = base.SelectionStart;
                int selectionLength = this.SelectionLength;
                this.SelectAll();
                GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.PARAFORMAT2 paraformat;
                paraformat = default(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.PARAFORMAT2);
                bool flag = false;
                // For Default alignment, a first message sends the alignment bit (8) alone. The
                // flag then removes that bit from the second mask, giving 195; any other alignment
                // sends 195 | 8 = 203 in a single message.
                if (alignment == GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentAlignment.Default)
                {
                    paraformat.cbSize = System.Runtime.InteropServices.Marshal.SizeOf<GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.PARAFORMAT2>(paraformat);
                    paraformat.dwMask = 8U;
                    paraformat.wAlignment = (short)alignment;
                    GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(this, this.Handle), 1095, 0, ref paraformat);
                    flag = true;
                }
                paraformat.cbSize = System.Runtime.InteropServices.Marshal.SizeOf<GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.PARAFORMAT2>(paraformat);
                paraformat.dwMask = (uint)(195 | (flag ? 0 : 8));
                paraformat.wAlignment = (short)alignment;
                // Left and right padding become the start and right indents, truncated to int.
                paraformat.dxStartIndent = (int)padding.Left;
                paraformat.dxRightIndent = (int)padding.Right;
                GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(this, this.Handle), 1095, 0, ref paraformat);
                base.SelectionStart = selectionStart;
                base.SelectionLength = selectionLength;
            }

            private bool IsValueExpression()
            {
                // Surrounding whitespace is ignored, so "  =1" still counts as an expression.
                string text = this.textBoxDesigner.GetValueExpressionAsString().Trim();
                return text.Length > 0 && text.StartsWith("=");
            }

            private void DesignerSizeChangedHandler(object sender, System.EventArgs e)
            {
                if (this.textBoxDesigner == null)
                {
                    return;
                }
                // Keeps the editor over the designer when the item is resized.
                this.Bounds = this.textBoxDesigner.GetRenderingBounds();
            }

            protected override void Dispose(bool disposing)
            {
                // Dispose runs its body only once. The flag is set before base disposal, and
                // base.Dispose runs even if unsubscribing throws.
                if (this._isDisposed)
                {
                    return;
                }
                try
                {
                    if (disposing && textBoxDesigner != null)
                    {
                        // A new delegate for the same method and target compares equal to the one
                        // added in the constructor, so this removes that handler.
                        textBoxDesigner.SizeChanged -= new System.EventHandler(this.DesignerSizeChangedHandler);
                    }
                    this._isDisposed = true;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            /// <summary>
            /// Created on first use for the designer's report item and reused afterward, so
            /// ReportItem is read only at that first access.
            /// </summary>
            private ExpressionEvaluator expressionEvaluator;
            internal ExpressionEvaluator Evaluator
            {
                get
                {
                    return this.expressionEvaluator ?? (this.expressionEvaluator = new ExpressionEvaluator(this.textBoxDesigner.ReportItem));
                }
            }
        }
}
