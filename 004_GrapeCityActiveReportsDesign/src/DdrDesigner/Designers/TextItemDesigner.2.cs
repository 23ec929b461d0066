/*
 * Provides the design-time view and editing of a text report item: CheckBoxDesigner and
 * TextBoxDesigner derive from it and get their own smart-panel wizards. UpdateRenderingObjects
 * builds the font, foreground brush, padding and wrap mode from the computed style.
 * TextItemBodyGlyph then uses that cached state to paint the background, text, borders and
 * selection frame. The RichTextItemEditor obtained from CoreUIService connects the pieces.
 * TextBoxBehavior opens it on double-click or typing, the action-list commands send clipboard and
 * selection operations to it, and SynchEditorWithComponent either refreshes the open editor or
 * invalidates the glyph. Initialize must run before any painting or editing, because it sets
 * _uiService and creates the glyph.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Drawing.Design;
using System.CodeDom;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Globalization;
using System.Data;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System.Windows.Forms.Design;
using Debug = System.Diagnostics.Debug;
using EBehavior = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

using Type = System.Type;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Keys = System.Windows.Forms.Keys;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal abstract partial class TextItemDesigner : ReportItemDesigner, IFieldSelectorDesigner, IFontStyleDesigner, DesignerActionUI.IWizardProvider
	{
		/// <summary>
		/// Looks up the command state service on first use and caches it. A null lookup result is
		/// not cached, so later reads try again. DeactivateEditor reads the backing field directly,
		/// so it only invalidates command state after this property has been read at least once.
		/// </summary>
		internal CommandStateService? CommandsStatus => _commandsStatus ??= (CommandStateService?)GetService(typeof(CommandStateService));

		/// <summary>
		/// The editor is created lazily and bound to this designer. Dispose only disposes it if it
		/// was created.
		/// </summary>
		internal RichTextItemEditor Editor => _editor ??= new RichTextItemEditor(this);
		
		/// <summary>
		/// Chooses the wizard from the concrete designer type and SmartPanelTarget. ActionPage
		/// gives the shared action-page wizard for both types, and HomePage gives the type's own
		/// home-page wizard. Any other target or designer type throws SwitchExpressionException.
		/// For example, a TextBoxDesigner with HomePage gets CreateHomePageWizard, while a
		/// CheckBoxDesigner with HomePage gets CreateCheckBoxHomePageWizard.
		/// </summary>
		public DesignerActionUI.IWizardNavigator CreateWizard() => this switch
		{
			CheckBoxDesigner checkBoxDesigner => SmartPanelTarget == SmartPanelPage.ActionPage
				? TextBoxWizard.CreateActionPageWizard(checkBoxDesigner)
				: SmartPanelTarget switch
				{
					SmartPanelPage.HomePage => TextBoxWizard.CreateCheckBoxHomePageWizard(checkBoxDesigner),
					_ => throw new SwitchExpressionException(this)
				},
			TextBoxDesigner textBoxDesigner => SmartPanelTarget == SmartPanelPage.ActionPage
				? TextBoxWizard.CreateActionPageWizard(textBoxDesigner)
				: SmartPanelTarget switch
				{
					SmartPanelPage.HomePage => TextBoxWizard.CreateHomePageWizard(textBoxDesigner),
					_ => throw new SwitchExpressionException(this)
				},
			_ => throw new SwitchExpressionException(this)
		};

		/// <summary>
		/// Forwards to the body glyph, so it needs Initialize to have created _controlGlyph first.
		/// </summary>
		internal void RenderText(Graphics g) => _controlGlyph.RenderText(g);

		/// <summary>
		/// Picks the background image used for design-time painting. The item's own style is
		/// returned as is only when its image is not embedded and its value, MIME type and repeat
		/// are all set locally rather than inherited. Otherwise a new BackgroundImage is built from
		/// the four fields of the computed style.
		/// </summary>
		protected override PageReportModel.BackgroundImage BackgroundImage
		{
			get
			{
				// With no component there is no report item to read, so there is no image.
				if (Component == null)
					return null;

				var reportItemBackgroundImage = ((PageReportModel.ReportItem)ReportItem).Style.BackgroundImage;
				const PageReportModel.ImageSource imageSourceEmbedded = PageReportModel.ImageSource.Embedded;
				// Example: an image that is not embedded and sets all three of value, MIME type
				// and repeat locally is returned here. An embedded image, or one that inherits
				// even just its MIME type, falls through to the computed style.
				if (reportItemBackgroundImage.Source != imageSourceEmbedded &&
						!reportItemBackgroundImage.Value.IsInheritedValue() &&
						!reportItemBackgroundImage.MIMEType.IsInheritedValue() &&
						!reportItemBackgroundImage.BackgroundRepeat.IsInheritedValue())
				{
					return reportItemBackgroundImage;
				}

				// Without a style designer there is no computed style to fall back on.
				if (StyleDesigner == null)
					return null;

				var computedStyleBackgroundImage = StyleDesigner.ComputedStyle.BackgroundImage;
				return new PageReportModel.BackgroundImage()
				{
					Source = computedStyleBackgroundImage.Source,
					Value = computedStyleBackgroundImage.Value,
					MIMEType = computedStyleBackgroundImage.MIMEType,
					BackgroundRepeat = computedStyleBackgroundImage.BackgroundRepeat
				};
			}
		}

		/// <summary>
		/// Registering the shadow proxies in the constructor makes the DataElementStyle property
		/// exist before Initialize runs.
		/// </summary>
		protected TextItemDesigner()
		{
			AddShadowProxies();
		}

		/// <summary>
		/// The order matters. base.Initialize makes GetService and Component usable. _uiService
		/// must be set before InitializeControlGlyph, because the glyph constructor throws when it
		/// is null. The action list then throws if ReportItem is not a text item.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			_uiService = GetService(typeof(CoreUIService)) as CoreUIService;
			_controlGlyph = InitializeControlGlyph();
			ActionLists.Add(new TextBoxActionList(this, component.GetType()));
		}

		/// <summary>
		/// Virtual so that a derived designer can supply its own glyph subclass, for example one
		/// that overrides RenderDecorations.
		/// </summary>
		internal virtual TextItemBodyGlyph InitializeControlGlyph() => new TextItemBodyGlyph(BehaviorService, this);

		#region IFieldSelectorDesigner Members

		/// <summary>
		/// The setter ignores unchanged values. After disposal it stores the flag but skips
		/// repainting the item's area in the adorner window.
		/// </summary>
		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get => _showFieldSelector;
			set
			{
				if (value == _showFieldSelector)
					return;
				_showFieldSelector = value;
				if(!_isDisposed)
					BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}

		/// <summary>
		/// The selector is disabled while the in-place editor has focus, when the item sits in the
		/// body with no report data, or when the item is protected; &amp;&amp; binds tighter than
		/// ||, so the first two conditions form one pair. Otherwise DesignerHelper decides from the
		/// glyph and the report definition.
		/// </summary>
		bool IFieldSelectorDesigner.FieldSelectorEnabled
		{
			get
			{
				var editor = _uiService.GetInPlaceEditor(this);
				if (editor != null && editor.Focused)
					return false;

				if (!HasReportData && ParentSectionIsBody || DesignerHelper.IsItemProtected(this))
					return false;

				return DesignerHelper.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());

			}
		}

		/// <summary>
		/// Looked up once and cached. A null result is looked up again on the next read.
		/// </summary>
		SchemaCacheService IFieldSelectorDesigner.DataSourceSchemaCacheService
		{
			get
			{
				_dataSourceSchemaCacheService ??= GetService(typeof(SchemaCacheService)) as SchemaCacheService;
				return _dataSourceSchemaCacheService;
			}
		}

		/// <summary>
		/// Same lazy lookup as the schema cache service: the first non-null result is kept.
		/// </summary>
		DataObjectHost IFieldSelectorDesigner.DataObjectService
		{
			get
			{
				_dataObjectService ??= GetService(typeof(DataObjectHost)) as DataObjectHost;
				return _dataObjectService;
			}
		}

		PageReport IFieldSelectorDesigner.GetReportDefinition() => GetReportDefinition();

		/// <summary>
		/// Nested schema fields are rejected first, and numeric or date fields are accepted through
		/// DesignerHelper. After that only the Boolean, String and Object type codes pass. Example:
		/// a Guid field maps to TypeCode.Object and is allowed, a Char field is rejected, and a
		/// null DataType gives TypeCode.Empty and is rejected.
		/// </summary>
		bool IFieldSelectorDesigner.IsFieldTypeAllowed(ISchemaField field)
		{
			if (field is NestedSchemaField)
				return false;

			if (DesignerHelper.IsNumericOrDateField(field))
				return true;

			switch (Type.GetTypeCode(field.DataType))
			{
				case TypeCode.Boolean:
				case TypeCode.String:
				case TypeCode.Object:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Writes the chosen expression through the shadow "Value" property. The schema field
		/// argument is not used.
		/// </summary>
		void IFieldSelectorDesigner.OnFieldSelectorSetValue(ISchemaField schemaField, Enterprise.Data.Expressions.ExpressionInfo expression) => 
			SetShadowProperty("Value", expression);

		#endregion

		/// <summary>
		/// Recreated in UpdateRenderingObjects and disposed and set to null by
		/// DeleteRenderingObjects and Dispose.
		/// </summary>
		internal Brush ForeBrush { get; private set; }

		internal override bool IsTransparent => IsTransparentItem();

		internal override bool IsTransparentParent => IsParentsTransparent();

        #region Text Styles

		/// <summary>
		/// Reading Padding fills the rendering cache first, so _cachedPadding is filled before it
		/// is returned.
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
		/// The base defaults are general alignment, no justification, top vertical alignment and no
		/// line or character spacing. Derived designers override them with their own style values.
		/// </summary>
		internal virtual ComponentAlignment Alignment
		{
			get { return ComponentAlignment.General; }
		}

		internal virtual TextJustify TextJustify
		{
			get { return TextJustify.NoJustify; }
		}

		internal virtual ComponentVerticalAlignment VerticalAlignment
		{
			get { return ComponentVerticalAlignment.Top; }
		}

		internal virtual PageReportModel.Length? LineSpacing
		{
			get { return null; }
		}

		internal virtual PageReportModel.Length? CharacterSpacing
		{
			get { return null; }
		}

		/// <summary>
		/// Like Padding, this fills the rendering cache before returning the cached wrap mode.
		/// </summary>
		private WrapMode WrapMode
		{
			get
			{
				EnsureRenderingObjects();
				return _cachedWrapMode;
			}
		}

		#endregion

		/// <summary>
		/// Lets callers fill the rendering cache before the first paint.
		/// </summary>
		internal void InitializeRenderingProperties()
		{
			EnsureRenderingObjects();
		}

		/// <summary>
		/// Rebuilds all cached text rendering state from the computed style. After the rebuild it
		/// pushes the result to the open editor or repaints.
		/// </summary>
		protected override void UpdateRenderingObjects()
		{
			base.UpdateRenderingObjects();

			try
			{
				// An InvalidCastException while building the font is swallowed, which leaves the
				// previous FontInfo and Font in place.
				FontInfo = DesignerHelper.CreateFontFrodalteVikStyles(this);
				Font = FontInfo.ToNative();
			}
			catch (InvalidCastException) { }

			Color fore = DesignerHelper.ColorFromString(Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.Color));
			// An empty or transparent evaluated colour falls back to black, so the text is always
			// drawn in a visible colour.
			if (fore.IsEmpty || fore == Color.Transparent)
				fore = Color.Black;

			ForeColor = fore;
			ForeBrush = new SolidBrush(ForeColor);

			// The background brush is only created here when none exists yet, using the system
			// Window colour. The glyph's RenderText replaces it during painting.
			if (bgBrush == null)
			{
				BackColor = Color.FromKnownColor(KnownColor.Window);
				bgBrush = new SolidBrush(BackColor);
			}

			_cachedPadding = new ComponentPadding(this);
			// The match ignores case. Example: "NoWrap" becomes "nowrap" and gives NoWrap,
			// "CharWrap" gives CharacterWrap, and any other value gives AutoWrap.
			_cachedWrapMode = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.WrapMode).ToLower(CultureInfo.InvariantCulture) switch
			{
				"nowrap" => WrapMode.NoWrap,
				"charwrap" => WrapMode.CharacterWrap,
				_ => WrapMode.AutoWrap
			};
			SynchEditorWithComponent();
		}

		/// <summary>
		/// An empty expression gives null without being evaluated. Otherwise the evaluator converts
		/// it to a Length.
		/// </summary>
		protected PageReportModel.Length? GetExpressionAsLength(Enterprise.Data.Expressions.ExpressionInfo expression) => 
			DesignerHelper.IsEmptyExpression(expression) ? (string?)null : Evaluator.EvaluateAsLength(expression);

		/// <summary>
		/// An empty expression gives null without being evaluated. Otherwise its evaluated string
		/// is returned.
		/// </summary>
		protected string? GetExpressionAsString(Enterprise.Data.Expressions.ExpressionInfo expression) => 
			DesignerHelper.IsEmptyExpression(expression) ? (string?)null : Evaluator.EvaluateAsString(expression);

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected internal override void DeleteRenderingObjects()
		{
			// The base cleanup runs first. ForeBrush is set to null after disposal, so a later
			// Dispose or a second call does not dispose it again.
			base.DeleteRenderingObjects();
			if(ForeBrush == null)
				return;

			ForeBrush.Dispose();
			ForeBrush = null;
		}

		/// <summary>
		/// An empty expression gives string.Empty, and anything else gives the expression's string
		/// form. Tooltips and the painted text use this string.
		/// </summary>
		internal string GetValueExpressionAsString()
		{
			var expressionInfo = Value;
			return DesignerHelper.IsEmptyExpression(expressionInfo) ? string.Empty : $"{expressionInfo}";
		}

		/// <summary>
		/// Converts the computed top padding length into vertical display units.
		/// </summary>
		internal int GetTopPaddingShift()
		{
			var padding = StyleDesigner.ComputedStyle.Padding;
			return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Top));
		}

		/// <summary>
		/// Converts the computed bottom padding length into vertical display units.
		/// </summary>
		internal int GetBottomPaddingShift()
		{
			var padding = StyleDesigner.ComputedStyle.Padding;
			return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Bottom));
		}

		/// <summary>
		/// Only the vertical padding is applied. Example: a client rectangle at Y 0 with height
		/// 100, top shift 3 and bottom shift 3 becomes Y 3 with height 94, while X and Width stay
		/// the same.
		/// </summary>
		internal Rectangle GetRenderingBounds()
		{
			int topPaddingShift = GetTopPaddingShift();
			int bottomPaddingShift = GetBottomPaddingShift();
			return new Rectangle(ClientRectangle.X, ClientRectangle.Y + topPaddingShift, ClientRectangle.Width, ClientRectangle.Height - topPaddingShift - bottomPaddingShift);
		}

		/// <summary>
		/// Does nothing unless a RichTextItemEditor is open. The cast of the glyph's behavior holds
		/// because the TextItemBodyGlyph constructor always assigns a TextBoxBehavior.
		/// </summary>
		internal void ActivateEditor()
		{
			if (_uiService.GetInPlaceEditor(this) is not RichTextItemEditor editor)
				return;
            ((TextBoxBehavior)ControlGlyph.Behavior).ActivateEditor(editor, true);
		}

		/// <summary>
		/// Normal exit: focus returns to the designer, and the UI service may refuse to destroy the
		/// editor.
		/// </summary>
		internal void DeactivateEditor(ExitType completionType) => DeactivateEditor(completionType, true, false);

		/// <summary>
		/// Saves the edit and forces the editor to close without waiting.
		/// </summary>
		internal void DeactivateEditorImmediately() => DeactivateEditor(ExitType.Save, true, true);

		/// <summary>
		/// The _deactivating flag stops re-entry while the UI service destroys the editor.
		/// </summary>
		private void DeactivateEditor(ExitType completionType, bool focusComponent, bool forceImmediately)
		{
			if (_deactivating)
				return;
			_deactivating = true;
			// If the UI service does not destroy the editor, re-activation is queued with
			// BeginInvoke so it runs after the current message, and the designer does not take
			// focus. Otherwise the designer takes focus when asked to. Command state is refreshed
			// at the end so that the copy and paste enabling follows the editor's new state.
			bool addCallback = !_uiService.TryToDestroyInPlaceEditor(this, completionType, forceImmediately);
			if (addCallback)
			{
				BeginInvoke(new MethodInvoker(ActivateEditor));
			}
			if (!addCallback && focusComponent)
			{
				Focus();
			}
			_deactivating = false;
			if (_commandsStatus != null)
				_commandsStatus.InvalidateCommandsState();
		}

		/// <summary>
		/// Null when the base report item is not a TextItem.
		/// </summary>
		internal PageReportModel.TextItem ReportItem => base.ReportItem as PageReportModel.TextItem;

		TextItemBodyGlyph _controlGlyph;

		public override EBehavior.Glyph ControlGlyph => _controlGlyph;

		/// <summary>
		/// New items get 2pt padding on every side. This is skipped when there is no text report
		/// item.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			if (ReportItem == null)
				return;

			StyleDesigner.Padding = new PaddingDesigner("2pt", "2pt", "2pt", "2pt");
		}

		/// <summary>
		/// Copies only Value, and only when both this designer's item and the source are text
		/// items.
		/// </summary>
		public override void CopyReportItemProperties(PageReportModel.ReportItem reportItem)
		{
			if (!(reportItem is PageReportModel.TextItem textItem) || ReportItem == null)
				return;
			ReportItem.Value = textItem.Value;
		}

		[ShadowProperty("PropertyValue", "PropertyValueDescription")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Enterprise.Data.Expressions.ExpressionInfo Value
		{
			// Reads the localized Value for the current report, keyed by item name and "Value".
			// ReportItem.Value is the fallback, and ExpressionInfo.FromString parses the stored
			// text.
			get => DesignerHelper.GetLocalizedValue(GetReport(), ReportItem!.Name, nameof(Value), ReportItem.Value, Enterprise.Data.Expressions.ExpressionInfo.FromString);
			set
			{
				// When SetLocalizedValue reports that it did not store the value, the value is
				// written directly to the report item.
				if (!DesignerHelper.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(Value), value))
					ReportItem.Value = value;
			}
		}

		[ShadowProperty("PropertyCssClassNames", "PropertyCssClassNamesDescription")]
		[Category("Appearance")]
		public Enterprise.Data.Expressions.ExpressionInfo CustomCSSClasses
		{
			// A direct pass-through to the report item, with no localization.
			get => ReportItem.CustomCSSClasses;
			set => ReportItem.CustomCSSClasses = value;
		}

		/// <summary>
		/// Returns null when the report item is not sited or no report definition is available.
		/// </summary>
		private PageReportModel.Report? GetReport()
		{
			if (ReportItem!.Site is null || GetReportDefinition() is not { } rpt)
				return null;
			return rpt.Report;
		}

		/// <summary>
		/// Create properties for serialization stubing.
		/// </summary>
		private void AddShadowProxies()
		{
			// A new TextBox instance is used only as the template for describing DataElementStyle
			// under the Data category, with a localized display name and description.
			PageReportModel.TextItem textItem = new PageReportModel.TextBox();
			this.AddProperty(textItem, x => x.DataElementStyle, new Attribute[]
			{
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyDataElementStyleDescription),
				new DisplayNameAttribute(CommonResources.PropertyDataElementStyle)
			});
		}

		/// <summary>
		/// Repeated calls return early through _isDisposed. Managed resources are released only
		/// when disposing: the brush, the editor if one was created, and the glyph, which is also
		/// removed from the behavior service. The finally block always calls base.Dispose, even if
		/// cleanup throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_isDisposed)
				return;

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
						_editor.Dispose();

					if (_controlGlyph != null)
					{
						_controlGlyph.Dispose();
						this.BehaviorService.RemoveGlyph(_controlGlyph);
					}
				}
				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Events hadlers
		/// <summary>
		/// The editor or glyph is resynced for the new scale before the base class handles the
		/// change.
		/// </summary>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			SynchEditorWithComponent();
			base.OnScaleChanged(sender, e);
		}

		/// <summary>
		/// Ignored once disposed. A style sheet change marks _styleChanged when the item has a
		/// style name. A change to some other component that is not this item's style designer only
		/// causes a resync when that component is sited, and is then passed to the base.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (_isDisposed)
				return;

			if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
				_styleChanged = true;

			if (e == null || (e.Component != Component && !IsComponentStyleDesigner(e.Component)))
			{
				if (e?.Component is IComponent { Site: { } })
					SynchEditorWithComponent();
				base.OnComponentChanged(sender, e);
				return;
			}
			// For this component or its style designer, any change that names a member causes a
			// resync, whether the member is Value or not. _styleChanged is always set afterwards.
			if (e.Member != null &&
				string.Compare(e.Member.Name, "Value", true, CultureInfo.InvariantCulture) == 0)
			{
				SynchEditorWithComponent();
			}
			else if (e.Member != null &&
				string.Compare(e.Member.Name, "Value", true, CultureInfo.InvariantCulture) != 0)
			{
				SynchEditorWithComponent();
			}
			_styleChanged = true;
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// The two paths are exclusive. An open RichTextItemEditor refreshes itself, and otherwise
		/// the glyph is repainted from the background cache.
		/// </summary>
		protected void SynchEditorWithComponent()
		{
			if (_uiService.GetInPlaceEditor(this) is RichTextItemEditor jeditabel)
			{
				jeditabel.SynchEditorWithComponent();
				return;
			}

			RedrawComponent();

		}

		/// <summary>
		/// Marking the background cache dirty before invalidating makes the next paint rebuild it.
		/// </summary>
		internal void RedrawComponent()
		{
			SetBackgroundCacheDirty();
			BehaviorService.Invalidate(ControlGlyph.Bounds);
		}

		/// <summary>
		/// A new parent can change how the item is drawn, so the editor or glyph is resynced after
		/// the base handles the change.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			SynchEditorWithComponent();
		}

		/// <summary>
		/// The parent's back colour feeds into transparent rendering, so the item is redrawn when
		/// it changes.
		/// </summary>
		protected override void OnParentBackColorChanged(EventArgs e)
		{
			base.OnParentBackColorChanged(e);
			SynchEditorWithComponent();
		}

		/// <summary>
		/// Moves the localized Value entries from the old name key to the new one, so the entries
		/// stay attached to the renamed item.
		/// </summary>
		protected internal override void OnRename(string oldName, string newName)
		{
			DesignerHelper.MoveLocalizedValues(GetReport(), oldName, newName, nameof(Value));
		}
		#endregion

		internal partial struct ComponentPadding
		{
			/// <summary>
			/// Stores each side of the computed padding in twips. RenderText later converts them to
			/// display units. Example: 2pt of padding is stored as 40 twips, since a point is 20
			/// twips.
			/// </summary>
			public ComponentPadding(TextItemDesigner designer)
			{
				_left = 0;
				_top = 0;
				_right = 0;
				_bottom = 0;
				var padding = designer.StyleDesigner.ComputedStyle.Padding;
				_left = designer.Evaluator.EvaluateAsLength(padding.Left).ToTwips();
				_top = designer.Evaluator.EvaluateAsLength(padding.Top).ToTwips();
				_right = designer.Evaluator.EvaluateAsLength(padding.Right).ToTwips();
				_bottom = designer.Evaluator.EvaluateAsLength(padding.Bottom).ToTwips();
			}
			public float Left => _left;
			public float Top => _top;
			public float Right => _right;
			public float Bottom => _bottom;
		}

		#region inner class TextBoxActionListClass
		private sealed partial class TextBoxActionList : ComponentActionList2
		{
			/// <summary>
			/// Starts with the three header items. It then adds each shadow property that passes
			/// the designer-property filter, binding it to the designer when TextItemDesigner
			/// declares it and to the report item otherwise. InferCommandItems appends the command
			/// items last.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection list = new DesignerActionItemCollection
				{
					new ActionHeaderItem("Appearance"),
					new ActionHeaderItem("Data"),
					new ActionHeaderItem("International")
				};

				foreach (var property in _designer.ShadowProperties.PropertyDescriptors.Where(IsDesignerProperty))
					list.Add(new PropertyActionItem(property, property.ComponentType == typeof(TextItemDesigner) ?
																			   (IComponent)_designer : _designer.ReportItem));

				InferCommandItems(this, list);
				return list;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			CommandStatus OnReportProperties(ICollection args, out ICollection newArgs)
			{
				// Without an execution context the command is reported as unsupported. IDs other
				// than 397 and 28 do nothing and still return NoError.
				var cmdID = PeekExecutionContext() as CommandID;
				newArgs = null;
				if (cmdID == null)
					return CommandStatus.UnsupportedCommand;
				if (cmdID.ID == 397 || cmdID.ID == 28)
				{
					// Opens the smart panel on its home page for this component, but only when the
					// component is sited.
					_designer.SmartPanelTarget =
						TextItemDesigner.SmartPanelPage.HomePage;
					if (Component != null && Component.Site != null)
					{
						var service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						service?.ShowUI(Component);
					}
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Sets ActionPage only while ShowUI runs and then switches back to HomePage, so later
			/// openings start on the home page.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61472)]
			CommandStatus OnEditAction(ICollection args, out ICollection newArgs)
			{
				var cmdID = PeekExecutionContext() as CommandID;
				newArgs = null;
				if (cmdID == null)
					return CommandStatus.UnsupportedCommand;
				if (cmdID.ID == 61472)
				{
					_designer.SmartPanelTarget = TextItemDesigner.SmartPanelPage.ActionPage;
					if (Component != null && Component.Site != null)
					{
						var service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						service?.ShowUI(Component);
						_designer.SmartPanelTarget =
						TextItemDesigner.SmartPanelPage.HomePage;
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			CommandStatus OnDelete(ICollection args, out ICollection newArgs)
			{
				// Deletes only the selected text of a focused in-place editor. In every other case
				// it returns NoError without doing anything.
				newArgs = null;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
				if ((_designer._uiService != null))
				{
					if (editor is { Focused: true })
						editor.DeleteSelection();
				}
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
			CommandStatus OnCopy(ICollection args, out ICollection newArgs)
			{
				// Copies only when an editor exists and has a non-empty selection.
				newArgs = null;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
				if ((_designer._uiService != null) && (editor != null && editor.SelectedText.Length != 0))
					editor.Copy();
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
			CommandStatus OnCut(ICollection args, out ICollection newArgs)
			{
				// Cuts only when an editor exists and has a non-empty selection.
				newArgs = null;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
				if ((_designer._uiService != null) && (editor != null && editor.SelectedText.Length != 0))
					editor.Cut();
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
			CommandStatus OnPaste(ICollection args, out ICollection newArgs)
			{
				// Pastes whenever an editor exists, focused or not. UpdatePasteStatus decides
				// separately whether the command is enabled.
				newArgs = null;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
				if ((_designer._uiService != null) && (editor != null))
					editor.Paste();
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 31)]
			CommandStatus OnSelectAll(ICollection args, out ICollection newArgs)
			{
				// Selects all text only in a focused editor.
				newArgs = null;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
				if (_designer._uiService != null && editor is { Focused: true })
					editor.SelectAll();
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Each status method passes true as the first CommandState argument and false as the
			/// third; only the middle flag varies. Copy and cut are enabled when the editor's
			/// SelectionLength is greater than zero.
			/// </summary>
			private CommandState UpdateCopyCutStatus(int id)
			{
				bool enabled = false;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
				if (_designer._uiService != null && editor != null && editor.SelectionLength > 0)
					enabled = true;
				return new CommandState(true, enabled, false);
			}

			/// <summary>
			/// Delete is enabled only while the in-place editor has focus.
			/// </summary>
			private CommandState UpdateDeleteStatus(int id)
			{
				bool enabled = false;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
				if (_designer._uiService != null && editor is { Focused: true })
					enabled = true;
				return new CommandState(true, enabled, false);
			}

			/// <summary>
			/// Paste is enabled when a focused editor can accept at least one clipboard format. A
			/// Win32Exception thrown during the format check is swallowed and leaves the command
			/// disabled.
			/// </summary>
			private CommandState UpdatePasteStatus(int id)
			{
				bool enabled = false;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as RichTextItemEditor;
				if (_designer._uiService != null && editor is { Focused: true })
				{
					var dataObject = Clipboard.GetDataObject();
					if (dataObject != null)
					{
						var formats = dataObject.GetFormats();
						if (formats != null)
						{
							try
							{
								if (formats.Any(lp =>
								{
									var format = DataFormats.GetFormat(lp);
									return editor.CanPaste(format);
								}))
								{ enabled = true; }
							}
							catch (Win32Exception) { }
						}
					}
				}
				return new CommandState(true, enabled, false);
			}
			/// <summary>
			/// Uses the component type captured in the constructor when deciding which shadow
			/// properties to show.
			/// </summary>
			private bool IsDesignerProperty(PropertyDescriptor descriptor) => ReportComponentDesigner.IsDesignerProperty(descriptor, _componentType);

			/// <summary>
			/// The base is built from designer.ReportItem before the null check. A null item then
			/// raises ArgumentException.
			/// </summary>
			public TextBoxActionList(TextItemDesigner designer, Type componentType) : base(designer.ReportItem)
			{
				_designer = designer;
				if (designer.ReportItem == null)
				{
					throw new ArgumentException("component");
				}
				_componentType = componentType;
			}
		}
		#endregion

		#region inner class TextBoxBehavior
		private sealed partial class TextBoxBehavior : FieldSelectorBehavior, IDisposable
		{
			/// <summary>
			/// While the editor has focus the default arrow cursor is shown instead of the base
			/// behavior's cursor.
			/// </summary>
			public override System.Windows.Forms.Cursor Cursor
			{
				get
				{
					if (_textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) is { Focused: true })
						return System.Windows.Forms.Cursors.Default;
					return base.Cursor;
				}
			}

			/// <summary>
			/// A left double-click on the visible field-selector icon goes straight to the base
			/// behavior.
			/// </summary>
			public override bool OnMouseDoubleClick(EBehavior.Glyph g, MouseButtons button, Point mouseLoc)
			{
				if (_textBoxDesigner._uiService != null)
				{
					if (g is TextItemBodyGlyph bodyGlyph)
						if (bodyGlyph.FieldSelectorBounds.Contains(mouseLoc) && button == MouseButtons.Left && ((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector)
							return base.OnMouseDoubleClick(g, button, mouseLoc);

					// Any button except the right one, on a focused and selected item and inside
					// its bounds, reuses or opens the editor. It then hides the field selector,
					// activates the editor and re-sends the click so that it lands in the editor.
					if ((button != MouseButtons.Right) &&
						(_textBoxDesigner.Focused && _textBoxDesigner.IsComponentSelected))
					{
						if (g.Bounds.Contains(mouseLoc))
						{
							var editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as RichTextItemEditor;
							editor ??= _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);
							if (editor != null)
							{
								((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;
								ActivateEditor(editor, false);
								DesignerHelper.ReSendInput(button, mouseLoc);
							}
						}
					}
				}

				return base.OnMouseDoubleClick(g, button, mouseLoc);
			}
			/// <summary>
			/// A drag pulls focus back from a focused editor before the base behavior starts it.
			/// </summary>
			internal override void OnBeginDrag(EBehavior.Glyph g, EventArgs e)
			{
				GrabFocus();
				base.OnBeginDrag(g, e);
			}
			/// <summary>
			/// Resizing also pulls focus back from a focused editor first.
			/// </summary>
			internal override void OnMouseSizeCapture(EBehavior.Glyph g, SizeCaptureArgs args)
			{
				GrabFocus();
				base.OnMouseSizeCapture(g, args);
			}
			/// <summary>
			/// Passthrough keys, combinations using exactly Ctrl, and a missing UI service go to
			/// the base behavior. Otherwise the first keystroke opens the editor and replays the
			/// key, so typing 'A' on a selected item opens the editor with 'A' typed into it. Enter
			/// and F2 only open the editor and are not replayed. When the editor is already
			/// focused, nothing happens here.
			/// </summary>
			public override void OnKeyDown(EBehavior.Glyph g, KeyEventArgs kevent)
			{
				if (PassthroughKeys.Contains(kevent.KeyCode) || _textBoxDesigner._uiService == null || kevent.Modifiers == Keys.Control)
				{
					base.OnKeyDown(g, kevent);
					return;
				}
				var editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as RichTextItemEditor;
				editor ??= _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);
				if (editor != null && !editor.Focused)
				{
					((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;
					ActivateEditor(editor, true);
					if (kevent.KeyCode != Keys.Enter && kevent.KeyCode != Keys.F2)
						DesignerHelper.ReSendInput(kevent);
					kevent.Handled = true;
				}
			}
			/// <summary>
			/// Acts only while a focused editor exists. It then focuses the designer and updates
			/// the behavior service so the adorner layer repaints.
			/// </summary>
			private void GrabFocus()
			{
				if (_textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) is not RichTextItemEditor editor || !editor.Focused)
					return;
				_textBoxDesigner.Focus();
				_textBoxDesigner.BehaviorService.Update();
			}
			/// <summary>
			/// The tooltip form is created once per behavior and reused. It shows the Value
			/// expression text without taking focus.
			/// </summary>
			public override bool OnMouseEnter(EBehavior.Glyph g)
			{
				_tooltipForm ??= new(_textBoxDesigner);
				_tooltipForm.SetText(_textBoxDesigner.GetValueExpressionAsString());
				_tooltipForm.ShowWithoutFocus();
				return base.OnMouseEnter(g);
			}

			public override bool OnMouseLeave(EBehavior.Glyph g)
			{
				_tooltipForm?.HideForm();
				return base.OnMouseLeave(g);
			}
			private void InvalidateSelectionFrame() =>
				_textBoxDesigner.BehaviorService.Invalidate(((TextItemBodyGlyph)_textBoxDesigner.ControlGlyph).GetSelectionFrameBounds());

			/// <summary>
			/// The designer is stored only when it and its component are both non-null.
			/// </summary>
			public TextBoxBehavior(TextItemDesigner designer) : base(designer)
			{
				if ((designer == null) || (designer.Component == null))
					return;
				_textBoxDesigner = designer;
			}

			#region IDisposable

			/// <summary>
			/// Disposes only the tooltip form. Repeated calls are ignored.
			/// </summary>
			public void Dispose()
			{
				if (_disposed)
					return;
				if (_tooltipForm != null)
				{
					_tooltipForm.Dispose();
					_tooltipForm = null;
				}
				_disposed = true;
			}
			#endregion
		}
		#endregion

		#region class TextItemBodyGlyph
		internal partial class TextItemBodyGlyph : FieldSelectorGlyph, IDisposable
		{
			/// <summary>
			/// A typed view of the base designer. It is null when the designer is not a
			/// TextItemDesigner.
			/// </summary>
			private TextItemDesigner ComponentDesigner => base.ComponentDesigner as TextItemDesigner;

			/// <summary>
			/// Examples: an empty value gives false, "100" gives false, "80" gives true, and a
			/// non-empty value that is not a number also counts as set.
			/// </summary>
			private bool IsMinCondenseRateSet
			{
				get
				{
					var val = ComponentDesigner.StyleDesigner.ComputedStyle.MinCondenseRate;
					string computedVal = val.ToString();
					float valData;
					bool isSet = !string.IsNullOrEmpty(computedVal);
					if (float.TryParse(computedVal, out valData))
						isSet = valData != 100;

					return isSet;
				}
			}

			/// <summary>
			/// A set condense rate forces LrTb. Otherwise the writing mode is evaluated from the
			/// computed style.
			/// </summary>
			private string WritingMode => IsMinCondenseRateSet
				? LrTb
				: ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.WritingMode);

			private string UprightInVerticalText => 
				ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.UprightInVerticalText);

			/// <summary>
			/// Vertical TbRl text always counts as right-to-left, and so does a designer whose
			/// RightToLeft is Yes.
			/// </summary>
			private bool IsRightToLeft => ComponentDesigner.RightToLeft == RightToLeft.Yes
				|| string.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);
			
			private bool IsVertical => string.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);

			/// <summary>
			/// A bound item uses its parent glyph's context when the designer has a parent with a
			/// glyph. Otherwise it uses the text box context.
			/// </summary>
			public override Guid UIContext
			{
				get
				{
					if (ControlIsBound)
					{
						if (ComponentDesigner is { Parent: { } parent, Parent: { ControlGlyph: { } parentGlyph} })
							return parentGlyph.UIContext;
					}
					return DesignUIContexts.TextboxUIContext;
				}
			}

			/// <summary>
			/// Paints in layers: text, selection frame, clipped borders, then the field-selector
			/// icon on top. The finally block restores the graphics state even if painting throws.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				var state = pe.Graphics.Save();
				try
				{
					if (!PaintSelectionOnly(pe))
					{
						RichTextItemEditor.PerformPaint(ComponentDesigner, pe.Graphics, true, false);
						// Restoring here stops clip or transform changes made during text painting
						// from affecting the selection frame.
						pe.Graphics.Restore(state);
					}

					if (ComponentDesigner.IsComponentSelected)
						DrawSelectionFrame(pe.Graphics);

					if (!PaintSelectionOnly(pe))
					{
						if (ComponentDesigner.IsComponentSelected)
						{
							if (ControlIsBound)
							{
								// A bound item keeps its borders out of the selection frame
								// region.
								Region selectionRegion = GetSelectionFrameBounds();
								pe.Graphics.SetClip(selectionRegion, System.Drawing.Drawing2D.CombineMode.Exclude);
							}
							else
							{
								// An unbound item clips to its bounds widened by one pixel, so
								// that border lines on the right and bottom edges are not cut off.
								Rectangle bounds = Bounds;
								bounds.Width++;
								bounds.Height++;
								pe.Graphics.SetClip(bounds, System.Drawing.Drawing2D.CombineMode.Intersect);
							}
						}
						RenderBorders(pe.Graphics, 1f);
					}

					if (((IFieldSelectorDesigner) ComponentDesigner).ShowFieldSelector)
						pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);
				}
				finally
				{
					pe.Graphics.Restore(state);
				}
			}

			internal void RenderText(Graphics g)
			{
				// The background cache is updated before the background brush is replaced.
				ComponentDesigner.UpdateBackgroundCache(g, Bounds);

				// Render Background
				if (ComponentDesigner.bgBrush != null)
					ComponentDesigner.bgBrush.Dispose();

				// Uses the design background image when one exists. Otherwise a new brush is made
				// from the designer's back colour and the clip area is filled with it.
				if (ComponentDesigner.DesignBackgroundImage != null)
				{
					// For consistency in rendering the Background and Text should both be rendered through Gdi OR Gc, since we are rendering text through Gc using DesignTextRenderer we are currently rendering the background
					// through Gdi using FillBackgroundThroughRectangle
					DesignerHelper.FillBackgroundThroughRectangle(g, ComponentDesigner.MetricsProvider, ComponentDesigner.DesignBackgroundImage, ClipBounds, Bounds);
				}
				else
				{
					ComponentDesigner.bgBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
					g.FillRectangle(ComponentDesigner.bgBrush, ClipBounds);
				}

				//render text
				RenderText(g, Bounds);
			}

			/// <summary>
			/// Draws the text of the open editor, or else the shortened Value expression. The
			/// padding is converted from twips to display units, and RenderDecorations may adjust
			/// it. Empty text returns after the decorations, so they are still drawn.
			/// </summary>
			private void RenderText(Graphics g, Rectangle rc)
			{
				RichTextItemEditor? editor = ComponentDesigner._uiService.GetInPlaceEditor(ComponentDesigner) as RichTextItemEditor;
				var text = editor != null ? editor.Text : DesignerHelper.ShortenDisplayText(ComponentDesigner.GetValueExpressionAsString());

				var conversion = ComponentDesigner.ConversionService;
				float left = conversion.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Left);
				float right = conversion.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Right);
				float bottom = conversion.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Bottom);
				float top = conversion.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Top);
				RenderDecorations(g, rc, ref left, ref top, ref right, ref bottom);

				if (string.IsNullOrEmpty(text))
					return;

				CalculateAlignments(out ComponentAlignment alignment, out ComponentVerticalAlignment vAlignment, out TextJustify justify);
				var angle = CalculateAngle();

				// The size comes from the item's length properties. Spacing values are in twips
				// and default to 0 when not set.
				var settings = new TextSettings()
				{
					Height = conversion.VerticalLengthToFloatDisplayUnits(((PageReportModel.ReportItem)ComponentDesigner.ReportItem).Height),
					Width = conversion.HorizontalLengthToFloatDisplayUnits(((PageReportModel.ReportItem)ComponentDesigner.ReportItem).Width),
					ForeColor = ComponentDesigner.ForeColor,
					Angle = angle,
					FontInfo = ComponentDesigner.FontInfo,
					Justify = justify,
					HorizontalAlignment = alignment,
					VerticalAlignment = vAlignment,
					CharacterSpacing = ComponentDesigner.CharacterSpacing?.ToTwips() ?? 0f,
					LineSpacing = ComponentDesigner.LineSpacing?.ToTwips() ?? 0f,
					IsVertical = IsVertical,
					IsRightToLeft = IsRightToLeft,
					PaddingBottom = bottom,
					PaddingLeft = left,
					PaddingRight = right,
					PaddingTop = top,
					Background = ComponentDesigner.BackgroundBrush.Color,
					WrapMode = ComponentDesigner.WrapMode,
					UprightInVerticalText = GetUprightTextMode(UprightInVerticalText)
					
				};
				// All glyph text goes through the drawing factory created in the constructor.
				DesignTextRenderer.RenderText(g, rc, settings, text, _drawingFactory);
				
			}

			/// <summary>
			/// Only TextBoxDesigner items with no condense rate are rotated. An angle expression
			/// that does not evaluate to a number gives 0. A literal angle is converted from its
			/// string form, so "45" gives 45f, while any angle becomes 0 when MinCondenseRate is
			/// 80.
			/// </summary>
			private float CalculateAngle()
			{
				float angle = 0f;
				if (ComponentDesigner is TextBoxDesigner)
				{
					if (!IsMinCondenseRateSet)
					{
						if (ComponentDesigner.StyleDesigner.ComputedStyle.Angle.IsExpression)
						{
							var val = ComponentDesigner.Evaluator.Evaluate(ComponentDesigner.StyleDesigner.ComputedStyle.Angle);
							if (val != null && val.IsNumber())
							{
								angle = Convert.ToSingle(val);
							}
						}
						else
						{
							angle = Convert.ToSingle(ComponentDesigner.StyleDesigner.ComputedStyle.Angle.ToString());
						}
					}
				}
				return angle;
			}

			/// <summary>
			/// A hook for subclasses to draw extras and adjust the padding values before the text
			/// is laid out. The base draws nothing.
			/// </summary>
			protected virtual void RenderDecorations(Graphics g, Rectangle rc, ref float left, ref float top, ref float right, ref float bottom)
			{
			}

			/// <summary>
			/// The match ignores case. Example: "digits" gives Digits, and null or any unknown
			/// value gives None.
			/// </summary>
			protected virtual UprightTextMode GetUprightTextMode(string s)
			{
				if (string.Equals(s, "Digits", StringComparison.InvariantCultureIgnoreCase))
				{
					return UprightTextMode.Digits;
				}
				if (string.Equals(s, "DigitsAndLatinLetters", StringComparison.InvariantCultureIgnoreCase))
				{
					return UprightTextMode.DigitsAndLatinLetters;
				}

				return UprightTextMode.None;
			}

			#region IDisposable
			/// <summary>
			/// Disposing the behavior also disposes its tooltip form. Repeated calls are ignored.
			/// </summary>
			public void Dispose()
			{
				if (_disposed)
					return;

				if (Behavior is IDisposable disposable)
					disposable.Dispose();

				_disposed = true;
			}
			#endregion

			/// <summary>
			/// Needs a designer with a UI service, otherwise it throws InvalidOperationException.
			/// It assigns the behavior and builds the drawing factory from the designer's fonts and
			/// metrics together with the configured line breaking and font hinting.
			/// </summary>
			public TextItemBodyGlyph(EBehavior.BehaviorService behaviorService, TextItemDesigner designer) : base(behaviorService, designer)
			{
				if (designer == null || designer._uiService == null)
					throw new InvalidOperationException("Invalid textbox designer");

				Behavior = new TextBoxBehavior(designer);

				var cfgManager = GlobalServices.Instance.EnsureConfigurationManager(null);
				_drawingFactory = new GcDrawingFactory(designer.FontsFactory, designer.MetricsProvider, cfgManager.GetLineBreaking(), cfgManager.IsTrueTypeFontHinting() ? FontHinting.Enabled : FontHinting.NotEnabled);
			}
		}
		#endregion
	}
}
