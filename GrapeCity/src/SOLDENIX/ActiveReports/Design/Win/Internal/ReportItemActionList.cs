/*
 * Supplies designer commands for a grid row or column, applying them either to the report items it
 * contains or to its own properties. Font-style changes are forwarded to the designers of the
 * contained items. Border commands build one set of border values from the row or column's
 * computed style and copy it into every contained item's Style inside a designer transaction.
 * Background color and StyleName commands read or write the component's own properties through the
 * base accessors, and the status methods hide these commands when the properties or style sheets
 * are missing.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	using System.Collections;
	using System.Linq;
	using GrapeCity.ActiveReports.Design.DdrDesigner;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.PageReportModel;
	using System;
	using System.ComponentModel.Design;
	using System.ComponentModel;
	using System.Drawing;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Rendering;

	internal sealed class ReportItemActionList : TextFormattingDesigner
	{
		public ReportItemActionList(IComponent component) : base(component) { }

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			this.InferCommandItems(this, items);

			return items;
		}

		protected override void SetFontStyleChangedState()
		{
			// Marks every contained report item's designer as changed; each item's designer must
			// implement IFontStyleDesigner or the cast throws, and the font-style overrides
			// require Component to be a GridRowColumn.
			ReportItemCollection list = ((GridRowColumn)this.Component).GetReportItems();
			IDesignerHost host = ((GridRowColumn)this.Component).DesignerHost;
			for (int i = 0; i < list.Count; i++)
			{
				((IFontStyleDesigner)host.GetDesigner(list[i])).FontStyleChanged = true;
			}
		}

		protected override bool GetFontStyleResult()
		{
			// Reads the result from the first text item only; when the row or column holds no text
			// item, the result is false.
			TextItem first = ((GridRowColumn)this.Component).GetReportItems().OfType<TextItem>().FirstOrDefault();
			if (first == null)
			{
				return false;
			}
			return ((IFontStyleDesigner)((GridRowColumn)this.Component).DesignerHost.GetDesigner(first)).FontStyleResult;
		}

		#region Command Handlers

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51, "OnBackGroundColorUpdateStatus")]
		private CommandStatus OnBackGroundColor(ICollection param, out ICollection output)
		{
			return this.DoSetBackColor(param, out output, false);
		}

		[UICommand("056846AA-A0F9-4EAF-81AC-62DF4AA6A965", 1810)]
		private CommandStatus OnBackColorDlg(ICollection param, out ICollection output)
		{
			// A null, empty or all-null argument collection opens the chooser for BackgroundColor;
			// any other argument is written directly.
			return this.DoSetBackColor(param, out output, param == null || param.Cast<object>().All(param1 => param1 == null));
		}

		private CommandStatus DoSetBackColor(ICollection param, out ICollection output, bool showDialog)
		{
			output = param;

			// Unlike DoSetColor in the base class, a missing property reports UnsupportedCommand
			// rather than NoError.
			if (TypeDescriptor.GetProperties(this.Component)["BackgroundColor"] == null)
			{
				return CommandStatus.UnsupportedCommand;
			}

			if (showDialog)
			{
				Color backColor = this.GetColorWithDialog("BackgroundColor");
				if (backColor.IsEmpty)
				{
					return CommandStatus.NoError;
				}

				// Unlike the Color handler, the color is stored by its Name when it has one and as an
				// HTML color string otherwise, with no conversion through ToDdrColor.
				string colorName = backColor.IsNamedColor ? backColor.Name : ColorTranslator.ToHtml(backColor);
				param = new[] { colorName };
				output = ReportDesignerCommandHandler.StringToOutputParams(colorName);
			}

			// A null param reads and evaluates the current BackgroundColor into output; a single
			// string argument is stored as a new expression, and anything else changes nothing.
			if (param == null)
			{
				string colorString = this.Evaluator.EvaluateAsString(this.GetComponentProperty("BackgroundColor") as ExpressionInfo);
				output = ReportDesignerCommandHandler.StringToOutputParams(colorString);
			}
			else if (param.Count == 1)
			{
				object item = param.Cast<object>().First();
				if (!(item is string))
				{
					return CommandStatus.NoError;
				}

				this.SetComponentProperty("BackgroundColor", ExpressionInfo.FromString(item as string));
			}

			return CommandStatus.NoError;
		}

		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 272)]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 277)]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 273)]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 274)]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 275)]
		[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 276)]
		private CommandStatus OnBorderStyles(ICollection param, out ICollection output)
		{
			output = null;
			object[] args = new object[2];
			// Expects exactly two arguments: the command id as an int and a
			// BorderDefaults.BorderSpec. The id acted on is the one read from the arguments, not
			// the one in the attribute that routed the call.
			if (param == null || param.Count != 2)
			{
				return CommandStatus.CreateExecutionError("Invalid parameters");
			}
			else
			{
				param.CopyTo(args, 0);
				if (!(args[0] is int) || !(args[1] is BorderDefaults.BorderSpec))
				{
					return CommandStatus.CreateExecutionError("Invalid parameters");
				}
			}

			// A component that is not a GridRowColumn is left unchanged and the call still reports
			// success.
			GridRowColumn selComp = this.Component as GridRowColumn;
			if (selComp == null)
			{
				return CommandStatus.NoError;
			}

			//获取命令id和边框数据
			int id = (int)args[0];
			BorderDefaults.BorderSpec bd = (BorderDefaults.BorderSpec)args[1];

			// The Style descriptor is looked up once on the ReportItem type and reused to set the
			// style on each contained item.
			PropertyDescriptor styleProp = TypeDescriptor.GetProperties(typeof(ReportItem))["Style"];
			if (styleProp == null)
			{
				return CommandStatus.CreateExecutionError("Unknown errors");
			}
			//复制一份原来的边框数据
			IBorderStyle curBorderStyle = selComp.StyleDesigner.ComputedStyle.BorderStyle;
			BorderStyle newBorderStyle = new BorderStyle
			{
				Default = curBorderStyle.Default,
				Left = curBorderStyle.Left,
				Right = curBorderStyle.Right,
				Top = curBorderStyle.Top,
				Bottom = curBorderStyle.Bottom
			};

			IBorderColor curBorderColor = selComp.StyleDesigner.ComputedStyle.BorderColor;
			BorderColor newBorderColor = new BorderColor
			{
				Default = curBorderColor.Default,
				Left = curBorderColor.Left,
				Right = curBorderColor.Right,
				Top = curBorderColor.Top,
				Bottom = curBorderColor.Bottom
			};

			IBorderWidth curBorderWidth = selComp.StyleDesigner.ComputedStyle.BorderWidth;
			BorderWidth newBorderWidth = new BorderWidth
			{
				Default = curBorderWidth.Default,
				Left = curBorderWidth.Left,
				Right = curBorderWidth.Right,
				Top = curBorderWidth.Top,
				Bottom = curBorderWidth.Bottom
			};

			DesignerTransaction dt = null;
			// With no designer host the changes are applied without a transaction, and nothing is
			// committed or cancelled.
			IDesignerHost host = this.GetService(typeof(IDesignerHost)) as IDesignerHost;

			if (host != null)
			{
				dt = host.CreateTransaction();
			}

			try
			{
				//根据命令进行处理
				string width = BorderDefaults.ValidateWidth(bd.Width);
				switch (id)
				{
					// 272 and 277 reset the four sides to empty expressions so only Default stays
					// set; 272 then sets None, Black and 1pt, while 277 takes style, color and
					// width from the spec.
					case 272:
					case 277:
						{
							//无边框或者所有边框都修改，需要清空单边边框值
							newBorderStyle.Left = newBorderStyle.Right = newBorderStyle.Top = newBorderStyle.Bottom = ExpressionInfo.FromString("");
							newBorderColor.Left = newBorderColor.Right = newBorderColor.Top = newBorderColor.Bottom = ExpressionInfo.FromString("");
							newBorderWidth.Left = newBorderWidth.Right = newBorderWidth.Top = newBorderWidth.Bottom = ExpressionInfo.FromString("");

							//设置统一边框属性
							if (272 == id)
							{
								newBorderStyle.Default = ExpressionInfo.FromString("None");
								newBorderColor.Default = ExpressionInfo.FromString("Black");
								newBorderWidth.Default = ExpressionInfo.FromString("1pt");
							}
							else
							{
								newBorderStyle.Default = ExpressionInfo.FromString(bd.Style);
								newBorderColor.Default = ExpressionInfo.FromString(bd.Color);
								newBorderWidth.Default = ExpressionInfo.FromString(width);
							}
						}
						break;
					// 273 to 276 each change one side only: top, bottom, left and right. Default
					// and the other sides keep the computed values copied above.
					case 273:
						{
							newBorderStyle.Top = ExpressionInfo.FromString(bd.Style);
							newBorderColor.Top = ExpressionInfo.FromString(bd.Color);
							newBorderWidth.Top = ExpressionInfo.FromString(width);
						}
						break;
					case 274:
						{
							newBorderStyle.Bottom = ExpressionInfo.FromString(bd.Style);
							newBorderColor.Bottom = ExpressionInfo.FromString(bd.Color);
							newBorderWidth.Bottom = ExpressionInfo.FromString(width);
						}
						break;
					case 275:
						{
							newBorderStyle.Left = ExpressionInfo.FromString(bd.Style);
							newBorderColor.Left = ExpressionInfo.FromString(bd.Color);
							newBorderWidth.Left = ExpressionInfo.FromString(width);
						}
						break;
					case 276:
						{
							newBorderStyle.Right = ExpressionInfo.FromString(bd.Style);
							newBorderColor.Right = ExpressionInfo.FromString(bd.Color);
							newBorderWidth.Right = ExpressionInfo.FromString(width);
						}
						break;
					// An unknown id throws here, and the catch below turns it into a cancelled
					// transaction and an execution error.
					default:
						throw new InvalidOperationException("Invalid border style command");
				}
				//设置控件新的边框值
				ReportItemCollection reportItems = selComp.GetReportItems();
				// Every contained item receives the same fifteen border values, so items that had
				// different borders end up with the row or column's computed borders plus this
				// change.
				if (reportItems != null)
				{
					foreach (ReportItem reportItem in reportItems)
					{
						// The item's style is cloned and the clone is assigned through the
						// descriptor, so the existing Style object is not modified in place.
						Style newStyle = (Style)ReportDesignHelpers.Clone(reportItem.Style);
						newStyle.BorderStyle.Default = newBorderStyle.Default;
						newStyle.BorderStyle.Top = newBorderStyle.Top;
						newStyle.BorderStyle.Left = newBorderStyle.Left;
						newStyle.BorderStyle.Right = newBorderStyle.Right;
						newStyle.BorderStyle.Bottom = newBorderStyle.Bottom;

						newStyle.BorderColor.Default = newBorderColor.Default;
						newStyle.BorderColor.Top = newBorderColor.Top;
						newStyle.BorderColor.Left = newBorderColor.Left;
						newStyle.BorderColor.Right = newBorderColor.Right;
						newStyle.BorderColor.Bottom = newBorderColor.Bottom;

						newStyle.BorderWidth.Default = newBorderWidth.Default;
						newStyle.BorderWidth.Top = newBorderWidth.Top;
						newStyle.BorderWidth.Left = newBorderWidth.Left;
						newStyle.BorderWidth.Right = newBorderWidth.Right;
						newStyle.BorderWidth.Bottom = newBorderWidth.Bottom;

						styleProp.SetValue(reportItem, newStyle);
					}
				}
			}
			catch
			{
				// Any exception from width validation, the switch or a property set cancels the
				// transaction, which attempts to roll back items already changed in the loop, and
				// returns an execution error.
				if (dt != null)
				{
					dt.Cancel();
				}

				return CommandStatus.CreateExecutionError("Failed to change border style properties");
			}

			// Commit happens only after every item has been updated without an exception.
			if (dt != null)
			{
				dt.Commit();
			}

			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 81, "OnStyleNameUpdateStatus")]
		private CommandStatus OnStyleName(ICollection param, out ICollection output)
		{
			output = null;

			// Returns UnsupportedCommand when the component has no StyleName property.
			if (TypeDescriptor.GetProperties(this.Component)["StyleName"] == null)
			{
				return CommandStatus.UnsupportedCommand;
			}

			// A null param reads and evaluates the current StyleName into output; otherwise the
			// arguments are joined into one string by InputParamsToString and stored as the new
			// expression, with no check on their count or type.
			if (param == null)
			{
				string propertyValue = this.Evaluator.EvaluateAsString(this.GetComponentProperty("StyleName") as ExpressionInfo);
				output = ReportDesignerCommandHandler.StringToOutputParams(propertyValue);
			}
			else
			{
				ExpressionInfo newName =
					  ExpressionInfo.FromString(ReportDesignerCommandHandler.InputParamsToString(param));
				this.SetComponentProperty("StyleName", newName);
			}

			return CommandStatus.NoError;
		}

		#endregion Command Handlers

		#region Command Status

		private CommandState OnBackGroundColorUpdateStatus(int id)
		{
			// Background color commands are available only when the component has a
			// BackgroundColor property; the id is not used.
			return new CommandState(TypeDescriptor.GetProperties(this.Component)["BackgroundColor"] != null, false);
		}

		private CommandState OnStyleNameUpdateStatus(int id)
		{
			// StyleName commands are visible only when the property exists, an IStyleSheetService
			// is available and its style sheet holds at least one entry.
			bool visible = TypeDescriptor.GetProperties(this.Component)["StyleName"] != null;
			if (visible)
			{
				IStyleSheetService service = this.GetService(typeof(IStyleSheetService)) as IStyleSheetService;
				if (service == null || service.StyleSheet.Count == 0)
				{
					visible = false;
				}
			}

			return new CommandState(visible, false);
		}

		#endregion Command Status
		/// <summary>
		/// 获取属性，如果不设置不存在取值异常
		/// </summary>
		protected override object GetComponentProperty(string propertyName)
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(this.Component)[propertyName];
			if (pd == null)
			{
				throw new ArgumentException(propertyName);
			}

			// When the stored value is null the computed value is returned instead; a non-null
			// stored value is returned as it is, unlike the base accessor, which always returns
			// the computed value.
			if (pd.GetValue(this.Component) == null)
			{
				return pd.GetComputedValue(this.Component);
			}

			return pd.GetValue(this.Component);
		}
	}
}
