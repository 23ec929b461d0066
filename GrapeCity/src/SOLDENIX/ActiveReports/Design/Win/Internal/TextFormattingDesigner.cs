using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Base command design time component
	/// </summary>
	internal abstract class TextFormattingDesigner : ColorActionListBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TextFormattingDesigner"/> class.
		/// </summary>
		/// <param name="component"></param>
		protected TextFormattingDesigner(IComponent component)
			: base(component)
		{
		}

		#region Ranged commands

		/// <summary>
		/// Handles the fontsize command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 19, "GenericStatusCheck")]
		protected virtual CommandStatus OnFontSize(ICollection parameter, out ICollection output)
		{
			output = null;
			// A component without a Font property reports success with no output rather than
			// failing.
			if (!ContainsProperty("Font"))
			{
				return CommandStatus.NoError;
			}

			var font = (IFont)GetComponentProperty("Font");
			if (font == null)
			{
				return CommandStatus.UnsupportedCommand;
			}
			IFont inheritFont = null;
			// For an inherited size, the computed font is read so the displayed value is the
			// effective size rather than the inherited marker.
			if (font.FontSize.IsInheritedValue())
			{
				inheritFont = (IFont)TypeDescriptor.GetProperties(Component)["Font"].GetComputedValue(Component);
			}

			// A null parameter is a query: the current size goes out through output and nothing is
			// changed.
			if (parameter == null)
			{
				ExpressionInfo info = inheritFont != null ? inheritFont.FontSize : font.FontSize;
				// The size is reported in points, for example "12pt" gives "12". With no size the
				// output is an empty string.
				var value = info == null ? string.Empty : Evaluator.EvaluateAsLength(info).ToPoints().ToString();
				output = ReportDesignerCommandHandler.StringToOutputParams(value);
			}
			else
			{
				// A size that fails validation becomes empty, and the command then leaves the font
				// unchanged.
				var value = SystemFonts2.ValidateSize(ReportDesignerCommandHandler.InputParamsToString(parameter));
				var desired = string.IsNullOrEmpty(value) ? null : ExpressionInfo.FromString(value);
				// Setting the same size again does nothing, so no property change is made.
				if (desired == null || desired.Equals(font.FontSize))
				{
					return CommandStatus.NoError;
				}

				// Only the size is replaced, and the other three font parts are carried over.
				font = CreateFont(font.FontStyle, font.FontFamily, desired, font.FontWeight);
				SetComponentProperty("Font", font);
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the fontname command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 18, "GenericStatusCheck")]
		protected virtual CommandStatus OnFontName(ICollection parameter, out ICollection output)
		{
			output = null;
			if (!ContainsProperty("Font"))
			{
				return CommandStatus.NoError;
			}

			var font = (IFont)GetComponentProperty("Font");
			if (font == null)
			{
				return CommandStatus.UnsupportedCommand;
			}
			IFont inheritFont = null;
			// For an inherited family, the computed font supplies the name shown to the caller.
			if (font.FontFamily.IsInheritedValue())
			{
				inheritFont = (IFont)TypeDescriptor.GetProperties(Component)["Font"].GetComputedValue(Component);
			}

			if (parameter == null)
			{
				ExpressionInfo info = inheritFont != null ? inheritFont.FontFamily : font.FontFamily;
				output = ReportDesignerCommandHandler.StringToOutputParams(Evaluator.EvaluateAsString(info));
			}
			else
			{
				ExpressionInfo desired = ExpressionInfo.FromString(ReportDesignerCommandHandler.InputParamsToString(parameter));
				// When the current family is null, the font is always rebuilt with the requested
				// family.
				if (font.FontFamily != null && font.FontFamily.Equals(desired))
				{
					return CommandStatus.NoError;
				}

				font = CreateFont(font.FontStyle, desired, font.FontSize, font.FontWeight);
				SetComponentProperty("Font", font);
			}
			return CommandStatus.NoError;
		}
		#endregion

		#region Not ranged commands

		/// <summary>
		/// Handles the bold command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 52, "BoldCommandStatusCheck")]
		protected virtual CommandStatus OnBold(ICollection parameter, out ICollection output)
		{
			output = null;
			var font = (IFont)GetComponentProperty("Font");
			if (font == null)
			{
				return CommandStatus.UnsupportedCommand;
			}
			string value;
			var currentFontStyle = Evaluator.EvaluateAsString(font.FontWeight);
			var selected = GetSelectedElements().ToList();
			// With items selected, the target weight comes from the shared selection result. With
			// none, it toggles on this component's own weight.
			if (selected.Any())
			{
				value = IsBold(selected, Evaluator, "Bold") ? "Bold" : "Normal";
			}
			else
			{
				value = ReportDesignHelpers.IsBold(currentFontStyle) ? "Normal" : "Bold";
			}

			if (currentFontStyle != value)
			{
				font = CreateFont(font.FontStyle, font.FontFamily, font.FontSize, ExpressionInfo.FromString(value));
				SetComponentProperty("Font", font);
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the italic command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 70, "ItalicCommandStatusCheck")]
		protected virtual CommandStatus OnItalic(ICollection parameter, out ICollection output)
		{
			output = null;
			var font = (IFont)GetComponentProperty("Font");
			if (font == null)
			{
				return CommandStatus.UnsupportedCommand;
			}
			string value;
			var currentFontStyle = Evaluator.EvaluateAsString(font.FontStyle);
			var selection = GetSelectedElements();
			var reportItems = selection as ReportItem[] ?? selection.ToArray();
			// Only a selection of two or more items goes through the shared result. A single item
			// toggles on its own style.
			if (reportItems.Length > 1)
			{
				value = IsItalic(reportItems.ToList(), Evaluator, "Italic") ? "Italic" : "Normal";
			}
			else
			{
				value = IsItalic(currentFontStyle) ? "Normal" : "Italic";
			}

			if (currentFontStyle != value)
			{
				font = CreateFont(ExpressionInfo.FromString(value), font.FontFamily, font.FontSize, font.FontWeight);
				SetComponentProperty("Font", font);
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the underline command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 77, "UnderlineCommandStatusCheck")]
		protected virtual CommandStatus OnUnderline(ICollection parameter, out ICollection output)
		{
			output = null;
			string value;
			var selection = GetSelectedElements();
			var reportItems = selection as ReportItem[] ?? selection.ToArray();
			var currentTextDecoration = Evaluator.EvaluateAsString((ExpressionInfo)GetComponentProperty("TextDecoration"));
			// Only a selection of two or more items goes through the shared result. A single item
			// toggles on its own decoration.
			if (reportItems.Length > 1)
			{
				value = IsUnderline(reportItems.ToList(), Evaluator, "Underline") ? "Underline" : "None";
			}
			else
			{
				value = IsUnderline(currentTextDecoration) ? "None" : "Underline";
			}
			// This is written even when the value is unchanged, unlike the font commands.
			SetComponentProperty("TextDecoration", ExpressionInfo.FromString(value));
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the justifyLeft command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 73, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyLeft(ICollection parameter, out ICollection output)
		{
			output = null;
			SetAlignment(ComponentAlignment.Left);
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the justifyCenter command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 71, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyCenter(ICollection parameter, out ICollection output)
		{
			output = null;
			SetAlignment(ComponentAlignment.Center);
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the justifyRight command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 74, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyRight(ICollection parameter, out ICollection output)
		{
			output = null;
			SetAlignment(ComponentAlignment.Right);
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the justifyGeneral command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("056846AA-A0F9-4EAF-81AC-62DF4AA6A965", 30, "JustifyCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyGeneral(ICollection parameter, out ICollection output)
		{
			output = null;
			SetAlignment(ComponentAlignment.Justify);
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the justifyTop command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 2057, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyTop(ICollection parameter, out ICollection output)
		{
			output = null;
			SetVerticalAlignment(ComponentVerticalAlignment.Top);
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the justifyMiddle command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 2058, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyMiddle(ICollection parameter, out ICollection output)
		{
			output = null;
			SetVerticalAlignment(ComponentVerticalAlignment.Middle);
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Handles the justifyBottom command.
		/// </summary>
		/// <param name="parameter">The argument of the command.</param>
		/// <param name="output">The return value of the command.</param>
		/// <returns><see cref="CommandStatus"/></returns>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 2059, "JustifyVerticalCommandStatusCheck")]
		protected virtual CommandStatus OnJustifyBottom(ICollection parameter, out ICollection output)
		{
			output = null;
			SetVerticalAlignment(ComponentVerticalAlignment.Bottom);
			return CommandStatus.NoError;
		}

		#endregion

		#region Status

		/// <summary>
		/// Checks <see cref="CommandState"/> for the genericStatus command.
		/// </summary>
		/// <param name="status">The <see cref="CommandState"/> parameter.</param>
		/// <returns><see cref="CommandState"/></returns>
		protected virtual CommandState GenericStatusCheck(int status)
		{
			string property = null;
			switch (status)
			{
				case 18: // Font
				case 19: //Fontsize
					property = "Font";
					break;
			}

			// Status ids 18 and 19 match the font name and size commands. When the component has a
			// Font property they get CommandState(false). Every other id goes to the base check.
			return ContainsProperty(property) ? new CommandState(false) : base.GenericStatusCheck(status);
		}

		/// <summary>
		/// Checks <see cref="CommandState"/> for the bold command.
		/// </summary>
		/// <param name="status">The <see cref="CommandState"/> parameter.</param>
		/// <returns><see cref="CommandState"/></returns>
		protected virtual CommandState BoldCommandStatusCheck(int status)
		{
			// A component without Font gets the three-argument state instead of a checked value.
			if (!ContainsProperty("Font"))
			{
				return new CommandState(true, false, false);
			}

			var font = (IFont)GetComponentProperty("Font");
			return new CommandState(font != null && ReportDesignHelpers.IsBold(Evaluator.EvaluateAsString(font.FontWeight)));
		}

		/// <summary>
		/// Checks <see cref="CommandState"/> for the italic command.
		/// </summary>
		/// <param name="status">The <see cref="CommandState"/> parameter.</param>
		/// <returns><see cref="CommandState"/></returns>
		protected virtual CommandState ItalicCommandStatusCheck(int status)
		{
			if (!ContainsProperty("Font"))
			{
				return new CommandState(true, false, false);
			}

			var font = (IFont)GetComponentProperty("Font");
			return new CommandState(font != null && IsItalic(font));
		}

		/// <summary>
		/// Checks <see cref="CommandState"/> for the underline command.
		/// </summary>
		/// <param name="status">The <see cref="CommandState"/> parameter.</param>
		/// <returns><see cref="CommandState"/></returns>
		protected virtual CommandState UnderlineCommandStatusCheck(int status)
		{
			if (!ContainsProperty("TextDecoration"))
			{
				return new CommandState(true, false, false);
			}
			return new CommandState(IsUnderline());
		}

		/// <summary>
		/// Checks <see cref="CommandState"/> for the justify command.
		/// </summary>
		/// <param name="status">The <see cref="CommandState"/> parameter.</param>
		/// <returns><see cref="CommandState"/></returns>
		protected virtual CommandState JustifyCommandStatusCheck(int status)
		{
			// The case ids match the ids in the UICommand attributes of the horizontal justify
			// handlers.
			if (!ContainsProperty("TextAlign"))
			{
				return new CommandState(true, false, false);
			}
			var alignment = GetAlignment();
			var result = false;
			switch (status)
			{
				case 73:
					result = alignment == ComponentAlignment.Left;
					break;
				case 74:
					result = alignment == ComponentAlignment.Right;
					break;
				case 71:
					result = alignment == ComponentAlignment.Center;
					break;
				case 30:
					result = alignment == ComponentAlignment.Justify;
					break;
			}
			return new CommandState(result);
		}

		/// <summary>
		/// Checks <see cref="CommandState"/> for the justify vertical command.
		/// </summary>
		/// <param name="status">The <see cref="CommandState"/> parameter.</param>
		/// <returns><see cref="CommandState"/></returns>
		protected virtual CommandState JustifyVerticalCommandStatusCheck(int status)
		{
			if (!ContainsProperty("VerticalAlign"))
			{
				return new CommandState(true, false, false);
			}
			var alignment = GetVerticalAlignment();
			var result = false;
			// The case ids match the ids in the UICommand attributes of the vertical justify
			// handlers.
			switch (status)
			{
				case 2057:
					result = alignment == ComponentVerticalAlignment.Top;
					break;
				case 2058:
					result = alignment == ComponentVerticalAlignment.Middle;
					break;
				case 2059:
					result = alignment == ComponentVerticalAlignment.Bottom;
					break;
			}
			return new CommandState(result);
		}

		#endregion

		#region Bold

		/// <summary>
		/// Verifies bold font for selection of elements.
		/// </summary>
		/// <param name="selection">The selected reportItems.</param>
		/// <param name="evaluator">The expression evaluator.</param>
		/// <param name="fontWeightBold">The bold value presentation.</param>
		/// <returns><c>true</c> when any of the selected items is not bold, otherwise <c>false</c>.</returns>
		private bool IsBold(IList<ReportItem> selection, ExpressionEvaluator evaluator, string fontWeightBold)
		{
			bool fontResult;
			// Only the first designer in a round gets true here; the others read the value stored
			// by SetFontStyleResult, so every selected item ends with the same weight.
			if (AllSelectedElementsChangedFontStyle(selection))
			{
				// The result is true when any item is not bold, so a mixed selection turns all
				// bold and an all-bold selection turns all Normal.
				fontResult = selection.Any(l => evaluator.EvaluateAsString(l.Style.FontWeight) != fontWeightBold);
				SetFontStyleResult(selection, fontResult);
			}
			else
			{
				fontResult = GetFontStyleResult();
			}
			// Sets this component's flag back, so once every selected item has run, the next round
			// recomputes.
			SetFontStyleChangedState();
			return fontResult;
		}

		#endregion

		#region Selection

		private IDesignerHost Host => GetService(typeof(IDesignerHost)) as IDesignerHost;

		/// <summary>
		/// Gets the report items list from the selected components.
		/// </summary>
		/// <remarks>
		/// This facilitates checking the state of those controls that will use such list for setting/getting formatting state.
		/// </remarks>
		/// <returns><see cref="ReportItem"/> enumerable.</returns>
		private IEnumerable<ReportItem> GetSelectedElements()
		{
			var items = new List<ReportItem>();
			// Without a selection service the list is empty. A grid row or column adds all its
			// report items, and only text items and custom report items are taken otherwise. Other
			// components are skipped.
			if (GetService(typeof(ISelectionService)) is ISelectionService selectionService)
			{
				foreach (var instance in selectionService.GetSelectedComponents())
				{
					switch (instance)
					{
						case GridRowColumn gridRowColumn:
							items.AddRange(gridRowColumn.GetReportItems());
							break;
						case TextItem textItem:
							items.Add(textItem);
							break;
						case CustomReportItem customReportItem:
							items.Add(customReportItem);
							break;
					}
				}
			}
			return items;
		}

		/// <summary>
		/// Tells the designer of the component that its font style has been recalculated.
		/// </summary>
		protected virtual void SetFontStyleChangedState()
		{
			// Only this component's designer is flagged, so a round ends after each selected item
			// has run once.
			if (Host.GetDesigner(Component) is IFontStyleDesigner fontStyleDesigner)
			{
				fontStyleDesigner.FontStyleChanged = true;
			}
		}

		private void SetFontStyleResult(IList<ReportItem> selection, bool result)
		{
			// Stores the same result on the designer of every selected item that supports
			// IFontStyleDesigner. Items whose designer does not are skipped.
			var reportItems = selection.Select(item => Host.GetDesigner(item)).OfType<IFontStyleDesigner>();
			EnumerableExtensions3.ForEach(reportItems, designer => designer.FontStyleResult = result);
		}

		/// <summary>
		/// Returns the font style result stored by the designer of the component.
		/// </summary>
		/// <returns><c>true</c> if the designer holds a positive font style result, otherwise <c>false</c>.</returns>
		protected virtual bool GetFontStyleResult()
		{
			// This is false when the designer does not support IFontStyleDesigner.
			return Host.GetDesigner(Component) is IFontStyleDesigner fontStyleDesigner && fontStyleDesigner.FontStyleResult;
		}

		/// <summary>
		/// Validates that none of the selected reportItems has its font style change flag cleared.
		/// </summary>
		/// <param name="selection">The selection report items.</param>
		/// <returns><c>true</c> if no designer of the selected elements reports an unchanged font style, otherwise <c>false</c>.</returns>
		private bool AllSelectedElementsChangedFontStyle(IList<ReportItem> selection)
		{
			var fontStyleDesigners = selection.Select(item => Host.GetDesigner(item)).OfType<IFontStyleDesigner>().ToList();
			// A single designer with a cleared flag means a round is in progress and the stored
			// result must be reused. Flags are cleared only when all are set, which starts a new
			// round.
			if (fontStyleDesigners.Any(designer => designer.FontStyleChanged == false))
			{
				return false;
			}
			// Clearing the flags here is what makes the later items in the round take the
			// stored-result branch.
			fontStyleDesigners.ForEach(designer => designer.FontStyleChanged = false);
			return true;
		}

		#endregion

		#region Underline

		private bool IsUnderline(string value)
		{
			return string.Compare(value, "underline", true, CultureInfo.InvariantCulture) == 0;
		}

		/// <summary>
		/// Determines whether the current selection is underline.
		/// </summary>
		/// <returns><c>true</c> if selection is underline, otherwise <c>false</c>.</returns>
		protected virtual bool IsUnderline()
		{
			var textDecoration = GetComponentProperty("TextDecoration") as ExpressionInfo;
			return IsUnderline(Evaluator.EvaluateAsString(textDecoration));
		}

		private bool IsUnderline(IList<ReportItem> selection, ExpressionEvaluator evaluator, string textDecorationUnderline)
		{
			var fontResult = false;
			if (AllSelectedElementsChangedFontStyle(selection))
			{
				// Reads the computed TextDecoration, so inherited values count. Throws
				// ArgumentException for an item that has no such property.
				Func<object, object> func = item =>
				{
					var textDecorationComponentProperty = TypeDescriptor.GetProperties(item)["TextDecoration"];
					if (textDecorationComponentProperty == null)
					{
						throw new ArgumentException("TextDecoration");
					}
					return textDecorationComponentProperty.GetComputedValue((IComponent)item);
				};

				foreach (var reportItem in selection)
				{
					// The comparison ignores case. Any item not underlined makes the result true,
					// so the whole selection becomes underlined.
					if (string.Compare(evaluator.EvaluateAsString(func(reportItem) as ExpressionInfo), textDecorationUnderline, true, CultureInfo.InvariantCulture) != 0)
					{
						fontResult = true;
						break;
					}
				}
				SetFontStyleResult(selection, fontResult);
			}
			else
			{
				fontResult = GetFontStyleResult();
			}
			SetFontStyleChangedState();
			return fontResult;
		}

		#endregion

		#region Italic

		private bool IsItalic(string value)
		{
			return string.Compare(value, "italic", true, CultureInfo.InvariantCulture) == 0;
		}

		private bool IsItalic(IFont font)
		{
			return IsItalic(Evaluator.EvaluateAsString(font.FontStyle));
		}

		private bool IsItalic(IList<ReportItem> selection, ExpressionEvaluator evaluator, string fontStyleItalic)
		{
			bool fontResult;
			if (AllSelectedElementsChangedFontStyle(selection))
			{
				fontResult = selection.Any(l => evaluator.EvaluateAsString(l.Style.FontStyle) != fontStyleItalic);
				SetFontStyleResult(selection, fontResult);
			}
			else
			{
				fontResult = GetFontStyleResult();
			}
			SetFontStyleChangedState();
			return fontResult;
		}

		#endregion

		#region Helper classes

		private IFont CreateFont(ExpressionInfo fontStyle, ExpressionInfo fontFamily, ExpressionInfo fontSize, ExpressionInfo fontWeight)
		{
			// A FontDesigner is built only when all four parts are present. Otherwise a
			// FontProperties keeps the null parts so they can be filled by merging.
			if (fontStyle != null && fontFamily != null && fontSize != null && fontWeight != null)
			{
				return new FontDesigner(fontStyle, fontFamily, fontSize, fontWeight);
			}
			return new FontProperties(fontStyle, fontFamily, fontSize, fontWeight);
		}

		#endregion

		#region Justify

		/// <summary>
		/// Sets the justify alignment.
		/// </summary>
		/// <param name="align">The align value.</param>
		protected virtual void SetAlignment(ComponentAlignment align)
		{
			// Choosing the alignment that is already set resets it to General, so each horizontal
			// button toggles.
			if (GetAlignment() == align)
			{
				align = ComponentAlignment.General;
			}
			SetComponentProperty("TextAlign", ExpressionInfo.FromString(align.ToString()));
		}

		/// <summary>
		/// Sets the vertical alignment.
		/// </summary>
		/// <param name="align">The align value.</param>
		protected virtual void SetVerticalAlignment(ComponentVerticalAlignment align)
		{
			SetComponentProperty("VerticalAlign", ExpressionInfo.FromString(align.ToString()));
		}

		/// <summary>
		/// Gets the report item alignment.
		/// </summary>
		/// <returns>The alignment value.</returns>
		protected virtual ComponentAlignment GetAlignment()
		{
			// Lowercased so that the match ignores case, for example "Center" and "CENTER" both
			// give Center.
			var value = Evaluator.EvaluateAsString(GetComponentProperty("TextAlign") as ExpressionInfo).ToLower(CultureInfo.InvariantCulture);
			switch (value)
			{
				case "left":
					return ComponentAlignment.Left;
				case "center":
					return ComponentAlignment.Center;
				case "right":
					return ComponentAlignment.Right;
				case "justify":
					return ComponentAlignment.Justify;
				// Anything unrecognised, including an empty value, reads as General, so no
				// horizontal button shows as checked.
				default:
					return ComponentAlignment.General;
			}
		}

		/// <summary>
		/// Gets the report item vertical alignment.
		/// </summary>
		/// <returns>The alignment value.</returns>
		protected virtual ComponentVerticalAlignment GetVerticalAlignment()
		{
			var value = Evaluator.EvaluateAsString(GetComponentProperty("VerticalAlign") as ExpressionInfo).ToLower(CultureInfo.InvariantCulture);
			switch (value)
			{
				case "top":
					return ComponentVerticalAlignment.Top;
				case "middle":
					return ComponentVerticalAlignment.Middle;
				case "bottom":
					return ComponentVerticalAlignment.Bottom;
				// Anything unrecognised reads as Top, so the Top button shows as checked when no
				// vertical alignment is set.
				default:
					return ComponentVerticalAlignment.Top;
			}
		}

		private class FontProperties : IFont, IMergeable
		{
			public FontProperties(ExpressionInfo fontStyle, ExpressionInfo fontFamily, ExpressionInfo fontSize, ExpressionInfo fontWeight)
			{
				FontStyle = fontStyle;
				FontFamily = fontFamily;
				FontSize = fontSize;
				FontWeight = fontWeight;
			}

			public ExpressionInfo FontStyle { get; private set; }
			public ExpressionInfo FontFamily { get; private set; }
			public ExpressionInfo FontSize { get; private set; }
			public ExpressionInfo FontWeight { get; private set; }

			/// <summary>
			/// Parts this object holds win, and null parts come from the other font. For example, a
			/// null size merged with a 10pt font takes 10pt.
			/// </summary>
			object IMergeable.Merge(object obj)
			{
				var other = (IFont)obj;
				return new FontDesigner(FontStyle ?? other.FontStyle, FontFamily ?? other.FontFamily, FontSize ?? other.FontSize, FontWeight ?? other.FontWeight);
			}
		}

		#endregion
	}
}
