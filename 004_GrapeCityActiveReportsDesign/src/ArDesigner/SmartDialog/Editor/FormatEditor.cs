/*
 * Builds a block of property editors bound to a section report control: LineSpacing and
 * CharacterSpacing side by side when the flag is set, with MultiLine beneath them. The constructor
 * creates and adds the editors, and ArrangeItems places them again on every resize and sets the
 * block's height to fit.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed partial class FormatEditor : DesignerActionContainer
	{
		public FormatEditor(IServiceProvider serviceProvider, ARControl component, bool showLineSpacing)
			: base(serviceProvider, false)
		{
			_arControl = component;
			_showLineCharSpacing = showLineSpacing;
			// When the flag is false the two spacing editors stay null, and every later use of
			// them sits behind the same flag.
			if (_showLineCharSpacing)
			{
				_lineSpacingEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextEditSmartPanel.LineSpacingLabel, _arControl, "LineSpacing");
				_characterSpacingEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextEditSmartPanel.CharSpacingLabel, _arControl, "CharacterSpacing");
			}
			_multiLineEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.Multiline, _arControl, "MultiLine");
			if (_showLineCharSpacing)
			{
				base.Controls.Add(_lineSpacingEditor);
				base.Controls.Add(_characterSpacingEditor);
			}
			base.Controls.Add(_multiLineEditor);
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			int yStart = 0;
			// The gutter is measured between the two spacing editors when they are shown,
			// otherwise for the MultiLine editor alone.
			int gutter = _showLineCharSpacing ? 
				LayoutUtils.GetGutter(ControlRendering, _lineSpacingEditor, _characterSpacingEditor)
				 : LayoutUtils.GetGutter(ControlRendering, _multiLineEditor);
			// Each editor gets half the width less half the gutter, so Width 300 and gutter 10
			// give 145 each, with the second spacing editor starting 10 past the first one's right
			// edge.
			int editorWidth = Width / 2 - gutter / 2;

			if (_showLineCharSpacing)
			{
				_lineSpacingEditor.Width = editorWidth;
				_characterSpacingEditor.Left = _lineSpacingEditor.Right + gutter;
				_characterSpacingEditor.Width = editorWidth;
				yStart = _lineSpacingEditor.Bottom;
			}
			_multiLineEditor.Top = yStart;
			_multiLineEditor.Width = editorWidth;
			Height = _multiLineEditor.Bottom;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}

	internal partial class LineSettingEditor : SmartPanelControlWithColumn
	{
		public LineSettingEditor(IServiceProvider serviceProvider, ARControl component)
			: base(serviceProvider, component, 2) { }

		/// <summary>
		/// Adds label-above editors for LineStyle, LineWeight and LineColor in that order, without
		/// setting any positions.
		/// </summary>
		protected override void InitializeComponent()
		{
			base.InitializeComponent();
			_lineStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.LineStyle, Component, "LineStyle");
			base.Controls.Add(_lineStyleEditor);

			_lineWeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.LineWeight, Component, "LineWeight");
			base.Controls.Add(_lineWeightEditor);

			_lineColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.LineColor, Component, "LineColor");
			base.Controls.Add(_lineColorEditor);
		}
	}
}
