/*
 * One key/value row of the advanced options list. Each row watches its parent's list and every
 * row's Name, and revalidates itself on change, so a duplicate name marks every row that holds it.
 * Value is checked by substituting test values for parameters and passing the result to the
 * parent's Validate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class KeyValueItemModel : DisposableModel
	{
		private string _name;
		private string _value;
		private bool _isValidValue;
		private bool _isValidName = true;
		private IEnumerable<ParameterItem> _parameters;

		public readonly AdvancedOptionsModel Parent;

		public KeyValueItemModel(AdvancedOptionsModel parent, IEnumerable<ParameterItem> parameters)
		{
			Parent = parent;
			_parameters = parameters;
			Disposables.Add(Parent.Keys.ObserveList((key, i) =>
			{
				Validate();
				return key.Listen(x => x.Name, s => Validate());
			}, model => Validate()));
		}

		[Browsable(false)]
		public bool IsValidName
		{
			get => _isValidName;

			set => SetProperty(() => IsValidName, ref _isValidName, value);
		}

		public string Name
		{
			get => _name;
			set
			{
				SetProperty(() => Name, ref _name, value);
				Validate();
			}
		}

		[Browsable(false)]
		public bool IsValidValue
		{
			get => _isValidValue;

			set => SetProperty(() => IsValidValue, ref _isValidValue, value);
		}

		public string Value
		{
			get => _value;
			set
			{
				SetProperty(() => Value, ref _value, value);
				Validate();
			}
		}

		public void Validate()
		{
			// Names compare ordinally and ignoring case, and two rows with null names count as
			// equal.
			IsValidName = Parent.Keys.All(x => x == this || !StringComparer.OrdinalIgnoreCase.Equals(x.Name, Name));
			var testValue = (string)ParameterSubstitutor.SubstituteParameters((ExpressionInfo)Value, _parameters, true);
			IsValidValue = Parent.Validate(Name, testValue);
		}

		[Browsable(false)]
		public bool IsValid => _isValidName && _isValidValue;
	}
}
