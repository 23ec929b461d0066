using System;
using System.Collections;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Internal
{
    // After analyzing different ways of retrieving field values from report data source,
    // it was decided to cache field values before report layout execution
    // It is good sacrifice of the algorithms that should walk through all report controls
    internal class FieldValueCache
    {
        private class CachedField
        {
            public readonly string FieldName;
            public object FieldValue;

            public CachedField(string fieldName)
            {
                FieldName = fieldName;
            }
        }

        private ArrayList _items;
        private Hashtable _nameTable;

        // c-tor
        public FieldValueCache()
        {
            // The lists are built by PrepareCache; until then Update does nothing.
            _items = null; // delayed initialization
        }

        // Prepare the cache of fields, used in the report.
        public void PrepareCache(Section section)
        {
            int count = 0;
            ControlCollection controls = null;
            ARControl control = null;

            controls = section.Controls;
            count = controls.Count;
            
            _items = new ArrayList();
            _nameTable = new Hashtable();

            for (int i=0; i<count; i++)
            {
                control = controls[i];
                // Fields starting with "=" are expressions, not data fields, and are not cached.
                if (!string.IsNullOrEmpty(control.DataField) && !control.DataField.StartsWith("="))
                {
                    var field = new CachedField(control.DataField);
                    // Duplicate field names share one name-table entry but each still adds an item
                    // to the list.
                    _nameTable[control.DataField] = field;
                    _items.Add(field);
                }
            }
        }

        public void Update(SectionReport report)
        {
            int count = (_items == null)? 0 : _items.Count;

            if (count == 0)
                return;

            FieldCollection fields = report.AllFieldsInternal();

            for (int i=0; i<count; i++)
            {
                var field = (CachedField)_items[i];
                // A failing lookup stores null instead of letting the exception stop the update.
                try
                {
                    var arField = fields[field.FieldName];
                    field.FieldValue = (arField == null)? null : arField.Value;
                }
                catch
                {
                    field.FieldValue = null;
                }
            }
        }

        public object GetFieldValue(string fieldName)
        {
            // GetFieldValue throws if PrepareCache has not run, because the name table is still
            // null.
            var field = (CachedField)_nameTable[fieldName];
            if (field != null)
                return field.FieldValue;
            return null;
        }
    }
}
