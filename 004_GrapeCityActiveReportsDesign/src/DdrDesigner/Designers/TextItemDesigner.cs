/*
 * Serves as the shared designer base for text report items, including text boxes and check boxes.
 * It keeps the padding, wrap mode, font and brushes in a cache, which UpdateRenderingObjects
 * rebuilds from the computed style. TextItemBodyGlyph reads that cache when it paints.
 * TextBoxBehavior sends keystrokes and double-clicks to an in-place editor obtained from
 * CoreUIService. The nested action list exposes shadow properties and carries out edit and
 * clipboard commands against that same editor. Initialize must resolve the UI service before it
 * creates the glyph. Every editor state change ends by invalidating the command state or the frame
 * region so the surface and the menus repaint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using static GrapeCity.ActiveReports.Design.Win.Internal.ReportHelper;
using Point = System.Drawing.Point;
using FontInfo = GrapeCity.ActiveReports.Drawing.FontInfo;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;
using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.Win.Internal.DesignerActionHeaderItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal abstract partial class TextItemDesigner : ReportItemDesigner, IFieldSelectorDesigner, IFontStyleDesigner, IWizardProvider
	{
		#region Private members
		/// <summary>
		/// Resolved lazily through GetService on first use by the field selector.
		/// </summary>
		private IDataObjectNavigatorFactory _dataObjectService;
		private DataSourceSchemaCache _dataSourceSchemaCacheService;
		private TextItemEditor _editor;
		private bool _showFieldSelector;
		private ICommandStateNotifier _commandsStatus;
		private TextItemBodyGlyph _controlGlyph;
		/// <summary>
		/// Re-entrancy guard for DeactivateEditor: while it is set, nested deactivation requests
		/// are ignored.
		/// </summary>
		private bool _deactivating;
		private CoreUIService _uiService;
		/// <summary>
		/// Filled by UpdateRenderingObjects. Padding and WrapMode call EnsureRenderingObjects
		/// first, so the cache is populated before it is read.
		/// </summary>
		private ComponentPadding _cachedPadding;
		private WrapMode _cachedWrapMode;
		/// <summary>
		/// Once set, the designer stops invalidating the surface and ignores further component
		/// changes.
		/// </summary>
		private bool _isDisposed;
		#endregion

		/// <summary>
		/// Cached after the first non-null lookup. If the service is missing, GetService is called
		/// again on every access and null is returned.
		/// </summary>
		internal ICommandStateNotifier CommandsStatus
		{
			get
			{
				return _commandsStatus ?? (_commandsStatus = (ICommandStateNotifier)GetService(typeof(ICommandStateNotifier)));
			}
		}

		/// <summary>
		/// Created on first access. Dispose releases it only if it was ever created.
		/// </summary>
		internal TextItemEditor Editor
		{
			get
			{
				return _editor ?? (_editor = new TextItemEditor(this));
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal FontInfo FontInfo
		{
			get;
			set;
		}

		/// <summary>
		/// Set by the command handlers just before the smart panel opens, then read by CreateWizard
		/// to decide which wizard page to build.
		/// </summary>
		private SmartPanelPage SmartPanelTarget { get; set; }

		private enum SmartPanelPage
		{
			HomePage,
			ActionPage
		}

		/// <summary>
		/// CheckBoxDesigner is tested before TextBoxDesigner, so a designer matching both gets the
		/// check box wizards. Any other designer type, or an unknown page, throws
		/// InvalidOperationException.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			if (this is CheckBoxDesigner checkBoxDesigner)
			{
				if (SmartPanelTarget == SmartPanelPage.ActionPage)
				{
					return TextBoxWizard.CreateActionPageWizard(checkBoxDesigner);
				}
				return SmartPanelTarget == SmartPanelPage.HomePage ? TextBoxWizard.CreateCheckBoxHomePageWizard(checkBoxDesigner) : throw new InvalidOperationException();
			}
			if (this is TextBoxDesigner textBoxDesigner)
			{
				if (SmartPanelTarget == SmartPanelPage.ActionPage)
				{
					return TextBoxWizard.CreateActionPageWizard(textBoxDesigner);
				}
				return SmartPanelTarget == SmartPanelPage.HomePage ? TextBoxWizard.CreateHomePageWizard(textBoxDesigner) : throw new InvalidOperationException();
			}
			throw new InvalidOperationException();
		}

		private sealed class TextBoxActionList : ReportItemActionList
		{
			private readonly TextItemDesigner _designer;
			private readonly Type _componentType;

			public TextBoxActionList(TextItemDesigner designer, Type componentType) : base(designer.ReportItem)
			{
				_designer = designer;
				// Throws ArgumentException when the designer has no report item, after the base
				// constructor has already received that null.
				_ = designer.ReportItem ?? throw new ArgumentException("component");
				_componentType = componentType;
			}

			/// <summary>
			/// Starts with three fixed headers. It adds one item per shadow property that
			/// IsDesignerProperty accepts for this component type. A property declared on
			/// TextItemDesigner targets the designer, and every other property targets the report
			/// item. InferCommandItems then appends command items to the same collection.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var retval = new DesignerActionItemCollection
					{
						new DesignerActionHeaderItem("Appearance"),
						new DesignerActionHeaderItem("Data"),
						new DesignerActionHeaderItem("International")
					};

				foreach (var propertyDescriptor in _designer.ShadowProperties.PropertyDescriptors
					.Where(propertyDescriptor => IsDesignerProperty(propertyDescriptor, _componentType)))
				{
					retval.Add(new ShadowPropertyActionItem(propertyDescriptor, propertyDescriptor.ComponentType == typeof(TextItemDesigner) ? (IComponent)_designer : _designer.ReportItem));
				}

				InferCommandItems(this, retval);
				return retval;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection paramsIn, out ICollection paramsOut)
			{
				// The command ID comes from the execution context. Without one, the command is
				// reported as unsupported.
				var cmd = PeekExecutionContext() as CommandID;
				paramsOut = null;
				if (cmd == null)
				{
					return CommandStatus.UnsupportedCommand;
				}

				// Command IDs 397 and 28 open the smart panel on its home page. Other IDs fall
				// through and still report NoError.
				if (cmd.ID == 397 || cmd.ID == 28)
				{
					_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					if ((Component != null) && (Component.Site != null))
					{
						if (Component.Site.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService designerActionUIService)
						{
							designerActionUIService.ShowUI(Component);
						}
					}
				}

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61472)]
			private CommandStatus OnEditAction(ICollection paramsIn, out ICollection paramsOut)
			{
				var cmd = PeekExecutionContext() as CommandID;
				paramsOut = null;
				if (cmd == null)
				{
					return CommandStatus.UnsupportedCommand;
				}

				if (cmd.ID == 61472)
				{
					// The action page is requested only for this ShowUI call. The target is then
					// reset to the home page, so the next open starts there. That reset happens
					// only when the component has a site.
					_designer.SmartPanelTarget = SmartPanelPage.ActionPage;

					if ((Component != null) && (Component.Site != null))
					{
						if (Component.Site.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService designerActionUIService)
						{
							designerActionUIService.ShowUI(Component);
						}
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}

				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819",
				17,
				nameof(UpdateDeleteStatus))]
			private CommandStatus OnDelete(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Deleting acts only on a focused editor's selection. Every path returns NoError,
				// so the command counts as handled even when no editor is open.
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as TextItemEditor;

				if (_designer._uiService != null &&
					editor != null && editor.Focused)
				{
					editor.DeleteSelection();
					return CommandStatus.NoError;
				}

				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819",
				15,
				nameof(UpdateCopyCutStatus))]
			private CommandStatus OnCopy(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Copy and cut need a non-empty selection but not editor focus. Paste needs only
				// an open editor, while select-all and delete also require focus.
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as TextItemEditor;

				if (_designer._uiService != null &&
					editor != null &&
					!string.IsNullOrEmpty(editor.SelectedText))
				{
					editor.Copy();
					return CommandStatus.NoError;
				}

				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819",
				16,
				nameof(UpdateCopyCutStatus))]
			private CommandStatus OnCut(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as TextItemEditor;

				if (_designer._uiService != null &&
					editor != null &&
					!string.IsNullOrEmpty(editor.SelectedText))
				{
					editor.Cut();
					return CommandStatus.NoError;
				}

				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819",
				26,
				nameof(UpdatePasteStatus))]
			private CommandStatus OnPaste(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				var editor = _designer._uiService.GetInPlaceEditor(_designer) as TextItemEditor;
				if (_designer._uiService != null &&
					editor != null)
				{
					editor.Paste();
					return CommandStatus.NoError;
				}

				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819",
				31)]
			private CommandStatus OnSelectAll(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as TextItemEditor;

				if (_designer._uiService != null &&
					editor != null && editor.Focused)
				{
					editor.SelectAll();
					return CommandStatus.NoError;
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Only the middle flag varies. It is true when an in-place editor exists and its
			/// selection length is above zero.
			/// </summary>
			private CommandState UpdateCopyCutStatus(int cookie)
			{
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as TextItemEditor;

				var enable = _designer._uiService != null &&
						 editor != null &&
						 editor.SelectionLength > 0;

				return new CommandState(true, enable, false);
			}

			private CommandState UpdateDeleteStatus(int cookie)
			{
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as TextItemEditor;

				var enable = _designer._uiService != null &&
						 editor != null && editor.Focused;

				return new CommandState(true, enable, false);
			}

			/// <summary>
			/// The middle flag is true only when a focused editor accepts at least one format on
			/// the clipboard. A Win32Exception raised while checking formats is swallowed, which
			/// leaves the command disabled.
			/// </summary>
			private CommandState UpdatePasteStatus(int cookie)
			{
				var editor = _designer._uiService.GetInPlaceEditor(_designer) as TextItemEditor;
				var enable = false;
				if (_designer._uiService != null &&
					editor != null && editor.Focused)
				{
					var data = Clipboard.GetDataObject();
					if (data != null)
					{
						var formats = data.GetFormats();

						if (formats != null)
						{
							try
							{
								if (formats.Any(format => editor.CanPaste(DataFormats.GetFormat(format))))
								{
									enable = true;
								}
							}
							catch (System.ComponentModel.Win32Exception)
							{
							}
						}
					}
				}

				return new CommandState(true, enable, false);
			}
		}

		#region IFieldSelectorDesigner Implementation

		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get { return _showFieldSelector; }
			// Setting the same value does nothing. A real change repaints the control's rectangle
			// in the adorner window, unless the designer has been disposed.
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

		bool IFieldSelectorDesigner.FieldSelectorEnabled
		{
			// The selector is hidden while a RichTextBox editor has focus, and also for an item in
			// the body section when there is no report data. Otherwise it depends on the item not
			// being protected and on the data-field visibility flag for this glyph.
			get
			{
				var editor = _uiService.GetInPlaceEditor(this) as RichTextBox;
				if (editor != null && editor.Focused)
				{
					return false;
				}

				if (!HasReportData && ParentSectionIsBody)
				{
					return false;
				}

				return !IsItemProtected(this)
					&& GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
			}
		}

		DataSourceSchemaCache IFieldSelectorDesigner.DataSourceSchemaCacheService
		{
			get
			{
				if (_dataSourceSchemaCacheService == null)
				{
					_dataSourceSchemaCacheService = GetService(typeof(DataSourceSchemaCache)) as DataSourceSchemaCache;
				}

				return _dataSourceSchemaCacheService;
			}
		}

		IDataObjectNavigatorFactory IFieldSelectorDesigner.DataObjectService
		{
			get
			{
				if (_dataObjectService == null)
				{
					_dataObjectService = GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory;
				}

				return _dataObjectService;
			}
		}

		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		/// <summary>
		/// Non-selectable fields are always rejected. Numeric and date fields are accepted, as are
		/// the Object, Boolean and String type codes. Every other type code returns false.
		/// </summary>
		bool IFieldSelectorDesigner.IsFieldTypeAllowed(ISchemaField field)
		{
			if (field is NonSelectableSchemaField)
			{
				return false;
			}

			if (IsNumericOrDateField(field))
			{
				return true;
			}

			switch (Type.GetTypeCode(field.DataType))
			{
				case TypeCode.Object:
				case TypeCode.Boolean:
				case TypeCode.String:
					return true;

				default:
					// do nothing
					break;
			}

			return false;
		}

		/// <summary>
		/// Writes the chosen expression through the Value shadow property, so the localized setter
		/// logic applies. The field argument is not used.
		/// </summary>
		void IFieldSelectorDesigner.OnFieldSelectorSetValue(ISchemaField field, ExpressionInfo value)
		{
			SetShadowProperty(nameof(Value), value);
		}

		#endregion
		/// <summary>
		/// Recreated by every UpdateRenderingObjects call, and released by DeleteRenderingObjects
		/// or Dispose.
		/// </summary>
		internal Brush ForeBrush { get; private set; }

		internal override bool IsTransparent
		{
			get
			{
				return IsTransparentItem();
			}
		}

		internal override bool IsTransparentParent
		{
			get { return IsParentsTransparent(); }
		}

		/// <summary>
		/// Holds values in twips; the glyph converts them to display units before rendering.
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
		/// Base defaults used by the glyph's TextSettings: general alignment, top vertical
		/// alignment, default justification and no extra spacing. The glyph turns null spacing into
		/// 0 twips.
		/// </summary>
		internal virtual ComponentAlignment Alignment
		{
			get { return ComponentAlignment.General; }
		}

		internal virtual TextJustify TextJustify => default;

		internal virtual ComponentVerticalAlignment VerticalAlignment => ComponentVerticalAlignment.Top;

		internal virtual Length? LineSpacing => null;

		internal virtual Length? CharacterSpacing => null;

		/// <summary>
		/// When the style's wrap mode evaluates to an empty string, this keeps whatever value it
		/// held before.
		/// </summary>
		private WrapMode WrapMode
		{
			get
			{
				EnsureRenderingObjects();
				return _cachedWrapMode;
			}
		}

		internal void InitializeRenderingProperties()
		{
			EnsureRenderingObjects();
		}

		/// <summary>
		/// Delegates to the body glyph, which exists only after Initialize has run.
		/// </summary>
		internal void RenderText(Graphics graphics)
		{
			_controlGlyph.RenderText(graphics);
		}

		/// <summary>
		/// The item's own image is used only when it is not external and its value, MIME type and
		/// repeat mode are all set locally. Otherwise a copy is built from the computed style,
		/// which includes inherited values. The result is null without a component or a style
		/// designer.
		/// </summary>
		protected override BackgroundImage BackgroundImage
		{
			get
			{
				if (Component == null)
				{
					return null;
				}

				var image = this.ReportItem.Style.BackgroundImage;
				if ((image.Source != ImageSource.External) &&
					(!image.Value.IsInheritedValue()) &&
					(!image.MIMEType.IsInheritedValue()) &&
					(!image.BackgroundRepeat.IsInheritedValue()))
				{
					return image;
				}

				if (StyleDesigner != null)
				{
					var imageDesigner = StyleDesigner.ComputedStyle.BackgroundImage;
					return new BackgroundImage
					{
						Source = imageDesigner.Source,
						Value = imageDesigner.Value,
						MIMEType = imageDesigner.MIMEType,
						BackgroundRepeat = imageDesigner.BackgroundRepeat
					};
				}

				return null;
			}
		}

		/// <summary>
		/// Registers the DataElementStyle proxy before Initialize runs.
		/// </summary>
		protected TextItemDesigner()
		{
			AddShadowProxies();
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			// Must run before InitializeControlGlyph, because the glyph constructor throws when
			// _uiService is null.
			_uiService = GetService(typeof(CoreUIService)) as CoreUIService;
			_controlGlyph = InitializeControlGlyph();
			ActionLists.Add(new TextBoxActionList(this, component.GetType()));
		}

		internal virtual TextItemBodyGlyph InitializeControlGlyph()
		{
			return new TextItemBodyGlyph(BehaviorService, this);
		}

		protected override void UpdateRenderingObjects()
		{
			base.UpdateRenderingObjects();

			try
			{
				// An InvalidCastException during font creation is ignored, so the previous
				// FontInfo and Font stay in place.
				FontInfo = ReportHelper.CreateFontFrodalteVikStyles(this);
				Font = FontInfo.ToNative();
			}
			catch (InvalidCastException)
			{
			}

			var foreColor = ReportHelper.ColorFromString(Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.Color));
			// An empty or transparent evaluated colour falls back to black, so the text never
			// draws invisibly.
			if (foreColor.IsEmpty || foreColor == Color.Transparent)
			{
				foreColor = Color.Black;
			}

			ForeColor = foreColor;
			ForeBrush = new SolidBrush(ForeColor);

			// The window colour is applied only when no background brush exists yet. An existing
			// brush is kept.
			if (bgBrush == null)
			{
				BackColor = Color.FromKnownColor(KnownColor.Window);
				bgBrush = new SolidBrush(BackColor);
			}

			_cachedPadding = new ComponentPadding(this);

			// Matched case-insensitively: "nowrap" and "charwrap" map to their modes, and any
			// other non-empty value, such as "Auto", maps to WordWrap.
			var wrapMode = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.WrapMode);
			if (!string.IsNullOrEmpty(wrapMode))
			{
				switch (wrapMode.ToLower(CultureInfo.InvariantCulture))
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
			}

			// Pushes the new style into an open editor, or otherwise redraws the component.
			SynchEditorWithComponent();
		}

		protected Length? GetExpressionAsLength(ExpressionInfo length)
		{
			// An empty expression gives the Length cast from a null string instead of being
			// evaluated.
			return ReportHelper.IsEmptyExpression(length) ? (Length)(string)null : Evaluator.EvaluateAsLength(length);
		}

		protected string GetExpressionAsString(ExpressionInfo expr)
		{
			return !ReportHelper.IsEmptyExpression(expr) ? Evaluator.EvaluateAsString(expr) : null;
		}

		/// <summary>
		/// Disposes the fore brush once and nulls it, so a repeated call returns early.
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

		internal string GetValueExpressionAsString()
		{
			var value = Value;
			// An empty Value gives an empty string rather than null, which the glyph treats as
			// nothing to render.
			return !ReportHelper.IsEmptyExpression(value) ? value.ToString() : string.Empty;
		}

		internal int GetTopPaddingShift()
		{
			var padding = StyleDesigner.ComputedStyle.Padding;
			return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Top));
		}

		internal int GetBottomPaddingShift()
		{
			var padding = StyleDesigner.ComputedStyle.Padding;
			return ConversionService.VerticalLengthToDisplayUnits(Evaluator.EvaluateAsLength(padding.Bottom));
		}

		/// <summary>
		/// Shrinks the client area by the top and bottom padding. For example, client 0,0,100,40
		/// with shifts of 3 and 2 gives 0,3,100,35.
		/// </summary>
		internal Rectangle GetRenderingBounds()
		{
			var topShift = GetTopPaddingShift();
			var bottomShift = GetBottomPaddingShift();
			return new Rectangle(ClientRectangle.X, ClientRectangle.Y + topShift, ClientRectangle.Width, ClientRectangle.Height - topShift - bottomShift);
		}

		/// <summary>
		/// Does nothing when no editor is open. Otherwise it reactivates the editor with its whole
		/// content selected, and it is posted here when a close attempt fails.
		/// </summary>
		internal void ActivateEditor()
		{
			var editor = _uiService.GetInPlaceEditor(this) as TextItemEditor;
			if (editor == null)
			{
				return;
			}

			((TextBoxBehavior)ControlGlyph.Behavior).ActivateEditor(editor, true);
		}

		internal void DeactivateEditor(ExitType exitType)
		{
			DeactivateEditor(exitType, true, false);
		}

		internal void DeactivateEditorImmediately()
		{
			DeactivateEditor(ExitType.Save, true, true);
		}

		/// <summary>
		/// The guard stops nested calls, such as a focus change raised during destruction, from
		/// starting a second deactivation.
		/// </summary>
		private void DeactivateEditor(ExitType exitType, bool refocus, bool force)
		{
			if (_deactivating)
			{
				return;
			}

			_deactivating = true;

			// If the editor refuses to close, reactivation is posted with BeginInvoke so it runs
			// after the current message. Refocusing happens only after a successful close.
			var destroyFailed = !_uiService.TryToDestroyInPlaceEditor(this, exitType, force);
			if (destroyFailed)
			{
				BeginInvoke(new MethodInvoker(ActivateEditor));
			}

			if (!destroyFailed && refocus)
			{
				Focus();
			}

			_deactivating = false;

			// Uses the cached field directly, so command state is invalidated only if
			// CommandsStatus has already resolved the service.
			if (_commandsStatus != null)
			{
				_commandsStatus.InvalidateCommandsState();
			}
		}

		internal new TextItem ReportItem
		{
			// Null when the base report item is not a TextItem.
			get { return base.ReportItem as TextItem; }
		}

		public override Glyph ControlGlyph
		{
			get { return _controlGlyph; }
		}

		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();

			if (ReportItem == null)
			{
				return;
			}

			// New items start with 2pt padding on every side.
			StyleDesigner.Padding = new PaddingDesigner((ExpressionInfo)"2pt", (ExpressionInfo)"2pt", (ExpressionInfo)"2pt", (ExpressionInfo)"2pt");
		}

		/// <summary>
		/// Copies only Value, and only when both items are text items.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			var fromTextItem = fromItem as TextItem;
			if (ReportItem == null || fromTextItem == null)
			{
				return;
			}

			ReportItem.Value = fromTextItem.Value;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool? FontStyleChanged { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool FontStyleResult { get; set; }

		[ShadowProperty("PropertyValue", "PropertyValueDescription")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo Value
		{
			// Reads the localized Value for this item's name when one exists, falling back to
			// ReportItem.Value. The setter writes to ReportItem.Value only when SetLocalizedValue
			// returns false.
			get
			{
				return ReportHelper.GetLocalizedValue<ExpressionInfo>(GetReport(), ReportItem.Name, "Value", ReportItem.Value, ExpressionInfo.FromString);
			}
			set
			{
				if (!ReportHelper.SetLocalizedValue(GetReport(), ReportItem.Name, "Value", value))
				{
					ReportItem.Value = value;
				}
			}
		}

		[ShadowProperty("PropertyCssClassNames", "PropertyCssClassNamesDescription")]
		[Category("Appearance")]
		public ExpressionInfo CustomCSSClasses
		{
			get { return ReportItem.CustomCSSClasses; }
			set { ReportItem.CustomCSSClasses = value; }
		}

		private Report GetReport()
		{
			PageReport reportDefinition;
			// Null for an unsited item or when there is no report definition.
			if (ReportItem.Site == null || (reportDefinition = GetReportDefinition()) == null)
			{
				return null;
			}

			return reportDefinition.Report;
		}

		private void AddShadowProxies()
		{
			// A throwaway TextBox prototype supplies the property metadata for DataElementStyle,
			// which is exposed under the Data category.
			TextItem prototype = new GrapeCity.ActiveReports.PageReportModel.TextBox();
			this.AddProperty<TextItem, DataElementStyle>(prototype, x => x.DataElementStyle, new Attribute[]
			{
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyDataElementStyleDescription),
				new DisplayNameAttribute(CommonResources.PropertyDataElementStyle)
			});
		}

		protected override void Dispose(bool disposing)
		{
			// Repeated calls return early. _isDisposed is set even when disposing is false, and
			// base.Dispose runs in finally even if releasing a resource throws.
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
						_controlGlyph.Dispose();
						// The glyph is disposed first, which disposes its behavior and tooltip,
						// and is then removed from the behavior service.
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
			// The editor is resynchronised before the base handler reacts to the new scale.
			SynchEditorWithComponent();
			base.OnScaleChanged(sender, e);
		}

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (_isDisposed)
			{
				return;
			}

			// A style sheet change marks the style as changed only when this item references a
			// style name.
			if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
			{
				_styleChanged = true;
			}

			// Changes to other components, or a null event, trigger a resync only for a sited
			// component. This path does not set _styleChanged.
			if (e == null || (e.Component != Component && !IsComponentStyleDesigner(e.Component)))
			{
				var changedComponent = e?.Component as IComponent;
				if (changedComponent != null && changedComponent.Site != null)
				{
					SynchEditorWithComponent();
				}

				base.OnComponentChanged(sender, e);
				return;
			}

			// For this component or its style designer, a member-level change resyncs the editor,
			// and the style is always marked as changed.
			if (e.Member != null)
			{
				SynchEditorWithComponent();
			}

			_styleChanged = true;
			base.OnComponentChanged(sender, e);
		}

		protected void SynchEditorWithComponent()
		{
			// An open editor refreshes itself. Otherwise the background cache is marked dirty and
			// the glyph bounds are invalidated.
			var editor = _uiService.GetInPlaceEditor(this) as TextItemEditor;
			if (editor != null)
			{
				editor.SynchEditorWithComponent();
				return;
			}

			RedrawComponent();
		}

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

		protected internal override void OnRename(string oldName, string newName)
		{
			// Localized Value entries are stored under the item name, so they move to the new
			// name.
			ReportHelper.MoveLocalizedValues(GetReport(), oldName, newName, new[] { "Value" });
		}

		/// <summary>
		/// Snapshot of the padding in twips, evaluated once at construction. It changes only when
		/// UpdateRenderingObjects builds a new one.
		/// </summary>
		internal struct ComponentPadding
		{
			private readonly float _bottom;
			private readonly float _left;
			private readonly float _right;
			private readonly float _top;

			public ComponentPadding(TextItemDesigner textBoxDesigner)
			{
				var padding = textBoxDesigner.StyleDesigner.ComputedStyle.Padding;
				_left = textBoxDesigner.Evaluator.EvaluateAsLength(padding.Left).ToTwips();
				_top = textBoxDesigner.Evaluator.EvaluateAsLength(padding.Top).ToTwips();
				_right = textBoxDesigner.Evaluator.EvaluateAsLength(padding.Right).ToTwips();
				_bottom = textBoxDesigner.Evaluator.EvaluateAsLength(padding.Bottom).ToTwips();
			}

			public float Left => _left;

			public float Top => _top;

			public float Right => _right;

			public float Bottom => _bottom;
		}

		#region TextBoxDesigner Behavior
		private sealed class TextBoxBehavior : FieldSelectorBehavior, IDisposable
		{
			private const int FieldSelectorYPadding = 2;

			/// <summary>
			/// Keys listed here go to the base handler instead of opening the in-place editor.
			/// </summary>
			private static readonly ICollection<Keys> PassthroughKeys = new[]
			{
				//shortcuts
				Keys.Control | Keys.C,
				Keys.Control | Keys.X,
				Keys.Control | Keys.N,
				Keys.Control | Keys.Z,
				Keys.Control | Keys.V,
				Keys.Control | Keys.Add,
				Keys.Control | Keys.Subtract,
				Keys.Control | Keys.Multiply,
				Keys.Control | Keys.Divide,
				Keys.Control | Keys.B,
				Keys.Control | Keys.U,
				Keys.Control | Keys.Enter,
				Keys.Control | Keys.I,
				Keys.Control | Keys.F,
				Keys.Control | Keys.H,
				Keys.Control | Keys.K,
				Keys.Control | Keys.T,
				Keys.Control | Keys.O,
				Keys.Control | Keys.P,
				Keys.Control | Keys.R,
				Keys.Control | Keys.L,
				Keys.Control | Keys.S,
				Keys.Control | Keys.Q,
				Keys.Control | Keys.G,
				Keys.Control | Keys.A,
				Keys.Control | Keys.C,
				Keys.Control | Keys.V,
				Keys.Control | Keys.L,
				Keys.Control | Keys.F,
				Keys.Control | Keys.H,
				Keys.Control | Keys.D,
				Keys.Control | Keys.F12,
				Keys.Control | Keys.Delete,
				Keys.Control | Keys.Back,
				Keys.Control | Keys.Left,
				Keys.Control | Keys.Right,
				Keys.Control | Keys.Home,
				Keys.Control | Keys.End,
				Keys.Control | Keys.Back,
				Keys.Control | Keys.D0,
				Keys.Control | Keys.D1,
				Keys.Control | Keys.D2,
				Keys.Control | Keys.D3,
				Keys.Control | Keys.D4,
				Keys.Control | Keys.D5,
				Keys.Control | Keys.D6,
				Keys.Control | Keys.D7,
				Keys.Control | Keys.D8,
				Keys.Control | Keys.D9,
				Keys.Escape,
			};
			private readonly TextItemDesigner _textBoxDesigner;
			private TooltipForm _tooltipForm;
			private bool _disposed;

			public TextBoxBehavior(TextItemDesigner textBoxDesigner) : base(textBoxDesigner)
			{
				// The designer reference stays null when the designer or its component is missing.
				if (textBoxDesigner == null || textBoxDesigner.Component == null)
				{
					return;
				}

				_textBoxDesigner = textBoxDesigner;
			}

			#region IDisposable Members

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
			#endregion

			public override Cursor Cursor
			{
				get
				{
					// While the editor has focus, the default arrow replaces the base cursor.
					var editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner);
					if (editor != null && editor.Focused)
					{
						return Cursors.Default;
					}

					return base.Cursor;
				}
			}

			public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
			{
				if (_textBoxDesigner._uiService != null)
				{
					var ctlGlyph = g as TextItemBodyGlyph;
					// A left double-click on a visible field selector icon goes straight to the
					// base handler and never opens the editor.
					if (((ctlGlyph != null && ctlGlyph.FieldSelectorBounds.Contains(mouseLoc)) &&
						(button == MouseButtons.Left) && ((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector))
					{
						return base.OnMouseDoubleClick(g, button, mouseLoc);
					}

					// Non-right clicks inside the glyph, on a focused and selected designer, reuse
					// or create the editor. The editor is activated without selecting its content,
					// and the click is replayed through ReSendInput.
					if ((button != MouseButtons.Right) && _textBoxDesigner.Focused &&
						_textBoxDesigner.IsComponentSelected)
					{
						if (g.Bounds.Contains(mouseLoc))
						{
							var editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as TextItemEditor ??
										 _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);
							if (editor != null)
							{
								((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;

								ActivateEditor(editor, false);
								ReportHelper.ReSendInput(button, mouseLoc);
							}
						}
					}
				}

				return base.OnMouseDoubleClick(g, button, mouseLoc);
			}

			internal override void OnBeginDrag(Glyph g, EventArgs e)
			{
				// Takes focus back from the editor before a drag or resize begins. The editor's
				// LostFocus handler then saves and closes it.
				GrabFocus();

				base.OnBeginDrag(g, e);
			}

			internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs eventArgs)
			{
				GrabFocus();

				base.OnMouseSizeCapture(glyph, eventArgs);
			}

			public override void OnKeyDown(Glyph glyph, KeyEventArgs e)
			{
				// Passthrough keys, a missing UI service or a plain Control modifier all go to the
				// base handler.
				if ((PassthroughKeys.Contains(e.KeyCode)) || (_textBoxDesigner._uiService == null) ||
					(e.Modifiers == Keys.Control))
				{
					base.OnKeyDown(glyph, e);
					return;
				}

				var editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as TextItemEditor ??
							 _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);
				// An editor that already has focus handles its own keys, so the event is left
				// unhandled here.
				if (editor == null || editor.Focused)
				{
					return;
				}

				((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;

				ActivateEditor(editor, true);
				// Enter and F2 only open the editor. Any other key is replayed after its content
				// has been selected, so typing "A" replaces the text.
				if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.F2)
				{
					ReportHelper.ReSendInput(e);
				}

				e.Handled = true;
			}

			internal void ActivateEditor(TextItemEditor editor, bool selectContent)
			{
				InvalidateSelectionFrame();

				// The subscription is removed inside TextBoxDesignerLostFocus, so it lasts for a
				// single focus loss.
				editor.LostFocus += TextBoxDesignerLostFocus;

				editor.Focus();
				editor.Activate();

				if (selectContent)
				{
					editor.Select(0, editor.TextLength);
				}

				if (_textBoxDesigner.CommandsStatus != null)
				{
					_textBoxDesigner.CommandsStatus.InvalidateCommandsState();
				}
			}

			private void GrabFocus()
			{
				var editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as TextItemEditor;

				// Acts only when the editor currently has focus. BehaviorService.Update then
				// repaints once focus has moved to the designer.
				if (editor == null || !editor.Focused)
				{
					return;
				}

				_textBoxDesigner.Focus();
				_textBoxDesigner.BehaviorService.Update();
			}

			public override bool OnMouseEnter(Glyph glyph)
			{
				// The tooltip is created on first hover and reused afterwards. It is shown without
				// taking focus, so it does not close an open editor.
				if (_tooltipForm == null)
				{
					_tooltipForm = new TooltipForm(_textBoxDesigner);
				}

				_tooltipForm.SetText(_textBoxDesigner.GetValueExpressionAsString());
				_tooltipForm.ShowWithoutFocus();
				return base.OnMouseEnter(glyph);
			}

			public override bool OnMouseLeave(Glyph glyph)
			{
				_tooltipForm?.HideForm();

				return base.OnMouseLeave(glyph);
			}

			private void TextBoxDesignerLostFocus(object sender, EventArgs e)
			{
				var editor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as TextItemEditor;
				if (editor == null)
				{
					return;
				}

				editor.LostFocus -= TextBoxDesignerLostFocus;

				// Saves and closes the editor without refocusing the designer, because focus has
				// already moved elsewhere.
				_textBoxDesigner.DeactivateEditor(ExitType.Save, false, false);

				InvalidateSelectionFrame();
			}

			private void InvalidateSelectionFrame()
			{
				// The region is disposed as soon as the invalidation has been queued.
				using (var invalidateRegion = ((TextItemBodyGlyph)_textBoxDesigner.ControlGlyph).GetSelectionFrameBounds())
				{
					_textBoxDesigner.BehaviorService.Invalidate(invalidateRegion);
				}
			}
		}
		#endregion
	}
}
