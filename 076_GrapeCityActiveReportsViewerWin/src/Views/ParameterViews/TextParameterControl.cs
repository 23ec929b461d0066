/*
 * Edits a text parameter in a single-line or multi-line text box bound two-way to the model's
 * StringValue. It also replaces the standard clipboard keys with versions that act on the whole
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
	internal class TextParameterControl : ParameterControlBase, IColorableControl
	{
		private TextBox _tbValue;

		public TextParameterControl(ParameterViewModel model)
			: base(model)
		{
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Ctrl+V replaces the entire text with the clipboard text rather than inserting at the
			// caret. Returning true stops any further handling of the key.
			if ((int)keyData == ((int)Keys.Control | (int)Keys.V))
			{
				_tbValue.Text = Clipboard.GetText();
				return true;
			}
			if ((int)keyData == ((int)Keys.Control | (int)Keys.C))
			{
				// Copy and cut take the whole text regardless of selection. Empty text is skipped
				// because Clipboard.SetText rejects empty strings.
				if (!string.IsNullOrEmpty(_tbValue.Text))
					Clipboard.SetText(_tbValue.Text);
				return true;
			}
			if ((int)keyData == ((int)Keys.Control | (int)Keys.X))
			{
				if (!string.IsNullOrEmpty(_tbValue.Text))
					Clipboard.SetText(_tbValue.Text);
				_tbValue.Text = "";
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override IDisposable BindContentControls(ParameterViewModel model, Panel contentHolder)
		{
			// A ColorableTextBox is used only when the IsRunningInsideVisualStudio delegate exists
			// and returns true; otherwise a plain TextBox is created.
			_tbValue = (!(model.IsRunningInsideVisualStudio?.Invoke() ?? false)) ? 
				(TextBox) new System.Windows.Forms.TextBox { Dock = DockStyle.Fill, Margin = new Padding(0)} : 
				(TextBox)new ColorableTextBox { Dock = DockStyle.Fill, Margin = new Padding(0) };


			if (model.MultiLine)
			{
				_tbValue.Multiline = true;
				_tbValue.MinimumSize = new Size(_tbValue.Width, MULTILINE_HEIGHT);
				_tbValue.ScrollBars = ScrollBars.Vertical;
			}
			contentHolder.Controls.Add(_tbValue);
			// The returned binding is added to the base class's collection and disposed with the
			// control.
			return model.TwoWayBind(
				_tbValue,
				m => m.StringValue,
				(a, b) => a.StringValue = b,
				new TextBoxAdapter(_tbValue, false)
				);
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			return _tbValue.GetComponentElements();
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }
	}
}
