/*
 * Shows a heading and one or two unlabelled editors bound to an ARControl's RightToLeft property
 * and, if requested, its VerticalText property. ArrangeItems places the editors on one row under
 * the heading and splits the width when both are present. It runs at construction and on each
 * resize.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed class TextDirectionEditor : DesignerActionContainer
	{
		private readonly ARControl _arControl;
		private readonly ControlGroupHeadingLabel _textDirectionLabel;
		private readonly TypedValueEditor _directionEditor;
		private readonly TypedValueEditor _verticalTextEditor;
		private readonly bool _showVerticalText;


        public TextDirectionEditor(IServiceProvider serviceProvider, ARControl arControl, bool showVerticalText) : base(serviceProvider, false)
		{
			_arControl = arControl;
			_showVerticalText = showVerticalText;

			_textDirectionLabel = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = CommonSmartPanel.TextDirection
			};

			string directionStr = TextEditSmartPanel.RightToLeftLabel;

			_directionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, directionStr, _arControl, "RightToLeft");
			// When showVerticalText is false this field stays null, so every later use is guarded
			// by the same flag.
			if (showVerticalText)
			{
				_verticalTextEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, TextEditSmartPanel.VerticalTextLabel, _arControl, "VerticalText");
			}

			Controls.Add(_textDirectionLabel);
			Controls.Add(_directionEditor);
			if (_showVerticalText)
			{
				Controls.Add(_verticalTextEditor);
			}

			ArrangeItems();
		}

		private void ArrangeItems()
		{
			_textDirectionLabel.Width = Width;
			var curTop = _textDirectionLabel.Bottom;
			if (_showVerticalText)
			{
				var gutter = LayoutUtils.GetGutter(ControlRendering, _directionEditor, _verticalTextEditor);
				// For example, Width 200 and gutter 8 give 96 per editor, with the second starting
				// 8 pixels after the first one's right edge.
				var newWidth = Width / 2 - gutter / 2;
				_directionEditor.Width = newWidth;
				_directionEditor.Top = curTop;
				_verticalTextEditor.Left = _directionEditor.Right + gutter;
				_verticalTextEditor.Width = newWidth;
				_verticalTextEditor.Top = curTop;
			}
			else
			{
				_directionEditor.Width = Width;
				_directionEditor.Top = curTop;
			}

			// Height follows the direction editor, whose top the vertical text editor shares.
			Height = _directionEditor.Bottom;
		}

		/// <summary>Raises the Resize event.</summary>
		/// <param name="e">The event data.</param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
