using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Holds the user-entered advanced options. AvailableKeys always lists the known keys that no
	/// entry has claimed yet.
	/// </summary>
	internal class AdvancedOptionsModel : DisposableModel
	{
		private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;
		private readonly Func<string, string, bool> _validateFn;
		private IEnumerable<ParameterViewModel2> _parameters;

		/// <summary>
		/// Gets all names of available keys.
		/// </summary>
		public readonly string[] AllAvailableKeys;

		/// <summary>
		/// Keys.
		/// </summary>
		public ObservableCollection<KeyValueItem> Keys { get; }

		/// <summary>
		/// Gets available keys.
		/// </summary>
		public ObservableCollection<string> AvailableKeys { get; }

		/// <summary>
		/// Gets command to select parameter.
		/// </summary>
		public IDelegateCommand SelectParameterCommand { get; }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="allAvailableKeys">All names of available keys.</param>
		/// <param name="selectParameterFn">Func for selecting a parameter.</param>
		/// <param name="validateFn">Func for validating a key-value pair.</param>
		/// <param name="parameters">Parameters.</param>
		public AdvancedOptionsModel(string[] allAvailableKeys, Action<Action<ParameterInfo>, string> selectParameterFn,
			Func<string, string, bool> validateFn, IEnumerable<ParameterViewModel2> parameters)
		{
			AllAvailableKeys = allAvailableKeys;
			_selectParameterFn = selectParameterFn;
			_validateFn = validateFn;
			_parameters = parameters;
			Keys = new ObservableCollection<KeyValueItem>();
			AvailableKeys = new ObservableCollection<string>(new List<string>(allAvailableKeys));
			// Each added item is listened to for renames, because renaming an entry frees its old
			// key and claims the new one. The subscription is disposed along with this model.
			Disposables.Add(ActiveModelListenExtensions.ObserveList<KeyValueItem>(Keys,
				(item, index) =>
				{
					UpdateAvailableKeys();
					return ActiveModelListenExtensions.Listen(item, x => x.Name, changed => UpdateAvailableKeys());
				},
				removed => UpdateAvailableKeys()));
			SelectParameterCommand = new DelegateCommand<string>(key =>
			{
				// The callback writes the chosen parameter into the first entry whose name matches
				// the key. When the prompt name is blank it becomes "Key", and spaces are removed
				// from it.
				_selectParameterFn(
					parameter => Keys.FirstOrDefault(k => k.Name == key).Value = parameter.DisplayValue,
					string.IsNullOrWhiteSpace(key) ? "Key" : key.Replace(" ", ""));
			});
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="source">The options to copy.</param>
		public AdvancedOptionsModel(AdvancedOptionsModel source)
			: this(source.AllAvailableKeys, source._selectParameterFn, source._validateFn, source._parameters)
		{
			// Entries are added before they are named, so that each Name assignment validates
			// against the keys already copied and updates AvailableKeys.
			foreach (var sourceKey in source.Keys)
			{
				var key = AddNewKey();
				key.Name = sourceKey.Name;
				key.Value = sourceKey.Value;
			}
		}

		/// <summary>
		/// Adds a new key.
		/// </summary>
		/// <returns>The added key.</returns>
		public KeyValueItem AddNewKey()
		{
			var key = new KeyValueItem(this, _parameters);
			Keys.Add(key);
			return key;
		}

		/// <summary>
		/// Removes all keys.
		/// </summary>
		public void Clear()
		{
			// Each entry listens to the Keys collection itself, so it must be disposed before
			// removal. Otherwise the removed entries would keep revalidating against this list.
			foreach (var key in Keys)
			{
				key.Dispose();
			}
			Keys.Clear();
		}

		/// <summary>
		/// Updates the keys which are not used yet.
		/// </summary>
		private void UpdateAvailableKeys()
		{
			var availableKeys = AllAvailableKeys.Where(name => Keys.All(k => k.Name != name)).ToArray();
			// The collection is rebuilt only when its contents really differ. This avoids needless
			// resets of the bound combo box, which could drop the user's current selection.
			if (availableKeys.Length != AvailableKeys.Count || availableKeys.Any(name => !AvailableKeys.Contains(name)))
			{
				AvailableKeys.Clear();
				CollectionExtensions.AddRange(AvailableKeys, availableKeys);
			}
		}

		/// <summary>
		/// Validates the key-value pair.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		/// <returns>True if the pair is valid; otherwise, False.</returns>
		public bool Validate(string key, string value)
		{
			return _validateFn(key, value);
		}
	}
}
