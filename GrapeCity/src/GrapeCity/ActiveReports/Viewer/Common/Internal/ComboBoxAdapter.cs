using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents setter/getters for Text property of <see cref="ComboBox"/> control.
	/// </summary>
	public sealed class ComboBoxTextAdapter : ControlAdapter<string>
	{
		private readonly ComboBox _cb;

		/// <summary>
		/// Initializes new instance of type <see cref="ComboBoxTextAdapter"/>.
		/// </summary>
		/// <param name="textBox">ComboBox control for which getters/setters will be made.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="textBox"/> is null.</exception>
		public ComboBoxTextAdapter(ComboBox textBox)
		{
			if (textBox == null)
			{
				throw new ArgumentNullException("textBox");
			}

			_cb = textBox;

			// Both events report Text, so typing and list selection each notify; one selection can
			// report the same text twice.
			_cb.TextChanged += OnTextChanged;
			_cb.SelectedValueChanged += OnTextChanged;
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			OnContentChanged(_cb.Text);
		}

		protected override void SetValueImpl(string value)
		{
			// Assigning only on change keeps the model write from echoing back through
			// TextChanged.
			if (_cb.Text != value)
			{
				_cb.Text = value;
			}
		}

		public override void Dispose()
		{
			_cb.TextChanged -= OnTextChanged;
			_cb.SelectedValueChanged -= OnTextChanged;
		}
	}

	/// <summary>
	/// Represents setter/getters for Text property of <see cref="ComboBox"/> control.
	/// </summary>
	public sealed class ComboBoxAdapter<T> : ControlAdapter<T> where T : Enum
	{
		private readonly ComboBox _cb;

		/// <summary>
		/// Initializes new instance of type <see cref="ComboBoxAdapter{T}"/>.
		/// </summary>
		/// <param name="cb">ComboBox control for which getters/setters will be made.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="cb"/> is null.</exception>
		public ComboBoxAdapter(ComboBox cb)
		{
			if (cb == null)
			{
				throw new ArgumentNullException("cb");
			}

			_cb = cb;

			_cb.SelectedValueChanged += ValueChanged;
		}

		/// <summary>
		/// With no ValueMember the text must be an enum name; otherwise the item whose
		/// DisplayMember matches Text supplies the ValueMember to parse. Any parse or reflection
		/// failure is swallowed and nothing is reported.
		/// </summary>
		private void ValueChanged(object by, EventArgs __)
		{
			try
			{
				var dm = _cb.GetType().GetProperty("DisplayMember");
				var displayMember = dm?.GetValue(_cb, null)?.ToString();
				var valueMember = _cb.GetType().GetProperty("ValueMember")?.GetValue(_cb, null)?.ToString();
				if (string.IsNullOrEmpty(valueMember)) // if initialized by Enum values, parse straight from Text
				{
					OnContentChanged((T)Enum.Parse(typeof(T), _cb.Text));
					return;
				}

				if (_cb.Items == null)
				{
					return;
				}

				// Every matching item reports, so duplicate display texts raise once per match.
				foreach (var item in _cb.Items)
				{
					var dv = item.GetType().GetProperty(displayMember)?.GetValue(item, null)?.ToString();
					if (dv != null && dv == _cb.Text)
					{
						var valStr = item.GetType().GetProperty(valueMember)?.GetValue(item, null)?.ToString();
						OnContentChanged((T)Enum.Parse(typeof(T), valStr));
					}
				}
			}
			catch
			{
				// ignored
			}
		}


		/// <summary>
		/// Without ValueMember the enum name is written as Text; with one, the item whose value
		/// string equals value.ToString() supplies its display text.
		/// </summary>
		protected override void SetValueImpl(T value) 
		{
			var displayMember = _cb.GetType().GetProperty("DisplayMember")?.GetValue(_cb, null)?.ToString();
			var valueMember = _cb.GetType().GetProperty("ValueMember")?.GetValue(_cb, null)?.ToString();
			if (string.IsNullOrEmpty(valueMember))
			{
				if (_cb.Text != value?.ToString())
				{
					_cb.Text = value.ToString();
				}
			}

			// This loop also runs when ValueMember is empty, so GetProperty gets a null or empty
			// name there.
			if (_cb.Items != null)
			{
				foreach (var item in _cb.Items)
				{
					var ct = item.GetType().GetProperty(valueMember)?.GetValue(item, null)?.ToString();
					if (ct == value?.ToString())
					{
						var ct2 = item.GetType().GetProperty(displayMember)?.GetValue(item, null)?.ToString();
						_cb.Text = ct2;
					}
				}
			}
		}

		public override void Dispose()
		{
			_cb.SelectedValueChanged -= ValueChanged;
		}
	}
}
