/*
 * Renders a check-box report item by running its compiled program against the current data scope.
 * The checked state, value and action come from program delegates invoked with DataScope, while
 * alignment and data-element settings are read from the model definition. ContentValue turns the
 * evaluated value into text and caches it, unless the program asks for re-evaluation on every
 * read.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using ICheckBoxModel = GrapeCity.ActiveReports.PageReportModel.CheckBox;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// This report item represents an on/off check box control.
	/// </summary>
	internal sealed class CheckBox : ReportItemRenderer<ICheckBoxModel, CheckBoxProgram>, ICheckBox
	{
		private string _contentValue;

		public CheckBox(CheckBoxProgram program, IDataScopeInternal dataScope): base(program, dataScope)
		{}

		public DataElementStyle DataElementStyle
		{
			get
			{
				switch (ReportItemDefinition.DataElementStyle)
				{
					case PageReportModel.DataElementStyle.Auto:
						// Auto defers to the parent report's setting and falls back to
						// AttributeNormal when there is no parent report.
						return ParentReport?.DataElementStyle ?? DataElementStyle.AttributeNormal;
					case PageReportModel.DataElementStyle.AttributeNormal: return DataElementStyle.AttributeNormal;
					case PageReportModel.DataElementStyle.ElementNormal: return DataElementStyle.ElementNormal;
					// Any model value not matched above maps to ElementNormal.
					default: return DataElementStyle.ElementNormal;
				}
			}
		}
		public override DataElementOutput DataElementOutput => RenderTools.ConvertRdlDataElementOutput(ReportItemDefinition.DataElementOutput, ReportItemDefinition);
		public bool Checked => Program.Checked.Invoke(DataScope);
		public PageReportModel.CheckAlignment CheckAlignment => ReportItemDefinition.CheckAlignment;
		public object Value => Program.Value.Invoke(DataScope);

		private bool NeedsEvaluation
		{
			get { return Program.AlwaysEvaluate; }
		}

		public string ContentValue
		{
			get
			{
				// The cached string is reused unless the program has AlwaysEvaluate set. A null
				// value becomes string.Empty, which is non-null, so it is cached like any other
				// result.
				if (_contentValue == null || NeedsEvaluation)
				{
					var value = Value;
					if (value == null)
						_contentValue = string.Empty;
					else
						_contentValue = NeedsFormatting ? LayoutService.Format(value, Style) : value.ToString();
				}
				return _contentValue;
			}
		}
		/// <summary>
		/// The formatting service is used only when the style is an IStyleExtended that reports
		/// NeedsFormatting; otherwise ContentValue falls back to ToString().
		/// </summary>
		bool NeedsFormatting => Style is IStyleExtended extended && extended.NeedsFormatting;

		IFormattingService LayoutService => (IFormattingService)GetService(typeof(IFormattingService));
		public override IAction Action
		{
			get
			{
				// When no action is defined, the shared EmptyAction instance is returned instead
				// of null.
				if (Program.Action == null)
				{
					return EmptyAction.Instance;
				}
				return Program.Action.Create(DataScope, null);
			}
		}
	}
}
