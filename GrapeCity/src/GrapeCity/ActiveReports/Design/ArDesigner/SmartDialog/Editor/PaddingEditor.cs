/*
 * Edits a component's padding through four numeric editors arranged like a compass: top centred,
 * left and right on one row, bottom centred below. The editors are bound to the PaddingEx instance
 * passed in. Each editor's Validated event builds a new PaddingEx from all four values and writes
 * it to the component's Padding property. Layout runs at construction and on every resize, and
 * sets the panel height to fit.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed class PaddingEditor : DesignerActionContainer
	{
		private TypedValueEditor _topPaddingEditor;
		private TypedValueEditor _bottomPaddingEditor;
		private TypedValueEditor _leftPaddingEditor;
		private TypedValueEditor _rightPaddingEditor;
		private PaddingEx _padding;
        private ComponentProperty _componentProperty;

		public PaddingEditor(IServiceProvider serviceProvider, System.ComponentModel.IComponent component, PaddingEx padding) : base(serviceProvider, false)
		{
            // Edits are written through this wrapper rather than through _padding, so each edit is
            // assigned to the component as a whole new value.
            _componentProperty = ComponentProperty.Create(component, "Padding");
			_padding = padding;
            _topPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.PaddingTop, _padding, "Top");
            _topPaddingEditor.Validated += OnUiValidated;
			_bottomPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.PaddingBottom, _padding, "Bottom");
			_bottomPaddingEditor.Validated += OnUiValidated;
			_leftPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.PaddingLeft, _padding, "Left");
			_leftPaddingEditor.Validated += OnUiValidated;
			_rightPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.PaddingRight, _padding, "Right");
			_rightPaddingEditor.Validated += OnUiValidated;
			Controls.Add(_topPaddingEditor);
			Controls.Add(_leftPaddingEditor);
			Controls.Add(_rightPaddingEditor);
			Controls.Add(_bottomPaddingEditor);
			ArrangeItems();
		}

		/// <summary>
		/// Width 300 makes each editor 100 wide: top and bottom at left 100, left at 0, right at
		/// 200. Rows stack by each editor's Bottom, and the panel height ends at the bottom editor.
		/// </summary>
		private void ArrangeItems()
		{
			_topPaddingEditor.Top = 0;
			_topPaddingEditor.Width = Width / 3;
			_topPaddingEditor.Left = (Width - _topPaddingEditor.Width) / 2;

			_leftPaddingEditor.Left = 0;
			_leftPaddingEditor.Width = Width / 3;
			_leftPaddingEditor.Top = _topPaddingEditor.Bottom;

			_rightPaddingEditor.Top = _leftPaddingEditor.Top;
			_rightPaddingEditor.Width = _leftPaddingEditor.Width;
			_rightPaddingEditor.Left = Width - _rightPaddingEditor.Width;

			_bottomPaddingEditor.Left = _topPaddingEditor.Left;
			_bottomPaddingEditor.Top = _leftPaddingEditor.Bottom;
			_bottomPaddingEditor.Width = _topPaddingEditor.Width;

			Height = _bottomPaddingEditor.Bottom;
		}

		/// <summary>Raises the Resize event.</summary>
		/// <param name="e">The event data.</param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}

		private void OnUiValidated(object sender, EventArgs e)
		{
			if(sender is TypedValueEditor)
            {
                // PaddingEx receives left, top, right and bottom in that order, which differs from
                // the top-first order of the editors. Each Value is cast to int.
                _componentProperty.SetValue(new PaddingEx((int)_leftPaddingEditor.Value, (int)_topPaddingEditor.Value, (int)_rightPaddingEditor.Value, (int)_bottomPaddingEditor.Value));
            }
		}
	}
}
