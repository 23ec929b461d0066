/*
 * Provides the design-time surface for text report items: it turns the item's computed style into
 * cached drawing state, paints the item, and hosts an in-place rich text editor for typing
 * directly on the canvas. UpdateRenderingObjects evaluates font, color, padding and wrap mode into
 * fields, and the nested TextItemBodyGlyph reads them through Padding and WrapMode to build
 * TextSettings for DesignTextRenderer. The nested TextBoxBehavior turns key presses and double
 * clicks into opening the editor obtained from CoreUIService, and DeactivateEditor closes it
 * again. The nested TextBoxActionList supplies smart-panel property items and clipboard and
 * selection commands that act on that editor when one exists. Initialize must set _uiService
 * before creating the glyph, because the glyph's constructor throws when that service is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CoreUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CoreUIService;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using Graphics = System.Drawing.Graphics;
using GraphicsState = System.Drawing.Drawing2D.GraphicsState;
using CombineMode = System.Drawing.Drawing2D.CombineMode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignTextRenderer;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using FontHinting = GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using InPlaceEditor = GrapeCity.ActiveReports.Design.Win.Internal.RichTextItemEditor;
	using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;
	using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
	/// <summary>
	/// Abstract base for text-like item designers. Subclasses override the alignment, justify and
	/// spacing members and may supply their own glyph through InitializeControlGlyph.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Under review")]
	internal abstract class TextItemDesigner : ReportItemDesigner, IFieldSelectorDesigner, IFontStyleDesigner, IWizardProvider
	{
		/// <summary>
		/// Resolved from the service provider on first use by the DataObjectService property and
		/// kept afterwards.
		/// </summary>
		private IDataObjectNavigatorFactory _dataObjectService;
		/// <summary>
		/// Resolved on first use by DataSourceSchemaCacheService and stays null if the service is
		/// not registered.
		/// </summary>
		private ISchemaStore _dataSourceSchemaCacheService;
		/// <summary>
		/// Resolved and cached on first access. DeactivateEditor reads the backing field directly,
		/// so it only invalidates command state once something has read this property.
		/// </summary>
		internal ICommandsStateNotifier CommandsStatus
		{
			get
			{
				return _commandsStatus
					?? (_commandsStatus = (ICommandsStateNotifier)GetService(typeof(ICommandsStateNotifier)));
			}
		}

		/// <summary>
		/// Created on demand by Editor and disposed in Dispose. The editing paths below look up the
		/// active editor through _uiService rather than through this field.
		/// </summary>
		private InPlaceEditor _editor;
		/// <summary>
		/// Backing value for ShowFieldSelector; the body glyph draws the selector bitmap only while
		/// this is true.
		/// </summary>
		private bool _showFieldSelector;
		private ICommandsStateNotifier _commandsStatus;

		internal InPlaceEditor Editor
		{
			get
			{
				return _editor
					?? (_editor = new InPlaceEditor(this));
			}
		}

		#region FontStyle
		/// <summary>
		/// Rebuilt by UpdateRenderingObjects; if an InvalidCastException occurs there, the previous
		/// value stays in place.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal FontInfo FontInfo { get; set; }
		#endregion

		private TextItemBodyGlyph _controlGlyph;
		/// <summary>
		/// Re-entrancy guard for DeactivateEditor, set only while a teardown is in progress.
		/// </summary>
		private bool _deactivating;
		private CoreUIService _uiService;
		/// <summary>
		/// Padding in twips, refreshed by UpdateRenderingObjects and read through the Padding
		/// property, which ensures the rendering objects exist first.
		/// </summary>
		private ComponentPadding _cachedPadding;
		/// <summary>
		/// Wrap mode parsed from the computed style, cached the same way as _cachedPadding.
		/// </summary>
		private WrapMode _cachedWrapMode;
		bool _isDisposed;

		/// <summary>
		/// Chooses which wizard page CreateWizard builds. The command handlers in TextBoxActionList
		/// set it just before opening the smart panel.
		/// </summary>
		private SmartPanelPage SmartPanelTarget { get; set; }

		/// <summary>
		/// Picks a wizard factory from the runtime designer type and the requested page. Any other
		/// designer type or page value reaches the throw helper; the null return after it only
		/// gives every path a value.
		/// </summary>
		public IWizardNavigator CreateWizard() {
			switch (this)
			{
				case CheckBoxDesigner checkBox:
					{
						switch (SmartPanelTarget)
						{
							case SmartPanelPage.ActionPage:
								return TextBoxWizard.CreateActionPageWizard(checkBox);
							case SmartPanelPage.HomePage:
								return TextBoxWizard.CreateCheckBoxHomePageWizard(checkBox);
						}

						break;
					}
				case TextBoxDesigner textBox:
					{
						switch (SmartPanelTarget)
						{
							case SmartPanelPage.ActionPage:
								return TextBoxWizard.CreateActionPageWizard(textBox);
							case SmartPanelPage.HomePage:
								return TextBoxWizard.CreateHomePageWizard(textBox);
						}

						break;
					}
			}

			DesignerExceptions.ThrowInvalidOperationException();
			return null;
		}

		/// <summary>
		/// Delegates to the body glyph, so it is usable only after Initialize has created
		/// _controlGlyph.
		/// </summary>
		internal void RenderText(Graphics g)
		{
			_controlGlyph.RenderText(g);
		}

		/// <summary>
		/// Smart-panel pages that CreateWizard can open; HomePage is the default the action list
		/// falls back to.
		/// </summary>
		private enum SmartPanelPage
		{
			HomePage,
			ActionPage,
		}

		/// <summary>
		/// Snapshot of the four padding sides in twips, evaluated once from the computed style so
		/// repeated rendering does not re-evaluate the expressions.
		/// </summary>
		internal struct ComponentPadding
		{
			private readonly float _bottom;
			private readonly float _left;
			private readonly float _right;
			private readonly float _top;

			public ComponentPadding(TextItemDesigner designer)
				: this()
			{
				_left = 0f;
				_top = 0f;
				_right = 0f;
				_bottom = 0f;

				// Each side is evaluated as a length and converted to twips. For example, the 2pt
				// default set by InitializeComponentDefaults becomes 40 twips, because 1pt is 20
				// twips.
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

		#region Wizard BackGround

		/// <summary>
		/// Returns the item's own background image only when its source and every sub-value are set
		/// explicitly. Otherwise it builds a new object from the computed style, which carries
		/// inherited values. It returns null when there is no component or no style designer.
		/// </summary>
		protected override PageReportModel.BackgroundImage BackgroundImage
		{
			get
			{
				if (Component == null)
					return null;

				var value = ReportItem.Style.BackgroundImage;
				if (value.Source != ImageSource.Inherited && value.Value.IsInheritedValue() == false && value.MIMEType.IsInheritedValue() == false && value.BackgroundRepeat.IsInheritedValue() == false)
				{
					return value;
				}

				if (StyleDesigner == null)
					return null;

				var computedStyle = StyleDesigner.ComputedStyle.BackgroundImage;
				return new PageReportModel.BackgroundImage()
				{
					Source = computedStyle.Source,
					Value = computedStyle.Value,
					MIMEType = computedStyle.MIMEType,
					BackgroundRepeat = computedStyle.BackgroundRepeat
				};
			}
		}

		#endregion 

		/// <summary>
		/// Registers the DataElementStyle shadow property at construction, so it exists before
		/// Initialize builds the action list that enumerates shadow properties.
		/// </summary>
		protected TextItemDesigner()
		{
			AddShadowProxies();
		}

		/// <summary>
		/// Order matters here: the base call sites the designer, _uiService must be set before
		/// InitializeControlGlyph because the glyph constructor throws without it, and the action
		/// list needs ReportItem to be available.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			_uiService = GetService(typeof(CoreUIService)) as CoreUIService;
			_controlGlyph = InitializeControlGlyph();
			ActionLists.Add(new TextBoxActionList(this, component.GetType()));
		}

		/// <summary>
		/// Extension point so subclasses can supply a specialized body glyph; the base version
		/// draws plain text.
		/// </summary>
		internal virtual TextItemBodyGlyph InitializeControlGlyph()
		{
			return new TextItemBodyGlyph(BehaviorService, this);
		}

		#region IFieldSelectorDesigner

		/// <summary>
		/// Setting the same value does nothing. A real change repaints this item's rectangle in the
		/// adorner window, unless the designer is already disposed and its behavior service can no
		/// longer be used.
		/// </summary>
		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get { return _showFieldSelector; }
			set
			{
				if (_showFieldSelector == value)
					return;

				_showFieldSelector = value;
				if (_isDisposed == false)
					BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}

		/// <summary>
		/// The selector is offered only when the in-place editor is not focused, the item has
		/// report data or sits outside the body section, the item is not protected, and the
		/// data-field visibility setting for this glyph allows it.
		/// </summary>
		bool IFieldSelectorDesigner.FieldSelectorEnabled
		{
			get
			{
				var editBox = _uiService.GetInPlaceEditor(this);
				return !(editBox?.Focused ?? false)
					&& (HasReportData || !ParentSectionIsBody)
					&& !DesignerUtilities.IsItemProtected(this) 
					&& DesignerUtilities.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
			}
		}

		ISchemaStore IFieldSelectorDesigner.DataSourceSchemaCacheService => _dataSourceSchemaCacheService
			?? (_dataSourceSchemaCacheService = GetService(typeof(ISchemaStore)) as ISchemaStore);

		IDataObjectNavigatorFactory IFieldSelectorDesigner.DataObjectService => _dataObjectService
			?? (_dataObjectService = GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory);

		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		/// <summary>
		/// Rejects schema entries that are themselves field sources and accepts numeric or date
		/// fields. The remaining fields are decided by type code: a Guid field maps to
		/// TypeCode.Object and is accepted, while a null DataType gives TypeCode.Empty and is
		/// rejected.
		/// </summary>
		bool IFieldSelectorDesigner.IsFieldTypeAllowed(ISchemaField selectedField)
		{
			if (selectedField is ISchemaFieldsSource)
				return false;

			if (DesignerUtilities.IsNumericOrDateField(selectedField))
				return true;

			switch (Type.GetTypeCode(selectedField.DataType))
			{
				case TypeCode.Object:
				case TypeCode.Boolean:
				case TypeCode.String:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Routes the chosen expression through the shadow property named after Value, so the
		/// localized setter below decides where it is stored.
		/// </summary>
		void IFieldSelectorDesigner.OnFieldSelectorSetValue(ISchemaField schemaField, ExpressionInfo expression)
		{
			SetShadowProperty(nameof(Value), expression);
		}

		#endregion //IFieldSelectorDesigner

		#region ReportItemDesigner

		#region color settings

		/// <summary>
		/// Brush for the text color, recreated on every UpdateRenderingObjects call and disposed in
		/// both DeleteRenderingObjects and Dispose.
		/// </summary>
		internal Brush ForeBrush { get; private set; }

		#endregion

		internal override bool IsTransparent => IsTransparentItem();

		internal override bool IsTransparentParent => IsParentsTransparent();

		/// <summary>
		/// Reading this can trigger UpdateRenderingObjects through EnsureRenderingObjects, so the
		/// cached sides always reflect the current style.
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
		/// Defaults for the base class: general alignment, auto justify, top alignment, and no line
		/// or character spacing. In the renderer settings, a null spacing becomes 0.
		/// </summary>
		internal virtual ComponentAlignment Alignment => ComponentAlignment.General;

		internal virtual TextJustify TextJustify => TextJustify.Auto;

		internal virtual ComponentVerticalAlignment VerticalAlignment => ComponentVerticalAlignment.Top;

		internal virtual Length? LineSpacing => null;

		internal virtual Length? CharacterSpacing => null;

		private WrapMode WrapMode
		{
			get
			{
				EnsureRenderingObjects();
				return _cachedWrapMode;
			}
		}

		/// <summary>
		/// Lets callers force the cached font, brushes, padding and wrap mode to be built before
		/// the first paint.
		/// </summary>
		internal void InitializeRenderingProperties()
		{
			EnsureRenderingObjects();
		}

		/// <summary>
		/// Rebuilds the cached drawing state from the computed style, then syncs the open editor or
		/// redraws so the new values appear right away.
		/// </summary>
		protected override void UpdateRenderingObjects()
		{
			base.UpdateRenderingObjects();

			try
			{
				// An unrecognized font style in the report raises InvalidCastException. In that
				// case FontInfo and Font keep their earlier values, and painting continues with
				// them.
				FontInfo = DesignerUtilities.CreateFontFrodalteVikStyles(this);
				Font = FontInfo.ToNative();
			}
			catch (InvalidCastException)
			{
				// We may have an unknown font style set in the report, which for us will be a default painting
			}

			// An empty or transparent color falls back to black, so the text stays visible on the
			// canvas.
			var foreColor = DesignerUtilities.ColorFromString(Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.Color));

			if (foreColor.IsEmpty || foreColor == Color.Transparent)
				foreColor = Color.Black;

			ForeColor = foreColor;
			ForeBrush = new SolidBrush(ForeColor);

			// A background brush is created from the window color only when none exists yet; the
			// glyph's RenderText replaces it at paint time.
			if (bgBrush == null)
			{
				BackColor = Color.FromKnownColor(KnownColor.Window);
				bgBrush = new SolidBrush(BackColor);
			}

			_cachedPadding = new ComponentPadding(this);

			// Matches case-insensitively with the invariant culture. "NoWrap" and "CharWrap" map
			// to their modes, and any other string, including "WordWrap" or an empty result, gives
			// WordWrap.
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
		/// An empty expression returns null without being evaluated, so callers can tell an unset
		/// length apart from a zero length.
		/// </summary>
		protected Length? GetExpressionAsLength(ExpressionInfo expression)
		{
			return (expression.IsEmptyExpression()) ? null : Evaluator.EvaluateAsLength(expression);
		}

		/// <summary>
		/// Same rule as GetExpressionAsLength: an empty expression gives null instead of an
		/// evaluated string.
		/// </summary>
		protected string GetExpressionAsString(ExpressionInfo expression)
		{
			return !expression.IsEmptyExpression() ? Evaluator.EvaluateAsString(expression) : null;
		}

		/// <summary>
		/// Disposes the text brush after the base cleanup and clears it, so a repeated call is
		/// harmless.
		/// </summary>
		protected internal override void DeleteRenderingObjects()
		{
			base.DeleteRenderingObjects();
			if (ForeBrush == null)
				return;
			ForeBrush.Dispose();
			ForeBrush = null;
		}

		/// <summary>
		/// Returns the raw expression text, not an evaluated value; an empty expression gives an
		/// empty string. The tooltip and the glyph's text rendering both use this.
		/// </summary>
		internal string GetValueExpressionAsString()
		{
			var value = Value;
			return !value.IsEmptyExpression() ? value.ToString() : string.Empty;
		}

		/// <summary>
		/// Converts the evaluated top padding into vertical display units for the current scale.
		/// </summary>
		internal int GetTopPaddingShift()
		{
			var padding = StyleDesigner.ComputedStyle.Padding;
			return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Top));
		}

		/// <summary>
		/// Bottom counterpart of GetTopPaddingShift.
		/// </summary>
		internal int GetBottomPaddingShift()
		{
			var padding = StyleDesigner.ComputedStyle.Padding;
			return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Bottom));
		}

		/// <summary>
		/// Shrinks the client rectangle vertically by the padding. For example, height 100 with top
		/// and bottom shifts of 3 gives Y + 3 and height 94, while the width is unchanged.
		/// </summary>
		internal Rectangle GetRenderingBounds()
		{
			var topPaddingShift = GetTopPaddingShift();
			var bottomPaddingShift = GetBottomPaddingShift();

			return new Rectangle(ClientRectangle.X, ClientRectangle.Y + topPaddingShift, ClientRectangle.Width, ClientRectangle.Height - topPaddingShift - bottomPaddingShift);
		}

		/// <summary>
		/// Does nothing unless the UI service already holds an editor for this designer. The cast
		/// relies on the glyph constructor having installed a TextBoxBehavior.
		/// </summary>
		internal void ActivateEditor()
		{
			if (!(_uiService.GetInPlaceEditor(this) is InPlaceEditor textEditor))
				return;
			((TextBoxBehavior)ControlGlyph.Behavior).ActivateEditor(textEditor, true);
		}

		/// <summary>
		/// Normal close: the designer takes focus back and the editor is not force-unregistered.
		/// </summary>
		internal void DeactivateEditor(ExitType exit)
		{
			DeactivateEditor(exit, true, false);
		}

		/// <summary>
		/// Saves and force-unregisters the editor, for cases where the editor must go away
		/// regardless.
		/// </summary>
		internal void DeactivateEditorImmediately()
		{
			DeactivateEditor(ExitType.Save, true, true);
		}

		/// <summary>
		/// The editor's LostFocus handler calls back into this method, so the flag turns nested
		/// calls made during teardown or Focus into no-ops.
		/// </summary>
		private void DeactivateEditor(ExitType exitType, bool setFocus, bool forceUnregister)
		{
			if (_deactivating)
				return;

			_deactivating = true;

			// If the service refuses to destroy the editor, reactivation is queued with
			// BeginInvoke and focus is not moved. Focus returns to the designer only after a
			// successful teardown when setFocus is true.
			var retry = !_uiService.TryToDestroyInPlaceEditor(this, exitType, forceUnregister);

			if (retry)
				BeginInvoke(new MethodInvoker(ActivateEditor));

			if (!retry && setFocus)
				Focus();

			_deactivating = false;

			if (_commandsStatus != null)
				_commandsStatus.InvalidateCommandsState();
		}

		#endregion // ReportItemDesigner

		/// <summary>
		/// The model item typed as TextItem; it is null when the underlying item is some other
		/// kind.
		/// </summary>
		internal PageReportModel.TextItem ReportItem => base.ReportItem as PageReportModel.TextItem;

		#region ComponentDefaultsSettings

		public override Glyph ControlGlyph => _controlGlyph;

		/// <summary>
		/// New items get 2pt padding on every side, applied only when the component is a text item.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			if (ReportItem == null)
				return;
			StyleDesigner.Padding = new PaddingDesigner("2pt", "2pt", "2pt", "2pt");
		}

		#endregion // ComponentDefaultsSettings

		/// <summary>
		/// Copies only the Value expression, and only when both the source and this item are text
		/// items.
		/// </summary>
		public override void CopyReportItemProperties(PageReportModel.ReportItem source)
		{
			var textBoxColl = source as PageReportModel.TextItem;
			if (ReportItem == null || textBoxColl == null)
				return;
			ReportItem.Value = textBoxColl.Value;
		}

		#region impl IFontStyleDesigner

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool? FontStyleChanged { get; set; }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool FontStyleResult { get; set; }

		#endregion //impl IFontStyleDesigner

		/// <summary>
		/// Reads the localized value for this report, item name and property, falling back to
		/// ReportItem.Value. The setter writes ReportItem.Value directly only when
		/// SetLocalizedValue reports that it did not store the value.
		/// </summary>
		[ShadowProperty("PropertyValue", "PropertyValueDescription")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo Value
		{
			get
			{
				return DesignerUtilities.GetLocalizedValue<ExpressionInfo>(GetReport(), ReportItem.Name, nameof(Value), ReportItem.Value, ExpressionInfo.FromString);
			}
			set
			{
				if (!DesignerUtilities.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(Value), value))
					ReportItem.Value = value;
			}
		}

		[ShadowProperty("PropertyCssClassNames", "PropertyCssClassNamesDescription")]
		[Category("Appearance")]
		public ExpressionInfo CustomCSSClasses
		{
			get { return ReportItem.CustomCSSClasses; }
			set { ReportItem.CustomCSSClasses = value; }
		}

		/// <summary>
		/// Returns null while the item is unsited or no report definition is available; the
		/// localization helpers receive that null as their report.
		/// </summary>
		private PageReportModel.Report GetReport()
		{
			PageReport definition;
			if (ReportItem.Site == null || (definition = GetReportDefinition()) == null)
				return null;
			return definition.Report;
		}

		/// <summary>
		/// The throwaway TextBox instance is used only as the target of the DataElementStyle
		/// selector when the proxy property descriptor is registered.
		/// </summary>
		private void AddShadowProxies()
		{
			PageReportModel.TextItem proxy = new PageReportModel.TextBox();
			this.AddProperty<PageReportModel.TextItem, PageReportModel.DataElementStyle>(proxy, x => x.DataElementStyle, new Attribute[]
			{
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyDataElementStyleDescription),
				new DisplayNameAttribute(CommonResources.PropertyDataElementStyle)
			});
		}

		/// <summary>
		/// Releases the brush, the editor and the glyph, and also removes the glyph from the
		/// behavior service. The finally block makes sure base.Dispose runs even if that cleanup
		/// throws, and _isDisposed makes later calls return at once.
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

		/// <summary>
		/// Syncs before the base handler so an open editor matches the new zoom.
		/// </summary>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			SynchEditorWithComponent();
			base.OnScaleChanged(sender, e);
		}

		/// <summary>
		/// Changes to a style sheet mark the style dirty when this item uses a named style. Changes
		/// to unrelated components, or a null argument, only sync when that component is sited.
		/// Changes to this component or its style designer always mark the style dirty, and sync
		/// only when a member is named.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (_isDisposed)
				return;

			if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
				_styleChanged = true;

			if (e == null || e.Component != Component && !IsComponentStyleDesigner(e.Component))
			{
				var changedComponent = e?.Component as IComponent;
				if (changedComponent != null && changedComponent.Site != null)
					SynchEditorWithComponent();

				base.OnComponentChanged(sender, e);
				return;
			}

			if (e.Member != null)
				SynchEditorWithComponent();

			_styleChanged = true;
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// An open editor refreshes itself from the component; without one, only the cached
		/// background and glyph area are invalidated.
		/// </summary>
		protected void SynchEditorWithComponent()
		{
			if (_uiService.GetInPlaceEditor(this) is InPlaceEditor editor)
			{
				editor.SynchEditorWithComponent();
				return;
			}

			RedrawComponent();
		}

		/// <summary>
		/// Marks the background cache dirty and invalidates the glyph bounds, so the next Paint
		/// rebuilds the background image.
		/// </summary>
		internal void RedrawComponent()
		{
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

		/// <summary>
		/// Moves the localized Value entries from the old item name to the new one, so translations
		/// follow a rename.
		/// </summary>
		protected internal override void OnRename(string oldName, string newName)
		{
			DesignerUtilities.MoveLocalizedValues(GetReport(), oldName, newName, new[] { nameof(Value) });
		}

		/// <summary>
		/// Smart-panel action list for the designer. It also hosts command handlers that act on the
		/// in-place editor found through the designer's UI service.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1801: Review unused parameters", Justification = "Existing method.")]
		private sealed class TextBoxActionList : FontCommandDesigner
		{
			private readonly TextItemDesigner _designer;
			private readonly Type _componentType;
			public TextBoxActionList(TextItemDesigner designer, Type componentType)
				: base(designer.ReportItem)
			{
				_designer = designer;
				if (designer.ReportItem == null)
				{
					throw new ArgumentException("component");
				}

				_componentType = componentType;
			}

			/// <summary>
			/// Starts with three category headers, then adds one item per shadow property that
			/// applies to the component type. A descriptor declared on TextItemDesigner edits the
			/// designer, and any other descriptor edits the report item.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection comands = new DesignerActionItemCollection
				{
					new ActionCategoryItem("Appearance"),
					new ActionCategoryItem("Data"),
					new ActionCategoryItem("International"),
				};

				foreach (var descriptor in _designer.ShadowProperties.PropertyDescriptors
					.Where(a => ReportComponentDesigner.IsDesignerProperty(a, _componentType)))
				{
					comands.Add(new PropertyActionItem(descriptor, descriptor.ComponentType == typeof(TextItemDesigner) ? (IComponent)_designer : _designer.ReportItem));
				}

				InferCommandItems(this, comands);
				return comands;
			}

			/// <summary>
			/// For the command IDs listed in the check, it targets the home page and opens the
			/// smart panel, but only when the component is sited. Any other ID still returns
			/// NoError.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection parameter, out ICollection tran)
			{
				var cmd = PeekExecutionContext() as CommandID;
				tran = null;

				if (cmd == null)
					return CommandStatus.UnsupportedCommand;

				if (cmd.ID == 397 || cmd.ID == 28)
				{
					_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					if (Component != null && Component.Site != null)
					{
						var uiservice = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;

						uiservice?.ShowUI(Component);
					}
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Opens the smart panel on the action page, then resets the target to HomePage, so
			/// later wizard requests default to the home page again.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61472)]
			private CommandStatus OnEditAction(ICollection parameter, out ICollection tran)
			{
				var cmd = PeekExecutionContext() as CommandID;

				tran = null;

				if (cmd == null)
					return CommandStatus.UnsupportedCommand;

				if (cmd.ID == 61472)
				{
					_designer.SmartPanelTarget = SmartPanelPage.ActionPage;
					if (Component != null && Component.Site != null)
					{
						var uiservice = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;

						uiservice?.ShowUI(Component);

						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Deletes only the text selected in a focused editor. Every path returns NoError.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			private CommandStatus OnDelete(ICollection parameter, [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Generated this way")] out ICollection tran)
			{
				tran = null;
				var editBox = _designer._uiService.GetInPlaceEditor(_designer) as InPlaceEditor;
				if (_designer._uiService != null)
					if (editBox != null && editBox.Focused)
					{
						editBox.DeleteSelection();
						return CommandStatus.NoError;
					}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Copies only when an editor exists and has a non-empty selection.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
			private CommandStatus OnCopy(ICollection parameter, [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Generated this way")] out ICollection tran)
			{
				tran = null;

				var editBox = _designer._uiService.GetInPlaceEditor(_designer) as InPlaceEditor;

				if (_designer._uiService == null || editBox == null || editBox.SelectedText.Length == 0)
					return CommandStatus.NoError;

				editBox.Copy();
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Same conditions as OnCopy, but the selected text is removed after copying.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
			private CommandStatus OnCut(ICollection parameter, [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Generated this way")] out ICollection tran)
			{
				tran = null;

				var editBox = _designer._uiService.GetInPlaceEditor(_designer) as InPlaceEditor;

				if (_designer._uiService == null || editBox == null || editBox.SelectedText.Length == 0)
					return CommandStatus.NoError;

				editBox.Cut();
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Pastes whenever an editor exists, whether or not the clipboard holds a format it
			/// accepts.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection parameter, [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Generated this way")] out ICollection tran)
			{
				tran = null;
				var editBox = _designer._uiService.GetInPlaceEditor(_designer) as InPlaceEditor;

				if (_designer._uiService == null || editBox == null)
					return CommandStatus.NoError;

				editBox.Paste();
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Selects all text only when the editor is focused.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 31)]
			private CommandStatus OnSelectAll(ICollection parameter, [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Generated this way")] out ICollection tran)
			{
				tran = null;
				var editBox = _designer._uiService.GetInPlaceEditor(_designer) as InPlaceEditor;
				if (_designer._uiService != null)
					if (editBox != null && editBox.Focused)
					{
						editBox.SelectAll();
					}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// The second CommandState argument is the only one that varies: it is true only while
			/// the editor has a selection longer than zero.
			/// </summary>
			private CommandState UpdateCopyCutStatus(int value)
			{
				var editBox = _designer._uiService.GetInPlaceEditor(_designer) as InPlaceEditor;
				var visible = _designer._uiService != null &&
							  editBox != null && editBox.SelectionLength > 0;

				return new CommandState(true, visible, false);
			}

			/// <summary>
			/// The varying argument follows whether the in-place editor has focus.
			/// </summary>
			private CommandState UpdateDeleteStatus(int value)
			{
				var editBox = _designer._uiService.GetInPlaceEditor(_designer) as InPlaceEditor;
				var visible = _designer._uiService != null &&
							  editBox != null && editBox.Focused;

				return new CommandState(true, visible, false);
			}

			/// <summary>
			/// The varying argument becomes true when the focused editor can paste at least one
			/// clipboard format. A Win32Exception during the format check leaves it false.
			/// </summary>
			private CommandState UpdatePasteStatus(int value)
			{
				var editBox = _designer._uiService.GetInPlaceEditor(_designer) as InPlaceEditor;
				var visible = false;

				if (_designer._uiService != null && editBox != null && editBox.Focused)
				{
					var iData = Clipboard.GetDataObject();
					if (iData != null)
					{
						var formats = iData.GetFormats();
						if (formats != null)
						{
							try
							{
								if ((from f in formats where editBox.CanPaste(DataFormats.GetFormat(f)) select f).Any())
									visible = true;
							}
							catch (System.ComponentModel.Win32Exception)
							{
							}
						}
					}
				}

				return new CommandState(true, visible, false);
			}
		}

		/// <summary>
		/// Mouse and keyboard behavior for the body glyph: it opens and closes the in-place editor
		/// and shows a tooltip with the value expression.
		/// </summary>
		private sealed class TextBoxBehavior : FieldSelectorBehavior, IDisposable
		{
			#region Fields

			private readonly TextItemDesigner _textBoxDesigner;
			private const int FieldSelectorYPadding = 2;
			/// <summary>
			/// Created on the first mouse enter and reused afterwards; disposed in Dispose.
			/// </summary>
			private TooltipForm _tooltipForm;

			private bool _disposed;
			#endregion //Fields

			public TextBoxBehavior(TextItemDesigner designer)
				: base(designer)
			{
				if (designer == null || designer.Component == null)
					return;

				_textBoxDesigner = designer;
			}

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
			/// Keys passed to the base handler instead of opening the editor, such as navigation,
			/// Delete, Escape and bare modifier keys.
			/// </summary>
			private static readonly ICollection<Keys> PassthroughKeys = new[]
			{
				Keys.Delete, Keys.ControlKey, Keys.ShiftKey, Keys.Right, Keys.Left, Keys.Up, Keys.Down, Keys.Apps,
				Keys.LWin, Keys.RWin, Keys.Escape
			};

			/// <summary>
			/// Shows the default arrow while the editor has focus, and the base cursor otherwise.
			/// </summary>
			public override Cursor Cursor
			{
				get
				{
					var editBox = _textBoxDesigner._uiService?.GetInPlaceEditor(_textBoxDesigner);
					// Use arrow cursor if the enditor is active
					return !(editBox?.Focused ?? false) ? base.Cursor : Cursors.Default;
				}
			}

			/// <summary>
			/// A left double click on the visible field selector icon is left to the base behavior.
			/// Any other non-right click inside the glyph on a focused, selected designer opens the
			/// editor, hides the selector, activates without selecting all text, and re-sends the
			/// click to the editor.
			/// </summary>
			public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
			{
				if (_textBoxDesigner._uiService != null)
				{
					if (!((g is TextItemBodyGlyph textBoxBodyGlyph) && textBoxBodyGlyph.FieldSelectorBounds.Contains(mouseLoc) && (button == MouseButtons.Left) && ((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector))
					{
						if ((button != MouseButtons.Right) && _textBoxDesigner.Focused && _textBoxDesigner.IsComponentSelected)
						{
							if (g.Bounds.Contains(mouseLoc))
							{
								var editBox = (_textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as InPlaceEditor) ??
											  _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);
								if (editBox != null)
								{
									((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;
									ActivateEditor(editBox, false);
									DesignerUtilities.ReSendInput(button, mouseLoc);
								}
							}
						}
					}
				}

				return base.OnMouseDoubleClick(g, button, mouseLoc);
			}

			/// <summary>
			/// Takes focus back from a focused editor before dragging, so the editor's LostFocus
			/// handler saves and closes it first.
			/// </summary>
			internal override void OnBeginDrag(Glyph g, EventArgs e)
			{
				GrabFocus();
				base.OnBeginDrag(g, e);
			}

			/// <summary>
			/// Same focus handover as OnBeginDrag, applied before a resize begins.
			/// </summary>
			internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs selectionRules)
			{
				GrabFocus();
				base.OnMouseSizeCapture(g, selectionRules);
			}

			/// <summary>
			/// Passthrough keys, a missing UI service, or Control as the only modifier go to the
			/// base handler. Any other key opens and focuses the editor with all text selected and
			/// is re-sent into it, except Enter and F2, which only open it. Ctrl+Shift+A, for
			/// example, is not treated as a plain Control shortcut.
			/// </summary>
			public override void OnKeyDown(Glyph g, KeyEventArgs e)
			{
				if (PassthroughKeys.Contains(e.KeyCode) || _textBoxDesigner._uiService == null || e.Modifiers == Keys.Control)
				{
					base.OnKeyDown(g, e);
					return;
				}

				var editBox = (_textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as InPlaceEditor) ??
							  _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);

				if (editBox != null && !editBox.Focused)
				{
					((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;
					ActivateEditor(editBox, true);

					if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.F2)
						DesignerUtilities.ReSendInput(e);

					e.Handled = true;
				}
			}

			/// <summary>
			/// LostFocus is hooked before focusing, so leaving the editor later saves and
			/// deactivates it through TextBoxDesignerLostFocus. Command state is refreshed
			/// afterwards because the clipboard commands depend on editor focus.
			/// </summary>
			internal void ActivateEditor(InPlaceEditor editBox, bool selectAll)
			{
				InvalidateSelectionFrame();

				editBox.LostFocus += TextBoxDesignerLostFocus;
				editBox.Focus();
				editBox.Activate();
				if (selectAll)
				{
					editBox.Select(0, editBox.TextLength);
				}

				if (_textBoxDesigner.CommandsStatus != null)
					_textBoxDesigner.CommandsStatus.InvalidateCommandsState();
			}

			/// <summary>
			/// Acts only while the editor has focus; moving focus to the designer makes the editor
			/// lose focus, and BehaviorService.Update repaints.
			/// </summary>
			private void GrabFocus()
			{
				if (!(_textBoxDesigner._uiService?.GetInPlaceEditor(_textBoxDesigner) is InPlaceEditor editor) || !editor.Focused)
					return;
				_textBoxDesigner.Focus();
				_textBoxDesigner.BehaviorService.Update();
			}

			/// <summary>
			/// Fires when mouse cursor enters component area.
			/// Shows a tooltip with the value expression of the component.
			/// </summary>
			/// <param name="g">Glyph</param>
			/// <returns>Whether event has processed</returns>
			public override bool OnMouseEnter(Glyph g)
			{
				// The tooltip text is refreshed on every enter, so it reflects the current value
				// expression.
				if (_tooltipForm == null)
				{
					_tooltipForm = new TooltipForm(_textBoxDesigner);
				}

				_tooltipForm.SetText(_textBoxDesigner.GetValueExpressionAsString());
				_tooltipForm.ShowWithoutFocus();
				return base.OnMouseEnter(g);
			}

			/// <summary>
			/// Fires when mouse cursor leaves component area.
			/// Hides the tooltip.
			/// </summary>
			/// <param name="g">Glyph</param>
			/// <returns>Whether event has processed</returns>
			public override bool OnMouseLeave(Glyph g)
			{
				if (_tooltipForm != null)
				{
					_tooltipForm.HideForm();
				}

				return base.OnMouseLeave(g);
			}

			/// <summary>
			/// Unhooks itself before deactivating so it runs once per activation. It saves without
			/// moving focus, because focus has already gone somewhere else.
			/// </summary>
			private void TextBoxDesignerLostFocus(object sender, EventArgs e)
			{
				var editBox = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as InPlaceEditor;
				if (editBox == null)
					return;
				editBox.LostFocus -= TextBoxDesignerLostFocus;
				_textBoxDesigner.DeactivateEditor(ExitType.Save, false, false);
				InvalidateSelectionFrame();
			}

			/// <summary>
			/// Repaints only the selection frame region, which changes when the editor opens or
			/// closes.
			/// </summary>
			private void InvalidateSelectionFrame()
			{
				_textBoxDesigner.BehaviorService.Invalidate(((TextItemBodyGlyph)_textBoxDesigner.ControlGlyph).GetSelectionFrameBounds());
			}
		}

		/// <summary>
		/// Paints a text item on the design surface and provides its field selector. Text drawing
		/// goes through DesignTextRenderer using settings built from the designer's cached state.
		/// </summary>
		internal class TextItemBodyGlyph : FieldSelectorGlyph, IDisposable
		{
			/// <summary>
			/// Writing-mode strings compared case-insensitively with the evaluated style: vertical
			/// right-to-left and horizontal left-to-right.
			/// </summary>
			private const string TbRl = "tb-rl";
			private const string LrTb = "lr-tb";

			private bool _disposed;
			/// <summary>
			/// Built once in the constructor from the configuration's line-breaking and
			/// font-hinting settings.
			/// </summary>
			private readonly GcDrawingFactory _drawingFactory;

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This method can be simplified")]
			public TextItemBodyGlyph(BehaviorService behaviorService, TextItemDesigner componentDesigner) : base(behaviorService, componentDesigner)
			{
				// The editor lookups in this glyph and its behavior use _uiService, so
				// construction fails early without it.
				if (componentDesigner == null || componentDesigner._uiService == null)
					throw new InvalidOperationException("Invalid textbox designer");
				Behavior = new TextBoxBehavior(componentDesigner);

				var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
				_drawingFactory = new GcDrawingFactory(componentDesigner.FontsFactory, componentDesigner.MetricsProvider, configurationManager.GetLineBreaking(), configurationManager.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.Default);
			}

			private TextItemDesigner ComponentDesigner => base.ComponentDesigner as TextItemDesigner;

			/// <summary>
			/// An empty value means not set. A number counts as set unless it equals 100, so "80"
			/// gives true and "100" gives false. A value that does not parse as a number, such as
			/// an expression, counts as set.
			/// </summary>
			private bool IsMinCondenseRateSet
			{
				get
				{
					var source = ComponentDesigner.StyleDesigner.ComputedStyle.MinCondenseRate.ToString();
					var result = false;

					if (!string.IsNullOrEmpty(source))
					{
						if (float.TryParse(source, out var converted))
						{
							result = converted != 100f;
						}
						else
						{
							result = true;
						}
					}

					return result;
				}
			}

			/// <summary>
			/// When a minimum condense rate is set, horizontal lr-tb is forced; CalculateAngle
			/// likewise drops the rotation in that case.
			/// </summary>
			private string WritingMode
				=> IsMinCondenseRateSet
					? LrTb
					: ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.WritingMode);

			private string UprightInVerticalText
				=> ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.UprightInVerticalText);

			/// <summary>
			/// Right-to-left comes either from the designer's RightToLeft setting or from the tb-rl
			/// writing mode; vertical text is only tb-rl.
			/// </summary>
			private bool IsRightToLeft => ComponentDesigner.RightToLeft == RightToLeft.Yes || string.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);
			private bool IsVertical => string.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);

			/// <summary>
			/// A bound control takes its UI context from the parent's glyph, falling back to the
			/// textbox context if any link in that chain is null.
			/// </summary>
			public override Guid UIContext => ControlIsBound
				? ComponentDesigner?.Parent?.ControlGlyph?.UIContext ?? UIContexts.TextboxUIContext
				: UIContexts.TextboxUIContext;

			/// <summary>
			/// Graphics state is saved around each phase: after the editor paints, state is
			/// restored and saved again so its clip or transform does not reach the frame and
			/// borders. An unbound selected item clips to its bounds grown by one pixel so the
			/// right and bottom border lines are kept.
			/// </summary>
			[SuppressMessage("Usage", "CA1806: Do not ignore method results", Justification = "Existing")]
			public override void Paint(PaintEventArgs pe)
			{
				GraphicsState graphicsState = pe.Graphics.Save();

				try
				{
					if (!PaintSelectionOnly(pe))
					{
						InPlaceEditor.PerformPaint(ComponentDesigner, pe.Graphics, true, false);
						pe.Graphics.Restore(graphicsState);
						graphicsState = pe.Graphics.Save();
					}

					if (ComponentDesigner.IsComponentSelected)
						DrawSelectionFrame(pe.Graphics);

					if (!PaintSelectionOnly(pe))
					{
						if (ComponentDesigner.IsComponentSelected)
						{
							if (ControlIsBound)
							{
								// For a bound item, the selection frame region is excluded from
								// clipping so borders do not paint over the frame.
								Region region = GetSelectionFrameBounds();
								pe.Graphics.SetClip(region, CombineMode.Exclude);
							}
							else
							{
								Rectangle rectangle = Bounds;
								rectangle.Width++;
								rectangle.Height++;
								pe.Graphics.SetClip(rectangle, CombineMode.Intersect);
							}
						}

						RenderBorders(pe.Graphics, 1f);
					}

					// The field selector bitmap is drawn last, so it sits on top of the text,
					// frame and borders.
					if (((IFieldSelectorDesigner)ComponentDesigner).ShowFieldSelector)
						pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);
				}
				finally
				{
					pe.Graphics.Restore(graphicsState);
				}
			}

			/// <summary>
			/// Refreshes the background cache, replaces the designer's background brush, and fills
			/// the clip bounds with either the design background image or a solid fill in the
			/// designer back color, before drawing the text.
			/// </summary>
			internal void RenderText(Graphics g)
			{
				ComponentDesigner.UpdateBackgroundCache(g, Bounds);

				if (ComponentDesigner.bgBrush != null)
					ComponentDesigner.bgBrush.Dispose();

				if (ComponentDesigner.DesignBackgroundImage != null)
					g.FillBackgroundThroughRectangle(ComponentDesigner.MetricsProvider, ComponentDesigner.DesignBackgroundImage, ClipBounds, Bounds);
				else
				{
					ComponentDesigner.bgBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
					g.FillRectangle(ComponentDesigner.bgBrush, ClipBounds);
				}

				RenderText(g, Bounds);
			}

			/// <summary>
			/// Shows the live editor text while an editor exists, and otherwise the shortened value
			/// expression. Padding goes from twips to display units and may be adjusted by
			/// RenderDecorations, which runs before the empty-text check, so decorations are drawn
			/// even when there is no text.
			/// </summary>
			[SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity")]
			private void RenderText(Graphics g, Rectangle rc)
			{
				var editor = ComponentDesigner._uiService.GetInPlaceEditor(ComponentDesigner) as InPlaceEditor;
				var text = editor != null ? editor.Text : DesignerUtilities.ShortenDisplayText(ComponentDesigner.GetValueExpressionAsString());

				var conversionService = ComponentDesigner.ConversionService;
				var left = conversionService.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Left);
				var right = conversionService.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Right);
				var bottom = conversionService.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Bottom);
				var top = conversionService.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Top);

				RenderDecorations(g, rc, ref left, ref top, ref right, ref bottom);

				if (string.IsNullOrEmpty(text))
					return;

				CalculateAlignments(out var alignment, out var verticalAlignment, out var justify);

				var angle = CalculateAngle();

				// Width and height come from the report item size, not from rc. A null spacing
				// from the designer becomes 0.
				var settings = new TextSettings()
				{
					Height = conversionService.VerticalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Height),
					Width = conversionService.HorizontalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Width),
					ForeColor = ComponentDesigner.ForeColor,
					Angle = angle,
					FontInfo = ComponentDesigner.FontInfo,
					CharacterSpacing = ComponentDesigner.CharacterSpacing?.ToTwips() ?? 0f,
					LineSpacing = ComponentDesigner.LineSpacing?.ToTwips() ?? 0f,
					Justify = justify,
					IsVertical = IsVertical,
					IsRightToLeft = IsRightToLeft,
					HorizontalAlignment = alignment,
					PaddingBottom = bottom,
					PaddingLeft = left,
					PaddingRight = right,
					PaddingTop = top,
					VerticalAlignment = verticalAlignment,
					Background = ComponentDesigner.BackgroundBrush.Color,
					WrapMode = ComponentDesigner.WrapMode,
					UprightInVerticalText = GetUprightTextMode(UprightInVerticalText),
				};

				DesignTextRenderer.RenderText(g, rc, settings, text, _drawingFactory);
			}

			/// <summary>
			/// Only TextBoxDesigner items rotate, and not when a minimum condense rate is set. An
			/// expression angle is used only if it evaluates to a number, and a literal is
			/// converted from its text, so "90" gives 90. Every other case returns 0.
			/// </summary>
			private float CalculateAngle()
			{
				float angle = 0;
				if (ComponentDesigner is TextBoxDesigner)
				{
					if (!IsMinCondenseRateSet)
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
				}

				return angle;
			}

			/// <summary>
			/// Hook for subclasses; the base version copies the designer's alignment, vertical
			/// alignment and justify values unchanged.
			/// </summary>
			protected virtual void CalculateAlignments(out ComponentAlignment alignment, out ComponentVerticalAlignment verticalAlignment, out TextJustify justify)
			{
				alignment = ComponentDesigner.Alignment;
				verticalAlignment = ComponentDesigner.VerticalAlignment;
				justify = ComponentDesigner.TextJustify;
			}

			/// <summary>
			/// Hook for subclasses to draw extra content and shrink the padding passed by
			/// reference; the base version does nothing.
			/// </summary>
			[SuppressMessage("Microsoft.Design", "CA1801: Review unused parameters", Justification = "This method will be overriden later")]
			protected virtual void RenderDecorations(Graphics g, Rectangle rc, ref float leftPadding, ref float topPadding, ref float rightPadding, ref float bottomPadding)
			{
			}

			/// <summary>
			/// Matches the enum names case-insensitively, so "digits" gives Digits. Null or any
			/// other value gives None.
			/// </summary>
			protected virtual UprightTextMode GetUprightTextMode(string source)
			{
				if (string.Equals(source, nameof(UprightTextMode.Digits), StringComparison.InvariantCultureIgnoreCase))
					return UprightTextMode.Digits;
				if (string.Equals(source, nameof(UprightTextMode.DigitsAndLatinLetters), StringComparison.InvariantCultureIgnoreCase))
					return UprightTextMode.DigitsAndLatinLetters;
				return UprightTextMode.None;
			}


			/// <summary>
			/// Disposes the behavior, which releases its tooltip form. The flag makes repeated
			/// calls no-ops.
			/// </summary>
			public void Dispose()
			{
				if (_disposed)
				{
					return;
				}

				if (Behavior is IDisposable disposable)
					disposable.Dispose();

				_disposed = true;
			}
		}
	}
}
