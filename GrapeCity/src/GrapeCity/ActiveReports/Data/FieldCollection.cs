using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Represents a collection of <see cref="T:GrapeCity.ActiveReports.Data.Field"/> objects.
	/// </summary>
	public class FieldCollection : System.Collections.CollectionBase, IDisposable
	{
		private FieldCollection(){}

		internal FieldCollection(ReportDataCursor dataLayer)
		{
			this.dataLayer = dataLayer;
		}

		/// <summary>
		/// Creates a new instance of <see cref="FieldCollection"/> class
		/// </summary>
		/// <param name="parent">Specifies report component to host child fields.</param>
		public FieldCollection(IComponent parent)
		{
			_parent = parent;
			dataLayer = null;
		}

		#region IDisposable Members

		/// <summary>
		/// Releases all resources used by the <see cref="GrapeCity.ActiveReports.Data.FieldCollection"></see>.
		/// </summary>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Write="demand"/>
		/// </PermissionSet>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// The clone shares the same Field objects; _cloning stops each Add from touching the
		/// index, which is copied afterward.
		/// </summary>
		internal FieldCollection Clone()
		{
			FieldCollection clone = new FieldCollection();
			clone._cloning = true;
			for (int i = 0; i < Count; i++)
			{
				// Add also sets each field's fieldCollection to the clone, so renames now update
				// the clone's index, not this one's.
				clone.Add(this[i]);
			}
			clone._parent = this._parent;
			clone.dataLayer = dataLayer;
			clone.disposed = this.disposed;
			if (this._fieldIndexes != null)
			{
				clone._fieldIndexes = new Dictionary<string, int>(_fieldIndexes, StringComparer.OrdinalIgnoreCase);
			}
			else
			{
				clone._fieldIndexes = null;
			}
			clone._cloning = false;
			return clone;
		}

		bool disposed = false;

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="GrapeCity.ActiveReports.Data.FieldCollection"></see> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Write="demand"/>
		/// </PermissionSet>
		protected virtual void Dispose(bool disposing)
		{
			if(!disposed)
			{
				if (disposing)
				{
					int dcount = this.Count;
					// Disposes each field before Clear so rename listeners are removed while the
					// fields are still held.
					for (int index = 0; index < dcount; index++)
					{
						this[index].Dispose();
					}
					this.Clear();
					this.dataLayer = null;
					this._fieldIndexes = null;
				}
			}
			disposed = true;
		}

		/// <summary>
		/// Gets the <see cref="T:GrapeCity.ActiveReports.Data.Field"/> at a specified index.
		/// </summary>
		/// 
		/// <value>
		/// The <see cref="T:GrapeCity.ActiveReports.Data.Field"/> at the specified index.
		/// </value>
		public Field this[int index]
		{
			get
			{
				return this.List[index] as Field;
			}
		}

		/// <summary>
		/// Inserts an item into the collection.
		/// </summary>
		/// 
		/// <param name="index">The index where the item is to inserted.</param>
		/// <param name="field">The <see cref="T:GrapeCity.ActiveReports.Data.Field"/> to be added to the collection.</param>
		public void Insert(int index, Field field)
		{
			field.fieldCollection = this;
			List.Insert(index, field);
		}

		/// <summary>
		/// Copies an array of <see cref="T:GrapeCity.ActiveReports.Data.Field"/> objects to the collection at the specified index.
		/// </summary>
		/// 
		/// <param name="fields">A <see cref="T:GrapeCity.ActiveReports.Data.Field"/> array.</param>
		/// <param name="index">The index to start copying to.</param>
		public void CopyTo(Field[] fields,int index)
		{
			this.List.CopyTo(fields,index);
		}

		/// <summary>
		/// Gets the names of the fields that have multiple field definitions.
		/// </summary>
		/// 
		/// <value>
		/// A <see cref="T:System.Collections.Generic.HashSet`1"/> that contains field names with multiple field definitions. 
		/// </value>
		public HashSet<string> DuplicateNames
		{
			// With a cursor, duplicates come from it; otherwise names are grouped
			// case-sensitively, e.g. "A","A","b" gives {"A"}.
			get
			{
				if (this.dataLayer != null)
					return this.dataLayer.DuplicateFieldNames;
				var duplicateNames = new HashSet<string>();
				if (this.List.Count > 0)
				{
					Field[] fields = new Field[this.List.Count];
					List.CopyTo(fields, 0);
					duplicateNames.UnionWith(Enumerable.Where(fields.GroupBy(f => f.Name), a => a.Count() > 1).Select(a => a.Key));
				}
				return duplicateNames;
			}
		}

		/// <summary>
		/// Searches for the specified field name and returns the zero-based index of its first occurrence in the collection.
		/// </summary>
		/// <param name="fieldName">A field name.</param>
		/// <returns>
		/// The zero-based index of the first occurrence of value within the collection, if found; otherwise, -1.
		/// </returns>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand"/>
		/// </PermissionSet>
		internal int IndexOf(string fieldName)
		{
			if (fieldName == null)
				return -1;
			// Lookups trim and ignore case, so " Amount" and "amount" find the same field.
			fieldName = fieldName.Trim();

			int index;
			if (FieldIndexes.TryGetValue(fieldName, out index))
				return index;
			return -1;
		}

		/// <summary>
		/// Searches for the specified <see cref="Field"/> object and returns the zero-based index of its first occurrence in the collection.
		/// </summary>
		/// <param name="field">A <see cref="Field"/> object.</param>
		/// <returns>
		/// The zero-based index of the first occurrence of value within the collection, if found; otherwise, -1.
		/// </returns>
		public int IndexOf(Field field)
		{
			if (field == null)
				return -1;

			int index;
			if (FieldIndexes.TryGetValue(field.trimmedName, out index))
				return index;
			return -1;
		}

		/// <summary>
		/// Determines whether a value is in the collection.
		/// </summary>
		/// <param name="fieldName">A field name.</param>
		/// <returns>
		/// true if <paramref name="fieldName"/> is found in the collection; otherwise, false.
		/// </returns>
		public bool Contains(string fieldName)
		{
			if (fieldName == null)
				return false;
			fieldName = fieldName.Trim();
			return FieldIndexes.ContainsKey(fieldName);
		}

		/// <summary>
		/// Determines whether a value is in the collection.
		/// </summary>
		/// <param name="field">A Field object.</param>
		/// <returns>
		/// true if <paramref name="field"/> is found in the collection; otherwise, false.
		/// </returns>
		public bool Contains(Field field)
		{
			if (field == null)
				return false;
			return FieldIndexes.ContainsKey(field.trimmedName);
		}

		/// <summary>
		/// Gets the <see cref="T:GrapeCity.ActiveReports.Data.Field"/> with the specified name.
		/// </summary>
		/// 
		/// <value>
		/// The <see cref="T:GrapeCity.ActiveReports.Data.Field"/> with the specified name.
		/// </value>
		public Field this[string fieldName]
		{
			get
			{
				int index=IndexOf(fieldName);
				if(index== -1)
					return null;
				return this.List[index] as Field;
			}
		}

		/// <summary>
		/// Removes the specified <see cref="T:GrapeCity.ActiveReports.Data.Field"/> from the collection.
		/// </summary>
		/// 
		/// <param name="value">A <see cref="T:GrapeCity.ActiveReports.Data.Field"/> object.</param>
		public void Remove(Field value)
		{
			// Fields not found by name are ignored rather than throwing.
			if(Contains(value))
				List.Remove(value);
		}

		/// <summary>
		/// Adds a <see cref="T:GrapeCity.ActiveReports.Data.Field"/> at the end of the collection. 
		/// </summary>
		/// 
		/// <param name="fieldName">The name of the database field to be represented by this <see cref="T:GrapeCity.ActiveReports.Data.Field"/></param>
		/// <returns>
		/// The position into which the new element was inserted. 
		/// </returns>
		public int Add(string fieldName)
		{
			return Add(fieldName, false);
		}

		internal int Add(string name, bool isListField)
		{
			// A new field takes the cursor as its data source but counts as unbound unless added
			// as a list field.
			Field field = new Field(dataLayer, name);
			if (!isListField)
				field.type = Field.Type.Unbound;
			return Add(field);
		}

		private void RegisterFieldAsComponent(Field f)
		{
			if (((IComponent)f).Site == null && this._parent != null)
			{
				if (this._parent.Site != null)
				{
					// Adding to the designer container gives the field a site, which may change
					// its name through the Site setter.
					IDesignerHost designerHost = this._parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (designerHost != null)
						designerHost.Container.Add(f, f.name);
				}
			}
		}

		/// <summary>
		/// Adds a <see cref="T:GrapeCity.ActiveReports.Data.Field"/> at the end of the collection. 
		/// </summary>
		/// 
		/// <param name="field">A <see cref="T:GrapeCity.ActiveReports.Data.Field"/> object.</param>
		/// <returns>
		/// The position into which the new element was inserted. 
		/// </returns>
		public int Add(Field field)
		{
			if (field == null)
				throw new ArgumentException("Field is null");
			if (field.name == null)
				throw new ArgumentException("Field Name is null");

			// A field whose trimmed name already exists, ignoring case, is not added again; the
			// existing index is returned.
			int ind = IndexOf(field);
			if (ind != -1)
			{
				return ind; //Field already exists
			}
			// Registers with the designer before adding, so the index uses any name the designer
			// assigned.
			RegisterFieldAsComponent(field as Field);
			field.fieldCollection = this;
			return List.Add(field);
		}

		/// <summary>
		/// Removes the specified <see cref="T:GrapeCity.ActiveReports.Data.Field"/> from the collection.
		/// </summary>
		/// 
		/// <param name="fieldName">The name of the database field to be removed from the collection.</param>
		/// <exception cref="T:System.ArgumentException">
		/// 	<paramref name="fieldName"/> was null or is an empty string.
		/// </exception>
		public void Remove(string fieldName)
		{
			int index=IndexOf(fieldName);
			if(index==-1)
				throw new ArgumentException(Resources.RptFieldsException2);

			List.RemoveAt(index);
		}

		/// <summary>
		/// Removes the specified <see cref="T:GrapeCity.ActiveReports.Data.Field"/> from the collection.
		/// </summary>
		/// 
		/// <param name="index">The index of the field to remove.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// 	<paramref name="index"/> is not a valid index in the collection.
		/// </exception>
		public void Remove(int index)
		{
			if(index<0 || index>=List.Count)
				throw new ArgumentOutOfRangeException(Resources.RptFieldsException3);

			List.RemoveAt(index);
		}

		internal void ResetCachedValues()
		{
			int count = this.List.Count;
			for (int i = 0; i < count; i++)
			{
				((Field)this.List[i]).valueCached = false;
			}
		}

		private IDictionary<string, int> _fieldIndexes;

		private IDictionary<string, int> FieldIndexes
		{
			get
			{
				if (_fieldIndexes == null)
				{
					var count = this.List.Count;
					// Later duplicates overwrite earlier ones, so the index maps a repeated name
					// to its last position.
					_fieldIndexes = new Dictionary<string, int>(count, StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < count; i++)
					{
						var trimmedName = this[i].trimmedName;
						_fieldIndexes[trimmedName] = i;
					}
				}
				return _fieldIndexes;
			}
		}

		internal bool IsFiledIndexInitialized
		{
			get { return _fieldIndexes != null; }
		}

		internal void ApplyNewFieldName(string oldTrimmedName, string newTrimmedName)
		{
			// A name not yet indexed is left alone; the index is rebuilt from current names when
			// next needed.
			if (_fieldIndexes == null || !_fieldIndexes.ContainsKey(oldTrimmedName))
				return;

			var index = _fieldIndexes[oldTrimmedName];
			_fieldIndexes.Remove(oldTrimmedName);
			_fieldIndexes[newTrimmedName] = index;
		}

		#region Collection Events
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

			// Only removing the last item keeps other positions valid; any other removal shifts
			// indexes, so the map is dropped.
			if (_fieldIndexes != null && value != null && index == List.Count)
			{
				var trimmedName = ((Field)value).trimmedName;
				_fieldIndexes.Remove(trimmedName);
			}
			else
			{
				_fieldIndexes = null;
			}
			if (Modified != null)
				Modified(this, EventArgs.Empty);
			if (_parent != null && this._parent.Site != null)
			{
				IDesignerHost designerHost = this._parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (designerHost != null)
				{
					// Removing a field also destroys its designer component when a host is
					// available.
					designerHost.DestroyComponent(value as IComponent);
				}
			}
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			_fieldIndexes = null;
			if (Cleared != null)
				Cleared(this, EventArgs.Empty);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

			if (_cloning)
				return;

			// Only appending keeps existing positions; an insert in the middle drops the index for
			// rebuilding.
			if (_fieldIndexes != null && value != null && index == List.Count - 1)
			{
				var trimmedName = ((Field)value).trimmedName;
				_fieldIndexes[trimmedName] = index;
			}
			else
			{
				_fieldIndexes = null;
			}
			if (Modified != null)
				Modified(this, EventArgs.Empty);
		}

		private bool _cloning = false;

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			if (_fieldIndexes != null && oldValue != null && newValue != null)
			{
				var oldTtrimmedName = ((Field)oldValue).trimmedName;
				var newTrimmedName = ((Field)newValue).trimmedName;
				_fieldIndexes.Remove(oldTtrimmedName);
				_fieldIndexes[newTrimmedName] = index;
			}
			else
			{
				_fieldIndexes = null;
			}

			if (Modified != null)
				Modified(this, EventArgs.Empty);
		}

		/// <summary>
		/// Occurs when the collection has been changed.
		/// </summary>
		public event EventHandler Modified;

		/// <summary>
		/// Occurs when the collection has been cleared.
		/// </summary>
		public event EventHandler Cleared;

		/// <summary>
		/// Occurs when the collection has been loaded.
		/// </summary>
		public event EventHandler Loaded;

		#endregion

		private IComponent _parent;
		private ReportDataCursor dataLayer;

		#region Methods

		internal void WriteXML(XmlDocument doc)
		{
			int count = this.Count;
			if(count == 0) return;

			// Writes nothing for an empty collection, so no empty CalculatedFields element
			// appears.
			XmlElement calcFieldsNode = doc.CreateElement("CalculatedFields");
			doc.DocumentElement.AppendChild(calcFieldsNode);

			for (int i = 0; i < count; i++)
			{
				Field f=List[i] as Field;
				SectionReport report=_parent as SectionReport;
				// Each field's name is checked against the report's components before it is
				// written.
				if(report != null) report.VerifyReportComponentName(f);
				XmlElement fieldNode = doc.CreateElement("Field");
				calcFieldsNode.AppendChild(fieldNode);
				f.WriteXml(fieldNode);
			}
		}

		internal void FireLoadComplete()
		{
			if(Loaded!=null) Loaded(this, EventArgs.Empty);
		}

		internal void XMLRead(XmlNode node)
		{
			IDesignerHost host = null;
			IComponent parent=_parent;
			if(parent != null)
			{
				if(parent.Site != null)
				{
					host=parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost ;
				}
			}
			// Clearing drops the existing fields before reading, so the XML replaces the
			// collection.
			Clear();
			int count=node.ChildNodes.Count;
			if(count == 0) return;

			for(int i=0;i<count;i++)
			{
				XmlNode item=node.ChildNodes[i];
				if(item.Name != "Field") continue;

				XmlNode cur=item.Attributes.GetNamedItem("Name");
				if(cur==null) continue;
				string name = cur.Value;
				Field field;
				if (host != null && name != null)
				{
					//creation of component using Designer will check the name's uniqueness and generate unique name
					field = host.CreateComponent(typeof (Field), name) as Field;
				}
				else
				{
					// Runs only when host is null or the name is null; a null host gives a plain
					// field with no site.
					field = host != null ? host.CreateComponent(typeof(Field)) as Field : new Field();
				}
				// Read after creation, so the XML name replaces any name the designer generated.
				field.ReadXml(item);
				// Goes straight to List, skipping Add's duplicate check and designer registration.
				List.Add(field);
			}
			//raises Loaded event
			if(Loaded != null) Loaded(this, EventArgs.Empty);
		}

		internal void DestroyComponents()
		{
			int count = this.List.Count;
			if(count == 0) return;

			IComponent parent=_parent;
			if(parent == null || parent.Site == null) return;

			IDesignerHost host=parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost ;
			if(host == null) return;

			// Walks backward because destroying a component may remove it from this list.
			for(int i=count-1;i>-1;i--)
			{
				host.DestroyComponent(List[i] as Field);
			}
		}

		#endregion

	}
}
