using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Represents a collection of parameters that can also be looked up by name.
	/// </summary>
	public sealed class ParameterCollection : Collection<Parameter>
	{
		/// <summary>
		/// Name index kept alongside the list; true makes the lookup case-insensitive. Names that
		/// differ only in case overwrite each other here but remain separate entries in the list.
		/// </summary>
		private readonly HybridDictionary _values = new HybridDictionary(true);

		/// <summary>
		/// Creates a new <see cref="ParameterCollection"/> instance.
		/// </summary>
		public ParameterCollection()
		{}

		protected override void InsertItem(int index, Parameter item)
		{
			base.InsertItem(index, item);
			_values[item.Name] = item;
		}

		protected override void SetItem(int index, Parameter item)
		{
			base.SetItem(index, item);
			_values[item.Name] = item;
		}

		protected override void RemoveItem(int index)
		{
			var item = base[index];
			base.RemoveItem(index);
			// Removes the entry by name, even if another item with the same name was added later.
			_values.Remove(item.Name);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			_values.Clear();
		}

		/// <summary>
		/// Gets the parameter with the specified name.
		/// </summary>
		public Parameter this[string name] => (Parameter) _values[name];

		/// <summary>
		/// Returns whether collection contains a parameter with the specified name.
		/// </summary>
		/// <param name="name">The name to find.</param>
		public bool Contains(string name)
		{
			return _values.Contains(name);
		}

		/// <summary>
		/// Gets a value that indicates whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly => false;
	}
}
