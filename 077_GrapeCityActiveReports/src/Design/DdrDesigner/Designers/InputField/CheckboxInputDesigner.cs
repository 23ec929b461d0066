/*
 * Provides design-time support for input-field report items in the page report designer. The
 * checkbox designer adds its own shadow properties and, during Initialize, registers an action
 * list and a glyph that paints the background and a check mark from the designer's style and
 * Checked value. The text glyph paints the field's Value text and the field selector icon, and its
 * behavior sends keystrokes and double-clicks into an inline text editor. The text action list
 * routes clipboard and select-all commands to that editor, each paired with a status method that
 * enables or disables it. MaxLengthConverter maps a maximum-length property to and from text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using IStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal class CheckBoxActionList : ColorActionList
	{
		private readonly CheckboxInputDesigner _designer;

		internal CheckBoxActionList(CheckboxInputDesigner designer) : base(designer.ReportItem)
		{
			_designer = designer;
		}

		/// <summary>
		/// Builds the smart-tag list: shadow properties that pass IsDesignerProperty for
		/// CustomReportItem come first, then the designer's general actions, then InferCommandItems
		/// adds command items for this list.
		/// </summary>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection designerActionItemCollection = new DesignerActionItemCollection();
			foreach (PropertyDescriptor shadowProperty in _designer.ShadowProperties.PropertyDescriptors)
			{
				if (ReportComponentDesigner.IsDesignerProperty(shadowProperty, typeof(CustomReportItem)))
				{
					// The item edits the designer itself when the descriptor's component type is
					// CustomReportItemDesigner or one of its base types; any other descriptor
					// edits the report item.
					designerActionItemCollection.Add(new PropertyActionItem(shadowProperty, (!shadowProperty.ComponentType.IsAssignableFrom(typeof(CustomReportItemDesigner))) ? _designer.ReportItem : _designer));
				}
			}
			DesignerActionItemCollection generalActionList = _designer.GetGeneralActionList(this);
			foreach (DesignerActionItem item in generalActionList)
			{
				designerActionItemCollection.Add(item);
			}
			InferCommandItems(this, designerActionItemCollection);
			return designerActionItemCollection;
		}
	}

	internal class CheckBoxGlyph : ControlBodyGlyph
	{
		public CheckBoxGlyph(BehaviorService behaviorService, BaseInputFieldDesigner designer) : base(behaviorService, designer)
		{
		}

		/// <summary>
		/// When only the selection needs repainting, the body is skipped. Otherwise the saved
		/// graphics state is restored between body and selection, so any clip or transform left by
		/// body drawing does not affect the selection frame.
		/// </summary>
		public override void Paint(PaintEventArgs pe)
		{
			GraphicsState state = pe.Graphics.Save();
			try
			{
				if (PaintSelectionOnly(pe))
				{
					RenderSelectionAndBorders(pe);
					return;
				}
				RenderGlyph(pe.Graphics, ComponentDesigner.Style);
				pe.Graphics.Restore(state);
				RenderSelectionAndBorders(pe);
			}
			finally
			{
				pe.Graphics.Restore(state);
			}
		}

		private BaseInputFieldDesigner ComponentDesigner => base.ComponentDesigner as BaseInputFieldDesigner;

		/// <summary>
		/// Fills the clip area with the designer back color and converts the four style paddings
		/// from twips to display units before drawing the check.
		/// </summary>
		private void RenderGlyph(Graphics graphics, IStyle style)
		{
			SolidBrush brush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
			graphics.FillRectangle(brush, ClipBounds);

			ConversionService conversionService = ComponentDesigner.ConversionService;
			float paddingLeft = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
			float paddingTop = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
			float paddingRight = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
			float paddingBottom = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());
			RenderCheck(graphics, style, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
		}

		/// <summary>
		/// The check always sits in the middle-center of Bounds, and its size comes from the style
		/// font size. For 10pt this is 10 × 20 = 200 twips, truncated to an int. NeedBorder is
		/// false, so only the border widths are passed along.
		/// </summary>
		private void RenderCheck(Graphics graphics, IStyle style, ref float paddingLeft, ref float paddingTop, ref float paddingRight, ref float paddingBottom)
		{
			string shadowProperty = ComponentDesigner.GetShadowProperty("Checked")?.ToString();
			// TryParse only yields true for the text "True" (case-insensitive). "False", an
			// expression such as "=Fields!A.Value", or a null property all draw the box unchecked.
			bool.TryParse(shadowProperty, out var isChecked);
			float twips = style.FontSize.ToTwips();
			CheckSettings checkSettings = new CheckSettings
			{
				CheckAlignment = CheckAlignment.MiddleCenter,
				Color = style.Color.ToColor(),
				IsChecked = isChecked,
				BottomWidthBorder = ComponentDesigner.BorderStyles.BottomWidth,
				LeftWidthBorder = ComponentDesigner.BorderStyles.LeftWidth,
				RightWidthBorder = ComponentDesigner.BorderStyles.RightWidth,
				TopWidthBorder = ComponentDesigner.BorderStyles.TopWidth,
				NeedBorder = false,
				CheckSizeTwips = (int)twips
			};
			DesignTextRenderer.RenderCheck(graphics, Bounds, checkSettings, ComponentDesigner.ConversionService, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
		}
	}

	[ToolboxItem(false)]
	[GrapeCity.ActiveReports.Design.Win.Internal.DesignerCategory("InputField")]
	internal class CheckboxInputDesigner : BaseInputFieldDesigner
	{
		/// <summary>
		/// The five style properties the checkbox exposes through StyleProperties.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[5]
		{
			Styles.BackgroundColor,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth,
			Styles.Color
		};

		/// <summary>
		/// base.Initialize runs first so that ReportItem and BehaviorService are ready before the
		/// action list and glyph use them. The glyph is kept in _controlGlyph and added to the
		/// default adorner, and Invalidate makes it paint at once.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			ActionLists.Add(new CheckBoxActionList(this));
			_controlGlyph = new CheckBoxGlyph(BehaviorService, this);
			BehaviorService.AddToDefaultAdorner(_controlGlyph);
			BehaviorService.Invalidate();
		}

		[ShadowProperty("PropertyInputChecked", "PropertyInputCheckedDescription")]
		[Category("Data")]
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Checked
		{
			get
			{
				// Stored as the report item's "Checked" custom property, read back as an
				// expression with "False" when it is absent.
				return ReportItem.GetCustomPropertyAsExpression("Checked", "False");
			}
			set
			{
				ReportItem.SetCustomProperty("Checked", value);
			}
		}

		[LocalizedCategory("ExportedPdf")]
		[ShadowProperty("PropertyCheckStyle", "PropertyCheckStyleDescription")]
		[DefaultValue(CheckStyle.Check)]
		public CheckStyle CheckStyle
		{
			get
			{
				return ReportItem.GetCustomPropertyAsEnum("CheckStyle", CheckStyle.Check);
			}
			set
			{
				ReportItem.SetCustomProperty("CheckStyle", value.ToString());
			}
		}

		[ShadowProperty("PropertyInputCheckSize", "PropertyInputCheckSizeDescription")]
		[TypeConverter(typeof(WrappedExpressionConverter<FontSizeExpressionInfoConverter>))]
		[Editor(typeof(ExpressionInfoTypeEditor), typeof(UITypeEditor))]
		[DefaultValue("10pt")]
		[Category("Appearance")]
		public ExpressionInfo FontSize
		{
			// Appears to users as the check size, but it reads and writes the report item's
			// Style.FontSize, which RenderCheck converts into the check size.
			get
			{
				return ReportItem.Style.FontSize;
			}
			set
			{
				ReportItem.Style.FontSize = value;
			}
		}

		public override Styles[] StyleProperties => StylesArray;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class MaxLengthConverter : TypeConverter
	{
		/// <summary>
		/// An empty string maps to 0. Only whole numbers from 1 to 1,000,000,000 are accepted:
		/// "250" gives 250, while "0", "-5", "abc" and "2000000000" throw with the localized
		/// max-length error. Values that are not strings go to the base converter.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text)
			{
				if (string.IsNullOrEmpty(text))
				{
					return 0;
				}
				if (int.TryParse(text, out var result) && result >= 1 && result <= 1000000000)
				{
					return result;
				}
				throw new ArgumentException(CommonResources.InputFieldMaxLengthError);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Mirrors ConvertFrom so that 0 appears as an empty field. For example, 0 becomes ""
			// and 250 becomes "250" in the given culture.
			if (destinationType == typeof(string) && value is int num)
			{
				if (num == 0)
				{
					return string.Empty;
				}
				return num.ToString(culture);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}
	}

	internal class TextActionList : FontCommandDesigner
	{
		private readonly BaseTextInputFieldDesigner _designer;

		private readonly Type _componentType;

		/// <summary>
		/// Null when the designer does not implement ITextEditorDesigner.
		/// </summary>
		private TextEditorController TextEditor => (_designer as ITextEditorDesigner)?.TextEditor;

		public TextActionList(BaseTextInputFieldDesigner designer, Type componentType) : base(designer.ReportItem)
		{
			if (designer.ReportItem == null)
			{
				throw new ArgumentException("component");
			}
			_designer = designer;
			_componentType = componentType;
		}

		/// <summary>
		/// The UICommand attribute pairs a command group and ID with the name of the status method
		/// the command system queries. The delete handler only deletes the selection when the
		/// inline editor is both active and focused.
		/// </summary>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
		private CommandStatus OnDelete(ICollection args, out ICollection result)
		{
			result = null;
			if (TextEditor.Active && TextEditor.Focused)
			{
				TextEditor.DeleteSelection();
				return CommandStatus.NoError;
			}
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
		private CommandStatus OnCopy(ICollection args, out ICollection result)
		{
			// Copy and cut do nothing unless the editor is active and has selected text, matching
			// UpdateCopyCutStatus.
			result = null;
			if (!TextEditor.Active || TextEditor.Editor.SelectedText.Length == 0)
			{
				return CommandStatus.NoError;
			}
			TextEditor.Editor.Copy();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
		private CommandStatus OnCut(ICollection args, out ICollection result)
		{
			result = null;
			if (!TextEditor.Active || TextEditor.Editor.SelectedText.Length == 0)
			{
				return CommandStatus.NoError;
			}
			TextEditor.Editor.Cut();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
		private CommandStatus OnPaste(ICollection args, out ICollection result)
		{
			result = null;
			// Paste only checks that the editor is active. Which clipboard formats can be pasted
			// is decided by UpdatePasteStatus.
			if (!TextEditor.Active)
			{
				return CommandStatus.NoError;
			}
			TextEditor.Editor.Paste();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 31, null)]
		private CommandStatus OnSelectAll(ICollection args, out ICollection result)
		{
			result = null;
			if (TextEditor.Active && TextEditor.Focused)
			{
				TextEditor.Editor.SelectAll();
			}
			return CommandStatus.NoError;
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			// The three category items are added before any property items, followed by the
			// matching shadow properties, then the general actions, then inferred command items.
			DesignerActionItemCollection designerActionItemCollection = new DesignerActionItemCollection
			{
				new ActionCategoryItem("Appearance"),
				new ActionCategoryItem("Data"),
				new ActionCategoryItem("International")
			};
			foreach (PropertyDescriptor shadowProperty in _designer.ShadowProperties.PropertyDescriptors)
			{
				// A property is listed if it is a designer property for the given component type
				// or for CustomReportItem.
				if (ReportComponentDesigner.IsDesignerProperty(shadowProperty, _componentType) || ReportComponentDesigner.IsDesignerProperty(shadowProperty, typeof(CustomReportItem)))
				{
					// Unlike the checkbox list, this uses an exact type comparison: only
					// descriptors declared on BaseTextInputFieldDesigner edit the designer, and
					// all others edit the report item.
					designerActionItemCollection.Add(new PropertyActionItem(shadowProperty, (!(shadowProperty.ComponentType == typeof(BaseTextInputFieldDesigner))) ? _designer.ReportItem : _designer));
				}
			}
			DesignerActionItemCollection generalActionList = _designer.GetGeneralActionList(this);
			foreach (DesignerActionItem item in generalActionList)
			{
				designerActionItemCollection.Add(item);
			}
			InferCommandItems(this, designerActionItemCollection);
			return designerActionItemCollection;
		}


		private CommandState UpdateCopyCutStatus(int cmd)
		{
			// The command stays visible but is only enabled while the editor is active and has a
			// selection longer than zero.
			bool enabled = TextEditor.Active && TextEditor.Editor.SelectionLength > 0;
			return new CommandState(true, enabled);
		}

		private CommandState UpdateDeleteStatus(int cmd)
		{
			bool enabled = TextEditor.Active && TextEditor.Focused;
			return new CommandState(true, enabled);
		}

		private CommandState UpdatePasteStatus(int cmd)
		{
			// Enabled only when the editor is active and focused and at least one clipboard format
			// passes CanPaste. Any() stops at the first match. A Win32Exception while probing
			// leaves paste disabled.
			bool enabled = false;
			if (TextEditor.Active && TextEditor.Focused)
			{
				IDataObject dataObject = Clipboard.GetDataObject();
				if (dataObject != null)
				{
					string[] formats = dataObject.GetFormats();
					if (formats != null)
					{
						try
						{
							if (formats.Any((string f) => TextEditor.Editor.CanPaste(DataFormats.GetFormat(f))))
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
			return new CommandState(true, enabled);
		}

		protected override CommandState JustifyCommandStatusCheck(int cmd)
		{
			// Every command is reported as supported except 30. Commands 73, 74 and 71 are shown
			// checked when the current alignment is Left, Right or Center respectively. Any other
			// command is supported and unchecked.
			bool supported = true;
			ComponentAlignment alignment = GetAlignment();
			bool isChecked = false;
			switch (cmd)
			{
			case 73:
				isChecked = (alignment == ComponentAlignment.Left);
				break;
			case 74:
				isChecked = (alignment == ComponentAlignment.Right);
				break;
			case 71:
				isChecked = (alignment == ComponentAlignment.Center);
				break;
			case 30:
				supported = false;
				break;
			}
			return new CommandState(true, supported, isChecked);
		}
	}

	internal class TextBehavior : FieldSelectorBehavior, System.IDisposable
	{
		/// <summary>
		/// Navigation, modifier, Windows, Apps, Delete and Escape keys skip editor activation and
		/// go to the base behavior.
		/// </summary>
		private static readonly ICollection<Keys> PassthroughKeys = new Keys[11]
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

		private readonly ReportItemDesigner _designer;

		private TooltipForm _tooltipForm;

		private bool _disposed;

		/// <summary>
		/// Shows the default arrow while the inline editor is active and focused, and otherwise
		/// uses the base cursor.
		/// </summary>
		public override Cursor Cursor
		{
			get
			{
				if (TextEditor.Active && TextEditor.Focused)
				{
					return Cursors.Default;
				}
				return base.Cursor;
			}
		}

		private TextEditorController TextEditor => (_designer as ITextEditorDesigner)?.TextEditor;

		/// <summary>
		/// _designer is only assigned when the designer has a Component, so for a designer without
		/// one it stays null.
		/// </summary>
		public TextBehavior(ReportItemDesigner designer) : base(designer)
		{
			if (designer?.Component != null)
			{
				_designer = designer;
			}
		}

		public override bool OnMouseDoubleClick(Glyph g, MouseButtons mb, Point loc)
		{
			// The editor path is taken when the double-click is not a left click on the shown
			// field selector icon. It also requires a button other than the right one, a focused
			// and selected designer, and a point inside the glyph. In that case the selector is
			// hidden, the editor is activated and the mouse input is replayed into it. The base
			// handler runs in every case.
			if (!(g is TextGlyph textGlyph) || !textGlyph.FieldSelectorBounds.Contains(loc) || mb != MouseButtons.Left || !((IFieldSelectorDesigner)_designer).ShowFieldSelector)
			{
				if (mb != MouseButtons.Right && _designer.Focused && _designer.IsComponentSelected && g.Bounds.Contains(loc))
				{
					((IFieldSelectorDesigner)_designer).ShowFieldSelector = false;
					TextEditor.ActivateEditor();
					DesignerHelpers.ReSendInput(mb, loc);
				}
			}
			return base.OnMouseDoubleClick(g, mb, loc);
		}

		public override void OnKeyDown(Glyph g, KeyEventArgs ke)
		{
			// Ctrl combinations count only when Control is the sole modifier; Ctrl+Shift keys fall
			// through to the editor logic.
			if (PassthroughKeys.Contains(ke.KeyCode) || ke.Modifiers == Keys.Control)
			{
				base.OnKeyDown(g, ke);
				return;
			}
			// The first ordinary key opens the cell editor. Return and F2 only open it, while any
			// other key is replayed so it reaches the new editor. The event is marked handled so
			// the base behavior does not also process it. When the editor is already active or
			// focused, the key is left alone here.
			if (!TextEditor.Active && !TextEditor.Focused)
			{
				((IFieldSelectorDesigner)_designer).ShowFieldSelector = false;
				TextEditor.ActivateEditor(onlyCell: true);
				if (ke.KeyCode != Keys.Return && ke.KeyCode != Keys.F2)
				{
					DesignerHelpers.ReSendInput(ke);
				}
				ke.Handled = true;
			}
		}

		/// <summary>
		/// Focus is pulled away from the inline editor before a drag or resize starts, and then the
		/// base logic continues.
		/// </summary>
		internal override void OnBeginDrag(Glyph g, EventArgs e)
		{
			GrabFocus();
			base.OnBeginDrag(g, e);
		}

		internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs mouseButton)
		{
			GrabFocus();
			base.OnMouseSizeCapture(g, mouseButton);
		}

		/// <summary>
		/// Moves focus back to the designer and refreshes the behavior service, but only while the
		/// editor is active and focused.
		/// </summary>
		private void GrabFocus()
		{
			if (TextEditor.Active && TextEditor.Focused)
			{
				_designer.Focus();
				_designer.BehaviorService.Update();
			}
		}

		/// <summary>
		/// Releases the tooltip form once, and later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				if (_tooltipForm != null)
				{
					_tooltipForm.Dispose();
					_tooltipForm = null;
				}
				_disposed = true;
			}
		}
	}

	internal class TextGlyph : FieldSelectorGlyph
	{
		private readonly DesignTextRenderer.GcDrawingFactory _drawingFactory;

		/// <summary>
		/// Attaches a TextBehavior for input handling. The drawing factory takes its line-breaking
		/// setting and TrueType hinting (Normal when enabled, otherwise None) from the global
		/// configuration.
		/// </summary>
		public TextGlyph(BehaviorService behaviorService, BaseInputFieldDesigner designer) : base(behaviorService, designer)
		{
			Behavior = new TextBehavior(designer);
			IConfigurationManager config = GlobalServices.Instance.EnsureConfigurationManager();
			_drawingFactory = new DesignTextRenderer.GcDrawingFactory(designer.FontsFactory, designer.MetricsProvider, config.GetLineBreaking(), config.IsTrueTypeFontHinting() ? Drawing.Gdi.FontHinting.Normal : Drawing.Gdi.FontHinting.None);
		}

		private BaseInputFieldDesigner ComponentDesigner => base.ComponentDesigner as BaseInputFieldDesigner;

		public override Guid UIContext
		{
			get
			{
				// A bound control that has a parent with a glyph uses the parent glyph's UI
				// context. In every other case the input field text context is used.
				if (ControlIsBound)
				{
					if (ComponentDesigner != null)
					{
						ReportComponentDesigner parent = ComponentDesigner.Parent;
						if (parent != null && parent.ControlGlyph != null)
						{
							return parent.ControlGlyph.UIContext;
						}
					}
				}
				return UIContexts.InputFieldTextUIContext;
			}
		}

		public override void Paint(PaintEventArgs pe)
		{
			GraphicsState state = pe.Graphics.Save();
			try
			{
				if (PaintSelectionOnly(pe))
				{
					RenderSelectionAndBorders(pe);
					return;
				}
				RenderGlyph(pe.Graphics, ComponentDesigner.Style);
				pe.Graphics.Restore(state);
				RenderSelectionAndBorders(pe);
				// After the selection frame, the field selector bitmap is drawn at its bounds when
				// shown. If the inline editor has focus, it is invalidated so it repaints after
				// the glyph.
				if ((ComponentDesigner as IFieldSelectorDesigner).ShowFieldSelector)
				{
					pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);
				}
				if (ComponentDesigner is ITextEditorDesigner { TextEditor: { Focused: true } } textEditorDesigner)
				{
					textEditorDesigner.TextEditor.InvalidateEditor();
				}
			}
			finally
			{
				pe.Graphics.Restore(state);
			}
		}

		private void RenderGlyph(Graphics graphics, IStyle style)
		{
			SolidBrush brush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
			graphics.FillRectangle(brush, ClipBounds);
			// The Value shadow property becomes display text: null becomes "", an empty expression
			// becomes "", and the result is shortened. When the text ends up empty, only the
			// background is painted.
			object shadowProperty = ComponentDesigner.GetShadowProperty("Value");
			string value = shadowProperty?.ToString() ?? string.Empty;
			string text = DesignerHelpers.ShortenDisplayText(DesignerHelpers.IsEmptyExpression((ExpressionInfo)value) ? string.Empty : value);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			ConversionService conversionService = ComponentDesigner.ConversionService;
			float paddingLeft = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
			float paddingTop = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
			float paddingRight = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
			float paddingBottom = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());
			RenderText(graphics, style, text, paddingLeft, paddingTop, paddingRight, paddingBottom);
		}

		/// <summary>
		/// Size comes from the report item's width and height in display units. Horizontal
		/// alignment is parsed case-insensitively from TextAlign, so "left" and "Left" behave the
		/// same. Vertical alignment is always middle, with word wrapping.
		/// </summary>
		private void RenderText(Graphics graphics, IStyle style, string value, float paddingLeft, float paddingTop, float paddingRight, float paddingBottom)
		{
			TextSettings textSettings = new TextSettings
			{
				Height = ComponentDesigner.ConversionService.VerticalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Height),
				Width = ComponentDesigner.ConversionService.HorizontalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Width),
				ForeColor = style.Color.ToColor(),
				FontInfo = DesignerHelpers.CreateFontFrodalteVikStyles(ComponentDesigner),
				HorizontalAlignment = (ComponentAlignment)Enum.Parse(typeof(ComponentAlignment), style.TextAlign, ignoreCase: true),
				VerticalAlignment = ComponentVerticalAlignment.Middle,
				PaddingBottom = paddingBottom,
				PaddingLeft = paddingLeft,
				PaddingRight = paddingRight,
				PaddingTop = paddingTop,
				WrapMode = Drawing.WrapMode.WordWrap,
				Justify = GetTextJustify(style.TextJustify)
			};
			DesignTextRenderer.RenderText(graphics, Bounds, textSettings, value, _drawingFactory);
		}

		/// <summary>
		/// Matching is exact and case-sensitive: "Distribute" and "DistributeAllLines" map
		/// directly, while anything else, including null or "distribute", gives Auto.
		/// </summary>
		private static Drawing.TextJustify GetTextJustify(string value)
		{
			if (value == "Distribute")
			{
				return Drawing.TextJustify.Distribute;
			}
			if (value == "DistributeAllLines")
			{
				return Drawing.TextJustify.DistributeAllLines;
			}
			return Drawing.TextJustify.Auto;
		}
	}
}
