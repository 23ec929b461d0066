/*
 * Handles the text-formatting commands of a report designer: font name, size, bold, italic,
 * underline, and horizontal and vertical alignment. For each command it either reports the current
 * value or on/off state, or writes a new value to the component. Each handler is bound by a
 * UICommand attribute to a command set, a command id and the name of a status-check method, which
 * decides whether the command applies and whether it shows as checked. Font edits never change the
 * existing font object; a new IFont is built from the old parts with one part replaced and stored
 * as the whole Font property. With several report items selected, the bold, italic and underline
 * handlers share a FontStyleChanged flag and a FontStyleResult through each item designer's
 * IFontStyleDesigner, so every item gets the same decision.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Base for designers whose components carry Font, TextDecoration, TextAlign and VerticalAlign
	/// style properties; subclasses may override any handler or check, since all are virtual.
	/// </summary>
	internal abstract class FontCommandDesigner : ColorActionList
	{
		/// <summary>
		/// Command-set identifiers used in the UICommand attributes; a command is found by the pair
		/// of set and id, so both must match.
		/// </summary>
		private const string TextAttributesCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
		private const string StandardCommandSet2010 = "A51EA1B2-0EC5-4D5C-ABEE-4934F4A1BFDA";

		/// <summary>
		/// Ids within those sets; JustifyGeneralCommandId is the only one registered under
		/// StandardCommandSet2010, and the others are all under TextAttributesCommandSet.
		/// </summary>
		private const int FontNameCommandId = 18;
		private const int FontSizeCommandId = 19;
		private const int JustifyGeneralCommandId = 30;
		private const int BoldCommandId = 52;
		private const int ItalicCommandId = 70;
		private const int JustifyCenterCommandId = 71;
		private const int JustifyLeftCommandId = 73;
		private const int JustifyRightCommandId = 74;
		private const int UnderlineCommandId = 77;
		private const int JustifyTopCommandId = 2057;
		private const int JustifyMiddleCommandId = 2058;
		private const int JustifyBottomCommandId = 2059;

		/// <summary>
		/// Property names passed to ContainsProperty, GetComponentProperty and
		/// SetComponentProperty; a name the component lacks makes the matching status check return
		/// the fixed (true, false, false) state.
		/// </summary>
		private const string FontProperty = "Font";
		private const string TextDecorationProperty = "TextDecoration";
		private const string AlignProperty = "TextAlign";
		private const string VerticalAlignProperty = "VerticalAlign";

		protected FontCommandDesigner(IComponent component) : base(component) { }

		[UICommand(TextAttributesCommandSet, FontSizeCommandId, "GenericStatusCheck")]
		protected virtual CommandStatus OnFontSize(ICollection inParams, out ICollection outParams)
		{
			// The out parameter must be set on every path, including the early returns below.
			outParams = null;

			if (!ContainsProperty(FontProperty))
				return CommandStatus.NoError;

			IFont font = (IFont)GetComponentProperty(FontProperty);

			if (font == null)
				return CommandStatus.UnsupportedCommand;

			// When the size is inherited, the stored value says nothing useful, so the value
			// computed through the property descriptor is shown instead.
			IFont inheritedFont = null;
			if(font.FontSize.IsInheritedValue())
				inheritedFont = (IFont)TypeDescriptor.GetProperties(Component)[FontProperty].GetComputedValue(Component);

			// A null inParams is a query: the current size is returned as text in points rather
			// than set.
			if(inParams == null)
			{
				ExpressionInfo info = inheritedFont != null ? inheritedFont.FontSize : font.FontSize;
				// The size expression is evaluated as a length and converted to points, so a
				// stored "12pt" and its equivalent in other units report the same number.
				string size = info == null ? string.Empty : Evaluator.EvaluateAsLength(info).ToPoints().ToString(); 
				outParams = ReportDesignerCommandHandler.StringToOutputParams(size);
			}
			else
			{
				// User input is checked by FontCatalog.ValidateSize; an empty result, like an
				// unchanged size, ends the command without touching the component.
				string fontSize = FontCatalog.ValidateSize(ReportDesignerCommandHandler.InputParamsToString(inParams));
				var sizeInfo = string.IsNullOrEmpty(fontSize) ? null : ExpressionInfo.FromString(fontSize);
				if(sizeInfo == null || sizeInfo.Equals(font.FontSize))
					return CommandStatus.NoError;

				// Only the size is replaced; style, family and weight are carried over from the
				// current font.
				font = CreateFont(font.FontStyle, font.FontFamily, sizeInfo, font.FontWeight);
				SetComponentProperty(FontProperty, font);
			}

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, FontNameCommandId, "GenericStatusCheck")]
		protected virtual CommandStatus OnFontName(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			if (!ContainsProperty(FontProperty))
				return CommandStatus.NoError;

			IFont font = (IFont)GetComponentProperty(FontProperty);

			if (font == null)
				return CommandStatus.UnsupportedCommand;

			IFont inheritedFont = null;
			if(font.FontFamily.IsInheritedValue())
				inheritedFont = (IFont)TypeDescriptor.GetProperties(Component)[FontProperty].GetComputedValue(Component);

			// Query mode mirrors OnFontSize, reporting the computed family when the stored one is
			// inherited.
			if(inParams == null)
			{
				ExpressionInfo info = inheritedFont != null ? inheritedFont.FontFamily : font.FontFamily;
				outParams = ReportDesignerCommandHandler.StringToOutputParams(Evaluator.EvaluateAsString(info));
			}
			else
			{
				var fontFamily = ExpressionInfo.FromString(ReportDesignerCommandHandler.InputParamsToString(inParams));
				// Setting the same family again is skipped, so no property change is raised for a
				// no-op.
				if (font.FontFamily != null && font.FontFamily.Equals(fontFamily))
					return CommandStatus.NoError;

				font = CreateFont(font.FontStyle, fontFamily, font.FontSize, font.FontWeight);
				SetComponentProperty(FontProperty, font);
			}

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, BoldCommandId, "BoldCommandStatusCheck")]
		protected virtual CommandStatus OnBold(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			IFont font = (IFont)GetComponentProperty(FontProperty);

			if (font == null)
				return CommandStatus.UnsupportedCommand;

			string fontWeight;
			string oldWeight = Evaluator.EvaluateAsString(font.FontWeight);
			// A non-empty selection decides the new weight from all selected items; with nothing
			// selected the component's own weight is simply toggled.
			var selectedElements = GetSelectedElements().ToList();
			if (selectedElements.Any())
			{
				// IsBold returns true when at least one item is not "Bold": selecting one bold and
				// one normal item makes both bold, while two bold items become "Normal".
				fontWeight = IsBold(selectedElements, Evaluator, "Bold") ? "Bold" : "Normal";
			}
			else
			{
				fontWeight = DesignerUtilities.IsBold(oldWeight) ? "Normal" : "Bold";
			}

			// The weight is compared as evaluated text, so the font is rebuilt only when the
			// chosen weight differs.
			if (oldWeight != fontWeight)
			{
				font = CreateFont(font.FontStyle, font.FontFamily, font.FontSize, ExpressionInfo.FromString(fontWeight));
				SetComponentProperty(FontProperty, font);
			}

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, ItalicCommandId, "ItalicCommandStatusCheck")]
		protected virtual CommandStatus OnItalic(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			IFont font = (IFont)GetComponentProperty(FontProperty);

			if (font == null)
				return CommandStatus.UnsupportedCommand;

			string fontStyle;
			string oldStyle = Evaluator.EvaluateAsString(font.FontStyle);
			var selectedElements = GetSelectedElements().ToList();
			// Unlike OnBold, the shared multi-item decision is used only for more than one
			// selected item; a single item toggles from its own style.
			if (selectedElements != null && selectedElements.Count() > 1)
			{
				// If any selected item is not "Italic" all become italic; if every one is italic
				// they return to "Normal".
				fontStyle = IsItalic(selectedElements, Evaluator, "Italic") ? "Italic" : "Normal";
			}
			else
			{
				fontStyle = IsItalic(oldStyle) ? "Normal" : "Italic";
			}

			if (oldStyle != fontStyle)
			{
				font = CreateFont(ExpressionInfo.FromString(fontStyle), font.FontFamily, font.FontSize, font.FontWeight);
				SetComponentProperty(FontProperty, font);
			}

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, UnderlineCommandId, "UnderlineCommandStatusCheck")]
		protected virtual CommandStatus OnUnderline(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			string newDecoration;
			var selectedElements = GetSelectedElements().ToList();
			// The decoration is read from this component even in the multi-item case, where it is
			// used only when one or no item is selected.
			string textDecoration = Evaluator.EvaluateAsString((ExpressionInfo)GetComponentProperty(TextDecorationProperty));
			if (selectedElements != null && selectedElements.Count() > 1)
			{
				// Same rule as bold and italic: any item not underlined makes all "Underline",
				// otherwise all become "None".
				newDecoration = IsUnderline(selectedElements, Evaluator, "Underline") ? "Underline" : "None";
			}
			else
			{
				newDecoration = IsUnderline(textDecoration) ? "None" : "Underline";
			}

			// The decoration is written even when it equals the current value.
			SetComponentProperty(TextDecorationProperty, ExpressionInfo.FromString(newDecoration));

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, JustifyLeftCommandId, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyLeft(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			// SetAlignment toggles: choosing the alignment already set resets it to General.
			SetAlignment(ComponentAlignment.Left);

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, JustifyCenterCommandId, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyCenter(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			SetAlignment(ComponentAlignment.Center);

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, JustifyRightCommandId, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyRight(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			SetAlignment(ComponentAlignment.Right);

			return CommandStatus.NoError;
		}

		[UICommand(StandardCommandSet2010, JustifyGeneralCommandId, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyGeneral(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			SetAlignment(ComponentAlignment.Justify);

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, JustifyTopCommandId, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyTop(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			// Vertical alignment does not toggle; choosing the current value writes it again.
			SetVerticalAlignment(ComponentVerticalAlignment.Top);

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, JustifyMiddleCommandId, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyMiddle(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			SetVerticalAlignment(ComponentVerticalAlignment.Middle);

			return CommandStatus.NoError;
		}

		[UICommand(TextAttributesCommandSet, JustifyBottomCommandId, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyBottom(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			SetVerticalAlignment(ComponentVerticalAlignment.Bottom);

			return CommandStatus.NoError;
		}

		protected virtual CommandState GenericStatusCheck(int nCmdId)
		{
			string property = null;
			switch (nCmdId)
			{
				case FontNameCommandId:
				case FontSizeCommandId:
					property = FontProperty;
					break;
			}

			// With no matching case the property stays null and ContainsProperty decides alone;
			// for font name and size on a component with a Font property the state is
			// CommandState(false), otherwise the base check is used.
			return !ContainsProperty(property) ? base.GenericStatusCheck(nCmdId) : new CommandState(false);
		}

		protected virtual CommandState BoldCommandStatusCheck(int nCmdId)
		{
			if (!ContainsProperty(FontProperty))
				return new CommandState(true, false, false);

			IFont font = (IFont)GetComponentProperty(FontProperty);
			// The button shows as checked only when a font exists and its evaluated weight counts
			// as bold.
			return new CommandState(font != null && DesignerUtilities.IsBold(Evaluator.EvaluateAsString(font.FontWeight)));
		}

		protected virtual CommandState ItalicCommandStatusCheck(int nCmdId)
		{
			if (!ContainsProperty(FontProperty))
				return new CommandState(true, false, false);

			IFont font = (IFont)GetComponentProperty(FontProperty);
			return new CommandState(font != null && IsItalic(font));
		}

		protected virtual CommandState UnderlineCommandStatusCheck(int nCmdId)
		{
			if (!ContainsProperty(TextDecorationProperty))
				return new CommandState(true, false, false);

			// Checked when this component's evaluated TextDecoration equals "underline", ignoring
			// case.
			return new CommandState(IsUnderline());
		}

		protected virtual CommandState JustifyCommandStatusCheck(int nCmdId)
		{
			if (!ContainsProperty(AlignProperty))
				return new CommandState(true, false, false);

			// Each justify button is checked only when the current alignment matches its own id;
			// General leaves all four unchecked.
			var alignment = GetAlignment();
			bool result = false;
			switch (nCmdId)
			{
				case JustifyLeftCommandId:
					result = alignment == ComponentAlignment.Left;
					break;
				case JustifyRightCommandId:
					result = alignment == ComponentAlignment.Right;
					break;
				case JustifyCenterCommandId:
					result = alignment == ComponentAlignment.Center;
					break;
				case JustifyGeneralCommandId:
					result = alignment == ComponentAlignment.Justify;
					break;
			}

			return new CommandState(result);
		}

		protected virtual CommandState JustifyVerticalCommandStatusCheck(int nCmdId)
		{
			if(!ContainsProperty(VerticalAlignProperty))
				return new CommandState(true, false, false);

			// GetVerticalAlignment falls back to Top, so Top shows checked when the stored value
			// is not recognised.
			ComponentVerticalAlignment alignment = GetVerticalAlignment();
			bool result = false;

			switch (nCmdId)
			{
				case JustifyTopCommandId:
					result = alignment == ComponentVerticalAlignment.Top;
					break;
				case JustifyMiddleCommandId:
					result = alignment == ComponentVerticalAlignment.Middle;
					break;
				case JustifyBottomCommandId:
					result = alignment == ComponentVerticalAlignment.Bottom;
					break;
			}

			return new CommandState(result);
		}

		/// <summary>
		/// Returns true when the new weight should be bold. The value is computed only when the
		/// shared flags allow it; otherwise the result stored by an earlier run over the same
		/// selection is reused, so every item ends up with the same weight.
		/// </summary>
		private bool IsBold(IList<ReportItem> items, ExpressionEvaluatorHelper evaluator, string fontWeightBold)
		{
			bool result;
			// If this runs on each of three selected items A, B and C in turn with all flags null,
			// A finds no false flag, resets all three to false, computes and stores the result,
			// then marks itself true. B and C then see a false flag, reuse the stored result and
			// mark themselves true. Once all are true, the next command computes a fresh result.
			bool fontStyleExists = AllSelectedElementsChangedFontStyle(items);
			if (fontStyleExists)
			{
				result = items.Any(item => evaluator.EvaluateAsString(item.Style.FontWeight) != fontWeightBold);
				SetFontStyleResult(items, result);
			}
			else
			{
				result = GetFontStyleResult();
			}
			SetFontStyleChangedState();
			return result;
		}

		private IDesignerHost Host
		{
			get { return GetService(typeof(IDesignerHost)) as IDesignerHost; }
		}

		/// <summary>
		/// Collects the report items a formatting command acts on; a grid row or column adds all
		/// its report items, text items and custom report items are added as they are, and other
		/// components are skipped. Without a selection service the list is empty.
		/// </summary>
		private IEnumerable<ReportItem> GetSelectedElements()
		{
			var elements = new List<ReportItem>();
			ISelectionService selService = GetService(typeof(ISelectionService)) as ISelectionService;
			if (selService != null)
			{
				foreach (var item in selService.GetSelectedComponents())
				{
					var gridRowColumn = item as GridRowColumn;
					if (gridRowColumn != null)
					{
						elements.AddRange(gridRowColumn.GetReportItems());
					}
					else if (item is TextItem)
					{
						elements.Add((ReportItem)item);
					}
					else if (item is CustomReportItem)
					{
						elements.Add((ReportItem)item);
					}
				}
			}
			return elements;
		}

		/// <summary>
		/// Marks this component's designer as having applied the current shared decision; it runs
		/// at the end of every IsBold, IsItalic and IsUnderline call.
		/// </summary>
		protected virtual void SetFontStyleChangedState()
		{
			var editorService = Host.GetDesigner(Component) as IFontStyleDesigner;
			if (editorService != null)
			{
				editorService.FontStyleChanged = true;
			}
		}

		/// <summary>
		/// Stores the same decision on the designer of every selected item that implements
		/// IFontStyleDesigner, so later items in the same round can read it.
		/// </summary>
		private void SetFontStyleResult(IList<ReportItem> items, bool value)
		{
			var fontStyleResult = value;
			CollectionHelper.ForEach(items.Select(c => Host.GetDesigner(c)).OfType<IFontStyleDesigner>(), d => d.FontStyleResult = fontStyleResult);
		}

		protected virtual bool GetFontStyleResult()
		{
			var editorService = Host.GetDesigner(Component) as IFontStyleDesigner;
			return editorService != null && editorService.FontStyleResult;
		}

		/// <summary>
		/// Returns false, changing nothing, while any designer still has a false flag, meaning a
		/// round is in progress. Otherwise a new round starts: all flags are reset to false and
		/// true is returned. Null flags count as ready.
		/// </summary>
		private bool AllSelectedElementsChangedFontStyle(IList<ReportItem> items)
		{
			var listOfFontStyleDesigner = items.Select(c => Host.GetDesigner(c)).OfType<IFontStyleDesigner>().ToList();
			if (listOfFontStyleDesigner.Any(d => d.FontStyleChanged != null && d.FontStyleChanged != true))
			{
				return false;
			}
			else
			{
				listOfFontStyleDesigner.ForEach(f => f.FontStyleChanged = false);
			}
			return true;
		}

		/// <summary>
		/// Case-insensitive, culture-invariant comparison, so "Underline" and "UNDERLINE" both
		/// match.
		/// </summary>
		private bool IsUnderline(string value)
		{
			return string.Compare(value, "underline", true, CultureInfo.InvariantCulture) == 0;
		}

		protected virtual bool IsUnderline()
		{
			var info = GetComponentProperty(TextDecorationProperty) as ExpressionInfo;
			return IsUnderline(Evaluator.EvaluateAsString(info));
		}

		private bool IsUnderline(IList<ReportItem> items, ExpressionEvaluatorHelper evaluator, string fontDecoratorUnderline)
		{
			bool result = false;
			bool fontStyleExists = AllSelectedElementsChangedFontStyle(items);
			if (fontStyleExists)
			{
				// Uses the computed TextDecoration, so an inherited underline counts; an item type
				// without that property raises ArgumentException.
				Func<ReportItem, object> getFontStyle = itemValue =>
				{
					var descriptor = TypeDescriptor.GetProperties(itemValue)[TextDecorationProperty];
					if (descriptor == null)
						throw new ArgumentException(TextDecorationProperty);
					return descriptor.GetComputedValue(itemValue);
				};
				foreach (ReportItem item in items)
				{
					// One item whose decoration differs from the requested one is enough to make
					// the result true.
					if (string.Compare(evaluator.EvaluateAsString(getFontStyle(item) as ExpressionInfo), fontDecoratorUnderline, true, CultureInfo.InvariantCulture) != 0)
					{
						result = true;
						break;
					}
				}
				SetFontStyleResult(items, result);
			}
			else
			{
				result = GetFontStyleResult();
			}

			SetFontStyleChangedState();

			return result;
		}

		private bool IsItalic(string value)
		{
			return string.Compare(value, "italic", true, CultureInfo.InvariantCulture) == 0;
		}

		private bool IsItalic(IFont value)
		{
			return IsItalic(Evaluator.EvaluateAsString(value.FontStyle));
		}

		private bool IsItalic(IList<ReportItem> items, ExpressionEvaluatorHelper evaluator, string fontStyleItalic)
		{
			bool result;
			bool fontStyleExists = AllSelectedElementsChangedFontStyle(items);
			if (fontStyleExists)
			{
				result = items.Any(item => (evaluator.EvaluateAsString(item.Style.FontStyle) != fontStyleItalic));
				SetFontStyleResult(items, result);
			}
			else
			{
				result = GetFontStyleResult();
			}
			SetFontStyleChangedState();
			return result;
		}

		/// <summary>
		/// Holds a font whose parts may be null. When merged with another IFont, each null part is
		/// filled from that font, and a complete FontDesigner is returned.
		/// </summary>
		private class FontDefinition : IFont, IMergeable
		{
			public ExpressionInfo FontStyle { get; private set; }
			public ExpressionInfo FontFamily { get; private set; }
			public ExpressionInfo FontSize { get; private set; }
			public ExpressionInfo FontWeight { get; private set; }

			public FontDefinition(ExpressionInfo fontStyle, ExpressionInfo fontFamily, ExpressionInfo fontSize, ExpressionInfo fontWeight)
			{
				FontStyle = fontStyle;
				FontFamily = fontFamily;
				FontSize = fontSize;
				FontWeight = fontWeight;
			}

			object IMergeable.Merge(object value)
			{
				var other = (IFont)value;
				return new FontDesigner(FontStyle ?? other.FontStyle, FontFamily ?? other.FontFamily, FontSize ?? other.FontSize, FontWeight ?? other.FontWeight);
			}
		}

		/// <summary>
		/// A complete FontDesigner is built only when all four parts are non-null; otherwise a
		/// partial FontDefinition is returned. For example, a null style with family, size and
		/// weight set gives a FontDefinition, which takes its style from the other font when
		/// merged.
		/// </summary>
		private IFont CreateFont(ExpressionInfo fontStyle, ExpressionInfo fontFamily, ExpressionInfo fontSize, ExpressionInfo fontWeight)
		{
			return fontStyle != null && fontFamily != null && fontSize != null && fontWeight != null ? (IFont)new FontDesigner(fontStyle, fontFamily, fontSize, fontWeight) : new FontDefinition(fontStyle, fontFamily, fontSize, fontWeight);
		}

		protected virtual void SetAlignment(ComponentAlignment alignment)
		{
			// Choosing Left on text already aligned Left stores "General" instead.
			if (GetAlignment() == alignment)
				alignment = ComponentAlignment.General;
			// The enum name is stored as the expression text, such as "Center", which GetAlignment
			// reads back in lower case.
			SetComponentProperty(AlignProperty, ExpressionInfo.FromString(alignment.ToString()));
		}
		protected virtual void SetVerticalAlignment(ComponentVerticalAlignment alignment)
		{
			SetComponentProperty(VerticalAlignProperty, ExpressionInfo.FromString(alignment.ToString()));
		}

		protected virtual ComponentAlignment GetAlignment()
		{
			// Lower-casing makes the match case-insensitive; any text outside the four names,
			// including empty text, maps to General.
			var evaluatedStyle = Evaluator.EvaluateAsString(GetComponentProperty(AlignProperty) as ExpressionInfo).ToLower(CultureInfo.InvariantCulture);
			switch (evaluatedStyle)
			{
				case "left": return ComponentAlignment.Left;
				case "center": return ComponentAlignment.Center;
				case "right": return ComponentAlignment.Right;
				case "justify": return ComponentAlignment.Justify;
			}

			return ComponentAlignment.General;
		}
		protected virtual ComponentVerticalAlignment GetVerticalAlignment()
		{
			// Only "top", "middle" and "bottom" are recognised after lower-casing; anything else
			// is reported as Top.
			var evaluatedStyle = Evaluator.EvaluateAsString(GetComponentProperty(VerticalAlignProperty) as ExpressionInfo).ToLower(CultureInfo.InvariantCulture);
			switch (evaluatedStyle)
			{
				case "top": return ComponentVerticalAlignment.Top;
				case "middle": return ComponentVerticalAlignment.Middle;
				case "bottom": return ComponentVerticalAlignment.Bottom;
			}

			return ComponentVerticalAlignment.Top;
		}
	}
}
