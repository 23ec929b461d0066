using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents setter/getters of <see cref="CheckBox"/> control Checked property.
	/// </summary>
	public sealed class CheckBoxAdapter : ControlAdapter<bool>
	{
		private readonly CheckBox _box;
		private readonly bool _ignoreUncheckedState;

		/// <summary>
		/// Initializes new instance of type <see cref="CheckBoxAdapter"/>.
		/// </summary>
		/// <param name="box">CheckBox control for which getters/setters will be made.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="box"/> is null.</exception>
		public CheckBoxAdapter(CheckBox box)
			: this(box, false)
		{
		}

		/// <summary>
		/// Initializes new instance of type <see cref="CheckBoxAdapter"/>.
		/// </summary>
		/// <param name="box">CheckBox control for which getters/setters will be made.</param>
		/// <param name="ignoreUncheckedState"><c>true</c> to never update Adapter when control ischanged to unchecked state; otherwise, <c>false</c></param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="box"/> is null.</exception>
		public CheckBoxAdapter(CheckBox box, bool ignoreUncheckedState)
		{
			if (box == null)
			{
				throw new ArgumentNullException("box");
			}
			_ignoreUncheckedState = ignoreUncheckedState;
			_box = box;

			_box.CheckedChanged += OnCheckedChanged;
		}

		/// <summary>
		/// With _ignoreUncheckedState, unchecking never reaches the model; only checking does.
		/// </summary>
		private void OnCheckedChanged(object sender, EventArgs e)
		{
			if (_ignoreUncheckedState && !_box.Checked)
			{
				return;
			}

			OnContentChanged(_box.Checked);
		}

		protected override void SetValueImpl(bool value)
		{
			if (_box.Checked != value)
			{
				_box.Checked = value;
			}
		}

		public override void Dispose()
		{
			_box.CheckedChanged -= OnCheckedChanged;
		}
	}

	/// <summary>
	/// Represents setter/getters of <see cref="CheckBox"/> control Checked property.
	/// </summary>
	public sealed class CheckBoxStringAdapter : ControlAdapter<string>
	{
		private readonly CheckBox _box;
		private readonly bool _ignoreUncheckedState;

		/// <summary>
		/// Initializes new instance of type <see cref="CheckBoxStringAdapter"/>.
		/// </summary>
		/// <param name="box">CheckBox control for which getters/setters will be made.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="box"/> is null.</exception>
		public CheckBoxStringAdapter(CheckBox box)
			: this(box, false)
		{
		}

		/// <summary>
		/// Initializes new instance of type <see cref="CheckBoxStringAdapter"/>.
		/// </summary>
		/// <param name="box">CheckBox control for which getters/setters will be made.</param>
		/// <param name="ignoreUncheckedState"><c>true</c> to never update Adapter when control ischanged to unchecked state; otherwise, <c>false</c></param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="box"/> is null.</exception>
		public CheckBoxStringAdapter(CheckBox box, bool ignoreUncheckedState)
		{
			if (box == null)
			{
				throw new ArgumentNullException("box");
			}
			_ignoreUncheckedState = ignoreUncheckedState;
			_box = box;

			_box.CheckedChanged += OnCheckedChanged;
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			if (_ignoreUncheckedState && !_box.Checked)
			{
				return;
			}

			// Sends "True" or "False", the forms bool.TryParse accepts back.
			OnContentChanged(_box.Checked.ToString());
		}

		protected override void SetValueImpl(string value)
		{
			bool b;
			// Text that is not a bool leaves the box unchanged.
			if (bool.TryParse(value, out b))
			{
				if (_box.Checked != b)
				{
					_box.Checked = b;
				}
			}
		}

		public override void Dispose()
		{
			_box.CheckedChanged -= OnCheckedChanged;
		}
	}
}
