/*
 * Designer command handler for grid rows and columns that applies background color, border and
 * named style settings. Background color and style name follow a query-or-set pattern: with no
 * input the current evaluated value is returned as output, and with input the component property
 * is replaced by an expression built from it. Border commands instead build new border style,
 * color and width sets from the computed style and change the sides that the command targets. They
 * then write a cloned Style to every report item of the row or column inside one designer
 * transaction. Font style state is read from and pushed to the designers of those report items.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Rendering;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DesignerActionItemCollection = global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	internal sealed class StyleActionList : FontCommandDesigner
	{
		public StyleActionList(IComponent component) : base(component)
		{
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			var list = new DesignerActionItemCollection();
			InferCommandItems(this, list);
			return list;
		}

		protected override void SetFontStyleChangedState()
		{
			// Flags every report item's designer as having a changed font style; each item's
			// designer must implement IFontStyleDesigner for the cast to succeed.
			ReportItemCollection items = ((GridRowColumn)Component).GetReportItems();
			IDesignerHost host = ((GridRowColumn)Component).DesignerHost;
            for (int i = 0; i < items.Count; i++)
            {
                ((IFontStyleDesigner)host.GetDesigner(items[i])).FontStyleChanged = true;
            }
		}

		protected override bool GetFontStyleResult()
		{
			// The result comes from the designer of the first TextItem only; First throws if the
			// row or column holds no TextItem.
			var textItem = ((GridRowColumn)Component).GetReportItems().OfType<TextItem>().First();
			return ((IFontStyleDesigner)((GridRowColumn)Component).DesignerHost.GetDesigner(textItem)).FontStyleResult;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51, "OnBackGroundColorUpdateStatus")]
		private CommandStatus OnBackGroundColor(ICollection inParams, out ICollection outParams)
		{
			return DoSetBackColor(inParams, out outParams, false);
		}

		[UICommand("A51EA1B2-0EC5-4D5C-ABEE-4934F4A1BFDA", 1810)]
		private CommandStatus OnBackColorDlg(ICollection inParams, out ICollection outParams)
		{
			// As in the color dialog command, the dialog path runs when there are no arguments or
			// only null ones.
			return DoSetBackColor(inParams, out outParams, inParams == null || inParams.Cast<object>().All(c=>c==null));
		}

		private CommandStatus DoSetBackColor(ICollection inParams, out ICollection outParams, bool showDialog)
		{
			outParams = inParams;
			// Unlike a missing Color property in ColorActionList, a missing BackgroundColor
			// reports UnsupportedCommand.
			if (TypeDescriptor.GetProperties(Component)["BackgroundColor"] == null)
			{
				return CommandStatus.UnsupportedCommand; 
			}
			
			if (showDialog)
			{
				System.Drawing.Color result = GetColorWithDialog("BackgroundColor");
				if (result.IsEmpty)
					return CommandStatus.NoError;

				// The dialog colour is applied as a report colour, which is also returned as
				// output.
				string res = DesignerHelpers.ToDdrColor(result);
				inParams = new [] { res };
				outParams = ReportCommandHandler.StringToOutputParams(res);
			}
			if (inParams == null)
			{
				string colorText = Evaluator.EvaluateAsString(GetComponentProperty("BackgroundColor")
					as ExpressionInfo);
				outParams = ReportCommandHandler.StringToOutputParams(colorText);
			}
			else
			{
				// Input of any shape other than one string is ignored with NoError.
				if (inParams.Count != 1)
					return CommandStatus.NoError;

				object param = inParams.Cast<object>().First();
				if (param is string == false)
					return CommandStatus.NoError;

				SetComponentProperty("BackgroundColor", ExpressionInfo.FromString(param as string));
			}
			return CommandStatus.NoError;
		}		

		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 277)]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 272)]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 273)]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 274)]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 275)]
		[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 276)]
		private CommandStatus OnBorderStyles(ICollection inParams, out ICollection outParams)
		{
			outParams = null;

			object[] paramsBuf = new object[2];
			// Expects exactly two arguments: the border command id as an int and the chosen
			// BorderSettings.
			if (inParams == null || inParams.Count != 2)
			{
				return CommandStatus.CreateExecutionError("Invalid parameters");
			}
			inParams.CopyTo(paramsBuf, 0);

			if (!(paramsBuf[0] is int) || !(paramsBuf[1] is avd.BorderSettings))
			{
				return CommandStatus.CreateExecutionError("Invalid parameters");
			}

			GridRowColumn grc = Component as GridRowColumn;
			if (grc == null)
			{
				return CommandStatus.NoError;
			}

			int commandId = (int)paramsBuf[0];
			avd.BorderSettings borderStyleData = (avd.BorderSettings)paramsBuf[1];
			// The Style descriptor is looked up on ReportItem itself, since it is applied to each
			// contained item rather than to the row or column.
			PropertyDescriptor styleProp = TypeDescriptor.GetProperties(typeof(ReportItem))["Style"];
			if (styleProp == null)
			{
				return CommandStatus.CreateExecutionError("Unknown errors");
			}

			// The three new sets start as copies of the computed border style, color and width, so
			// sides a command does not touch keep their current values.
			IBorderStyle bs = grc.StyleDesigner.ComputedStyle.BorderStyle;
			BorderStyle newBorderStyle = new BorderStyle() { Default = bs.Default, Left = bs.Left, Right = bs.Right, Top = bs.Top, Bottom = bs.Bottom };
			IBorderColor bc = grc.StyleDesigner.ComputedStyle.BorderColor;
			BorderColor newBorderColor = new BorderColor() { Default = bc.Default, Left = bc.Left, Right = bc.Right, Top = bc.Top, Bottom = bc.Bottom };
			IBorderWidth bw = grc.StyleDesigner.ComputedStyle.BorderWidth;
			BorderWidth newBorderWidth = new BorderWidth() { Default = bw.Default, Left = bw.Left, Right = bw.Right, Top = bw.Top, Bottom = bw.Bottom };

            // One transaction wraps all item changes so they commit or cancel together; without a
            // host the changes are made without one.
            DesignerTransaction descriptor = null;
            IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
            {
                descriptor = host.CreateTransaction();
            }

			try
			{
				// Width is validated once up front and used by the branches that apply the chosen
				// settings.
				string newWidth = avd.ValidateWidth(borderStyleData.Width);
				ExpressionInfo reset;

				switch (commandId)
				{
                    // 272 and 277 clear every side to an empty expression so only Default decides
                    // the border: 272 sets it to None, Black and 1pt, and 277 sets it to the
                    // chosen style, color and width.
                    case 272:
                    case 277:
                        newBorderStyle.Top = newBorderStyle.Bottom = reset = ExpressionInfo.FromString(String.Empty);
						newBorderStyle.Left = newBorderStyle.Right = reset;
						newBorderColor.Top = newBorderColor.Bottom = reset = ExpressionInfo.FromString(String.Empty);
						newBorderColor.Left = newBorderColor.Right = reset;
						newBorderWidth.Top = newBorderWidth.Bottom = reset = ExpressionInfo.FromString(String.Empty);
						newBorderWidth.Left = newBorderWidth.Right = reset;
                        if (272 == commandId)
                        {
                            newBorderStyle.Default = ExpressionInfo.FromString("None");
                            newBorderColor.Default = ExpressionInfo.FromString("Black");
                            newBorderWidth.Default = ExpressionInfo.FromString("1pt");
                        }
                        else
                        {
                            newBorderStyle.Default = ExpressionInfo.FromString(borderStyleData.Style);
                            newBorderColor.Default = ExpressionInfo.FromString(borderStyleData.Color);
                            newBorderWidth.Default = ExpressionInfo.FromString(newWidth);
                        }
						break;
					// 273 to 276 each set a single side to the chosen settings: top, bottom, left
					// and right respectively.
					case 273:
						newBorderStyle.Top = ExpressionInfo.FromString(borderStyleData.Style);
						newBorderColor.Top = ExpressionInfo.FromString(borderStyleData.Color);
						newBorderWidth.Top = ExpressionInfo.FromString(newWidth);
						break;
					case 274:
						newBorderStyle.Bottom = ExpressionInfo.FromString(borderStyleData.Style);
						newBorderColor.Bottom = ExpressionInfo.FromString(borderStyleData.Color);
						newBorderWidth.Bottom = ExpressionInfo.FromString(newWidth);
						break;
					case 275:
						newBorderStyle.Left = ExpressionInfo.FromString(borderStyleData.Style);
						newBorderColor.Left = ExpressionInfo.FromString(borderStyleData.Color);
						newBorderWidth.Left = ExpressionInfo.FromString(newWidth);
						break;
					case 276:
						newBorderStyle.Right = ExpressionInfo.FromString(borderStyleData.Style);
						newBorderColor.Right = ExpressionInfo.FromString(borderStyleData.Color);
						newBorderWidth.Right = ExpressionInfo.FromString(newWidth);
						break;
					// An unknown id throws here, and the catch below turns that into a cancelled
					// transaction and an execution error.
					default:
						throw new InvalidOperationException("Invalid border style command");
				}

				ReportItemCollection reportItems = grc.GetReportItems();
				if (reportItems != null)
				{
					foreach (ReportItem reportItem in reportItems)
					{
                        // Each item gets its own clone carrying all fifteen border values, which
                        // is then assigned through the Style descriptor so the whole style is
                        // replaced at once.
                        Style newstyle = (Style)DesignerHelpers.Clone(reportItem.Style);
                        newstyle.BorderStyle.Default = newBorderStyle.Default;
						newstyle.BorderStyle.Top = newBorderStyle.Top;
						newstyle.BorderStyle.Left = newBorderStyle.Left;
						newstyle.BorderStyle.Right = newBorderStyle.Right;
						newstyle.BorderStyle.Bottom = newBorderStyle.Bottom;
						newstyle.BorderColor.Default = newBorderColor.Default;
						newstyle.BorderColor.Top = newBorderColor.Top;
						newstyle.BorderColor.Left = newBorderColor.Left;
						newstyle.BorderColor.Right = newBorderColor.Right;
						newstyle.BorderColor.Bottom = newBorderColor.Bottom;
						newstyle.BorderWidth.Default = newBorderWidth.Default;
						newstyle.BorderWidth.Top = newBorderWidth.Top;
						newstyle.BorderWidth.Left = newBorderWidth.Left;
						newstyle.BorderWidth.Right = newBorderWidth.Right;
						newstyle.BorderWidth.Bottom = newBorderWidth.Bottom;
						styleProp.SetValue(reportItem, newstyle);
					}
				}
			}
			catch
			{
                // Any failure, including an unknown command id, cancels the transaction so no item
                // keeps a partial border change.
                if (descriptor != null)
                {
                    descriptor.Cancel();
                }
				return CommandStatus.CreateExecutionError("Failed to change border style properties");
			}
            if (descriptor != null)
            {
                descriptor.Commit();
            }

			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 81, "OnStyleNameUpdateStatus")]
		private CommandStatus OnStyleName(ICollection inParams, out ICollection outParams)
		{
			outParams = null;
			if (TypeDescriptor.GetProperties(Component)["StyleName"] == null)
			{
				return CommandStatus.UnsupportedCommand;
			}

			if (inParams == null)
			{
				string styleName = Evaluator.EvaluateAsString(GetComponentProperty("StyleName") 
					as ExpressionInfo);
				outParams = ReportCommandHandler.StringToOutputParams(styleName);
			}
			else
			{
				// The input collection is converted to one string by InputParamsToString and
				// stored as the StyleName expression; no shape check is made here.
				ExpressionInfo ei = ExpressionInfo.FromString(ReportCommandHandler.InputParamsToString(inParams));
				SetComponentProperty("StyleName", ei);
			}
			return CommandStatus.NoError;
		}

		private CommandState OnBackGroundColorUpdateStatus(int commandId)
		{
			// The first state argument is whether the component has a BackgroundColor property.
			return new CommandState(TypeDescriptor.GetProperties(Component)["BackgroundColor"] != null, false);
		}

		private CommandState OnStyleNameUpdateStatus(int commandId)
		{
			bool result = TypeDescriptor.GetProperties(Component)["StyleName"] != null;

			// A style name command has a use only when a style sheet service exists and holds at
			// least one style, so lacking either makes the result false.
			if (result)
			{ //need to check any style available
				IStyleSheetService svc = GetService(typeof(IStyleSheetService)) as IStyleSheetService;
				if (svc == null || svc.StyleSheet.Count == 0)
				{
					result = false;
				}
			}

			return new CommandState(result, false);
		}

		protected override object GetComponentProperty(string propertyName)
		{
			PropertyDescriptor propDesc = TypeDescriptor.GetProperties(Component)[propertyName];
			if (propDesc == null)
				throw new ArgumentException(propertyName);

			// Returns the value stored on the component and reads the computed value only when
			// nothing is stored (null); e.g. an unset BackgroundColor yields the computed one.
			return propDesc.GetValue(Component) ?? propDesc.GetComputedValue(Component);
		}
	}
}
