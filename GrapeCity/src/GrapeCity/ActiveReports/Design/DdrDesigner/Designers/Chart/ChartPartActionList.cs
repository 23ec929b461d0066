/*
 * Supplies the command handlers for a selected chart part. ChartPartActionList answers every
 * command it binds, editing, arranging, background color and the border menu entries, with
 * UnsupportedCommand. AreaActionList overrides two of them with real work: background color read
 * and write through the BackgroundColor component property, and the two border-clearing commands,
 * which rewrite a clone of the part descriptor's Style and write it back. Each handler carries
 * UICommand attributes pairing a command group GUID with an ID.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal class ChartPartActionList : TextFormattingDesigner
	{
		public ChartPartActionList(IComponent component) : base(component) { }

		/// <summary>
		/// Builds a fresh collection on each call and lets InferCommandItems fill it from this
		/// instance; the base class's GetSortedActionItems is not called.
		/// </summary>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			var sorted = new DesignerActionItemCollection();
			InferCommandItems(this, sorted);
			return sorted;
		}

		#region Command provide

		#region Design

		//Toolbar command 5efc7975-14bc-11cf-9b2b-00aa00573819

		//Back ground color
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51, "UpdateStatus")]
		protected virtual CommandStatus OnBackGroundColorHandler(ICollection parameters, out ICollection outParameters)
		{
			// Virtual so AreaActionList can replace it; here the command reports unsupported and
			// returns no output.
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}

		//Cut
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateStatus")]
		protected CommandStatus OnCut(ICollection parameters, out ICollection outParameters)
		{
			// Cut, copy, paste, delete, align and z-order all report unsupported, and none of them
			// is overridden in this file.
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}
		//Copy
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateStatus")]
		protected CommandStatus OnCopy(ICollection parameters, out ICollection outParameters)
		{
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}
		//Paste
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdateStatus")]
		protected CommandStatus OnPaste(ICollection parameters, out ICollection outParameters)
		{
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}
		//Delete
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateStatus")]
		protected CommandStatus OnDelete(ICollection parameters, out ICollection outParameters)
		{
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}
		//AlignToGrid
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 5, "UpdateStatus")]
		protected CommandStatus OnAlignToGrid(ICollection parameters, out ICollection outParameters)
		{
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}
		//SendToBack
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 33, "UpdateStatus")]
		protected CommandStatus OnSendToBack(ICollection parameters, out ICollection outParameters)
		{
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}
		//BringToFront
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 11, "UpdateStatus")]
		protected CommandStatus OnBringToFront(ICollection parameters, out ICollection outParameters)
		{
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}

		#region Commands on the popup menu

		//Dummy one, such as disable , since the All message should disable which unsupport in the current object before hand .

		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 265, "UpdateStatus")]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 267, "UpdateStatus")]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 269, "UpdateStatus")]
		CommandStatus OnBorderStylesDummy(ICollection parameters, out ICollection outParameters)
		{
			// Private and not virtual; AreaActionList declares its own method of this name and
			// binds a different set of IDs to it.
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}

		//The true one, here's is an override implement .
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 277, "UpdateStatus")]	//Clear All Borders
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 272, "UpdateStatus")]	//No Borders
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 273, "UpdateStatus")]	//Outside Borders
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 274, "UpdateStatus")]	//Left Borders
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 275, "UpdateStatus")]	//Center Borders
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 276, "UpdateStatus")]	//Right Borders
		protected virtual CommandStatus OnBorderStyles(ICollection parameters, out ICollection outParameters)
		{
			// AreaActionList overrides this but binds only IDs 277 and 272 to its override.
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}

		#endregion


		#region UpdateStatus

		/// <summary>
		/// Ignores iID and returns the same CommandState for every command; the UICommand
		/// attributes that pass a third argument all pass this method's name as a string, so the
		/// name and those strings must match.
		/// </summary>
		protected CommandState UpdateStatus(int iID)
		{
			return new CommandState(false, false);
		}

		#endregion

		#endregion

		#endregion
	}

	internal sealed class AreaActionList : ChartPartActionList
	{
		public AreaActionList(IComponent component) : base(component) { }

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			var sorted = new DesignerActionItemCollection();
			InferCommandItems(this, sorted);
			return sorted;
		}

		#region Command provide

		#region Design

		//Back ground color

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51)]
		protected override CommandStatus OnBackGroundColorHandler(ICollection parameters, out ICollection outParameters)
		{
			outParameters = null;

			// A null parameters collection means a read: the BackgroundColor expression is
			// evaluated to a string and packed into outParameters. Any other collection means a
			// write.
			bool bGet = (null == parameters);
			if (bGet == true)
			{
				string strColor = Evaluator.EvaluateAsString(GetComponentProperty("BackgroundColor") as ExpressionInfo);
				outParameters = ReportDesignerCommandHandler.StringToOutputParams(strColor);
			}
			else
			{
				// Malformed writes, a count other than one or a non-string item, are ignored yet
				// still return NoError.
				if (parameters.Count != 1)
					return CommandStatus.NoError;

				object[] pters = new object[1];
				parameters.CopyTo(pters, 0);
				if (!(pters[0] is string))
					return CommandStatus.NoError;

				// For parameters holding the single string "Red", this stores
				// ExpressionInfo.FromString("Red") as the BackgroundColor component property.
				SetComponentProperty("BackgroundColor", ExpressionInfo.FromString(pters[0] as string));
			}

			return CommandStatus.NoError;
		}


		//Dummy one, such as disable , since the All message should disable which unsupport in the current object before hand .

		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 273, "UpdateStatus")]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 274, "UpdateStatus")]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 275, "UpdateStatus")]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 276, "UpdateStatus")]
		CommandStatus OnBorderStylesDummy(ICollection parameters, out ICollection outParameters)
		{
			// Binds the four side-specific border IDs here, so the overriding OnBorderStyles
			// attributes below carry only 277 and 272.
			outParameters = null;
			return CommandStatus.UnsupportedCommand;
		}

		//The true one, here's is an override implement .
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 277)]	//Clear All Borders
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 272)]	//No Borders
		protected override CommandStatus OnBorderStyles(ICollection parameters, out ICollection outParameters)
		{
			// Expects exactly two parameters, an int selecting the action and a
			// BorderDefaults.BorderSpec; anything else returns an execution error before the
			// component is touched.
			outParameters = null;
			if (null == parameters || parameters.Count != 2)
				return CommandStatus.CreateExecutionError("Invalid parameters");

			object[] pters = new object[2] { null, null };
			parameters.CopyTo(pters, 0);
			if (!(pters[0] is int) || !(pters[1] is BorderDefaults.BorderSpec))
				return CommandStatus.CreateExecutionError("Invalid parameters");

			// Style is looked up by name on the descriptor's runtime type, so a descriptor whose
			// type has no Style property also ends in an error.
			var descriptor = Component as ChartPartDescriptor;
			if (null == descriptor)
				return CommandStatus.CreateExecutionError("Invalid descriptor");

			PropertyDescriptor proDes = TypeDescriptor.GetProperties(descriptor.GetType())["Style"];
			// The action comes from the first parameter, not from which attribute matched the
			// command.
			int type = (int)pters[0];
			BorderDefaults.BorderSpec info = (BorderDefaults.BorderSpec)pters[1];
			if (null == proDes)
				return CommandStatus.CreateExecutionError("Unknown errors");

			// Edits go to a clone and are written back with one SetValue at the end, so any early
			// return leaves the component's Style as it was.
			var cloneStyle = ReportDesignHelpers.Clone(proDes.GetValue(descriptor)) as Style;
			if (null == cloneStyle)
				return CommandStatus.CreateExecutionError("Unknown errors");

			var boderStyle = cloneStyle.BorderStyle;
			var borderColor = cloneStyle.BorderColor;
			var borderWidth = cloneStyle.BorderWidth;
			var widthValue = BorderDefaults.ValidateWidth(info.Width);
			switch (type)
			{
				case 272:	//No Borders
				case 277:	//Clear All Borders
					// Empties the four per-side values of style, color and width so that only each
					// Default holds a value.
					boderStyle.Top = boderStyle.Bottom = boderStyle.Right = boderStyle.Left = ExpressionInfo.FromString("");
					borderColor.Top = borderColor.Bottom = borderColor.Right = borderColor.Left = ExpressionInfo.FromString("");
					borderWidth.Top = borderWidth.Bottom = borderWidth.Right = borderWidth.Left = ExpressionInfo.FromString("");
					// For 272 the Defaults become None, Black and 1pt whatever the BorderSpec
					// says; for 277 they come from the BorderSpec, with its width first passed
					// through ValidateWidth.
					if (272 == type)
					{
						boderStyle.Default = ExpressionInfo.FromString("None");
						borderColor.Default = ExpressionInfo.FromString("Black");
						borderWidth.Default = ExpressionInfo.FromString("1pt");
					}
					else
					{
						boderStyle.Default = ExpressionInfo.FromString(info.Style);
						borderColor.Default = ExpressionInfo.FromString(info.Color);
						borderWidth.Default = ExpressionInfo.FromString(widthValue);
					}
					break;
				// The side-specific actions return NoError without writing anything back.
				case 273:	//Outside Borders
					return CommandStatus.NoError;
				case 274:	//Left Borders
					return CommandStatus.NoError;
				case 275:	//Center Borders
					return CommandStatus.NoError;
				case 276:	//Right Borders
					return CommandStatus.NoError;
				default:
					return CommandStatus.CreateExecutionError("Invalid parameter");
			}
			proDes.SetValue(descriptor, cloneStyle);
			return CommandStatus.NoError;
		}

		#endregion

		#endregion
	}
}
