/*
 * Builds a smart-panel block of property editors for one component's text alignment, justification
 * and wrap mode. The constructor creates the alignment pair only when asked to, and the
 * justify-method editor only on top of that pair. Each editor is bound to its property by name.
 * Changes to horizontal alignment turn the justify-method editor on or off. ArrangeItems lays the
 * editors out in two columns and sizes the container to fit. It runs once at the end of
 * construction and again on every resize.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed class AlignmentEditor : DesignerActionContainer
	{
		private readonly TypedValueEditor _verticalAlignmentEditor;

		private readonly TypedValueEditor _horizontalAlignmentEditor;

		private readonly TypedValueEditor _justifyMethodEditor;

		private readonly TypedValueEditor _wrapmodeEditor;

		public AlignmentEditor(IServiceProvider serviceProvider, object component, string horizontalAlignmentProperty, string verticalAlignmentProperty, bool withAlignment, bool withJustifyMethod)
			: base(serviceProvider, false)
		{
			if (withAlignment)
			{
				// Both editors bind by the property names passed in, so the caller chooses which
				// properties of the component hold vertical and horizontal alignment.
				_verticalAlignmentEditor = new TypedValueEditor(base.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.VerticalAlignmentLabel, component, verticalAlignmentProperty);
				_horizontalAlignmentEditor = new TypedValueEditor(base.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.HorizontalAlignmentLabel, component, horizontalAlignmentProperty);
				_horizontalAlignmentEditor.ValueChanged += OnHorizontalAlignmentValueChanged;
				base.Controls.Add(_verticalAlignmentEditor);
				base.Controls.Add(_horizontalAlignmentEditor);
				if (withJustifyMethod)
				{
					_justifyMethodEditor = new TypedValueEditor(base.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.JustifyMethodLabel, component, "TextJustify");
					// Called directly so the justify editor starts with the right Enabled state
					// for the current alignment, before any ValueChanged event has fired.
					OnHorizontalAlignmentValueChanged(null, null);
					base.Controls.Add(_justifyMethodEditor);
				}
			}
			// The wrap-mode editor is always created, so ArrangeItems can use it without a null
			// check.
			_wrapmodeEditor = new TypedValueEditor(base.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.WrapMode, component, "WrapMode");
			base.Controls.Add(_wrapmodeEditor);
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			if (_verticalAlignmentEditor != null && _horizontalAlignmentEditor != null)
			{
				// Each column takes half the width minus half the gutter. For a width of 200 and a
				// gutter of 10, each editor is 95 wide and the right one starts at 105.
				int gutter = LayoutUtils.GetGutter(base.ControlRendering, _verticalAlignmentEditor, _horizontalAlignmentEditor);
				_verticalAlignmentEditor.Top = 0;
				_verticalAlignmentEditor.Width = base.Width / 2 - gutter / 2;
				_verticalAlignmentEditor.Left = 0;
				_horizontalAlignmentEditor.Top = 0;
				_horizontalAlignmentEditor.Width = base.Width / 2 - gutter / 2;
				_horizontalAlignmentEditor.Left = base.Width / 2 + gutter / 2;
			}
			if (_horizontalAlignmentEditor != null && _justifyMethodEditor != null)
			{
				int gutter2 = LayoutUtils.GetGutter(base.ControlRendering, _justifyMethodEditor, _wrapmodeEditor);
				// The second row begins under the horizontal editor, which has the same Top as the
				// vertical one.
				_justifyMethodEditor.Top = _horizontalAlignmentEditor.Bottom;
				_justifyMethodEditor.Width = base.Width / 2 - gutter2 / 2;
				_justifyMethodEditor.Left = 0;
				_wrapmodeEditor.Top = _horizontalAlignmentEditor.Bottom;
				_wrapmodeEditor.Width = base.Width / 2 - gutter2 / 2;
				_wrapmodeEditor.Left = base.Width / 2 + gutter2 / 2;
			}
			else
			{
				// Without the justify row, wrap mode spans the full width, either below the
				// alignment row or at the top when there is none.
				_wrapmodeEditor.Top = ((_verticalAlignmentEditor == null) ? 0 : _verticalAlignmentEditor.Bottom);
				_wrapmodeEditor.Width = base.Width;
				_wrapmodeEditor.Left = 0;
			}
			// The container's height follows its content, so its parent can stack it with other
			// blocks.
			base.Height = _wrapmodeEditor.Bottom;
		}

		private void OnHorizontalAlignmentValueChanged(object s, EventArgs e)
		{
			if (_horizontalAlignmentEditor != null && _justifyMethodEditor != null)
			{
				// Enabled only when the name of the current horizontal alignment value contains
				// "Justify". This is a substring match on ToString(), not a compare against one
				// enum member.
				_justifyMethodEditor.Enabled = _horizontalAlignmentEditor.ComponentProperty.GetValue().ToString().Contains("Justify");
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
