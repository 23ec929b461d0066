using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// One option entry. It revalidates itself whenever any sibling is added, removed or renamed,
	/// because its name is only valid while it is unique.
	/// </summary>
	internal class KeyValueItem : DisposableModel
	{
		private string _name;
		private string _value;
		public readonly AdvancedOptionsModel Parent;
		/// <summary>
		/// A name is considered valid until the first validation runs. A value, by contrast, starts
		/// out invalid.
		/// </summary>
		private bool _isValidName = true;
		private bool _isValidValue;
		private IEnumerable<ParameterViewModel2> _parameters;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parent">The owner options.</param>
		/// <param name="parameters">Parameters.</param>
		public KeyValueItem(AdvancedOptionsModel parent, IEnumerable<ParameterViewModel2> parameters)
		{
			Parent = parent;
			_parameters = parameters;
			Disposables.Add(ActiveModelListenExtensions.ObserveList<KeyValueItem>(Parent.Keys,
				(item, index) =>
				{
					Validate();
					return ActiveModelListenExtensions.Listen(item, x => x.Name, changed => Validate());
				},
				removed => Validate()));
		}

		/// <summary>
		/// Gets or sets the key name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				SetProperty(() => Name, ref _name, value);
				Validate();
			}
		}

		/// <summary>
		/// Validates the name and the value.
		/// </summary>
		public void Validate()
		{
			// Names are compared ignoring case, so "Port" and "port" count as duplicates. The
			// entry itself is skipped.
			IsValidName = Parent.Keys.All(item => item == this || !StringComparer.OrdinalIgnoreCase.Equals(item.Name, Name));
			// Parameter references are replaced with test values before validation, so that an
			// expression-based value can still be checked as a literal.
			var value = (string)ParameterSubstitutor.SubstituteParameters((ExpressionInfo)Value, _parameters, true);
			IsValidValue = Parent.Validate(Name, value);
		}

		/// <summary>
		/// Gets or sets if the name is valid.
		/// </summary>
		[Browsable(false)]
		public bool IsValidName
		{
			get { return _isValidName; }
			set { SetProperty(() => IsValidName, ref _isValidName, value); }
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public string Value
		{
			get { return _value; }
			set
			{
				SetProperty(() => Value, ref _value, value);
				Validate();
			}
		}

		/// <summary>
		/// Gets or sets if the value is valid.
		/// </summary>
		[Browsable(false)]
		public bool IsValidValue
		{
			get { return _isValidValue; }
			set { SetProperty(() => IsValidValue, ref _isValidValue, value); }
		}

		/// <summary>
		/// Gets if both the name and the value are valid.
		/// </summary>
		[Browsable(false)]
		public bool IsValid => _isValidName && _isValidValue;
	}
}
