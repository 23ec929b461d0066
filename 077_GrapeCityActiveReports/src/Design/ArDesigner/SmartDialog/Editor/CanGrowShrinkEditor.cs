/*
 * Builds a vertical stack of editors under a heading for a component's growth and shrink settings.
 * Two flags set at construction decide which editors exist. One adds the CanGrow/CanShrink check
 * boxes and the other adds ShrinkToFit plus MinCondenseRate for text items. ArrangeItems lays out
 * only the groups that were created. It stacks each editor directly under the previous one at full
 * width and sets the container height to the last Bottom. It runs in the constructor and after
 * every resize, so the layout follows width changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed class CanGrowShrinkEditor : DesignerActionContainer
	{
		private readonly ControlGroupHeadingLabel _tbHeightLabel;

		private readonly bool _allowCanGrowShrink;

		private readonly TypedValueEditor _canIncreaseBox;

		private readonly TypedValueEditor _canDecreaseBox;

		private readonly TypedValueEditor _minCondenseRateEditor;

		private readonly bool _isTextItem;

		private readonly TypedValueEditor _shrinkToFitBox;

		/// <summary>
		/// The short form shows grow/shrink options only, as for a non-text item.
		/// </summary>
		public CanGrowShrinkEditor(IServiceProvider serviceProvider, IComponent component, string headingText)
			: this(serviceProvider, component, headingText, allowCanGrowShrink: true, isTextItem: false)
		{
		}

		public CanGrowShrinkEditor(IServiceProvider serviceProvider, IComponent component, string headingText, bool allowCanGrowShrink, bool isTextItem)
			: base(serviceProvider, false)
		{
			_allowCanGrowShrink = allowCanGrowShrink;
			_isTextItem = isTextItem;
			// The heading is always present and is always the first row.
			_tbHeightLabel = new ControlGroupHeadingLabel(base.ServiceProvider)
			{
				Text = headingText
			};
			base.Controls.Add(_tbHeightLabel);
			if (_allowCanGrowShrink)
			{
				_canIncreaseBox = new TypedValueEditor(base.ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.CanIncreaseToAccommodateContents, component, "CanGrow");
				base.Controls.Add(_canIncreaseBox);
				_canDecreaseBox = new TypedValueEditor(base.ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.CanDescreaseToAccommodateContents, component, "CanShrink");
				base.Controls.Add(_canDecreaseBox);
			}
			if (_isTextItem)
			{
				_shrinkToFitBox = new TypedValueEditor(base.ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.ShrinkToFit, component, "ShrinkToFit");
				base.Controls.Add(_shrinkToFitBox);
				_minCondenseRateEditor = new TypedValueEditor(base.ServiceProvider, LayoutStyle.LabelAbove, TextEditSmartPanel.MinCondenseRateLabel, component, "MinCondenseRate");
				base.Controls.Add(_minCondenseRateEditor);
			}
			ArrangeItems();
		}

		/// <summary>
		/// The flags are readonly and match which editors were created, so the unguarded editor
		/// fields inside each branch are never null there.
		/// </summary>
		private void ArrangeItems()
		{
			_tbHeightLabel.Width = base.Width;
			// num is a running Y position. Each editor is placed at it, and it then moves to that
			// editor's Bottom.
			int num = _tbHeightLabel.Bottom;
			if (_allowCanGrowShrink)
			{
				_canIncreaseBox.Top = num;
				_canIncreaseBox.Width = base.Width;
				num = _canIncreaseBox.Bottom;
				_canDecreaseBox.Top = num;
				_canDecreaseBox.Width = base.Width;
				num = _canDecreaseBox.Bottom;
			}
			if (_isTextItem)
			{
				_shrinkToFitBox.Top = num;
				_shrinkToFitBox.Width = base.Width;
				num = _shrinkToFitBox.Bottom;
				_minCondenseRateEditor.Top = num;
				_minCondenseRateEditor.Width = base.Width;
				num = _minCondenseRateEditor.Bottom;
			}
			// With neither group, the height is just the heading's Bottom.
			base.Height = num;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
