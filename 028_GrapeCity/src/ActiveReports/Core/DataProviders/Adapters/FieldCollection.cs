/*
 * Keeps fields in insertion order and indexes them by FullFieldName, so a field can be looked up
 * by ordinal or by name, with -1 for an unknown name.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal class FieldCollection
	{
		private readonly List<FieldMap> _list = new List<FieldMap>();
		private readonly Dictionary<string, int> _map = new Dictionary<string, int>();

		public int this[string name] => !_map.TryGetValue(name, out var value) ? -1 : value;

		public FieldMap this[int ordinal]
		{
			get
			{
				if (ordinal < 0 || ordinal >= _list.Count)
					throw new System.ArgumentOutOfRangeException(nameof(ordinal), "Invalid field index.");

				return _list[ordinal];
			}
		}

		public int Count => _list.Count;

		public int AddItem(FieldMap field)
		{
			_list.Add(field);
			// A repeated name is remapped to the newest ordinal, so the earlier field stays
			// reachable only by ordinal.
			_map[field.FullFieldName] = _list.Count - 1;
			return _list.Count - 1;
		}
	}
}
