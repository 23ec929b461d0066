/*
 * Provides design-surface support for input-field report items drawn either as a checkbox or as
 * text. Action lists fill the designer's smart panel with shadow properties, general actions and
 * inferred commands, and glyphs paint the item. CheckboxInputDesigner.Initialize registers a
 * CheckBoxActionList and a CheckBoxGlyph with the behavior service; the glyph reads the Checked
 * value, which the designer stores as a custom property on the report item. TextGlyph installs a
 * TextBehavior, and both that behavior and TextActionList reach the inline editor through the
 * designer's ITextEditorDesigner.TextEditor, so key handling and clipboard commands act on the
 * same editor state. Both glyphs convert style padding from twips to display units before drawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	/// <summary>
	/// Supplies the checkbox designer's smart-panel items, handing its report item to the color
	/// action list base.
	/// </summary>
	internal class CheckBoxActionList : GrapeCity.ActiveReports.Design.Win.Internal.ColorActionListBase
	{
		private readonly CheckboxInputDesigner _designer;

		internal CheckBoxActionList(CheckboxInputDesigner designer)
		  : base(designer.ReportItem)
		{
			_designer = designer;
		}

		public override GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection GetSortedActionItems()
		{
			var actionItems = new DesignerActionItemCollection();

			// Only shadow properties that pass IsDesignerProperty for CustomReportItem are
			// offered.
			foreach (PropertyDescriptor property in _designer.ShadowProperties.PropertyDescriptors)
			{
				if (!ReportComponentDesigner.IsDesignerProperty(property, typeof(CustomReportItem)))
					continue;
				// Each property item edits the designer itself when the property's component type
				// is assignable from CustomReportItemDesigner, and edits the report item
				// otherwise, so the value is written to the object that declares it.
				actionItems.Add(new DesignerActionPropertyItem(property,
					property.ComponentType.IsAssignableFrom(typeof(CustomReportItemDesigner))
						? (IComponent)_designer
						: _designer.ReportItem));
			}

			// General actions are added after the property items and InferCommandItems runs last,
			// so the returned list holds properties, then general actions, then inferred command
			// items.
			foreach (DesignerActionItem action in _designer.GetGeneralActionList(this))
				actionItems.Add(action);

			InferCommandItems(this, actionItems);
			return actionItems;
		}
	}

	internal class CheckBoxGlyph : ControlBodyGlyph
	{
		public CheckBoxGlyph(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService behaviorService, BaseInputFieldDesigner designer)
		  : base(behaviorService, designer, null)
		{
		}

		public override void Paint(PaintEventArgs pe)
		{
			// The graphics state is saved before drawing so transforms or clipping set while
			// rendering the check do not carry into the selection and border drawing; the finally
			// block restores it even if rendering throws.
			GraphicsState gstate = pe.Graphics.Save();
			try
			{
				// When PaintSelectionOnly returns true, the background and check are skipped and
				// only the selection and borders are painted.
				if (!PaintSelectionOnly(pe))
				{
					RenderGlyph(pe.Graphics, ComponentDesigner.Style);
					pe.Graphics.Restore(gstate);
				}

				RenderSelectionAndBorders(pe, null);
			}
			finally
			{
				pe.Graphics.Restore(gstate);
			}
		}

		private BaseInputFieldDesigner ComponentDesigner
		{
			get { return base.ComponentDesigner as BaseInputFieldDesigner; }
		}

		/// <summary>
		/// Fills the clip bounds with the designer back color, converts the four style paddings
		/// from twips to display units and passes them to RenderCheck.
		/// </summary>
		private void RenderGlyph(Graphics graphics, IStyle style)
		{
			var backBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
			graphics.FillRectangle(backBrush, ClipBounds);

			var service = ComponentDesigner.ConversionService;
			float leftPadding = service.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
			float topPadding = service.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
			float rightPadding = service.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
			float bottomPadding = service.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());
			RenderCheck(graphics, style, ref leftPadding, ref topPadding, ref rightPadding, ref bottomPadding);
		}

		private void RenderCheck(Graphics graphics, IStyle style, ref float leftPadding, ref float topPadding, ref float rightPadding, ref float bottomPadding)
		{
			// Checked holds an expression, and only its text is parsed here: "True" or "False" in
			// any case gives that value, while any other text, such as a field expression, or a
			// missing property leaves isChecked false, so the check is drawn unchecked.
			var isCheckedStr = ComponentDesigner.GetShadowProperty("Checked")?.ToString();
			bool.TryParse(isCheckedStr, out var isChecked);

			// The check size is the style font size in twips, truncated to an int; a 10pt font
			// gives 10 × 20 = 200 twips.
			float fontSize = style.FontSize.ToTwips();

			// The check is always centered; border widths come from the designer's border styles
			// while NeedBorder is false.
			var checkSettings = new CheckSettings
			{
				CheckAlignment = CheckAlignment.MiddleCenter,
				Color = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension.ToColor(style.Color),
				IsChecked = isChecked,
				BottomWidthBorder = ComponentDesigner.BorderStyles.BottomWidth,
				LeftWidthBorder = ComponentDesigner.BorderStyles.LeftWidth,
				RightWidthBorder = ComponentDesigner.BorderStyles.RightWidth,
				TopWidthBorder = ComponentDesigner.BorderStyles.TopWidth,
				NeedBorder = false,
				CheckSizeTwips = (int)fontSize
			};
			// The renderer receives the item Bounds and the padding values by reference.
			DesignTextRenderer.RenderCheck(graphics, Bounds, checkSettings, ComponentDesigner.ConversionService, ref leftPadding, ref topPadding, ref rightPadding, ref bottomPadding);
		}
	}

	[ToolboxItem(false)]
	[GrapeCity.ActiveReports.Design.Win.Internal.ControlNameAttribute("InputField")]
	internal class CheckboxInputDesigner : BaseInputFieldDesigner
	{
		/// <summary>
		/// These five styles are the only ones StyleProperties reports for the checkbox item.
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
		/// After base initialization, registers the checkbox action list and glyph; the glyph joins
		/// the default adorner and the surface is invalidated so it is drawn.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			ActionLists.Add(new CheckBoxActionList(this));
			_controlGlyph = new CheckBoxGlyph(BehaviorService, this);
			BehaviorService.AddToDefaultAdorner(_controlGlyph);
			BehaviorService.Invalidate();
		}

		[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyInputChecked", "PropertyInputCheckedDescription")]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Category("Data")]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Checked
		{
			get
			{
				// Stored as the custom property "Checked"; when it is absent the expression
				// "False" is returned, which the glyph reads as unchecked.
				return ReportItem.GetCustomPropertyAsExpression("Checked", "False");
			}
			set
			{
				ReportItem.SetCustomProperty("Checked", value);
			}
		}

		[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyCheckStyle", "PropertyCheckStyleDescription")]
		[DefaultValue(GrapeCity.ActiveReports.Rendering.Components.CheckStyle.Check)]
		[LocalizedCategory("ExportedPdf")]
		public GrapeCity.ActiveReports.Rendering.Components.CheckStyle CheckStyle
		{
			get
			{
				// Check is passed as the fallback value, matching the DefaultValue attribute; the
				// setter writes the enum name as text.
				return ReportItem.GetCustomPropertyAsEnum("CheckStyle", GrapeCity.ActiveReports.Rendering.Components.CheckStyle.Check);
			}
			set
			{
				ReportItem.SetCustomProperty("CheckStyle", value.ToString());
			}
		}

		[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyInputCheckSize", "PropertyInputCheckSizeDescription")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.Win.Internal.BaseStyleConverter<FontSizeExpressionInfoConverter>))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ExpressionInfoTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Appearance")]
		[DefaultValue("10pt")]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FontSize
		{
			get
			{
				return ReportItem.Style.FontSize;
			}
			set
			{
				ReportItem.Style.FontSize = value;
			}
		}

		public override Styles[] StyleProperties
		{
			get
			{
				return StylesArray;
			}
		}
	}

	/// <summary>
	/// Provides the smart-panel items and the cut, copy, paste, delete and select-all handlers for
	/// text input fields, all acting on the designer's inline editor.
	/// </summary>
	internal class TextActionList : GrapeCity.ActiveReports.Design.Win.Internal.TextFormattingDesigner
	{
		/// <summary>
		/// These ids are matched in JustifyCommandStatusCheck to decide each justify command's
		/// status.
		/// </summary>
		private const int JustifyCenterCommand = 71;
		private const int JustifyLeftCommand = 73;
		private const int JustifyRightCommand = 74;
		private const int JustifyDistributeCommand = 30;

		private readonly BaseTextInputFieldDesigner _designer;
		private readonly Type _componentType;

		/// <summary>
		/// Resolved on every access; it is null when the designer does not implement
		/// ITextEditorDesigner.
		/// </summary>
		private TextEditorController TextEditor => (_designer as ITextEditorDesigner)?.TextEditor;

		public TextActionList(BaseTextInputFieldDesigner designer, Type componentType)
		  : base(designer.ReportItem)
		{
			_designer = designer;
			_componentType = componentType;

			// The check follows the base constructor call, so the base has already received the
			// report item by the time it throws.
			if (designer.ReportItem == null)
				throw new ArgumentException("component");
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
		private CommandStatus OnDelete(ICollection selection, out ICollection updatedSelection)
		{
			updatedSelection = null;
			// Delete reaches the editor only when it is both active and focused; either way the
			// command returns NoError.
			if (TextEditor.Active && TextEditor.Focused)
			{
				TextEditor.DeleteSelection();
				return CommandStatus.NoError;
			}
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
		private CommandStatus OnCopy(ICollection selection, out ICollection updatedSelection)
		{
			updatedSelection = null;
			// Copy and cut need an active editor with selected text, but not focus, unlike delete
			// and select all.
			if (TextEditor.Active && TextEditor.Editor.SelectedText.Length > 0)
			{
				TextEditor.Editor.Copy();
				return CommandStatus.NoError;
			}
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
		private CommandStatus OnCut(ICollection selection, out ICollection updatedSelection)
		{
			updatedSelection = null;
			if (TextEditor.Active && TextEditor.Editor.SelectedText.Length > 0)
			{
				TextEditor.Editor.Cut();
				return CommandStatus.NoError;
			}
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
		private CommandStatus OnPaste(ICollection selection, out ICollection updatedSelection)
		{
			updatedSelection = null;
			// Paste needs only an active editor here; whether it is offered at all is decided by
			// UpdatePasteStatus, which also requires focus.
			if (!TextEditor.Active)
				return CommandStatus.NoError;
			TextEditor.Editor.Paste();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 31)]
		private CommandStatus OnSelectAll(ICollection selection, out ICollection updatedSelection)
		{
			updatedSelection = null;
			if (TextEditor.Active && TextEditor.Focused)
				TextEditor.Editor.SelectAll();
			return CommandStatus.NoError;
		}

		public override GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection GetSortedActionItems()
		{
			// The three category headers are added before any property item.
			var actionItems = new DesignerActionItemCollection
			{
				new DesignerActionHeaderItem("Appearance"),
				new DesignerActionHeaderItem("Data"),
				new DesignerActionHeaderItem("International")
			};
			foreach (PropertyDescriptor property in _designer.ShadowProperties.PropertyDescriptors)
			{
				// A property is kept when it is a designer property for either the given component
				// type or CustomReportItem.
				if (!ReportComponentDesigner.IsDesignerProperty(property, _componentType) && !ReportComponentDesigner.IsDesignerProperty(property, typeof(CustomReportItem)))
					continue;
				DesignerActionItemCollection by = actionItems;
				PropertyDescriptor cr = property;
				// The designer is the target only when the component type is exactly
				// BaseTextInputFieldDesigner, an equality test rather than the assignability test
				// used for checkboxes, so a property declared on a derived designer edits the
				// report item.
				DesignerActionPropertyItem designerActionPropertyItem = new DesignerActionPropertyItem(cr,
				   property.ComponentType == typeof(BaseTextInputFieldDesigner)
						? (IComponent)_designer
						: _designer.ReportItem);
				by.Add(designerActionPropertyItem);
			}
			foreach (DesignerActionItem action in _designer.GetGeneralActionList(this))
				actionItems.Add(action);
			InferCommandItems(this, actionItems);
			return actionItems;
		}

		private CommandState UpdateCopyCutStatus(int command)
		{
			// Copy and cut are enabled when the editor is active and its selection length is above
			// zero.
			bool cr = TextEditor.Active && TextEditor.Editor.SelectionLength > 0;
			return new CommandState(true, cr, false);
		}

		private CommandState UpdateDeleteStatus(int command)
		{
			bool flag = TextEditor.Active && TextEditor.Focused;
			return new CommandState(true, flag, false);
		}

		/// <summary>
		/// Paste is enabled only for an active, focused editor when the clipboard holds at least
		/// one format the editor can paste.
		/// </summary>
		private CommandState UpdatePasteStatus(int command)
		{
			bool flag = false;
			if (TextEditor.Active && TextEditor.Focused)
			{
				IDataObject dataObject;
				if ((dataObject = Clipboard.GetDataObject()) != null)
				{
					var formats = dataObject.GetFormats();
					if (formats != null)
					{
						try
						{
							// A Win32Exception raised while testing formats is caught and paste
							// stays disabled.
							if (formats.Any(cd => TextEditor.Editor.CanPaste(DataFormats.GetFormat(cd))))
								flag = true;
						}
						catch (Win32Exception)
						{
						}
					}
				}
			}

			return new CommandState(true, flag, false);
		}

		/// <summary>
		/// Works out enabled and pressed states for the justify commands from the current
		/// alignment.
		/// </summary>
		protected override CommandState JustifyCommandStatusCheck(int command)
		{
			bool flag = true;
			var alignment = GetAlignment();
			bool cr = false;
			// For example, JustifyLeftCommand with Left alignment gives enabled and pressed;
			// JustifyDistributeCommand is disabled; an unlisted command stays enabled and
			// unpressed.
			switch (command)
			{
				case JustifyLeftCommand:
					cr = alignment == GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentAlignment.Left;
					break;
				case JustifyRightCommand:
					cr = alignment == GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentAlignment.Right;
					break;
				case JustifyCenterCommand:
					cr = alignment == GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentAlignment.Center;
					break;
				case JustifyDistributeCommand:
					flag = false;
					break;
			}
			return new CommandState(true, flag, cr);
		}
	}

	/// <summary>
	/// Routes mouse and keyboard input on a text glyph between the field selector, the designer and
	/// the inline editor.
	/// </summary>
	internal class TextBehavior : FieldSelectorBehavior, System.IDisposable
	{
		/// <summary>
		/// These keys, and any key pressed with Control as the only modifier, go to the base
		/// behavior instead of opening the editor.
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
		private GrapeCity.ActiveReports.Design.Controls.TooltipForm _tooltipForm;
		private bool _disposed;

		public TextBehavior(ReportItemDesigner designer)
		  : base(designer)
		{
			// With no designer or component, _designer is left null.
			if (designer == null || designer.Component == null)
				return;
			_designer = designer;
		}

		public override Cursor Cursor
		{
			get
			{
				// The default arrow is shown while the editor is active and focused; the base
				// cursor is shown otherwise.
				return !TextEditor.Active || !TextEditor.Focused ? base.Cursor : Cursors.Default;
			}
		}

		private TextEditorController TextEditor
		{
			get { return (_designer as ITextEditorDesigner)?.TextEditor; }
		}

		public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
		{
			var textGlyph = g as TextGlyph;
			// A left double-click on a shown field selector icon falls through to the base
			// behavior unchanged.
			if (textGlyph == null || !textGlyph.FieldSelectorBounds.Contains(mouseLoc) ||
			  (button != MouseButtons.Left || !((IFieldSelectorDesigner)_designer).ShowFieldSelector))
			{
				if (button != MouseButtons.Right)
				{
					// Any other non-right double-click inside the glyph of a focused, selected
					// item hides the field selector, activates the editor and sends the click
					// again so it lands in the editor.
					if (_designer.Focused && _designer.IsComponentSelected && g.Bounds.Contains(mouseLoc))
					{
						((IFieldSelectorDesigner)_designer).ShowFieldSelector = false;
						TextEditor.ActivateEditor(false);
						GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ReSendInput(button, mouseLoc);
					}
				}
			}
			return base.OnMouseDoubleClick(g, button, mouseLoc);
		}

		public override void OnKeyDown(Glyph g, KeyEventArgs e)
		{
			// The modifier test is an exact match, so Ctrl+Shift with a key does not count as a
			// Control combination.
			if (PassthroughKeys.Contains(e.KeyCode) || e.Modifiers == Keys.Control)
			{
				base.OnKeyDown(g, e);
			}
			else
			{
				// When the editor is already active or focused, the key is left to the editor and
				// is not handled here.
				if (TextEditor.Active || TextEditor.Focused)
					return;

				((IFieldSelectorDesigner)_designer).ShowFieldSelector = false;
				TextEditor.ActivateEditor(true);

				// Return and F2 only open the editor; any other key is sent again so the typed
				// character reaches the editor just activated.
				if (e.KeyCode != Keys.Return && e.KeyCode != Keys.F2)
				  GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ReSendInput(e);
				e.Handled = true;
			}
		}

		internal override void OnBeginDrag(Glyph g, EventArgs e)
		{
			GrabFocus();
			base.OnBeginDrag(g, e);
		}

		internal override void OnMouseSizeCapture(Glyph g, GrapeCity.ActiveReports.Design.Win.Internal.SizeMoveEventArgs pea)
		{
			GrabFocus();
			base.OnMouseSizeCapture(g, pea);
		}

		/// <summary>
		/// Before a drag or resize begins, focus moves from an active, focused editor back to the
		/// designer and the behavior service is updated.
		/// </summary>
		private void GrabFocus()
		{
			if (!TextEditor.Active || !TextEditor.Focused)
				return;
			_designer.Focus();
			_designer.BehaviorService.Update();
		}

		/// <summary>
		/// _disposed makes repeated calls do nothing after the first.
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
	}

	/// <summary>
	/// Paints a text input field's value, its selection and its field selector icon, and gives it a
	/// TextBehavior for input.
	/// </summary>
	internal class TextGlyph : FieldSelectorGlyph
	{
		private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignTextRenderer.GcDrawingFactory _drawingFactory;

		public TextGlyph(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService behaviorService, BaseInputFieldDesigner designer)
		  : base(behaviorService, designer)
		{
			Behavior = new TextBehavior(designer);
			// The drawing factory is built once per glyph; line breaking and font hinting come
			// from the configuration, with TrueType hinting only when it is enabled there.
			var configuration = GrapeCity.ActiveReports.Design.Tools.GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance, null);
			_drawingFactory = new DesignTextRenderer.GcDrawingFactory(designer.FontsFactory, 
				designer.MetricsProvider, GrapeCity.ActiveReports.Configuration.SettingsExtensions.GetLineBreaking(configuration),
				GrapeCity.ActiveReports.Configuration.SettingsExtensions.IsTrueTypeFontHinting(configuration)
					? GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting.TrueType
					: GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting.Default);
		}

		private BaseInputFieldDesigner ComponentDesigner => base.ComponentDesigner as BaseInputFieldDesigner;

		public override Guid UIContext
		{
			get
			{
				// A bound item whose parent has a control glyph takes the parent's UI context;
				// otherwise it uses the input field text context.
				if (ControlIsBound && ComponentDesigner != null && ComponentDesigner.Parent?.ControlGlyph != null)
					return ComponentDesigner.Parent.ControlGlyph.UIContext;
				return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.InputFieldTextUIContext;
			}
		}

		public override void Paint(PaintEventArgs pe)
		{
			GraphicsState gstate = pe.Graphics.Save();
			try
			{
				if (!PaintSelectionOnly(pe))
				{
					RenderGlyph(pe.Graphics, ComponentDesigner.Style);
					pe.Graphics.Restore(gstate);
				}

				RenderSelectionAndBorders(pe, null);

				// The field selector icon is drawn after the selection and borders so it sits on
				// top of them.
				if (ComponentDesigner is IFieldSelectorDesigner fieldSelector && fieldSelector.ShowFieldSelector)
					pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);

				// A focused editor is invalidated so it repaints over the freshly drawn glyph.
				if (ComponentDesigner is ITextEditorDesigner textEditorDesigner && textEditorDesigner.TextEditor.Focused)
				{
					textEditorDesigner.TextEditor.InvalidateEditor();
				}
			}
			finally
			{
				pe.Graphics.Restore(gstate);
			}
		}
		private void RenderGlyph(Graphics graphics, IStyle style)
		{
			var backBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
			graphics.FillRectangle(backBrush, ClipBounds);
			// A null Value becomes an empty string, and an empty expression also yields empty
			// text, in which case only the background is drawn.
			var valueStr = (ComponentDesigner.GetShadowProperty("Value") as object)?.ToString() ?? string.Empty;
			var cleanStr =
				GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ShortenDisplayText(
				  GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsEmptyExpression((GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)valueStr)
				  ? string.Empty
				  : valueStr);

			if (string.IsNullOrEmpty(cleanStr))
				return;

			var service = ComponentDesigner.ConversionService;
			float leftPadding = service.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
			float topPadding = service.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
			float rightPadding = service.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
			float bottomPadding = service.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());
			RenderText(graphics, style, cleanStr, leftPadding, topPadding, rightPadding, bottomPadding);
		}
		private void RenderText(Graphics graphics, IStyle style, string textValue, float leftPadding, float topPadding, float rightPadding, float bottomPadding)
		{
			var settings = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TextSettings
			{
				Height = ComponentDesigner.ConversionService.VerticalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Height),
				Width = ComponentDesigner.ConversionService.HorizontalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Width),
				ForeColor = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension.ToColor(style.Color),
				FontInfo = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.CreateFontFrodalteVikStyles(ComponentDesigner),
				HorizontalAlignment = (GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentAlignment)Enum.Parse(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentAlignment), style.TextAlign, true),
				VerticalAlignment = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentVerticalAlignment.Middle,
				PaddingBottom = bottomPadding,
				PaddingLeft = leftPadding,
				PaddingRight = rightPadding,
				PaddingTop = topPadding,
				WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap,
				Justify = GetTextJustify(style.TextJustify)
			};
			DesignTextRenderer.RenderText(graphics, Bounds, settings, textValue, _drawingFactory);
		}

		private static GrapeCity.ActiveReports.Drawing.TextJustify GetTextJustify(string value)
		{
			// Only "Distribute" and "DistributeAllLines" map to their own modes; any other value,
			// null included, gives Auto.
			return value switch
			{
				"Distribute" => GrapeCity.ActiveReports.Drawing.TextJustify.Distribute,
				"DistributeAllLines" => GrapeCity.ActiveReports.Drawing.TextJustify.DistributeAllLines,
				_ => GrapeCity.ActiveReports.Drawing.TextJustify.Auto,
			};
		}
	}
}
