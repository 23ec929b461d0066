/*
 * Holds the editable list of extra connection-string key/value rows and keeps AvailableKeys equal
 * to the allowed keys that no row's Name uses yet. Rows are created through AddNewKey so each gets
 * this model as parent. Validation and parameter picking are passed on to the delegates given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AdvancedOptionsModel : DisposableModel
	{
		private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;
		private readonly Func<string, string, bool> _validateFn;
		private IEnumerable<ParameterItem> _parameters;
		public readonly string[] AllAvailableKeys;

		public ObservableCollection<KeyValueItemModel> Keys { get; }
		public ObservableCollection<string> AvailableKeys { get; }
		public IDelegateCommand SelectParameterCommand { get; }

		public AdvancedOptionsModel(string[] allAvailableKeys, Action<Action<ParameterInfo2>, string> selectParameterFn, Func<string, string, bool> validateFn, IEnumerable<ParameterItem> parameters)
		{
			AllAvailableKeys = allAvailableKeys;
			_selectParameterFn = selectParameterFn;
			_validateFn = validateFn;
			_parameters = parameters;
			Keys = new ObservableCollection<KeyValueItemModel>();
			AvailableKeys = new ObservableCollection<string>(allAvailableKeys.ToList());
			// Recalculates AvailableKeys when the list changes and when any row's Name changes;
			// the subscription is kept in Disposables so Dispose stops it.
			Disposables.Add(Keys.ObserveList((key, i) =>
			{
				UpdateAvailableKeys();
				return key.Listen(x => x.Name, s => UpdateAvailableKeys());
			}, model => UpdateAvailableKeys()));

			// Asks the caller to pick a parameter, passing the key without spaces as a hint, or
			// "Key" when it is blank; the chosen DisplayValue is written into the first row whose
			// Name equals the key.
			SelectParameterCommand = new DelegateCommand<string>(key =>
				{
					_selectParameterFn(parameter =>
					{
						var targetParameter = Keys.FirstOrDefault(k => k.Name == key);
						targetParameter.Value = parameter.DisplayValue;
					}, string.IsNullOrWhiteSpace(key) ? "Key" : key.Replace(" ", ""));
				}
			);
		}

		/// <summary>
		/// Copies another model: same keys, delegates and parameters, plus a new row for each
		/// existing Name/Value pair, so the copy can be edited apart from the source.
		/// </summary>
		public AdvancedOptionsModel(AdvancedOptionsModel viewModel) : this(viewModel.AllAvailableKeys, viewModel._selectParameterFn, viewModel._validateFn, viewModel._parameters)
		{
			foreach (var record in viewModel.Keys)
			{
				var newRecord = AddNewKey();
				newRecord.Name = record.Name;
				newRecord.Value = record.Value;
			}
		}

		public KeyValueItemModel AddNewKey()
		{
			var newRecord = new KeyValueItemModel(this, _parameters);
			Keys.Add(newRecord);
			return newRecord;
		}

		public void Clear()
		{
			// Rows are disposed first so their own list subscriptions end before they leave the
			// list.
			foreach (var item in Keys)
			{
				item.Dispose();
			}
			Keys.Clear();
		}

		private void UpdateAvailableKeys()
		{
			var availableKeys = AllAvailableKeys.Where(key => Keys.All(x => x.Name != key)).ToArray();
			// Rebuilds only when the set differs, e.g. allowed keys A, B, C with one row named B
			// gives A and C; an unchanged set raises no collection events.
			if (availableKeys.Length != AvailableKeys.Count || availableKeys.Any(x => !AvailableKeys.Contains(x)))
			{
				AvailableKeys.Clear();
				AvailableKeys.AddRange(availableKeys);
			}
		}

		public bool Validate(string name, string value) => _validateFn(name, value);
	}
}
