/*
 * Edits a component's Padding through four label-above editors bound to the Top, Bottom, Left and
 * Right members of a PaddingEx object. Whenever one editor validates, a new PaddingEx is built
 * from all four values and written back through the component property. ArrangeItems lays the
 * editors out as a cross and is rerun on every resize.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed partial class PaddingEditor : DesignerActionContainer
	{
		public PaddingEditor(IServiceProvider serviceProvider, IComponent component, PaddingEx padding)
			: base(serviceProvider, false)
		{
			// The component property is the write target, while the editors read from and bind to
			// the separate PaddingEx passed in.
			_componentProperty = ComponentProperty.Create(component, "Padding");
			_padding = padding;

			_topPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove,
				CommonSmartPanel.PaddingTop, _padding, "Top");
			_topPaddingEditor.Validated += OnUiValidated;
			_bottomPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove,
				CommonSmartPanel.PaddingBottom, _padding, "Bottom");
			_bottomPaddingEditor.Validated += OnUiValidated;
			_leftPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove,
				CommonSmartPanel.PaddingLeft, _padding, "Left");
			_leftPaddingEditor.Validated += OnUiValidated;
			_rightPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove,
				CommonSmartPanel.PaddingRight, _padding, "Right");
			_rightPaddingEditor.Validated += OnUiValidated;

			base.Controls.Add(_topPaddingEditor);
			base.Controls.Add(_leftPaddingEditor);
			base.Controls.Add(_rightPaddingEditor);
			base.Controls.Add(_bottomPaddingEditor);
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			_topPaddingEditor.Top = 0;
			_topPaddingEditor.Width = Width / 3;
			// Top is a third of the width and centred, so Width 300 gives width 100 at Left 100.
			_topPaddingEditor.Left = (Width - _topPaddingEditor.Width) / 2;

			// Left and right share one row under the top editor; with Width 300 left spans 0 to
			// 100 and right spans 200 to 300.
			_leftPaddingEditor.Left = 0;
			_leftPaddingEditor.Width = Width / 3;

			_leftPaddingEditor.Top = _topPaddingEditor.Bottom;
			_rightPaddingEditor.Top = _leftPaddingEditor.Top;
			_rightPaddingEditor.Width = _leftPaddingEditor.Width;
			_rightPaddingEditor.Left = Width - _rightPaddingEditor.Width;

			// Bottom copies the top editor's Left and Width so that the two are centred in one
			// column.
			_bottomPaddingEditor.Left = _topPaddingEditor.Left;
			_bottomPaddingEditor.Top = _leftPaddingEditor.Bottom;
			_bottomPaddingEditor.Width = _topPaddingEditor.Width;
			Height = _bottomPaddingEditor.Bottom;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}

		private void OnUiValidated(object sender, EventArgs e)
		{
			if (sender is TypedValueEditor)
			{
				// The PaddingEx constructor takes left, top, right, bottom in that order, which
				// differs from the top, bottom, left, right order in which the editors are
				// created.
				_componentProperty.SetValue(new PaddingEx((int)_leftPaddingEditor.Value,
					(int)_topPaddingEditor.Value, (int)_rightPaddingEditor.Value, (int)_bottomPaddingEditor.Value));
			}
		}
	}
}
