/*
 * Edits a report control's background style, two colors, gradient style and pattern, each through
 * a property editor bound by name. Whenever the style changes, the dependent editors are enabled
 * to match: gradient style only for Gradient, pattern only for Pattern, and the second color for
 * either one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal class BackgroundEditor : SmartPanelControlWithColumn
	{
		private TypedValueEditor _backgroundStyleEditor;
		private TypedValueEditor _backColorEditor;
		private TypedValueEditor _backColor2Editor;
		private TypedValueEditor _gradientStyleEditor;
		private TypedValueEditor _backgroundPatternEditor;

		public BackgroundEditor(IServiceProvider serviceProvider, ARControl component) 
			: base(serviceProvider, component, 2)
		{
		}

		protected override void InitializeComponent()
		{
			base.InitializeComponent();

			_backgroundStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundStyleLabel, Component, "BackgroundStyle");
			_backgroundStyleEditor.ValueChanged += BackgroundStyle_ValueChanged;
			Controls.Add(_backgroundStyleEditor);

			_backColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, Component, "BackColor");
			Controls.Add(_backColorEditor);

			_gradientStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedGradientStyleLabel, Component,
				"GradientStyle");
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
		/// Reads the style editor's current value, so the style editor must be created before
		/// either check is used.
		/// </summary>
		private bool IsGradient => (BackgroundStyle)_backgroundStyleEditor.ComponentProperty.GetValue() == BackgroundStyle.Gradient;

		private bool IsPattern => (BackgroundStyle)_backgroundStyleEditor.ComponentProperty.GetValue() == BackgroundStyle.Pattern;

		private void BackgroundStyle_ValueChanged(object sender, EventArgs e)
		{
			_backColor2Editor.Enabled = IsGradient || IsPattern;
			_gradientStyleEditor.Enabled = IsGradient;
			_backgroundPatternEditor.Enabled = IsPattern;
		}
	}
}
