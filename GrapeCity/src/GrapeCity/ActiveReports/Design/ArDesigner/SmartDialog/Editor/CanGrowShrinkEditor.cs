/*
 * Builds a vertical stack of editors for a component's sizing behaviour. A heading label is always
 * present. Label-less CanGrow and CanShrink editors are added when growing and shrinking are
 * allowed, and ShrinkToFit and MinCondenseRate editors are added for text items. ArrangeItems
 * stretches each child to the panel width and places it directly below the previous one, then sets
 * the panel height to the final bottom. The layout runs at construction and on every resize.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	using System;
	using System.ComponentModel;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Resources;
	using System.Windows.Forms;

	internal sealed class CanGrowShrinkEditor : DesignerActionContainer
	{

		readonly ControlGroupHeadingLabel _tbHeightLabel;
		/// <summary>
		/// These flags decide which editor fields are non-null. ArrangeItems tests the flags, not
		/// the fields, so both must stay in step with the constructor.
		/// </summary>
		readonly bool _allowCanGrowShrink;
		readonly TypedValueEditor _canIncreaseBox;
		readonly TypedValueEditor _canDecreaseBox;
		readonly TypedValueEditor _minCondenseRateEditor;
		readonly bool _isTextItem;
		readonly TypedValueEditor _shrinkToFitBox;

		/// <summary>
		/// Shows the grow and shrink editors and leaves out the text-item editors.
		/// </summary>
		public CanGrowShrinkEditor(IServiceProvider serviceProvider, IComponent comp, string headingText)
			: this(serviceProvider, comp, headingText, true, false)
		{
		}

		public CanGrowShrinkEditor(IServiceProvider serviceProvider, IComponent comp, string headingText, bool allowCanGrowShrink, bool isTextItem)
			: base(serviceProvider, false)
		{
			_allowCanGrowShrink = allowCanGrowShrink;
			_isTextItem = isTextItem;

			_tbHeightLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = headingText };
			Controls.Add(_tbHeightLabel);
			if (_allowCanGrowShrink)
			{
				_canIncreaseBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.CanIncreaseToAccommodateContents, comp, "CanGrow");
				Controls.Add(_canIncreaseBox);

				_canDecreaseBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.CanDescreaseToAccommodateContents, comp, "CanShrink");
				Controls.Add(_canDecreaseBox);
			}
			if (_isTextItem)
			{
				_shrinkToFitBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.ShrinkToFit, comp, "ShrinkToFit");
				Controls.Add(_shrinkToFitBox);

				_minCondenseRateEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextEditSmartPanel.MinCondenseRateLabel, comp, "MinCondenseRate");
				Controls.Add(_minCondenseRateEditor);
			}
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			_tbHeightLabel.Width = Width;
			// bottom is the running y-coordinate where the next child goes, starting under the
			// heading. If both flags are false, the panel height equals the heading's bottom.
			int bottom = _tbHeightLabel.Bottom;

			if (_allowCanGrowShrink)
			{
				_canIncreaseBox.Top = bottom;
				_canIncreaseBox.Width = Width;
				bottom = _canIncreaseBox.Bottom;

				_canDecreaseBox.Top = bottom;
				_canDecreaseBox.Width = Width;
				bottom = _canDecreaseBox.Bottom;
			}
			if (_isTextItem)
			{
				_shrinkToFitBox.Top = bottom;
				_shrinkToFitBox.Width = Width;
				bottom = _shrinkToFitBox.Bottom;

				_minCondenseRateEditor.Top = bottom;
				_minCondenseRateEditor.Width = Width;
				bottom = _minCondenseRateEditor.Bottom;
			}
			Height = bottom;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
