/*
 * One name/value row of the advanced connection options. Setting Name or Value revalidates the
 * row. The name must be unique among the parent's rows, ignoring case. The value, with parameters
 * substituted, must pass the parent's validation callback. The constructor subscribes to the
 * parent's rows through ObserveList so that adding, removing or renaming any row revalidates this
 * one; that subscription sits in Disposables and ends when the row is disposed.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class ConnectionStringKeyViewModel : DisposableActiveModel
	{
		private string _name;

		private string _value;

		private bool _isValidName = true;

		public readonly ConnectionStringKeysViewModel Parent;

		private bool _isValidValue;

		private IEnumerable<ParameterViewModel> _parameters;

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				SetProperty(() => Name, ref _name, value);
				Validate();
			}
		}

		[Browsable(false)]
		public bool IsValidName
		{
			get
			{
				return _isValidName;
			}
			set
			{
				SetProperty(() => IsValidName, ref _isValidName, value);
			}
		}

		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				SetProperty(() => Value, ref _value, value);
				Validate();
			}
		}

		[Browsable(false)]
		public bool IsValidValue
		{
			get
			{
				return _isValidValue;
			}
			set
			{
				SetProperty(() => IsValidValue, ref _isValidValue, value);
			}
		}

		[Browsable(false)]
		public bool IsValid => _isValidName && _isValidValue;

		public ConnectionStringKeyViewModel(ConnectionStringKeysViewModel parent, IEnumerable<ParameterViewModel> parameters)
		{
			Parent = parent;
			_parameters = parameters;
			Disposables.Add(Parent.Keys.ObserveList((ConnectionStringKeyViewModel key, int i) =>
			{
				Validate();
				return key.Listen((ConnectionStringKeyViewModel x) => x.Name, (ConnectionStringKeyViewModel s) => Validate());
			}, (ConnectionStringKeyViewModel model) => Validate()));
		}

		public void Validate()
		{
			// The comparer treats two null names as equal, so two unnamed rows both fail.
			IsValidName = Parent.Keys.All((ConnectionStringKeyViewModel x) => x == this || !StringComparer.OrdinalIgnoreCase.Equals(x.Name, Name));
			string value = (string)ParameterSubstitutionService.SubstituteParameters((ExpressionInfo)Value, _parameters, true);
			// Parent.Validate forwards to the owner's callback, which in ConnectionViewModel
			// resets its shared builder to test this one key.
			IsValidValue = Parent.Validate(Name, value);
		}
	}
}
