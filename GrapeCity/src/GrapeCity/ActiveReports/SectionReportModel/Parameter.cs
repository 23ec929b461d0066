using System;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Controls.Design;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// An object that defines a parameter from a SQL-report
	///</summary>
	[DefaultProperty("Value"), Serializable(), ToolboxItem(false), TypeConverterAttribute(typeof(ParameterTypeConverter)), Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ParameterDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	public class Parameter : IComponent, IPersistControl
	{													 
		#region -- Fields --
		private bool _disposed;
		[NonSerialized()]
		private ISite _site;
		private DataType _dataType = DataType.String;
		private string _key;
		private string _prompt;
		private string _value = string.Empty;
		private string _defValue = string.Empty;
		[NonSerialized()]
		private object _tag;
		private bool _queryCreated;
		private bool _promptUser = true;
		private EventHandler Disposed_Event;
		#endregion

		#region -- Ctor --
		/// <summary>
		/// Creates an instance of the parameter instance.
		/// </summary>
		public Parameter()
		{
		}
		#endregion

		#region IComponent Members
		/// <summary>
		/// Occurs when this parameter is disposed.
		/// </summary>
		public event EventHandler Disposed
		{
			// Lock-free subscribe: the loop retries until no other thread replaced the delegate
			// between the read and the exchange.
			add
			{
				System.EventHandler handler;
				System.EventHandler eventHandler = Disposed_Event;
				do
				{
					handler = eventHandler;
					System.EventHandler value2 = (System.EventHandler)Delegate.Combine(handler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref Disposed_Event, value2, handler);
				}
				while ((object)eventHandler != handler);
			}
			remove
			{
				System.EventHandler handler;
				System.EventHandler eventHandler = Disposed_Event;
				do
				{
					handler = eventHandler;
					System.EventHandler value2 = (System.EventHandler)Delegate.Remove(handler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref Disposed_Event, value2, handler);
				}
				while ((object)eventHandler != handler);
			}
		}

		ISite System.ComponentModel.IComponent.Site
		{
			get
			{
				return _site;
			}
			set
			{
				_site = value;
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Parameter"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}
		#endregion

		#region -- _Dispose --
		/// <summary>
		/// Releases the resources used by this object.
		/// </summary>
		protected virtual void Dispose(bool bdisposing)
		{
			// Disposed is raised at most once; later calls only set the flag again.
			if (!_disposed)
			{
				if (Disposed_Event != null)
				{
					Disposed_Event(this, EventArgs.Empty);
				}
			}
			_disposed = true;
		}
		#endregion

		#region -- Properties --
		/// <summary>
		/// Gets or sets the unique identifier for this parameter.
		///</summary>
		[LocalizedDescription("Desc_Parameter_Key")]
		[Category("Data")]
		[Browsable(false)]
		public string Key
		{
			// When sited, the site name is authoritative and overwrites the cached key, so a
			// rename on the design surface shows up here.
			get
			{
				if (_site != null)
				{
					_key = _site.Name;
				}
				return _key;
			}
			set
			{
				if (_site != null)
				{
					// The new name is compared case-sensitively against every other sited
					// component in the container, not just parameters. A clash throws before
					// anything changes.
					foreach (IComponent c in _site.Container.Components)
					{
						if (c != this)
						{
							if (c.Site != null && (c.Site.Name == value))
							{
								throw new ReportException("Invalid Parameter Name: "
									+ value
									+ ".  Report component already exists with that name.");
							}
						}
					}
				}


				if (_site != null)
				{
					// Site.Name is only assigned when it differs, so an unchanged name causes no
					// rename on the container.
					if (_site.Name == null || _site.Name.CompareTo(value) != 0)
						_site.Name = value;
				}

				_key = value;
			}
		}

		/// <summary>
		/// Gets or sets the data type for this parameter.
		///</summary>
		[LocalizedDescription("Desc_Parameter_Type")]
		[Category("Data")]
		public DataType Type
		{
			get
			{
				return _dataType;
			}
			set
			{
				_dataType = value;
			}
		}

		/// <summary>
		/// Gets or sets the prompt for this parameter.
		///</summary>
		[LocalizedDescription("Desc_Parameter_Prompt")]
		[Category("Behavior")]
		public string Prompt
		{
			get
			{
				return _prompt;

			}
			set
			{
				_prompt = value;
			}
		}

		/// <summary>
		/// Gets or sets the display format of this parameter.
		/// </summary>
		[LocalizedDescription("Desc_Parameter_DisplayFormat")]
		[Category("Behavior")]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DateFormatUITypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		public string DisplayFormat
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating if the user will be prompted for the value of this parameter.
		///</summary>
		[LocalizedDescription("Desc_Parameter_PromptUser")]
		[Category("Behavior")]
		public bool PromptUser
		{
			get
			{
				return _promptUser;
			}
			set
			{
				_promptUser = value;
			}
		}

		/// <summary>
		/// Gets or sets the current value of this parameter.
		///</summary>
		[LocalizedDescription("Desc_Parameter_Value")]
		[Category("Data")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		/// <summary>
		/// Gets or sets the default value of this parameter.  Null indicates no default.
		///</summary>
		[LocalizedDescription("Desc_Parameter_DefaultValue")]
		[Category("Data")]
		public string DefaultValue
		{
			get
			{
				return _defValue;
			}
			// Setting the default also resets the current value, so code that copies both must
			// assign Value after DefaultValue.
			set
			{
				_defValue = value;
				_value = value;
			}
		}

		/// <summary>
		/// Gets or sets the tag of this parameter.
		///</summary>
		[LocalizedDescription("Desc_Parameter_Tag")]
		[Browsable(false)]
		public object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		/// <summary>
		/// Gets whether this parameter was a QueryCreated parameter.  QueryCreated parameters
		/// will not be serialized out as a parameter, and will not be removable from the collection.
		///</summary>
		[LocalizedDescription("Desc_Parameter_QueryCreated")]
		[Browsable(false)]
		public bool QueryCreated
		{
			get
			{
				return _queryCreated;
			}
			set
			{
				_queryCreated = value;
			}
		}
		#endregion

		

		/// <summary>
		/// Method clones this parameter.
		///</summary>
		public Parameter Clone()
		{
			// This is a shallow copy: Tag is shared. The clone is unsited and takes the original's
			// current Key.
			Parameter p = new Parameter();

			p._dataType = _dataType;
			p._defValue = _defValue;
			p._key = Key;
			p._prompt = _prompt;
			p._tag = _tag;
			p._value = _value;
			p._queryCreated = _queryCreated;
			p._promptUser = _promptUser;
			p.DisplayFormat = DisplayFormat;

			return p;
		}

		#region -- API --

		/// <summary>
		/// Writes this parameter as attributes of the specified element.
		/// </summary>
		public bool WriteXml(XmlElement baseNode)
		{
			// Only non-default values are written: Prompt when non-empty, DefaultValue when
			// non-null, DataType when not String, and QueryCreated and PromptUser only when true.
			// ReadXml relies on these defaults, in particular PromptUser false when the attribute
			// is absent.
			ReportUtilities.WriteStringAttr(baseNode, "Key", _key);

			if (!string.IsNullOrWhiteSpace(DisplayFormat))
				ReportUtilities.WriteStringAttr(baseNode, "DisplayFormat", DisplayFormat);

			if (!string.IsNullOrEmpty(_prompt))
				ReportUtilities.WriteStringAttr(baseNode, "Prompt", _prompt);
			if (_defValue != null)
				ReportUtilities.WriteStringAttr(baseNode, "DefaultValue", _defValue);
			if (_dataType != DataType.String)
				ReportUtilities.WriteI4Attr(baseNode, "DataType", (int)_dataType);
			if (_queryCreated)
				ReportUtilities.WriteBoolAttr(baseNode, "QueryCreated", _queryCreated);
			if (_promptUser)
				ReportUtilities.WriteBoolAttr(baseNode, "PromptUser", _promptUser);

			return true;
		}

		/// <summary>
		/// Reads this parameter from the attributes of the specified node.
		/// </summary>
		public bool ReadXml(XmlNode baseNode)
		{
			_key = String.Empty;
			PropertyNames2.ReadString(baseNode, "Key", ref _key);
			// A node whose Key reads as empty is rejected before any other field is touched, so
			// those fields keep their earlier values.
			if (_key.Length == 0) return false;


			string keyFormat = string.Empty;
			PropertyNames2.ReadString(baseNode, "DisplayFormat", ref keyFormat);
			DisplayFormat = keyFormat;

			_prompt = String.Empty;
			PropertyNames2.ReadString(baseNode, "Prompt", ref _prompt);

			_defValue = null;
			string val = String.Empty;
			PropertyNames2.ReadString(baseNode, "DefaultValue", ref val);
			_defValue = val;
			_value = val;

			// DataType is omitted on write for String, which is 0, the first enum member, matching
			// the fallback here.
			_dataType = DataType.String;
			int t = 0;
			PropertyNames2.ReadInt32(baseNode, "DataType", ref t);
			_dataType = (DataType)t;

			_queryCreated = false;
			PropertyNames2.ReadBool(baseNode, "QueryCreated", ref _queryCreated);

			_promptUser = false;
			PropertyNames2.ReadBool(baseNode, "PromptUser", ref _promptUser);

			return true;
		}
		#endregion

		#region -- Overrides --
		/// <summary>
		/// Returns a String containing the key (Caption) of the parameter.
		/// </summary>
		/// <returns>A string containing the name (Caption) of the parameter.</returns>
		public override String ToString()
		{
			return _key;
		}

		#endregion

		#region Enums

		/// <summary>
		/// Defines the Report parameter data types.
		/// </summary>
		[Serializable()]
		public enum DataType
		{
			/// <summary>
			/// The parameter is a string.
			/// </summary>
			String,
			/// <summary>
			/// The parameter is a Date.
			/// </summary>
			Date,
			/// <summary>
			/// The parameter is a Boolean.
			/// </summary>
			Boolean
		}

		#endregion
	}

	/// <summary>
	/// Defines the event argument that indicates the <see cref="ParameterCollection"/> has been modified.
	/// </summary>
	public class ParameterCollectionModifiedEventArgs : EventArgs
	{
		#region Fields
		private readonly bool _queryCreatedModified;
		#endregion

		#region Properties 

		/// <summary>
		/// Gets whether the query created in the report changed (requiring a new query).
		/// </summary>
		public bool QueryCreatedModified { get { return _queryCreatedModified; } }

		#endregion

		#region Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterCollectionModifiedEventArgs"/>.
		/// </summary>
		public ParameterCollectionModifiedEventArgs(bool queryCreatedModified)
		{
			_queryCreatedModified = queryCreatedModified;
		}

		#endregion
	}

	/// <summary>
	/// A collection of parameters.
	///</summary>	
	[Serializable()]
	public class ParameterCollection : System.Collections.CollectionBase, System.IDisposable
	{
		#region -- ParseError --
		/// <summary>
		/// Defines the results of parsing the command text for parameters.
		/// </summary>
		public enum ParseResultCode
		{
			Success = 0,
			MissingCloseParam,
			MissingParamName
		}

		#endregion

		#region -- Fields --
		readonly IComponent _parent;
		internal bool _needsPrompt = true;
		private EventHandler Modified_Event;
		private EventHandler Loaded_Event;
		private EventHandler Cleared_Event;
		private ParseResultCode _parseResult;
		internal bool _userPromptingComplete;
		private bool disposed = false;
		#endregion

		#region -- Events --
		/// <summary>
		/// Occurs when the collection or a parameter in it is modified.
		///</summary>
		public event EventHandler Modified
		{
			add
			{
				System.EventHandler handler;
				System.EventHandler eventHandler = Modified_Event;
				do
				{
					handler = eventHandler;
					System.EventHandler value2 = (System.EventHandler)Delegate.Combine(handler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref Modified_Event, value2, handler);
				}
				while ((object)eventHandler != handler);
			}
			remove
			{
				System.EventHandler handler;
				System.EventHandler eventHandler = Modified_Event;
				do
				{
					handler = eventHandler;
					System.EventHandler value2 = (System.EventHandler)Delegate.Remove(handler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref Modified_Event, value2, handler);
				}
				while ((object)eventHandler != handler);
			}
		}

		/// <summary>
		/// Occurs after the collection has been read in via ReadXml or its loading has completed.
		///</summary>
		public event EventHandler Loaded
		{
			add
			{
				System.EventHandler handler;
				System.EventHandler eventHandler = Loaded_Event;
				do
				{
					handler = eventHandler;
					System.EventHandler value2 = (System.EventHandler)Delegate.Combine(handler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref Loaded_Event, value2, handler);
				}
				while ((object)eventHandler != handler);
			}
			remove
			{
				System.EventHandler handler;
				System.EventHandler eventHandler = Loaded_Event;
				do
				{
					handler = eventHandler;
					System.EventHandler value2 = (System.EventHandler)Delegate.Remove(handler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref Loaded_Event, value2, handler);
				}
				while ((object)eventHandler != handler);
			}
		}

		/// <summary>
		/// Occurs after the collection has been cleared.
		///</summary>
		public event EventHandler Cleared
		{
			add
			{
				System.EventHandler handler;
				System.EventHandler eventHandler = Cleared_Event;
				do
				{
					handler = eventHandler;
					System.EventHandler value2 = (System.EventHandler)Delegate.Combine(handler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref Cleared_Event, value2, handler);
				}
				while ((object)eventHandler != handler);
			}
			remove
			{
				System.EventHandler handler;
				System.EventHandler eventHandler = Cleared_Event;
				do
				{
					handler = eventHandler;
					System.EventHandler value2 = (System.EventHandler)Delegate.Remove(handler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref Cleared_Event, value2, handler);
				}
				while ((object)eventHandler != handler);
			}
		}
		#endregion

		#region -- Ctor --
		/// <summary>
		/// The default constructor for this class.
		///</summary>
		public ParameterCollection(IComponent parent)
		{
			_parent = parent;
			_parseResult = ParseResultCode.Success;
			_userPromptingComplete = false;
		}
		#endregion

		#region -- Props --
		/// <summary>
		/// Gets the result of the parse of the Command text for this report.
		///</summary>
		public ParseResultCode ParseResult
		{
			get { return _parseResult; }
		}

		/// <summary>
		/// Gets the parameter in the collection at index.
		///</summary>
		public Parameter this[int index]
		{
			get
			{
				return (List[index] as Parameter);
			}
		}

		/// <summary>
		/// Gets the parameter in the collection with key.
		///</summary>
		public Parameter this[string key]
		{
			// The comparison is String.CompareTo, which is case-sensitive and culture-sensitive.
			// The first match wins, and null is returned when nothing matches.
			get
			{
				int count = List.Count;
				for (int i = 0; i < count; i++)
				{
					Parameter param = List[i] as Parameter;
					if (param.Key != null)
					{
						if (param.Key.CompareTo(key) == 0)
						{
							return param;
						}
					}
				}
				return null;
			}
		}
		#endregion

		#region -- API --
		void RegisterParameterAsComponent(Parameter parameter)
		{
			// Only unsited parameters are added to the designer container, under their Key, which
			// makes them design-surface components.
			if (((IComponent)parameter).Site == null)
			{
				if (_parent != null)
				{
					if (_parent.Site != null)
					{
						((IDesignerHost)_parent.Site.GetService(typeof(IDesignerHost))).Container.Add(parameter, parameter.Key);
					}
				}
			}
		}

		/// <summary>
		/// Adds parameter to the collection
		///</summary>
		public int Add(Parameter parameter)
		{
			// Query-created parameters are never registered with the designer, so removing them
			// later skips DestroyComponent.
			if (!parameter.QueryCreated)
				RegisterParameterAsComponent(parameter);
			return List.Add(parameter);
		}

		void AddRangeInternal(System.Collections.IEnumerable parameters)
		{
			foreach (Parameter p in parameters)
			{
				Add(p);
			}
		}

		/// <summary>
		/// Adds an array of parameters to the collection.
		///</summary>
		public void AddRange(Parameter[] parameters)
		{
			AddRangeInternal(parameters);
		}

		/// <summary>
		/// Adds a collection of parameters to the collection.
		///</summary>
		public void AddRange(ParameterCollection parameters)
		{
			AddRangeInternal(parameters);
		}

		/// <summary>
		/// Removes parameter from the collection.
		///</summary>
		public void Remove(Parameter parameter)
		{
			// Query-created parameters can only leave through ClearQueryCreated or Parse, which
			// remove through List directly.
			if (parameter.QueryCreated)
				throw new ApplicationException(Resources.QueryCreateParameterCannotRemove);
			List.Remove(parameter);
		}

		/// <summary>
		/// Inserts parameter into the collection at position index.
		///</summary>
		public void Insert(int index, Parameter parameter)
		{
			// Unlike Add, this does no designer registration.
			List.Insert(index, parameter);
		}

		/// <summary>
		/// Returns true if parameter exists in collection.
		///</summary>
		public bool Contains(Parameter parameter)
		{
			return List.Contains(parameter);
		}

		/// <summary>
		/// Returns location of first occurrence of parameter in the collection.
		///</summary>
		public int IndexOf(Parameter parameter)
		{
			return List.IndexOf(parameter);
		}

		/// <summary>
		/// Provides functionality to clear the collection of all query created
		/// parameters, and fires a Modified event.
		///</summary>

		public void ClearQueryCreated()
		{
			// The loop walks backwards so RemoveAt does not shift the indices still to be visited.
			// Each removal raises Modified, and one more is raised below even when nothing was
			// removed.
			for (int i = List.Count - 1; i > -1; i--)
			{
				if (((Parameter)List[i]).QueryCreated)
				{
					List.RemoveAt(i);
				}
			}
			if (Modified_Event != null)
				Modified_Event(this, new ParameterCollectionModifiedEventArgs(true));
		}
		#endregion

		#region -- Internal Methods --
		internal void UpdateBoundFields(Section section)
		{
			foreach (ARControl c in section.Controls)
			{
				TextBox t = c as TextBox;
				Barcode b = c as Barcode;

				if ((t == null && b == null) ||
                    (c.DataField == null) || (!c.DataField.StartsWith("param:")))
				{
					continue;
				}

				//If this is a bound field, we've found one, so set it now.
				string[] a = c.DataField.Split(':');
				if (a.Length != 2)
				{
					continue;
				}

				Parameter p = this[a[1]];

				if (p == null)
				{
					continue;
				}

				if (b != null)
				{
					b.Text = p.Value;
					continue;
				}

				switch (p.Type)
				{
					case Parameter.DataType.Date:
						// DateTime.Parse uses the current culture and throws for empty or
						// unparsable values.
						t.Value = DateTime.Parse(p.Value);
						break;
					case Parameter.DataType.String:
					case Parameter.DataType.Boolean:
						// Boolean values are assigned as the raw string, not converted.
						t.Value = p.Value;
						break;
				}
			}
		}

		internal void Parse(string s)
		{
			_parseResult = ParseResultCode.Success;
			if (string.IsNullOrEmpty(s))
				return;

			//Contains a list of parameters that are QueryCreated that are no longer in the query.
			//If we determine here that they are no longer needed, we can remove them from the list.
			Hashtable removeList = new Hashtable();
			foreach (Parameter p in List)
			{
				if (p.QueryCreated)
				{
					// Hashtable.Add throws on a null or duplicate key, so query-created keys must
					// be non-null and distinct when parsing starts.
					removeList.Add(p.Key, p);
				}
			}

			// Each pass consumes one <%...%> placeholder and cuts s past it, so the next IndexOf
			// sees only the remaining text. Fields are
			// key|prompt|default|type|promptUser|displayFormat. For "<%Qty|How many|5|S|False%>"
			// the result is Key "Qty", Prompt "How many", default "5", Type String and PromptUser
			// false. Only a leading d/D or b/B in the type field changes the type.
			int j = 0;
			while (j != -1)
			{
				j = s.IndexOf("<%");
				if (j == -1)
				{
					break;
				}
				s = s.Substring(j + 2);

				int k = s.IndexOf("%>");
				if (k == -1)
				{
					// Placeholders before the unclosed one have already been applied, and the
					// remove list is not pruned on this path.
					_parseResult = ParseResultCode.MissingCloseParam;
					return;
				}

				string si = s.Substring(0, k);//The entire parameter text.

				s = s.Substring(k + 2);
				string key;

				string prompt = null, defVal = null;

				int i = si.IndexOf('|');
				if (i == 0)
				{
					_parseResult = ParseResultCode.MissingParamName;
					return;
				}

				Parameter p_ = new Parameter();

				if (i == -1)
				{
					key = si;
				}
				else
				{
					key = si.Substring(0, i);
					si = si.Substring(i + 1);
					i = si.IndexOf('|');
					if (i == -1)
					{
						prompt = si;
					}
					else
					{
						prompt = si.Substring(0, i);
						si = si.Substring(i + 1);
						i = si.IndexOf('|');
						if (i == -1)
						{
							defVal = si;
						}
						else
						{
							defVal = si.Substring(0, i);
							si = si.Substring(i + 1);

							p_.Type = Parameter.DataType.String;
							if (si.Length > 0)
							{
								switch (si[0])
								{
									case 'd':
									case 'D':
										p_.Type = Parameter.DataType.Date;
										break;
									case 'b':
									case 'B':
										p_.Type = Parameter.DataType.Boolean;
										break;
								}
							}

							i = si.IndexOf('|');
							if (i != -1)
							{
								si = si.Substring(i + 1);
								si = si.Trim();
								i = si.IndexOf('|');

								// The remainder after the type field is trimmed, then split at the
								// next bar: "True|#,##0" gives PromptUser true and DisplayFormat
								// "#,##0". Text that bool.Parse rejects is ignored, leaving
								// PromptUser at its default of true.
								if (si.Length > 0 || i >= 0)
								{
									string stringPromptUser = si;
									if (i >= 0)
									{
										stringPromptUser = si.Substring(0, i);
										p_.DisplayFormat = si.Substring(i + 1);
									}

									if (!string.IsNullOrEmpty(stringPromptUser))
									{
										try
										{
											p_.PromptUser = bool.Parse(stringPromptUser);
										}
										catch (Exception)
										{
										}
									}
								}
								i = si.IndexOf('|');
							}

						}
					}
				}

				p_.Key = key;
				p_.Prompt = prompt;
				p_.DefaultValue = defVal;
				p_.Value = defVal;



				// An existing parameter with this key, query-created or not, only gets its Prompt,
				// DefaultValue and Value replaced. Its Type, PromptUser, DisplayFormat and
				// QueryCreated flag stay as they were.
				if (this[key] == null)
				{
					p_.QueryCreated = true;
					Add(p_);
				}
				else
				{
					Parameter p = this[key];
					p.Prompt = prompt;

					p.DefaultValue = defVal;
					p.Value = defVal;

					//The parameter was in the list, so remove it from the remove list
					if (removeList.ContainsKey(key))
					{
						removeList.Remove(key);
					}
				}
			}

			//Remove any components on the remove list
			if (removeList.Count > 0)
			{
				IDictionaryEnumerator remove = removeList.GetEnumerator();

				while (remove.MoveNext())
				{
					if (List.Contains(remove.Value))
					{
						List.Remove(remove.Value);
					}
				}
				if (Modified_Event != null)
					Modified_Event(this, new ParameterCollectionModifiedEventArgs(true));
			}
			_parseResult = ParseResultCode.Success;
		}
		#endregion

		#region -- Overrides --
		/// <summary>
		/// Overrides CollectionBase to fire event.
		///</summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

			Parameter param = value as Parameter;

			// Modified is raised before the component is destroyed. Query-created parameters stop
			// here because they were never added to the designer container.
			if (Modified_Event != null)
				Modified_Event(this, new ParameterCollectionModifiedEventArgs(param != null && param.QueryCreated));

			if (param != null && param.QueryCreated)
			{
				return;
			}

			if (_parent != null)
			{
				if (_parent.Site != null)
				{
					IDesignerHost d = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (d != null)
					{
						d.DestroyComponent(value as IComponent);
					}
				}
			}
		}

		/// <summary>
		/// Overrides CollectionBase to fire event.
		///</summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

			Parameter param = value as Parameter;

			if (Modified_Event != null)
				Modified_Event(this, new ParameterCollectionModifiedEventArgs(param != null && param.QueryCreated));
		}

		/// <summary>
		/// Overrides CollectionBase to fire event.
		///</summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();

			if (Cleared_Event != null)
				Cleared_Event(this, EventArgs.Empty);
		}

		internal bool WriteXml(XmlDocument doc)
		{
			XmlElement paramRoot = doc.CreateElement("Parameters");
			// The document must already have a root element to hold the Parameters element.
			doc.DocumentElement.AppendChild(paramRoot);

			int count = List.Count;
			for (int i = 0; i < count; i++)
			{
				Parameter p = (Parameter)(List[i]);

				// Query-created parameters are not saved, since Parse recreates them from the
				// query text. Each saved one is first checked against the report's component
				// names, which requires the parent to be a SectionReport.
				if (p.QueryCreated)//Don't serialize out query created parameters
					continue;

				((SectionReport)_parent).VerifyReportComponentName(p);
				XmlElement outer_ = doc.CreateElement("Parameter");
				paramRoot.AppendChild(outer_);
				p.WriteXml(outer_);
			}
			return true;
		}

		internal void FireLoadComplete()
		{
			if (Loaded_Event != null)
				Loaded_Event(this, EventArgs.Empty);
		}

		internal bool ReadXml(XmlNode baseNode)
		{
			IDesignerHost _designerHost = null;
			if (_parent != null)
			{
				if (_parent.Site != null)
				{
					_designerHost = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				}
			}

			// Clear raises Cleared rather than per-item removal callbacks, so the old parameters
			// are not destroyed on the design surface here.
			List.Clear();

			int count = baseNode.ChildNodes.Count;
			for (int i = 0; i < count; i++)
			{
				XmlNode child = baseNode.ChildNodes[i];
				Parameter param;

				string sKey = null;
				PropertyNames2.ReadString(child, "Key", ref sKey);

				// With a designer host, each parameter is created as a sited component named by
				// its saved key before ReadXml fills its fields. List.Add is used so it is not
				// registered a second time.
				if (_designerHost != null)
				{
					if (sKey == null)
					{
						param = (Parameter)_designerHost.CreateComponent(typeof(Parameter));
					}
					else
					{
						param = (Parameter)_designerHost.CreateComponent(typeof(Parameter), sKey);
					}
				}
				else
				{
					param = new Parameter();
				}


				param.ReadXml(child);
				List.Add(param);
			}



			if (Loaded_Event != null)
				Loaded_Event(this, EventArgs.Empty);

			return true;
		}

		/// <summary>
		/// Returns true if at least one parameter prompts the user.
		/// </summary>
		public bool AtLeastOneNeedsPrompt()
		{
			foreach (object o in List)
			{
				if (((Parameter)o).PromptUser)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if at least one parameter was created from the query.
		/// </summary>
		public bool AtLeastOneQueryCreated()
		{
			foreach (object o in List)
			{
				if (((Parameter)o).QueryCreated)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Copies the settings of the matching parameters to the query created "param:" parameters.
		/// </summary>
		public void SetParameterQueryAsCustom()
		{
			// This collection itself is the source of the matching settings.
			this.SetParameterQueryAsCustom(this);
		}

		internal void SetParameterQueryAsCustom(ParameterCollection source)
		{
			foreach (Parameter queryParameter in List)
			{
				if (!queryParameter.QueryCreated)
				{
					continue;
				}

				// For "param:Price|W=500", the text after the 6-character prefix is cut at the
				// first bar, giving the lookup key "Price".
				if (queryParameter.Key.Trim().IndexOf("param:") == 0)
				{
					try
					{
						//Grab the substring that is the field name
						string key = queryParameter.Key.Substring(6, queryParameter.Key.Length - 6);
						//At this point, the key is the field name (Order Value) + properties
						//e.g. Order Value |Width=500 ... We have to trim the properties off
						key = key.Split('|')[0]; //Customers.CompanyName or Customers.CopmanyName|W=3000|H=2000 => Customers.CopmanyName


						Parameter p = source[key];

						//No match for this particular parameter, set the promptuser flag to false, since
						//there should never be a prompt for unmatched parameters
						if (p == null)
						{
							// PromptUser is cleared whether or not a match exists, so
							// query-created "param:" parameters never prompt.
							queryParameter.PromptUser = false;
							continue;
						}

						queryParameter.DisplayFormat = p.DisplayFormat;
						queryParameter.Prompt = p.Prompt;
						queryParameter.PromptUser = false;
						queryParameter.Type = p.Type;
						queryParameter.DefaultValue = p.DefaultValue;
						// Value is copied after DefaultValue because setting DefaultValue
						// overwrites Value.
						queryParameter.Value = p.Value;
					}
					catch { }
				}
			}

		}
		#endregion

		#region -- Dispose --
		/// <summary>
		/// Releases all resources used by this <see cref="ParameterCollection"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Disposes ParameterCollection.
		///</summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!disposed)
				{
					// Clear does not destroy designer components; DestroyComponents does that
					// separately.
					List.Clear();
					disposed = true;
				}
			}
		}
		#endregion

		internal void DestroyComponents()
		{
			int paramCount = List.Count;

			if (paramCount == 0)
				return;

			if (_parent == null)
				return;

			if (_parent.Site == null)
				return;

			IDesignerHost d = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (d == null)
				return;

			// Components are destroyed from the last index down, using the count taken before the
			// loop.
			for (int i = paramCount - 1; i > -1; i--)
			{
				d.DestroyComponent(List[i] as Parameter);
			}
		}

		internal bool NeedsPrompt
		{
			get { return _needsPrompt; }
			set { _needsPrompt = value; }
		}
	}

	/// <summary>
	/// Converts a parameter to its key.
	/// </summary>
	public class ParameterTypeConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}



		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// The value must be a Parameter; anything else fails at the Key access.
				return (value as Parameter).Key;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Provides data for events that concern a report control.
	/// </summary>
	public class ARControlEventArgs : EventArgs
	{
		#region -- Fields --
		private readonly ARControl _control;
		private readonly int _index;
		#endregion

		#region -- Ctor --
		/// <summary>
		/// Creates an instance of ARControlEventArgs.
		/// </summary>
		public ARControlEventArgs(ARControl control)
		{
			// Index stays 0 with this constructor.
			_control = control;
		}

		internal ARControlEventArgs(ARControl control, int index)
		{
			_control = control;
			_index = index;
		}
		#endregion
		#region -- Properties --

		/// <summary>
		/// Gets the control.
		/// </summary>
		public ARControl Control
		{
			get { return _control; }
		}

		/// <summary>
		/// Gets the index of the control.
		/// </summary>
		public int Index
		{
			get { return _index; }
		}
		#endregion
	}
}
