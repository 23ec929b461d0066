/*
 * Keeps an ordered list of Field objects that can be found by name, backed by a lazily built,
 * case-insensitive map from trimmed name to list position. Name lookups trim the name and try it
 * directly, then retry with the form returned by JsonFieldNameCleaner for the current data layer.
 * The CollectionBase change hooks keep that map in step when an item is appended, removed from the
 * end or replaced, and drop it otherwise so the next lookup rebuilds it. When the parent component
 * is sited in a designer, fields added through Add are put in the designer container and removed
 * fields are destroyed there. Fields are saved under a CalculatedFields element and read back by
 * XMLRead, which raises Loaded.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using GrapeCity.ActiveReports.Internal;
using System.Text.Json;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Summary description for FieldCollection.
    /// </summary>
    public class FieldCollection : CollectionBase, IDisposable
    {
        #region event

        /// <summary>
        /// Raised after every insert, removal or replacement, except inserts made while Clone is
        /// copying.
        /// </summary>
        public event EventHandler Modified;
        /// <summary>
        /// Raised after Clear, which XMLRead and Dispose both call.
        /// </summary>
        public event EventHandler Cleared;
        /// <summary>
        /// Raised by XMLRead after it reads at least one child node, and by FireLoadComplete.
        /// </summary>
        public event EventHandler Loaded;

        #endregion

        /// <summary>
        /// Parent component; its Site supplies the IDesignerHost, and WriteXML treats it as a
        /// SectionReport when it is one.
        /// </summary>
        private IComponent _parent;
        /// <summary>
        /// Passed to JsonFieldNameCleaner on every lookup and cast to FieldDataLayer when
        /// Add(string) builds a field.
        /// </summary>
        private global::GrapeCity.ActiveReports.Internal.ReportDataLayer dataLayer;
        private bool disposed = false;
        /// <summary>
        /// True only while Clone fills the copy, so OnInsertComplete skips map upkeep and the
        /// Modified event.
        /// </summary>
        private bool _cloning;
        /// <summary>
        /// Trimmed field name to list position, compared ignoring case; null means FieldIndexes
        /// must rebuild it before the next lookup.
        /// </summary>
        private IDictionary<string, int> _fieldIndexes;

        #region .ctor

        /// <summary>
        /// Only Clone uses this constructor; it leaves the parent and data layer unset until Clone
        /// assigns them.
        /// </summary>
        private FieldCollection() { }
        internal FieldCollection(global::GrapeCity.ActiveReports.Internal.ReportDataLayer dataLayer)
        {
            this.dataLayer = dataLayer;
        }

        /// <summary>
        /// Collection owned by a component; no data layer is set, so Add(string) passes null to the
        /// Field constructor.
        /// </summary>
        public FieldCollection(IComponent parent)
        {
            this._parent = parent;
            dataLayer = null;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Перегрузка Dispose(bool) и GC.SuppressFinalize гарантируют очистку
            // всех ресурсов ровно один раз
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region										Internal Methods.
        /// <summary>
        /// Builds a new collection holding the same Field instances rather than copies, and Add
        /// points each of them at the new collection. The parent is assigned after the loop, so
        /// RegisterFieldAsComponent finds no parent and registers nothing again in a designer. An
        /// existing name map is copied with the same ignore-case comparer.
        /// </summary>
        internal FieldCollection Clone()
        {
            FieldCollection fc = new FieldCollection();
            fc._cloning = true;
            for (int i = 0; i < Count; i++)
            {
                fc.Add(this[i]);
            }
            fc._parent = this._parent;
            fc.dataLayer = this.dataLayer;
            fc.disposed = this.disposed;
            if (_fieldIndexes != null)
            {
                fc._fieldIndexes = new Dictionary<string, int>(_fieldIndexes, StringComparer.OrdinalIgnoreCase);
            }
            fc._cloning = false;
            return fc;
        }
        #endregion

        /// <summary>
        /// Disposes every field, empties the list, which raises Cleared, and drops the data layer
        /// and name map. The flag is set even when disposing is false, so a later call does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Проверить дисопзед. Если он уже задан, то делать ничего не нужно.
            if (!disposed)
            {
                // Дисопзед еще не задан. Выполнить работу по очистке, если вызывается Disposing.
                if (disposing)
                {
                    int count = Count;
                    for (int i = 0; i < count; i++)
                    {
                        this[i].Dispose();
                    }
                    Clear();
                    dataLayer = null;
                    _fieldIndexes = null;
                }
            }
            disposed = true;
        }

        #region									Collection Members.

        /// <summary>
        /// Returns null when the stored item is not a Field; an index out of range throws from the
        /// underlying list.
        /// </summary>
        public Field this[int index]
        {
            get { return List[index] as Field; }
        }
        /// <summary>
        /// Unlike Add, this neither checks for a duplicate name nor registers the field in a
        /// designer; inserting anywhere but the end drops the name map.
        /// </summary>
        public void Insert(int index, Field field)
        {
            field.fieldCollection = this;
            List.Insert(index, field);
        }
        public void CopyTo(Field[] fields, int index)
        {
            List.CopyTo(fields, index);
        }

        // use this for indexing fields collection, as well as IgnoreCase & Trim.
        internal int IndexOf(string fieldName)
        {
            if (fieldName == null)
                return -1;
            // get the string trimmed.
            string trimmedName = fieldName.Trim();
            int index;
            if (FieldIndexes.TryGetValue(trimmedName, out index))
            {
                return index;
            }
            string cleanFieldName = JsonFieldNameCleaner.CleanJsonFieldName(trimmedName, dataLayer);
            if (cleanFieldName != trimmedName && FieldIndexes.TryGetValue(cleanFieldName, out index))
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Usefull when you want to know in what position in the FieldCollection a field is already is.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public int IndexOf(Field field)
        {
            if (field == null || field.trimmedName == null)
                return -1;
            int index;
            if (FieldIndexes.TryGetValue(field.trimmedName, out index))
            {
                return index;
            }
            string cleanFieldName = JsonFieldNameCleaner.CleanJsonFieldName(field.trimmedName, dataLayer);
            if (cleanFieldName != field.trimmedName && FieldIndexes.TryGetValue(cleanFieldName, out index))
            {
                return index;
            }
            return -1;
        }
        /// <summary>
        /// Checks if it contains a Field object withthis same name as passed-in.
        /// </summary>
        /// <remarks>
        /// Just check name. Since if the name is the same, the only thing we can do is to
        /// assign new value to this field. Thus, in this case, name match is enough.
        /// </remarks>
        /// <param name="fieldName">The Field object's name.</param>
        /// <returns></returns>
        public bool Contains(string fieldName)
        {
            if (fieldName == null)
            {
                return false;
            }
            string trimmedName = fieldName.Trim();
            if (FieldIndexes.ContainsKey(trimmedName))
            {
                return true;
            }
            string cleanFieldName = JsonFieldNameCleaner.CleanJsonFieldName(trimmedName, dataLayer);
            if (cleanFieldName != trimmedName && FieldIndexes.ContainsKey(cleanFieldName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if it contains a field with the same name.
        /// </summary>
        /// <param name="field">Field.</param>
        /// <returns></returns>
        public bool Contains(Field field)
        {
            if (field == null || field.trimmedName == null)
                return false;
            if (FieldIndexes.ContainsKey(field.trimmedName))
            {
                return true;
            }
            string cleanFieldName = JsonFieldNameCleaner.CleanJsonFieldName(field.trimmedName, dataLayer);
            if (cleanFieldName != field.trimmedName && FieldIndexes.ContainsKey(cleanFieldName))
            {
                return true;
            }
            return false;
        }

        #region original indexer: get the Field directly.
        /// <summary>
        /// String indexer. Enables you to select the <see cref="Field"></see> by name.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        public Field this[string fieldName]
        {
            get
            {
                // IndexOf already tries the trimmed and cleaned name; if that fails, the untrimmed
                // name is cleaned and looked up again, and that lookup trims and cleans once more.
                int index = this.IndexOf(fieldName);
                if (index != -1)
                    return List[index] as Field;
                string cleanFieldName = JsonFieldNameCleaner.CleanJsonFieldName(fieldName, dataLayer);
                if (cleanFieldName != fieldName)
                {
                    index = this.IndexOf(cleanFieldName);
                    if (index != -1)
                        return List[index] as Field;
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Removes <paramref name="Field"/> instance with the same name as passed field. 
        /// </summary>
        /// <param name="value">Field.</param>
        public void Remove(Field value)
        {
            // Matches by name, so a different instance with the same name is removed; an unknown
            // field is ignored, unlike Remove(string).
            int index = IndexOf(value);
            if (index != -1)
                List.RemoveAt(index);
        }

        /// <summary>
        /// Adds an unbound field with the specified name.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        public int Add(string fieldName)
        {
            // Creates an unbound field; if a field with this name already exists, that field's
            // index is returned and the new one is discarded.
            return Add(fieldName, false);
        }

        internal int Add(string fieldName, bool isBound)
        {
            // A direct cast, so a data layer that is not a FieldDataLayer throws
            // InvalidCastException; a null data layer passes through.
            Field tmpField = new Field((FieldDataLayer)dataLayer, fieldName);
            if (!isBound)
                tmpField.type = Field.Type.Unbound;
            return Add(tmpField);
        }

        /// <summary>
        /// Adds the field to the designer container under its name, but only when the field has no
        /// site yet and the parent is sited.
        /// </summary>
        private void RegisterFieldAsComponent(Field field)
        {
            if (((IComponent)field).Site == null)
            {
                if (_parent != null)
                {
                    if (_parent.Site != null)
                    {
                        IDesignerHost host = (IDesignerHost)_parent.Site.GetService(typeof(IDesignerHost));
                        host.Container.Add(field, field.name);
                    }
                }
            }
        }
        /// <summary>
        /// Add as field, or return the index of this SAME field. Because we create new field when sub, we need
        /// to remember the actual fields, and use the same ones later... thus, create a new field if not exist, or else,
        /// use the exist field. For those assign members, they are either DataField, or
        /// a new field or name in CalculateField.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public int Add(Field field)
        {
            // Example: with "A" at 0 and "B" at 1, adding another field named "b" returns 1 and
            // leaves the list unchanged; adding "C" registers it and returns 2, the position
            // List.Add gives.
            if (field == null)
            {
                throw new ArgumentException("Field is null");
            }
            if (field.name == null)
            {
                throw new ArgumentException("Field Name is null");
            }

            int index = this.IndexOf(field);
            if (index != -1)
            {
                return index;
            }
            // field not found, add new one !!
            RegisterFieldAsComponent(field);

            field.fieldCollection = this;
            return List.Add(field);
        }
        /// <summary>
        /// Removes the field by name passed.
        /// </summary>
        /// <param name="fieldName"></param>
        public void Remove(string fieldName)
        {
            // Unlike Remove(Field), an unknown name throws here.
            int index = IndexOf(fieldName);
            if (index == -1)
                throw new ArgumentException(Resources.RptFieldsException2);
            List.RemoveAt(index);
        }
        /// <summary>
        /// Removes the field at the specified index.
        /// </summary>
        /// <param name="index"></param>
        public void Remove(int index)
        {
            // Checks the range first, so a bad index throws with the resource message rather than
            // the list's own message.
            if (index < 0 || index >= List.Count)
                throw new ArgumentOutOfRangeException(Resources.RptFieldsException3);
            List.RemoveAt(index);
        }

        /// <summary>
        /// Mark all existing fields as not cached so they will get their new value when needed
        /// </summary>
        internal void ResetCachedValues()
        {
            // Clearing the flag on each field makes it fetch its value again the next time it is
            // read.
            int count = List.Count;
            for (int i = 0; i < count; i++)
            {
                ((Field)List[i]).valueCached = false;
            }
        }

        /// <summary>
        /// After a removal, List.Count is the old count less one, so index equal to List.Count
        /// means the last item went and no other position moved. Example: of three fields, removing
        /// index 2 leaves Count 2 and deletes only that key, while removing index 0 shifts the
        /// others and drops the whole map. The removed field is also destroyed in the designer when
        /// the parent is sited.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            // we can not just remove from the middle - this will change indexes of next Field
            if (_fieldIndexes != null)
            {
                if (value != null && index == List.Count)
                {
                    string fieldName = ((Field)value).trimmedName;
                    _fieldIndexes.Remove(fieldName);
                }
                else
                {
                    _fieldIndexes = null;
                }
            }

            base.OnRemoveComplete(index, value);
            if (Modified != null)
            {
                Modified(this, new EventArgs());
            }
            if (_parent != null)
            {
                if (_parent.Site != null)
                {
                    IDesignerHost host =
                        _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host != null)
                    {
                        host.DestroyComponent(value as IComponent);
                    }
                }
            }
        }
        /// <summary>
        /// An empty list needs no map; the next lookup builds an empty one.
        /// </summary>
        protected override void OnClearComplete()
        {
            _fieldIndexes = null;
            base.OnClearComplete();
            if (Cleared != null)
            {
                Cleared(this, new EventArgs());
            }
        }
        /// <summary>
        /// Index equal to Count - 1 means the item was appended, so only its key is added. Example:
        /// appending to two fields gives index 2 and Count 3. An insert in the middle shifts later
        /// items and drops the map.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            if (_cloning)
            {
                return;
            }
            if (_fieldIndexes != null)
            {
                if (value != null && index == List.Count - 1)
                {
                    string fieldName = ((Field)value).trimmedName;
                    _fieldIndexes[fieldName] = index;
                }
                else
                {
                    _fieldIndexes = null;
                }
            }
            base.OnInsertComplete(index, value);
            if (Modified != null)
            {
                Modified(this, new EventArgs());
            }
        }
        /// <summary>
        /// A replacement keeps every position, so the old name's key is removed and the new name is
        /// mapped to the same index.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            if (_fieldIndexes != null)
            {
                if (oldValue != null && newValue != null)
                {
                    string oldName = ((Field)oldValue).trimmedName;
                    string newName = ((Field)newValue).trimmedName;
                    _fieldIndexes.Remove(oldName);
                    _fieldIndexes[newName] = index;
                }
                else
                {
                    _fieldIndexes = null;
                }
            }
            base.OnSetComplete(index, oldValue, newValue);
            if (Modified != null)
            {
                Modified(this, new EventArgs());
            }
        }
        #endregion

        #region					 "Public" export methods of this class.
        /// <summary>
        /// Writes nothing for an empty collection; otherwise appends one CalculatedFields element
        /// to the document root with one Field child per field, in list order. Each field's name is
        /// checked first through the parent when the parent is a SectionReport.
        /// </summary>
        internal void WriteXML(XmlDocument layoutDoc)
        {
            int count = Count;
            if (count == 0)
            {
                return;
            }
            XmlElement fieldsEle = layoutDoc.CreateElement("CalculatedFields");
            layoutDoc.DocumentElement.AppendChild(fieldsEle);
            XmlElement fieldEle;
            for (int i = 0; i < count; i++)
            {
                var field = List[i] as Field;
                var section = this._parent as SectionReport;
                if (section != null)
                {
                    section.VerifyReportComponentName(field);
                }
                fieldEle = layoutDoc.CreateElement("Field");
                fieldsEle.AppendChild(fieldEle);
                field.WriteXml(fieldEle);
            }
        }

        /// <summary>
        /// Lets a caller raise Loaded without going through XMLRead.
        /// </summary>
        internal void FireLoadComplete()
        {
            if (Loaded != null)
            {
                Loaded(this, new EventArgs());
            }
        }

        /// <summary>
        /// Clears the list first, so any earlier fields are dropped and Cleared is raised. Only
        /// child nodes named Field that carry a Name attribute are read. Within a designer each
        /// field is made through the host so it is sited. Fields go straight into List, which
        /// bypasses Add's duplicate check. An empty node returns before Loaded is raised.
        /// </summary>
        internal void XMLRead(XmlNode node)
        {
            IDesignerHost host = null;
            IComponent parent = this._parent;
            if (parent != null && parent.Site != null)
            {
                host = parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            }
            Clear();
            int childNodesCount = node.ChildNodes.Count;
            if (childNodesCount == 0)
            {
                return;
            }

            XmlNode nameAttr, tmpNode;
            Field field;
            for (int i = 0; i < childNodesCount; i++)
            {
                tmpNode = node.ChildNodes[i];
                if (tmpNode.Name == "Field")
                {
                    nameAttr = tmpNode.Attributes.GetNamedItem("Name");
                    if (nameAttr != null)
                    {
                        String name = nameAttr.Value;
                        if (host != null)
                        {
                            if (name != null)
                                field = host.CreateComponent(typeof(Field), name) as Field;
                            else
                                field = host.CreateComponent(typeof(Field)) as Field;
                        }
                        else
                            field = new Field();
                        field.ReadXml(tmpNode);
                        List.Add(field);
                    }
                }
            }
            if (Loaded != null)
            {
                Loaded(this, new EventArgs());
            }
        }

        /// <summary>
        /// Destroys each field in the designer from last to first but leaves them in the list; it
        /// does nothing without a sited parent and a designer host.
        /// </summary>
        internal void DestroyComponents()
        {
            int count = List.Count;
            if (count == 0)
            {
                return;
            }
            if (_parent == null)
                return;
            if (_parent.Site == null)
                return;
            IDesignerHost host = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
                return;
            for (int i = count - 1; i > -1; i--)
            {
                host.DestroyComponent(List[i] as IComponent);
            }
        }
        #endregion
        #region "Collection" method to enable
        /// <summary>
        /// Rebuilds the map from the list when it was dropped. If two fields share a trimmed name
        /// ignoring case, the later position overwrites the earlier, so lookups find the last one.
        /// </summary>
        private IDictionary<string, int> FieldIndexes {
            get
            {
                if (_fieldIndexes == null)
                {
                    int count = List.Count;
                    _fieldIndexes = new Dictionary<string, int>(count, StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < count; i++)
                    {
                        string fieldName = this[i].trimmedName;
                        _fieldIndexes[fieldName] = i;
                    }
                }
                return _fieldIndexes;
            }
        }

        internal bool IsFiledIndexInitialized => _fieldIndexes != null;

        /// <summary>
        /// Moves the stored position from oldName to newName. It does nothing when the map is not
        /// built or lacks oldName; a map that is not built will pick up the new name when it is
        /// rebuilt.
        /// </summary>
        internal void ApplyNewFieldName(string oldName, string newName)
        {
            if (_fieldIndexes == null || !_fieldIndexes.ContainsKey(oldName))
                return;
            var value = _fieldIndexes[oldName];
            _fieldIndexes.Remove(oldName);
            _fieldIndexes[newName] = value;
        }
        #endregion
    }
}
