/*
 * Supplies UI commands for a grid row or column: setting its background color and style name,
 * applying borders to the report items it contains, and font style state for those items.
 * Background color follows a query, set or dialog pattern on the BackgroundColor property. Border
 * commands start from the component's computed border values, change the sides picked by the
 * command id, and write a cloned Style onto each contained report item inside a designer
 * transaction. Status handlers enable a command only when its property exists, and enable the
 * style name command only when a style sheet has entries.
 */
using System;
using System.ComponentModel;
using System.Collections;

using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	/// <summary>
	/// action list for a grid's row or column
	/// </summary>
	internal sealed class StyleActionList : TextFormatCommandsBase
	{
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="component">grid's row or column</param>
		public StyleActionList(IComponent component)
			: base(component)
		{ }

		/// <summary>
		/// GridRowColumnDesignerActionList specific
		/// </summary>
		/// <returns>sorted action items</returns>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			// The collection is filled by InferCommandItems from this instance.
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			InferCommandItems(this, items);

			return items;
		}

		/// <summary>
		/// GridRowColumnDesignerActionList specific
		/// </summary>
		protected override void SetFontStyleChangedState()
		{
			// Treats the component as a GridRowColumn and marks the designer of every contained
			// report item as having a changed font style.
			GridRowColumn grcol = Component as GridRowColumn;
			ReportItemCollection repItems = grcol.GetReportItems();
			IDesignerHost host = grcol.DesignerHost;
			for (int i = 0; i < repItems.Count; i++)
			{
				ReportItem item = repItems[i];
				IFontStyleDesigner desgnObj = host.GetDesigner(item) as IFontStyleDesigner;
				desgnObj.FontStyleChanged = true;
			}
		}

		/// <summary>
		/// GridRowColumnDesignerActionList specific
		/// </summary>
		/// <returns>state of the Font Styles</returns>
		protected override bool GetFontStyleResult()
		{
			GridRowColumn grcol = Component as GridRowColumn;
			// Only the first text item is asked, and it stands for the whole row or column; when
			// there is none, the result is false.
			TextItem textItem = grcol.GetReportItems().OfType<TextItem>().FirstOrDefault();
			if (textItem == null)
				return false;
			IDesignerHost host = grcol.DesignerHost;
			// The result comes from the designer of that first text item alone.
			return (host.GetDesigner(textItem) as IFontStyleDesigner).FontStyleResult;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51, "OnBackGroundColorUpdateStatus")]
		private CommandStatus OnBackGroundColor(ICollection paramsIn, out ICollection paramsOut)
		{
			return DoSetBackColor(paramsIn, out paramsOut, false);
		}

		[UICommand("36BA9E89-1B33-4291-8CE3-7932BB660121", 1810)]
		private CommandStatus OnBackColorDlg(ICollection paramsIn, out ICollection paramsOut)
		{
			// The dialog path runs only for null input or input whose elements are all null.
			return DoSetBackColor(paramsIn, out paramsOut, paramsIn == null || paramsIn.Cast<object>().All(o => o == null));
		}

		private CommandStatus DoSetBackColor(ICollection paramsIn, out ICollection paramsOut, bool showDlg)
		{
			paramsOut = paramsIn;
			var pd = TypeDescriptor.GetProperties(Component)["BackgroundColor"];
			// A missing property reports UnsupportedCommand here rather than NoError.
			if (pd == null)
				return CommandStatus.UnsupportedCommand;

			// The chosen color becomes the single input, so the set branch below stores it; an
			// empty color ends the command with no change.
			if (showDlg)
			{
				Color color = GetColorWithDialog("BackgroundColor");
				if (color.IsEmpty)
					return CommandStatus.NoError;

				string colorString = DesignerUtilities.ToDdrColor(color);
				paramsIn = new string[] { colorString };
				paramsOut = CommandParameterConverter.StringToOutputParams(colorString);
			}
			// Null input is a query that returns the current background color as output.
			if (paramsIn == null)
			{
				string result = Evaluator.EvaluateAsString(GetComponentProperty("BackgroundColor") as ExpressionInfo);
				paramsOut = CommandParameterConverter.StringToOutputParams(result);
			}
			else
			{
				// Only one string argument is applied; any other input is ignored and still
				// reports NoError.
				if (paramsIn.Count != 1)
					return CommandStatus.NoError;
				object first = paramsIn.Cast<object>().First();
				if (!(first is string))
					return CommandStatus.NoError;

				SetComponentProperty("BackgroundColor", ExpressionInfo.FromString(first as string));
			}

			return CommandStatus.NoError;
		}

		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 277)]//All
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 272)]//None
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 273)]//Top
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 274)]//Bottom
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 275)]//Left
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 276)]//Right
		private CommandStatus OnBorderStyles(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			var args = new object[2];

			// Exactly two parameters are expected: the command id as an int, and a
			// BorderStyleElements value that supplies style, color and width.
			if (paramsIn == null || paramsIn.Count != 2)
				return CommandStatus.CreateExecutionError("Invalid parameters");
			else
				paramsIn.CopyTo(args, 0);

			if (!(args[0] is int) || !(args[1] is BorderDefaults.BorderStyleElements))
				return CommandStatus.CreateExecutionError("Invalid parameters");

			// Components that are not grid rows or columns get NoError and are left unchanged.
			var grcol = Component as GridRowColumn;
			if (grcol == null)
				return CommandStatus.NoError;

			var id = (int)args[0];
			var borderType = (BorderDefaults.BorderStyleElements)args[1];

			// The descriptor is read from the ReportItem type because the Style is written to each
			// contained item, not to the row or column itself.
			var pd = TypeDescriptor.GetProperties(typeof(ReportItem))["Style"];
			if (pd == null)
				return CommandStatus.CreateExecutionError("Unknown errors");

			// Copies of the computed border values keep the sides that a command does not touch.
			// For example, the Top command replaces only the Top entries and carries Default,
			// Left, Right and Bottom over unchanged.
			var borderStyleOld = grcol.StyleDesigner.ComputedStyle.BorderStyle;
			var borderStyle = new BorderStyle()
			{
				Default = borderStyleOld.Default,
				Left = borderStyleOld.Left,
				Right = borderStyleOld.Right,
				Top = borderStyleOld.Top,
				Bottom = borderStyleOld.Bottom
			};

			var borderColorOld = grcol.StyleDesigner.ComputedStyle.BorderColor;
			var borderColor = new BorderColor()
			{
				Default = borderColorOld.Default,
				Left = borderColorOld.Left,
				Right = borderColorOld.Right,
				Top = borderColorOld.Top,
				Bottom = borderColorOld.Bottom
			};

			var borderWidthOld = grcol.StyleDesigner.ComputedStyle.BorderWidth;
			var borderWidth = new BorderWidth()
			{
				Default = borderWidthOld.Default,
				Left = borderWidthOld.Left,
				Right = borderWidthOld.Right,
				Top = borderWidthOld.Top,
				Bottom = borderWidthOld.Bottom
			};
			
			// Without a designer host there is no transaction, and the changes are applied
			// directly.
			var transaction = GetService(typeof(IDesignerHost)) is IDesignerHost host ? host.CreateTransaction() : null;

			try
			{
				// The width is validated once, before the switch, and reused for whichever side is
				// set.
				var validatedWidth = BorderDefaults.ValidateWidth(borderType.Width);

				switch (id)
				{
					case 277: //All
					case 272: //None
						// All and None both clear the four side values to empty expressions and
						// then set only Default.
						borderStyle.Top = borderStyle.Bottom = borderStyle.Left = borderStyle.Right = ExpressionInfo.FromString("");
						borderColor.Top = borderColor.Bottom = borderColor.Left = borderColor.Right = ExpressionInfo.FromString("");
						borderWidth.Top = borderWidth.Bottom = borderWidth.Left = borderWidth.Right = ExpressionInfo.FromString("");
						if (id == 272)
						{
							// None sets fixed defaults: style None, color Black and width 1pt.
							borderStyle.Default = ExpressionInfo.FromString("None");
							borderColor.Default = ExpressionInfo.FromString("Black");
							borderWidth.Default = ExpressionInfo.FromString("1pt");
						}
						else
						{
							// All copies the requested style, color and validated width into
							// Default.
							borderStyle.Default = ExpressionInfo.FromString(borderType.Style);
							borderColor.Default = ExpressionInfo.FromString(borderType.Color);
							borderWidth.Default = ExpressionInfo.FromString(validatedWidth);
						}
						break;
					case 273: //Top
						borderStyle.Top = ExpressionInfo.FromString(borderType.Style);
						borderColor.Top = ExpressionInfo.FromString(borderType.Color);
						borderWidth.Top = ExpressionInfo.FromString(validatedWidth);
						break;
					case 274: //Bottom
						borderStyle.Bottom = ExpressionInfo.FromString(borderType.Style);
						borderColor.Bottom = ExpressionInfo.FromString(borderType.Color);
						borderWidth.Bottom = ExpressionInfo.FromString(validatedWidth);
						break;
					case 275: //Left
						borderStyle.Left = ExpressionInfo.FromString(borderType.Style);
						borderColor.Left = ExpressionInfo.FromString(borderType.Color);
						borderWidth.Left = ExpressionInfo.FromString(validatedWidth);
						break;
					case 276: //Right
						borderStyle.Right = ExpressionInfo.FromString(borderType.Style);
						borderColor.Right = ExpressionInfo.FromString(borderType.Color);
						borderWidth.Right = ExpressionInfo.FromString(validatedWidth);
						break;
					default:
						// Ids other than the six in the attributes throw here, and the catch below
						// turns that into an execution error.
						throw new InvalidOperationException("Invalid border style command");
				}

				var items = grcol.GetReportItems();
				if (items != null)
				{
					foreach (ReportItem item in items)
					{
						// Each item's Style is cloned, all fifteen border values (three groups of
						// five) are overwritten on the clone, and the clone is then set through
						// the descriptor. The item's other style settings are carried over in the
						// clone.
						var style = (Style)DesignerUtilities.Clone(item.Style);
						style.BorderStyle.Default = borderStyle.Default;
						style.BorderStyle.Top = borderStyle.Top;
						style.BorderStyle.Left = borderStyle.Left;
						style.BorderStyle.Right = borderStyle.Right;
						style.BorderStyle.Bottom = borderStyle.Bottom;

						style.BorderColor.Default = borderColor.Default;
						style.BorderColor.Top = borderColor.Top;
						style.BorderColor.Left = borderColor.Left;
						style.BorderColor.Right = borderColor.Right;
						style.BorderColor.Bottom = borderColor.Bottom;

						style.BorderWidth.Default = borderWidth.Default;
						style.BorderWidth.Top = borderWidth.Top;
						style.BorderWidth.Left = borderWidth.Left;
						style.BorderWidth.Right = borderWidth.Right;
						style.BorderWidth.Bottom = borderWidth.Bottom;

						pd.SetValue(item, style);
					}
				}
			}
			catch
			{
				// Any exception in the switch or in the item loop cancels the transaction, if
				// there is one, and reports a generic execution error.
				transaction?.Cancel();
				return CommandStatus.CreateExecutionError("Failed to change border style properties");
			}
			// The commit happens only after every item has been updated.
			transaction?.Commit();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 81, "OnStyleNameUpdateStatus")]
		private CommandStatus OnStyleName(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			var pd = TypeDescriptor.GetProperties(Component)["StyleName"];
			if (pd == null)
				return CommandStatus.UnsupportedCommand;

			// Null input returns the current style name. Other input is joined into one string by
			// InputParamsToString and stored as an expression.
			if (paramsIn == null)
			{
				string value = Evaluator.EvaluateAsString(GetComponentProperty("StyleName") as ExpressionInfo);
				paramsOut = CommandParameterConverter.StringToOutputParams(value);
			}
			else
			{
				ExpressionInfo exprInfo = ExpressionInfo.FromString(CommandParameterConverter.InputParamsToString(paramsIn));
				SetComponentProperty("StyleName", exprInfo);
			}

			return CommandStatus.NoError;
		}

		private CommandState OnBackGroundColorUpdateStatus(int cookie)
		{
			// Enabled exactly when the component has a BackgroundColor property.
			return new CommandState(TypeDescriptor.GetProperties(Component)["BackgroundColor"] != null, false);
		}

		private CommandState OnStyleNameUpdateStatus(int cookie)
		{
			bool enabled = TypeDescriptor.GetProperties(Component)["StyleName"] != null;
			if (enabled)
			{
				var sheetService = GetService(typeof(IStyleSheetService)) as IStyleSheetService;
				// A missing style sheet service, or a sheet with no entries, disables the command
				// even when the property exists.
				if (sheetService == null || sheetService.StyleSheet.Count == 0)
					enabled = false;
			}

			return new CommandState(enabled, false);
		}

		protected override object GetComponentProperty(string propertyName)
		{
			var property = TypeDescriptor.GetProperties(Component)[propertyName];
			if (property == null)
				throw new ArgumentException(propertyName);
			// GetValue is tried first, and GetComputedValue is used only when that returns null.
			return property.GetValue(Component) ?? property.GetComputedValue(Component);
		}
	}
}
