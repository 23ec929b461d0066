/*
 * Handles commands for a chart area in the designer. Background color is read from or written to
 * the BackgroundColor component property. A border command rewrites the component's Style by
 * editing a clone and assigning it back through its property descriptor. GetSortedActionItems
 * builds the action items from this instance, and the two overrides replace the base list's
 * unsupported answers for background color and for border ids 272 and 277. Dummy and unhandled
 * border ids end without touching the component.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class AreaActionList : ChartPartActionList
	{
		public AreaActionList(IComponent component)
			: base(component)
		{
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			var actionItems = new DesignerActionItemCollection();
			InferCommandItems(this, actionItems);
			return actionItems;
		}

		/// <summary>
		/// With args null this is a query: the BackgroundColor expression is evaluated to a string
		/// and converted into outcome. Otherwise exactly one string argument is written back as the
		/// new expression. Any other count or type returns NoError with nothing changed.
		/// </summary>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51)]
		protected override CommandStatus OnBackGroundColorHandler(ICollection args, out ICollection outcome)
		{
			outcome = null;
			if (args == null)
			{
				var colorString = Evaluator.EvaluateAsString(GetComponentProperty("BackgroundColor") as ExpressionInfo);
				outcome = ReportCommandHandler.StringToOutputParams(colorString);
			}
			else
			{
				if (args.Count != 1)
					return CommandStatus.NoError;
				var vals = new object[1];
				args.CopyTo(vals, 0);
				if (!(vals[0] is string))
					return CommandStatus.NoError;
				SetComponentProperty("BackgroundColor", ExpressionInfo.FromString(((string)vals[0])));
			}

			return CommandStatus.NoError;
		}

		/// <summary>
		/// In this class ids 273 to 276 are bound to this private handler with UpdateStatus as the
		/// status callback, and it reports them unsupported.
		/// </summary>
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 273, nameof(UpdateStatus))]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 274, nameof(UpdateStatus))]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 275, nameof(UpdateStatus))]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 276, nameof(UpdateStatus))]
		private CommandStatus OnBorderStylesDummy(ICollection args, out ICollection outcome)
		{
			outcome = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 277)]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 272)]
		protected override CommandStatus OnBorderStyles(ICollection args, out ICollection outcome)
		{
			outcome = null;
			if (args == null)
				return CommandStatus.CreateExecutionError("Invalid parameters");
			// Arguments must be exactly an int command id followed by a BorderParams. Any mismatch
			// ends with the same execution error before the component is read.
			var vals = new object[2];
			if (args.Count != 2)
				return CommandStatus.CreateExecutionError("Invalid parameters");
			args.CopyTo(vals, 0);
			if (!(vals[0] is int) || !(vals[1] is BorderCommandHelper.BorderParams))
				return CommandStatus.CreateExecutionError("Invalid parameters");
			var desc = Component as ChartPartDescriptor;
			if (desc == null)
				return CommandStatus.CreateExecutionError("Invalid descriptor");

			var pd = TypeDescriptor.GetProperties(desc.GetType())["Style"];
			var id = (int)vals[0];
			var param = (BorderCommandHelper.BorderParams)vals[1];

			if (pd == null)
				return CommandStatus.CreateExecutionError("Unknown errors");
			// The current style is cloned so the edits below land on a copy. pd.SetValue then
			// writes the whole style back as one property set.
			var originalStyle = DesignerHelpers.Clone(pd.GetValue(desc)) as Style;
			if (originalStyle == null)
				return CommandStatus.CreateExecutionError("Unknown errors");

			var borderStyle = originalStyle.BorderStyle;
			var borderColor = originalStyle.BorderColor;
			var borderWidth = originalStyle.BorderWidth;
			var initWidth = BorderCommandHelper.ValidateWidth(param.Width);

			switch (id)
			{
				case 272:
				case 277:
					// Both ids blank the four side values and then set only Default. For 272 the
					// result is Default None, Black and 1pt with Top, Bottom, Left and Right
					// empty. For 277 Default takes the parameter's style and color and the width
					// returned by ValidateWidth.
					borderStyle.Top = borderStyle.Bottom = borderStyle.Right = borderStyle.Left = ExpressionInfo.FromString("");
					borderColor.Top = borderColor.Bottom = borderColor.Right = borderColor.Left = ExpressionInfo.FromString("");
					borderWidth.Top = borderWidth.Bottom = borderWidth.Right = borderWidth.Left = ExpressionInfo.FromString("");
					if (272 == id)
					{
						//None
						borderStyle.Default = ExpressionInfo.FromString("None");
						borderColor.Default = ExpressionInfo.FromString("Black");
						borderWidth.Default = ExpressionInfo.FromString("1pt");
					}
					else
					{
						borderStyle.Default = ExpressionInfo.FromString(param.Style);
						borderColor.Default = ExpressionInfo.FromString(param.Color);
						borderWidth.Default = ExpressionInfo.FromString(initWidth);
					}
					break;

				case 273:
				case 274:
				case 275:
				case 276:
					// These ids finish with NoError and no write.
					return CommandStatus.NoError;

				default:
					return CommandStatus.CreateExecutionError("Invalid parameter");
			}

			// Reached only from the 272 and 277 branch.
			pd.SetValue(desc, originalStyle);
			return CommandStatus.NoError;
		}
	}
}
