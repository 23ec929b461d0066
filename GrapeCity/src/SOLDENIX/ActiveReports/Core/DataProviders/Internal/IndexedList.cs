/*
 * Keeps XmlFieldInfo columns in insertion order and maps each FieldName to its position, so a
 * column can be found by ordinal or by name. The name indexer returns -1 for an unknown name, and
 * adding a duplicate name repoints that name to the newest column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal {
	internal class IndexedList {
		private readonly List<XmlFieldInfo> columns = new List<XmlFieldInfo>();
		private readonly Dictionary<string, int> nameToOrdinal = new Dictionary<string, int>();

		public int this[string name] => nameToOrdinal.TryGetValue(name, out var ordinal) ? ordinal : -1;

		public XmlFieldInfo this[int ordinal] {
			get {
				if (ordinal < 0 || ordinal >= this.columns.Count)
					throw new ArgumentOutOfRangeException(ResourceLookup.LookupString(19150), ResourceLookup.LookupString(19190));
				return this.columns[ordinal];
			}
		}

		public int Count => this.columns.Count;

		public int AddItem(XmlFieldInfo column) {
			this.columns.Add(column);
			this.nameToOrdinal[column.FieldName] = this.columns.Count - 1;
			return this.columns.Count - 1;
		}
	}
}
