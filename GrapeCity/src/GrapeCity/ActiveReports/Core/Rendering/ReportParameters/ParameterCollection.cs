/*
 * Keeps a list of parameters together with a case-insensitive name index. Each list override
 * updates the index, so lookups by name match the list contents.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	public sealed class ParameterCollection : Collection<Parameter>
	{
		private readonly HybridDictionary _values = new HybridDictionary(true);
		public ParameterCollection()
		{
		}

		protected override void InsertItem(int index, Parameter item)
		{
			base.InsertItem(index, item);
			_values[item.Name] = item;
		}

		/// <summary>
		/// The old name is removed before the new one is stored, so replacing an item with one of
		/// the same name leaves it indexed.
		/// </summary>
		protected override void SetItem(int index, Parameter item)
		{
			Parameter previous = this[index];
			base.SetItem(index, item);
			_values.Remove(previous.Name);
			_values[item.Name] = item;
		}

		protected override void RemoveItem(int index)
		{
			Parameter parameter = this[index];
			base.RemoveItem(index);
			_values.Remove(parameter.Name);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			_values.Clear();
		}

		/// <summary>
		/// Lookup ignores case and returns null for an unknown name; with duplicate names the index
		/// holds the one written last.
		/// </summary>
		public Parameter this[string name] => (Parameter)_values[name];

		public bool Contains(string name)
		{
			return _values.Contains(name);
		}

		public bool IsReadOnly => false;
	}
}
