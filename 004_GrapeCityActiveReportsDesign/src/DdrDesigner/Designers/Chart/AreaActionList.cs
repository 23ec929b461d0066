/*
 * Supplies designer command handlers for chart parts. A base action list answers a set of UI
 * commands with UnsupportedCommand, and a sealed area subclass overrides the background color and
 * border handlers to do real work. UICommand attributes tie each handler to a command group and
 * id. Attributes that pass "UpdateStatus" name the status method defined in the base class. The
 * area handlers read and write the part's BackgroundColor and Style properties on the designed
 * component.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	/// <summary>
	/// Base action list for chart parts: every handler here sets paramsOut to null and answers
	/// UnsupportedCommand, and the virtual ones are the hooks a subclass overrides to take a
	/// command on.
	/// </summary>
	internal class ChartPartActionList : ReportItemActionList
	{
		public ChartPartActionList(IComponent component)
			: base(component)
		{
		}

		override public DesignerActionItemCollection GetSortedActionItems()
		{
			// A new collection is built on every call and filled by the inherited
			// InferCommandItems from this instance.
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			InferCommandItems(this, items);
			return items;
		}

		#region UICommand Item Handlers

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51, "UpdateStatus")]
		protected virtual CommandStatus OnBackGroundColorHandler(ICollection paramsIn, out ICollection paramsOut)
		{
			// implemented in subclasses
			paramsOut = null;
			// AreaActionList overrides this to query or set the background color.
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateStatus")]
		protected CommandStatus OnCut(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateStatus")]
		protected CommandStatus OnCopy(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdateStatus")]
		protected CommandStatus OnPaste(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateStatus")]
		protected CommandStatus OnDelete(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 5, "UpdateStatus")]
		protected CommandStatus OnAlignToGrid(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 33, "UpdateStatus")]
		protected CommandStatus OnSendToBack (ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 11, "UpdateStatus")]
		protected CommandStatus OnBringToFront(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		#endregion

		#region OnBorderStyles Command Handling
		/// <summary>
		/// These three border ids are bound to a handler that always declines them.
		/// </summary>
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 265, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 267, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 269, "UpdateStatus")]
		private CommandStatus OnBorderStylesDummy(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 277, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 272, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 273, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 274, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 275, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 276, "UpdateStatus")]
		protected virtual CommandStatus OnBorderStyles(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		/// <summary>
		/// Status callback named by the attributes; it ignores the cookie and returns a
		/// CommandState built from two false flags for every command.
		/// </summary>
		protected CommandState UpdateStatus(int cookie)
		{
			return new CommandState(false, false);
		}
		#endregion
	}

	/// <summary>
	/// Area part of a chart: takes on background color and two border ids, and keeps the base
	/// behavior for the other commands.
	/// </summary>
	internal sealed class AreaActionList : ChartPartActionList
	{
		public AreaActionList(IComponent component) : base(component)
		{
		}

		override public DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			InferCommandItems(this, items);
			return items;
		}

		#region UICommand Item Handlers

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51)]
		protected override CommandStatus OnBackGroundColorHandler(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			// A null input is a query: the current BackgroundColor expression is evaluated to text
			// and handed back through paramsOut.
			if (paramsIn == null)
			{
				string c = Evaluator.EvaluateAsString(GetComponentProperty("BackgroundColor") as ExpressionInfo);
				paramsOut = ReportDesignerCommandHandler.StringToOutputParams(c);
			}
			else
			{
				// Otherwise it is a set that needs exactly one string; any other count or type is
				// dropped without changes yet still reports NoError. Example: input {"Red"} stores
				// ExpressionInfo.FromString("Red").
				if (paramsIn.Count != 1)
					return CommandStatus.NoError;

				object[] backcolor = new object[1];
				paramsIn.CopyTo(backcolor, 0);
				if (!(backcolor[0] is String))
					return CommandStatus.NoError;

				SetComponentProperty("BackgroundColor", ExpressionInfo.FromString(backcolor[0] as String));
			}
			return CommandStatus.NoError;
		}

		#endregion
		#region OnBorderStyles Command Handling
		/// <summary>
		/// Ids 273 to 276 stay bound to a declining handler with the status callback, while only
		/// 272 and 277 are routed to OnBorderStyles below.
		/// </summary>
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 273, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 274, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 275, "UpdateStatus")]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 276, "UpdateStatus")]
		private CommandStatus OnBorderStylesDummy(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			return CommandStatus.UnsupportedCommand;
		}

		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 277)]
		[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 272)]
		protected override CommandStatus OnBorderStyles(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			object[] parms = new object[2];
			// Input must be exactly [command id as int, dialog BorderStyle]; any other shape is an
			// execution error before the part is touched.
			if (paramsIn == null || paramsIn.Count != 2)
			{
				return CommandStatus.CreateExecutionError("Invalid parameters");
			}

			paramsIn.CopyTo(parms, 0);
			if (!(parms[0] is int && parms[1] is LineEditStyleBuilderDialog.BorderStyle))
			{
				return CommandStatus.CreateExecutionError("Invalid parameters");
			}

			ChartPartDescriptor part = Component as ChartPartDescriptor;
			if (part == null)
			{
				return CommandStatus.CreateExecutionError("Invalid descriptor");
			}

			// The Style property is looked up by name on the part's runtime type; a missing
			// property or a value that is not a Style ends with "Unknown errors".
			PropertyDescriptor prop = TypeDescriptor.GetProperties(part.GetType())["Style"];
			int cmdId = (int)parms[0];
			LineEditStyleBuilderDialog.BorderStyle border = (LineEditStyleBuilderDialog.BorderStyle)parms[1];
			if (prop == null)
				return CommandStatus.CreateExecutionError("Unknown errors");

			// Edits below go to the object returned by ReportHelper.Clone and reach the part only
			// through prop.SetValue at the end.
			Style newStyle = ReportHelper.Clone(prop.GetValue(part)) as Style;
			if (null == newStyle)
				return CommandStatus.CreateExecutionError("Unknown errors");

			BorderStyle sType = newStyle.BorderStyle;
			BorderColor sColor = newStyle.BorderColor;
			BorderWidth sWidth = newStyle.BorderWidth;
			// The width is validated before the switch, even for ids that return without using it.
			string width = LineEditStyleBuilderDialog.ValidateWidth(border.Width);

			switch (cmdId)
			{
				// for border div, border none
				case 272:
				case 277:
					// Both ids first set the Left, Right, Top and Bottom expressions of type,
					// color and width to empty strings, then differ only in the Default values.
					sType.Left = sType.Right = sType.Top = sType.Bottom = ExpressionInfo.FromString("");
					sColor.Left = sColor.Right = sColor.Top = sColor.Bottom = ExpressionInfo.FromString("");
					sWidth.Left = sWidth.Right = sWidth.Top = sWidth.Bottom = ExpressionInfo.FromString("");

					// 272 writes fixed defaults "None", "Black" and "1pt"; 277 takes style and
					// color from the dialog values and the width returned by ValidateWidth.
					if (272 == cmdId)
					{
						sType.Default = ExpressionInfo.FromString("None");
						sColor.Default = ExpressionInfo.FromString("Black");
						sWidth.Default = ExpressionInfo.FromString("1pt");
					}
					else
					{
						sType.Default = ExpressionInfo.FromString(border.Style);
						sColor.Default = ExpressionInfo.FromString(border.Color);
						sWidth.Default = ExpressionInfo.FromString(width);
					}
					break;
				// Ids 273 to 276 report success without editing or writing back the style.
				case 273:
					return CommandStatus.NoError;
				case 274:
					return CommandStatus.NoError;
				case 275:
					return CommandStatus.NoError;
				case 276:
					return CommandStatus.NoError;
				// Any other id is rejected with an execution error.
				default:
					return CommandStatus.CreateExecutionError("Invalid parameter");
			}

			// Only 272 and 277 reach this point; the edited style is stored on the part through
			// its PropertyDescriptor.
			prop.SetValue(part, newStyle);
			return CommandStatus.NoError;
		}
		#endregion
	}
}
