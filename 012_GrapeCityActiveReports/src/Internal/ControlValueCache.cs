/*
 * Records, for one section, the data fields its controls are bound to, then copies their current
 * values from the report's fields so they can later be read by name without searching the report.
 * PrepareCache must run first: it builds both the ordered list that Update walks and the name
 * table that GetFieldValue reads, and GetFieldValue needs that table to exist.
 */
using System.Collections;
using System;

namespace GrapeCity.ActiveReports.Internal
{
    // Reorganized runtime structures to cache currenttable and current fieldlist for storing field name and value.
    // In order to improve the performance of preprocess, update field value here each time we read the report.
    /// <summary>
    /// Cache all the report fields of current table.
    /// </summary>
    internal class ControlValueCache
    {
        private ArrayList _items;
        private Hashtable _nameTable;

        public ControlValueCache()
        {
            _items = null;
        }

        public void PrepareCache(SectionReportModel.Section section)
        {
            var items = section.Controls;
            SectionReportModel.ARControl item;
            int count = items.Count;
            _items = new ArrayList();
            _nameTable = new Hashtable();

            for (int i = 0; i < count; i++)
            {
                item = items[i];
                // DataField values starting with "=" are skipped. Two controls bound to the same
                // field add two entries to the list, but the name table keeps only the last one.
                if (!string.IsNullOrEmpty(item.DataField) && !item.DataField.StartsWith("="))
                {
                    var fieldInfo = new FieldBinding(item.DataField);
                    _nameTable[item.DataField] = fieldInfo;
                    _items.Add(fieldInfo);
                }
            }
        }

        public void Update(SectionReport report)
        {
            var count = (_items == null) ? 0 : _items.Count;
            if (count == 0)
                return;
            var allFields = report.AllFieldsInternal();
            for (int i = 0; i < count; i++)
            {
                var item = (FieldBinding)_items[i];
                try
                {
                    // A missing field, or any exception during the lookup or the value read,
                    // leaves the cached value null.
                    var field = allFields[item.FieldName];
                    item.FieldValue = (field == null) ? null : field.Value;
                }
                catch
                {
                    item.FieldValue = null;
                }
            }
        }

        public object GetFieldValue(string fieldName)
        {
            // An unknown name returns null, because Hashtable gives null for a missing key.
            var item = (FieldBinding)_nameTable[fieldName];
            return (item == null) ? null : item.FieldValue;
        }

        #region FieldBinding class

        private class FieldBinding
        {
            public readonly string FieldName;
            public object FieldValue;

            public FieldBinding(string fieldName)
            {
                this.FieldName = fieldName;
            }
        }
        #endregion
    }
}
