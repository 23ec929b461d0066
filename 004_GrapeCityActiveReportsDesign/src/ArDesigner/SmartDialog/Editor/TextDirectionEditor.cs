/*
 * Shows a "text direction" heading above a RightToLeft editor and, when requested, a VerticalText
 * editor, all bound to one section report control. The constructor creates and adds the controls,
 * and ArrangeItems lays them out under the heading again on each resize, with the block's height
 * ending at the editor row.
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
	internal sealed partial class TextDirectionEditor : DesignerActionContainer
	{
		public TextDirectionEditor(IServiceProvider serviceProvider, ARControl arControl, bool showVertical)
			: base(serviceProvider, false)
		{
			_arControl = arControl;
			_showVerticalText = showVertical;

			_textDirectionLabel = new ControlGroupHeadingLabel(ServiceProvider);
			_textDirectionLabel.Text = CommonSmartPanel.TextDirection;

			string rightText = TextEditSmartPanel.RightToLeftLabel;
			_directionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, rightText, _arControl, "RightToLeft");

			// When vertical text is not requested this editor stays null, and ArrangeItems touches
			// it only under the same flag.
			if (showVertical)
			{
				_verticalTextEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, TextEditSmartPanel.VerticalTextLabel, _arControl, "VerticalText");
			}

			base.Controls.Add(_textDirectionLabel);
			base.Controls.Add(_directionEditor);
			if (_showVerticalText)
			{
				base.Controls.Add(_verticalTextEditor);
			}
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			_textDirectionLabel.Width = Width;
			// The editor row starts directly below the heading, which is stretched to the full
			// width.
			int yStart = _textDirectionLabel.Bottom;
			if (_showVerticalText)
			{
				int gutter = LayoutUtils.GetGutter(ControlRendering, _directionEditor, _verticalTextEditor);
				// With both editors shown, each gets half the width less half the gutter; Width
				// 240 and gutter 12 give 114 each, with VerticalText starting at 126.
				int editorWidth = Width / 2 - gutter / 2;
				_directionEditor.Width = editorWidth;
				_directionEditor.Top = yStart;

				_verticalTextEditor.Left = _directionEditor.Right + gutter;
				_verticalTextEditor.Width = editorWidth;
				_verticalTextEditor.Top = yStart;
			}
			else
			{
				// With no VerticalText editor, RightToLeft takes the full width.
				_directionEditor.Width = Width;
				_directionEditor.Top = yStart;
			}
			// Both editors share one Top, so the RightToLeft editor's Bottom ends the row in
			// either case.
			Height = _directionEditor.Bottom;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
