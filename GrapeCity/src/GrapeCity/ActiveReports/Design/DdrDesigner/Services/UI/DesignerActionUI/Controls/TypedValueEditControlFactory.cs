using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// Creates the edit control of a smart panel's <see cref="TypedValueEditor"/> (declared nowhere;
	/// written from its callers): a check box for a bool property, a drop-down that runs the
	/// property's UI type editor when it has one, a combo box of the converter's standard values
	/// when it offers them, else a text box. Each control shows the value the presenter gives it and
	/// hands what the user enters back through <see cref="IPresenter.SetValueFromUI"/>.
	/// </summary>
	internal static class TypedValueEditControlFactory
	{
		public static IEditControlView CreateControl(IPresenter presenter, ITypeDescriptorContext context, ComponentProperty property, string accessibleName)
		{
			var serviceProvider = presenter.GetServiceProvider();
			IEditControlView view;
			if (property.PropertyType == typeof(bool))
				view = new CheckBoxControl(presenter, serviceProvider);
			else if (property.UITypeEditor != null && property.UITypeEditor.GetEditStyle(context) != UITypeEditorEditStyle.None)
				view = new UIEditorComboBoxControl(presenter, serviceProvider);
			else if (presenter.GetStandardValuesSupported())
				view = new ComboBoxControl(presenter, serviceProvider);
			else
				view = new TextBoxControl(presenter, serviceProvider);
			view.Control.AccessibleName = accessibleName;
			return view;
		}

		/// <summary>
		/// Hands the displayed value to the presenter and shows what it gives back: the stored value
		/// in display form, or the current value when the entry was rejected.
		/// </summary>
		private static void Commit(IPresenter presenter, IEditControlView view, object value)
		{
			presenter.SetValueFromUI(view, ref value, out var rejected);
			view.DisplayedUIValue = rejected ? presenter.ConvertToSafely(value, view.DisplayedUIValueType) : value;
			view.SetErrorState(rejected);
		}

		internal sealed class TextBoxControl : TextBoxEx, IEditControlView
		{
			private readonly IPresenter _presenter;
			private bool _error;

			public TextBoxControl(IPresenter presenter, IServiceProvider serviceProvider) : base(serviceProvider)
			{
				_presenter = presenter;
			}

			public object DisplayedUIValue
			{
				get => Text;
				set => Text = value?.ToString() ?? string.Empty;
			}

			public Type DisplayedUIValueType => typeof(string);

			public Control Control => this;

			public int DesiredHeight => Height;

			public void SetErrorState(bool errorStateSet)
			{
				_error = errorStateSet;
				ForeColor = _error ? Color.Red : SystemColors.WindowText;
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown(e);
				if (e.KeyCode == Keys.Enter && Modified)
				{
					Commit(_presenter, this, Text);
					Modified = false;
					e.Handled = true;
				}
			}

			protected override void OnValidating(CancelEventArgs e)
			{
				base.OnValidating(e);
				if (Modified)
				{
					Commit(_presenter, this, Text);
					Modified = false;
				}
			}
		}

		internal class ComboBoxControl : ComboBoxEx, IEditControlView
		{
			private bool _modified;

			public ComboBoxControl(IPresenter presenter, IServiceProvider serviceProvider) : base(serviceProvider)
			{
				Presenter = presenter;
				PopulateCombo();
			}

			protected IPresenter Presenter { get; }

			/// <summary>
			/// Fills the list with the converter's standard values as text; an exclusive list allows
			/// no other entry.
			/// </summary>
			public void PopulateCombo()
			{
				var text = Text;
				Items.Clear();
				if (!Presenter.GetStandardValuesSupported())
					return;
				DropDownStyle = Presenter.GetStandardValuesExclusive() ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
				foreach (var value in Presenter.GetStandardValues())
					Items.Add(Presenter.ConvertToSafely(value, typeof(string))?.ToString() ?? string.Empty);
				DisplayedUIValue = text;
			}

			public object DisplayedUIValue
			{
				get => Text;
				set
				{
					var text = value?.ToString() ?? string.Empty;
					if (DropDownStyle == ComboBoxStyle.DropDownList)
						SelectedIndex = Items.IndexOf(text);
					else
						Text = text;
					_modified = false;
				}
			}

			public Type DisplayedUIValueType => typeof(string);

			public Control Control => this;

			public int DesiredHeight => Height;

			public void SetErrorState(bool errorStateSet)
			{
				ForeColor = errorStateSet ? Color.Red : SystemColors.WindowText;
			}

			protected override void OnTextUpdate(EventArgs e)
			{
				base.OnTextUpdate(e);
				_modified = true;
			}

			protected override void OnSelectionChangeCommitted(EventArgs e)
			{
				base.OnSelectionChangeCommitted(e);
				var text = SelectedIndex >= 0 ? Items[SelectedIndex].ToString() : Text;
				Commit(Presenter, this, text);
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown(e);
				if (e.KeyCode == Keys.Enter && _modified)
				{
					Commit(Presenter, this, Text);
					e.Handled = true;
				}
			}

			protected override void OnValidating(CancelEventArgs e)
			{
				base.OnValidating(e);
				if (_modified)
					Commit(Presenter, this, Text);
			}
		}

		/// <summary>
		/// A combo box whose drop-down runs the property's UI type editor (a color or font picker,
		/// an expression dialog) instead of listing items.
		/// </summary>
		internal sealed class UIEditorComboBoxControl : ComboBoxControl
		{
			public UIEditorComboBoxControl(IPresenter presenter, IServiceProvider serviceProvider) : base(presenter, serviceProvider)
			{
				DropDownStyle = ComboBoxStyle.DropDown;
				Items.Clear();
			}

			protected override void OnDropDown(EventArgs e)
			{
				base.OnDropDown(e);
				BeginInvoke((MethodInvoker)EditValue);
			}

			private void EditValue()
			{
				DroppedDown = false;
				var services = new ServiceContainer(Presenter.GetServiceProvider());
				services.AddService(typeof(IWindowsFormsEditorService), new EditorService(this));
				var current = Presenter.ConvertFromSafely(Text, out var error);
				var edited = Presenter.UITypeEditorEditValue(services, string.IsNullOrEmpty(error) ? current : null);
				if (edited != null && !Equals(edited, current))
					Commit(Presenter, this, edited);
			}

			/// <summary>
			/// The editor service a UI type editor opens its drop-down or dialog through, placed
			/// under the owner control.
			/// </summary>
			internal sealed class EditorService : IWindowsFormsEditorService
			{
				private readonly Control _owner;
				private ToolStripDropDown _dropDown;

				public EditorService(Control owner)
				{
					_owner = owner;
				}

				/// <summary>
				/// Shows the editor's control below the owner and returns when the editor closes it or
				/// the user clicks elsewhere, as the property grid does.
				/// </summary>
				public void DropDownControl(Control control)
				{
					var host = new ToolStripControlHost(control) { AutoSize = false, Size = control.Size, Margin = Padding.Empty, Padding = Padding.Empty };
					_dropDown = new ToolStripDropDown { AutoSize = true, Padding = Padding.Empty };
					_dropDown.Items.Add(host);
					var open = true;
					_dropDown.Closed += (s, e) => open = false;
					_dropDown.Show(_owner, new Point(0, _owner.Height));
					control.Focus();
					while (open)
					{
						Application.DoEvents();
						Thread.Sleep(1);
					}
					_dropDown.Items.Remove(host);
					_dropDown = null;
				}

				public void CloseDropDown()
				{
					_dropDown?.Close();
				}

				public DialogResult ShowDialog(Form dialog)
				{
					return dialog.ShowDialog(_owner);
				}
			}
		}

		internal sealed class CheckBoxControl : CheckBoxEx, IEditControlView
		{
			private readonly IPresenter _presenter;
			private bool _showing;

			public CheckBoxControl(IPresenter presenter, IServiceProvider serviceProvider) : base(serviceProvider)
			{
				_presenter = presenter;
			}

			public object DisplayedUIValue
			{
				get => Checked;
				set
				{
					_showing = true;
					Checked = value is bool b ? b : string.Equals(value?.ToString(), bool.TrueString, StringComparison.OrdinalIgnoreCase);
					_showing = false;
				}
			}

			public Type DisplayedUIValueType => typeof(bool);

			public Control Control => this;

			public int DesiredHeight => Height;

			public void SetErrorState(bool errorStateSet)
			{
				ForeColor = errorStateSet ? Color.Red : SystemColors.ControlText;
			}

			protected override void OnCheckedChanged(EventArgs e)
			{
				base.OnCheckedChanged(e);
				if (!_showing)
					Commit(_presenter, this, Checked);
			}
		}
	}
}
