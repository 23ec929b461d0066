/*
 * Stacks a heading over optional editors for a component's grow and shrink settings. For text
 * items it adds the shrink-to-fit and minimum condense rate editors. The constructor flags decide
 * which editors exist. ArrangeItems runs at construction and on every resize, lays the editors out
 * top to bottom at full width and sets the container's height to the bottom of the last one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
    internal sealed partial class CanGrowShrinkEditor : DesignerActionContainer
    {
        private readonly ControlGroupHeadingLabel _tbHeightLabel;
        /// <summary>
        /// These two flags, not null checks, decide which editors ArrangeItems touches, so they
        /// must match what the constructor created.
        /// </summary>
        private readonly bool _allowCanGrowShrink;
        private readonly TypedValueEditor _canIncreaseBox;
        private readonly TypedValueEditor _canDecreaseBox;
        private readonly TypedValueEditor _minCondenseRateEditor;
        private readonly bool _isTextItem;
        private readonly TypedValueEditor _shrinkToFitBox;
        /// <summary>
        /// Shorter form: the grow and shrink editors are shown and the text-item editors are left
        /// out.
        /// </summary>
        public CanGrowShrinkEditor(IServiceProvider provider, IComponent component, string groupHeadingLabelText) :
            this(provider, component, groupHeadingLabelText, true, false)
        {
        }

        public CanGrowShrinkEditor(IServiceProvider provider, IComponent component, string groupHeadingLabelText, bool allowCanGrowShrink, bool isTextItem) : base(provider, false)
        {
            this._allowCanGrowShrink = allowCanGrowShrink;
            this._isTextItem = isTextItem;
            this._tbHeightLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = groupHeadingLabelText
            };
            Controls.Add(_tbHeightLabel);
            if (_allowCanGrowShrink)
            {
                _canIncreaseBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.CanIncreaseToAccommodateContents, component, "CanGrow");
                Controls.Add(_canIncreaseBox);
                _canDecreaseBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.CanDescreaseToAccommodateContents, component, "CanShrink");
                Controls.Add(_canDecreaseBox);
            }
            if (_isTextItem)
            {
                _shrinkToFitBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.ShrinkToFit, component, "ShrinkToFit");
                Controls.Add(_shrinkToFitBox);
                // Unlike the editors above, this one puts its label above the value.
                _minCondenseRateEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.TextEdit.MinCondenseRateLabel, component, "MinCondenseRate");
                Controls.Add(_minCondenseRateEditor);
            }
            ArrangeItems();
        }

        private void ArrangeItems()
        {
            _tbHeightLabel.Width = this.Width;
            // next tracks the running top edge. For example, a heading ending at 20 and grow and
            // shrink editors 22 pixels tall place them at 20 and 42, leaving next at 64.
            int next = this._tbHeightLabel.Bottom;
            if (_allowCanGrowShrink)
            {
                this._canIncreaseBox.Top = next;
                this._canIncreaseBox.Width = this.Width;
                next = this._canIncreaseBox.Bottom;
                this._canDecreaseBox.Top = next;
                this._canDecreaseBox.Width = this.Width;
                next = this._canDecreaseBox.Bottom;
            }
            if (_isTextItem)
            {
                this._shrinkToFitBox.Top = next;
                this._shrinkToFitBox.Width = this.Width;
                next = this._shrinkToFitBox.Bottom;
                this._minCondenseRateEditor.Top = next;
                this._minCondenseRateEditor.Width = this.Width;
                next = this._minCondenseRateEditor.Bottom;
            }
            // With both flags false, the height is just the bottom of the heading.
            Height = next;
        }
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            ArrangeItems();
        }
    }
}
