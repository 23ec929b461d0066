/*
 * Extends the text item program with a text box's initial toggle state, its toggle-item role, a
 * drillthrough flag and interactivity. A text box with a non-empty user sort expression, or one
 * that acts as a toggle item, is interactive, and the IsStatic override then reports it as
 * non-static even when its expressions are constant. StaticInstance and LayoutProgram are plain
 * slots that other code fills and reads.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Program to build/retrieve/update/render for <see cref="T:GrapeCity.ActiveReports.PageReportModel.TextBox" /> items.
	/// </summary>
	/// <seealso cref="T:GrapeCity.ActiveReports.Rendering.Components.ReportItemProgram`1" />
	internal sealed class TextBoxProgram : TextItemProgram<TextBox>
	{
		public readonly EvalFunc<string> InitialToggleState;

		public readonly bool IsToggleItem;

		private bool isInteractive;

		private ITextBox staticInstance;

		private object layoutProgram;

		private bool hasDrillthroughAction;

		public ITextBox StaticInstance
		{
			get
			{
				return staticInstance;
			}
			set
			{
				staticInstance = value;
			}
		}

		public object LayoutProgram
		{
			get
			{
				return layoutProgram;
			}
			set
			{
				layoutProgram = value;
			}
		}

		public bool HasDrillthroughAction
		{
			get
			{
				return hasDrillthroughAction;
			}
			private set
			{
				hasDrillthroughAction = value;
			}
		}

		public TextBoxProgram(IProgramLocalizationServices services, TextBox item, Content dataContent, StyleProgram style = null, RenderingOptions options = null)
			: base(services, item, dataContent, style, options)
		{
			// Falls back to the string "False" as the initial toggle state.
			InitialToggleState = CompileExpression(item.ToggleImage.InitialState, "False");
			// Asks the rendering context's toggle map whether this text box is used as a toggle
			// item.
			IsToggleItem = RenderingContext.ToggleMap.IsToggle(base.Definition);
			// Set only when a drillthrough action has at least one non-constant parameter.
			HasDrillthroughAction = base.Definition.Action.Drillthrough != null && System.Linq.Enumerable.Any<Parameter>(base.Definition.Action.Drillthrough.Parameters, parameter => !parameter.Value.IsConstant);
			if ((item.UserSort != null && !ExpressionExtensions.IsNullOrEmpty(item.UserSort.SortExpression)) || IsToggleItem)
			{
				isInteractive = true;
			}
		}

		public override bool IsStatic
		{
			get
			{
				return !isInteractive && base.IsStatic;
			}
		}
	}
}
