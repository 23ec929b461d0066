/*
 * Edits a component's vertical and horizontal alignment, text justification and wrap mode through
 * property editors bound by name, laid out in rows of two columns. The constructor creates only
 * the editors its flags ask for. ArrangeItems runs again on every resize, places whichever editors
 * exist and sizes the container to fit them. Changing the horizontal alignment decides whether the
 * justify editor is enabled.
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
		/// <summary>
		/// This is null when the constructor's hasAlignment is false, and so is the horizontal
		/// editor. ArrangeItems and the handler test these fields for null rather than reading the
		/// flags.
		/// </summary>
		private readonly TypedValueEditor _verticalAlignmentEditor;
		private readonly TypedValueEditor _horizontalAlignmentEditor;
		private readonly TypedValueEditor _justifyMethodEditor;
		private readonly TypedValueEditor _wrapmodeEditor;

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}

		public AlignmentEditor(IServiceProvider provider, Object component, 
			string hAlignName, string vAlignName,
			bool hasAlignment, bool hasJustify)
			: base(provider, false)
		{
			if (hasAlignment)
			{
				_verticalAlignmentEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.VerticalAlignmentLabel,
					component, vAlignName);
				_horizontalAlignmentEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.HorizontalAlignmentLabel,
				component, hAlignName);
				_horizontalAlignmentEditor.ValueChanged += OnHorizontalAlignmentValueChanged;
				Controls.Add(this._verticalAlignmentEditor);
				Controls.Add(this._horizontalAlignmentEditor);
				if (hasJustify)
				{
					_justifyMethodEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.JustifyMethodLabel,
						component, "TextJustify");
					// Sets the justify editor's first enabled state from the current horizontal
					// value, so it is right before any change is made.
					OnHorizontalAlignmentValueChanged(null, null);
					Controls.Add(this._justifyMethodEditor);
				}
			}
			// The wrap mode editor is created whatever the flags are, so ArrangeItems positions it
			// without a null check.
			_wrapmodeEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.WrapMode,
				component, "WrapMode");
			Controls.Add(this._wrapmodeEditor);
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			if (_verticalAlignmentEditor != null && _horizontalAlignmentEditor != null)
			{
				// The two alignment editors share the first row, each half the width minus half
				// the gutter. For Width 200 and gutter 8, both are 96 wide and the right one
				// starts at 104.
				int gutter = LayoutUtils.GetGutter(
					this.ControlRendering,
					_verticalAlignmentEditor,
					_horizontalAlignmentEditor);

				this._verticalAlignmentEditor.Top = 0;
				this._verticalAlignmentEditor.Width = this.Width/2 - gutter/2;
				this._verticalAlignmentEditor.Left = 0;

				this._horizontalAlignmentEditor.Top = 0;
				this._horizontalAlignmentEditor.Width = this.Width / 2 - gutter / 2;
				this._horizontalAlignmentEditor.Left = this.Width / 2 + gutter / 2;
			}
			// When the justify editor exists, it shares the second row with wrap mode. Otherwise
			// wrap mode takes the full width, either below the alignment row or at the top when
			// there are no alignment editors.
			if (_horizontalAlignmentEditor != null && _justifyMethodEditor != null)
			{
				int gutter = LayoutUtils.GetGutter(
					this.ControlRendering,
					_justifyMethodEditor,
					this._wrapmodeEditor);

				this._justifyMethodEditor.Top = this._horizontalAlignmentEditor.Bottom;
				this._justifyMethodEditor.Width = this.Width / 2 - gutter / 2;
				this._justifyMethodEditor.Left = 0;

				this._wrapmodeEditor.Top = this._horizontalAlignmentEditor.Bottom;
				this._wrapmodeEditor.Width = this.Width / 2 - gutter / 2;
				this._wrapmodeEditor.Left = this.Width / 2 + gutter / 2;
			}
			else
			{
				this._wrapmodeEditor.Top = _verticalAlignmentEditor == null ? 0 : this._verticalAlignmentEditor.Bottom;
				this._wrapmodeEditor.Width = this.Width;
				this._wrapmodeEditor.Left = 0;
			}
			// The container's height follows the last row, so the panel grows or shrinks with the
			// editors shown.
			Height = this._wrapmodeEditor.Bottom;
		}
		private void OnHorizontalAlignmentValueChanged(object sender, EventArgs e)
		{
			if (_horizontalAlignmentEditor == null || _justifyMethodEditor == null)
			{
				return;
			}
			// The justify editor is enabled only when the text of the horizontal value contains
			// Justify. Any other value disables it.
			_justifyMethodEditor.Enabled =
				_horizontalAlignmentEditor.ComponentProperty.GetValue().ToString().Contains("Justify");
		}
	}
}
