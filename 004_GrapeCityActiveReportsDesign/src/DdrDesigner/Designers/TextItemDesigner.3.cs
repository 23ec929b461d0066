/*
 * Shared designer for text-like report items such as text boxes and check boxes. It caches
 * rendering values, coordinates the in-place rich-text editor and reads and writes the item's
 * Value through localization. Initialize gets the UI service, builds the body glyph that draws and
 * hit-tests the item, and registers an action list whose clipboard and delete commands act on the
 * in-place editor. UpdateRenderingObjects evaluates style expressions into a font, a fore brush,
 * padding and a wrap mode, then resyncs; Padding and WrapMode call EnsureRenderingObjects before
 * they read these caches. Component, style, scale and parent changes all lead to
 * SynchEditorWithComponent, which updates an open editor or otherwise invalidates the glyph.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    ///     Designer for TextBox components
    /// </summary>
    public abstract partial class TextItemDesigner : ReportItemDesigner, IFieldSelectorDesigner, IFontStyleDesigner, Services.UI.DesignerActionUI.IWizardProvider
    {
        #region Nested classes

        internal partial struct ComponentPadding
        {
            /// <summary>
            /// Each side of the computed padding expression is evaluated to a length and stored in
            /// twips. The glyph converts these to display units per axis when drawing.
            /// </summary>
            public ComponentPadding(TextItemDesigner owner)
            {
                _left = 0;
                _top = 0;
                _right = 0;
                _bottom = 0;
                // Padding is read from the computed style, so inherited values count, not only
                // those set on the item.
                IPadding padding = owner.StyleDesigner.ComputedStyle.Padding;
                _left = owner.Evaluator.EvaluateAsLength(padding.Left).ToTwips();
                _top = owner.Evaluator.EvaluateAsLength(padding.Top).ToTwips();
                _right = owner.Evaluator.EvaluateAsLength(padding.Right).ToTwips();
                _bottom = owner.Evaluator.EvaluateAsLength(padding.Bottom).ToTwips();
            }

            public float Left { get { return _left; } }
            public float Top { get { return _top; } }
            public float Right { get { return _right; } }
            public float Bottom { get { return _bottom; } }
        }

        /// <summary>
        /// TextBox actions.
        /// </summary>
        private sealed partial class TextBoxActionList : ComponentActionListBase2
        {
            /// <summary>
            /// The component type passed in decides which designer properties the list shows.
            /// </summary>
            public TextBoxActionList(TextItemDesigner designer, Type componentType)
                : base(designer.ReportItem)
            {
                _designer = designer;
                if (designer.ReportItem == null)
                    throw new ArgumentException("component");
                this._componentType = componentType;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                // Three header items come first, then one property item for each designer property
                // allowed for the component type.
                DesignerActionItemCollection retVal = new DesignerActionItemCollection
                {
                    new DesignerActionHeaderItem("Appearance"),
                    new DesignerActionHeaderItem("Data"),
                    new DesignerActionHeaderItem("International")
                };

                foreach (System.ComponentModel.PropertyDescriptor pi in _designer.ShadowProperties.PropertyDescriptors.Where(a => ReportComponentDesigner.IsDesignerProperty(a, _componentType)))
                    retVal.Add(new DesignerActionPropertyItem(pi, pi.ComponentType == typeof(TextItemDesigner) ? (System.ComponentModel.IComponent)_designer : _designer.ReportItem));

                // Adds command items inferred from this list's command handlers to the same
                // collection.
                InferCommandItems(this, retVal);

                return retVal;
            }

            [DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnReportProperties(ICollection selectedComponents, out ICollection realSelection)
            {
                // The command being run comes from the execution context. Without one, the command
                // is reported as unsupported.
                System.ComponentModel.Design.CommandID commandId = PeekExecutionContext() as System.ComponentModel.Design.CommandID;
                realSelection = null;

                if (commandId == null)
                    return CommandStatus.UnsupportedCommand;

                // Either of the two IDs listed in the attribute opens the smart panel on its home
                // page. Any other ID returns NoError and does nothing.
                if (commandId.ID == 397 ||
                    commandId.ID == 28)
                {
                    _designer.SmartPanelTarget = TextItemDesigner.SmartPanelPage.HomePage;
                    if ((Component != null) && (Component.Site != null))
                    {
                        Services.UI.DesignerActionUIService actionUIService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService))
                                as Services.UI.DesignerActionUIService;
                        if (actionUIService != null)
                            actionUIService.ShowUI(Component);
                    }
                }
                return CommandStatus.NoError;
            }

            [DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61472)]
            private CommandStatus OnEditAction(ICollection selectedComponents, out ICollection realSelection)
            {
                System.ComponentModel.Design.CommandID commandId = PeekExecutionContext() as System.ComponentModel.Design.CommandID;
                realSelection = null;

                if (commandId == null)
                    return CommandStatus.UnsupportedCommand;

                // This handler reacts only to its own listed ID.
                if (commandId.ID == 61472)
                {
                    // The target is set to the action page just for the ShowUI call and set back
                    // to home afterwards. The reset happens only when the component is sited.
                    _designer.SmartPanelTarget = TextItemDesigner.SmartPanelPage.ActionPage;
                    if ((Component != null) && (Component.Site != null))
                    {
                        Services.UI.DesignerActionUIService actionUIService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService))
                                as Services.UI.DesignerActionUIService;
                        if (actionUIService != null)
                            actionUIService.ShowUI(Component);

                        _designer.SmartPanelTarget = TextItemDesigner.SmartPanelPage.HomePage;
                    }
                }
                return CommandStatus.NoError;
            }

            [DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
            CommandStatus OnDelete(ICollection selectedComponents, out ICollection realSelection)
            {
                realSelection = null;

                // Delete acts only inside a focused editor, where it removes the selected text. In
                // every other case it still returns NoError.
                EditorForm editor = _designer._uiService.GetInPlaceEditor(_designer) as EditorForm;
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

            [DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
            CommandStatus OnCopy(ICollection selectedComponents, out ICollection realSelection)
            {
                realSelection = null;

                EditorForm editor = _designer._uiService.GetInPlaceEditor(_designer) as EditorForm;

                // Copy and cut need an editor with a non-empty selection. Focus is not checked
                // here.
                if (_designer._uiService != null && editor != null && editor.SelectedText.Length > 0)
                {
                    editor.Copy();
                    return CommandStatus.NoError;
                }

                return CommandStatus.NoError;
            }

            [DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
            CommandStatus OnCut(ICollection selectedComponents, out ICollection realSelection)
            {
                realSelection = null;

                EditorForm editor = _designer._uiService.GetInPlaceEditor(_designer) as EditorForm;
                // Cut follows the same rule as copy.
                if (_designer._uiService != null && editor != null && editor.SelectedText.Length > 0)
                {
                    editor.Cut();
                    return CommandStatus.NoError;
                }

                return CommandStatus.NoError;
            }

            [DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
            CommandStatus OnPaste(ICollection selectedComponents, out ICollection realSelection)
            {
                realSelection = null;
                EditorForm editor = _designer._uiService.GetInPlaceEditor(_designer) as EditorForm;
                // Paste runs whenever an editor exists. Whether it is enabled is decided
                // separately by UpdatePasteStatus.
                if (_designer._uiService != null && editor != null)
                {
                    editor.Paste();
                    return CommandStatus.NoError;
                }
                return CommandStatus.NoError;
            }

            [DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 31)]
            CommandStatus OnSelectAll(ICollection selectedComponents, out ICollection realSelection)
            {
                realSelection = null;
                EditorForm editor = _designer._uiService.GetInPlaceEditor(_designer) as EditorForm;
                // Select-all applies only to a focused editor.
                if (_designer._uiService != null && editor != null && editor.Focused)
                {
                    editor.SelectAll();
                    return CommandStatus.NoError;
                }
                return CommandStatus.NoError;
            }

            CommandState UpdateCopyCutStatus(int cmd)
            {
                EditorForm editor = _designer._uiService.GetInPlaceEditor(_designer) as EditorForm;
                // Enabled only when an editor exists and its selection length is above zero.
                bool enabled = _designer._uiService != null && editor != null && editor.SelectionLength > 0;
                return new CommandState(true, enabled, false);
            }

            CommandState UpdateDeleteStatus(int cmd)
            {
                EditorForm editor = _designer._uiService.GetInPlaceEditor(_designer) as EditorForm;
                // Delete is enabled only while the editor has focus.
                bool enabled = _designer._uiService != null && editor != null && editor.Focused;
                return new CommandState(true, enabled, false);
            }

            CommandState UpdatePasteStatus(int cmd)
            {
                bool enabled = false;
                EditorForm editor = _designer._uiService.GetInPlaceEditor(_designer) as EditorForm;
                // Enabled when the editor has focus and at least one clipboard format can be
                // pasted into it.
                if (_designer._uiService != null && editor != null && editor.Focused)
                {
                    IDataObject clipData = Clipboard.GetDataObject();
                    if (clipData != null)
                    {
                        string[] formats = clipData.GetFormats();
                        if (formats != null)
                        {
                            try
                            {
                                // A Win32Exception raised while checking formats leaves paste
                                // disabled instead of failing the status query.
                                if (formats.Any(a => editor.CanPaste(System.Windows.Forms.DataFormats.GetFormat(a))))
                                    enabled = true;
                            }
                            catch (System.ComponentModel.Win32Exception)
                            {
                            }
                        }
                    }
                }

                return new CommandState(true, enabled, false);
            }

            private bool FilterDesignerProperties(System.ComponentModel.PropertyDescriptor property)
            {
                // The same filter is used inline in GetSortedActionItems.
                return ReportComponentDesigner.IsDesignerProperty(property, _componentType);
            }
        }

        #endregion

        internal CommandStateService CommandsStatus
        {
            get
            {
                // Looked up lazily and cached. A null lookup leaves the field null, so the next
                // access tries again.
                return _commandsStatus ??
                       (_commandsStatus = (CommandStateService)GetService(typeof(CommandStateService)));
            }
        }

        internal EditorForm Editor
        {
            get
            {
                // The editor form is created on first access and owned by this designer, which
                // disposes it in Dispose.
                return _editor ??
                        (_editor = new EditorForm(this));
            }
        }

        #region Wizard Methods

        public Services.UI.DesignerActionUI.IWizardNavigator CreateWizard()
        {
            // Picks a wizard by designer type and smart-panel target, with the CheckBoxDesigner
            // arms tested before the TextBoxDesigner ones. The switch has no default arm, so any
            // other combination throws SwitchExpressionException.
            return this switch
            {
                CheckBoxDesigner c when SmartPanelTarget == TextItemDesigner.SmartPanelPage.ActionPage
                    => TextBoxWizard.CreateActionPageWizard(c),
                CheckBoxDesigner c when SmartPanelTarget == TextItemDesigner.SmartPanelPage.HomePage
                    => TextBoxWizard.CreateCheckBoxHomePageWizard(c),
                TextBoxDesigner textBox when SmartPanelTarget == TextItemDesigner.SmartPanelPage.ActionPage
                    => TextBoxWizard.CreateActionPageWizard(textBox),
                TextBoxDesigner textBox when SmartPanelTarget == TextItemDesigner.SmartPanelPage.HomePage
                    => TextBoxWizard.CreateHomePageWizard(textBox),
            };
        }

        #endregion

        #region Render Methods
#pragma warning disable CA1822 // Mark members as static
        internal void RenderText(Graphics graphics)
        {

            // The body glyph fills the background and draws the text.
            _controlGlyph.RenderText(graphics);
        }
#pragma warning restore CA1822 // Mark members as static

        protected override PageReportModel.BackgroundImage BackgroundImage
        {
            get
            {
                if (Component == null)
                    return null;

                // The item's own background image is returned only when its source is not Inherit
                // and none of value, MIME type or repeat is inherited.
                PageReportModel.BackgroundImage backgroundImage = ReportItem.Style.BackgroundImage;
                if (backgroundImage.Source != PageReportModel.ImageSource.Inherit &&
                    !PageReportModel.StyleExpressionExtensions.IsInheritedValue(backgroundImage.Value) &&
                    !PageReportModel.StyleExpressionExtensions.IsInheritedValue(backgroundImage.MIMEType) &&
                    !PageReportModel.StyleExpressionExtensions.IsInheritedValue(backgroundImage.BackgroundRepeat))
                    return backgroundImage;

                if (this.StyleDesigner != null)
                {
                    // Otherwise a new image object is built from the computed style, which
                    // resolves inherited values. The result is null when there is no style
                    // designer.
                    IBackgroundImage computedImage = this.StyleDesigner.ComputedStyle.BackgroundImage;
                    return new PageReportModel.BackgroundImage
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

        #endregion

        #region Fields
        /// <summary>UI service used to communicate with design shell.</summary>
        private Services.UI.CoreUIService _uiService = null;

        /// <summary>Glyph used for hit testing and drawing.</summary>
        private TextItemBodyGlyph _controlGlyph = null;

        /// <summary>Cached foreground brush.</summary>
        internal Brush ForeBrush { get; private set; } = null;

        /// <summary>Cached padding of TextBox.</summary>
        private ComponentPadding _cachedPadding;

        /// <summary>Cached wrap mode of TextBox.</summary>
        private Drawing.WrapMode _cachedWrapMode;
        #endregion

        #region Properties

        #region Possible common properties

        internal override bool IsTransparent
        {
            get { return IsTransparentItem(); }
        }

        internal override bool IsTransparentParent
        {
            get { return IsParentsTransparent(); }
        }

        internal ComponentPadding Padding
        {
            // Reading Padding first brings the rendering caches up to date.
            get { EnsureRenderingObjects(); return _cachedPadding; }
        }

        internal virtual Actions.ComponentAlignment Alignment
        {
            // Defaults that derived designers override: general alignment, automatic
            // justification, top vertical alignment, and no line or character spacing.
            get { return Actions.ComponentAlignment.General; }
        }

        internal virtual Drawing.TextJustify TextJustify
        {
            get { return Drawing.TextJustify.Auto; }
        }

        internal virtual Actions.ComponentVerticalAlignment VerticalAlignment
        {
            get { return Actions.ComponentVerticalAlignment.Top; }
        }

        internal virtual PageReportModel.Length? LineSpacing =>
            (PageReportModel.Length?)null;

        internal virtual PageReportModel.Length? CharacterSpacing =>
            (PageReportModel.Length?)null;

        private Drawing.WrapMode WrapMode
        {
            get
            {
                // Same lazy refresh as Padding, applied to the cached wrap mode.
                EnsureRenderingObjects();
                return _cachedWrapMode;
            }
        }

        #endregion

        #endregion

        #region IFieldSelectorDesigner Members

        bool IFieldSelectorDesigner.ShowFieldSelector
        {
            get { return _showFieldSelector; }
            set
            {
                // Setting the current value again does nothing. A change repaints the control's
                // rectangle in the adorner window unless the designer is disposed.
                if (_showFieldSelector != value)
                {
                    _showFieldSelector = value;
                    if (!_isDisposed)
                    {
                        BehaviorService.Invalidate(this.BehaviorService.ControlRectInAdornerWindow(this));
                    }
                }
            }
        }

        bool
        IFieldSelectorDesigner.FieldSelectorEnabled
        {
            get
            {
                // Offered only when the in-place editor lacks focus, the report has data or the
                // item is outside the body section, the item is not protected, and the designer
                // setting for data-field visibility allows it.
                return
                    !(_uiService.GetInPlaceEditor(this) is RichTextBox editor &&
                      editor.Focused) &&
                    (HasReportData || !ParentSectionIsBody) &&
                    !DesignerUtilities.IsItemProtected(this) &&
                    DesignerUtilities.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
            }
        }

        SchemaCacheService IFieldSelectorDesigner.DataSourceSchemaCacheService
        {
            get
            {
                // Cached after the first non-null lookup. A null result is looked up again on the
                // next access.
                if (_dataSourceSchemaCacheService == null)
                    _dataSourceSchemaCacheService = GetService(typeof(SchemaCacheService))
                                                        as SchemaCacheService;
                return _dataSourceSchemaCacheService;
            }
        }

        DataObjectRegistry IFieldSelectorDesigner.DataObjectService
        {
            get
            {
                // Cached the same way as the schema cache service.
                if (_dataObjectService == null)
                    _dataObjectService = GetService(typeof(DataObjectRegistry))
                                                        as DataObjectRegistry;
                return _dataObjectService;
            }
        }

        PageReport IFieldSelectorDesigner.GetReportDefinition()
        {
            return GetReportDefinition();
        }

#pragma warning disable CA1822 // Mark members as static
        bool IFieldSelectorDesigner.IsFieldTypeAllowed(DataField field)
        {
            // Local aggregate fields are refused first and numeric or date fields accepted. Of the
            // remaining fields, only the Object, Boolean and String type codes are accepted.
            if (field is cXMLLocalAggregateField)
                return false;

            if (DesignerUtilities.IsNumericOrDateField(field))
                return true;

            switch (Type.GetTypeCode(field.DataType))
            {
                case TypeCode.Object:
                case TypeCode.Boolean:
                case TypeCode.String:
                    return true;
            }

            return false;
        }
#pragma warning restore CA1822 // Mark members as static

        void IFieldSelectorDesigner.OnFieldSelectorSetValue(DataField field, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value)
        {
            // Only the chosen expression is stored, set on the Value shadow property. The field
            // argument is not used.
            SetShadowProperty("Value", value);
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the TextItemDesigner class.
        /// </summary>
        protected TextItemDesigner()
            : base()
        {
            // The DataElementStyle proxy property is registered at construction, before Initialize
            // runs.
            AddShadowProxies();
        }

        #region Methods

        /// <summary>
        /// Initializes the designer with the specified component.
        /// </summary>
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            // The UI service must be set before the glyph is built, because the glyph constructor
            // throws without it.
            _uiService = GetService(typeof(Services.UI.CoreUIService)) as Services.UI.CoreUIService;
            _controlGlyph = InitializeControlGlyph();

            // The runtime type of the component is passed so the action list filters properties
            // for that type.
            ActionLists.Add(new TextBoxActionList(this, component.GetType()));
        }

        internal virtual TextItemBodyGlyph InitializeControlGlyph()
        {
            // Override point that lets derived designers supply their own glyph.
            return new TextItemBodyGlyph(BehaviorService, this);
        }

        #endregion

        #region Rendering Methods

        internal void InitializeRenderingProperties()
        {
            // Lets callers force the rendering caches to be built ahead of painting.
            EnsureRenderingObjects();
        }

        /// <summary>
        /// Called by EnsureRenderingObjects to update cached pens and brushes.
        /// </summary>
        protected override void UpdateRenderingObjects()
        {
            base.UpdateRenderingObjects();

            try
            {
                //ds#514120 need to set cached 'FontInfo' before calling EvaluateAs(String)
                FontInfo = DesignerUtilities.CreateFontFrodalteVikStyles(this);
                // An InvalidCastException here is swallowed. Whichever of FontInfo and Font was
                // not yet assigned keeps its previous value.
                Font = FontInfo.ToNative();
            }
            catch (InvalidCastException) { };

            // The evaluated color string is converted to a Color. An empty or transparent result
            // falls back to black, so the text stays visible.
            Color foreColor = DesignerUtilities.ColorFromString(this.Evaluator.EvaluateAsString(this.StyleDesigner.ComputedStyle.Color));
            if (foreColor.IsEmpty || foreColor == Color.Transparent)
                foreColor = Color.Black;
            ForeColor = foreColor;

            // Cache the the color brush.
            ForeBrush = new SolidBrush(ForeColor);

            // A default window-colored background brush is made only when none exists yet.
            if (bgBrush == null)
            {
                // Brush needs to have a default value or the Control Background properties will not work
                BackColor = Color.FromKnownColor(KnownColor.Window);
                bgBrush = new SolidBrush(this.BackColor);
            }

            // Padding is evaluated again from the current style.
            _cachedPadding = new ComponentPadding(this);
            // The wrap value is lowered with the invariant culture before matching. For example,
            // "CharWrap" maps to breaking anywhere in long text, "NoWrap" to no wrapping, and any
            // other string to word wrap.
            switch (this.Evaluator.EvaluateAsString(this.StyleDesigner.ComputedStyle.WrapMode).ToLower(CultureInfo.InvariantCulture))
            {
                case "nowrap":
                    _cachedWrapMode = Drawing.WrapMode.NoWrap;
                    break;
                case "charwrap":
                    _cachedWrapMode = Drawing.WrapMode.WordWrapWithAllowedBreaksInLongTextAnywhere;
                    break;
                default:
                    _cachedWrapMode = Drawing.WrapMode.WordWrap;
                    break;
            }

            // Ends by resyncing the editor or repainting, so the new caches show at once.
            this.SynchEditorWithComponent();
        }

        #endregion Rendering Methods

        #region Utilities

        internal PageReportModel.TextItem ReportItem
        {
            get { return base.ReportItem as PageReportModel.TextItem; }
        }

        protected PageReportModel.Length? GetExpressionAsLength(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo length)
        {
            // An empty expression gives a Length cast from a null string, not a null Nullable. The
            // result therefore always has HasValue true.
            return new PageReportModel.Length?(DesignerUtilities.IsEmptyExpression(length)
                    ? (PageReportModel.Length)(string)null
                    : Evaluator.EvaluateAsLength(length));
        }

        protected string GetExpressionAsString(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr)
        {
            // Returns null, not an empty string, for an empty expression.
            if (!DesignerUtilities.IsEmptyExpression(expr))
                return Evaluator.EvaluateAsString(expr);
            return null;
        }
        #endregion

        #region Dispose
        protected internal override void DeleteRenderingObjects()
        {
            base.DeleteRenderingObjects();
            // The base objects are always released. The fore brush is released only when it
            // exists, and the property is then cleared.
            if (ForeBrush == null)
                return;
            ForeBrush.Dispose();
            ForeBrush = null;
        }
        #endregion

        #region Expression-related methods
        ///<summary>
        ///Retrieves the <see cref="Value"/> as a string
        ///</summary>
        ///<returns>string, representation of Value</returns>
        internal string GetValueExpressionAsString()
        {
            // Non-empty expressions are turned into text through string concatenation. Empty ones
            // give String.Empty, never null.
            GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr = Value;
            if (!DesignerUtilities.IsEmptyExpression(expr))
                return expr + "";
            return String.Empty;
        }
        #endregion

        #region Rendering Bounds
        internal int GetTopPaddingShift()
        {
            IPadding padding = StyleDesigner.ComputedStyle.Padding;
            // Unlike the cached twips in Padding, this evaluates the style again and converts to
            // whole display units.
            return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Top));
        }

        internal int GetBottomPaddingShift()
        {
            IPadding padding = StyleDesigner.ComputedStyle.Padding;
            return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Bottom));
        }

        internal Rectangle GetRenderingBounds()
        {
            int topPaddingShift = GetTopPaddingShift();
            int bottomPaddingShift = GetBottomPaddingShift();
            // For example, a client rectangle at Y 0 with height 40 and top and bottom padding of
            // 3 display units gives Y 3 and height 34. X and width stay unchanged, so horizontal
            // padding is not applied here.
            return new Rectangle(ClientRectangle.X, ClientRectangle.Y + topPaddingShift,
                                 ClientRectangle.Width,
                                 ClientRectangle.Height - topPaddingShift - bottomPaddingShift);
        }
        #endregion

        #region Editor methods


        internal void ActivateEditor()
        {
            // Does nothing when no EditorForm exists. This method also runs as the deferred
            // callback from DeactivateEditor.
            if (!(this._uiService.GetInPlaceEditor(this) is EditorForm editor))
                return;

            (ControlGlyph.Behavior as TextBoxBehavior).ActivateEditor(editor, true);
        }

        internal void DeactivateEditor(ExitType exitType)
        {
            // Normal deactivation restores focus and lets the UI service defer the teardown.
            DeactivateEditor(exitType, true, false);
        }

        internal void DeactivateEditorImmediately()
        {
            // Immediate deactivation always saves and restores focus.
            DeactivateEditor(ExitType.Save, true, true);
        }

        private void DeactivateEditor(ExitType exitType, bool setFocus, bool executeImmediately)
        {
            // The flag blocks re-entrant calls while the UI service tears the editor down. It is
            // cleared once the teardown request has been made.
            if (_deactivating)
                return;

            _deactivating = true;
            // A false result from TryToDestroyInPlaceEditor means the destruction is deferred.
            bool deferExecute = !this._uiService.TryToDestroyInPlaceEditor(this, exitType, executeImmediately);
            // The in-place editor will not be destroyed until the user has finished interacting with it. Thus,
            // focus must be reactivated on the text box now or it will not be activated with a click on the
            // control.
            if (deferExecute)
                this.BeginInvoke(new MethodInvoker(ActivateEditor));

            // Focus goes back to the designer only when the editor was destroyed now and the
            // caller asked for focus.
            if (!deferExecute && setFocus)
                this.Focus();

            _deactivating = false;
            // Command states are refreshed afterwards so the clipboard and delete commands match
            // the editor's new state. Nothing is refreshed if the status service was never
            // fetched.
            if (_commandsStatus != null)
                _commandsStatus.InvalidateCommandsState();
        }

        public override DdrDesigner.Behavior.Glyph ControlGlyph => _controlGlyph;

        #endregion

        #region Initialize defaults on report item
        /// <summary>
        /// Initializes the default padding of the report item.
        /// </summary>
        public override void InitializeComponentDefaults()
        {

            base.InitializeComponentDefaults();
            if (ReportItem == null)
                return;

            // New items get 2pt padding on every side, stored as expressions.
            this.StyleDesigner.Padding = new PaddingDesigner((GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)"2pt", (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)"2pt", (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)"2pt", (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)"2pt");
        }


        #endregion

        #region Copy/Clone
        public override void CopyReportItemProperties(PageReportModel.ReportItem fromItem)
        {
            // Only Value is copied, and only when both sides are text items.
            PageReportModel.TextItem fromTextBox = fromItem as PageReportModel.TextItem;
            if (ReportItem == null || fromTextBox == null)
                return;

            this.ReportItem.Value = fromTextBox.Value;
        }
        #endregion
        #region Shadow Property Proxies

        [DdrDesigner.Tools.ShadowProperty("PropertyValue", "PropertyValueDescription")]
        [System.ComponentModel.Category("Data")]
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
        {
            get
            {
                // Returns the localized Value stored under this item's name, parsed with
                // ExpressionInfo.FromString. ReportItem.Value is the fallback.
                return DesignerUtilities.GetLocalizedValue<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(GetReport(), (ReportItem as PageReportModel.ReportItem).Name,
                                      "Value", ReportItem.Value, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString);
            }
            set
            {

                // When the localization store does not take the value, it is written straight to
                // the report item.
                if (!DesignerUtilities.SetLocalizedValue(GetReport(), (ReportItem as PageReportModel.ReportItem).Name,
                                      "Value", value))
                    ReportItem.Value = value;
            }
        }

        private PageReportModel.Report GetReport()
        {
            PageReport pr;
            // Null when the item is not sited or no report definition is found. The localization
            // helpers then receive that null.
            if (((System.ComponentModel.Component)(ReportItem as PageReportModel.ReportItem)).Site == null || (pr = GetReportDefinition()) == null)
                return null;
            else
                return pr.Report;
        }

        private void AddShadowProxies()
        {
            // A fresh TextBox instance serves as the item the DataElementStyle proxy property is
            // described from, filed under the Data category.
            PageReportModel.TextItem item = new PageReportModel.TextBox();
            AddProperty(
                item,
                (PageReportModel.TextItem a) => a.DataElementStyle,
                Categories.Data,
                new System.ComponentModel.DescriptionAttribute(Design.Resources.CommonResources.PropertyDataElementStyleDescription),
                new System.ComponentModel.DisplayNameAttribute(Design.Resources.CommonResources.PropertyDataElementStyle)
                );
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // Disposal runs once. The flag also makes ShowFieldSelector and OnComponentChanged
            // skip work after disposal.
            if (_isDisposed)
                return;
            try
            {
                // Dispose managed resources. This is okay for shadow proxies:
                //     If we are here, call was from Component.Dispose - user code, this designer is just about to be removed,
                //         no ref to this designer exists any longer, DOM Dispose will rebuild / repopulate.
                //     If not, call was from Finalizer, designer has not been refed in some time now, anyway.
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
                        // the temp control shouldn't unregister itself from the selection service here.
                        _controlGlyph.Dispose();
                        // as we don't create a temp control in InitializeNewComponent, we need to remove it
                        // from the selection service here; otherwise the user will get a dialog asking to remove the
                        // defunct component from the selection service (their selection).
                        BehaviorService.RemoveGlyph(_controlGlyph);
                    }


                }
                _isDisposed = true;
            }
            finally
            {
                // Base disposal runs even if releasing the managed resources throws.
                base.Dispose(disposing);
            }
        }
        #endregion
        #region Event handlers

        /// <summary>
        /// Calculation picture bounds.
        /// </summary>
        protected override void OnScaleChanged(object sender, EventArgs e)
        {
            // Resyncs before the base handler so the editor or the cached drawing matches the new
            // scale.
            this.SynchEditorWithComponent();
            base.OnScaleChanged(sender, e);
        }

        /// <summary>
        /// Called by the infrastructure when the underlying textbox has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnComponentChanged(object sender,
            System.ComponentModel.Design.ComponentChangedEventArgs e)
        {
            // the onsizechange occurs when the designer is disposed
            // - ideally, we should return if this is the case
            // we do this here rather than adding cohesion between TextBoxDesigner and TextBoxGlyph
            //
            // if the control is being disposed, the queue of updates
            // is out of sync with DesignerHost.TransactionNesting
            if (_isDisposed)
                return;

            // A style sheet change marks this designer's style as changed only when the item uses
            // a named style.
            if (e != null && (e.Component != null) && e.Component is StyleSheetDesigner)
            {
                if (HasStyleName())
                {
                    _styleChanged = true;
                }
            }
            // A null event, or a change to an unrelated component, resyncs only when that
            // component is sited. It then goes to the base handler without marking the style as
            // changed.
            if (e == null || ((e.Component != Component) && !IsComponentStyleDesigner(e.Component)))
            {
                System.ComponentModel.IComponent origrept = e != null ? e.Component as System.ComponentModel.IComponent : null;
                if ((origrept != null) && (origrept.Site != null))
                {
                    this.SynchEditorWithComponent();
                }

                base.OnComponentChanged(sender, e);
                return;
            }

            // Both branches resync, so any change with a member name on this component or its
            // style designer resyncs. A change with no member name only marks the style as
            // changed.
            if ((e.Member != null) &&
                (string.Compare(e.Member.Name, nameof(Value), true, CultureInfo.InvariantCulture) == 0))
            {
                this.SynchEditorWithComponent();
            }
            else if ((e.Member != null) &&
                (string.Compare(e.Member.Name, nameof(Value), true, CultureInfo.InvariantCulture) != 0))
            {
                this.SynchEditorWithComponent();
            }

            _styleChanged = true;

            base.OnComponentChanged(sender, e);
        }


        /// <summary>
        /// Synchronize textbox object with the textbox component.
        /// </summary>
        /// <remarks>If the textbox is being edited this is delegated to the editor</remarks>
        protected void SynchEditorWithComponent()
        {
            // An open editor pulls the new values itself. Otherwise the background cache is marked
            // dirty and the glyph bounds are invalidated, so the next paint rebuilds it.
            if (this._uiService.GetInPlaceEditor(this) is EditorForm editor)
            {
                editor.SynchEditorWithComponent();
            }
            else
            {
                this.RedrawComponent();
            }
        }

        internal void RedrawComponent()
        {
            SetBackgroundCacheDirty();
            // Invalidates only the glyph's bounds, not the whole adorner window.
            this.BehaviorService.Invalidate(this.ControlGlyph.Bounds);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Parent changes can change inherited style and background, so the item is resynced
            // after the base handler.
            this.SynchEditorWithComponent();
        }

        protected override void OnParentBackColorChanged(EventArgs e)
        {
            base.OnParentBackColorChanged(e);
            // A new parent back color can show through the item, so it is resynced too.
            this.SynchEditorWithComponent();
        }
        protected internal override void OnRename(string oldName, string newName)
        {
            // Localized Value entries are moved to the new name so they stay attached to the item
            // after a rename.
            DesignerUtilities.MoveLocalizedValues(GetReport(), oldName, newName, new string[] { "Value" });
        }
        #endregion
    }
}
