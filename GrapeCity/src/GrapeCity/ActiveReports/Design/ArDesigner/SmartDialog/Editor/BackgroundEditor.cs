/*
 * Builds a two-column background panel for a report control, with editors for BackgroundStyle,
 * BackColor, GradientStyle, BackColor2 and BackgroundPattern. The enabled state follows the
 * current style: gradient style is enabled only for Gradient, pattern only for Pattern, and the
 * second colour for either. This state is set when the children are created and reset on each
 * style change.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	using System;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Resources;
	using System.Windows.Forms;

	internal class BackgroundEditor : SmartPanelControlWithColumn
	{
		TypedValueEditor _backgroundStyleEditor;
		TypedValueEditor _backColorEditor;
		TypedValueEditor _backColor2Editor;
		TypedValueEditor _gradientStyleEditor;
		TypedValueEditor _backgroundPatternEditor;

		public BackgroundEditor(IServiceProvider serviceProvider, ARControl control)
			: base(serviceProvider, control, 2)
		{
		}

		/// <summary>
		/// _backgroundStyleEditor must be created first, because IsGradient and IsPattern read the
		/// style through it.
		/// </summary>
		protected override void InitializeComponent()
		{
			base.InitializeComponent();

			_backgroundStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundStyleLabel, Component, "BackgroundStyle");
			_backgroundStyleEditor.ValueChanged += new EventHandler(BackgroundStyle_ValueChanged);
			Controls.Add(_backgroundStyleEditor);

			_backColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, Component, "BackColor");
			Controls.Add(_backColorEditor);

			_gradientStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedGradientStyleLabel, Component, "GradientStyle");
			_gradientStyleEditor.Enabled = IsGradient;
			Controls.Add(_gradientStyleEditor);

			_backColor2Editor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColor2Label, Component, "BackColor2");
			_backColor2Editor.Enabled = IsGradient || IsPattern;
			Controls.Add(_backColor2Editor);

			_backgroundPatternEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundPatternLabel, Component, "BackgroundPattern");
			_backgroundPatternEditor.Enabled = IsPattern;
			Controls.Add(_backgroundPatternEditor);
		}

		/// <summary>
		/// Reads the component's current value on each access instead of caching it.
		/// </summary>
		bool IsGradient
		{
			get { return (BackgroundStyle)_backgroundStyleEditor.ComponentProperty.GetValue() == BackgroundStyle.Gradient; }
		}

		bool IsPattern
		{
			get { return (BackgroundStyle)_backgroundStyleEditor.ComponentProperty.GetValue() == BackgroundStyle.Pattern; }
		}

		void BackgroundStyle_ValueChanged(object sender, EventArgs e)
		{
			_backColor2Editor.Enabled = IsGradient || IsPattern;
			_gradientStyleEditor.Enabled = IsGradient;
			_backgroundPatternEditor.Enabled = IsPattern;
		}
	}
}
