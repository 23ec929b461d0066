/*
 * Maps designer commands for font size, font family, bold, italic, underline and horizontal and
 * vertical alignment onto a report component's "Font", "TextDecoration", "TextAlign" and
 * "VerticalAlign" properties, and supplies the status checks that report each command's state.
 * Each handler reads the stored property through GetComponentProperty, evaluates it with
 * Evaluator, and writes a replacement through SetComponentProperty. The UICommand attribute binds
 * each handler to a command set, a command id and the name of its status-check method. For
 * multi-selection toggles, each item's IFontStyleDesigner holds a FontStyleChanged flag and a
 * FontStyleResult, so calls made for several items of one selection can agree on one outcome.
 * Fonts are always rebuilt whole through CreateFont, never edited in place.
 */
using CommandParameterConverter = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommandHandler;
using System;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Abstract base for text formatting actions. It relies on ColorActionList for component
	/// property access, services, the expression Evaluator and the fallback GenericStatusCheck.
	/// </summary>
	internal abstract class TextFormatCommandsBase : ColorActionList
	{
		/// <summary>
		/// Command-set identifiers passed to UICommand. Only the justify-full handler uses
		/// ReportCommandSet; every other handler uses HtmlEditorCommandSet.
		/// </summary>
		private const string HtmlEditorCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
		private const string ReportCommandSet = "36BA9E89-1B33-4291-8CE3-7932BB660121";

		/// <summary>
		/// Command ids used both in UICommand and as the cookie that the status checks switch on to
		/// tell which command is being queried.
		/// </summary>
		private const int FontNameCommandId = 18;
		private const int FontSizeCommandId = 19;
		private const int BoldCommandId = 52;
		private const int ItalicCommandId = 70;
		private const int UnderlineCommandId = 77;
		private const int JustifyLeftCommandId = 73;
		private const int JustifyCenterCommandId = 71;
		private const int JustifyRightCommandId = 74;
		private const int JustifyFullCommandId = 30;
		private const int JustifyTopCommandId = 2057;
		private const int JustifyMiddleCommandId = 2058;
		private const int JustifyBottomCommandId = 2059;

		protected TextFormatCommandsBase(IComponent component)
			: base(component)
		{
		}

		#region - Commands -

		#region - Font -

		/// <summary>
		/// Handles Font Size command.
		/// </summary>
		/// <param name="paramsIn">Indicates new size if supplied.</param>
		/// <param name="paramsOut">Returns current size.</param>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, FontSizeCommandId, "GenericStatusCheck")]
		protected virtual CommandStatus OnFontSize(ICollection paramsIn, out ICollection paramsOut)
		{
			// The out parameter must be assigned on every path, so it starts as null and is only
			// filled when the current size is queried.
			paramsOut = null;

			// A component without a Font property is silently ignored and reports success rather
			// than an error.
			if (!ContainsProperty("Font"))
			{
				return CommandStatus.NoError;
			}

			var componentFont = (IFont)GetComponentProperty("Font");

			// The property exists but holds no font, which is reported as unsupported instead of
			// being created from scratch.
			if (componentFont == null)
			{
				return CommandStatus.UnsupportedCommand;
			}

			IFont font = null;
			// An inherited size carries no value of its own, so the computed font from the
			// property descriptor supplies the effective size to display.
			if (componentFont.FontSize.IsInheritedValue())
			{
				font = (IFont)TypeDescriptor.GetProperties(Component)["Font"].GetComputedValue(Component);
			}

			// No input means the caller is asking for the current size rather than setting one.
			if (paramsIn == null)
			{
				var value = (font != null ? font.FontSize : componentFont.FontSize);
				// The size expression is evaluated as a length and converted to points; a null
				// size yields an empty string instead of a value.
				var stringValue = value == null ? string.Empty : Evaluator.EvaluateAsLength(value).ToPoints().ToString();

				paramsOut = CommandParameterConverter.StringToOutputParams(stringValue);
			}
			else
			{
				// Input is normalised by FontCatalog.ValidateSize. An empty result means the
				// entry was not accepted and leaves the font unchanged.
				string size = FontCatalog.ValidateSize(CommandParameterConverter.InputParamsToString(paramsIn));

				// An empty result from ValidateSize becomes null, so a rejected entry falls into
				// the no-change branch below.
				var newFontSize = string.IsNullOrEmpty(size) ? null : ExpressionInfo.FromString(size);

				// Writing is skipped when the validated size equals the stored expression, so
				// reselecting the same size leaves the property untouched.
				if (newFontSize == null || newFontSize.Equals(componentFont.FontSize))
				{
					// nothing changed
					return CommandStatus.NoError;
				}

				// Only the size is replaced; style, family and weight are passed through, and any
				// null among them makes CreateFont return a MergeableFont.
				componentFont = CreateFont(componentFont.FontStyle, componentFont.FontFamily, newFontSize, componentFont.FontWeight);
				SetComponentProperty("Font", componentFont);
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Font Name command.
		/// </summary>
		/// <param name="paramsIn">Indicates new name if supplied.</param>
		/// <param name="paramsOut">Returns current name.</param>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, FontNameCommandId, "GenericStatusCheck")]
		protected virtual CommandStatus OnFontName(ICollection paramsIn, out ICollection paramsOut)
		{
			// Same query-or-set pattern as OnFontSize, applied to the font family.
			paramsOut = null;

			if (!ContainsProperty("Font"))
			{
				return CommandStatus.NoError;
			}

			var componentFont = (IFont)GetComponentProperty("Font");

			if (componentFont == null)
			{
				return CommandStatus.UnsupportedCommand;
			}

			IFont computedValue = null;
			// An inherited family is resolved from the computed font so the query shows the
			// effective name.
			if (componentFont.FontFamily.IsInheritedValue())
			{
				computedValue = (IFont)TypeDescriptor.GetProperties(Component)["Font"].GetComputedValue(Component);
			}

			if (paramsIn == null)
			{
				var value = (computedValue != null ? computedValue.FontFamily : componentFont.FontFamily);
				paramsOut = CommandParameterConverter.StringToOutputParams(Evaluator.EvaluateAsString(value));
			}
			else
			{
				// The input string is used as the family without validation, unlike the size
				// handler.
				ExpressionInfo fontFamily = ExpressionInfo.FromString(CommandParameterConverter.InputParamsToString(paramsIn));

				// When the stored family is null the comparison is skipped and the new family is
				// always written.
				if (componentFont.FontFamily != null && componentFont.FontFamily.Equals(fontFamily))
				{
					// nothing changed
					return CommandStatus.NoError;
				}

				componentFont = CreateFont(componentFont.FontStyle, fontFamily, componentFont.FontSize, componentFont.FontWeight);
				SetComponentProperty("Font", componentFont);
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Bold style command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, BoldCommandId, "BoldCommandStatusCheck")]
		protected virtual CommandStatus OnBold(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			// Unlike the size and name handlers there is no ContainsProperty check here; a missing
			// or null font yields UnsupportedCommand.
			var font = (IFont)GetComponentProperty("Font");
			if (font == null)
			{
				return CommandStatus.UnsupportedCommand;
			}

			string newFontWeight;
			var fontWeight = Evaluator.EvaluateAsString(font.FontWeight);
			var selectedElements = GetSelectedElements().ToList();

			// With any selected report item, including a single one, the shared multi-selection
			// decision is used; IsBold returns true when some item is not "Bold", so all move to
			// "Bold", otherwise to "Normal".
			if (selectedElements.Any())
			{
				newFontWeight = IsBold(selectedElements, Evaluator, "Bold") ? "Bold" : "Normal";
			}
			else
			{
				// Without a selection the component's own weight toggles, e.g. "Bold" becomes
				// "Normal" and anything not bold becomes "Bold".
				newFontWeight = DesignerUtilities.IsBold(fontWeight) ? "Normal" : "Bold";
			}

			// The evaluated string is compared with the target, so a stored "Bold" that is already
			// the target causes no write.
			if (fontWeight != newFontWeight)
			{
				font = CreateFont(
					font.FontStyle,
					font.FontFamily,
					font.FontSize,
					ExpressionInfo.FromString(newFontWeight));
				SetComponentProperty("Font", font);
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Italic style command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, ItalicCommandId, "ItalicCommandStatusCheck")]
		protected virtual CommandStatus OnItalic(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			var font = (IFont)GetComponentProperty("Font");
			if (font == null)
			{
				return CommandStatus.UnsupportedCommand;
			}

			string newFontStyle;
			var fontStyle = Evaluator.EvaluateAsString(font.FontStyle);
			var selectedElements = GetSelectedElements().ToList();

			// Italic uses the shared decision only for more than one selected item; with zero or
			// one it toggles the component's own style.
			if (selectedElements != null && selectedElements.Count() > 1)
			{
				newFontStyle = IsItalic(selectedElements, Evaluator, "Italic") ? "Italic" : "Normal";
			}
			else
			{
				newFontStyle = IsItalic(fontStyle) ? "Normal" : "Italic";
			}

			// Skipping the write when the evaluated style already matches avoids a redundant
			// property change.
			if (fontStyle != newFontStyle)
			{
				font = CreateFont(
					ExpressionInfo.FromString(newFontStyle),
					font.FontFamily,
					font.FontSize,
					font.FontWeight);
				SetComponentProperty("Font", font);
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Underline style command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, UnderlineCommandId, "UnderlineCommandStatusCheck")]
		protected virtual CommandStatus OnUnderline(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			string newTextDecoration;
			var selectedElements = GetSelectedElements().ToList();
			// The stored TextDecoration is cast directly to ExpressionInfo, so a value of another
			// type throws here.
			var textDecoration = Evaluator.EvaluateAsString((ExpressionInfo)GetComponentProperty("TextDecoration"));

			// As with italic, the shared decision applies only when more than one item is
			// selected.
			if (selectedElements != null && selectedElements.Count() > 1)
			{
				newTextDecoration = IsUnderline(selectedElements, Evaluator, "Underline") ? "Underline" : "None";
			}
			else
			{
				newTextDecoration = IsUnderline(textDecoration) ? "None" : "Underline";
			}

			// Unlike the font handlers, the decoration is written even when it already matches the
			// new value.
			SetComponentProperty("TextDecoration", ExpressionInfo.FromString(newTextDecoration));

			return CommandStatus.NoError;
		}

		#endregion - Font -

		#region - Justify -

		/// <summary>
		/// Handles Justify left command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, JustifyLeftCommandId, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyLeft(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			// SetAlignment toggles: running the command on an already left-aligned component
			// resets it to General.
			SetAlignment(ComponentAlignment.Left);

			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Justify center command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, JustifyCenterCommandId, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyCenter(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			SetAlignment(ComponentAlignment.Center);

			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Justify right command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, JustifyRightCommandId, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyRight(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			SetAlignment(ComponentAlignment.Right);

			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Justify full command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(ReportCommandSet, JustifyFullCommandId, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyGeneral(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			// Full justification is stored as ComponentAlignment.Justify, which GetAlignment reads
			// back from "justify".
			SetAlignment(ComponentAlignment.Justify);

			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Justify vertical top.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, JustifyTopCommandId, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyTop(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			// Vertical alignment has no toggle; the chosen value is always written.
			SetVerticalAlignment(ComponentVerticalAlignment.Top);

			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Justify vertical middle command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, JustifyMiddleCommandId, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyMiddle(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			SetVerticalAlignment(ComponentVerticalAlignment.Middle);

			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles Justify vertical bottom command.
		/// </summary>
		/// <returns>Command execution status.</returns>
		[UICommand(HtmlEditorCommandSet, JustifyBottomCommandId, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyBottom(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			SetVerticalAlignment(ComponentVerticalAlignment.Bottom);

			return CommandStatus.NoError;
		}

		#endregion - Justify -

		#endregion - Commands -

		#region - Checks -

		#region - Generic -

		protected virtual CommandState GenericStatusCheck(int cookie)
		{
			// Only the font name and size cookies map to a property; for any other cookie the
			// property stays null.
			string property = null;
			if (cookie == FontNameCommandId || cookie == FontSizeCommandId)
			{
				property = "Font";
			}

			// When the component has the property, an unchecked state is returned; otherwise the
			// base class decides.
			return ContainsProperty(property) ? new CommandState(false) : base.GenericStatusCheck(cookie);
		}
		#endregion - Generic -

		#region - Bold -

		protected virtual CommandState BoldCommandStatusCheck(int cookie)
		{
			if (!ContainsProperty("Font"))
			{
				// A component without a Font property gets this three-argument state instead of a
				// checked or unchecked one.
				return new CommandState(true, false, false);
			}

			var font = (IFont)GetComponentProperty("Font");
			// Checked only when a font exists and its evaluated weight counts as bold per
			// DesignerUtilities.IsBold.
			return new CommandState(font != null && DesignerUtilities.IsBold(Evaluator.EvaluateAsString(font.FontWeight)));
		}

		#endregion - Bold -

		#region - Italic -

		protected virtual CommandState ItalicCommandStatusCheck(int cookie)
		{
			if (!ContainsProperty("Font"))
			{
				return new CommandState(true, false, false);
			}

			var font = (IFont)GetComponentProperty("Font");
			return new CommandState(font != null && IsItalic(font));
		}

		#endregion - Italic -

		#region - Underline -

		protected virtual CommandState UnderlineCommandStatusCheck(int cookie)
		{
			if (!ContainsProperty("TextDecoration"))
			{
				return new CommandState(true, false, false);
			}

			// Reads the stored decoration, not the computed one, so an inherited underline shows
			// unchecked.
			return new CommandState(IsUnderline());
		}

		#endregion - Underline -

		#region - Justify -

		protected virtual CommandState JustifyCommandStatusCheck(int justifyCommandID)
		{
			if (!ContainsProperty("TextAlign"))
			{
				return new CommandState(true, false, false);
			}

			var alignment = GetAlignment();
			bool check = false;

			// The cookie is the command id; ids outside the four horizontal commands leave check
			// false.
			switch (justifyCommandID)
			{
				case JustifyLeftCommandId:
					check = alignment == ComponentAlignment.Left;
					break;

				case JustifyRightCommandId:
					check = alignment == ComponentAlignment.Right;
					break;

				case JustifyCenterCommandId:
					check = alignment == ComponentAlignment.Center;
					break;

				case JustifyFullCommandId:
					check = alignment == ComponentAlignment.Justify;
					break;
			}

			return new CommandState(check);
		}

		protected virtual CommandState JustifyVerticalCommandStatusCheck(int justifyCommandID)
		{
			if (!ContainsProperty("VerticalAlign"))
			{
				return new CommandState(true, false, false);
			}

			var alignment = GetVerticalAlignment();
			bool check = false;

			// Same pattern for the vertical ids; an unmatched id is reported unchecked.
			switch (justifyCommandID)
			{
				case JustifyTopCommandId:
					check = alignment == ComponentVerticalAlignment.Top;
					break;

				case JustifyMiddleCommandId:
					check = alignment == ComponentVerticalAlignment.Middle;
					break;

				case JustifyBottomCommandId:
					check = alignment == ComponentVerticalAlignment.Bottom;
					break;
			}

			return new CommandState(check);
		}

		#endregion - Justify -

		#endregion - Checks -

		/// <summary>
		/// Returns true when any selected item's weight differs from the given bold string, meaning
		/// bold should be applied. E.g. items "Bold" and "Normal" give true; two "Bold" items give
		/// false. A fresh result is computed only when every item's designer has flagged a change;
		/// otherwise this component's stored result is reused.
		/// </summary>
		private bool IsBold(IList<ReportItem> selectedElements, ExpressionEvaluatorHelper evaluator, string fontWeightBold)
		{
			bool result;
			if (AllSelectedElementsChangedFontStyle(selectedElements))
			{
				result = selectedElements.Any(el => evaluator.EvaluateAsString(el.Style.FontWeight) != fontWeightBold);
				SetFontStyleResult(selectedElements, result);
			}
			else
			{
				result = GetFontStyleResult();
			}

			// Flags this component's designer in every case so later evaluations know it has been
			// processed.
			SetFontStyleChangedState();
			return result;
		}

		/// <summary>
		/// Resolved from services on each access rather than cached.
		/// </summary>
		private IDesignerHost Host => GetService(typeof(IDesignerHost)) as IDesignerHost;

		/// <summary>
		/// Collects report items from the current selection: a grid row or column contributes all
		/// its items, text and custom items are added directly, and other components are ignored.
		/// An absent selection service yields an empty list.
		/// </summary>
		private IEnumerable<ReportItem> GetSelectedElements()
		{
			var selectedElements = new List<ReportItem>();
			if (GetService(typeof(ISelectionService)) is ISelectionService service)
			{
				foreach (var selectedComponent in service.GetSelectedComponents())
				{
					switch (selectedComponent)
					{
						case GridRowColumn gridRowColumn:
							selectedElements.AddRange(gridRowColumn.GetReportItems());
							break;
						case TextItem textItem:
							selectedElements.Add(textItem);
							break;
						case CustomReportItem customReportItem:
							selectedElements.Add(customReportItem);
							break;
					}
				}
			}

			return selectedElements;
		}

		protected virtual void SetFontStyleChangedState()
		{
			// Only designers implementing IFontStyleDesigner take part; others are left unchanged.
			if (Host.GetDesigner(Component) is IFontStyleDesigner testFontStyle)
			{
				testFontStyle.FontStyleChanged = true;
			}
		}

		private void SetFontStyleResult(IList<ReportItem> selectedElements, bool result)
		{
			// Stores the shared decision on every selected item's font-style designer so each can
			// read it back through GetFontStyleResult.
			CollectionHelper.ForEach(
				selectedElements
					.Select(selectedItem => Host.GetDesigner(selectedItem))
					.OfType<IFontStyleDesigner>(),
				designer => designer.FontStyleResult = result);
		}

		protected virtual bool GetFontStyleResult()
		{
			// A designer without IFontStyleDesigner reports false.
			return Host.GetDesigner(Component) is IFontStyleDesigner designer && designer.FontStyleResult;
		}


		/// <summary>
		/// Returns true only when every font-style designer among the selected items has
		/// FontStyleChanged set, and in that case clears all of those flags. Items without such a
		/// designer are skipped, so an empty selection returns true.
		/// </summary>
		private bool AllSelectedElementsChangedFontStyle(IList<ReportItem> selectedElements)
		{
			var designers = selectedElements
				.Select(selectedElement => Host.GetDesigner(selectedElement))
				.OfType<IFontStyleDesigner>()
				.ToList();

			if (designers.Any(designer => designer.FontStyleChanged == false))
			{
				return false;
			}

			// Flags are cleared only on the true path, which marks the start of a new shared
			// evaluation.
			designers.ForEach(s => s.FontStyleChanged = false);

			return true;
		}

		private bool IsUnderline(string decoration)
		{
			if (string.IsNullOrEmpty(decoration))
			{
				return false;
			}

			// Case-insensitive, culture-invariant match, so "Underline" and "UNDERLINE" both
			// count.
			return string.Compare(decoration, "underline", true, CultureInfo.InvariantCulture) == 0;
		}

		protected virtual bool IsUnderline()
		{
			var textDecoration = GetComponentProperty("TextDecoration") as ExpressionInfo;
			return IsUnderline(Evaluator.EvaluateAsString(textDecoration));
		}

		/// <summary>
		/// Uses the computed TextDecoration of each item so inherited values count; an item with no
		/// such property makes the getter throw ArgumentException. The parameter named Evaluator
		/// hides the inherited property within this method.
		/// </summary>
		private bool IsUnderline(IList<ReportItem> selectedElements, ExpressionEvaluatorHelper Evaluator, string underlineStyle)
		{
			bool result = false;
			if (AllSelectedElementsChangedFontStyle(selectedElements))
			{
				Func<ReportItem, object> textDecorationGetter = reportItem =>
				{
					var desc = TypeDescriptor.GetProperties(reportItem)["TextDecoration"];
					if (desc == null)
					{
						throw new ArgumentException("TextDecoration");
					}

					return desc.GetComputedValue(reportItem);
				};

				foreach (var selectedElement in selectedElements)
				{
					var textDecoration = Evaluator.EvaluateAsString(textDecorationGetter(selectedElement) as ExpressionInfo);
					// Any item whose decoration is not the underline style makes the result true,
					// meaning underline should be applied to all.
					if (string.Compare(textDecoration, underlineStyle, true, CultureInfo.InvariantCulture) != 0)
					{
						result = true;
						break;
					}
				}

				SetFontStyleResult(selectedElements, result);
			}
			else
			{
				result = GetFontStyleResult();
			}

			SetFontStyleChangedState();
			return result;
		}

		#region - Font & Style -

		private bool IsItalic(string fontStyle)
		{
			// A null or empty style is treated as not italic.
			if (string.IsNullOrEmpty(fontStyle))
			{
				return false;
			}

			return string.Compare(fontStyle, "italic", true, CultureInfo.InvariantCulture) == 0;
		}

		private bool IsItalic(IFont font)
		{
			return IsItalic(Evaluator.EvaluateAsString(font.FontStyle));
		}

		/// <summary>
		/// Same shared decision as IsBold, but comparing FontStyle with the italic string using an
		/// exact, case-sensitive match.
		/// </summary>
		private bool IsItalic(IList<ReportItem> selectedElements, ExpressionEvaluatorHelper Evaluator, string fontStyleItalic)
		{
			bool result;
			if (AllSelectedElementsChangedFontStyle(selectedElements))
			{
				result = selectedElements.Any(el => Evaluator.EvaluateAsString(el.Style.FontStyle) != fontStyleItalic);
				SetFontStyleResult(selectedElements, result);
			}
			else
			{
				result = GetFontStyleResult();
			}

			SetFontStyleChangedState();
			return result;
		}

		/// <summary>
		/// A font with all four parts set becomes a FontDesigner; if any part is null it becomes a
		/// MergeableFont so the gaps can be filled later.
		/// </summary>
		private IFont CreateFont(ExpressionInfo style, ExpressionInfo family, ExpressionInfo size, ExpressionInfo weight)
		{
			if (style != null && family != null && size != null && weight != null)
			{
				return new FontDesigner(style, family, size, weight);
			}

			return new MergeableFont(style, family, size, weight);
		}

		/// <summary>
		/// Font holding possibly null parts. Merge builds a FontDesigner that takes each null part
		/// from the given font, which must be an IFont or the cast throws.
		/// </summary>
		private class MergeableFont : IFont, IMergeable
		{
			public ExpressionInfo FontStyle { get; private set; }

			public ExpressionInfo FontFamily { get; private set; }

			public ExpressionInfo FontSize { get; private set; }

			public ExpressionInfo FontWeight { get; private set; }

			public MergeableFont(ExpressionInfo style, ExpressionInfo family, ExpressionInfo size, ExpressionInfo weight)
			{
				FontStyle = style;
				FontFamily = family;
				FontSize = size;
				FontWeight = weight;
			}

			object IMergeable.Merge(object item)
			{
				var font = (IFont)item;
				return new FontDesigner(FontStyle ?? font.FontStyle, FontFamily ?? font.FontFamily, FontSize ?? font.FontSize, FontWeight ?? font.FontWeight);
			}
		}

		#endregion - Font & Style -

		#region - Justify -
		/// <summary>
		/// Applies new alignment specified.
		/// </summary>
		/// <param name="alignment">Horizontal alignment.</param>
		protected virtual void SetAlignment(ComponentAlignment alignment)
		{
			// Applying the alignment already in effect clears it, e.g. Center on a centered
			// component stores "General".
			if (GetAlignment() == alignment)
			{
				alignment = ComponentAlignment.General;
			}

			SetComponentProperty("TextAlign", ExpressionInfo.FromString(alignment.ToString()));
		}

		/// <summary>
		/// Applies new vertical alignment specified.
		/// </summary>
		/// <param name="alignment">Veritcal alignment.</param>
		protected virtual void SetVerticalAlignment(ComponentVerticalAlignment alignment)
		{
			SetComponentProperty("VerticalAlign", ExpressionInfo.FromString(alignment.ToString()));
		}

		/// <summary>
		/// Gets the current horizontal alignemnt.
		/// </summary>
		/// <returns>The current horizontal alignemnt.</returns>
		protected virtual ComponentAlignment GetAlignment()
		{
			// The evaluated text is lower-cased with the invariant culture; any value not listed,
			// including "general", maps to General.
			var textAlign = Evaluator.EvaluateAsString(GetComponentProperty("TextAlign") as ExpressionInfo).ToLower(CultureInfo.InvariantCulture);
			switch (textAlign)
			{
				case "left":
					return ComponentAlignment.Left;

				case "center":
					return ComponentAlignment.Center;

				case "right":
					return ComponentAlignment.Right;

				case "justify":
					return ComponentAlignment.Justify;

				default:
					return ComponentAlignment.General;
			}
		}

		/// <summary>
		///	Gets the current vertical alignment.
		/// </summary>
		/// <returns>The current vertical alignment.</returns>
		protected virtual ComponentVerticalAlignment GetVerticalAlignment()
		{
			// Only "middle" and "bottom" are recognised; every other value, including an empty
			// one, is read as Top.
			var aligmentValue = Evaluator.EvaluateAsString(GetComponentProperty("VerticalAlign") as ExpressionInfo).ToLower(CultureInfo.InvariantCulture);
			switch (aligmentValue)
			{
				case "middle":
					return ComponentVerticalAlignment.Middle;

				case "bottom":
					return ComponentVerticalAlignment.Bottom;

				default:
					return ComponentVerticalAlignment.Top;
			}
		}
		#endregion - Justify -
}
}
