/*
 * Holds the editable list of advanced connection-string keys and the key names still free to use.
 * AvailableKeys starts as every name in AllAvailableKeys and is recomputed whenever a row is
 * added, removed or renamed, through the ObserveList subscription kept in Disposables. Rows check
 * their values through Validate, which forwards to the owner's callback. SelectParameterCommand
 * lets the user pick a parameter for a row's value.
 */
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class ConnectionStringKeysViewModel : DisposableActiveModel
	{
		private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;

		private readonly Func<string, string, bool> _validateFn;

		private IEnumerable<ParameterViewModel> _parameters;

		public readonly string[] AllAvailableKeys;

		public ObservableCollection<ConnectionStringKeyViewModel> Keys { get; }

		public ObservableCollection<string> AvailableKeys { get; }

		public IDelegateCommand SelectParameterCommand { get; }

		public ConnectionStringKeysViewModel(string[] allAvailableKeys, Action<Action<ParameterInfo>, string> selectParameterFn, Func<string, string, bool> validateFn, IEnumerable<ParameterViewModel> parameters)
		{
			AllAvailableKeys = allAvailableKeys;
			_selectParameterFn = selectParameterFn;
			_validateFn = validateFn;
			_parameters = parameters;
			Keys = new ObservableCollection<ConnectionStringKeyViewModel>();
			AvailableKeys = new ObservableCollection<string>(new List<string>(allAvailableKeys));
			Disposables.Add(Keys.ObserveList((ConnectionStringKeyViewModel key, int i) =>
			{
				UpdateAvailableKeys();
				return key.Listen((ConnectionStringKeyViewModel x) => x.Name, (ConnectionStringKeyViewModel s) => UpdateAvailableKeys());
			}, (ConnectionStringKeyViewModel model) => UpdateAvailableKeys()));
			SelectParameterCommand = new DelegateCommand<string>(delegate(string key)
			{
				_selectParameterFn(delegate(ParameterInfo parameter)
				{
					// Passes the selector two things: a callback that writes the chosen
					// parameter's DisplayValue into the row named key, and the key without spaces,
					// or Key when it is blank.
					Keys.FirstOrDefault((ConnectionStringKeyViewModel k) => k.Name == key).Value = parameter.DisplayValue;
				}, string.IsNullOrWhiteSpace(key) ? "Key" : key.Replace(" ", ""));
			});
		}

		/// <summary>
		/// Copies another instance into new rows that share its delegates and parameters, so edits
		/// to the copy leave the original rows untouched.
		/// </summary>
		public ConnectionStringKeysViewModel(ConnectionStringKeysViewModel viewModel)
			: this(viewModel.AllAvailableKeys, viewModel._selectParameterFn, viewModel._validateFn, viewModel._parameters)
		{
			foreach (ConnectionStringKeyViewModel key in viewModel.Keys)
			{
				ConnectionStringKeyViewModel connectionStringKeyViewModel = AddNewKey();
				connectionStringKeyViewModel.Name = key.Name;
				connectionStringKeyViewModel.Value = key.Value;
			}
		}

		public ConnectionStringKeyViewModel AddNewKey()
		{
			ConnectionStringKeyViewModel connectionStringKeyViewModel = new ConnectionStringKeyViewModel(this, _parameters);
			Keys.Add(connectionStringKeyViewModel);
			return connectionStringKeyViewModel;
		}

		public void Clear()
		{
			// Each row's own subscriptions are disposed before the rows are dropped.
			foreach (ConnectionStringKeyViewModel key in Keys)
			{
				key.Dispose();
			}
			Keys.Clear();
		}

		private void UpdateAvailableKeys()
		{
			// Names are compared exactly here, unlike the case-insensitive duplicate check in each
			// row. The collection is rebuilt only when its contents differ. With keys A,B,C and
			// one row named B, the unused names are A,C, and nothing changes if AvailableKeys
			// already holds A and C.
			string[] unusedKeys = AllAvailableKeys.Where((string key) => Keys.All((ConnectionStringKeyViewModel x) => x.Name != key)).ToArray();
			if (unusedKeys.Length != AvailableKeys.Count || unusedKeys.Any((string x) => !AvailableKeys.Contains(x)))
			{
				AvailableKeys.Clear();
				AvailableKeys.AddRange(unusedKeys);
			}
		}

		public bool Validate(string name, string value)
		{
			return _validateFn(name, value);
		}
	}
}
