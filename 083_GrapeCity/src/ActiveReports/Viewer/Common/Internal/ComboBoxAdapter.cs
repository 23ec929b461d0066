/*
 * Binds an enum value of type T to a WinForms ComboBox in both directions. When the box's selected
 * value changes, ValueChanged maps the visible text to an enum member and raises OnContentChanged;
 * SetValueImpl maps an enum member back to text. Both read the box's DisplayMember and ValueMember
 * by reflection, and both fall back to the enum member's name when ValueMember is empty.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// EditorBrowsable Never
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class ComboBoxAdapter<T> : ControlAdapter<T> where T:Enum
	{
		private readonly ComboBox _cb;
        /// <summary>
        /// Initializes a new instance of the ComboBoxAdapter{T} class with the specified ComboBox.
        /// </summary>
		public ComboBoxAdapter(ComboBox cb)
		{
			if (cb == null)
			{
				throw new ArgumentNullException("cb");
			}
			_cb = cb;
			// This subscription is removed in Dispose, so the adapter stops reacting once it is
			// disposed.
			_cb.SelectedValueChanged += ValueChanged;
		}

		private void ValueChanged(object? a, EventArgs __)
		{
			// Any reflection or parse failure is swallowed, so text that matches no enum member
			// raises no change.
			try
			{
				string? displayMemberName = null;
				string? valueMemberName = null;
				System.Reflection.PropertyInfo? dmInfo = _cb.GetType().GetProperty("DisplayMember");
				if (dmInfo != null)
				{
					object? objDM = dmInfo.GetValue(_cb, null);
					displayMemberName = objDM?.ToString();
				}
				valueMemberName = _cb.GetType().GetProperty("ValueMember")?.GetValue(_cb, null)?.ToString();
				if (string.IsNullOrEmpty(valueMemberName))
				{
					// With no ValueMember, the text itself must be a member name, e.g. "Right"
					// parses to T.Right.
					OnContentChanged((T)Enum.Parse(typeof(T), _cb.Text));
					return;
				}
				if (_cb.Items != null)
				{
					// The loop does not stop at a match, so items with the same display text each
					// raise a change.
					foreach (object item in _cb.Items)
					{
						string? valueBuff = item.GetType().GetProperty(displayMemberName!)?.GetValue(item, null)?.ToString();
						if (valueBuff != null && valueBuff == _cb.Text)
						{
							string? cbValue = item.GetType().GetProperty(valueMemberName!)?.GetValue(item, null)?.ToString();
							OnContentChanged((T)Enum.Parse(typeof(T), cbValue!));
						}
					}
				}
			}
			catch
			{
				// Do nothing
			}
		}

		/// <exclude/>
		protected override void SetValueImpl(T value)
		{
			string? displayMemberName = _cb.GetType().GetProperty("DisplayMember")?.GetValue(_cb, null)?.ToString();
			string? valueMemberName = _cb.GetType().GetProperty("ValueMember")?.GetValue(_cb, null)?.ToString();
			if (string.IsNullOrEmpty(valueMemberName))
			{
				if (_cb.Text != value?.ToString())
					_cb.Text = value.ToString();
				return;
			}
			if (_cb.Items != null)
			{
				foreach (object item in _cb.Items)
				{
					// Items are matched by the ValueMember text equal to the enum name; the last
					// match sets Text.
					string? valueBuff = item.GetType().GetProperty(valueMemberName!)?.GetValue(item, null)?.ToString();
					if (valueBuff == value?.ToString())
					{
						string? displayMember = item.GetType().GetProperty(displayMemberName!)?.GetValue(item, null)?.ToString();
						_cb.Text = displayMember;
					}
				}
			}
		}
		/// <exclude/>
		public override void Dispose()
		{
			// Only the event is unhooked; the ComboBox itself is left undisposed.
			_cb.SelectedValueChanged -= ValueChanged;
		}
	}
}
