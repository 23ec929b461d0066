/*
 * Builds a panel that edits one component's alignment and wrap settings through TypedValueEditor
 * children, each bound to a named property of that component. The wrap-mode editor is always
 * present. The vertical and horizontal alignment editors exist only when vertical editing is
 * allowed, and so does the optional justify-method editor, which is enabled only while the
 * horizontal value's text contains "Justify". ArrangeItems places the children in half-width rows
 * and sizes the panel to the last row. It runs once at construction and again on every resize.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	using System;
	using System.Windows.Forms;
	using Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Resources;
	using LayoutUtils = GrapeCity.ActiveReports.Design.Controls.LayoutUtils;

	internal sealed class AlignmentEditor : DesignerActionContainer
	{
		private readonly TypedValueEditor _verticalAlignmentEditor;
		private readonly TypedValueEditor _horizontalAlignmentEditor;
		private readonly TypedValueEditor _justifyMethodEditor;
		private readonly TypedValueEditor _wrapmodeEditor;
		/// <summary>
		/// When allowVertical is false, isJustifyMethodPart has no effect and only the wrap-mode
		/// editor is created. The handler is subscribed before the justify editor exists; until
		/// then it returns early because _justifyMethodEditor is null.
		/// </summary>
		public AlignmentEditor(IServiceProvider serviceProvider, object comp, string horizontalAlignmentProperty, string verticalAlignmentProperty, bool allowVertical, bool isJustifyMethodPart) : base(serviceProvider, false)
		{
			if (allowVertical)
			{
				_verticalAlignmentEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.VerticalAlignmentLabel, comp, verticalAlignmentProperty);
				_horizontalAlignmentEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.HorizontalAlignmentLabel, comp, horizontalAlignmentProperty);
				_horizontalAlignmentEditor.ValueChanged += OnHorizontalAlignmentValueChanged;
				Controls.Add(_verticalAlignmentEditor);
				Controls.Add(_horizontalAlignmentEditor);
				if (isJustifyMethodPart)
				{
					_justifyMethodEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.JustifyMethodLabel, comp, "TextJustify");
					// ValueChanged fires only on later edits, so calling the handler here sets the
					// justify editor's initial enabled state from the current horizontal value.
					OnHorizontalAlignmentValueChanged(null, null);
					Controls.Add(_justifyMethodEditor);
				}
			}
			//WrapMode
			_wrapmodeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.WrapMode, comp, "WrapMode");
			Controls.Add(_wrapmodeEditor);
			// Positions the children at the initial width; OnResize repeats this whenever the
			// width changes.
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			if (_verticalAlignmentEditor != null && _horizontalAlignmentEditor != null)
			{
				int gutter = LayoutUtils.GetGutter(ControlRendering, _verticalAlignmentEditor, _horizontalAlignmentEditor);
				_verticalAlignmentEditor.Top = 0;
				// Each pair splits the width around a gutter using integer division. For example,
				// with Width 300 and gutter 10, both editors are 145 wide and the right one starts
				// at 155.
				_verticalAlignmentEditor.Width = (Width / 2) - (gutter / 2);
				_verticalAlignmentEditor.Left = 0;
				_horizontalAlignmentEditor.Top = 0;
				_horizontalAlignmentEditor.Width = (Width / 2) - (gutter / 2);
				_horizontalAlignmentEditor.Left = (Width / 2) + (gutter / 2);
			}
			// The second row pairs justify and wrap mode only when a justify editor exists.
			// Otherwise the wrap-mode editor takes the full width, either at the top or below the
			// alignment row.
			if (_horizontalAlignmentEditor != null && _justifyMethodEditor != null)
			{
				int gutter = LayoutUtils.GetGutter(ControlRendering, _justifyMethodEditor, _wrapmodeEditor);
				_justifyMethodEditor.Top = _horizontalAlignmentEditor.Bottom;
				_justifyMethodEditor.Width = (Width / 2) - (gutter / 2);
				_justifyMethodEditor.Left = 0;
				_wrapmodeEditor.Top = _horizontalAlignmentEditor.Bottom;
				_wrapmodeEditor.Width = (Width / 2) - (gutter / 2);
				_wrapmodeEditor.Left = (Width / 2) + (gutter / 2);
			}
			else
			{
				//WrapMode;
				_wrapmodeEditor.Top = _verticalAlignmentEditor == null ? 0 : _verticalAlignmentEditor.Bottom;
				_wrapmodeEditor.Width = Width;
				_wrapmodeEditor.Left = 0;
			}			
			// The wrap-mode editor is always the last row, so its bottom gives the panel height.
			Height = _wrapmodeEditor.Bottom;
		}

		void OnHorizontalAlignmentValueChanged(object sender, EventArgs e)
		{
			if (_horizontalAlignmentEditor == null || _justifyMethodEditor == null)
				return;
			// The enum value is matched through its ToString text, so any horizontal alignment
			// whose name contains "Justify" enables the editor.
			_justifyMethodEditor.Enabled = _horizontalAlignmentEditor.ComponentProperty.GetValue().ToString().Contains("Justify");
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
